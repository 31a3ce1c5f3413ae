/*
 * Top-level main menu controller. It maps the main buttons to menu kinds and shows or hides the
 * matching submenu when MainMenuModel reports a change. It also highlights the selected button and
 * starts the menu music if it is not already playing. Start briefly activates every submenu so
 * each runs its Awake setup before the model shows the target menu.
 */
#pragma warning disable 0649
using Hellmade.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class MainMenuView : MonoBehaviour 
    {
        //****FIELDS
        [SerializeField]
        private Text _quitButton;
        [SerializeField]
        private Text[] _mainMenuTextButtons;

        [Header("SetActiveOnAwake")]
        [SerializeField]
        private SubmenuComponent[] _submenuComponents;
        [SerializeField]
        private SkillTreeView _skillTreeView;

        /// <summary>
        /// Text colour of the selected main button; all other buttons are white.
        /// </summary>
        private Color _menuBtsSelectColor = MyMathfUtils.HexToColor(0xFFF33B);


        //****PUBLIC
        public void OnClickMainButton(int index)
        {
            // Index order is 0 multiplayer, 1 campaign, 2 about. It must match the switch in
            // OnChangeVisibleMenu and GetMainButtonText.
            switch(index)
            {
                case 0: MainMenuModel.Instance.SetSelectedMenuKind(MainMenuKind.MULTIPLAYER); break;
                case 1: MainMenuModel.Instance.SetSelectedMenuKind(MainMenuKind.CAMPAIGN); break;
                case 2: MainMenuModel.Instance.SetSelectedMenuKind(MainMenuKind.ABOUT); break;
            }
        }

        public void QuitApplication()
        {
            Application.Quit();
        }

        //****PRIVATE    
        private void Awake()
        {
            //Check is searching multiplayer battle - close it
            MainMenuModel.Instance.isSearchingMultiplayerBattle = false;

            // Subscribed here and removed in OnDestroy.
            MainMenuModel.Instance.OnChangeScene += OnChangeVisibleMenu;

            var mainMenuMusic = GameResource.Instance.musicClipsCollection.mainMenuMusic;
            // If the sound manager already holds the menu track, it is played only when stopped,
            // so coming back to the menu does not restart it. Otherwise the music is started
            // fresh.
            Audio audio = SoundManager.GetAudio(mainMenuMusic);
            if(audio != null)
            {
                if(audio.playing == false)
                {
                    Debug.Log("Main menu start play main music");
                    audio.Play();
                }
            }
            else
            {
                SoundManager.PlayMusic(mainMenuMusic, 1f, true, false);
            }
        }

        private void Start()
        {
            //Set all active - need to call Awake
            for(int i = 0; i < _submenuComponents.Length; i++)
            {
                // Awake runs on first activation, so this on-off cycle lets submenus such as
                // CampaignMainView subscribe to events and find their child panels while staying
                // hidden.
                _submenuComponents[i].SetActive(true);
            }
            //Do not show for first time
            for(int i = 0; i < _submenuComponents.Length; i++)
            {
                _submenuComponents[i].SetActive(false);
            }
            // Unlike the submenus, the skill tree view is left active.
            _skillTreeView.SetActive(true);

            UpdateTextLanguage();
            // Called last, after every submenu has run its setup, so whichever one is shown is
            // ready.
            MainMenuModel.Instance.ShowTargetMenuAfterLoading();
        }

        private void OnDestroy()
        {
            MainMenuModel.Instance.OnChangeScene -= OnChangeVisibleMenu;
        }

        private void UpdateTextLanguage()
        {
            for(int i = 0; i < _mainMenuTextButtons.Length; i++)
            {
                _mainMenuTextButtons[i].text = GetMainButtonText(i);
            }
            if(_quitButton != null)
            {
                _quitButton.text = LanguageManager.GetText("quit_caps");
            }
        }

        private void SetSelectedMainButton(int index)
        {
            for(int i = 0; i < _mainMenuTextButtons.Length; i++)
            {
                _mainMenuTextButtons[i].color = i == index ? _menuBtsSelectColor : Color.white;
                // The outline marks the selected button; index -1 clears every highlight.
                Outline outline = _mainMenuTextButtons[i].GetComponent<Outline>();
                if(outline != null) 
                {
                    outline.enabled = i == index;
                }
            }
        }

        //****CHANGE SCENE
        protected void OnChangeVisibleMenu(MainMenuKind oldScene, MainMenuKind newKind)
        {
            // The old submenu is hidden only when the kind really changes. Reselecting the same
            // kind skips Hide but still calls Show again.
            if(oldScene != newKind)
            {
                var oldSubmenuComp = GetSubmenuComponent(oldScene);
                if(oldSubmenuComp != null)
                {
                    oldSubmenuComp.Hide();
                }
            }

            var newSubmenuComp = GetSubmenuComponent(newKind);
            if(newSubmenuComp != null)
            {
                newSubmenuComp.Show();
            }
            // Kinds without a main button keep -1, so no button is highlighted.
            int selectedMenuIndex = -1;
            switch(newKind)
            {
                case MainMenuKind.MULTIPLAYER: selectedMenuIndex = 0; break;
                case MainMenuKind.CAMPAIGN: selectedMenuIndex = 1; break;
                case MainMenuKind.ABOUT: selectedMenuIndex = 2; break;
            }

            SetSelectedMainButton(selectedMenuIndex);
        }

        protected SubmenuComponent GetSubmenuComponent(MainMenuKind kind)
        {
            // Returns the first submenu of that kind, or null when none is set up; callers skip
            // null.
            for(int i = 0; i < _submenuComponents.Length; i++)
            {
                if(_submenuComponents[i].GetMenuKind() == kind)
                {
                    return _submenuComponents[i];
                }
            }
            return null;
        }

        private string GetMainButtonText(int index)
        {
            switch(index)
            {
                case 0: return LanguageManager.GetText("multiplayer_caps");
                case 1: return LanguageManager.GetText("campaign_caps");
                case 2: return LanguageManager.GetText("about_caps");
                case 3: return LanguageManager.GetText("quit_caps");
            }
            // Index 3 maps to the quit text, and any other index falls back to "unknown".
            return "unknown";
        }

    }
}
