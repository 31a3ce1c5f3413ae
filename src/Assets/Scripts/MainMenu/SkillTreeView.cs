/*
 * Popup window for editing skill trees. It shows one tab per tree in PlayerManager, a preview
 * where a left click adds a skill and a right click removes one, and reset and save buttons. Edits
 * apply to _selectedSkillTreeData, the result of Copy() on the selected tree. PlayerManager's
 * SaveLocalSkillTree is called only on save, which also sends the serialized tree to the server. A
 * save reply with a result code other than 1 resets the working tree. Free points are the
 * available skill points minus the skills placed in the working tree.
 */
using MyNetwork;
using MyNetwork.ClientMessage;
using MyNetwork.ServerMessage;
using SkillTree;
using System.Collections.Generic;
using UnityEngine;

namespace MainMenu
{
    public class SkillTreeView : PopWindowComponent
    {
        [SerializeField]
        private SkillTreePreviewUI _skillsPreview;

        [Header("SkillTreeTabs")]
        [SerializeField]
        private SkillTreeTabUI _skillTreeTabPrefab;
        [SerializeField]
        private RectTransform _horizontalTabsContainer;


        [SerializeField]
        private TextColorButton _resetButton;
        [SerializeField]
        private TextColorButton _saveButton;
        [Header("FreePointsUI")]
        [SerializeField]
        private GameObject _freePointsContainer;
        [SerializeField]
        private UnityEngine.UI.Text _freePointsTitleText;
        [SerializeField]
        private UnityEngine.UI.Text _freePointsText;
        private List<SkillTreeTabUI> _skillTabs;

        private byte _selectedTabIndex;
        private SkillTreeData _selectedSkillTreeData;

        public void UpdateTabsUI()
        {
            var manager = PlayerManager.Instance;

            // Old tabs are found among the container's children, unsubscribed and destroyed before
            // new ones are built, so repeated shows do not pile up tabs or click handlers.
            _skillTabs.Clear();
            var tabUIs = _horizontalTabsContainer.GetComponentsInChildren<SkillTreeTabUI>();
            for (int i = 0; i < tabUIs.Length; i++)
            {
                tabUIs[i].OnClickUI -= OnClickTreeTab;
                Destroy(tabUIs[i].gameObject);
            }

            // Each tab receives its tree's index as a byte. OnClickTreeTab uses that index to look
            // up both skillTrees and _skillTabs. SetParent with false keeps the prefab's local
            // layout.
            for (byte i = 0; i < manager.skillTrees.Count; i++)
            {
                var data = manager.skillTrees[i];
                var tabUI = Instantiate(_skillTreeTabPrefab).GetComponent<SkillTreeTabUI>();
                _skillTabs.Add(tabUI);

                tabUI.OnClickUI += OnClickTreeTab;
                tabUI.Initialize(i);
                tabUI.SetSkillsCount(data);

                tabUI.transform.SetParent(_horizontalTabsContainer.transform, false);
            }
        }



        public override PopWindowKind GetWindowKind()
        {
            return PopWindowKind.SKILL_TREE;
        }

        protected override void Awake()
        {
            base.Awake();

            UpdateLanguageText();

            // The selected index is read once here, while the tabs and the working tree are
            // rebuilt on every show.
            _selectedTabIndex = PlayerManager.Instance.selectedSkillTreeIndex;
            _skillTabs = new List<SkillTreeTabUI>();
            _skillsPreview.SetVisibleBackground(false);

            _skillsPreview.OnClickHide += OnClickHideSkillTree;
            _skillsPreview.OnClickIcon += OnPlayerClickIcon;
            _skillsPreview.SetVisibleCountNearUnlockSkills(true);

            if (_resetButton != null) _resetButton.OnClickUI += OnClickReset;
            if (_saveButton != null) _saveButton.OnClickUI += OnClickSave;
        }

        protected override void OnShow()
        {
            base.OnShow();

            UpdateTabsUI();
            // The tabs must exist before InitializeTreeUI runs, because it marks the selected tab.
            InitializeTreeUI(PlayerManager.Instance.GetSelectedSkillTree());

            if (NetworkManager.Instance != null) NetworkManager.Instance.OnHandleServerMessage += OnHandleServerResponse;
        }

        protected override void OnHide()
        {
            base.OnHide();

            if (NetworkManager.Instance != null) NetworkManager.Instance.OnHandleServerMessage -= OnHandleServerResponse;
        }

        #region ButtonsCallbacks

        private void OnClickSave(OnClickedUIBehavion clickedUI)
        {
            if (clickedUI == _saveButton)
            {
                var manager = PlayerManager.Instance;
                // The working tree is first saved locally. The view then reloads from the
                // manager's selected tree, which takes a new Copy() and hides the save button.
                // Finally the tree is serialized with toByteArray and sent to the server.
                manager.SaveLocalSkillTree(_selectedTabIndex, _selectedSkillTreeData);
                InitializeTreeUI(manager.skillTrees[manager.selectedSkillTreeIndex]);

                var saveMsg = new SaveSkillTreeMsg(_selectedTabIndex, _selectedSkillTreeData.toByteArray());
                if (NetworkManager.Instance != null)
                    NetworkManager.Instance.SendClientMessage(saveMsg);
            }
        }

