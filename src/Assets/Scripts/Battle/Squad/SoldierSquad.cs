/*
 * Shows a squad as a few pooled Soldier figures whose sizes add up to its Power. Initialize runs
 * the base setup, creates the soldier list and spawns a first wave: CalcVisualElementals turns
 * Power into at most three or four sizes, and SpawnFirstSoldiersWave places each size at a rotated
 * offset, facing the current target. Each frame, Update moves, sorts and fades every soldier from
 * the squad's state, progress and alpha, and OnComePathPoint turns the soldiers and, at the last
 * waypoint, pulls them to the centre. A bullet hit keeps soldiers from the end of the list while
 * their summed worth covers the remaining power and pools the rest with death effects.
 * DestroySquad returns every soldier and the squad to the shared pools.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle.InitializeData;
using Battle.Tower;
using Battle.Controller;

namespace Battle.Squad
{
    public sealed class SoldierSquad : AbstractSquad
    {
        /// <summary>
        /// Returns Power, the squad's strength, not the number of soldier objects.
        /// </summary>
        public float Count
        {
            get { return Power; }
        }

        /// <summary>
        /// Power that one BIG soldier stands for, used both when choosing sizes and when deciding
        /// which soldiers survive a hit; MEDIUM stands for 5 and SMALL for 1.
        /// </summary>
        private const int BIG_ELEMENTAL_POWER = 25;
        private const int MEDIUM_ELEMENTAL_POWER = 5;

        /// <summary>
        /// Null until Initialize runs, which is why Update and DestroySquad check it.
        /// </summary>
        private List<Soldier> _soldiersList;
        private Vector3 firstSpawnPosition;
        /// <summary>
        /// Formation angle in degrees, set only when more than one soldier is spawned.
        /// </summary>
        private float rotateAngle;

        public override void Initialize(SquadInitializeData squadData, Vector3[] movePath, float length)
        {
            base.Initialize(squadData, movePath, length);

            // The list must exist before SpawnFirstSoldiersWave adds to it.
            _soldiersList = new List<Soldier>();

            SpawnFirstSoldiersWave();
        }

        public override void DestroySquad()
        {
            base.DestroySquad();
            if (_soldiersList == null)
            {
                Debug.LogWarning("DestroySquad _soldiersList == null! " + UniqueID);
            }

            // Effects under this squad are moved out before it is pooled, so they no longer sit
            // under its transform.
            PooledEffect[] effectInstances = GetComponentsInChildren<PooledEffect>();
            for (int i = 0; i < effectInstances.Length; i++)
            {
                effectInstances[i].MoveToEffectsContainer();
            }


            // The squad goes back to the pool only when its list exists.
            if (_soldiersList != null)
            {
                foreach (Soldier soldier in _soldiersList)
                {
                    SceneSingleton<BattlePoolsSingleton>.Instance.PutSoldier(soldier);
                }

                _soldiersList.Clear();

                SceneSingleton<BattlePoolsSingleton>.Instance.PutSquad(this);
            }
        }

        public override Vector3 GetVisualHitPosition()
        {
            // With no soldiers, the base position is used; otherwise the first soldier in the list
            // marks where hits appear.
            if (_soldiersList.Count == 0)
            {
                return base.GetVisualHitPosition();
            }

            return _soldiersList[0].cachedTransform.position;
        }

        /// <summary>
        /// Walks from the last soldier backwards, subtracting each kept soldier's worth until the
        /// budget reaches zero, then removes every earlier one. Example: list [BIG, MEDIUM, SMALL]
        /// with remainingPower 6: SMALL leaves 5, MEDIUM leaves 0, so BIG is removed.
        /// </summary>
        public override void OnBulletDamagingSquad(float remainingPower)
        {
            base.OnBulletDamagingSquad(remainingPower);

            if (_soldiersList.Count == 0)
            {
                return;
            }
            float lastSoldiersPowerSum = remainingPower;

            List<Soldier> removedSoldiers = null;

            // Removals are only collected here and applied after the loop, so the indices stay
            // valid while it runs.
            for (int i = _soldiersList.Count - 1; i >= 0; i--)
            {
                if (lastSoldiersPowerSum <= 0)
                {
                    Soldier removedSoldier = _soldiersList[i];

                    if (removedSoldiers == null)
                    {
                        removedSoldiers = new List<Soldier>();
                    }
                    removedSoldiers.Add(removedSoldier);

                    PooledEffect dieEffect = null;
                    if (removedSoldier.SizeKind == SoldierSize.BIG)
                    {
                        dieEffect = SceneSingleton<BattlePoolsSingleton>.Instance.dieBigSoldierEffectPool.GetFromPool();
                    }
                    else
                    {
                        dieEffect = SceneSingleton<BattlePoolsSingleton>.Instance.dieSmallSoldierEffectPool.GetFromPool();
                    }

                    // The pool may return null, in which case the soldier dies without an effect.
                    if (dieEffect != null)
                    {
                        // The effect is tinted with the squad's element and placed at the dying
                        // soldier before that soldier is pooled.
                        dieEffect.SetStartColorForAllParticles(ElementValues.GetColorByElement(Element));
                        dieEffect.cachedTransform.position = _soldiersList[i].cachedTransform.position;

                        SortingRenderersOrder dieEffectSortOrder = dieEffect.GetComponent<SortingRenderersOrder>();

                        if (dieEffectSortOrder != null)
                        {
                            dieEffectSortOrder.UpdateSpritesOrder();
                        }
                    }
                }
                else
                {
                    // A size other than these three subtracts nothing and is always kept.
                    if (_soldiersList[i].SizeKind == SoldierSize.BIG)
                    {
                        lastSoldiersPowerSum -= BIG_ELEMENTAL_POWER;
                    }
                    else if (_soldiersList[i].SizeKind == SoldierSize.MEDIUM)
                    {
                        lastSoldiersPowerSum -= MEDIUM_ELEMENTAL_POWER;
                    }
                    else if (_soldiersList[i].SizeKind == SoldierSize.SMALL)
                    {
                        lastSoldiersPowerSum--;
                    }
                }
            }

            if (removedSoldiers != null)
            {
                for (int i = 0; i < removedSoldiers.Count; i++)
                {
                    SceneSingleton<BattlePoolsSingleton>.Instance.PutSoldier(removedSoldiers[i]);
                    _soldiersList.Remove(removedSoldiers[i]);
                }
            }
        }

        private void SpawnFirstSoldiersWave()
        {
            List<SoldierSize> ElementalsList = CalcVisualElementals(Power);

            Vector3[] offsetPosition = new Vector3[ElementalsList.Count];

            // With a single soldier, its offset stays zero, so it stands at the squad centre.
            if (ElementalsList.Count > 1)
            {
                // The formation is rotated toward a path point two thirds along _vPath; for a path
                // of 3 points this is index 2.
                Vector3 dir = _vPath[2 * _vPath.Length / 3] - cachedTransform.position;
                rotateAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

                for (int i = 0; i < offsetPosition.Length; i++)
                {
                    // Entries past the four preset offsets keep a zero offset.
                    if (i < _soldiersPosition.Length)
                    {
                        offsetPosition[i] = Quaternion.AngleAxis(rotateAngle, Vector3.forward) * _soldiersPosition[i];
                    }
                }
            }

            firstSpawnPosition = cachedTransform.position;

            // Soldiers start facing left (-1) when the target lies to the left of the squad.
            int startFacingDirection = 1;
            Vector3 startFacingSoldier = _currentTargetPoint - cachedTransform.position;
            if (startFacingSoldier.x < 0)
            {
                startFacingDirection = -1;
            }

            for (int i = 0; i < offsetPosition.Length; i++)
            {
                // The slot offset is scaled by the soldier's size multiplier, so larger soldiers
                // stand further out.
                Vector3 posInSquad = Soldier.GetSizeMultiplier(ElementalsList[i]) * offsetPosition[i];
                Soldier soldier = SpawnSoldier(posInSquad, ElementalsList[i]);
                // A null from the pool is skipped, but the position index still comes from the
                // loop, so the indices can have gaps.
                if (soldier != null)
                {
                    soldier.Initialize(i);
                    soldier.UpdateMoveDirection(startFacingDirection);
                    _soldiersList.Add(soldier);
                }
            }
        }

        private Soldier SpawnSoldier(Vector3 targetPos, SoldierSize size)
        {
            Soldier soldier = SceneSingleton<BattlePoolsSingleton>.Instance.GetSoldier(Element, size);

            if (soldier != null)
            {
                // Passing false keeps the soldier's local values, so the positions set next are
                // relative to the squad.
                soldier.cachedTransform.SetParent(cachedTransform, false);
                // The soldier starts 20% of the way from the centre to its slot and fully
                // transparent, and its main local position is the slot itself.
                soldier.cachedTransform.localPosition = Vector3.Lerp(Vector3.zero, targetPos, 0.2f);
                soldier.SetMainLocalPosition(targetPos);
                soldier.SetAlphaRatio(0f);
            }
            return soldier;
        }

        protected override void Update()
        {
            base.Update();

            // While paused, the base Update still runs but the soldiers keep their last pose.
            if (_battleController.State == BattleState.PAUSED)
            {
                return;
            }

            if (_soldiersList != null)
            {
                for (int i = 0; i < _soldiersList.Count; i++)
                {
                    _soldiersList[i].UpdateLocalPosition(State, _stateProgress);
                    _soldiersList[i].UpdateSortingOrder();
                    _soldiersList[i].SetAlphaRatio(_squadAlpha);
                }
            }
        }

        private Soldier FindSoldierByIndex(int index)
        {
            for (int i = 0; i < _soldiersList.Count; i++)
            {
                if (_soldiersList[i].PositionIndexInSquad == index)
                {
                    return _soldiersList[i];
                }
            }
            return null;
        }

        protected override void OnComePathPoint()
        {
            base.OnComePathPoint();

            // While waiting in place, facing and slots are left unchanged.
            if (State != SquadState.WAIT_IN_PLACE)
            {
                Vector3 dir = _currentTargetPoint - cachedTransform.position;

                float dirToX = dir.x;
                // The small threshold keeps soldiers from flipping when the move is almost
                // vertical.
                if (Mathf.Abs(dirToX) > 0.007f)
                {
                    foreach (Soldier solder in _soldiersList)
                    {
                        if (solder != null)
                        {
                            solder.UpdateMoveDirection(dirToX < 0 ? -1 : 1);
                        }
                    }
                }

                // At the last waypoint, every slot collapses to the squad centre.
                if (WaypointsLeft == 1)
                {
                    for (int i = 0; i < _soldiersList.Count; i++)
                    {
                        _soldiersList[i].SetMainLocalPosition(Vector3.zero);
                    }
                }
            }
        }

        /// <summary>
        /// Example: power 32 gives a cap of 4, bigCount 1, rest 7, mediumCount 1 and rest 2; BIG
        /// lets in MEDIUM, but a BIG present blocks SMALL, so the result is [BIG, MEDIUM]. Power 7
        /// gives [MEDIUM, SMALL, SMALL], power 60 gives [BIG, BIG], and power below 1 gives a
        /// single SMALL.
        /// </summary>
        private List<SoldierSize> CalcVisualElementals(float power)
        {
            if (power < 1)
            {
                List<SoldierSize> soldiers = new List<SoldierSize>();
                soldiers.Add(SoldierSize.SMALL);
                return soldiers;
            }

            List<SoldierSize> soldierSizes = new List<SoldierSize>();
            int maxCountSoldiersOnSquad = 3;
            if (power > 15)
            {
                maxCountSoldiersOnSquad = 4;
            }
            bool addMedium = false;
            bool addSmall = false;
            float restPower = power;
            int bigCount = Mathf.FloorToInt(restPower / BIG_ELEMENTAL_POWER); ;
            restPower = restPower - bigCount * BIG_ELEMENTAL_POWER;
            int mediumCount = Mathf.FloorToInt(restPower / MEDIUM_ELEMENTAL_POWER);
            restPower = restPower - mediumCount * MEDIUM_ELEMENTAL_POWER;

            // Medium soldiers are added only when there is at most one big soldier.
            if (bigCount <= 1)
            {
                addMedium = true;
            }

            // Small soldiers are added only when there are no big soldiers and at most one medium.
            if (bigCount == 0 && mediumCount <= 1)
            {
                addSmall = true;
            }

            for (; bigCount > 0; bigCount--)
            {
                if (soldierSizes.Count >= maxCountSoldiersOnSquad)
                {
                    break;
                }
                soldierSizes.Add(SoldierSize.BIG);
            }

            for (; addMedium; mediumCount--)
            {
                if (soldierSizes.Count >= maxCountSoldiersOnSquad || mediumCount <= 0)
                {
                    break;
                }
                soldierSizes.Add(SoldierSize.MEDIUM);
            }

            // Each whole unit of leftover power adds one SMALL up to the cap, and a fractional
            // remainder adds nothing.
            for (; addSmall; restPower--)
            {
                if (soldierSizes.Count >= maxCountSoldiersOnSquad || restPower < 1)
                {
                    break;
                }
                soldierSizes.Add(SoldierSize.SMALL);
            }

            return soldierSizes;
        }

        /// <summary>
        /// Four base slots in squad-local units, rotated by rotateAngle and scaled by size at
        /// spawn.
        /// </summary>
        private static Vector3[] _soldiersPosition = new Vector3[]  {
                                new Vector3(0.06f, 0),
                                new Vector3  (0, -0.055f),
                                new Vector3 (0, 0.055f),
                               new Vector3  (-0.06f, 0)
                            };
    }
}
