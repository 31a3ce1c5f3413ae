/*
 * Drives the visuals of a defensive tower. It shows one sphere, chosen from the level and the
 * ultimate flag, and passes that sphere to the base class as the one that moves. It also sets the
 * out-and-back movement that each shot starts.
 */
using UnityEngine;

public class DefenciveTowerCustomize : MoveSphereTowerCustomize
{
	[SerializeField]
	private Transform[] _defenciveSpheres;

	[SerializeField]
	private Transform[] _ultimateSphere;

	private int _level;

	private bool _isUltimateState;

	public void OnShoot()
	{
		// A shot starts the sphere moving in the positive direction, and OnArriveBorder first
		// reverses it and then stops it.
		_sphereMoveDirection = 1;
	}

	public void SetUltimateState(bool value)
	{
		_isUltimateState = value;
		SelectSphereAndUpdateVisible();
	}

	public override void SetLevel(int level)
	{
		base.SetLevel(level);
		// Stored after the base call because SelectSphereAndUpdateVisible reads _level.
		_level = level;
		SelectSphereAndUpdateVisible();
	}

	public override void SetAllRenderersVisible(bool value)
	{
		base.SetAllRenderersVisible(value);
		if (_ultimateSphere != null)
		{
			for (int i = 0; i < _ultimateSphere.Length; i++)
			{
				_ultimateSphere[i].gameObject.SetActive(value);
			}
		}
	}

	private void SelectSphereAndUpdateVisible()
	{
		// A level past the end uses the last sphere, so level 5 with three spheres picks index 2.
		int defensiveIndex = Mathf.Clamp(_level, 0, _defenciveSpheres.Length - 1);
		int ultimateIndex = Mathf.Clamp(_level, 0, _ultimateSphere.Length - 1);
		for (int i = 0; i < _defenciveSpheres.Length; i++)
		{
			bool isActive = i == defensiveIndex && !_isUltimateState;
			if (isActive)
			{
				_selectedSphere = _defenciveSpheres[i];
			}
			_defenciveSpheres[i].gameObject.SetActive(isActive);
		}
		for (int j = 0; j < _ultimateSphere.Length; j++)
		{
			bool isUltimateActive = j == ultimateIndex && _isUltimateState;
			if (isUltimateActive)
			{
				_selectedSphere = _ultimateSphere[j];
			}
			_ultimateSphere[j].gameObject.SetActive(isUltimateActive);
		}
	}

	protected override void OnArriveBorder(int direction)
	{
		base.OnArriveBorder(direction);
		if (direction < 0)
		{
			_sphereMoveDirection = 0;
		}
		else
		{
			_sphereMoveDirection = -1;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Fixed values set after base.Awake, so they replace whatever the base assigned.
		_moveSpeed = 0.15f;
		_maxOffsetY = 0.03f;
		if (_defenciveSpheres != null && _defenciveSpheres.Length > 0)
		{
			SaveStartPosition(_defenciveSpheres[0].localPosition);
		}
	}
}
