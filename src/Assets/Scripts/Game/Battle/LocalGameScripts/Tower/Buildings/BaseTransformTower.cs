/*
 * Adds upgrading and type transformation to a tower. InitializeTower creates the transform buttons
 * and finds the level-up arrow. Their clicks become requests to the battle controller rather than
 * direct state changes. Server values come in through UpdateTowerValues, which feeds
 * SetTowerValues and ChangeLevel. LocalUpdate regenerates soldiers and counts down a running
 * transformation; Update refreshes the cloud fill ratio; LateUpdate periodically re-decides
 * whether the upgrade arrow shows. BeginTransformation and StopTransformation bracket a
 * transformation with its particles and target values.
 */
using UnityEngine;
using Battle;
using Battle.InitializeData;
using Battle.Controller;

/// <summary>
/// Target type, controlling player and level kept while a transformation runs; StopTransformation
/// clears it.
/// </summary>
public class TargetTransformValues
{
	public TowerType towerType;
	public byte controlledID;
	public int level;
	
	public TargetTransformValues(TowerType type, byte playerID, int lvl)
	{
		this.towerType = type; 
		this.controlledID = playerID;
		this.level = lvl;
	}
}

public abstract class BaseTransformTower : BaseTower
{
	public float NextLevelUpCost {
		get;
		protected set;
	}
	public TargetTransformValues targetTransformValues {
		get;
		private set;
	}
	public float transformationTimeLeft {
		get;
		private set;
	}
	public bool isTransformInProgress {
		get;
		private set;
	}
	public float MaxSoldierCapacity {
		get;
		protected set;
	}
	
	/// <summary>
	/// Upper bound for every level clamp here. It must already hold its value when InitializeTower
	/// runs.
	/// </summary>
	protected short MaxUpgradeLevel;
	protected float _soldiersRecoverySpeed;
	protected TransformButtons _transformButtons;
	[SerializeField]
	protected GameObject _levelUpParticlesContainer;
	protected TowerUpArrowButton _levelUpgradeButton;
	
	/// <summary>
	/// Starts at 0, so the first LateUpdate refreshes the arrow at once.
	/// </summary>
	private float _updateArrowVisibleTimer;
	public override void InitializeTower(TowerInitializeData initializeData)
	{
		// Writing the clamped level back into initializeData keeps the override of
		// UpdateTowerValues, run inside base.InitializeTower, from seeing a mismatch and calling
		// ChangeLevel. Level 7 with a maximum of 5 becomes 5 in both.
		Level = initializeData.level = Mathf.Clamp(initializeData.level, 0, MaxUpgradeLevel);
		
		base.InitializeTower(initializeData);
		
		_transformButtons = Instantiate(BattleFactory.Instance.resCollection.transformButtonsPrefab);
		if (_transformButtons != null)
		{
			_transformButtons.transform.SetParent(cachedTransform, false);
			_transformButtons.gameObject.SetActive(false);
			_transformButtons.OnClickTransformButton += OnClickTransformButton;
			_transformButtons.OnClickGiftTower += OnClickGiftTower;
			_transformButtons.OnClickShowTransformButtons += OnShowTransformButtons;
			
			_transformButtons.UpdateSelectedButton(GetTowerType(), Element);
		}
		
		_levelUpgradeButton = GetComponentInChildren<TowerUpArrowButton>();
		if (_levelUpgradeButton != null)
		{
			_levelUpgradeButton.SetActive(false);
			_levelUpgradeButton.SetElement(Element);
		}

		if (_levelUpParticlesContainer != null)
		{
			_levelUpParticlesContainer.SetActive(false);	
		}
		
		// The cost was set by SetTowerValues during base.InitializeTower, before this button was
		// found, so it is pushed here.
		if (_levelUpgradeButton)
		{
			_levelUpgradeButton.OnMouseDownEvent += OnClickLevelUpButton;
			_levelUpgradeButton.SetUpgradeCost(NextLevelUpCost);
		}
	}

	public void SetTowerValues(float maxCapacity, float levelUpCost)
	{
		MaxSoldierCapacity = maxCapacity;
		NextLevelUpCost = levelUpCost;
		// Regeneration refills an empty tower in 30 seconds: a capacity of 60 recovers 2 soldiers
		// per second.
		_soldiersRecoverySpeed = MaxSoldierCapacity / 30f;
		
		if (_levelUpgradeButton != null) 
		{
			_levelUpgradeButton.SetUpgradeCost(NextLevelUpCost);
		}
	}
	
	public void SetVisibleTransformButtons(bool value)
	{
		if (_transformButtons != null) 
		{
			_transformButtons.SetVisible(value);
		}
	}
	
