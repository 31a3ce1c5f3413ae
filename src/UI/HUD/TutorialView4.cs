/*
 * Shows the dialog for the fourth tutorial: first an altar explanation, then a message after the
 * win, both with a continue button. HideAltarStep closes the dialog between them.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialView4 : TutorialViewUI
    {
        public void ShowAltarStep()
        {
            _dialogUI.SetVisible(true);
            _dialogUI.SetText(LanguageManager.GetText("tutorial4_step0"));
            _dialogUI.SetContinueButtonVisible(true);
        }

        public void HideAltarStep()
        {
            _dialogUI.SetVisible(false);
        }

        public void ShowAfterWinMessage()
        {
            _dialogUI.SetVisible(true);
            _dialogUI.SetText(LanguageManager.GetText("tutorial4_step1"));
            _dialogUI.SetContinueButtonVisible(true);
        }

        /// <summary>
        /// Adds nothing to the base setup.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();        
        }
    }
}
