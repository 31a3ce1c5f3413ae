/*
 * Lets a viewer highlight towers with the left mouse button while the battle is in the PLAY state.
 * Towers whose PlayerID is 0 are never selected.
 */
using UnityEngine;
using Battle.Controller;

namespace Battle.InputCommander
{
    public class ReplayInputCommander : BattleInputCommander
    {
        private BaseTower _lastSelectedTower;

        protected override void Awake()
        {
            _battleController = gameObject.GetComponent<BattleController>();
        }

        protected override void Update()
        {
            base.Update();
            if (_battleController == null || _battleController.State != BattleState.PLAY)
                return;

            if (Input.GetMouseButtonDown(0))
            {
                // The old highlight is cleared before the lookup, so a click on empty space or on
                // a player-0 tower still removes it.
                if (_lastSelectedTower != null)
                    _lastSelectedTower.SetSelected(false,false);
                BaseTower tower = FindTowerInClickPosition(Input.mousePosition);
                if (tower != null && tower.PlayerID != 0)
                {
                    tower.SetSelected(true, true);
                    _lastSelectedTower = tower;
                }
            }
        }
    }
}
