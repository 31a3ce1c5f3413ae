/*
 * Keeps the set of towers the controlled player has selected and turns that selection into
 * squad-send orders through the battle controller. Derived commanders read raw input and call the
 * protected helpers here: SelectActiveTower replaces the selection with one tower,
 * SelectActiveTowers replaces it with many, AddTowerToSelected and RemoveTowerFromSelected edit
 * it, and SendSoldiersToTarget dispatches from it. Initialize subscribes OnClickTower to the
 * controller's tower events and OnDestroy unsubscribes it. Start creates both lists, so the
 * helpers need Start to have run, and each frame Update drops towers that changed owner and counts
 * down how long the last attackers are remembered.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle.Controller;

namespace Battle.InputCommander
{
    /// <summary>
    /// RequireComponent makes Unity add the BoxCollider2D that Awake resizes.
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class BattleInputCommander : ElementController
    {
        /// <summary>
        /// When true, SelectActiveTower, SelectActiveTowers and AddTowerToSelected return without
        /// change, while RemoveTowerFromSelected and the cleanup in Update still edit the list.
        /// </summary>
        public bool isLockTowersSelecting { get; private set; } 

        /// <summary>
        /// The helpers only add towers whose PlayerID equals ControlledPlayerID; the list is null
        /// until Start runs.
        /// </summary>
        protected List<BaseTower> selectedTowers;

        /// <summary>
        /// Towers that actually sent squads in the latest SendSoldiersToTarget call, kept until
        /// _lastAttackerTimer runs out.
        /// </summary>
        protected List<BaseTower> _lastAttackTowers;
        private float _lastAttackerTimer;

        public override void Initialize(byte id)
        {
            base.Initialize(id);
            _battleController.OnTowerEvent += OnClickTower;
        }

        public void SetLockTowersSelecting(bool value)
        {
            isLockTowersSelecting = value;
        }

        protected virtual void Awake()
        {
            GetComponent<BoxCollider2D>().size = new Vector2(4, 2);
            transform.position = new Vector3(0, 1, 0.1f);
        }

        protected virtual void Start()
        {
            selectedTowers = new List<BaseTower>();
            _lastAttackTowers = new List<BaseTower>();
        }

        protected virtual void OnDestroy()
        {
            _battleController.OnTowerEvent -= OnClickTower;
        }

        protected virtual void Update()
        {
            // SendSoldiersToTarget sets the timer to 0.7; once frame times have used that up, it
            // is clamped to 0 and the remembered attackers are cleared.
            if (_lastAttackerTimer > 0)
            {
                _lastAttackerTimer -= Time.deltaTime;
                if (_lastAttackerTimer <= 0)
                {
                    _lastAttackerTimer = 0;
                    _lastAttackTowers.Clear();
                }
            }
            // Changes are collected during the loop and applied after it, because changing a List
            // inside its own foreach throws. Only the last match of each kind is kept, so at most
            // one owner-changed tower is removed and one replacement added per frame.
            BaseTower towerToRemove = null;
            BaseTower replacementTower = null;
            bool anyNull = false;
            foreach (BaseTower tower in selectedTowers)
            {
                // Unity's == null is also true for a destroyed tower; its UniqueID then finds the
                // tower now stored under that ID in _allTowers, which is reselected only if the
                // controlled player owns it.
                if (tower == null)
                {
                    anyNull = true;
                    BaseTower newTower = _allTowers[tower.UniqueID];
                    if (newTower.PlayerID == ControlledPlayerID)
                        replacementTower = newTower;
                }

                if (tower.PlayerID != ControlledPlayerID)
                    towerToRemove = tower;
            }
            if (anyNull)
                selectedTowers.RemoveAll(t => t == null);

            if (towerToRemove != null)
                selectedTowers.Remove(towerToRemove);

            if (replacementTower != null)
            {
                selectedTowers.Add(replacementTower);
                // The second flag is true only when the replacement ends up as the sole selected
                // tower, matching SelectActiveTower's single selection, while multi-selection
                // paths pass false.
                replacementTower.SetSelected(true, selectedTowers.Count <= 1);
            }
        }

        protected void UpdateSelectedVisibleCircle()
        {
            for (int i = 0; i < selectedTowers.Count; i++)
            {
                selectedTowers[i].SetSelected(true, false);
            }
        }

        /// <summary>
        /// Converts a screen position into a ray, takes every 2D hit along it, and returns the
        /// first collider tagged "Tower", or null if there is none.
        /// </summary>
        protected BaseTower FindTowerInClickPosition(Vector2 mousePos)
        {
            Ray ray = Camera.main.ScreenPointToRay(mousePos);

            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);

            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider == null)
                    continue;
                if (hit.collider.tag.Equals("Tower"))
                    return hit.collider.GetComponent<BaseTower>();
            }
            return null;
        }

        /// <summary>
        /// Empty hook; the mobile and PC commanders override it to react to tower enter and exit
        /// events.
        /// </summary>
        protected virtual void OnClickTower(TowerEventType eventKind, BaseTower tower)
        { 
        }

        protected virtual void OnClickEmptySpace()
        {
            SelectActiveTower(null);
        }

        /// <summary>
        /// Does nothing without a target or a selection. Only owned towers with more than one
        /// soldier send; for example, selected towers holding 1, 5 and 3 soldiers produce two ids.
        /// The ratio is clamped to 0..1 (1.5 becomes 1), and the 0.7 s timer restarts even when no
        /// squad was sent.
        /// </summary>
        protected void SendSoldiersToTarget(BaseTower target, float sendCountRatio)
        {
            if (selectedTowers.Count > 0 && target != null)
            {
                sendCountRatio = Mathf.Clamp01(sendCountRatio);

                // Cleared first so that the list names only the attackers of this order.
                _lastAttackTowers.Clear();
                List<byte> squadIds = new List<byte>();
                foreach (BaseTower attacker in selectedTowers)
                {
                    if (attacker.PlayerID == ControlledPlayerID && attacker.SoldierCount > 1)
                    {
                        squadIds.Add(attacker.UniqueID);
                        _lastAttackTowers.Add(attacker);
                    }
                }
                if (squadIds.Count > 0)
                    _battleController.TrySendSquads(ControlledPlayerID, squadIds.ToArray(), target.UniqueID, sendCountRatio);

                _lastAttackerTimer = 0.7f;
            }
        }

        /// <summary>
        /// Clears the old selection visuals, then shows the transform buttons of a
        /// BaseTransformTower that is not transforming if the controller allows transforms, whoever
        /// owns it. The tower is selected with the single-selection flag only if the controlled
        /// player owns it, and null just clears the selection.
        /// </summary>
        protected void SelectActiveTower(BaseTower tower)
        {
            if (isLockTowersSelecting)
                return;

            for (int i = 0; i < selectedTowers.Count; i++)
            {
                selectedTowers[i].SetSelected(false, false);
            }

            if (tower is BaseTransformTower)
            {
                BaseTransformTower t = tower as BaseTransformTower;
                if (!t.isTransformInProgress && _battleController.IsAllowedTowerTransform)
                    t.SetVisibleTransformButtons(true);
            }

            selectedTowers.Clear();
            if (tower != null && tower.PlayerID == ControlledPlayerID)
            {
                selectedTowers.Add(tower);
                tower.SetSelected(true, true);
            }
        }

        /// <summary>
        /// Adds only owned towers that are not already in the list, so the list never holds
        /// duplicates.
        /// </summary>
        protected void AddTowerToSelected(BaseTower addedTower)
        {
            if (isLockTowersSelecting)
                return;

            if (addedTower.PlayerID == ControlledPlayerID && !selectedTowers.Contains(addedTower))
            {
                addedTower.SetSelected(true, false);
                selectedTowers.Add(addedTower);
            }
        }

        /// <summary>
        /// Not blocked by isLockTowersSelecting.
        /// </summary>
        protected void RemoveTowerFromSelected(BaseTower removedTower)
        {
            selectedTowers.Remove(removedTower);
            removedTower.SetSelected(false, false);
        }


        /// <summary>
        /// While a rune target is being chosen, isOver toggles the hovered tower's circle. When
        /// entering, an attack rune (DEAL_DAMAGE or DESTROY_LEVEL) on a tower with a MAGIC_PROTECT
        /// effect above 0 also shows the shield effect.
        /// </summary>
        protected void OnRuneSelectingTarget(bool isOver, BaseTower tower)
        {
            if (tower != null)
                tower.SetVisibleSelectedCircle(isOver);

            if (isOver)
            {
                RuneType type = _battleController.GetSelectedRuneType();
                bool isAttackRune = type == RuneType.DEAL_DAMAGE || type == RuneType.DESTROY_LEVEL;
                if (tower != null && isAttackRune && tower.GetEffectValue(TowerEffectType.MAGIC_PROTECT) > 0)
                    tower.SetVisibleProtectShieldEffect(true);
            }
        }

        /// <summary>
        /// Replaces the selection with the owned towers in the array, each with the
        /// single-selection flag false; null or empty input just clears the selection, and
        /// duplicates in the array are not filtered.
        /// </summary>
        protected void SelectActiveTowers(BaseTower[] towers)
        {
            if (isLockTowersSelecting)
                return;

            for (int i = 0; i < selectedTowers.Count; i++)
            {
                selectedTowers[i].SetSelected(false, false);
            }
            selectedTowers.Clear();

            if (towers != null && towers.Length > 0)
            {
                foreach (BaseTower tower in towers)
                {
                    if (tower.PlayerID == ControlledPlayerID)
                    {
                        selectedTowers.Add(tower);
                        tower.SetSelected(true, false);
                    }
                }
            }
        }
    }
}
