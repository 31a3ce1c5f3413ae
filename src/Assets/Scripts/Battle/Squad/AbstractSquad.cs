/*
 * Moves a squad along a polyline path at constant speed and runs its lifecycle of states: EXIT
 * while leaving the source, MOVE in transit, ENTER near the target, then WAIT_IN_PLACE or
 * INACTIVE. Initialize fills the path and identity from SquadInitializeData and the active
 * BattleController, then starts EXIT. Each Update advances the position with
 * CalculateNextPosition, then derives state progress from travelled distance, then derives a fade
 * alpha from that progress. The three steps share TraveledDistance, CurrentWaypointIndex and
 * _stateProgress, so their order within a frame matters.
 */
using UnityEngine;
using Battle.InitializeData;
using Battle.Controller;

namespace Battle.Squad
{
    public abstract class AbstractSquad : CachedTransform
    {
        /// <summary>
        /// Distance in world units over which the squad fades in after leaving, and fades out
        /// before arriving; it is used for both EXIT and ENTER.
        /// </summary>
        protected const float EXIT_STATE_LENGTH = 0.08f;

        public SquadState State { get; private set; }
        public int UniqueID { get; private set; }
        public int TargetTowerID { get; private set; }
        public int SourceTowerID { get; private set; }
        public ElementType Element { get; private set; }
        public byte PlayerID { get; private set; }

        public float Power { get; protected set; }
        /// <summary>
        /// Set from soldiersPower at spawn; bullet damage updates Power, not this field.
        /// </summary>
        public float actualHealth;

        protected Vector3 _currentTargetPoint;
        protected BattleController _battleController;

        protected float _distanceAlongSegment;
        protected Vector3[] _vPath;
        protected float _stateProgress;      //прогресс текущего состояния    sqauyd_state_exit, squad_state_moved, squad_state_enter
        /// <summary>
        /// Holds the alpha last computed by UpdateSquadAlpha, in the range 0 to 1.
        /// </summary>
        protected float _squadAlpha;

        public const float DEFAULT_MOVE_SPEED = 0.19f;
        protected float _moveSpeed;



        public int PathNodsCount { get; private set; }
        public int WaypointsLeft { get; private set; }
        public int CurrentWaypointIndex { get; private set; }
        public float PathLength { get; private set; }
        public float TraveledDistance { get; private set; }

        public bool IsAlive { get; protected set; }

        /// <summary>
        /// The path needs at least two points, because index 1 is read as the first target. The
        /// length argument is taken as the full path length and is not recomputed from the points.
        /// It drives the EXIT and ENTER thresholds.
        /// </summary>
        public virtual void Initialize(SquadInitializeData squadData, Vector3[] movePath, float length)
        {
            _battleController = BattleManager.Instance.ActiveBattle;

            UniqueID = squadData.squadID;
            PlayerID = squadData.playerID;
            Element = _battleController.GetElementByPlayerID(PlayerID);

            SetPower(squadData.soldiersPower);
            actualHealth = squadData.soldiersPower;

            TargetTowerID = squadData.pathDirection.targetTowerID;
            SourceTowerID = squadData.pathDirection.sourceTowerID;
            _vPath = null;
            IsAlive = true;

            _moveSpeed = squadData.moveSpeed;

            _vPath = movePath;
            _distanceAlongSegment = 0f;

            CurrentWaypointIndex = 0;
            PathNodsCount = _vPath.Length;
            TraveledDistance = 0f;
            PathLength = length;
            // With the index at 0, a path of 5 points starts with 4 waypoints left.
            WaypointsLeft = PathNodsCount - CurrentWaypointIndex - 1;

            cachedTransform.position = _vPath[0];
            _currentTargetPoint = _vPath[1];

            //SpawnSquad
            ChangeState(SquadState.EXIT);
        }


        /// <summary>
        /// INACTIVE makes Update return early, so the squad stops moving and fading. An ID of -1
        /// marks it as no longer a live squad.
        /// </summary>
        public virtual void DestroySquad()
        {
            ChangeState(SquadState.INACTIVE);
            UniqueID = -1;
        }

        /// <summary>
        /// The argument replaces Power rather than being subtracted from it. Negative values clamp
        /// to 0 through SetPower, and any result of 0 or less marks the squad dead.
        /// </summary>
        public virtual void OnBulletDamagingSquad(float remainingPower)
        {
            SetPower(remainingPower);
            if (Power <= 0)
            {
                IsAlive = false;
            }
        }

        public virtual Vector3 GetVisualHitPosition()
        {
            return cachedTransform.position;
        }

        /// <summary>
        /// Setting the same state again is a no-op and keeps the current progress. Only a real
        /// change resets progress to 0.
        /// </summary>
        protected virtual void ChangeState(SquadState newState)
        {
            if (State == newState)
                return;

            State = newState;
            _stateProgress = 0f;
        }

        protected virtual void Update()
        {
            // A paused battle freezes movement, state and alpha together.
            if (State == SquadState.INACTIVE || _battleController.State == BattleState.PAUSED)
                return;

            if (_vPath != null)
            {
                Vector3 fwdPos = CalculateNextPosition();
                cachedTransform.position = fwdPos;
            }

            UpdateSquadState();
            UpdateSquadAlpha();
        }

