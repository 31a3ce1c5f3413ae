/*
 * Sets the dialog text for the steps of the second tutorial, using language keys whose
 * placeholders are filled with strings wrapped in the special color and a closing color tag. The
 * select-all step turns on a flag and a mouse animation, and the attack step turns both off again.
 * While the flag is set, Update hides the animation during a left-button press. The final step
 * hides the view seven seconds after its text appears.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialView2 : TutorialViewUI
    {

        [SerializeField]
        private GameObject _selectAllPCAnimation;

        private bool _selectingAllStep;

        protected override void Awake()
        {
            base.Awake();

            _selectAllPCAnimation.SetActive(false);
        }

        public void ShowDefenciveTowerDescription()
        {
            _dialogUI.SetVisible(true);

            string text = LanguageManager.GetText("tutorial2_step0");

            int percentage = 70;
            // Fills placeholder {0} with the highlighted percentage, so 70 becomes the special
            // color prefix followed by "70%</color>".
            text = string.Format(text, _specialColor + percentage + "%</color>");

            _dialogUI.SetText(text);

            _dialogUI.SetContinueButtonVisible(true);
        }

        public void ShowSelectAllTowersStep()
        {
            _selectingAllStep = true;

            _selectAllPCAnimation.SetActive(true);

            string colorizedMouseLeft = _specialColor + LanguageManager.GetText("left_caps") + "</color>";

            //SHIFT IS A COMMAND, NOT A LANGUAGE WORD
            string colorizedShiftBtn = _specialColor + "SHIFT</color>";

            string text = string.Format(LanguageManager.GetText("tutorial2_step1"), colorizedMouseLeft, colorizedShiftBtn);
            _dialogUI.SetText(text);

            _dialogUI.SetContinueButtonVisible(false);
        }

        public void ShowAttackTowerStep()
        {
            // Clearing the flag stops Update from toggling the animation after this step.
            _selectingAllStep = false;

            _selectAllPCAnimation.SetActive(false);
            _dialogUI.SetText(LanguageManager.GetText("tutorial2_step2"));
        }

        public void ShowFinalCommandStep()
        {
            _dialogUI.SetText(LanguageManager.GetText("tutorial2_step3"));
            StartCoroutine(HideViewAfterTime(7f));
        }

        protected override void Update()
        {
            base.Update();
            // On the select-all step, a left press hides the animation and the release shows it
            // again, so it is visible only while the button isn't held.
            if (_selectingAllStep)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _selectAllPCAnimation.SetActive(false);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    _selectAllPCAnimation.SetActive(true);
                }
            }
        }


    }
}
