/*
 * Runs the second tutorial battle as a step counter that limits what the player may do. Initialize
 * configures the enemy AI, schedules a pause and adds the tutorial view, then after 2.5 seconds
 * highlights tower 7 and shows its description. Clicking continue sets step 1 and returns the
 * battle to PLAY. Update then waits until more than two of the player's towers are selected (step
 * 2), and after that until tower 7 is owned by the player (step 3). TrySendSquad refuses every
 * squad before step 2 and, during it, allows only squads aimed at tower 7.
 */
using Battle;
using UnityEngine;
using System.Collections;

namespace Tutorial
{
    public class TutorialLevel2 : TutorialBattleController
    {
        TutorialView2 _tutorialView = null;


        /// <summary>
        /// 0 until continue is clicked, 1 while selecting towers, 2 while tower 7 must be captured,
        /// 3 afterwards; both Update and TrySendSquad branch on it.
        /// </summary>
        private int _step = 0;

        BaseTower _defenciveTower = null;

        public TutorialLevel2() : base()
        {

        }

        /// <summary>
        /// Returning false drops the request without reaching the base; controlledID and
        /// sourceTowerID are not checked, so these limits apply to every caller.
        /// </summary>
        public override bool TrySendSquad(byte controlledID, byte sourceTowerID,
            byte targetTowerID, float soldiersCount)
        {
            if (_step < 2)
            {
                return false;
            }

            if(_step == 2)
            {
                if (targetTowerID != 7)
                {
                    return false;
                }
                else
                {
                    return base.TrySendSquad(controlledID, sourceTowerID, targetTowerID, soldiersCount);
                }
            }

            return base.TrySendSquad(controlledID, sourceTowerID, targetTowerID, soldiersCount);
        }

        protected override void OnBattleEnd()
        {
            base.OnBattleEnd();

            _tutorialView.SetActive(false);
        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);
            _enemyAI.Initialize(3);

            // Attack priority is not set here; it is raised to 1.0 only when step 2 begins, in
            // Update.
            _enemyAI.maxLevelHouseTower = 2;
            _enemyAI.levelUpPrioritet = 1.0f;

            StartCoroutine(PauseGameAfterDelay(0.1f));
            _tutorialView = Object.Instantiate(TutorialManager.Instance.prefabResources.tutorialView2).GetComponent<TutorialView2>();
            _battleView.AddToCanvasGO(_tutorialView);

            StartCoroutine(ShowDefenciveTowerDescription());

            // Assigned after ShowDefenciveTowerDescription starts, which works because that
            // coroutine yields 2.5 seconds before it first reads this field.
            _defenciveTower = FindTowerByID(7);
        }

        IEnumerator ShowDefenciveTowerDescription()
        {
            yield return new WaitForSeconds(2.5f);

            if (_defenciveTower != null)
            {
                _defenciveTower.ShowAttentionTowerEffect();
            }

            _tutorialView.ShowDefenciveTowerDescription();
            // Subscribing only after the description is shown keeps an earlier click from
            // advancing the step; the handler unsubscribes itself, so it runs once.
            _tutorialView.OnClickContinue += OnClickContinueTutorial;
        }

        void OnClickContinueTutorial()
        {
            _tutorialView.OnClickContinue -= OnClickContinueTutorial;
            _step = 1;
            ChangeBattleState(BattleState.PLAY);
            _tutorialView.ShowSelectAllTowersStep();
        }

        protected override void Update()
        {
            base.Update();
            if (State != BattleState.PLAY)
            {
                return;
            }

            if(_step == 1)
            {
                // Selection is counted only on a left-button release, so each click or drag is
                // checked once, when it ends.
                if(Input.GetMouseButtonUp(0))
                {
                    int selectedTowerCount = 0;
                    for (int i = 0; i < _towers.Length; i++)
                    {
                        if(_towers[i].PlayerID == ControlledPlayerID && _towers[i].isSelected)
                        {
                            selectedTowerCount++;
                        }
                    }

                    // More than two means at least three of the player's towers selected at once:
                    // two selected stays on step 1, three advances to step 2.
                    if(selectedTowerCount > 2)
                    {
                        _step = 2;
                        if (_defenciveTower != null)
                        {
                            _defenciveTower.ShowAttentionTowerEffect();
                        }
                        _tutorialView.ShowAttackTowerStep();
                        _enemyAI.attackPrioritet = 1.0f;
                    }
                }
            }
            else if(_step == 2)
            {
                // Polled every frame; once tower 7 belongs to the player, step 3 lifts the target
                // limit in TrySendSquad.
                if(_defenciveTower.PlayerID == ControlledPlayerID)
                {
                    _step = 3;
                    _tutorialView.ShowFinalCommandStep();
                }
            }
        }
    }
}
