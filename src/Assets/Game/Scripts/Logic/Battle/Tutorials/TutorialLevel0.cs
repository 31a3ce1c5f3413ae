/*
 * Runs the first scripted tutorial battle as a step machine over Tutorial0Step, narrowing what the
 * player may do at each step. Initialize finds the key towers by UniqueID, builds the tutorial
 * overlay, hides most battle UI and locks tower selection, then starts a coroutine that plays the
 * opening fog and lightning sequence before moving to SELECT_TOWER. From there, Update polls the
 * board each frame to advance steps. The TrySendSquad and TryLevelUpTower overrides filter player
 * commands and advance steps when the expected move is made. In the last step, sending toward
 * towers 1 or 2, or tower 3 turning fire, rouses the enemy AI into a fire-focused attack.
 */
using Battle;
using UnityEngine;
using System.Collections;

namespace Tutorial
{
    class TutorialLevel0 : TutorialBattleController
    {
        /// <summary>
        /// Overlay instance created in Initialize; its OnClickContinue event drives
        /// OnClickContinueTutorial.
        /// </summary>
        private TutorialView0 _tutorialView;

        /// <summary>
        /// Declaration order matters: TrySendSquad compares steps with &lt;, so this order is the
        /// order the tutorial advances.
        /// </summary>
        public enum Tutorial0Step
        {
            LIGHTNING,
            SELECT_TOWER,
            SENT_ATTACK,
            CHANGE_ATTACK_RATIO,
            SENT_SECOND_ATTACK,
            WAIT_BEFORE_LEVEL_UP,
            LEVEL_UP,
            WAIT_BEFORE_ATTACK_ENEMY,
            ATTACK_ENEMY
        }

        /// <summary>
        /// Starts at LIGHTNING, during which every send is refused and Update only mirrors the fog
        /// alpha.
        /// </summary>
        Tutorial0Step _step = Tutorial0Step.LIGHTNING; 

        /// <summary>
        /// Found by type in Initialize; if several towers match, the last one in the array is kept.
        /// </summary>
        TutorialFireTreeTower _fireTree;

        /// <summary>
        /// Towers with UniqueID 4 and 6, the targets of the two scripted attacks, later checked for
        /// FIRE element and level.
        /// </summary>
        BaseTransformTower _firstPlayerTower;
        BaseTransformTower _secondPlayerTower;

        /// <summary>
        /// Seconds spent in CHANGE_ATTACK_RATIO; after 5 the step advances on its own.
        /// </summary>
        float _autoChangeAttackRatioTimer = 0.0f;

        /// <summary>
        /// Set once the matching tower has started leveling; when both are true the level-up step
        /// ends.
        /// </summary>
        bool _towerBeginLevelUp4 = false;
        bool _towerBeginLevelUp6 = false;

        /// <summary>
        /// Guards ArouseEnemy so the warnings and AI change happen once.
        /// </summary>
        bool _arouseEnemy = false;

        /// <summary>
        /// Tower with UniqueID 3; if it turns fire during ATTACK_ENEMY the enemy is roused.
        /// </summary>
        BaseTower _triggerEnemyTower;

        /// <summary>
        /// Null until ShowSelectTowerStep adds it, which Update checks before reading it.
        /// </summary>
        Utils.Transforms.RuntimeChangeAlpha _foggingAlphaChanger;

        public TutorialLevel0() : base()
        {

        }

