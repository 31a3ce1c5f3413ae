/*
 * Runs the sixth tutorial's hints for a protect battle, a transformation and collecting an altar
 * rune. Each step swaps the localized dialog text and switches one of two animation objects on or
 * off.
 */
using UnityEngine;
using Battle;

namespace Tutorial
{
	public class TutorialView6 : TutorialViewUI
	{
		[SerializeField]
		private GameObject _transformAnim;

		[SerializeField]
		private GameObject _collectAltarRune;

		public void ShowProtectBattleDescription()
		{
			string text = string.Format(LanguageManager.GetText("tutorial6_step0"), _specialColor + "180</color>");

			_dialogUI.SetText(text);

			_dialogUI.SetVisible(true);
			_dialogUI.SetContinueButtonVisible(true);
		}

		public void ShowTransformStep()
		{
			_dialogUI.SetText(LanguageManager.GetText("tutorial6_step1"));
			_dialogUI.SetContinueButtonVisible(false);
			_transformAnim.SetActive(true);
		}

		public void ShowTransformInProgressStep()
		{
			// The value comes from the first entry of BattleConstants.LEVEL_UP_TIMERS, so the text
			// follows that constant rather than a hard-coded number.
			string text = string.Format(LanguageManager.GetText("tutorial6_step2"), _specialColor + BattleConstants.LEVEL_UP_TIMERS[0] + "</color>");
			_dialogUI.SetText(text);

			_transformAnim.SetActive(false);
		}

		/// <summary>
		/// The dialog is hidden while the player collects the rune. ShowAttackRuneDescription turns
		/// off the collect marker and shows the dialog again.
		/// </summary>
		public void ShowCollectAltarRune()
		{
			_collectAltarRune.SetActive(true);

			_dialogUI.SetVisible(false);
		}

		public void ShowAttackRuneDescription()
		{
			_dialogUI.SetContinueButtonVisible(true);

			_collectAltarRune.SetActive(false);

			_dialogUI.SetVisible(true);

			string text = string.Format(LanguageManager.GetText("tutorial6_step3"), _specialColor + "1</color>");
			_dialogUI.SetText(text);
		}

		/// <summary>
		/// Both animation objects start hidden until their steps switch them on.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			_transformAnim.SetActive(false);
			_collectAltarRune.SetActive(false);
		}
	}
}
