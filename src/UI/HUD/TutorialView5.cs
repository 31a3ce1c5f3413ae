/*
 * Steps the player through altars and runes in the fifth tutorial. It toggles two warning
 * animations and swaps the localized dialog text, turning the continue button on for descriptions
 * and off where the player has to act.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialView5 : TutorialViewUI 
	{
		[SerializeField]
		private GameObject _warningAnimRune;

		[SerializeField]
		private GameObject _warningUseAltar;

		public void ShowAltarDescription()
		{
			_dialogUI.SetText(LanguageManager.GetText("tutorial5_step0"));
			_dialogUI.SetContinueButtonVisible(true);
			_dialogUI.SetVisible(true);
		}

		public void ShowRuneUIStep()
		{
			_warningAnimRune.SetActive(true);

			_dialogUI.SetText(LanguageManager.GetText("tutorial5_step1"));
			_dialogUI.SetContinueButtonVisible(false);
		}

		public void HideRuneUIStep()
		{
			_warningAnimRune.SetActive(false);
		}

		public void ShowProtectionEffectStep()
		{
			_dialogUI.SetText(LanguageManager.GetText("tutorial5_step2"));
			_dialogUI.SetContinueButtonVisible(true);
		}

		public void ShowCollectRuneDescription()
		{
			_dialogUI.SetVisible(true);

			// These numbers are for display only. They fill {0} and {1} of the template as
			// coloured text, in the order defense, attack.
			float defense = 15f;
			float attack = 20f;

			string text = string.Format(LanguageManager.GetText("tutorial5_step3"), _specialColor + defense + "</color>", _specialColor + attack + "</color>");

			_dialogUI.SetText(text);
			_dialogUI.SetContinueButtonVisible(false);

			_warningUseAltar.SetActive(true);
		}

		/// <summary>
		/// This hides the altar warning that ShowCollectRuneDescription turned on.
		/// </summary>
		public void ShowDamageRuneDescription()
		{
			_warningUseAltar.SetActive(false);

			string text = string.Format(LanguageManager.GetText("tutorial5_step4"), _specialColor + "30%</color>");
			_dialogUI.SetText(text);

			_dialogUI.SetContinueButtonVisible(false);
		}

		public void FinalDescription()
		{
			_dialogUI.SetText(LanguageManager.GetText("tutorial5_step5"));
		}

		/// <summary>
		/// Both warnings start hidden, so only their steps make them appear.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			_warningAnimRune.SetActive(false);
			_warningUseAltar.SetActive(false);
		}
	}
}
