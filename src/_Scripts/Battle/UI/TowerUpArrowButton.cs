/*
 * Upgrade arrow whose sprite shows the stored element when upgrading is possible and the EMPTY
 * sprite otherwise. SetElement must be called before SetCanUpgrade.
 */
using UnityEngine;

public class TowerUpArrowButton : ClickedElement
{
	[SerializeField]
	private Sprite[] _arrowsSprites;

	[SerializeField]
	private SpriteRenderer _arrowRenderer;

	[SerializeField]
	private TextMesh _upgradeCost;

	private ElementType _element;


	public void SetElement(ElementType element)
	{
		_element = element;
	}

	public void SetCanUpgrade(bool value)
	{
		if(value)
		{
			SetArrowElement(_element);
		}
		else
		{
			SetArrowElement(ElementType.EMPTY);
		}
	}

	public void SetUpgradeCost(float cost)
	{
		if(_upgradeCost != null)
		{
			// Format f0 rounds the cost, so 12.5 may display as 12 or 13 depending on rounding.
			_upgradeCost.text = cost.ToString("f0");
		}
	}

	private void SetArrowElement(ElementType element)
	{
		if(_arrowRenderer != null)
		{
			// The ElementType value indexes _arrowsSprites directly, so the array order must match
			// the enum.
			_arrowRenderer.sprite = _arrowsSprites[(int)element];
		}
	}
}
