/*
 * A defensive tower that cycles through shooting states, shows a range circle and toggles an
 * unlimited-distance mode. ChangeState sets a timer for the RECOVERY and UPDATE_DELAY states, and
 * LocalUpdate counts it down back to WAIT_SHOOT. The mode is switched by a child button for the
 * controlled player, or by the DefensiveInitializeData passed to UpdateTowerValues. Each switch
 * reports to the battle controller, animates the range circle in a coroutine and updates the
 * customize component. Damage popups are throttled by a timer that Update decrements every frame.
 */
using System.Collections;
using UnityEngine;

public sealed class DefensiveTower : BaseTransformTower
{
	public static float[] DEFAULT_RADIUS = new float[4] { 0.75f, 0.82f, 0.9f, 1f };

	public static float[] LEVEL_UP_PRICE = new float[4] { 20f, 40f, 60f, -1f };

	public static float[] MAX_CAPACITY = new float[4] { 10f, 20f, 40f, 60f };

	[SerializeField]
	private Transform _rangeCircleTransform;

	private float _defenciveCircleScale;

	private float _stateTimer;

	private DefenciveUltButton _defenciveUltButton;

	private float _targetRangeCircleValue;

	private DefenciveTowerCustomize _defenciveCustomize;

	private float _lastShootPopDelay;

	public DefensiveTowerState State { get; private set; }

	public bool isUnlimitedDistanceModeOn { get; private set; }

	public float ShootDistance { get; private set; }

	public override void LocalUpdate()
	{
		base.LocalUpdate();
		// Only these two states are timed; WAIT_SHOOT and any other state persist until
		// ChangeState is called.
		if (State == DefensiveTowerState.RECOVERY || State == DefensiveTowerState.UPDATE_DELAY)
		{
			_stateTimer -= Time.deltaTime;
			if (_stateTimer <= 0f)
			{
				State = DefensiveTowerState.WAIT_SHOOT;
			}
		}
	}

	public Vector3 GetShootPosition()
	{
		// Without a defensive customize component, shots start at a fixed height above the tower's
		// pivot.
		if (_defenciveCustomize != null)
		{
			return _defenciveCustomize.GetSphereWorldPosition();
		}
		return cachedTransform.position + 0.1934f * Vector3.up;
	}

	public override void SetSelected(bool value, bool isSingleTarget = false)
	{
		base.SetSelected(value, isSingleTarget);
		SetRangeCircleVisible(value && base.isSingleSelected);
		// The ult button is offered only to the controlled player, while the tower is the single
		// selection, and only if that player's bonuses allow the mode. Otherwise it is hidden.
		if (value && base.isSingleSelected && PlayerID == _battleController.ControlledPlayerID)
		{
			Battle.BattlePlayerBonusValues playerBonuses = _battleController.GetPlayerBonuses(PlayerID);
			_defenciveUltButton.SetActive(playerBonuses != null && playerBonuses.canUseDefenciveUltMode);
		}
		else if (_defenciveUltButton.isVisible)
		{
			_defenciveUltButton.SetActive(false);
		}
	}

	public void SetRangeCircleVisible(bool value)
	{
		if (_rangeCircleTransform != null)
		{
			_rangeCircleTransform.gameObject.SetActive(value);
		}
	}

	public override void ChangeTowerElement(ElementType element)
	{
		base.ChangeTowerElement(element);
		if (_rangeCircleTransform != null)
		{
			SpriteRenderer component = _rangeCircleTransform.GetComponent<SpriteRenderer>();
			if (component != null)
			{
				Color colorByElement = ElementValues.GetColorByElement(base.Element);
				// The range circle takes the element color at half transparency.
				colorByElement.a = 0.5f;
				component.color = colorByElement;
			}
		}
	}

	public void ShowShotDataPopInformation(byte flags, float damage)
	{
		// At most one popup appears per 0.4 seconds, and calls made inside that window are
		// dropped. Only bits 1 and 2 of the flags (values 2 and 4) trigger a popup.
		if (!(_lastShootPopDelay > 0f))
		{
			_lastShootPopDelay = 0.4f;
			bool hasSecondFlag = ((flags >> 1) & 1) == 1;
			bool hasThirdFlag = ((flags >> 2) & 1) == 1;
			if (hasSecondFlag || hasThirdFlag)
			{
				PopBattleInformation fromPool = SceneSingleton<BattlePoolsSingleton>.Instance.popMessagePool.GetFromPool();
				fromPool.cachedTransform.position = cachedTransform.position + new Vector3(0.08f, 0.2f);
				string message = null;
				// Damage within 0.1 of a whole number shows no decimals: 12.05 shows as "12!" and
				// 12.5 as "12.5!". A value of -3.7 gives a fraction of 0.7 and shows as "3.7!".
				float fraction = Mathf.Abs(damage - (int)damage);
				message = ((!(fraction < 0.1f)) ? (Mathf.Abs(damage).ToString("f1") + "!") : (Mathf.Abs(damage).ToString("f0") + "!"));
				fromPool.InitializeShotData(1, message);
			}
		}
	}

