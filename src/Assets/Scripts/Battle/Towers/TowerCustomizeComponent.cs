/*
 * Shows the visual variant of a tower for its level, toggles a selection circle and sorts sprite
 * order. Subclasses extend the visibility and level methods.
 */
using UnityEngine;

public class TowerCustomizeComponent : CachedTransform
{
	public TowerType towerType;

	public ElementType element;

	[SerializeField]
	protected GameObject[] _customizeContainers;

	[SerializeField]
	protected SpriteRenderer _selectedCircle;

	/// <summary>
	/// Empty hook so that subclasses can call base.Awake.
	/// </summary>
	protected virtual void Awake()
	{
	}

	public virtual void SetAllRenderersVisible(bool value)
	{
		if (_customizeContainers != null)
		{
			for (int i = 0; i < _customizeContainers.Length; i++)
			{
				if (_customizeContainers[i] != null)
				{
					_customizeContainers[i].SetActive(value);
				}
			}
		}
	}

	public virtual void SetLevel(int level)
	{
		if (_customizeContainers != null && _customizeContainers.Length != 0)
		{
			if (level >= _customizeContainers.Length)
			{
				// Levels past the end use the last container. A negative level matches no index,
				// so all containers are hidden.
				level = _customizeContainers.Length - 1;
			}
			for (int i = 0; i < _customizeContainers.Length; i++)
			{
				if (_customizeContainers[i] != null)
				{
					_customizeContainers[i].SetActive(i == level);
				}
			}
		}
	}

	public void UpdateSpritesOrder()
	{
		// Everything is shown so the sorter sees every renderer, then everything is hidden,
		// whatever was visible before.
		SetAllRenderersVisible(true);
		UpdateRendererOrder();
		SetAllRenderersVisible(false);
	}

	public void DestroyCustomize()
	{
		Object.Destroy(base.gameObject);
	}

	public void SetSelected(bool value)
	{
		if (_selectedCircle != null)
		{
			_selectedCircle.enabled = value;
		}
	}

	protected void UpdateRendererOrder()
	{
		// Reuses the sorter on this object or adds one.
		SortingRenderersOrder sortingRenderersOrder = GetComponent<SortingRenderersOrder>();
		if (sortingRenderersOrder == null)
		{
			sortingRenderersOrder = base.gameObject.AddComponent<SortingRenderersOrder>();
		}
		if (sortingRenderersOrder != null)
		{
			sortingRenderersOrder.UpdateSpritesOrder();
		}
	}
}
