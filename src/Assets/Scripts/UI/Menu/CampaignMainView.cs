/*
 * Drives the campaign submenu by wiring its child panels for section choice, level preview, level
 * records and player preparation, and turning their clicks into server requests or local battle
 * starts. Picking a section sets the level range, picking a level enables the start button and
 * requests records, and the start or replay buttons send requests guarded by a five-second wait
 * flag. Server replies arrive through OnHandleServerMsg, which stores records or starts a realtime
 * or replay battle. Static fields remember the last accepted level across instances, so the menu
 * reopens on it after a battle.
 */
#pragma warning disable 0649
using MyNetwork;
using ClientMessage = MyNetwork.ClientMessage;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    ///Main menu. Controller for campaign.
    public class CampaignMainView : SubmenuComponent
    {
        /// <summary>
        /// These are static, so they outlive this component. They are set when the server accepts a
        /// campaign start, then read by the next instance's Awake, Show and OnChangeCampaign to
        /// reopen the same section and level. OnChangeCampaign clears the flag once it has used the
        /// level index.
        /// </summary>
        private static bool _useLastLevelValues = false;
        private static byte _lastPlayerSectionIndex;
        private static byte _lastPlayerLevelIndex;
        
        //****FIELDS
        [SerializeField]
        private TopSearchingBattleUI _searchingUI;
        [SerializeField]
        private Button _tryWatchLastBattle;

        //Battle
        private byte _selectedSection;
        private byte _selectedLevel;
        /// <summary>
        /// True from sending a start or replay request until a failure reply or the five-second
        /// timeout. It blocks duplicate requests and keeps the start button disabled.
        /// </summary>
        private bool _waitingBeginBattle = false;

        //UI
        private CampaignSectionsUI _campaignSectionsSelectUI;
        private CampaignRecordsWindowUI _recordsWindowUI;
        private CampaignLevelPreviewUI _levelPreviewUI;
        private PlayerBattlePrepareUI _playerPrepareUI;

        /// <summary>
        /// Lets Show choose the initial section only once per instance.
        /// </summary>
        private bool _firstShow = true;
        private Vector3 _startAnchoredPosition;


        /// <summary>
        /// MainMenuView's submenu lookup and the menu check in OnClickStartLevelBtn both compare
        /// against this kind.
        /// </summary>
        public override MainMenuKind GetMenuKind() { return MainMenuKind.CAMPAIGN; }
        
        //****UNITY BEHAVIOUR
        protected void Awake()
        {
            // The debug replay button works only when connected with debug methods on; otherwise
            // it is hidden. It replays the id BattleManager kept from the last online battle.
            if(_tryWatchLastBattle != null)
            {
                if(MyNetwork.NetworkManager.Instance != null && MyNetwork.NetworkManager.Instance.IsConnectedToServer && GameConstants.DEBUG_METHODS_ON)
                {
                    _tryWatchLastBattle.onClick.AddListener(() => {
                        TryLoadingReplay(BattleManager.Instance.lastOnlineBattleID);
                    });
                }
                else
                {
                    _tryWatchLastBattle.gameObject.SetActive(false);
                }
            }
            //Create ui components
            _campaignSectionsSelectUI = GetComponentInChildren<CampaignSectionsUI>();
            if(_campaignSectionsSelectUI != null)
            {
                _campaignSectionsSelectUI.OnClickSection += OnChangeCampaign;
            }
            _levelPreviewUI = GetComponentInChildren<CampaignLevelPreviewUI>();
            if(_levelPreviewUI != null)
            {
                _levelPreviewUI.OnClickUI += OnChangeLevel;
            }
            _recordsWindowUI = GetComponentInChildren<CampaignRecordsWindowUI>();
            if(_recordsWindowUI != null)
            {
                _recordsWindowUI.OnClickUI += OnClickWatchReplay;
            }
            _playerPrepareUI = GetComponentInChildren<PlayerBattlePrepareUI>();
            MainMenuModel.Instance.OnChangePopWindow += OnChangePopMenu;

            // While section 1 is closed only training is reachable. The preparation and records
            // panels are hidden, and the level preview and section list shift 250 units right to
            // fill the gap.
            if(!CampaignManager.Instance.IsSectionOpen(1))
            {

                _playerPrepareUI.gameObject.SetActive(false);
                _recordsWindowUI.gameObject.SetActive(false);

                //Move to center
                var levelRectTransform = _levelPreviewUI.GetComponent<RectTransform>();
                if(levelRectTransform != null)
                {
                    levelRectTransform.anchoredPosition += Vector2.right * 250;
                }
                var campaignSectionsSelectRect = _campaignSectionsSelectUI.GetComponent<RectTransform>();
                if(campaignSectionsSelectRect != null)
                {
                    campaignSectionsSelectRect.anchoredPosition += Vector2.right * 250;
                }
            }

            if(_searchingUI != null)
            {
                _searchingUI.OnClickBeginSearch += OnClickStartLevelBtn;
            }

            if(MyNetwork.NetworkManager.Instance != null)
            {
                // Subscribed here and removed in OnDestroy; replies to every request this view
                // sends arrive through this handler.
                MyNetwork.NetworkManager.Instance.OnHandleServerMessage += OnHandleServerMsg;
                // After a battle started from section 1 or higher, records for that level are
                // requested at once so they are ready when Show reselects it. Section 0 has no
                // records.
                if(_useLastLevelValues && _lastPlayerSectionIndex > 0)
                {
                    var msg = new ClientMessage.LoadCampaignTopBattlesMsg(_lastPlayerSectionIndex, _lastPlayerLevelIndex);
                    MyNetwork.NetworkManager.Instance.SendClientMessage(msg);
                }
            }
    
            //Update player params
            if(_playerPrepareUI != null)
            {
                // Seeds the preparation panel from the current skill tree and battle runes;
                // OnChangePopMenu refreshes it later.
                _playerPrepareUI.UpdateSkillTreeUI(PlayerManager.Instance.GetSelectedSkillTree());
                _playerPrepareUI.InitializeRunesUI(
                    GameConstants.MAX_INBATTLE_RUNES_COUNT,
                    PlayerManager.Instance.runesToBattleList,
                    PlayerManager.Instance.currentSkillTreeBonuses
                );
            }
        }

        private void Start()
        {
            UpdateTextLanguage();
        }

        protected void OnDestroy()
        {
            MainMenuModel.Instance.OnChangePopWindow -= OnChangePopMenu;
            if(_campaignSectionsSelectUI != null)
            {
                _campaignSectionsSelectUI.OnClickSection -= OnChangeCampaign;
            }
            if(_recordsWindowUI != null)
            {
                _recordsWindowUI.OnClickUI -= OnClickWatchReplay;
            }

            if(MyNetwork.NetworkManager.Instance != null)
            {
                MyNetwork.NetworkManager.Instance.OnHandleServerMessage -= OnHandleServerMsg;
            }
        }


        public override void Show()
        {
            base.Show();
            // Resets the search bar to idle: visible, no progress, no battle icon, start button
            // shown and enabled.
            _searchingUI.SetVisible(true);
            _searchingUI.SetVisibleSearchingProgress(false);
            _searchingUI.SetBattleIconVisible(false);
            _searchingUI.SetStartButtonState(true,true);

            // On the first Show, a just-started battle's static section is selected; otherwise the
            // first section not yet completed is. Later Shows keep whatever the player last
            // picked.
            if(_firstShow)
            {
                _firstShow = false;
                if(_campaignSectionsSelectUI != null)
                {
                    if(_useLastLevelValues)
                    {
                        _campaignSectionsSelectUI.SelectSectionByID(_lastPlayerSectionIndex);
                    }
                    else
                    {
                        _campaignSectionsSelectUI.SelectFirstNotCompliteSection();
                    }
                }
            }            
        }

        public override void Hide()
        {
            base.Hide();
            _searchingUI.SetVisible(false);
        }

        private void OnChangePopMenu(PopWindowKind windowKind)
        {
            // The skill tree window can change the selected tree and its bonuses, so the panel is
            // refreshed when that window changes.
            if(windowKind == PopWindowKind.SKILL_TREE && _playerPrepareUI != null)
            {
                _playerPrepareUI.UpdateSkillTreeUI(PlayerManager.Instance.GetSelectedSkillTree());
                _playerPrepareUI.UpdateRunesUI(
                    PlayerManager.Instance.runesToBattleList,
                    PlayerManager.Instance.currentSkillTreeBonuses
                );
            }
        }

        //****UI
        protected void OnChangeCampaign(byte sectionID)
        {
            CampaignSectionData sectionData = CampaignManager.Instance.GetCampaignSectionData(sectionID);
            // Unknown or closed sections are ignored, leaving the previous selection in place.
            if(sectionData == null || !sectionData.isOpen) { return; }

            _selectedSection = sectionID;
            
            _campaignSectionsSelectUI.SetSelectedCampaignSection(sectionID);

            //if Use last section - use last level index
            //else - Get last opened level
            int endLevel = 0;
            // Example: returning from a battle on section 2, level 4 gives endLevel 4 and clears
            // the flag. A later section click then falls back to GetLastOpenLevel.
            if(_useLastLevelValues)
            {
                endLevel = _lastPlayerLevelIndex;
                _useLastLevelValues = false;
            }
            else
            {
                endLevel = sectionData.GetLastOpenLevel();
            }
            
            if(_levelPreviewUI != null)
                _levelPreviewUI.SetSectionEndLevel(sectionID, endLevel);

            // Section 0 hides both the records and the preparation panels.
            _recordsWindowUI.SetActive(_selectedSection != 0);
            
            // Read before SetActive, so the panel's Show runs only when it goes from hidden to
            // visible, not on every section change.
            bool playerUIActive = _playerPrepareUI.gameObject.activeSelf;
            _playerPrepareUI.SetActive(_selectedSection != 0);
            if(_selectedSection != 0 && playerUIActive == false) {
                _playerPrepareUI.Show();
            }
        }

        protected void OnChangeLevel(OnClickedUIBehavion selectCampaignUI)
        {
            // Reacts only when the sender is the level preview panel, compared by reference.
            if(selectCampaignUI == _levelPreviewUI)
            {
                _selectedLevel = (byte)_levelPreviewUI.selectedLevel;
            
                if(BlurBackSingleton.Instance != null)
                {
                    BlurBackSingleton.Instance.ShowCampaignBack(_selectedSection,_selectedLevel);
                }
                // Training levels only need to be open. Campaign levels also need a live server
                // connection before the start button is enabled.
                bool isOpen = CampaignManager.Instance.IsLevelOpen(_selectedSection,_selectedLevel);
                if(_selectedSection > 0)//not a training battle
                {
                    isOpen&= MyNetwork.NetworkManager.Instance != null && MyNetwork.NetworkManager.Instance.IsConnectedToServer;
                }

                _searchingUI.SetStartButtonState(true, isOpen);

                //Refersh campaign level records
                if(_recordsWindowUI != null)
                {
                    // A request goes out only when the records window reports nothing stored for
                    // this section and level. The reply is stored through SaveRecords in
                    // OnHandleServerMsg.
                    if(_selectedSection != 0 && MyNetwork.NetworkManager.Instance != null && !_recordsWindowUI.CheckExistLevelRecords(_selectedSection,_selectedLevel))
                    {
                        ClientMessage.LoadCampaignTopBattlesMsg loadBattlemsg = new ClientMessage.LoadCampaignTopBattlesMsg(_selectedSection,_selectedLevel);
                        MyNetwork.NetworkManager.Instance.SendClientMessage(loadBattlemsg);
                    }
                    _recordsWindowUI.SetTargetRecords(_selectedSection,_selectedLevel);
                }
            }
        }

        protected void OnClickWatchReplay(OnClickedUIBehavion selectCampaignUI)
        {
            Debug.Log("replay id " + _recordsWindowUI.selectedBattleID);
            // A negative selectedBattleID means no record is selected, so nothing is requested.
            if(selectCampaignUI == _recordsWindowUI && _recordsWindowUI.selectedBattleID >= 0)
            {
                TryLoadingReplay(_recordsWindowUI.selectedBattleID);
            }
        }

        protected void TryLoadingReplay(long battleID)
        {
            // A pending start or replay request blocks this one. The flag is set before sending,
            // so a second click before the reply is ignored.
            if(!_waitingBeginBattle && MyNetwork.NetworkManager.Instance != null)
            {
                SetWaitLoadingBattleMsg(true);
                
                var beginReplayBattleMsg = new MyNetwork.ClientMessage.LoadBattleReplayMsg(battleID);
                MyNetwork.NetworkManager.Instance.SendClientMessage(beginReplayBattleMsg);
            }
        }

        private void OnClickStartLevelBtn()
        {
            // Clicks are dropped unless campaign is the currently selected menu.
            if(MainMenuModel.Instance.selectedMenu != GetMenuKind()) { return; }
            // Rechecks that the level is open before anything starts.
            if(!CampaignManager.Instance.IsLevelOpen(_selectedSection, _selectedLevel)) { return; }

            // Training starts locally, with no server round trip.
            if(_selectedSection == 0)//Training
            {
                //Training battle
                BattleManager.Instance.StartTutorialBattle(_selectedLevel);
            }
            else
            {
                //Search player in level
                if(MyNetwork.NetworkManager.Instance != null && MyNetwork.NetworkManager.Instance.IsConnectedToServer)
                {
                    // The search bar is hidden before the request goes out.
                    _searchingUI.SetVisible(false);

                    if(MyNetwork.NetworkManager.Instance != null && !_waitingBeginBattle)//запрвшиваем 
                    {
                        SetWaitLoadingBattleMsg(true);
                        
                        var playerManager = PlayerManager.Instance;
                        // The request carries section, level, skill tree index and the battle
                        // runes as an array. The server answers with a message of the same type.
                        var campaignLvlsMsg = new ClientMessage.StartCampaignLevel(_selectedSection, _selectedLevel, playerManager.selectedSkillTreeIndex, playerManager.runesToBattleList.ToArray());
                        MyNetwork.NetworkManager.Instance.SendClientMessage(campaignLvlsMsg);
                    }
                }
            }
        }
        
        /// <summary>
        /// Pushes the current language to each child panel that was found; it runs once, from
        /// Start.
        /// </summary>
        private void UpdateTextLanguage()
        {
            if(_campaignSectionsSelectUI != null)
            {
                _campaignSectionsSelectUI.UpdateTextLanguage();
            }
            if(_playerPrepareUI != null)
            {
                _playerPrepareUI.UpdateTextLanguage();
            }
            if(_levelPreviewUI != null)
            {
                _levelPreviewUI.UpdateTextLanguage();
            }
            if(_recordsWindowUI != null)
            {
                _recordsWindowUI.UpdateTextLanguage();
            }
        }

        private void SetWaitLoadingBattleMsg(bool value)
        {
            _waitingBeginBattle = value;
            // Disables the start button while waiting and re-enables it when the wait ends.
            if(_searchingUI != null) { _searchingUI.SetStartButtonState(!value,true); }
            if(value)
            {
                // Started and stopped by name, so a reply can cancel the pending timeout.
                StartCoroutine("CancelWaitLoadingBattle");
            }
            else
            {
                StopCoroutine("CancelWaitLoadingBattle");
            }
        }

        private System.Collections.IEnumerator CancelWaitLoadingBattle()
        {
            // Example: with no reply within 5 seconds, the flag clears and the start button is
            // re-enabled for another try.
            yield return new WaitForSeconds(5f);
            SetWaitLoadingBattleMsg(false);
        }

        private void OnHandleServerMsg(IServerMessage msg)
        {
            // Replies reuse the client message classes, and the type decides the branch.
            if(msg is ClientMessage.StartCampaignLevel)
            {
                var campaignBeginMsg = msg as ClientMessage.StartCampaignLevel;
                // Result code 1 is the only one that starts a battle; any other code just ends the
                // wait.
                if(campaignBeginMsg.resultCode == 1)
                {
                    _lastPlayerSectionIndex = campaignBeginMsg.section;
                    _lastPlayerLevelIndex = campaignBeginMsg.level;
                    // Remembers this level so the menu reopens on it when rebuilt after the
                    // battle.
                    _useLastLevelValues = true;
                    BattleManager.Instance.StartRealtimeBattle();
                }
                else
                {
                    SetWaitLoadingBattleMsg(false);
                }
            }
            else if(msg is ClientMessage.LoadCampaignTopBattlesMsg)
            {
                var msgWithTop = msg as ClientMessage.LoadCampaignTopBattlesMsg;
                if(_recordsWindowUI != null)
                {
                    // Records are keyed by the section and level carried in the reply, not by the
                    // current selection.
                    _recordsWindowUI.SaveRecords(msgWithTop.section, msgWithTop.level, msgWithTop.records);
                }
            }
            else if(msg is ClientMessage.LoadBattleReplayMsg)
            {
                var msgWithReplay = msg as ClientMessage.LoadBattleReplayMsg;
                // On failure the wait ends and the buttons come back; on success the replay battle
                // starts.
                if(msgWithReplay.replaySuccesBeginLoad)
                {
                    BattleManager.Instance.StartReplayBattle();
                }
                else
                {
                    SetWaitLoadingBattleMsg(false);
                }
            }
        }
    }
}
