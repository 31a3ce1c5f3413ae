/*
 * Maps mouse and keyboard input to selection, box selection, right-click attacks and rune
 * targeting. Outside the PLAY state, Update clears the selection and the box and stops. Dragging
 * button 0 more than 15 pixels starts a box between startRectPos and lastRectPos; UpdateRectGUI
 * refreshes the selection from it every 11 frames, OnGUI draws its border, and EndSelectRect
 * settles the final selection on release. A short left click goes to OnMouseUpClick, and a right
 * click sends soldiers from the selection to the tower under the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

namespace Battle.InputCommander
{

    public class PCInputCommander : BattleInputCommander
    {
        /// <summary>
        /// Frame counter that throttles the rectangle query in UpdateRectGUI.
        /// </summary>
        private int updateRectCheckIdle;

        private Vector3 startRectPos;
        private Vector3 lastRectPos;

        private bool drawSelectRect;
        /// <summary>
        /// A 1x1 white texture at 30% alpha, created in Awake and destroyed in OnDestroy, because a
        /// texture created at runtime is not freed with the component.
        /// </summary>
        private Texture2D _whiteTexture;

        private Vector2 _mouseDownPosition;

        protected override void Awake()
        {
            base.Awake();

            _whiteTexture = new Texture2D(1, 1);
            _whiteTexture.SetPixel(0, 0, new Color(1, 1, 1, 0.3f));
            _whiteTexture.Apply();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Destroy(_whiteTexture);
        }

        protected override void Update()
        {
            base.Update();


            if (_battleController.State != BattleState.PLAY)
            {
                drawSelectRect = false;
                if (selectedTowers.Count > 0)
                {
                    SelectActiveTower(null);
                }
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                _mouseDownPosition = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                // The box starts once per drag, drops the old selection, and begins at the current
                // pointer rather than the press point. For example, with a press at (200,200), the
                // first frame with the pointer at (216,200) is 16 > 15 away, so the box starts at
                // (216,200). Boxes never start in rune-target mode.
                if (!drawSelectRect && Vector2.Distance((Vector2)Input.mousePosition, _mouseDownPosition) > 15 &&
                    !_battleController.IsSelectingRuneTarget())
                {
                    SelectActiveTower(null);

                    drawSelectRect = true;
                    startRectPos = Input.mousePosition;
                }
                if (selectedTowers.Count > 0 && _battleController.IsSelectingRuneTarget())
                {
                    SelectActiveTower(null);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // In rune mode, release picks the tower under the pointer as the target instead of
                // running click selection.
                if (_battleController.IsSelectingRuneTarget())
                {
                    BaseTower tower = FindTowerInClickPosition(Input.mousePosition);
                    if (tower != null)
                    {
                        _battleController.SelectRuneTarget(tower);
                        tower.SetVisibleSelectedCircle(false);
                    }
                }
                else if (!EventSystem.current.IsPointerOverGameObject())
                {
                    bool isClick = Vector2.Distance((Vector2)Input.mousePosition, _mouseDownPosition) < 15;
                    if (isClick)
                    {
                        OnMouseUpClick();
                    }
                }
                // The box is finished after any click handling in the same frame.
                if (drawSelectRect)
                    EndSelectRect();
            }

            else if (Input.GetMouseButtonDown(1))
            {
                BaseTower tower = FindTowerInClickPosition(Input.mousePosition);

                if (tower != null && selectedTowers.Count > 0)
                {
				    SendSoldiersToTarget(tower, _battleController.GetAttackRatio());
                }
            }
            // Runs on every PLAY frame and returns at once when no box is active.
            UpdateRectGUI();
        }

        protected void OnMouseUpClick()
        {
            // Holding either Shift key turns a click on an owned tower into a toggle of that tower
            // in the selection.
            bool isMultipleClickKeyDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
            ClickedElement selectedElement = null;
            BaseTower towerHit = null;
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit2D hit = hits[i];
                if (hit.collider == null)
                    continue;
                if (hit.collider.tag.Equals("ClickedTowerElement"))
                {
                    selectedElement = hit.collider.GetComponent<ClickedElement>();
                }
                else if (hit.collider.tag.Equals("Tower"))
                {
                    towerHit = hit.collider.GetComponent<BaseTower>();
                }
            }
            // A ClickedTowerElement found anywhere along the ray wins over a tower hit.
            if (selectedElement != null)
            {
                selectedElement.ExecuteMouseDown();
            }
            else if (towerHit != null && towerHit.PlayerID == ControlledPlayerID)
            {
                if (isMultipleClickKeyDown)
                {
                    if (selectedTowers.Contains(towerHit))
                        RemoveTowerFromSelected(towerHit);
                    else
                        AddTowerToSelected(towerHit);
                }
                else
                {
                    SelectActiveTower(towerHit);
                }
            }
            else if (!isMultipleClickKeyDown)
            {
                SelectActiveTower(null);
            }
        }

        /// <summary>
        /// On PC, tower enter and exit events only drive rune-target highlighting.
        /// </summary>
        protected override void OnClickTower(TowerEventType eventKind, BaseTower tower)
        {
            if (_battleController.State != BattleState.PLAY)
                return;

            switch (eventKind)
            {
                case TowerEventType.MOUSE_ENTER:
                    if (_battleController.IsSelectingRuneTarget())
                        OnRuneSelectingTarget(true, tower);
                    break;

                case TowerEventType.MOUSE_EXIT:
                    if (_battleController.IsSelectingRuneTarget())
                        OnRuneSelectingTarget(false, tower);
                    break;
            }
        }

        /// <summary>
        /// The pointer corner updates every frame, but the selection is recomputed when the counter
        /// passes 10, so on every 11th frame.
        /// </summary>
        private void UpdateRectGUI()
        {
            if (!drawSelectRect)
                return;

            lastRectPos = Input.mousePosition;

            updateRectCheckIdle += 1;
            if (updateRectCheckIdle > 10)
            {
                updateRectCheckIdle = 0;

                BaseTower[] towers = GetPlayerTowersInRect();
                SelectActiveTowers(towers);
            }
        }

        private void OnGUI()
        {
            if (drawSelectRect)
            {
                // Input measures y from the bottom and GUI from the top, so y is flipped; with a
                // screen height of 1080, an input y of 100 becomes 980.
                Vector3 p1 = new Vector3(startRectPos.x, Screen.height - startRectPos.y);
                Vector3 p2 = new Vector3(lastRectPos.x, Screen.height - lastRectPos.y);

                DrawScreenRectBorder(MyMathfUtils.GetRectByPoint(p1, p2), 2, Color.white);
            }
        }

        /// <summary>
        /// When there is no result (box under 0.1 world units or no owned towers), it falls back to
        /// an owned tower under the pointer. A single tower goes through SelectActiveTower so it
        /// gets the single-selection flag and transform buttons, and several go through
        /// SelectActiveTowers.
        /// </summary>
        private void EndSelectRect()
        {
            drawSelectRect = false;
            BaseTower[] towers = GetPlayerTowersInRect();

            if (towers == null)
            {
                BaseTower towerUnderMouse = FindTowerInClickPosition(Input.mousePosition);
                if (towerUnderMouse != null && towerUnderMouse.PlayerID == _battleController.ControlledPlayerID)
                    SelectActiveTower(towerUnderMouse);
            }
            else if (towers.Length == 1)
                SelectActiveTower(towers[0]);
            else
                SelectActiveTowers(towers);
        }

        /// <summary>
        /// Converts both box corners to world space and asks the controller for the towers inside;
        /// it returns null rather than an empty array when the box is too thin or none of them is
        /// owned.
        /// </summary>
        private BaseTower[] GetPlayerTowersInRect()
        {
            Vector3 p1 = Camera.main.ScreenToWorldPoint(startRectPos);
            Vector3 p2 = Camera.main.ScreenToWorldPoint(lastRectPos);
            Rect rect = MyMathfUtils.GetRectByPoint(p1, p2);

            if (_battleController == null || rect.width < 0.1f || rect.height < 0.1f)
                return null;
            BaseTower[] towers = _battleController.GetTowersInRect(rect);

            List<BaseTower> list = new List<BaseTower>();
            foreach (BaseTower tower in towers)
            {
                if (tower.PlayerID == ControlledPlayerID)
                    list.Add(tower);
            }

            if (list.Count > 0)
                return list.ToArray();
            else
                return null;
        }

        /// <summary>
        /// Tints through GUI.color and resets it to white so later GUI drawing is not tinted.
        /// </summary>
        public void DrawScreenRect(Rect rect, Color color)
        {
            GUI.color = color;
            GUI.DrawTexture(rect, _whiteTexture);
            GUI.color = Color.white;
        }

        /// <summary>
        /// Draws four strips inside the rectangle (top, left, right, bottom), each thickness pixels
        /// wide, and must be called from OnGUI.
        /// </summary>
        public void DrawScreenRectBorder(Rect rect, float thickness, Color color)
        {
            DrawScreenRect(new Rect(rect.xMin, rect.yMin, rect.width, thickness), color);
            DrawScreenRect(new Rect(rect.xMin, rect.yMin, thickness, rect.height), color);
            DrawScreenRect(new Rect(rect.xMax - thickness, rect.yMin, thickness, rect.height), color);
            DrawScreenRect(new Rect(rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
        }
    }

}
