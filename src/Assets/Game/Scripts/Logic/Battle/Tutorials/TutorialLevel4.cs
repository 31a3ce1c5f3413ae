/*
 * Runs the fourth tutorial battle around altar tower 0, where a rune is cast for the enemy AI
 * every 10 seconds until the player captures the altar. Initialize configures the enemy AI,
 * schedules a pause, adds the tutorial view and sets the altar's rune progress to half; after 2.5
 * seconds the altar is highlighted and described. Clicking continue sets step 1 and resumes play.
 * In step 1, Update counts down a timer that drives the altar's progress bar and starts
 * OnEnemyUseRune. Capturing the altar sets step 2, and step 3 follows on a click or after 15
 * seconds; CheckEndAndGetBattleResultGame overrides the base result according to those steps.
 */
using Battle;
using Battle.Action;
using UnityEngine;
using System.Collections;

namespace Tutorial
{
    class TutorialLevel4 : TutorialBattleController
    {
        /// <summary>
        /// Seconds between enemy rune casts in step 1; also the divisor that turns the remaining
        /// time into altar progress.
        /// </summary>
        const float ENEMY_USE_RUNE_INTERVAL_SEC = 10.0f;

        TutorialView4 _tutorialView = null;


        private int _step = 0;

        AltarTower _altarTower = null;

        /// <summary>
        /// Starts at half the interval, so the first cast comes 5 seconds into step 1, matching the
        /// 0.5 progress set in Initialize.
        /// </summary>
        float _enemyUseRuneTimer = 5.0f;
        
        public TutorialLevel4() : base()
        {

        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);
            _enemyAI.Initialize(3);

            _enemyAI.maxLevelHouseTower = 3;
            _enemyAI.levelUpPrioritet = 1.0f;
            _enemyAI.attackPrioritet = 1.0f;

            StartCoroutine(PauseGameAfterDelay(0.2f));
            _tutorialView = Object.Instantiate(TutorialManager.Instance.prefabResources.tutorialView4).GetComponent<TutorialView4>();
            _battleView.AddToCanvasGO(_tutorialView);

            StartCoroutine(ShowAltarDescription());

            _altarTower = FindTowerByID<AltarTower>(0);
            if(_altarTower != null)
            {
                _altarTower.SetRuneProgress(0.5f);
            }
        }

        protected override void OnBattleEnd()
        {
            base.OnBattleEnd();

            _tutorialView.SetActive(false);
        }

        IEnumerator ShowAltarDescription()
        {
            yield return new WaitForSeconds(2.5f);

            if (_altarTower != null)
            {
                _altarTower.ShowAttentionTowerEffect();
            }

            _tutorialView.ShowAltarStep();
            _tutorialView.OnClickContinue += OnClickContinueTutorial;
        }

        IEnumerator ShowFinalDescription()
        {
            // Step 3 is reached either here, 15 seconds after the capture, or earlier through
            // OnClickTutorialAfterEndGame; both paths set the same value.
            yield return new WaitForSeconds(15.0f);
            _step = 3;         
        }

        void OnClickContinueTutorial()
        {
            _step = 1;
            _tutorialView.OnClickContinue -= OnClickContinueTutorial;
            ChangeBattleState(BattleState.PLAY);
            _tutorialView.HideAltarStep();
        }

        void OnClickTutorialAfterEndGame()
        {
            _step = 3;
            _tutorialView.OnClickContinue -= OnClickTutorialAfterEndGame;
            _tutorialView.HideDialog();
        }

        protected override void Update()
        {
            base.Update();
            if (State != BattleState.PLAY)
            {
                return;
            }

            if (_step == 1)
            {
                _enemyUseRuneTimer -= Time.deltaTime;
                if (_altarTower != null && _altarTower.PlayerID == 3)
                {
                    // Example: with 7.5 seconds left, progress is 1 - 7.5/10 = 0.25, and it
                    // reaches 1 when the timer hits 0. The bar is only updated while player 3 owns
                    // the altar.
                    _altarTower.SetRuneProgress(1.0f - _enemyUseRuneTimer / ENEMY_USE_RUNE_INTERVAL_SEC);
                }


                // The timer is reset before the coroutine is started, so only one cast begins per
                // interval even though the coroutine waits another 0.7 seconds.
                if(_enemyUseRuneTimer < 0)
                {
                    _enemyUseRuneTimer = ENEMY_USE_RUNE_INTERVAL_SEC;
                    StartCoroutine(OnEnemyUseRune());
                }

                // Only this check moves step 1 to step 2; the rune timer above keeps running every
                // step-1 frame, whoever owns the altar.
                if(_altarTower.PlayerID == ControlledPlayerID)
                {
                    _step = 2;
                    StartCoroutine(ShowFinalDescription());
                    _altarTower.ShowAttentionTowerEffect();
                    _tutorialView.ShowAfterWinMessage();
                    _tutorialView.OnClickContinue += OnClickTutorialAfterEndGame;
                }
                else
                {
                    // While the player does not own the altar, a ready spell is pushed back to
                    // PREPARE_SPELL with zero progress, so the altar never stays waiting to be
                    // used.
                    if(_altarTower.altarState == AltarState.WAIT_USE_SPELL)
                    {
                        _altarTower.SetRuneProgress(0.0f);
                        _altarTower.SetAltarState(AltarState.PREPARE_SPELL);
                    }
                }
            }
        }

