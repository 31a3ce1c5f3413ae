/*
 * Turns button-0 touch or mouse input into selection, drag-to-attack and rune targeting. A press
 * records the start point. Once the pointer moves more than BEGIN_DRAG_DIFFERENCE pixels, a drag
 * begins: the tower under the press point joins the selection, owned towers entered while the
 * button is held are added through OnClickTower and OnOverTower, and every selected tower aims its
 * arrow at the hovered tower or the pointer. Release ends the drag, and OnMouseUp chooses between
 * a rune target, tap selection, sending soldiers, or clearing the selection.
 */
using UnityEngine;
using Battle.Runes;

namespace Battle.InputCommander
{
    public class MobileInputCommander : BattleInputCommander
    {
        /// <summary>
        /// Pixel distance in screen space between the press point and the current pointer.
        /// </summary>
        private static int BEGIN_DRAG_DIFFERENCE = 10;

        private Vector2 _mouseDownPosition;

        private bool _isDragAndMultipleSelection;

        /// <summary>
        /// The tower entered while the button was held; it sets the arrow target and is cleared on
        /// exit.
        /// </summary>
        private BaseTower _overedTower;

        //Tower Click
        protected override void OnClickTower(TowerEventType eventKind, BaseTower tower)
        {
            // Tower events are ignored unless the battle state is PLAY.
            if (_battleController.State != BattleState.PLAY)
                return;

            switch (eventKind)
            {
                case TowerEventType.MOUSE_ENTER:
                    if (_battleController.IsSelectingRuneTarget())
                        tower.SetVisibleSelectedCircle(true);
                    else
                        OnOverTower(tower);
                    break;

                case TowerEventType.MOUSE_EXIT:
                    if (_battleController.IsSelectingRuneTarget())
                        tower.SetVisibleSelectedCircle(false);
                    _overedTower = null;
                    break;
            }
        }

        private void OnOverTower(BaseTower tower)
        {
            // Hovering without the button held changes nothing, so towers are only collected while
            // dragging.
            if (!Input.GetMouseButton(0))
                return;
            _overedTower = tower;
            if (tower.PlayerID == ControlledPlayerID && !tower.isSelected)
            {
                AddTowerToSelected(tower);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (Input.GetMouseButtonDown(0))
            {
                _mouseDownPosition = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                // Holding the button while a rune target is being chosen drops the selection.
                if (selectedTowers.Count > 0 && _battleController.IsSelectingRuneTarget())
                {
                    SelectActiveTower(null);
                }
                if (_isDragAndMultipleSelection)
                {
                    // Arrows snap to the hovered tower's position; otherwise they follow the
                    // pointer converted to world space with z forced to 0.
                    Vector3 point;
                    if (_overedTower != null)
                        point = _overedTower.cachedTransform.position;
                    else
                    {
                        point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        point.z = 0;
                    }

                    foreach (BaseTower tower in selectedTowers)
                    {
                        tower.SetArrowTargetPosition(point);
                    }
                }
                else if (Vector2.Distance((Vector2)Input.mousePosition, _mouseDownPosition) > BEGIN_DRAG_DIFFERENCE)
                {
                    _isDragAndMultipleSelection = true;
                    BaseTower pressedTower = FindTowerInClickPosition(_mouseDownPosition);
                    if (pressedTower != null)
                        AddTowerToSelected(pressedTower);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _isDragAndMultipleSelection = false;
                OnMouseUp();
            }
        }

        private void OnMouseUp()
        {
            // Strictly below 10, so a release exactly 10 pixels away counts as neither a tap nor
            // the drag threshold.
            bool isClick = Vector2.Distance((Vector2)Input.mousePosition, _mouseDownPosition) < BEGIN_DRAG_DIFFERENCE;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);

            ClickedElement clickedElement = null;
            BaseTower targetTower = null;
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit2D hit = hits[i];
                if (hit.collider == null)
                    continue;
                if (hit.collider.tag.Equals("ClickedTowerElement"))
                    clickedElement = hit.collider.GetComponent<ClickedElement>();
                else if (hit.collider.tag.Equals("Tower"))
                    targetTower = hit.collider.GetComponent<BaseTower>();
            }
            // A tap on a ClickedTowerElement is left to that element; a drag release over it falls
            // through to the tower checks below.
            if (clickedElement != null && isClick)
            {
                //ignore
            }
            else if (targetTower != null)
            {
                // Rune targeting takes priority over tap and drag handling.
                if (_battleController.IsSelectingRuneTarget())
                {
                    _battleController.SelectRuneTarget(targetTower);
                    targetTower.SetVisibleSelectedCircle(false);
                }
                else if (isClick)
                {
                    // Tapping a tower the player does not own clears the selection.
                    if (targetTower.PlayerID == ControlledPlayerID)
                    {
                        SelectActiveTower(targetTower);
                        if (targetTower is BaseTransformTower && !isLockTowersSelecting && _battleController.IsAllowedTowerTransform)
                        {
                            BaseTransformTower t = targetTower as BaseTransformTower;
                            if (!t.isTransformInProgress)
                                t.SetVisibleTransformButtons(true);
                        }
                    }
                    else
                    {
                        OnClickEmptySpace();
                    }
                }
                else if (selectedTowers.Count > 0)
                {
                    // Releasing a drag on any tower sends soldiers from the selection with the
                    // controller's attack ratio; the selection is kept.
                    SendSoldiersToTarget(targetTower, _battleController.GetAttackRatio());
                }
                else
                {
                    OnClickEmptySpace();
                }

            }
            else
            {
                // Releasing over no tower clears the selection.
                OnClickEmptySpace();
            }
        }
    }
}
