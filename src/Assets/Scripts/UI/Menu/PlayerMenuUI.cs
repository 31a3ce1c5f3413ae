/*
 * Shows the player's name, level and experience bar for the selected element, and drives three
 * buttons that open or close pop windows through the shared MainMenuModel singleton. Awake
 * subscribes to the model's pop-window change event, wires the buttons and caches the full bar
 * size. Start then fills in the texts and progress. When the model reports a change, the button
 * for the active window is highlighted. OnDestroy removes the subscription so the model does not
 * keep calling a destroyed component.
 */
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace MainMenu
{
    public class PlayerMenuUI : MonoBehaviour
    {
        [SerializeField]
        private Text _playerNameText;
        [SerializeField]
        private Text _levelTitleText;
        [SerializeField]
        private Text _levelText;
        [SerializeField]
        private RectTransform _scaleExpProgressBar;
        [SerializeField]
        private MyImageButton _inventoryBtn;
        [SerializeField]
        private MyImageButton _skillTreeBtn;
        [SerializeField]
        private MyImageButton _friendsBtn;

        /// <summary>
        /// Full bar size as laid out in the scene. UpdatePlayerProgress scales from this cached
        /// value, so calling it again does not shrink an already shrunk bar.
        /// </summary>
        private Vector2 _greenProgressBarSizeDelta;

        private void Awake()
        {
            MainMenuModel.Instance.OnChangePopWindow += OnChangePopMenu;
            // Must run before Start, because UpdatePlayerProgress in Start changes sizeDelta.
            _greenProgressBarSizeDelta = _scaleExpProgressBar.sizeDelta;

            // Each button toggles its window: a click while that window is active selects NONE,
            // which closes it; otherwise it switches to that window.
            _skillTreeBtn.onClick.AddListener(() => {
                if(MainMenuModel.Instance.activePopWindlowKind == PopWindowKind.SKILL_TREE)
                {
                    MainMenuModel.Instance.SelectPopWindow(PopWindowKind.NONE);
                }
                else
                {
                    MainMenuModel.Instance.SelectPopWindow(PopWindowKind.SKILL_TREE);
                }
            });
            _inventoryBtn.onClick.AddListener(() => {
                if(MainMenuModel.Instance.activePopWindlowKind == PopWindowKind.INVENTORY)
                {
                    MainMenuModel.Instance.SelectPopWindow(PopWindowKind.NONE);
                }
                else
                {
                    MainMenuModel.Instance.SelectPopWindow(PopWindowKind.INVENTORY);
                }
            });
            
            _friendsBtn.onClick.AddListener(() => {
                if(MainMenuModel.Instance.activePopWindlowKind == PopWindowKind.FRIENDS)
                {
                    MainMenuModel.Instance.SelectPopWindow(PopWindowKind.NONE);
                }
                else
                {
                    MainMenuModel.Instance.SelectPopWindow(PopWindowKind.FRIENDS);
                }
            });
        }

        private void Start()
        {
            UpdateLanguageText();
            UpdatePlayerProgress();
        }

        private void OnDestroy()
        {
            MainMenuModel.Instance.OnChangePopWindow -= OnChangePopMenu;
        }

        private void UpdateLanguageText()
        {
            _levelTitleText.text = LanguageManager.GetText("level_reduction");
        }

        private void OnChangePopMenu(PopWindowKind popKind)
        {
            // Reads the model's current kind rather than popKind, so at most one of the three
            // buttons shows as active and a NONE change clears all of them.
            _inventoryBtn.SetImageActiveState(MainMenuModel.Instance.activePopWindlowKind == PopWindowKind.INVENTORY);
            _skillTreeBtn.SetImageActiveState(MainMenuModel.Instance.activePopWindlowKind == PopWindowKind.SKILL_TREE);
            _friendsBtn.SetImageActiveState(MainMenuModel.Instance.activePopWindlowKind == PopWindowKind.FRIENDS);
        }

        
        /// <summary>
        /// Public so it can be called again after progress changes.
        /// </summary>
        public void UpdatePlayerProgress()
        {
            var player = PlayerManager.Instance;
            
            _playerNameText.text = player.playerName;
            _levelText.text = player.GetLevel(player.SelectedElement).ToString();

            // Stays 1 at max level, so the bar is drawn full.
            float progress = 1;
            if(player.IsMaxLevel(player.SelectedElement) == false)
            {
                // Ratio of current to next-level experience. For example, 30 of 120 gives 0.25.
                progress = (float)player.GetCurrentExpirience(player.SelectedElement)/(float)player.GetNextLevelExpirience(player.SelectedElement);
            }
            // Only the width scales and the height is kept. A 400-wide bar at 0.25 becomes 100
            // wide.
            _scaleExpProgressBar.sizeDelta = new Vector2(_greenProgressBarSizeDelta.x * progress, _greenProgressBarSizeDelta.y);
        }

    }
}