	public override void SetSelected(bool value, bool isSingleTarget = false)
	{
		base.SetSelected(value, isSingleTarget);
		
		if (!value)
		{
			SetVisibleTransformButtons(false);
		}
		
		UpdateLevelUpArrowVisible();
	}
	
	/// <summary>
	/// Достаточно ли у башни солдат для прокачки.
	/// </summary>
	public bool CanLevelUp()
	{
		return !IsMaxLevel() &&
				!isTransformInProgress && 
				NextLevelUpCost != -1 && 
				SoldierCount >= NextLevelUpCost;
	}

	/// <summary>
	/// Является ли башня максимального уровня, чтобы делать дальнейшую прокачку.
	/// </summary>
	public bool IsMaxLevel()
	{
		return Level >= MaxUpgradeLevel;
	}
	
	/// <summary>
	/// Можно ли трансформировать башню
	/// </summary>
	public bool CanTransformTo(TowerType towerType)
	{
		return (towerType != TowerType.SPECIAL &&
				!isTransformInProgress && 
				towerType != this.GetTowerType());
	}
	
	/// <summary>
	/// Начать трансформацию уровня или типа башни
	/// </summary>
	public void BeginTransformation(TargetTransformValues transformValues, float time)
	{
		transformationTimeLeft = time;
		isTransformInProgress = true;
		
		SetVisibleTransformButtons(false);
		SetVisibleLevelUpButton(false);
		
		this.targetTransformValues = transformValues;

		if (_levelUpParticlesContainer != null)
		{
			_levelUpParticlesContainer.SetActive(true);	

			ParticleSystem[] particles = _levelUpParticlesContainer.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < particles.Length; i++)
			{
				Color particleColor = ElementValues.GetColorByElement(Element);
				particles[i].startColor = particleColor;
			}
		}
	}
	
	/// <summary>
	/// Останавливает выполнение трансформации и сбрасывает прогресс.
	/// </summary>
	public void StopTransformation()
	{
		isTransformInProgress = false;
		targetTransformValues = null;
		
		if (_levelUpParticlesContainer != null)
		{
			_levelUpParticlesContainer.SetActive(false);	
		}
	}

	public override void UpdateTowerValues (TowerInitializeData initializeData)
	{
		base.UpdateTowerValues (initializeData);

		if (Level != initializeData.level) {
			ChangeLevel(initializeData.level);
		}
		
		SetTowerValues(initializeData.towerMaxCapacity, initializeData.towerNextLevelPrice);
	}

	/// <summary>
	/// Clamps like InitializeTower and expects the customize component to exist. It also refreshes
	/// the fill ratio.
	/// </summary>
	public void ChangeLevel(int newLevel)
	{
		newLevel = Mathf.Clamp(newLevel, 0, MaxUpgradeLevel);

		Level = newLevel;
		_towerCustomizeComponent.SetLevel(Level);
		if (_towerPowerCloud != null) {
			_towerPowerCloud.SetElementAndLevel(Element, Level);
		}

		UpdateCountRatioUI();
	}
	public bool isLevelUpButtonVisible {
		get;
		private set;
	}
	/// <summary>
	/// Skips redundant SetActive calls when the state is unchanged.
	/// </summary>
	public void SetVisibleLevelUpButton(bool value)
	{
		if (isLevelUpButtonVisible == value) { 
			return;
		}
		isLevelUpButtonVisible = value;
		
		if (_levelUpgradeButton) {
			_levelUpgradeButton.SetActive(value);
		}
	}
	
	public override void LocalUpdate ()
	{
		base.LocalUpdate ();

		RecoverySoldiers();
		
		if (isTransformInProgress)
		{
			// Only decremented here and may fall below zero; this class does not end the
			// transformation when it does.
			transformationTimeLeft -= Time.deltaTime;
		}
	}

	public void ShowCompliteTowerTransformEffects()
	{
		GameObject towerTransformEffect = BattleFactory.Instance.effectPrefabCollection.GetTowerTransformEffectPrefab(Element);
		if (towerTransformEffect != null)
		{
			GameObject effect = Instantiate(towerTransformEffect);
			effect.transform.SetParent(cachedTransform, false);
		}
	}
	
	/// <summary>
	/// An element change cancels any running transformation and hides the attack arrow.
	/// </summary>
	public override void ChangeTowerElement (ElementType element)
	{
		base.ChangeTowerElement(element);
		
		StopTransformation();
		
		_attackArrow.SetActive(false);
		
		if (_levelUpgradeButton != null) {
			_levelUpgradeButton.SetElement(element);
		}
	}
	
	/// <summary>
	/// Starts above the 0.2 second threshold, so the first Update refreshes the ratio at once.
	/// </summary>
	private float updateCountUITimer = 10f;
	
	protected override void Update()
	{
		base.Update();
		
		updateCountUITimer += Time.deltaTime;
		if (updateCountUITimer > 0.2f)
		{
			updateCountUITimer = 0;
			UpdateCountRatioUI();
		}
		 
		UpdateCountRatioUI();
	}
	
	protected void LateUpdate()
	{
		// With ControlledPlayerID 0, arrow visibility and affordability are not updated at all.
		if (_battleController.ControlledPlayerID == 0)
		{
			return;
		}

		_updateArrowVisibleTimer -= Time.deltaTime;
		if (_updateArrowVisibleTimer <= 0f)
		{
			_updateArrowVisibleTimer = 0.33f;
			UpdateLevelUpArrowVisible();
		}

		if (_levelUpgradeButton != null && _levelUpgradeButton.isVisible) {
			_levelUpgradeButton.SetCanUpgrade(CanLevelUp());
		}
	}
	
	/// <summary>
	/// Показывает или скрывает стрелочку на прокачку
	/// </summary>
	protected void UpdateLevelUpArrowVisible()
	{
		// Needs the arrow setting on, ownership by the controlled player, room to level and no
		// transformation running. Then it shows when single-selected or at 80% of the cost: a cost
		// of 50 shows from 40 soldiers.
		bool value = !_battleController.IsHideTowerUpArraysSetting && 
						PlayerID == _battleController.ControlledPlayerID && 
						!IsMaxLevel() && 
						!isTransformInProgress; // трансформация не идет
		
		bool needShow = value && (isSingleSelected || SoldierCount >= 0.8f * NextLevelUpCost); // если башня выделена, либо солдат достатоно для прокачки осталось 20%

		if (isLevelUpButtonVisible != needShow)
		{
			SetVisibleLevelUpButton(needShow);
		}
	}

	private void OnShowTransformButtons()
	{
		if (_transformButtons != null)
		{
			_transformButtons.UpdateSelectedButton(GetTowerType(), Element);

			// The gift button is offered only to the controlled owner and targets the first ally,
			// if any.
			if (PlayerID == _battleController.ControlledPlayerID)
			{
				BattlePlayer[] players = _battleController.GetAllyPlayers();
				if (players != null && players.Length > 0) {
				    _transformButtons.InitializeGiftButton(players[0].playerId, players[0].element);	
				}
				else {
					_transformButtons.HideGiftButton();	
				}
			}
			else
			{
				_transformButtons.HideGiftButton();
			}

		}
	}

	protected void OnClickTransformButton(TowerType type)
	{
		_battleController.TryChangeTowerType (UniqueID, type);
	}
	
	protected void OnClickGiftTower(byte playerID)
	{
		_battleController.TryGiftTowerToPlayer(playerID, this);
	}

	/// <summary>
	/// The ratio is 0 for EMPTY and full when capacity is 0. Otherwise it is count over capacity,
	/// so 30 of 60 gives 0.5.
	/// </summary>
	private void UpdateCountRatioUI()
	{
		if (_towerPowerCloud != null)
		{
			if (Element == ElementType.EMPTY) {
				_towerPowerCloud.SetCountRatio(0f);
			}
			else  if(MaxSoldierCapacity == 0) 
			{
				_towerPowerCloud.SetCountRatio(1f);
			} 
			else 
			{
				_towerPowerCloud.SetCountRatio(SoldierCount / MaxSoldierCapacity);	
			}
		}
	}
	
	private void RecoverySoldiers()
	{
		if (Element == ElementType.EMPTY) {
			return;
		}
		// The added step is not capped, so the count can end slightly above MaxSoldierCapacity.
		if (_soldiersRecoverySpeed != 0 && SoldierCount < MaxSoldierCapacity) {
			SetSoldierCount(SoldierCount + _soldiersRecoverySpeed * Time.deltaTime);
		}	
	}
	
	/// <summary>
	/// Detaches the handlers attached in InitializeTower.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if (_levelUpgradeButton)
		{
			_levelUpgradeButton.OnMouseDownEvent -= OnClickLevelUpButton;
		}
		if (_transformButtons != null)
		{
			_transformButtons.OnClickTransformButton -= OnClickTransformButton;
			_transformButtons.OnClickGiftTower -= OnClickGiftTower;
			_transformButtons.OnClickShowTransformButtons -= OnShowTransformButtons;
		}
	}
	
	private void OnClickLevelUpButton(ClickedElement button)
	{
		// Rechecked at click time because the count may have changed since the arrow was drawn.
		// Only a request is sent; Level is not changed here.
		if (CanLevelUp())
		{
			_battleController.TryLevelUpTower(UniqueID, Level + 1);
		}
	}
}
