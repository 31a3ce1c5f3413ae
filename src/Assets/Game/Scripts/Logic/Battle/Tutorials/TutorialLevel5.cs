/*
 * Runs the fifth tutorial battle, which teaches runes through a step counter that goes from 0 to
 * 7. It overrides the base controller's squad, rune and altar hooks to enforce each step. The
 * player first gets three DESTROY_LEVEL runes to use on dark towers, then faces enemy houses that
 * reinforce the dark defensive towers, then collects a DEAL_DAMAGE rune from altar tower 4 and
 * uses it. Initialize looks up the altar, three enemy houses and three defensive towers by ID.
 * Continue clicks, Update, TryCollectAltarRune and ApplyRuneTarget advance the steps. The rune UI
 * is moved to RUNE_UI_ANCHORE_POSITION while runes are being taught and moved back afterwards.
 */
using Battle;
using Battle.Runes;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Tutorial
{
    public class TutorialLevel5 : TutorialBattleController
    {
        TutorialView5 _tutorialView = null;


        private int _step = 0;

        AltarTower _altarTower = null;

        /// <summary>
        /// Rune UI position saved in step 1 before it is moved; written back on entering step 4 and
        /// when FinalHideTutorial finishes.
        /// </summary>
        Vector2 _runeUIAnchoreStartPos;

        HouseTower[] _enemyHouses;
        DefensiveTower[] _enemyDefencive;

        /// <summary>
        /// Counts down from step 3 on; at or below zero, the next enemy house sends a squad. It
        /// starts at zero, so the first send happens on the first PLAY frame of step 3.
        /// </summary>
        float _enemyReinforcementTimer;

        /// <summary>
        /// Index into _enemyHouses of the next house to send; it advances modulo 3 and jumps to a
        /// house just hit by DESTROY_LEVEL.
        /// </summary>
        int _lastReinforcementTowerIndex;

        bool _showAttentionEnemyHouses = false;

        public TutorialLevel5() : base()
        {

        }

        public override bool TrySendSquad(byte controlledID, byte sourceTowerID,
            byte targetTowerID, float soldiersCount)
        {
            // Tower 4 is the altar found in Initialize; it cannot send squads until step 6, which
            // begins when its rune is collected.
            if(_step < 6 && sourceTowerID == 4)
            {
                return false;
            }
            return base.TrySendSquad(controlledID, sourceTowerID, targetTowerID, soldiersCount);
        }

        public override void TryCollectAltarRune(AltarTower tower)
        {       
            // Collection is ignored before step 5; the first collection in step 5 moves on to step
            // 6 and shows the damage rune description.
            if (_step < 5)
            {
                return;
            }

            base.TryCollectAltarRune(tower);
            if(_step == 5)
            {
                _step = 6;
                _tutorialView.ShowDamageRuneDescription();
            }
        }

        protected override Rune AltarCreateRune()
        {
            // During step 5, the altar yields a DEAL_DAMAGE rune with 2 as its second argument
            // instead of the base choice.
            if (_step == 5)
            {
                return new Rune(RuneType.DEAL_DAMAGE, 2);
            }

            return base.AltarCreateRune();
        }

        public override void ApplyRuneTarget(byte towerID, byte runeID)
        {
            BaseTower tower = FindTowerByID(towerID);
            // Only dark towers accept a rune target here; for any other tower the method returns
            // without calling the base, so the rune is not applied.
            if (tower.Element == ElementType.DARK)
            {
                Rune usedRune = GetPlayerRune(runeID);
                if (usedRune == null)
                {
                    return;
                }

                // Hitting an enemy house with DESTROY_LEVEL makes that house the next one to send
                // reinforcements, 0.3 seconds later.
                if(usedRune.runeType == RuneType.DESTROY_LEVEL)
                {
                    for (int i = 0; i < _enemyHouses.Length; i++)
                    {
                        if (_enemyHouses[i].UniqueID == towerID)
                        {
                            _enemyReinforcementTimer = 0.3f;
                            _lastReinforcementTowerIndex = i;
                            break;
                        }
                    }
                }

                base.ApplyRuneTarget(towerID, runeID);

                // Step 2 ends on the first applied rune. Step 6 ends when the damage rune is used,
                // which highlights every altar the player does not own.
                if (_step == 2)
                {
                    _step = 3;
                    StartCoroutine(PauseGameAfterDelay(0.1f));
                    _tutorialView.ShowProtectionEffectStep();
                }
                else if(_step == 6)
                {
                    _step = 7;
                    for (int i = 0; i < _towers.Length; i++)
                    {
                        if (_towers[i].GetTowerType() == TowerType.ALTAR &&
                            _towers[i].PlayerID != ControlledPlayerID)
                        {
                            _towers[i].ShowAttentionTowerEffect();
                        }
                    }
                    _tutorialView.FinalDescription();
                    StartCoroutine(FinalHideTutorial());
                }
            }
        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);

            StartCoroutine(PauseGameAfterDelay(0.1f));
            _tutorialView = Object.Instantiate(TutorialManager.Instance.prefabResources.tutorialView5).GetComponent<TutorialView5>();
            _tutorialView.OnClickContinue += OnClickContinueTutorial;
            _battleView.AddToCanvasGO(_tutorialView);

            StartCoroutine(ShowAltarDescription());

            _altarTower = FindTowerByID<AltarTower>(4);

            _enemyHouses = new HouseTower[3];
            _enemyDefencive = new DefensiveTower[3];

            _enemyHouses[0] = FindTowerByID<HouseTower>(8);
            _enemyHouses[1] = FindTowerByID<HouseTower>(9);
            _enemyHouses[2] = FindTowerByID<HouseTower>(10);

            _enemyDefencive[0] = FindTowerByID<DefensiveTower>(13);
            _enemyDefencive[1] = FindTowerByID<DefensiveTower>(11);
            _enemyDefencive[2] = FindTowerByID<DefensiveTower>(12);
        }

        IEnumerator FinalHideTutorial()
        {
            yield return new WaitForSeconds(15.0f);
            _tutorialView.HideDialog();
            _battleView.runesUI.cachedRectTransform.anchoredPosition = _runeUIAnchoreStartPos;
            // Step 7 is already set in ApplyRuneTarget; this only hides the dialog and moves the
            // rune UI back.
            _step = 7;            
        }

        protected override void OnBattleEnd()
        {
            base.OnBattleEnd();

            _tutorialView.SetActive(false);
        }

        IEnumerator ShowAltarDescription()
        {
            yield return new WaitForSeconds(2.5f);
            _tutorialView.ShowAltarDescription();

            if (_altarTower != null)
            {
                _altarTower.ShowAttentionTowerEffect();
            }

            _step = 1;
        }

        void OnClickContinueTutorial()
        {
            if(_step == 1)
            {
                _step = 2;
                ChangeBattleState(BattleState.PLAY);

                _tutorialView.ShowRuneUIStep();

                List<Rune> runes = new List<Rune>();
                runes.Add(new Rune(RuneType.DESTROY_LEVEL, 0));
                runes.Add(new Rune(RuneType.DESTROY_LEVEL, 0));
                runes.Add(new Rune(RuneType.DESTROY_LEVEL, 0));
                // These three runes become the player's runes for the first exercise.
                SetPlayerRunes(runes);

                _runeUIAnchoreStartPos = _battleView.runesUI.cachedRectTransform.anchoredPosition;
                _battleView.runesUI.cachedRectTransform.anchoredPosition = RUNE_UI_ANCHORE_POSITION;
                _battleView.runesUI.SetActive(true);
            }
            else if(_step == 3)
            {
                _step = 4;
                ChangeBattleState(BattleState.PLAY);
                _tutorialView.HideDialog();
                _battleView.runesUI.cachedRectTransform.anchoredPosition = _runeUIAnchoreStartPos;
            }
        }

        protected override void Update()
        {
            base.Update();
            if (State != BattleState.PLAY)
            {
                return;
            }

            if (_step == 2 && !_showAttentionEnemyHouses)
            {
                // Runs once because of _showAttentionEnemyHouses: the first time the player starts
                // choosing a rune target, the hint is hidden and the three enemy houses are
                // highlighted.
                if (IsSelectingRuneTarget())
                {
                    _showAttentionEnemyHouses = true;
                    _tutorialView.HideRuneUIStep();

                    for (int i = 0; i < _enemyHouses.Length; i++)
                    {
                        _enemyHouses[i].ShowAttentionTowerEffect();
                    }
                    
                }
            }

            if(_step >= 3)
            {
                _enemyReinforcementTimer -= Time.deltaTime;
                if(_enemyReinforcementTimer <= 0)
                {
                    // The next send comes after a random wait of 3 to 5 seconds.
                    _enemyReinforcementTimer = 3.0f + 2.0f * UnityEngine.Random.value;

                    HouseTower house = _enemyHouses[_lastReinforcementTowerIndex];
                    _lastReinforcementTowerIndex = (_lastReinforcementTowerIndex + 1) % 3;

                    // Only the excess above two thirds of capacity is sent. With a capacity of 30:
                    // 30 soldiers gives 30 - 19.8 = 10.2, which is over 3 and is sent; 22 soldiers
                    // gives 2.2, and nothing is sent.
                    float sendSoldirerCount = house.SoldierCount - 0.66f * house.MaxSoldierCapacity;
                    if(sendSoldirerCount > 3)
                    {
                        DefensiveTower lowestSoldierDefensive = null;
                        for (int i = 0; i < _enemyDefencive.Length; i++)
                        {
                            if(_enemyDefencive[i].Element != ElementType.DARK)
                            {
                                continue;
                            }

                            if (lowestSoldierDefensive == null)
                            {
                                lowestSoldierDefensive = _enemyDefencive[i];
                            }
                            else
                            {
                                // Picks the dark defensive tower with the fewest soldiers; because
                                // of <=, a tie goes to the later one in the array. Towers that are
                                // not dark are skipped, and if none are dark no squad is sent.
                                if (_enemyDefencive[i].SoldierCount <= lowestSoldierDefensive.SoldierCount)
                                {
                                    lowestSoldierDefensive = _enemyDefencive[i];
                                }
                            }
                        }

                        if(lowestSoldierDefensive != null)
                        {
                            // Goes through this class's TrySendSquad with player ID 3, so it is
                            // blocked only when the house's ID is 4, before step 6.
                            TrySendSquad(3, house.UniqueID, lowestSoldierDefensive.UniqueID, sendSoldirerCount);
                        }
                    }

                }

            }


            // Step 4 waits until the altar's spell is ready, then points the player at collecting
            // it and moves the rune UI again.
            if (_step == 4 && _altarTower.altarState == AltarState.WAIT_USE_SPELL)
            {
                _tutorialView.ShowCollectRuneDescription();
                _step = 5;
                _battleView.runesUI.cachedRectTransform.anchoredPosition = RUNE_UI_ANCHORE_POSITION;
            }
        }
    }
}
