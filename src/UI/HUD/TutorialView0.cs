/*
 * Drives the hints for the first tutorial. Awake hides every warning, arrow and the mouse hint,
 * and then the step methods are called in sequence: select a tower, plain attack, attack ratio,
 * second attack, level up and win. Each step switches its own markers on or off and replaces the
 * dialog text. The highlighted word is wrapped in the inherited _specialColor and a closing
 * "</color>" tag, then inserted into the {0} placeholder of a localized template.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Utils.Transforms;

namespace Tutorial
{
    public class TutorialView0 : TutorialViewUI
    {
        [SerializeField]
        private Image _darkOverscreenImage;

        [SerializeField]
        private GameObject _selectTowerWarning;

        [SerializeField]
        private GameObject _useMouseRightForAttack;

        [SerializeField]
        private GameObject _secondAttackArrow;

        [SerializeField]
        private GameObject _attackTowerWorning0;

        [SerializeField]
        private GameObject _attackTowerWorning1;

        [SerializeField]
        private GameObject _levelUpWarning0;

        [SerializeField]
        private GameObject _levelUpWarning1;

        [SerializeField]
        private MouseTutorialHelpUI _mouseUI;

        protected override void Awake()
        {
            base.Awake();

            _mouseUI.SetActive(false);

            _selectTowerWarning.SetActive(false);

            _useMouseRightForAttack.SetActive(false);

            _secondAttackArrow.SetActive(false);

            _attackTowerWorning0.SetActive(false);

            _attackTowerWorning1.SetActive(false);

            _levelUpWarning0.SetActive(false);

            _levelUpWarning1.SetActive(false);
        }

        /// <summary>
        /// The method acts only when the dark image has a RuntimeColorChanger. Step 0 starts the
        /// change with its current settings, step 1 first sets timeChange to 0.3, and any other
        /// step does nothing.
        /// </summary>
        public void SetFoggingPass(int step)
        {
            RuntimeColorChanger comp = _darkOverscreenImage.GetComponent<RuntimeColorChanger>();
            if (comp != null)
            {
                if (step == 0)
                {
                    comp.isWork = true;
                }
                else if (step == 1)
                {
                    comp.timeChange = 0.3f;
                    comp.isWork = true;
                }
            }
        }

        /// <summary>
        /// The mouse hint starts with the left button shown, and ShowSimpleAttackStep switches it
        /// to the right button.
        /// </summary>
        public void ShowSelectStep()
        {
            _selectTowerWarning.SetActive(true);
            _dialogUI.SetVisible(true);

            _mouseUI.SetActive(true);
            _mouseUI.SetVisibleLeftBtn(true);

            // _specialColor is followed by "</color>", so it has to be an opening colour tag for
            // the rich-text markup to be well formed.
            string leftBtnTextColored = _specialColor + LanguageManager.GetText("left_caps") + "</color>";
            string text = string.Format(LanguageManager.GetText("tutorial0_step0"), leftBtnTextColored);
            _dialogUI.SetText(text);
        }

        public void ShowSimpleAttackStep()
        {
            _mouseUI.SetVisibleLeftBtn(false);
            _mouseUI.SetVisibleRightBtn(true);

            _selectTowerWarning.SetActive(false);
            _useMouseRightForAttack.SetActive(true);

            _attackTowerWorning0.SetActive(true);

            string rightBtnTextColored = _specialColor + LanguageManager.GetText("right_caps") + "</color>";
            string text = string.Format(LanguageManager.GetText("tutorial0_step1"), rightBtnTextColored);
            _dialogUI.SetText(text);
        }

        /// <summary>
        /// The continue button lets the player move on from this step by hand. The 100% value is
        /// fixed text, not read from game state.
        /// </summary>
        public void ShowChangeAttackRatioStep()
        {
            _dialogUI.SetContinueButtonVisible(true);
            _useMouseRightForAttack.SetActive(false);
            _attackTowerWorning0.SetActive(false);

            string ratioText = _specialColor + "100%</color>";
            string text = string.Format(LanguageManager.GetText("tutorial0_step2"), ratioText);

            _dialogUI.SetText(text);
        }

        /// <summary>
        /// The continue button is hidden again so that the player has to carry out the second
        /// attack.
        /// </summary>
        public void ShowSecondAttackStep()
        {
            _dialogUI.SetContinueButtonVisible(false);

            _attackTowerWorning1.SetActive(true);
            _secondAttackArrow.SetActive(true);

            _dialogUI.SetText(LanguageManager.GetText("tutorial0_step3"));
        }

        /// <summary>
        /// Only index 0 and index 1 are handled, and any other index is ignored.
        /// </summary>
        public void HideLevelUpWarning(int index)
        {
            if (index == 0)
            {
                _levelUpWarning0.SetActive(false);
            }
            else if (index == 1)
            {
                _levelUpWarning1.SetActive(false);
            }
        }

        /// <summary>
        /// Undoes ShowSecondAttackStep and also closes the dialog, which ShowLevelUpStep opens
        /// again.
        /// </summary>
        public void HideDoubleAttackStep()
        {
            _attackTowerWorning1.SetActive(false);
            _secondAttackArrow.SetActive(false);

            _dialogUI.SetVisible(false);
        }

        public void ShowLevelUpStep()
        {
            _levelUpWarning0.SetActive(true);
            _levelUpWarning1.SetActive(true);

            _dialogUI.SetVisible(true);
            _dialogUI.SetText(LanguageManager.GetText("tutorial0_step4"));
        }

        public void HideLevelUpStep()
        {
            _levelUpWarning0.SetActive(false);
            _levelUpWarning1.SetActive(false);

            _dialogUI.SetVisible(false);
        }

        /// <summary>
        /// The dialog stays up for 12 seconds before the coroutine hides it. A second call starts a
        /// second coroutine with its own timer.
        /// </summary>
        public void ShowLevelWinStep()
        {
            _dialogUI.SetVisible(true);
            _dialogUI.SetText(LanguageManager.GetText("tutorial0_step5"));

            StartCoroutine(HideFinishHelp());
        }

        IEnumerator HideFinishHelp()
        {
            yield return new WaitForSeconds(12f);

            _dialogUI.SetVisible(false);
        }
    }
}
