using UnityEngine;
using System.Collections;

namespace Tutorial
{
	/// <summary>
	/// Base of the tutorial views: the elementalist dialog (created from the tutorial resources) and its continue button.
	/// </summary>
	public class TutorialViewUI : CachedRectTransform
	{
		public delegate void ClickContinueDelegate();

		public event ClickContinueDelegate OnClickContinue;

		/// <summary>Opening tag of the colour that marks the important words of the dialog texts</summary>
		protected string _specialColor = "<color=#FF7845>";

		protected ElementalDialogUI _dialogUI;

		public void HideDialog()
		{
			_dialogUI.SetContinueButtonVisible(false);
			_dialogUI.SetVisible(false);
		}

		protected IEnumerator HideViewAfterTime(float time)
		{
			yield return new WaitForSeconds(time);
			HideDialog();
		}

		protected virtual void Awake()
		{
			_dialogUI = Instantiate(TutorialManager.Instance.prefabResources.tutorialDialogUIPrefab);
			_dialogUI.cachedRectTransform.SetParent(cachedRectTransform, false);
			_dialogUI.OnClickContinue += ClickContinue;
		}

		protected virtual void Update()
		{
		}

		private void ClickContinue()
		{
			if (OnClickContinue != null)
			{
				OnClickContinue();
			}
		}
	}
}
