/*
 * Shows the attack, rune and defencive skill branches of a skill tree and fills each from its own
 * part of a SkillTreeData. Icon clicks from all three branches are re-raised through the single
 * OnClickIcon event, so a listener subscribes once instead of three times. OnClickHideButton
 * raises OnClickHide. Awake subscribes to the branches and sets their localized titles, and
 * OnDestroy removes the same subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkillTree
{
    public class SkillTreePreviewUI : CachedRectTransform
    {
        [SerializeField]
        private Image _background = null;

        [SerializeField]
        private SkillBranchComponent _attackSkillTree = null;

        [SerializeField]
        private SkillBranchComponent _runeSkillTree = null;

        [SerializeField]
        private SkillBranchComponent _defenciveSkillTree = null;

        [SerializeField]
        private Button _closeButton = null;

        public delegate void OnClickSkillIconDelegate(SkillTreeKind kind, int mouseButtonIndex, int stair, int skillindex);
        public event OnClickSkillIconDelegate OnClickIcon;

        public delegate void OnClickHideDelegate();
        public event OnClickHideDelegate OnClickHide;


        /// <summary>
        /// All three branch references must be assigned before this is called, because these calls
        /// do not check for null.
        /// </summary>
        public void SetSkillsProgress(SkillTreeData data)
        {
            _attackSkillTree.Initialize(data.attackTree);
            _runeSkillTree.Initialize(data.runeTree);
            _defenciveSkillTree.Initialize(data.defenciveTree);
        }

        public void SetVisibleCountNearUnlockSkills(bool value)
        {
            if (_attackSkillTree != null)
            {
                _attackSkillTree.showCountNearCanUpgradeSkills = value;
            }

            if (_runeSkillTree != null)
            {
                _runeSkillTree.showCountNearCanUpgradeSkills = value;
            }

            if (_defenciveSkillTree != null)
            {
                _defenciveSkillTree.showCountNearCanUpgradeSkills = value;
            }
        }

        /// <summary>
        /// Title keys ending in 0, 1 and 2 go to the attack, rune and defencive branches in that
        /// order. Awake calls this once, so a later language change needs another call.
        /// </summary>
        public void UpdateTextLanguage()
        {
            if (_attackSkillTree != null)
            {
                _attackSkillTree.SetBranchTitleText(LanguageManager.GetText("runeBranchTitle0"));
            }

            if (_runeSkillTree != null)
            {
                _runeSkillTree.SetBranchTitleText(LanguageManager.GetText("runeBranchTitle1"));
            }

            if (_defenciveSkillTree != null)
            {
                _defenciveSkillTree.SetBranchTitleText(LanguageManager.GetText("runeBranchTitle2"));
            }
        }

        public void SetVisibleBackground(bool value)
        {
            if(_background != null)
            {
                _background.gameObject.SetActive(value);
            }
        }

        public void OnClickHideButton()
        {
            if(OnClickHide != null)
            {
                OnClickHide();
            }
        }

        /// <summary>
        /// These subscriptions also run without null checks, so every branch must be set in the
        /// inspector before the object wakes.
        /// </summary>
        void Awake()
        {
            _attackSkillTree.OnClickIcon += OnClickTreeIcon;
            _runeSkillTree.OnClickIcon += OnClickTreeIcon;
            _defenciveSkillTree.OnClickIcon += OnClickTreeIcon;

            UpdateTextLanguage();
        }

        /// <summary>
        /// Removing the handlers keeps the branches from calling back into a destroyed preview.
        /// </summary>
        void OnDestroy()
        {
            _attackSkillTree.OnClickIcon -= OnClickTreeIcon;
            _runeSkillTree.OnClickIcon -= OnClickTreeIcon;
            _defenciveSkillTree.OnClickIcon -= OnClickTreeIcon;
        }

        /// <summary>
        /// The null check prevents a NullReferenceException when nothing has subscribed yet.
        /// </summary>
        void OnClickTreeIcon(SkillTreeKind kind, int mouseButtonIndex, int stair, int skillindex)
        {
            if(OnClickIcon != null)
            {
                OnClickIcon(kind, mouseButtonIndex, stair, skillindex);
            }
        }
    }
}
