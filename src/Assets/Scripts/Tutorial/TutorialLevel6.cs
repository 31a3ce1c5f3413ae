/*
 * Runs a scripted tutorial battle in which the player protects the altar, as a step machine held
 * in _step. Step 0 waits on the paused intro dialog. Step 1 accepts only turning tower 3
 * DEFENSIVE. Step 2 waits until that tower reference compares null, then starts the protect
 * countdown. Step 3 waits for the altar to reach WAIT_USE_SPELL. Step 4 allows collecting the
 * altar rune. Step 5 shows help for the rune and resumes play on Continue. Overrides of the base
 * controller's Try methods gate player actions by step, while Update advances the steps and spawns
 * dark elementals on a timer.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Battle;
using Battle.Squad;
using Battle.Tower;
using Battle.InitializeData;
using Battle.Notifications;
using Battle.Tower.MapEditor;

namespace Tutorial
{
	public class TutorialLevel6: TutorialBattleController 
	{
		private TutorialView6 _tutorialView;

		private BaseTransformTower 	_firstTransformTower;
		private AltarTower			_altar;
		private int					_step;
		private Vector2				_startRuneAnchorePosition;

		private bool				_isProtectInProgress;
		private float				_spawnIntervalTimer;
		/// <summary>
		/// Counts down in seconds only while _isProtectInProgress, and
		/// CheckEndAndGetBattleResultGame holds back a result of 1 while it stays positive.
		/// </summary>
		private float				_protectedLevelTimer = PROTECT_TIME;
		private static int 			PROTECT_TIME = 180;

		private List<SpawnPoint> 	_spawnPoints;

		private bool				_stayAliveQuestComplite;


		public TutorialLevel6()
		{
		}

		public override void InitializeFromPrefab(LevelDataPrefab levelData)
		{
			base.InitializeFromPrefab (levelData);

			// Spawner indices used by SpawnEnemyElemental follow the order of these components,
			// and every spawn point belongs to the DARK element.
			SpawnInitializeComponent[] spawnPointsArray = levelData.GetSpawnComponents ();
			_spawnPoints = new List<SpawnPoint> ();
			for (int i = 0; i < spawnPointsArray.Length; i++)
			{
				_spawnPoints.Add (new SpawnPoint(this, spawnPointsArray[i].towerID, ElementType.DARK));
			}
		}
			
		protected override void Initialize(ILevelData levelData)
		{
			//ignore skill tree
			this.IsHideTowerUpArraysSetting = true;

			battleType = BattleType.PROTECT;

			base.Initialize(levelData);
			IsAllowedTowerTransform = true;

			if(_inputCommander != null)
			{
				_inputCommander.SetLockTowersSelecting(true);
			}

			//enemy AI
			_enemyAI.Initialize(3);
			_enemyAI.attackPrioritet = 2.0f;
			_enemyAI.minAttackCount = 3.0f;
			_enemyAI.reserveSoldiersAttackRatio = 0.0f;

			// The battle pauses shortly after starting, and the first Continue click at step 0
			// switches it to PLAY.
			StartCoroutine (PauseGameAfterDelay (0.1f));

			//View
			_tutorialView = GameObject.Instantiate (TutorialManager.Instance.prefabResources.tutorialView6).GetComponent<TutorialView6>();
			_tutorialView.OnClickContinue += OnClickContinueTutorial;
			_battleView.AddToCanvasGO (_tutorialView);

			StartCoroutine (ShowAttackDescription ());

			_firstTransformTower = FindTowerByID<BaseTransformTower> (3);
			_altar = FindTowerByID<AltarTower> (0);

			// Starting with an empty rune list and a hidden rune panel keeps runes out of play
			// until step 4 shows the panel again.
			SetPlayerRunes (new List<Battle.Runes.Rune> ()); //no runes

			_battleView.runesUI.SetActive (false);

			//start enemy attack
			StartCoroutine ("ShowLeftAttackPaths");
		}

		public override bool TryLevelUpTower (byte towerID, int level)
		{
			// Tower 3 cannot be upgraded until its transform has moved the tutorial to step 2.
			if (_step < 2 && towerID == 3)
				return false;
			
			return base.TryLevelUpTower (towerID, level);
		}

		public override void TryCollectAltarRune (AltarTower tower)
		{
			// Runes cannot be collected before step 4. The altar state is read before the base
			// call so the check uses the state at the moment of the click.
			if (_step < 4)
				return;

			bool shouldShowTutorial = (tower.altarState == AltarState.WAIT_USE_SPELL);
			
			base.TryCollectAltarRune(tower);

			if (_step == 4 && shouldShowTutorial) 
			{
				_step = 5;
				_tutorialView.ShowAttackRuneDescription ();
				// The panel's position is saved so the Continue click at step 5 can restore it.
				_startRuneAnchorePosition = _battleView.runesUI.cachedRectTransform.anchoredPosition;
				_battleView.runesUI.cachedRectTransform.anchoredPosition = RUNE_UI_ANCHORE_POSITION;

				StartCoroutine (PauseGameAfterDelay (0.1f));
			}
		}

		protected override Battle.Runes.Rune AltarCreateRune ()
		{
			return new Battle.Runes.Rune (RuneType.ATTACK_DAMAGE_BUFF, 1);
		}

		public override bool TrySendSquad(byte controlledID, byte sourceTowerID, byte targetTowerID, float soldiersCount)
		{
			//fix soldiers count send
			if (sourceTowerID == 0 && _step < 5 && _altar != null) 
			{
				// Before step 5, the altar (tower 0) keeps at least 30 soldiers when it sends. For
				// example, with 50 in the altar, a request for 40 becomes 20.
				if (_altar.SoldierCount - soldiersCount < 30.0f) 
				{
					soldiersCount = _altar.SoldierCount - 30.0f;
				}
			}

			return base.TrySendSquad (controlledID, sourceTowerID, targetTowerID, soldiersCount);
		}

		public override bool TryChangeTowerType (byte towerIndex, TowerType newTowerType)
		{
			//prohibit change altar type
			if (_step < 5 && towerIndex == 0)
				return false;

			// At step 1 only the DEFENSIVE transform of tower 3 is accepted. It moves the tutorial
			// to step 2 and unlocks the controls one second later.
			if (_step == 1) 
			{
				if (towerIndex == 3 && newTowerType == TowerType.DEFENSIVE) //first tower by index
				{
					_step = 2;
					_tutorialView.ShowTransformInProgressStep ();
					StartCoroutine (UnlockControllAfterDelay ());

					return base.TryChangeTowerType (towerIndex, newTowerType);
				} 
				else 
				{
					return false;
				}
			}

			return base.TryChangeTowerType (towerIndex, newTowerType);
		}
			
		IEnumerator UnlockControllAfterDelay ()
		{
			yield return new WaitForSeconds(1.0f);
			// Shows the upgrade arrows again, since they were hidden in Initialize.
			IsHideTowerUpArraysSetting = false;

			//Unlock controll
			if(_inputCommander != null)
			{
				_inputCommander.SetLockTowersSelecting(false);
			}
		}

		protected void OnClickContinueTutorial()
		{
			// Only steps 0 and 5 react to Continue, and both resume play.
			if (_step == 0)
			{
				_step = 1;
				ChangeBattleState (BattleState.PLAY);

				_tutorialView.ShowTransformStep ();
				_firstTransformTower.ShowAttentionTowerEffect ();
				_firstTransformTower.SetSelected (true, true);
				_firstTransformTower.SetVisibleTransformButtons (true);
			} 
			else if(_step == 5)
			{
				_battleView.runesUI.cachedRectTransform.anchoredPosition = _startRuneAnchorePosition;
				_tutorialView.HideDialog();
				ChangeBattleState (BattleState.PLAY);
			}
		}

		protected override void OnBattleEnd ()
		{
			base.OnBattleEnd ();
			_tutorialView.SetActive (false);
		}

		protected IEnumerator ShowAttackDescription()
		{
			yield return new WaitForSeconds (2.0f);
			if (_battleView.battleQuestsUI != null) 
			{
				_battleView.battleQuestsUI.SetVisible (true);
				// The quest payload carries CompliteType.ANY and the countdown length in seconds.
				_battleView.battleQuestsUI.OnQuestEvent (BattleQuestType.STAY_ALIVE_TIME, BattleQuestEventStep.ADDED, new short[]{(short)CompliteType.ANY, (short)PROTECT_TIME});
			}
			yield return new WaitForSeconds (1.5f);
			_tutorialView.ShowProtectBattleDescription ();
		}

		/// <summary>
		/// Repeats every 2 seconds, starting ShowEnemyAttackPaths for the paths from towers 9, 10
		/// and 11 to the first transform tower. Update stops it by name when step 2 ends, which is
		/// why Initialize starts it by name.
		/// </summary>
		protected IEnumerator ShowLeftAttackPaths()
		{
			yield return new WaitForSeconds (2.0f);
			TowerPath path1 = FindPath(9, _firstTransformTower.UniqueID);
			TowerPath path2 = FindPath(10, _firstTransformTower.UniqueID);
			TowerPath path3 = FindPath(11, _firstTransformTower.UniqueID);
			TowerPath[] pathsArray = new TowerPath[]{path1, path2, path3};
			while (true) 
			{
				StartCoroutine (ShowEnemyAttackPaths (ElementType.DARK, pathsArray));
				yield return new WaitForSeconds (2.0f);	
			}
		}

		protected override void Update()
		{
			base.Update();

			// Steps and the countdown only advance in PLAY, so a pause freezes the timer.
			if (State != BattleState.PLAY)
				return;

			//tutorial steps
			if (_step == 2) 
			{
				// The tutorial leaves step 2 only once the tracked transform tower compares null.
				if (_firstTransformTower == null) 
				{
					_step = 3;
					StopCoroutine ("ShowLeftAttackPaths");
					_isProtectInProgress = true;
				}
			}
			else if (_step == 3 && _altar.altarState == AltarState.WAIT_USE_SPELL) 
			{
				_step = 4;
				_battleView.runesUI.SetActive (true);
				_tutorialView.ShowCollectAltarRune ();
			}

			//protect timer logic
			if (_isProtectInProgress) 
			{
				_protectedLevelTimer -= Time.deltaTime;
				// Shows whole seconds rounded up, so 12.3 seconds left displays as 13.
				_battleView.SetLevelTimerText (Mathf.Ceil (_protectedLevelTimer).ToString ("f0"));

				_spawnIntervalTimer -= Time.deltaTime;
				// At most one elemental spawns per frame, and SpawnEnemyElemental resets the
				// interval each time.
				if (_spawnIntervalTimer < 0.0f)
				{
					SpawnEnemyElemental ();
				}

				if (_protectedLevelTimer <= 0.0f) 
				{
					_isProtectInProgress = false;
					_battleView.SetLevelTimerText (string.Empty);
					if (_battleView.battleQuestsUI != null) 
					{
						_battleView.battleQuestsUI.OnQuestEvent (BattleQuestType.STAY_ALIVE_TIME, BattleQuestEventStep.COMPLITED, new short[]{(short)CompliteType.ANY});
					}
				}
			}
		}

		private void SpawnEnemyElemental()
		{
			int spawnerIndex = 0;
			float power = 0.0f;
			// Phases depend on the seconds left. Above 120, the spawner is one of 0 to 2 and the
			// interval shrinks from 1.6 to about 1.27. Power is 1 to 2 plus elapsed seconds
			// divided by 20, so at 150 seconds left it is 2.5 to 3.5.
			if (_protectedLevelTimer > 120.0f) //1 spawn point
			{
				spawnerIndex = (int)(3.0f * UnityEngine.Random.value);
				_spawnIntervalTimer = 0.6f + _protectedLevelTimer / PROTECT_TIME;
				power = 1.0f + UnityEngine.Random.value + (PROTECT_TIME - _protectedLevelTimer) / 20.0f;
			}
			else if (_protectedLevelTimer > 60.0f) //2 spawn points
			{
				// Between 60 and 120 seconds left, spawners 0 to 2 are used, or 7 to 9 on a coin
				// flip; CreateEnemyElemental ignores those if the list is shorter. At 60 seconds
				// left, power reaches 4 to 7.
				spawnerIndex = (int)(3.0f * UnityEngine.Random.value);
				if (UnityEngine.Random.value > 0.5f) 
				{
					spawnerIndex += 7;
				}
				_spawnIntervalTimer = 0.8f + 0.2f * UnityEngine.Random.value;
				power = 2.0f + UnityEngine.Random.value + (1.0f + UnityEngine.Random.value) * (120.0f - _protectedLevelTimer) / 30.0f;
			}
			else //3 spawn points
			{
				// Below 60 seconds left, any spawner can be picked. Power is 6 to 8 plus (60 minus
				// the time left) divided by 20, so at 40 seconds left it is 7 to 9.
				spawnerIndex = (int)(_spawnPoints.Count * UnityEngine.Random.value);
				_spawnIntervalTimer = 0.6f + 0.2f * UnityEngine.Random.value;
				power = 6.0f + 2.0f * UnityEngine.Random.value + (60.0f - _protectedLevelTimer) / 20.0f;

				if (UnityEngine.Random.value < 0.35f) //add propability burst attack
				{
					// A burst sets power to 25 and scales the interval by 17.5 divided by the old
					// power. For example, an old power of 7 multiplies the interval by 2.5.
					_spawnIntervalTimer *= 17.5f / power;
					power = 25;
				}
			}

			CreateEnemyElemental (spawnerIndex, power);
		}

		private void CreateEnemyElemental(int spawnerIndex, float power)
		{
			if (spawnerIndex < 0 || spawnerIndex >= _spawnPoints.Count)
				return;

			// The spawn point's nearest tower is kept only if it is FIRE; otherwise the spawn
			// point is asked for its nearest enemy tower.
			BaseTower targetTower = FindTowerByID (_spawnPoints [spawnerIndex].nearestTowerID);
			//ignore towers other elements
			if (targetTower == null || targetTower.Element != ElementType.FIRE) 
			{
				targetTower = _spawnPoints [spawnerIndex].FindNearestEnemyTower();
			}

			if (targetTower == null)
				return;
			
			SquadInitializeData initData = new SquadInitializeData ();
			// Player 3 matches the value passed to _enemyAI.Initialize.
			initData.playerID = 3;
			initData.squadID = _lastSquadID;
			initData.pathDirection = new PathDirection(_spawnPoints [spawnerIndex].spawnerID, targetTower.UniqueID);
			initData.soldiersPower = power;
			initData.squadKind = SquadKind.DEFAULT_SOLDIER_SQUAD;
			initData.moveSpeed = 0.171f;

			AttackAction attackAction = new AttackAction (BattleTime, initData);

			// The id is read before the increment, so consecutive spawns get distinct squad ids.
			_lastSquadID++;

			ExecuteAttackAction (attackAction);
		}

		protected override int CheckEndAndGetBattleResultGame()
		{
			int result = base.CheckEndAndGetBattleResultGame ();

			// A base result of 1 is held back as 0 while time remains, so that result cannot end
			// the battle before the countdown reaches zero.
			if (result == 1 && _protectedLevelTimer > 0.0f) 
			{
				result = 0;
			}

			return result;
		}
	}
}
