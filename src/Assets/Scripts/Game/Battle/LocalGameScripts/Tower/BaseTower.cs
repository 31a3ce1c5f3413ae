/*
 * Base behaviour for a battle tower. It holds the owner, level, element and soldier count, and
 * drives the tower's visuals: power cloud, customize sprite, attack arrow, shield particles and a
 * stack of effect components. InitializeTower must run once before anything else. It binds the
 * active battle controller, swaps a placeholder cloud for a prefab instance, syncs effects, then
 * applies element and values. Effect components live in _towerEffects, are looked up by type and
 * are stacked by list index. Update counts the MAGIC_PROTECT value down as a timer, and mouse
 * hover is reported through TowerEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;
using Battle.Tower;
using Battle.InitializeData;
using Battle.Controller;

public abstract class BaseTower : CachedTransform
{
	/// <summary>
	/// Signature of TowerEvent, raised by the mouse handlers with MOUSE_ENTER or MOUSE_EXIT and
	/// this tower.
	/// </summary>
	public delegate void OnTowerEvent(TowerEventType mouseEvent, BaseTower targetTower);

	[HideInInspector]
	public float lastSendSquadTime;
	[HeaderAttribute("TransformGO")]
	public Transform enterTowerPoint;

	public abstract TowerType GetTowerType();

	protected TowerCustomizeComponent _towerCustomizeComponent;
	/// <summary>
	/// Scaled by Random.value in InitializeTower, so each tower gets its own delay between 0 and
	/// 0.5.
	/// </summary>
	protected static float UPDATE_HELP_VISIBLE_DELAY = 0.5f;
	
	protected TowerPowerCloud _towerPowerCloud;
	protected bool _initialized; 
	protected AttackArrow _attackArrow;
		
	/// <summary>
	/// OnMouseOver is called every frame while hovered, so this flag makes MOUSE_ENTER fire once
	/// per hover until OnMouseExit clears it.
	/// </summary>
	private bool _isMouseOver = false;
	/// <summary>
	/// Order matters: an entry's index sets its vertical offset in UpdateEffectComponentPositions.
	/// Stays null until InitializeTower, so only FindTowerEffect copes with an uninitialized tower.
	/// </summary>
	private List<TowerEffectComponent> _towerEffects;
	
	public event OnTowerEvent TowerEvent;

	public byte PlayerID {
		get;
		private set;
	}
	
	public byte UniqueID {
		get;
		private set;
	}
	
	public int Level {
		get;
		protected set;
	}

	public bool IsWarningVisible {
		get;
		private set;
	}
	
	public ElementType Element {
		get;
		protected set;
	}

	public float SoldierCount {
		get;
		private set;
	}

	public bool isSelected {
		get;
		private set;
	}
	
	public bool isSingleSelected {
		get;
		private set;
	}

	protected BattleController _battleController {
		get;
		private set;
	}
	
	public virtual void InitializeTower(TowerInitializeData initializeData)
	{
		// A second call is logged and ignored, so re-initialization must go through
		// UpdateTowerValues or SynchronizeData instead.
		if (_initialized)
		{
			Debug.Log ("tower already initialized");
			return;
		}
		_initialized = true;
		_towerEffects = new List<TowerEffectComponent>();
		
		// Set before the element lookup and before UpdateTowerValues, which both read the
		// controller.
		_battleController = BattleManager.Instance.ActiveBattle;
		
		cachedTransform.position = initializeData.position;
		UniqueID = initializeData.towerID;
		
		PlayerID = initializeData.playerID;
		Element = _battleController.GetElementByPlayerID(PlayerID);
		
		Level = initializeData.level;

		// The child cloud only marks a position: a prefab instance is spawned there, parented to
		// the tower, and the marker is destroyed.
		TowerPowerCloud powerCloud = GetComponentInChildren<TowerPowerCloud>();
		if (powerCloud != null)
		{
			_towerPowerCloud = Instantiate(BattleFactory.Instance.resCollection.powerCloudPrefab, powerCloud.transform.position, Quaternion.identity);
			_towerPowerCloud.transform.SetParent(cachedTransform);
			Destroy(powerCloud.gameObject);
		}
		_attackArrow = GetComponentInChildren<AttackArrow>();
		
		_updateHelpDelay = UPDATE_HELP_VISIBLE_DELAY * Random.value;
		SetWarningVisible(false);
		
		SynchronizeTowerEffects(initializeData.towerEffects);
		
		// Builds the customize component before UpdateTowerValues, so that method's deselect
		// reaches the new selection circle.
		ChangeTowerElement(Element);
		UpdateTowerValues(initializeData);
		
		name = "(" + UniqueID + ") " + Element.ToString() + " " + Level;
	}
		
	public void SetVisibleCloud(bool value)
	{
		if (_towerPowerCloud != null)
		{
			_towerPowerCloud.gameObject.SetActive(value);
		}	
	}
	
	public void ShowAttentionTowerEffect()
	{
		PooledEffect attentionEffect = BattleFactory.Instance.effectPrefabCollection.towerAttentionEffect;
		if (attentionEffect != null)
		{
			attentionEffect = Instantiate(attentionEffect);
			attentionEffect.cachedTransform.SetParent(cachedTransform, false);
			attentionEffect.SetStartColorForAllParticles(ElementValues.GetColorByElement(Element));
		}
	}

	//Shield
	private ParticleTemporaryEffect _protectRuneEffect;
	
	/// <summary>
	/// The effect is created lazily on the first true, using the big prefab for DEFENSIVE towers
	/// and the small one otherwise. After that, calls only toggle emission. A false before creation
	/// does nothing.
	/// </summary>
	public void SetVisibleProtectShieldEffect(bool value)
	{
		if (_protectRuneEffect != null)
		{
			if (value)
			{
				_protectRuneEffect.gameObject.SetActive(true);
			}
			_protectRuneEffect.SetEmissionState(value);
		}
		else if (value)
		{
			ParticleTemporaryEffect effectPrefab = null;
			if (GetTowerType() == TowerType.DEFENSIVE) {
				effectPrefab = BattleFactory.Instance.effectPrefabCollection.magicShieldEffectBig;
			}
			else {
				effectPrefab = BattleFactory.Instance.effectPrefabCollection.magicShieldEffectSmall;
			}
			_protectRuneEffect = Instantiate(effectPrefab);
			_protectRuneEffect.transform.SetParent(cachedTransform, false);
		}
	}

	/// <summary>
	/// Reconciles components with an incoming list. A type that already exists is reused and its
	/// value overwritten; a new type is instantiated. Every existing component whose type is absent
	/// from the list is destroyed, and a null list clears all of them. If the incoming list is
	/// empty and nothing exists, it returns early.
	/// </summary>
	public void SynchronizeTowerEffects(TowerEffect[] effects)
	{
		if (effects == null || effects.Length == 0)
		{
			if (_towerEffects.Count == 0)
			{
				return;
			}
		}
		
		List<TowerEffectComponent> newTowerEffects = null;
		if (effects != null)
		{
			newTowerEffects = new List<TowerEffectComponent>();
			
			for (int i = 0; i < effects.Length; i++)
			{
				TowerEffectComponent towerEffect = FindTowerEffect(effects[i].effectType);
				if (towerEffect == null)
				{
					towerEffect = Instantiate(BattleFactory.Instance.resCollection.towerEffectComponentPrefab);
					towerEffect.Initialize(effects[i]);
					if (_towerPowerCloud != null) {
						towerEffect.cachedTransform.SetParent(_towerPowerCloud.GetEffectsContainer());
					}
					else {
						towerEffect.cachedTransform.SetParent(cachedTransform);
					}
					towerEffect.SetVisibleText(isSelected && isSingleSelected);
				}
				else
				{
					// Taking the match out of the old list leaves only unmatched components for
					// the destroy loop below. A duplicate type in effects therefore finds nothing
					// on its second pass and gets a second component.
					_towerEffects.Remove(towerEffect);
					towerEffect.SetEffectValue(effects[i].effectValue);
				}
				
				if (towerEffect != null)
				{
					towerEffect.SetVisibleText(GameSettings.ALWAYS_SHOW_TOWER_EFFECTS || (isSelected && isSingleSelected));	
					newTowerEffects.Add(towerEffect);
				}
			}
		}
		
		// At this point _towerEffects holds only the components whose types were not in effects.
		for (int i = 0; i < _towerEffects.Count; i++)
		{
			Destroy(_towerEffects[i].gameObject);
		}
		_towerEffects.Clear();
		
		if (newTowerEffects != null) {
			_towerEffects.AddRange(newTowerEffects);	
		}
		
		UpdateEffectComponentPositions();
	}

	/// <summary>
	/// Adds a delta rather than setting a value: an existing value of 2 with difference 3 becomes
	/// 5. A missing type starts at the difference, and UNKNOWN yields null.
	/// </summary>
	public TowerEffectComponent ChangeOrCreateTowerEffect(TowerEffectType effectType, float effectDifference)
	{
		if (effectType == TowerEffectType.UNKNOWN) {
			return null;
		}
		
		TowerEffectComponent effect = FindTowerEffect(effectType);
		if (effect == null)
		{
			effect = Instantiate(BattleFactory.Instance.resCollection.towerEffectComponentPrefab);
			effect.Initialize(new TowerEffect(effectType, effectDifference));
			
			AddTowerEffect(effect);
		}
		else
		{
			effect.SetEffectValue(effect.GetEffectValue() + effectDifference);
		}
		
		return effect;
	}
	
	/// <summary>
	/// Same lookup as ChangeOrCreateTowerEffect, but it overwrites the value with
	/// effect.effectValue.
	/// </summary>
	public TowerEffectComponent SetOrCreateTowerEffect(TowerEffect effect)
	{
		if (effect.effectType == TowerEffectType.UNKNOWN) {
			return null;
		}
		
		TowerEffectComponent towerEffect = FindTowerEffect(effect.effectType);
		if (towerEffect == null)
		{
			towerEffect = Instantiate(BattleFactory.Instance.resCollection.towerEffectComponentPrefab);
			towerEffect.Initialize(effect);
			
			AddTowerEffect(towerEffect);
		}
		else
		{
			towerEffect.SetEffectValue(effect.effectValue);
		}
		
		return towerEffect;
	}

	public virtual void UpdateTowerValues(TowerInitializeData initializeData)
	{
		PlayerID = initializeData.playerID;
		// A tower that passes out of the controlled player's hands loses its selection and warning
		// icon.
		if (PlayerID != _battleController.ControlledPlayerID) {
			SetSelected(false);
			SetWarningVisible(false);
		}
		
		SetSoldierCount(initializeData.soldiersCount, true);
	}

	/// <summary>
	/// Snapshots only carry the soldier count, and it is applied without the instant UI flag.
	/// </summary>
	public virtual void SynchronizeData(TowerSnapshotData data)
	{
		if (data == null) {
			return;
		}	
		
		SetSoldierCount(data.soldiersCount);
	}

	/// <summary>
	/// Returns a fresh array in list order, so callers can't change the components' list through
	/// it.
	/// </summary>
	public TowerEffect[] GetTowerEffects()
	{
		TowerEffect[] effects = new TowerEffect[_towerEffects.Count];
		for (int i = 0; i < _towerEffects.Count; i++)
		{
			effects[i] = _towerEffects[i].GetTowerEffect();
		}
		return effects;
	}

	public bool ContainsEffect(TowerEffectType type)
	{
		for (int i = 0; i < _towerEffects.Count; i++)
		{
			if (_towerEffects[i].GetEffectType() == type) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first component of the type, or null, including before InitializeTower has run.
	/// </summary>
	private TowerEffectComponent FindTowerEffect(TowerEffectType effectType)
	{
		if (_towerEffects == null) {
			return null;
		}
		
		for (int i = 0; i < _towerEffects.Count; i++)
		{
			if (_towerEffects[i].GetEffectType() == effectType)
			{
				return _towerEffects[i];
			}
		}
		return null;
	}
	
	private void AddTowerEffect(TowerEffectComponent effectComponent)
	{
		_towerEffects.Add(effectComponent);
		if (_towerPowerCloud != null) {
			effectComponent.cachedTransform.SetParent(_towerPowerCloud.GetEffectsContainer());
		}
		else {
			effectComponent.cachedTransform.SetParent(cachedTransform);
		}

		UpdateEffectComponentPositions();
		effectComponent.SetVisibleText(GameSettings.ALWAYS_SHOW_TOWER_EFFECTS || (isSelected && isSingleSelected));
	}

	/// <summary>
	/// Only unlists and restacks the component; the caller must destroy its GameObject, as Update
	/// does.
	/// </summary>
	protected void RemoveTowerEffect(TowerEffectComponent effectComponent)
	{
		_towerEffects.Remove(effectComponent);
		UpdateEffectComponentPositions();
	}
	
	/// <summary>
	/// Returns 0 for an absent type, so a missing effect and a zero-valued one look the same.
	/// </summary>
	public float GetEffectValue(TowerEffectType effectType) 
	{
		TowerEffectComponent effect = FindTowerEffect(effectType);
		if (effect == null) {
			return 0f;
		}

		return effect.GetEffectValue();
	}

	public void SetArrowTargetPosition(Vector3 arrowPos)
	{
		if (_attackArrow != null)
		{
			_attackArrow.SetArrowTarget(arrowPos);	
		}
	}

	/// <summary>
	/// isSingleSelected can only be true while selected. Deselecting also hides the attack arrow.
	/// Effect text is not refreshed here; UpdateVisibleTowerEffects does that.
	/// </summary>
	public virtual void SetSelected(bool value, bool isSingleTarget = false)
	{
		isSelected = value;
		if (value) {
			isSingleSelected = isSingleTarget;
		}
		else {
			isSingleSelected = false;
			if (_attackArrow != null) {
				_attackArrow.SetActive(false);	
			}
		}
		SetVisibleSelectedCircle(value);
	}

	public void UpdateVisibleTowerEffects()
	{
		for (int i = 0; i < _towerEffects.Count; i++)
		{
			_towerEffects[i].SetVisibleText(GameSettings.ALWAYS_SHOW_TOWER_EFFECTS || (isSelected && isSingleSelected));	
		}
	}
	
	public void SetVisibleSelectedCircle(bool value)
	{
		if (_towerCustomizeComponent != null) {
			_towerCustomizeComponent.SetSelected(value);
		}
	}	

	[SerializeField]
	private SpriteRenderer _helpIcon;
	private float _updateHelpDelay;
	
	public void SetWarningVisible(bool value)
	{
		IsWarningVisible = value;
		if (_helpIcon != null) {
			_helpIcon.enabled = value;
		}
	}	
	
	/// <summary>
	/// The MAGIC_PROTECT value counts seconds left and only decreases in PLAY state, so a value of
	/// 1.5 lasts 1.5 seconds of play. At zero, the rune particles are told to finish and the
	/// component is unlisted and destroyed. _battleController is null before InitializeTower, which
	/// skips this.
	/// </summary>
	protected virtual void Update()
	{
		if (_battleController != null && _battleController.State == BattleState.PLAY) {
			TowerEffectComponent shield = FindTowerEffect(TowerEffectType.MAGIC_PROTECT);
			if (shield != null) {
				shield.SetEffectValue(shield.GetEffectValue() - Time.deltaTime);
				if (shield.GetEffectValue() <= 0f)
				{
					if (_protectRuneEffect != null) {
						_protectRuneEffect.DestroyEffect();
					}
					RemoveTowerEffect(shield);
					Destroy(shield.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Empty hook for subclasses; BaseTransformTower uses it for regeneration and transformation
	/// timing.
	/// </summary>
	public virtual void LocalUpdate()
	{
	}
	
	public virtual void SetSoldierCount (float newCount, bool instantlyUpdateUI = false)
	{
		// Negative counts clamp to zero: -3 becomes 0.
		if (newCount < 0f) {
			newCount = 0f;
		}
		
		SoldierCount = newCount;
		if (_towerPowerCloud != null) {
			_towerPowerCloud.SetCount(SoldierCount, instantlyUpdateUI);
		}
	}

	/// <summary>
	/// Replaces the customize component with one for the new element and type. Its selection circle
	/// shows only if this tower is selected and owned by the controlled player. The cloud and arrow
	/// are then recoloured.
	/// </summary>
	public virtual void ChangeTowerElement(ElementType element)
	{
		Element = element;
		
		if (_towerCustomizeComponent != null) {
			_towerCustomizeComponent.DestroyCustomize();		
		}
		
		_towerCustomizeComponent = BattleFactory.Instance.CreateTowerCustomize(GetTowerType(), element);
		
		if (_towerCustomizeComponent != null)
		{
			bool isActive = (PlayerID == _battleController.ControlledPlayerID && isSelected);
			_towerCustomizeComponent.SetSelected(isActive);
			_towerCustomizeComponent.cachedTransform.SetParent(cachedTransform);
			_towerCustomizeComponent.cachedTransform.localPosition = Vector3.zero;
			_towerCustomizeComponent.UpdateSpritesOrder();
			_towerCustomizeComponent.SetLevel(Level);
		}
		
		if (_towerPowerCloud != null) {
			_towerPowerCloud.SetElementAndLevel(element, Level);
		}
		
		if (_attackArrow != null) {
			_attackArrow.Initialize(element);	
		}
	}

	private void UpdateEffectComponentPositions()
	{
		for (int i = 0; i < _towerEffects.Count; i++)
		{
			// Stacks entries downward by 0.065 units each: index 2 sits at y = -0.13.
			_towerEffects[i].cachedTransform.localPosition = new Vector3(0f, -0.065f * i, 0f);
		}
	}

	protected virtual void OnDestroy()
	{
	}

	//Для отслеживания наведенного курсора на башню
	private void OnMouseOver()
	{
		// Hover begins: notify listeners once.
		if (!_isMouseOver) {
			_isMouseOver = true;
			if (TowerEvent != null) {
				TowerEvent(TowerEventType.MOUSE_ENTER, this);	
			}
		}
	}
	
	private void OnMouseExit()
	{
		// Resets the flag so the next hover raises MOUSE_ENTER again.
		_isMouseOver = false;
		if (TowerEvent != null) {
			TowerEvent(TowerEventType.MOUSE_EXIT, this);
		}
	}
}