        /// <summary>
        /// Progress comes from distance rather than time. In EXIT, a travelled distance of 0.04
        /// gives 0.04 / 0.08 = 0.5. In ENTER, 0.02 remaining gives 1 - 0.25 = 0.75. ENTER has no
        /// outgoing transition here; WAIT_IN_PLACE is set when the path runs out.
        /// </summary>
        protected virtual void UpdateSquadState()
        {
            switch (State)
            {
                case SquadState.EXIT:
                    _stateProgress = TraveledDistance / EXIT_STATE_LENGTH;

                    if (_stateProgress >= 1f)
                    {
                        ChangeState(SquadState.MOVE);
                    }
                    break;
                case SquadState.MOVE:
                    _stateProgress = 1f;
                    if (PathLength - TraveledDistance <= EXIT_STATE_LENGTH)
                    {
                        ChangeState(SquadState.ENTER);
                    }
                    break;
                case SquadState.ENTER:
                    _stateProgress = Mathf.Clamp01(1f - (PathLength - TraveledDistance) / EXIT_STATE_LENGTH);
                    break;
            }
        }

        /// <summary>
        /// EXIT fades from 0.3 to 1.0, so progress 0.5 gives 0.65. ENTER fades from 1.0 to 0.3, so
        /// progress 0.75 gives 0.475. WAIT_IN_PLACE is fully hidden, and every other state is
        /// opaque.
        /// </summary>
        protected void UpdateSquadAlpha()
        {
            float alpha = 1f;

            if (State == SquadState.EXIT)
            {
                alpha = 0.3f + 0.7f * Mathf.Min(_stateProgress, 1f);
            }
            else if (State == SquadState.ENTER)
            {
                alpha = 0.3f + 0.7f * Mathf.Max(1f - _stateProgress, 0);
            }
            else if (State == SquadState.WAIT_IN_PLACE)
            {
                alpha = 0;
            }

            _squadAlpha = alpha;
        }

        /// <summary>
        /// The squad moves along the segment from waypoint index - 1 to index. Any distance past
        /// the segment end carries over into following segments, so a large frame step can skip
        /// several short segments.
        /// </summary>
        protected virtual Vector3 CalculateNextPosition()
        {
            if (State == SquadState.INACTIVE || State == SquadState.WAIT_IN_PLACE)
            {
                return cachedTransform.position;
            }

            // The index starts at 0 after Initialize, and the clamp lifts it to 1 so that the
            // previous point exists.
            CurrentWaypointIndex = Mathf.Clamp(CurrentWaypointIndex, 1, _vPath.Length - 1);

            Vector3 directionAligneToPath = (_vPath[CurrentWaypointIndex] - _vPath[CurrentWaypointIndex - 1]);

            float distanceOfCurrentMove = directionAligneToPath.magnitude;
            float oneFrameMoveLength = Time.deltaTime * _moveSpeed;

            TraveledDistance += oneFrameMoveLength;
            _distanceAlongSegment += oneFrameMoveLength;

            //если squad приехал в очередную точку пути
            if (_distanceAlongSegment >= distanceOfCurrentMove)
            {
                // Example: segments of 0.1 and 0.05, with 0.09 done and a step of 0.03, give an
                // overshoot of 0.02. This lands at 0.02 / 0.05 = 40% along the next segment.
                float remainingDistance = _distanceAlongSegment - distanceOfCurrentMove;
                while (true)
                {
                    OnComePathPoint();
                    // Stepping past the last point ends the path, and the squad snaps to the final
                    // point.
                    if (State == SquadState.WAIT_IN_PLACE)
                    {
                        return _vPath[_vPath.Length - 1];
                    }

                    Vector3 newDir = _vPath[CurrentWaypointIndex] - _vPath[CurrentWaypointIndex - 1];
                    float newLength = newDir.magnitude;

                    // On the last segment the loop stops even if the leftover distance exceeds it.
                    // The Clamp01 below keeps the position at the end point, and the next frame's
                    // overshoot ends the path.
                    if (remainingDistance <= newLength ||
                        CurrentWaypointIndex == _vPath.Length - 1)
                    {
                        directionAligneToPath = newDir;
                        distanceOfCurrentMove = newLength;
                        _distanceAlongSegment = remainingDistance;
                        break;
                    }
                    else
                    {
                        remainingDistance = remainingDistance - newLength;
                    }
                }
            }

            // A zero-length segment would divide by zero, so a factor of 1 is used instead and the
            // position lands on its end point.
            Vector3 newPosition = directionAligneToPath * Mathf.Clamp01(distanceOfCurrentMove > 0 ? (_distanceAlongSegment / distanceOfCurrentMove) : 1f)
                                + _vPath[CurrentWaypointIndex - 1];

            return newPosition;
        }

        protected void SetPower(float power)
        {
            if (power < 0)
                power = 0;
            Power = power;
        }


        /// <summary>
        /// Running past the array sets the state directly instead of through ChangeState, so
        /// _stateProgress is not reset.
        /// </summary>
        protected virtual void OnComePathPoint()
        {
            if (State == SquadState.WAIT_IN_PLACE)
            {
                Debug.Log("already on last point");
                return;
            }

            CurrentWaypointIndex++;
            WaypointsLeft--;
            if (CurrentWaypointIndex < _vPath.Length)
            {
                _currentTargetPoint = _vPath[CurrentWaypointIndex];
            }
            else
            {
                State = SquadState.WAIT_IN_PLACE;
            }
        }
    }
}