        /// <summary>
        /// Returns false without calling base before SENT_ATTACK and during CHANGE_ATTACK_RATIO, so
        /// the player cannot send until the scripted moves are reached.
        /// </summary>
        public override bool TrySendSquad(byte controlledID, byte sourceTowerID,
            byte targetTowerID, float soldiersCount)
        {   
            if(_step < Tutorial0Step.SENT_ATTACK || 
               _step == Tutorial0Step.CHANGE_ATTACK_RATIO)
            {
                return false;
            }

            if(_step == Tutorial0Step.SENT_ATTACK)
            {
                // Only tower 0 to tower 4 is accepted here; any other pair is refused.
                if(sourceTowerID == 0 && targetTowerID == 4)
                {
                    // The player's chosen amount is replaced, so this scripted attack always
                    // carries 12.
                    soldiersCount = 12;
                    // enable action for light tower
                    _fireTree.SetStep(1);
                    _step = Tutorial0Step.CHANGE_ATTACK_RATIO;
                    // Ratio buttons were hidden in Initialize and appear only now.
                    _battleView.SetVisibleAttackRatioButtons(true);
                    _tutorialView.ShowChangeAttackRatioStep();
                    return base.TrySendSquad(controlledID, sourceTowerID, targetTowerID, soldiersCount);
                }
                else
                {
                    return false;
                }
            }

            if(_step == Tutorial0Step.SENT_SECOND_ATTACK)
            {
                // Small sends are raised, e.g. 6 becomes 25, while 14 stays 14; only tower 0 to
                // tower 6 is then accepted.
                if(soldiersCount < 10)
                {
                    soldiersCount = 25;
                }

                if (sourceTowerID == 0 && targetTowerID == 6)
                {
                    _step = Tutorial0Step.WAIT_BEFORE_LEVEL_UP;
                    _tutorialView.HideDoubleAttackStep();
                    return base.TrySendSquad(controlledID, sourceTowerID, targetTowerID, soldiersCount);
                }
                else
                {
                    return false;
                }
            }

            // Covers WAIT_BEFORE_LEVEL_UP, LEVEL_UP and WAIT_BEFORE_ATTACK_ENEMY: free play except
            // against towers 1, 2 and 3.
            if(_step < Tutorial0Step.ATTACK_ENEMY)
            {
                if(targetTowerID == 1 ||
                   targetTowerID == 2 ||
                   targetTowerID == 3)
                {
                    return false;
                }
                return base.TrySendSquad(controlledID, sourceTowerID, targetTowerID, soldiersCount);
            }

            // In ATTACK_ENEMY every send goes to base, and targeting 1 or 2 rouses the enemy
            // whatever the send's result.
            bool sucsessful = base.TrySendSquad(controlledID,
                                                sourceTowerID,
                                                targetTowerID,
                                                soldiersCount);

            if (targetTowerID == 1 ||
                targetTowerID == 2)
            {
                ArouseEnemy();
            }

            return sucsessful;
        }

        /// <summary>
        /// Base decides whether the level-up happens; only a successful one during LEVEL_UP marks
        /// tower 4 or 6 and hides its warning. Update's WAIT_BEFORE_LEVEL_UP branch may already
        /// have set these flags.
        /// </summary>
        public override bool TryLevelUpTower(byte towerID, int level)
        {
            bool sucsessfull = base.TryLevelUpTower(towerID, level);
            if (sucsessfull && _step == Tutorial0Step.LEVEL_UP)
            {
                if (towerID == 4)
                {
                    _towerBeginLevelUp4 = true;
                    _tutorialView.HideLevelUpWarning(0);
                }
                else if (towerID == 6)
                {
                    _towerBeginLevelUp6 = true;
                    _tutorialView.HideLevelUpWarning(1);
                }
                
                if(_towerBeginLevelUp4 && _towerBeginLevelUp6)
                {
                    _step = Tutorial0Step.WAIT_BEFORE_ATTACK_ENEMY;
                    _tutorialView.HideLevelUpStep();
                }
            }
            return sucsessfull;
        }

        protected override void Initialize(ILevelData levelData)
        {
            // Runs first so _towers is filled before the scan below.
            base.Initialize(levelData);

            for (int i = 0; i < _towers.Length; i++)
            {
                if (_towers[i] is TutorialFireTreeTower)
                {
                    _fireTree = _towers[i] as TutorialFireTreeTower;
                }

                if(_towers[i].UniqueID == 4)
                {
                    _firstPlayerTower = _towers[i] as BaseTransformTower;
                }
                else if (_towers[i].UniqueID == 6)
                {
                    _secondPlayerTower = _towers[i] as BaseTransformTower;
                }
                else if(_towers[i].UniqueID == 3)
                {
                    _triggerEnemyTower = _towers[i];
                }

                // Clouds start hidden; the fire tree's appears at the end of the intro, and the
                // rest once it is selected.
                _towers[i].SetVisibleCloud(false);
            }

            // Subscribed to Continue before the overlay is added to the battle canvas.
            _tutorialView = Object.Instantiate(TutorialManager.Instance.prefabResources.tutorialView0).GetComponent<TutorialView0>();
            _tutorialView.OnClickContinue += OnClickContinueTutorial;
            _battleView.AddToCanvasGO(_tutorialView);

            // Starts on ratio button 1; continuing from CHANGE_ATTACK_RATIO switches it to 3.
            _battleView.SetSelectedAttackRatioButton(1);
            _battleView.SetVisiblePowerBarUI(false);
            _battleView.SetVisibleAttackRatioButtons(false);
            _battleView.SetVisibleSurrenderButton(false);
            // Full fog covers the screen until the intro coroutine fades it.
            _battleView.SetScreenFoggingAlpha(1);

            // Selection stays locked until the intro coroutine unlocks it.
            _inputCommander.SetLockTowersSelecting(true);

            StartCoroutine(ShowSelectTowerStep());
        }


