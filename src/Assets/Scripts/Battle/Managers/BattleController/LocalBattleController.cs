/*
 * Runs a battle locally for a single controlled player. It turns player commands (sending squads,
 * levelling or retyping towers, using and collecting runes, surrendering) into action objects and
 * executes them right away. On each tick it resolves squad arrivals, defensive tower shots and
 * finished tower transformations. Squad and bullet IDs come from two counters that advance only
 * when an action actually executes. Initialize fills the player slots, runs the base setup and
 * switches to PLAY, after which Update checks every half second for a win or loss, assigns rewards
 * and ends the battle; derived classes supply experience, altar runes and end rules through
 * virtual methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


using Battle.Action;
using Battle.Runes;
using Battle.Squad;
using Battle.Tower;
using Battle.Tower.MapEditor;
using Battle.InitializeData;

namespace Battle.Controller
{
	public abstract class LocalBattleController : BattleController
	{

		/// <summary>
		/// Next squad ID. It advances only when an attack executes, so a delayed send takes its ID
		/// at the moment it fires, not when it was scheduled.
		/// </summary>
		protected int _lastSquadID = 0;
		/// <summary>
		/// Next bullet ID, advanced once per defensive shot.
		/// </summary>
		protected int _lastBulletID = 0;

		/// <summary>
		/// Seconds accumulated toward the next end-of-battle check in Update; reset once it passes
		/// half a second.
		/// </summary>
		private float _checkEndTimer = 0f;

		protected LocalBattleController () {}

		/// <summary>
		/// For each initializer of type SPECIAL, the tower it refers to is initialized with null
		/// and reparented beside this controller. When that tower's scene has no name, a copy is
		/// instantiated first at the same position. If the level data itself has no scene name, its
		/// background map is instantiated as well. Initialize runs last, after the special towers
		/// exist.
		/// </summary>
		public virtual void InitializeFromPrefab(LevelDataPrefab levelData)
		{
			TowerInitializerComponent[] initTowers = levelData.GetComponentsInChildren<TowerInitializerComponent>();
			for (int i = 0; i < initTowers.Length; i++) 
			{
				if (initTowers[i].towerType != TowerType.SPECIAL)
					continue;

				TowerInitializerComponent initTower = initTowers[i];

				BaseTower t = initTower.createdTower;
				if (initTower.createdTower.gameObject.scene.name == null)
				{
					t = (Instantiate(initTower.createdTower)).GetComponent<BaseTower>();
					t.cachedTransform.position = initTower.createdTower.cachedTransform.position;
				}
				if (t != null)
				{
					t.InitializeTower(null);
					t.cachedTransform.SetParent(transform.parent);
				}
			}

			bool isMap = levelData.gameObject.scene.name != null;

			if (!isMap)
			{
				BackgroundMapComponent bcg = levelData.GetComponentInChildren<BackgroundMapComponent>();
				Instantiate(bcg);
			}

			Initialize(levelData);
		}

		#region GIFT TOWER

		/// <summary>
		/// Local battles do not support gifting towers, so this always refuses.
		/// </summary>
		public override bool TryGiftTowerToPlayer(byte targetPlayer, BaseTransformTower tower)
		{
			return false;
		}

		#endregion



		#region RUNES API

		/// <summary>
		/// The tower and rune are looked up before the base call. A UseRuneAction is executed only
		/// when both exist and the tower is not under MAGIC_PROTECT, and it carries the rune's own
		/// type and level.
		/// </summary>
		public override void ApplyRuneTarget(byte towerID, byte runeID)
		{
			BaseTower tower = FindTowerByID(towerID);
			Rune rune = GetPlayerRune(runeID);
			base.ApplyRuneTarget (towerID, runeID);
			if (rune != null && tower != null 
				&& !tower.ContainsEffect(TowerEffectType.MAGIC_PROTECT))
			{
				ExecuteRuneAction(new UseRuneAction(this.BattleTime, ControlledPlayerID, towerID, runeID, rune.runeType, rune.level));
			}
		}

		/// <summary>
		/// Has no effect in a local battle.
		/// </summary>
		public override void SetDefenciveUltState (byte towerID, bool isOn)
		{
		}



		/// <summary>
		/// Creates the rune list on first use. A full list shows the no-place message whatever the
		/// altar state. A rune is collected only when the altar is in WAIT_USE_SPELL and there is
		/// space, with its content chosen by AltarCreateRune.
		/// </summary>
		public override void TryCollectAltarRune (AltarTower tower)
		{
			if (controlledBattlePlayer.runes == null)
				controlledBattlePlayer.runes = new List<Rune>();

			bool isSpace = controlledBattlePlayer.runes.Count < controlledBattlePlayer.maxRuneCounts;
			if (_battleView.runesUI != null && !isSpace)
			{
				_battleView.runesUI.ShowNoPlaceForNewRune();
			}

			if (tower.altarState == AltarState.WAIT_USE_SPELL && isSpace)
			{
				CollectRuneAction collectAction = new CollectRuneAction(this.BattleTime, ControlledPlayerID, RuneSourceType.ALTAR, tower.UniqueID, AltarCreateRune());
			
				ExecuteCollectRune(collectAction);
			}
		}

		#endregion

		#region ATTACK API

		/// <summary>
		/// Each source tower must be owned by controlledID and hold at least one soldier; it sends
		/// attackRatio of its soldiers. For example, 10 soldiers at ratio 0.5 sends 5, while 1
		/// soldier at 0.5 gives 0.5 and is skipped. Returns true whenever the battle is in PLAY and
		/// the list is non-empty, even if nothing was sent.
		/// </summary>
		public override bool TrySendSquads(byte controlledID, byte[] sourceTowersID, byte targetTowerID, float attackRatio)
		{
			if (State != BattleState.PLAY || sourceTowersID == null || sourceTowersID.Length == 0)
				return false;

			for (int i = 0; i < sourceTowersID.Length; i++)
			{
				BaseTower sourceTower = FindTowerByID(sourceTowersID[i]);
				if (sourceTower == null || sourceTower.PlayerID != controlledID || sourceTower.SoldierCount < 1)
					continue;

				float soldiersCount = sourceTower.SoldierCount * attackRatio;
				if (soldiersCount < 1)
					continue;

				TrySendSquad(controlledID, sourceTowersID[i], targetTowerID, soldiersCount);
			}

			return true;
		}

		/// <summary>
		/// The count is clamped to the tower's soldiers and must be at least 1, and a path must
		/// exist between the towers. Sends from one tower are spaced at least 0.7 seconds apart.
		/// For example, with the last send at 10.0 and BattleTime at 10.3, the action is timed 10.7
		/// and fires through a coroutine 0.4 seconds later. Soldiers are deducted and the squad ID
		/// assigned only when the attack executes.
		/// </summary>
		public override bool TrySendSquad(byte playerID, byte sourceTowerID, byte targetTowerID, float soldiersCount)
		{
			if (State != BattleState.PLAY)
				return false;

			BaseTower sourceTower = FindTowerByID(sourceTowerID);

			if (sourceTower != null && sourceTower.PlayerID == playerID)
			{
				if (soldiersCount > sourceTower.SoldierCount)
					soldiersCount = sourceTower.SoldierCount;
				if (soldiersCount < 1)
					return false;

				PathDirection direction = new PathDirection(sourceTowerID, targetTowerID);
				TowerPath path = FindPath(direction);

				if (path != null)
				{
					float minSendTimer = sourceTower.lastSendSquadTime + 0.7f;
					float actionTime = BattleTime;
					float waitTillSend = 0f;
					if (BattleTime < minSendTimer)
					{
						actionTime = minSendTimer;
						waitTillSend = minSendTimer - BattleTime;
					}
						
					SquadInitializeData squadData = new SquadInitializeData();

					squadData.playerID = playerID;
					squadData.squadID = _lastSquadID;
					squadData.pathDirection = direction;
					squadData.soldiersPower = soldiersCount;
					squadData.squadKind = SquadKind.DEFAULT_SOLDIER_SQUAD;
					squadData.moveSpeed = AbstractSquad.DEFAULT_MOVE_SPEED;
					
					AttackAction attack = new AttackAction(actionTime, squadData);

					if (waitTillSend == 0f)
					{
						sourceTower.SetSoldierCount(sourceTower.SoldierCount - soldiersCount);
						_lastSquadID++;
						ExecuteAttackAction(attack);
					}
					else
					{
						StartCoroutine(SendSquadWithDelay(waitTillSend, attack));
					}

					// Storing the scheduled time rather than the current one makes further sends
					// from this tower queue 0.7 seconds after this one.
					sourceTower.lastSendSquadTime = actionTime;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Chooses with equal chance between DEAL_DAMAGE at level 2 and DESTROY_LEVEL at level 0.
		/// </summary>
		protected virtual Rune AltarCreateRune()
		{
			Rune rune = null;
			if (UnityEngine.Random.value > 0.5f)
			{
				rune = new Rune(RuneType.DEAL_DAMAGE, 2);
			}
			else
			{
				rune = new Rune(RuneType.DESTROY_LEVEL, 0);
			}
			return rune;
		}

		/// <summary>
		/// Once the delay ends, the tower may have lost soldiers or changed owner, so ownership is
		/// checked and the power clamped again. The attack is dropped if the power is below 1 or
		/// the tower is gone.
		/// </summary>
		IEnumerator SendSquadWithDelay(float delay, AttackAction attack)
		{	
			yield return new WaitForSeconds(delay);
			BaseTower sourceTower = FindTowerByID(attack.squadData.pathDirection.sourceTowerID);
			if (sourceTower != null && attack.squadData.playerID == sourceTower.PlayerID) 
			{
				if (attack.squadData.soldiersPower > sourceTower.SoldierCount)
					attack.squadData.soldiersPower = sourceTower.SoldierCount;
				if (attack.squadData.soldiersPower < 1)
					yield break;
				sourceTower.SetSoldierCount(sourceTower.SoldierCount - attack.squadData.soldiersPower);
				attack.squadData.squadID = _lastSquadID;
				_lastSquadID++;
				ExecuteAttackAction(attack);
			}
		}

		#endregion

		#region TOWER API


		/// <summary>
		/// The target is the same type one level higher, with its duration taken from
		/// LEVEL_UP_TIMERS at the next level. The remaining soldiers are the current count minus
		/// NextLevelUpCost. For example, a level 0 tower with 20 soldiers and a cost of 8 begins
		/// changing to level 1 with 12.
		/// </summary>
		public override bool TryLevelUpTower (byte towerID, int level)
		{
			BaseTransformTower tower = FindTowerByID<BaseTransformTower>(towerID);
			if (tower != null && tower.CanLevelUp())
			{
				float time = BattleConstants.LEVEL_UP_TIMERS[tower.Level+1];
				TargetTransformValues newTower = new TargetTransformValues(tower.GetTowerType(), tower.PlayerID, tower.Level+1);
				float newCount = tower.SoldierCount - tower.NextLevelUpCost;
				
				BeginTransformTower action = new BeginTransformTower(BattleTime, towerID, time, newTower, newCount);
				ExecuteBeginTransformTower(action);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs only when IsAllowedTowerTransform holds. The new type starts at level 0, uses timer
		/// index 0 and keeps the full soldier count.
		/// </summary>
		public override bool TryChangeTowerType(byte towerIndex, TowerType newTowerType)
		{
			if (!IsAllowedTowerTransform)
				return false;

			BaseTransformTower tower = FindTowerByID<BaseTransformTower>(towerIndex);
			if (tower != null && tower.CanTransformTo(newTowerType))
			{
				float time = BattleConstants.LEVEL_UP_TIMERS[0];
				TargetTransformValues newTower = new TargetTransformValues(newTowerType, tower.PlayerID, 0);
				
				BeginTransformTower action = new BeginTransformTower(BattleTime, towerIndex, time, newTower, tower.SoldierCount);
				ExecuteBeginTransformTower(action);
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Arrivals from the controlled player are ignored after surrender, and a squad of the
		/// tower's element reinforces it. Otherwise the tower's armor buff, plus level+1 for a
		/// defensive tower, is subtracted from the squad's power, floored at 0, and the new count
		/// is the absolute difference. For example, a level 1 defensive tower with 8 soldiers
		/// against power 12 gives deal 10, so the attacker takes it with 2. On a tie the defender
		/// keeps the tower with 0.
		/// </summary>
		protected override void OnSquadCameToTower (AbstractSquad squad)
		{	
			if (squad.PlayerID == ControlledPlayerID && IsSurrender)
				return;
				
			BaseTower tower = FindTowerByID(squad.TargetTowerID);
			if (tower != null)
			{
				float bonus = 0f;
				float deal = squad.Power;
				float other = tower.SoldierCount;
				bool isWin = false;
				float count = 0f;

					if (squad.Element == tower.Element)
					{
						count = deal + other;
						tower.SetSoldierCount(count);
					}
					else
					{
						bonus += tower.GetEffectValue(TowerEffectType.ARMOR_BUFF);
						if (tower is DefensiveTower)
						{
							bonus += tower.Level + 1;
						}
						
						deal = Math.Max(0, deal - bonus);

						count = Mathf.Abs(other - deal); 

						isWin = other < deal;

						// The effect's amount is twice the defenders when the tower is captured,
						// otherwise four times the damage dealt.
						EnterHouseSoulsPooledEffect effect = SceneSingleton<BattlePoolsSingleton>.Instance.enterTowerEffectPool.GetFromPool() as EnterHouseSoulsPooledEffect;
						if (effect != null && tower.enterTowerPoint != null)
						{
							effect.SetSoulsElements(tower.Element, squad.Element, isWin ? (2f * other) : (4f * deal));
							effect.cachedTransform.position = tower.enterTowerPoint.position;
						}


						if (isWin)
						{
							if (tower is BaseTransformTower)
							{
								BaseTransformTower tTower = tower as BaseTransformTower;
								tTower.StopTransformation();
							}
							
							// A captured tower is rebuilt for the squad's player at its current
							// level with the surviving count, after any transformation in progress
							// is stopped.
							TowerInitializeData initTower = TowerInitializeData.ConstructDefaultData(tower, squad.PlayerID, count, tower.Level);
							SuccessTransformTower successTransform = new SuccessTransformTower(BattleTime, tower.UniqueID, initTower);
							ExecuteSuccessTransformTower(successTransform);
						}
						else
						{
							tower.SetSoldierCount(count);
						}
					}
			}
		}

		#endregion

		/// <summary>
		/// Every controlled tower is handed to player 0 with its soldiers and level before the base
		/// surrender. A loss reward is then assigned and the battle ended, provided a controlled
		/// player exists.
		/// </summary>
		public override void Surrender()
		{
			if (IsSurrender)
				return;

			for (int i = 0; i < _towers.Length; i++)
			{
				BaseTower tower = _towers[i];
				if (tower.PlayerID != ControlledPlayerID)
					continue;

				TowerInitializeData initTower = TowerInitializeData.ConstructDefaultData(tower, (byte)0, tower.SoldierCount, tower.Level);
				SuccessTransformTower successTransform = new SuccessTransformTower(BattleTime, tower.UniqueID, initTower);
				ExecuteSuccessTransformTower(successTransform);
				
			}
		
			base.Surrender();
			if (controlledBattlePlayer != null)
			{
				controlledBattlePlayer.rewards = new BattleRewards(false, CalcExpReward(false));
				OnBattleEnd();
			}
		}

		/// <summary>
		/// A player's element is the player ID cast directly to ElementType.
		/// </summary>
		public override ElementType GetElementByPlayerID (byte playerID)
		{
			return (ElementType)playerID;
		}

		/// <summary>
		/// Waits in Unity's scaled time, then moves the battle to PAUSED and tells the view to
		/// pause.
		/// </summary>
		protected IEnumerator PauseGameAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			ChangeBattleState(BattleState.PAUSED);

			_battleView.SetIsPause(true);
		}

		/// <summary>
		/// After the base handling, ATTACK_DAMAGE_BUFF adds a buff of 1. DEAL_DAMAGE keeps 70% of
		/// the soldiers, so 20 becomes 14. DESTROY_LEVEL stops a transformation in progress, or
		/// else drops a level and resets the tower's values. Both damaging runes do nothing on a
		/// protected tower; otherwise they leave a MAGIC_PROTECT effect of 10 afterwards.
		/// </summary>
		protected override void ExecuteRuneAction(UseRuneAction runeAction)
		{
			if (runeAction == null)
				return;

			base.ExecuteRuneAction (runeAction);

			BaseTower tower = FindTowerByID(runeAction.towerID);
			if (tower == null)
				return;

			bool isNeedProtect = false;

			switch (runeAction.runeType)
			{
			case RuneType.ATTACK_DAMAGE_BUFF:
				tower.ChangeOrCreateTowerEffect(TowerEffectType.ATTACK_DAMAGE_BUFF, 1f);
				break;
			case RuneType.DEAL_DAMAGE:
				if (!tower.ContainsEffect(TowerEffectType.MAGIC_PROTECT))
				{
					tower.SetSoldierCount(tower.SoldierCount * 0.7f);
					isNeedProtect = true;
				}
				break;
			case RuneType.DESTROY_LEVEL:
				if (!tower.ContainsEffect(TowerEffectType.MAGIC_PROTECT))
				{
					isNeedProtect = true;
					if (tower is BaseTransformTower)
					{
						BaseTransformTower trans = tower as BaseTransformTower;
						if (trans.isTransformInProgress)
						{
							trans.StopTransformation();
						}
						else if (trans.Level > 0)
						{
							trans.ChangeLevel(trans.Level - 1);
							// These defaults stay for tower types other than house and defensive.
							// A house takes capacity and price from its tables for the new level,
							// a defensive tower only its price.
							float s = 0;
							float p = - 1;
							if (trans.GetTowerType() == TowerType.HOUSE)
							{
								s = HouseTower.MAX_CAPACITY[trans.Level];
								p = HouseTower.LEVEL_UP_PRICE[trans.Level];
							}
							else if (trans.GetTowerType() == TowerType.DEFENSIVE)
							{
								p = DefensiveTower.LEVEL_UP_PRICE[trans.Level];
							}

							trans.SetTowerValues(s, p);

						}


				}
				}
				break;
			}
			if (isNeedProtect)
			{
				tower.SetOrCreateTowerEffect(new TowerEffect(TowerEffectType.MAGIC_PROTECT, 10f));
			}
		}

		protected override void Start ()
		{
			base.Start ();
		}



		/// <summary>
		/// While in PLAY, checks the result every half second; 1 is a win and -1 a loss, either of
		/// which assigns rewards and ends the battle.
		/// </summary>
		protected override void Update ()
		{
			base.Update ();

			if (State == BattleState.PLAY) 
			{
				_checkEndTimer += Time.deltaTime;
				if (_checkEndTimer > 0.5f)
				{
					_checkEndTimer = 0f;
					int result = CheckEndAndGetBattleResultGame();
					if (result == 1 || result == -1) 
					{
						bool isWin = result == 1;
						controlledBattlePlayer.rewards = new BattleRewards(isWin, CalcExpReward(isWin));
						OnBattleEnd();
					}
				}
			} 
		}

		/// <summary>
		/// Gives no experience here; subclasses override it to reward the player.
		/// </summary>
		protected virtual int CalcExpReward(bool isWin)
		{
			return 0;
		}

		/// <summary>
		/// The hit squad's power is set to its current power minus the bullet's damage through a
		/// BulletHitSquadAction.
		/// </summary>
		protected override void OnBulletHitSquad(BaseBullet bullet)
		{
			base.OnBulletHitSquad(bullet);

			AbstractSquad squad = FindSquadByID(bullet.TargetSquadID);
			if (squad != null)
			{
				BulletHitSquadAction action = new BulletHitSquadAction(BattleTime, squad.UniqueID, squad.Power - bullet.Damage);
				ExecuteBulletHitSquad(action);
			}
		}

		/// <summary>
		/// Replaces the controlled player's rune list and refreshes that player's runes panel when
		/// the view has one.
		/// </summary>
		protected void SetPlayerRunes(List<Rune> runes)
		{
			Debug.Log (ControlledPlayerID + " set players rune " + runes.Count);
			controlledBattlePlayer.runes = runes;

			BattlePlayerInformationUI playerInfo = _battleView.GetPlayerInformation(ControlledPlayerID);
			Debug.Log ("find player info" + (playerInfo != null));

			if (playerInfo != null)
			{
				playerInfo.UpdateRunesUI(controlledBattlePlayer.runes, controlledBattlePlayer.battleBonusValues);
			}
		}

		#region VIRTUALS

		/// <summary>
		/// The controlled player always has ID 1, takes its element, level, experience and name
		/// from PlayerManager, and may hold 3 runes. The second player slot is left null here. The
		/// players must be set before the base call, and the state becomes PLAY only after
		/// portraits and input are set up.
		/// </summary>
		protected override void Initialize(ILevelData levelData)
		{
			PlayerManager pManager = PlayerManager.Instance;

			ControlledPlayerID = 1;
			controlledBattlePlayer = new BattlePlayer(ControlledPlayerID, (byte)ElementType.EMPTY, pManager.SelectedElement, pManager.playerName);
			controlledBattlePlayer.level = PlayerManager.Instance.GetLevel(pManager.SelectedElement);
			controlledBattlePlayer.maxRuneCounts = 3;
			controlledBattlePlayer.expAtStart = pManager.GetCurrentExpirience(pManager.SelectedElement);

			_battlePlayers = new BattlePlayer[] { controlledBattlePlayer, null };

			base.Initialize(levelData);

			_battleView.InitializePlayerPortrets(_battlePlayers);
			InitializeInputControllers();
			ChangeBattleState(BattleState.PLAY);

			OnBattleStartPlay();
		}

		/// <summary>
		/// A loss is reported when the player surrendered or has neither towers nor power. A win is
		/// reported when every non-null opponent has neither, which also holds if there are none.
		/// The loss check comes first, so if both sides are empty it counts as a loss; otherwise it
		/// returns 0.
		/// </summary>
		protected virtual int CheckEndAndGetBattleResultGame()
		{
			bool isAnyControlled = false;
			bool isAnyEnemy = false;
			bool isControlledWithoutPower = true;
			bool isEnemyWithoutPower = true;

			for (int j = 0; j < _battlePlayers.Length; j++)
			{
				if (_battlePlayers[j] == null)
					continue;

				if (_battlePlayers[j].playerId == ControlledPlayerID)
				{
					isAnyControlled = _battlePlayers[j].towersCount > 0;
					isControlledWithoutPower = _battlePlayers[j].totalPower == 0;
				}
				else
				{
					if (!isAnyEnemy && _battlePlayers[j].towersCount > 0) {
						isAnyEnemy = true;
					}
					if (isEnemyWithoutPower && _battlePlayers[j].totalPower > 0) {
						isEnemyWithoutPower = false;
					}
				}
			}

			if (IsSurrender || (isControlledWithoutPower && !isAnyControlled))
			{
				return -1;
			}
			else if (isEnemyWithoutPower && !isAnyEnemy)
			{
				return 1;
			}

			return 0;
		}


		/// <summary>
		/// Skipped once the battle has ended. Each tower gets its local update, and a
		/// transformation whose time has run out is finished. The tower is rebuilt with the target
		/// type, owner and level and keeps its current soldiers.
		/// </summary>
		protected override void UpdateTowerTimers()
		{
			base.UpdateTowerTimers();
			if (State == BattleState.END)
				return;

			for (int i = 0; i < _towers.Length; i++)
			{
				_towers[i].LocalUpdate();
				if (_towers[i] is BaseTransformTower)
				{
					
					BaseTransformTower transformTower = _towers[i] as BaseTransformTower;
					if (transformTower.isTransformInProgress)
					{
						
						TargetTransformValues targetTower = transformTower.targetTransformValues;
						if (transformTower.transformationTimeLeft <= 0f && targetTower != null)
						{
							
							TowerInitializeData initTower = TowerInitializeData.ConstructDefaultData(transformTower.UniqueID, 
							                                transformTower.cachedTransform.position, 
							                                targetTower.towerType, 
							                                targetTower.controlledID, 
							                                transformTower.SoldierCount, 
							                                targetTower.level);

							SuccessTransformTower successTransform = new SuccessTransformTower(this.BattleTime, transformTower.UniqueID, initTower);
							ExecuteSuccessTransformTower(successTransform);
							transformTower.StopTransformation();
						}
					}
				}


				if (_towers[i] is DefensiveTower){
					UpdateDefensiveTowerState(_towers[i] as DefensiveTower);
				}
			}
		}

		/// <summary>
		/// Acts only on a tower with an element that is waiting to shoot. A shot costs
		/// SHOOT_COST_RATIO times level+1 soldiers and targets the first squad of another element
		/// within the elliptical range. Its damage is level+1 plus any attack buff. Firing moves
		/// the tower to RECOVERY, while a lack of soldiers or targets moves it to UPDATE_DELAY.
		/// </summary>
		private void UpdateDefensiveTowerState(DefensiveTower defTower)
		{
			if (defTower == null)
				return;

			if (defTower.Element != ElementType.EMPTY && defTower.State == DefensiveTowerState.WAIT_SHOOT)
			{
				float minSoldiersForShoot = BattleConstants.SHOOT_COST_RATIO * (defTower.Level + 1);
				bool hasEnoughForShoot = defTower.SoldierCount >= minSoldiersForShoot;
				if (!hasEnoughForShoot)
				{
					defTower.ChangeState(DefensiveTowerState.UPDATE_DELAY);
					return;
				}

				AbstractSquad squadInRadius = null;

				if (squadInRadius == null)
				{
					AbstractSquad[] squads = GetSquadsInRadius(defTower.cachedTransform.position, defTower.ShootDistance, BattleConstants.DEFENCIVE_CIRCLE_ELLIPTICITY);
					for (int i = 0; i < squads.Length; i++)
					{
						if (squads[i].Element != defTower.Element)
						{
							squadInRadius = squads[i];

							break;
						}
					}
				}

				if (squadInRadius != null)
				{

					DefensiveShootAction shootAction = new DefensiveShootAction(BattleTime, defTower.UniqueID, squadInRadius.UniqueID);

					float damage = defTower.Level + 1 + defTower.GetEffectValue(TowerEffectType.ATTACK_DAMAGE_BUFF);

					shootAction.SetBulletValues(_lastBulletID, defTower.Element, damage, BaseBullet.BULLET_SPEED, 0);
					_lastBulletID++;
					defTower.SetSoldierCount(defTower.SoldierCount - minSoldiersForShoot);

					ExecuteDefenciveShoot(shootAction);
					defTower.ChangeState(DefensiveTowerState.RECOVERY);
				}
				else
				{
					defTower.ChangeState(DefensiveTowerState.UPDATE_DELAY);
				}
			}
		}


		#endregion
	}
}