        private void OnClickReset(OnClickedUIBehavion clickedUI)
        {
            if (clickedUI == _resetButton)
            {
                if (_selectedSkillTreeData == null)
                    return;

                // After a reset the save button is shown, just as after any successful edit.
                _selectedSkillTreeData.ClearTree();
                _skillsPreview.SetSkillsProgress(_selectedSkillTreeData);
                _skillTabs[_selectedTabIndex].SetSkillsCount(_selectedSkillTreeData);

                OnSuccessChangeSkills();
            }

        }

        #endregion

        private void OnClickHideSkillTree()
        {
            MainMenuModel.Instance.SelectPopWindow(PopWindowKind.NONE);
        }

        private void UpdateLanguageText()
        {
            if (_skillsPreview != null)
                _skillsPreview.UpdateTextLanguage();

            if (_freePointsTitleText != null)
                _freePointsTitleText.text = LanguageManager.GetText("freePoints");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _skillsPreview.OnClickHide -= OnClickHideSkillTree;
            _skillsPreview.OnClickIcon -= OnPlayerClickIcon;

            if (_resetButton != null) _resetButton.OnClickUI -= OnClickReset;
            if (_saveButton != null) _saveButton.OnClickUI -= OnClickSave;
        }

        private void OnHandleServerResponse(IServerMessage message)
        {
            if (message is SaveSkillTreeMsg)
            {
                var saveMsg = message as SaveSkillTreeMsg;
                Debug.Log("skill tree saved result code " + saveMsg.resultCode);
                // Any result code other than 1 counts as failure. The working tree is then reset
                // through the reset handler, and _resetButton is passed as the sender so the
                // handler's sender check passes.
                if (saveMsg.resultCode != 1)
                {
                    OnClickReset(_resetButton);
                }
            }
        }

        private void OnPlayerClickIcon(SkillTreeKind kind, int mouseButton, int stair, int skillIndex)
        {
            if (_selectedSkillTreeData == null)
                return;

            bool haveSuccessChangeSkill = false;

            // Mouse button 0 adds a skill and button 1 removes one; other buttons change nothing.
            // An add is tried only while the placed skills are fewer than the available points, so
            // with 5 points and 5 placed, a left click does nothing.
            if (mouseButton == 0)
            {
                //add skill
                if (_selectedSkillTreeData.GetTotalSkills() < PlayerManager.Instance.GetAvailableSkillPoints())
                {
                    haveSuccessChangeSkill = _selectedSkillTreeData.GetSkillTree(kind).TryAddSkill(stair, skillIndex);
                }
            }
            else if (mouseButton == 1)
            {
                haveSuccessChangeSkill = _selectedSkillTreeData.GetSkillTree(kind).TryDecreaseSkill(stair, skillIndex);
            }

            // The preview, the tab count and the free points refresh only when TryAddSkill or
            // TryDecreaseSkill reports a change.
            if (haveSuccessChangeSkill)
            {
                _skillsPreview.SetSkillsProgress(_selectedSkillTreeData);
                _skillTabs[_selectedTabIndex].SetSkillsCount(_selectedSkillTreeData);
                OnSuccessChangeSkills();
            }
        }

        private void OnSuccessChangeSkills()
        {
            UpdateFreeSkillPointsUI();
            _saveButton.SetActive(true);
        }

        private void OnClickTreeTab(OnClickedUIBehavion skillTab)
        {
            if (skillTab == null || !(skillTab is SkillTreeTabUI)) return;

            //convert
            var skillTabUI = (SkillTreeTabUI)skillTab;

            var manager = PlayerManager.Instance;
            // Order matters here. The old tab is refreshed from the manager's stored tree before
            // _selectedTabIndex moves, which drops the unsaved count shown on it. The new tree is
            // then loaded, replacing any unsaved edits.
            manager.selectedSkillTreeIndex = skillTabUI.index;

            var activeSkillData = manager.skillTrees[_selectedTabIndex];
            _skillTabs[_selectedTabIndex].SetSkillsCount(activeSkillData);

            _selectedTabIndex = skillTabUI.index;

            InitializeTreeUI(manager.skillTrees[_selectedTabIndex]);
        }

        private void InitializeTreeUI(SkillTreeData data)
        {
            // Every load starts with the save button hidden and a Copy() of the given tree as the
            // working tree. Only the tab whose index equals _selectedTabIndex is marked selected.
            _saveButton.SetActive(false);

            _selectedSkillTreeData = data.Copy();

            for (int i = 0; i < _skillTabs.Count; i++)
                _skillTabs[i].SetSelected(i == _selectedTabIndex);

            _skillsPreview.SetSkillsProgress(_selectedSkillTreeData);
            UpdateFreeSkillPointsUI();
        }

        private void UpdateFreeSkillPointsUI()
        {
            // With 8 available points and 3 placed, amount is 5 and the text shows 5. At 0 or
            // below, the container is hidden and the text is left as it was.
            var amount = PlayerManager.Instance.GetAvailableSkillPoints() - _selectedSkillTreeData.GetTotalSkills();

            if (_freePointsContainer != null)
                _freePointsContainer.SetActive(amount > 0);

            if (amount > 0)
            {
                _freePointsText.text = amount.ToString();
            }
        }
    }
}
