/*
 * Bobs a selected sphere between its saved start position and a small height above it, and eases
 * its scale toward a target every frame. Subclasses drive it through the protected fields: they
 * set the move direction and target scale and react to reaching either end through OnArriveBorder.
 * The sphere stays still while the direction is zero or movement is switched off.
 * GetSphereWorldPosition falls back to the component's own position when no sphere is assigned.
 */
using UnityEngine;

public class MoveSphereTowerCustomize : TowerCustomizeComponent
{
	[SerializeField]
	protected Transform _selectedSphere;

	protected int _sphereMoveDirection;

	private Vector3 _startPosition;

	private float _currOffsetY;

	protected bool isMoveSphere = true;

	protected float _maxOffsetY = 0.03f;

	protected float _moveSpeed = 0.3f;

	protected float _targetSphereScale = 1f;

	protected float _sphereScaleSpeed = 1f;

	private float _currSphereScale = 1f;

	public Vector3 GetSphereWorldPosition()
	{
		if (_selectedSphere != null)
		{
			return _selectedSphere.position;
		}
		return cachedTransform.position;
	}

	protected virtual void OnArriveBorder(int direction)
	{
	}

	protected void SaveStartPosition(Vector3 pos)
	{
		_startPosition = pos;
	}

	protected void SetSphereScale(float ratio)
	{
		_currSphereScale = ratio;
		if (_selectedSphere != null)
		{
			_selectedSphere.localScale = new Vector3(ratio, ratio);
		}
	}

	protected virtual void Update()
	{
		if (isMoveSphere && _selectedSphere != null && _sphereMoveDirection != 0)
		{
			_currOffsetY += _moveSpeed * Time.deltaTime * _sphereMoveDirection;
			// Overshoot past an end is mirrored back inside the range. With a max of 0.03, an
			// offset of 0.034 becomes 0.026. The direction is not changed here, so reversing it is
			// left to OnArriveBorder overrides.
			if (_sphereMoveDirection < 0 && _currOffsetY < 0f)
			{
				_currOffsetY = 0f - _currOffsetY;
				OnArriveBorder(-1);
			}
			else if (_sphereMoveDirection > 0 && _currOffsetY > _maxOffsetY)
			{
				_currOffsetY = 2f * _maxOffsetY - _currOffsetY;
				OnArriveBorder(1);
			}
			_selectedSphere.localPosition = _startPosition + _currOffsetY * Vector3.up;
		}
		// The exact float comparison works because MoveTowards lands exactly on the target once it
		// is within one step.
		if (_currSphereScale != _targetSphereScale && _selectedSphere != null)
		{
			_currSphereScale = Mathf.MoveTowards(_currSphereScale, _targetSphereScale, _sphereScaleSpeed * Time.deltaTime);
			SetSphereScale(_currSphereScale);
		}
	}
}