        /// <summary>
        /// Timed intro of about 7.1 s: two fog passes, lightning, fog alpha down to 0 over 0.2 s,
        /// up to 0.3, then toward 0.9 over 1.2 s; selection unlocks 0.7 s into that last fade and
        /// SELECT_TOWER starts 0.8 s later.
        /// </summary>
        IEnumerator ShowSelectTowerStep()
        {
            yield return new WaitForSeconds(3.0f);
            _tutorialView.SetFoggingPass(0);
            yield return new WaitForSeconds(2.1f);
            _tutorialView.SetFoggingPass(1);
            yield return new WaitForSeconds(0.1f);
            _fireTree.ShowLightningAnim();
            // From here Update copies currAlphaRatio to the screen fog each frame while the step
            // is LIGHTNING.
            _foggingAlphaChanger = gameObject.AddComponent<Utils.Transforms.RuntimeChangeAlpha>();
            _foggingAlphaChanger.MoveToValuePass(0.0f, 0.2f);
            yield return new WaitForSeconds(0.2f);
            _foggingAlphaChanger.MoveToValuePass(0.30f, 0.2f);
            yield return new WaitForSeconds(0.2f);
            _foggingAlphaChanger.MoveToValuePass(0.9f, 1.2f);
            yield return new WaitForSeconds(0.7f);
            _inputCommander.SetLockTowersSelecting(false);
            yield return new WaitForSeconds(0.8f);
            _fireTree.SetVisibleCloud(true);

            // Surrender is offered only when the targeted tutorial battle index is not 0.
            if (TutorialManager.Instance.targetTutorialBattleIndex != 0)
            {
                _battleView.SetVisibleSurrenderButton(true);
            }

            _step = Tutorial0Step.SELECT_TOWER;
            _tutorialView.ShowSelectStep();
        }

        /// <summary>
        /// Polls only while the state is PLAY; SENT_ATTACK, SENT_SECOND_ATTACK and LEVEL_UP are
        /// advanced by the command overrides instead.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (State != BattleState.PLAY)
            {
                return;
            }