        IEnumerator OnEnemyUseRune()
        {
            yield return new WaitForSeconds(0.7f);

            // Among the controlled player's towers, tracks the one with the most soldiers and,
            // among transform towers without MAGIC_PROTECT, the highest-level idle tower and the
            // highest-level tower still transforming.
            BaseTransformTower higgestLevelTower = null;
            BaseTransformTower higgestNowUpTower = null;
            BaseTower towerWithMaxSoldiers = null;
            for (int i = 0; i < _towers.Length; i++)
            {
                if (_towers[i].PlayerID != ControlledPlayerID)
                {
                    continue;
                }

                if (towerWithMaxSoldiers == null ||
                    towerWithMaxSoldiers.SoldierCount < _towers[i].SoldierCount)
                {
                    towerWithMaxSoldiers = _towers[i];
                }


                // The soldier check above runs first, so a tower with MAGIC_PROTECT can still
                // become the DEAL_DAMAGE target; protection only removes it from the level
                // targets.
                if (_towers[i] is BaseTransformTower)
                {
                    BaseTransformTower t = _towers[i] as BaseTransformTower;
                    if(t.ContainsEffect(TowerEffectType.MAGIC_PROTECT))
                    {
                        continue;
                    }

                    if (t.isTransformInProgress)
                    {
                        if (higgestNowUpTower == null || higgestNowUpTower.Level < t.Level )
                        {
                            higgestNowUpTower = t;
                        }
                    }
                    else
                    {
                        if (higgestLevelTower == null || higgestLevelTower.Level < t.Level)
                        {
                            higgestLevelTower = t;
                        }
                    }
                }
            }

            if (higgestLevelTower == null)
            {
                higgestLevelTower = higgestNowUpTower;
            }
            else
            {
                // A transforming tower is preferred once its level plus one reaches the idle
                // tower's level: idle level 3 and transforming level 2 gives 3 >= 3, so the
                // transforming tower is chosen.
                if(higgestNowUpTower != null && 
                    higgestNowUpTower.Level + 1 >= higgestLevelTower.Level)
                {
                    higgestLevelTower = higgestNowUpTower;
                }
            }

            // If no unprotected transform tower exists, no rune is cast at all, even when
            // towerWithMaxSoldiers is set.
            if(higgestLevelTower != null)
            {
                float enemySoldiersOnTowerWithMaxSoldiers = 0;
                if (towerWithMaxSoldiers != null)
                {
                    enemySoldiersOnTowerWithMaxSoldiers = towerWithMaxSoldiers.SoldierCount;
                }

                float enemySoldiersOnHiggestTower = 0;
                if (higgestLevelTower != null)
                {
                    // Value of the level target, taken as Level times 31; a level-3 tower gives
                    // 93.
                    enemySoldiersOnHiggestTower = higgestLevelTower.Level * 31;
                }
 
                UseRuneAction runeAction = null;
                // Example against a level-3 target (93): a tower with 100 soldiers receives
                // DEAL_DAMAGE; with 90 soldiers, the level target receives DESTROY_LEVEL instead.
                if (enemySoldiersOnTowerWithMaxSoldiers > enemySoldiersOnHiggestTower)
                {
                    runeAction = new UseRuneAction(BattleTime,
                                                   _enemyAI.ControlledPlayerID,
                                                   towerWithMaxSoldiers.UniqueID,
                                                   0,
                                                   RuneType.DEAL_DAMAGE,
                                                   2);
                }
                else
                {
                    runeAction = new UseRuneAction(BattleTime,
                                                  _enemyAI.ControlledPlayerID,
                                                  higgestLevelTower.UniqueID,
                                                  0,
                                                  RuneType.DESTROY_LEVEL,
                                                  2);
                }

                ExecuteRuneAction(runeAction);
            }
        }

        protected override int CheckEndAndGetBattleResultGame()
        {
            // The base result is replaced by 0 throughout step 2 and by 1 from step 3 on; in steps
            // 0 and 1 it passes through unchanged.
            int result = base.CheckEndAndGetBattleResultGame();

            if(_step == 2)
            {
                result = 0;
            }
            else if(_step >= 3)
            {
                result = 1;
            }

            return result;
        }
    }
}