	public void SetUnlimitedModeState(bool value)
	{
		isUnlimitedDistanceModeOn = value;
		_defenciveUltButton.SetUltActive(value);
		_targetRangeCircleValue = (value ? 4f : (ShootDistance - 0.05f));
		// Turning the mode on grows the circle toward 4 at speed 5. Turning it off, for any player
		// other than 0, restarts the circle from zero and grows it to 0.05 below the shoot
		// distance at speed 1. For player 0, turning it off starts no animation.
		if (value)
		{
			_targetRangeCircleValue = 4f;
			StartCoroutine(ScaleRangeCircle(5f));
		}
		else if (PlayerID != 0)
		{
			_defenciveCircleScale = 0f;
			_targetRangeCircleValue = ShootDistance - 0.05f;
			StartCoroutine(ScaleRangeCircle(1f));
		}
		if (_defenciveCustomize != null)
		{
			_defenciveCustomize.SetUltimateState(value);
		}
	}

	public void ChangeState(DefensiveTowerState newState)
	{
		State = newState;
		// Entering RECOVERY plays the customize shoot effect and starts the recovery timer.
		// UPDATE_DELAY waits 0.25 seconds, and other states set no timer.
		if (State == DefensiveTowerState.RECOVERY)
		{
			if (_defenciveCustomize != null)
			{
				_defenciveCustomize.OnShoot();
			}
			_stateTimer = Battle.BattleConstants.RECOVERY_SHOOT_TIME;
		}
		else if (State == DefensiveTowerState.UPDATE_DELAY)
		{
			_stateTimer = 0.25f;
		}
	}

	public override void InitializeTower(Battle.InitializeData.TowerInitializeData initData)
	{
		MaxUpgradeLevel = 3;
		// The ult button starts hidden and inactive, and its click handler is removed again in
		// OnDestroy.
		_defenciveUltButton = GetComponentInChildren<DefenciveUltButton>();
		if (_defenciveUltButton != null)
		{
			_defenciveUltButton.SetActive(false);
			_defenciveUltButton.SetUltActive(false);
			_defenciveUltButton.OnMouseDownEvent += OnClickUltStateBtn;
		}
		base.InitializeTower(initData);
	}

	public override void UpdateTowerValues(Battle.InitializeData.TowerInitializeData initializeData)
	{
		base.UpdateTowerValues(initializeData);
		// The customize reference is refreshed on every values update, so it follows component
		// swaps made by the base class.
		if (_towerCustomizeComponent != null && _towerCustomizeComponent is DefenciveTowerCustomize)
		{
			_defenciveCustomize = _towerCustomizeComponent as DefenciveTowerCustomize;
		}
		if (initializeData is Battle.InitializeData.DefensiveInitializeData)
		{
			Battle.InitializeData.DefensiveInitializeData defensiveInitializeData = initializeData as Battle.InitializeData.DefensiveInitializeData;
			ShootDistance = defensiveInitializeData.shootDistance;
			SetUnlimitedModeState(defensiveInitializeData.isUnlimitedRangeOn);
		}
		// Player 0 never keeps a visible range circle after an update.
		if (PlayerID == 0)
		{
			SetRangeCircleVisible(value: false);
		}
	}

	public override TowerType GetTowerType()
	{
		return TowerType.DEFENSIVE;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_defenciveUltButton != null)
		{
			_defenciveUltButton.OnMouseDownEvent -= OnClickUltStateBtn;
		}
	}

	protected override void Update()
	{
		base.Update();
		_lastShootPopDelay -= Time.deltaTime;
	}

	/// <summary>
	/// The coroutine shows the circle and grows its scale each frame up to the target, with y
	/// squashed by the ellipticity constant. It then waits 1.1 seconds and keeps the circle only if
	/// the tower is still single-selected. If the scale already meets the target, it skips straight
	/// to the wait.
	/// </summary>
	private IEnumerator ScaleRangeCircle(float scaleSpeed)
	{
		SetRangeCircleVisible(value: true);
		while (_defenciveCircleScale < _targetRangeCircleValue)
		{
			_defenciveCircleScale = Mathf.Min(_defenciveCircleScale + scaleSpeed * Time.deltaTime, _targetRangeCircleValue);
			_rangeCircleTransform.localScale = new Vector3(_defenciveCircleScale, Battle.BattleConstants.DEFENCIVE_CIRCLE_ELLIPTICITY * _defenciveCircleScale, 1f);
			yield return null;
		}
		yield return new WaitForSeconds(1.1f);
		_rangeCircleTransform.gameObject.SetActive(base.isSelected && base.isSingleSelected);
	}

	private void OnClickUltStateBtn(ClickedElement element)
	{
		// The battle controller is told the toggled value first, and then the same value is
		// applied locally.
		_battleController.SetDefenciveUltState(base.UniqueID, !isUnlimitedDistanceModeOn);
		SetUnlimitedModeState(!isUnlimitedDistanceModeOn);
	}
}
