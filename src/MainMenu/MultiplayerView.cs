/*
 * Drives the multiplayer main-menu screen: picking a battle type, starting and cancelling
 * matchmaking, polling the server for lobby statistics and asking to watch a running battle.
 * Button clicks change shared search state in MainMenuModel, and outgoing requests go through
 * NetworkManager. Server replies come back through OnHandleNetworkMsg, which updates the same
 * state and UI. Moving and hiding buttons is done in coroutines started and stopped by name, so a
 * coroutine can be cancelled before it finishes. A search start is sent only after a delay, and
 * cancelling depends on whether that delayed send has already happened.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using MyNetwork;
using MyNetwork.ClientMessage;

namespace MainMenu
{
    public class MultiplayerView : SubmenuComponent
    {
        [SerializeField]
        private Text _requareServerConnectionText;

        [SerializeField]
        private RectTransform _battleIconsContainer;

        [SerializeField]
        private MultiplayerBattleTypeButtonUI[] _multiplayerButtons;

        [SerializeField]
        private MultiplayerPlayerInformationUI _playerInformation;

        [SerializeField]
        private TopSearchingBattleUI _searchingUI;

        //multiplayer static info
        [Header("MultiplayerStatistic")]
        [SerializeField]
        private GameObject _multiplayerStaticticContainer;

        [SerializeField]
        private Text _totalOnlinePlayersCountText;

        [SerializeField]
        private Text _totalWaitingPlayersCountText;

        [SerializeField]
        private Text _totalMultiplayerBattlesCountText;

        [SerializeField]
        private TextColorButton _watchRandomMultiplayerButton;

        /// <summary>
        /// Waiting-player count shown on screen; it is set from server statistics and adjusted
        /// locally when this player starts or cancels a search.
        /// </summary>
        private int _playersInWaitingList;

        private BattleType _selectedBattleType;

        private OnlineBattlesView _onlineBattlesWindowView;

        /// <summary>
        /// Working copy of the icons container position, changed each frame by MoveBattleIconsToTop
        /// and written back to the container.
        /// </summary>
        private Vector3 _battleIconsContainerPosition;

        /// <summary>
        /// True only while SendSearchBattleAfterDelay is waiting, meaning the server has not yet
        /// been told about the search.
        /// </summary>
        private bool _waitingSendStartSearchToServer;

        /// <summary>
        /// Stays null until the first battle type is picked, which is how the first selection is
        /// told apart from later ones.
        /// </summary>
        private MultiplayerBattleTypeButtonUI _selectedMultiplayerButton;

        public override MainMenuKind GetMenuKind()
        {
            return MainMenuKind.MULTIPLAYER;
        }

        /// <summary>
        /// RecreateUI's return value replaces each array entry, so all later code works on the
        /// returned instances. Handlers subscribed here are removed in OnDestroy.
        /// </summary>
        protected void Awake()
        {
            _onlineBattlesWindowView = GetComponentInChildren<OnlineBattlesView>();

            for (int i = 0; i < _multiplayerButtons.Length; i++)
            {
                _multiplayerButtons[i] = _multiplayerButtons[i].RecreateUI();
            }

            if (_searchingUI != null)
            {
                _searchingUI.SetVisible(false);
                _searchingUI.OnClickCancelSearch += OnClickCancelSearch;
                _searchingUI.OnClickBeginSearch += OnClickStartSearch;
            }

            if (_watchRandomMultiplayerButton != null)
            {
                _watchRandomMultiplayerButton.OnClickUI += OnClickWatchButton;
            }

            if (NetworkManager.Instance != null)
            {
                NetworkManager.Instance.OnHandleServerMessage += OnHandleNetworkMsg;
            }
        }

        private void OnClickWatchButton(OnClickedUIBehavion watchButton)
        {
            if (watchButton == _watchRandomMultiplayerButton)
            {
                // Watch controls stay disabled until the server answers; a result code other than
                // 1 re-enables them in OnHandleNetworkMsg.
                SetInteractableButtonsWhileSearch(false);
                ViewActiveBattleMsg activeBattleMsg = new ViewActiveBattleMsg(0);
                if (NetworkManager.Instance != null)
                {
                    NetworkManager.Instance.SendClientMessage(activeBattleMsg);
                }
            }
        }

        private void Start()
        {
            UpdateTextLanguage();

            bool isConnectedToServer = NetworkManager.Instance != null
                                        && NetworkManager.Instance.IsConnectedToServer;
            var playerProgress = PlayerManager.Instance;

            //fill player information
            if (isConnectedToServer)
            {
                _playerInformation.InitializeRunesUI(GameConstants.MAX_INBATTLE_RUNES_COUNT, playerProgress.runesToBattleList,
                                                         playerProgress.currentSkillTreeBonuses);

                _playerInformation.UpdateSkillTreeUI(PlayerManager.Instance.GetSelectedSkillTree());

                if (_requareServerConnectionText != null)
                {
                    _requareServerConnectionText.gameObject.SetActive(false);
                }
            }
            // The player panel starts hidden even when connected; it appears on the first
            // battle-type click.
            _playerInformation.SetActive(false);

            //fill battle types buttons
            for (byte i = 0; i < _multiplayerButtons.Length; ++i)
            {
                _multiplayerButtons[i].InitializeBattleType(_multiplayerButtons[i].battleType);
                // When offline, buttons get no click handler and updateOverState is turned off, so
                // battle types cannot be picked.
                if (isConnectedToServer)
                {
                    _multiplayerButtons[i].SetLeague(playerProgress.GetPlayerLeagueProgress(_multiplayerButtons[i].battleType));
                    _multiplayerButtons[i].OnClickButton += OnClickMultiplayerButton;
                }
                else
                {
                    _multiplayerButtons[i].updateOverState = false;
                }
                _multiplayerButtons[i].SetSelected(false);
            }
        }

        /// <summary>
        /// The statistics block starts hidden each time the view is enabled and appears with the
        /// first statistics reply.
        /// </summary>
        private void OnEnable()
        {
            MainMenuModel.Instance.OnChangePopWindow += OnChangePopWindow;
            if (_multiplayerStaticticContainer != null)
            {
                _multiplayerStaticticContainer.SetActive(false);
            }
        }

        private void OnDisable()
        {
            MainMenuModel.Instance.OnChangePopWindow -= OnChangePopWindow;
        }

        protected void OnDestroy()
        {
            if (_searchingUI != null)
            {
                _searchingUI.OnClickCancelSearch -= OnClickCancelSearch;
                _searchingUI.OnClickBeginSearch -= OnClickStartSearch;
            }

            if (_watchRandomMultiplayerButton != null)
            {
                _watchRandomMultiplayerButton.OnClickUI -= OnClickWatchButton;
            }

            MainMenuModel.Instance.OnChangePopWindow -= OnChangePopWindow;

            if (NetworkManager.Instance != null)
            {
                NetworkManager.Instance.OnHandleServerMessage -= OnHandleNetworkMsg;
            }
        }

        /// <summary>
        /// Exactly the button whose type matches is marked selected. If none matches,
        /// _selectedMultiplayerButton keeps its previous value.
        /// </summary>
        public void UpdateSelectedBattleTypeButton(BattleType battleType)
        {
            for (int i = 0; i < _multiplayerButtons.Length; i++)
            {
                var button = _multiplayerButtons[i];
                bool isSelected = battleType == button.battleType;
                button.SetSelected(isSelected);

                if (isSelected)
                {
                    _selectedMultiplayerButton = button;
                }
            }
        }

        private void SetInteractableButtonsWhileSearch(bool value)
        {
            if (_onlineBattlesWindowView != null)
            {
                _onlineBattlesWindowView.SetInteractableWatchBtn(value);
            }

            if (_watchRandomMultiplayerButton != null)
            {
                _watchRandomMultiplayerButton.SetInteractable(value);
            }
        }

        protected void UpdateTextLanguage()
        {
            if (_requareServerConnectionText != null)
            {
                _requareServerConnectionText.text = LanguageManager.GetText("needServerConnection_caps");
            }
        }

        private void OnClickStartSearch()
        {
            // Guards against starting a second search and against clicks arriving while another
            // menu is active.
            if (!MainMenuModel.Instance.isSearchingMultiplayerBattle
                && MainMenuModel.Instance.selectedMenu == GetMenuKind())
            {
                MainMenuModel.Instance.isSearchingMultiplayerBattle = true;

                // The local count goes up at once so the player sees themselves in the queue
                // before the server's figures include them.
                SetPlayersInWaitingList(_playersInWaitingList + 1);
                SetInteractableButtonsWhileSearch(false);

                _searchingUI.SetVisibleSearchingProgress(true);
                _searchingUI.SetStartButtonState(false, false);

                // Two timers run in parallel: the chosen button slides to the centre after 0.3 s,
                // and the begin request goes out after 3 s, which leaves a window where cancelling
                // costs no network traffic.
                StartCoroutine("MoveButtonToCenterAfterDelay");
                StartCoroutine("SendSearchBattleAfterDelay");

                // Every battle type except the chosen one is hidden while searching;
                // MoveButtonToStartPosition shows them again.
                for (int i = 0; i < _multiplayerButtons.Length; ++i)
                {
                    if (_multiplayerButtons[i].battleType != _selectedBattleType)
                    {
                        _multiplayerButtons[i].Hide();
                    }
                }
            }
        }

        private void OnClickCancelSearch()
        {
            if (MainMenuModel.Instance.isSearchingMultiplayerBattle
                && MainMenuModel.Instance.selectedMenu == GetMenuKind())
            {
                MainMenuModel.Instance.isSearchingMultiplayerBattle = false;

                SetInteractableButtonsWhileSearch(true);
                SetDefaultStateSearchingUI();
                SetPlayersInWaitingList(_playersInWaitingList - 1);

                // Inside the 3 s window the server was never told, so stopping the coroutine is
                // enough. After it, an explicit cancel message is needed.
                if (_waitingSendStartSearchToServer)
                {
                    StopCoroutine("SendSearchBattleAfterDelay");
                }
                else
                {
                    MultiplayerSearchActionMsg cancelSearchMsg = new MultiplayerSearchActionMsg(MultiplayerActionType.CANCEL, BattleType.CAPTURE);
                    NetworkManager.Instance.SendClientMessage(cancelSearchMsg);
                }
                _waitingSendStartSearchToServer = false;
            }
        }

        private void SetPlayersInWaitingList(int newValue)
        {
            // Clamped at zero, so a cancel after a statistics update cannot show a negative count.
            if (newValue < 0 ) newValue = 0;
            _playersInWaitingList = newValue;

            if (_totalWaitingPlayersCountText != null)
            {
                _totalWaitingPlayersCountText.text = "Ищут сражение: " + newValue;
            }
        }

        IEnumerator SendSearchBattleAfterDelay()
        {
            _waitingSendStartSearchToServer = true;
            yield return new WaitForSeconds(3);
            _waitingSendStartSearchToServer = false;
            
            // The begin request carries the chosen type and the runes currently picked for battle,
            // read when the delay ends rather than when search was clicked.
            MultiplayerSearchActionMsg beginSearch = new MultiplayerSearchActionMsg(MultiplayerActionType.BEGIN, _selectedBattleType, PlayerManager.Instance.runesToBattleList.ToArray());
            NetworkManager.Instance.SendClientMessage(beginSearch);
        }

        private void OnHandleNetworkMsg(IServerMessage message)
        {
            if (message is MultiplayerSearchActionMsg)
            {
                OnHandleMultiplayerSearchMsg(message as MultiplayerSearchActionMsg);
            }
            else if (message is MultiplayerSceneStaticticMsg)
            {
                var statisticMsg = message as MultiplayerSceneStaticticMsg;
                if (_multiplayerStaticticContainer != null
                      && !_multiplayerStaticticContainer.activeSelf)
                {
                    _multiplayerStaticticContainer.SetActive(true);
                }
                if (_totalOnlinePlayersCountText != null)
                {
                    _totalOnlinePlayersCountText.text = "Игроков онлайн: " + statisticMsg.playersOnline;
                }

                // The server does not count this player until the delayed begin is sent, so one is
                // added during that window. For example, a server figure of 4 is shown as 5.
                int waitingPlayers = statisticMsg.inWaitingMultiplayer;
                if (_waitingSendStartSearchToServer)
                {
                    //Добавляем игрока в ожидание
                    waitingPlayers++;
                }
                SetPlayersInWaitingList(waitingPlayers);

                if (_totalMultiplayerBattlesCountText != null)
                {
                    _totalMultiplayerBattlesCountText.text = "Текущие сражения: " + statisticMsg.multiplayerBattlesOnline;
                }
                if (_watchRandomMultiplayerButton != null)
                {
                    // The random-watch button is only offered when at least one multiplayer battle
                    // is running.
                    _watchRandomMultiplayerButton.SetActive(statisticMsg.multiplayerBattlesOnline > 0);
                }
            }
            else if (message is ViewActiveBattleMsg)
            {
                var viewBattleMsg = message as ViewActiveBattleMsg;
                // Code 1 means the request to watch was accepted. Any other code gives back the
                // watch controls that OnClickWatchButton disabled.
                if (viewBattleMsg.resultCode == 1)
                {
                    BattleManager.Instance.StartRealtimeBattle();
                }
                else
                {
                    SetInteractableButtonsWhileSearch(true);
                }
            }
        }

        private void OnHandleMultiplayerSearchMsg(MultiplayerSearchActionMsg searchMsg)
        {
            switch (searchMsg.actionType)
            {
                case MultiplayerActionType.BEGIN:
                    // A successful begin needs no action, because the UI already entered the
                    // searching state on click. On failure, the searching UI, buttons and search
                    // flag are rolled back.
                    if (searchMsg.resultCode == 1)
                    {
                    }
                    else
                    {
                        Debug.Log("Server adding to search battle error code " + searchMsg.resultCode);
                        SetDefaultStateSearchingUI();
                        SetInteractableButtonsWhileSearch(true);
                        MainMenuModel.Instance.isSearchingMultiplayerBattle = false;
                    }
                    break;
                case MultiplayerActionType.CANCEL:
                    if (searchMsg.resultCode == 1)
                    {
                        return;
                    }
                    Debug.Log("Error deleting player from multiplayer search " + searchMsg.resultCode);
                    // The flag is forced true so that, if OnClickCancelSearch passes its guard, it
                    // takes the stop-coroutine branch rather than sending another cancel message.
                    // The flag is cleared again afterwards.
                    _waitingSendStartSearchToServer = true;
                    OnClickCancelSearch();
                    _waitingSendStartSearchToServer = false;
                    break;
                case MultiplayerActionType.SUCCESS_FOUND:
                    MainMenuModel.Instance.isSearchingMultiplayerBattle = false;
                    BattleManager.Instance.StartRealtimeBattle();
                    break;
            }
        }

        /// <summary>
        /// The centring coroutine is stopped first so it cannot fight the return movement over the
        /// same button position.
        /// </summary>
        private void SetDefaultStateSearchingUI()
        {
            StopCoroutine("MoveButtonToCenterAfterDelay");
            StartCoroutine("MoveButtonToStartPosition");
        }

        /// <summary>
        /// Returns the search panel to its idle look: visible, start button enabled, progress
        /// hidden.
        /// </summary>
        private void SetSearchingUIToDefaultState()
        {
            if (_searchingUI != null)
            {
                _searchingUI.SetVisible(true);

                _searchingUI.SetStartButtonState(true, true);
                _searchingUI.SetVisibleSearchingProgress(false);
            }
        }

        /// <summary>
        /// Requests lobby statistics every 2 s with no exit condition. It runs until Hide stops it
        /// by name, or until Unity stops the object's coroutines.
        /// </summary>
        private IEnumerator LoadMultiplayerSceneStatistic()
        {
            while (true)
            {
                var statisticMsg = new MultiplayerSceneStaticticMsg();
                NetworkManager.Instance.SendClientMessage(statisticMsg);
                yield return new WaitForSeconds(2);
            }
        }

        public override void Show()
        {
            base.Show();
            _searchingUI.SetBattleIconVisible(true);
            // A search panel left mid-animation from an earlier visit is reset only if a type was
            // already chosen.
            if (_selectedMultiplayerButton != null)
            {
                SetDefaultStateSearchingUI();
            }
            if (NetworkManager.Instance != null)
            {
                StartCoroutine("LoadMultiplayerSceneStatistic");
            }
            if (BlurBackSingleton.Instance != null)
            {
                // Until a type is picked, the background defaults to the CAPTURE variant.
                BlurBackSingleton.Instance.ShowMultiplayerBack(BattleType.CAPTURE, true);
            }
        }

        public override void Hide()
        {
            base.Hide();
            StopCoroutine("LoadMultiplayerSceneStatistic");
            _searchingUI.SetVisible(false);
        }

        /// <summary>
        /// Runes and skill-tree choices can change in the skill-tree popup, so the player panel is
        /// refreshed when that popup's state changes.
        /// </summary>
        private void OnChangePopWindow(PopWindowKind popWindow)
        {
            if (popWindow == PopWindowKind.SKILL_TREE)
            {
                UpdatePlayerPrepareUI();
            }
        }

        private void UpdatePlayerPrepareUI()
        {
            var playerProgress = PlayerManager.Instance;
            _playerInformation.UpdateRunesUI(playerProgress.runesToBattleList, playerProgress.currentSkillTreeBonuses);
            _playerInformation.UpdateSkillTreeUI(playerProgress.GetSelectedSkillTree());
        }

        private void OnClickMultiplayerButton(BattleType battleType)
        {
            // Clicks are ignored during a search or without a live server connection.
            if (MainMenuModel.Instance.isSearchingMultiplayerBattle 
                || NetworkManager.Instance == null 
                || !NetworkManager.Instance.IsConnectedToServer)
            {
                return;
            }

            // The player panel is rebuilt only on the first pick or when the type changes, because
            // league progress depends on the battle type.
            if (_selectedMultiplayerButton == null || _selectedBattleType != battleType)
            {
                _playerInformation.SetActive(true);
                var player = PlayerManager.Instance;
                _playerInformation.Initialize(player.playerName, player.playerPortretID, player.GetPlayerLeagueProgress(battleType));
            }
            // On the first pick, the icons slide up and the player panel is shown; later picks
            // skip this.
            if (_selectedMultiplayerButton == null)
            {
                StartCoroutine("MoveBattleIconsToTop");
                if (_playerInformation != null)
                {
                    _playerInformation.Show();
                }
            }

            // Called before the selection changes, so any running search-centring animation is
            // cancelled and the button rows are restored before the new type is applied.
            SetDefaultStateSearchingUI();
            _selectedBattleType = battleType;

            //blur background
            if (BlurBackSingleton.Instance != null)
            {
                BlurBackSingleton.Instance.ShowMultiplayerBack(battleType, true);
            }
            
            //update button-icon
            if (_searchingUI != null)
            {
                _searchingUI.SetBattleType(battleType);
            }
            
            //change multiplayer button
            UpdateSelectedBattleTypeButton(battleType);
        }

        /// <summary>
        /// Raises the container at 600 units per second and clamps it at y = -350. For example,
        /// from y = -800 it takes about 0.75 s. If y already starts at or above -350, nothing
        /// moves.
        /// </summary>
        IEnumerator MoveBattleIconsToTop()
        {
            _battleIconsContainerPosition = _battleIconsContainer.anchoredPosition;
            //target position
            float maxPosY = -350;
            while (_battleIconsContainerPosition.y < maxPosY)
            {
                _battleIconsContainerPosition.y += 600 * Time.deltaTime;
                if (_battleIconsContainerPosition.y > maxPosY)
                {
                    _battleIconsContainerPosition.y = -350;
                }
                _battleIconsContainer.anchoredPosition = _battleIconsContainerPosition;
                yield return 0;
            }
        }

        /// <summary>
        /// After 0.3 s, moves the selected button to local (0,0,0) at 800 units per second; a
        /// button 400 units away arrives in about 0.5 s. It ends early if the selection becomes
        /// null.
        /// </summary>
        IEnumerator MoveButtonToCenterAfterDelay()
        {
            yield return new WaitForSeconds(0.3f);
            Vector3 targetPosition = Vector3.zero;

            while (_selectedMultiplayerButton != null && _selectedMultiplayerButton.cachedRectTransform.localPosition != targetPosition)
            {
                Vector3 newPosition = Vector3.MoveTowards(_selectedMultiplayerButton.cachedRectTransform.localPosition,
                    targetPosition, 800 * Time.deltaTime);
                _selectedMultiplayerButton.cachedRectTransform.localPosition = newPosition;
                yield return 0;
            }
        }

        /// <summary>
        /// Returns the selected button to its recorded start position at 1000 units per second,
        /// then resets the search panel and shows every battle-type button. The reset and reshow
        /// also run when nothing is selected.
        /// </summary>
        IEnumerator MoveButtonToStartPosition()
        {
            if (_selectedMultiplayerButton != null)
            {
                Vector3 targetPosition = _selectedMultiplayerButton.startLocalPosition;

                while (_selectedMultiplayerButton != null
                           && _selectedMultiplayerButton.cachedRectTransform.localPosition != targetPosition)
                {
                    Vector3 newPosition = Vector3.MoveTowards(_selectedMultiplayerButton.cachedRectTransform.localPosition,
                        targetPosition, 1000 * Time.deltaTime);
                    _selectedMultiplayerButton.cachedRectTransform.localPosition = newPosition;
                    yield return 0;
                }
            }

            SetSearchingUIToDefaultState();
            for (int i = 0; i < _multiplayerButtons.Length; ++i)
            {
                _multiplayerButtons[i].Show();
            }
        }
    }
}