            switch(_step)
            {
                case Tutorial0Step.LIGHTNING:
                {
                    if (_foggingAlphaChanger != null)
                    {
                        _battleView.SetScreenFoggingAlpha(_foggingAlphaChanger.currAlphaRatio);
                    }
                }
                break;
                case Tutorial0Step.SELECT_TOWER:
                {
                    if(_fireTree.isSelected)
                    {
                        _step = Tutorial0Step.SENT_ATTACK;
                        _tutorialView.ShowSimpleAttackStep();
                        for (int i = 0; i < _towers.Length; i++)
                        {
                            _towers[i].SetVisibleCloud(true);
                        }
                    }
                }
                break;
                case Tutorial0Step.CHANGE_ATTACK_RATIO:
                {
                    // Counts only PLAY time, since Update returns early in other states.
                    _autoChangeAttackRatioTimer += Time.deltaTime;
                    // A ratio of 1.0 advances the step just as the continue button does.
                    if(_autoChangeAttackRatioTimer > 5.0f ||
                        GetAttackRatio() == 1.0f)
                    {
                        OnClickContinueTutorial();
                    }
                }
                break;
                case Tutorial0Step.WAIT_BEFORE_LEVEL_UP:
                {
                    // Once both towers are fire, the enemy AI starts with 3, and a tower already
                    // above level 0 or transforming is credited at once, so LEVEL_UP can end in
                    // the same frame.
                    if(_firstPlayerTower.Element == ElementType.FIRE &&
                       _secondPlayerTower.Element == ElementType.FIRE)
                    {
                        _step = Tutorial0Step.LEVEL_UP;
                        _tutorialView.ShowLevelUpStep();

                        _enemyAI.Initialize(3);

                        if (_firstPlayerTower.Level > 0 ||
                            _firstPlayerTower.isTransformInProgress)
                        {
                            _towerBeginLevelUp4 = true;
                            _tutorialView.HideLevelUpWarning(0);
                        }

                        if (_secondPlayerTower.Level > 0 ||
                            _secondPlayerTower.isTransformInProgress)
                        {
                            _towerBeginLevelUp6 = true;
                            _tutorialView.HideLevelUpWarning(1);
                        }

                        if (_towerBeginLevelUp4 && _towerBeginLevelUp6)
                        {
                            _step = Tutorial0Step.WAIT_BEFORE_ATTACK_ENEMY;
                            _tutorialView.HideLevelUpStep();
                        }
                    }
                }
                break;
                case Tutorial0Step.WAIT_BEFORE_ATTACK_ENEMY:
                {
                    // Both towers must have finished leveling, not merely be in progress.
                    if(_firstPlayerTower.Level > 0 &&
                       _secondPlayerTower.Level > 0)
                    {
                        _step = Tutorial0Step.ATTACK_ENEMY;
                        _tutorialView.ShowLevelWinStep();
                        _battleView.SetVisiblePowerBarUI(true);

                        for (int i = 0; i < _towers.Length; i++)
                        {
                            // Highlights the dark towers the player must now attack.
                            if (_towers[i].Element == ElementType.DARK)
                            {
                                _towers[i].ShowAttentionTowerEffect();
                            }
                        }
                    }
                }
                break;
                case Tutorial0Step.ATTACK_ENEMY:
                {
                    if(!_arouseEnemy)
                    {
                        if (_triggerEnemyTower.Element == ElementType.FIRE)
                        {
                            ArouseEnemy();
                        }
                    }
                }
                break;
            }
        }


        /// <summary>
        /// Repeat calls return early; otherwise shows warnings on dark towers and schedules their
        /// removal.
        /// </summary>
        void ArouseEnemy()
        {
            if(_arouseEnemy)
            {
                return;
            }
            _arouseEnemy = true;

            StartCoroutine(HideEnemyWarnings());

            for (int i = 0; i < _towers.Length; i++)
            {
                if (_towers[i].Element == ElementType.DARK)
                {
                    _towers[i].SetWarningVisible(true);
                }                   
            }
        }

        IEnumerator HideEnemyWarnings()
        {
            // After 2 s the warnings go and the enemy AI gets full attack priority, commits half
            // its reserve and targets only fire towers.
            yield return new WaitForSeconds(2.0f);

            for (int i = 0; i < _towers.Length; i++)
            {
                if (_towers[i].Element == ElementType.DARK)
                {
                    _towers[i].SetWarningVisible(false);
                }
            }

            _enemyAI.attackPrioritet = 1.0f;
            _enemyAI.reserveSoldiersAttackRatio = 0.5f;
            _enemyAI.attackOnlyFire = true;
        }

        /// <summary>
        /// Acts only in CHANGE_ATTACK_RATIO, so later clicks do nothing; it also resumes PLAY state
        /// and selects ratio button 3.
        /// </summary>
        void OnClickContinueTutorial()
        {
            if(_step == Tutorial0Step.CHANGE_ATTACK_RATIO)
            {
                _battleView.SetSelectedAttackRatioButton(3);
                _step = Tutorial0Step.SENT_SECOND_ATTACK;
                _tutorialView.ShowSecondAttackStep();
                ChangeBattleState(BattleState.PLAY);
            }
        }


        protected override void OnBattleEnd()
        {
            // Base end handling runs before the overlay is hidden.
            base.OnBattleEnd();

            _tutorialView.SetActive(false);
        }
    }
}
