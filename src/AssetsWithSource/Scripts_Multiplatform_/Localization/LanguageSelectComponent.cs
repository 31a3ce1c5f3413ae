/*
 * Shows one icon per language the LanguageManager knows, lets a click on an icon request that
 * language, and highlights the icon of the selected language. Start hooks icon clicks and the
 * manager's change event, and OnDestroy unhooks them; null slots in _icons are skipped everywhere.
 */
using UnityEngine;

public class LanguageSelectComponent : MonoBehaviour
{
	[SerializeField]
	private LanguageIcon[] _icons;

	#region Engine methods

	void Start()
	{
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;

		for(int i=0; i<_icons.Length; i++)
		{
			if(_icons[i] != null)
			{
				bool isLanguageExist = LanguageManager.Instance.IsLanguageKeyExist(_icons[i].languageKey);
				_icons[i].SetActive(isLanguageExist);

				if(isLanguageExist)
				{
					_icons[i].OnClickUI += OnClickIcon;
				}
			}
		}

		// Called once by hand so the highlights match the current language before any change event
		// fires.
		OnChangeLanguage();
	}

	void OnDestroy()
	{
		for(int i=0; i<_icons.Length; i++)
		{
			if(_icons[i] != null)
			{
				_icons[i].OnClickUI -= OnClickIcon;
			}
		}
		LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
	}
	#endregion


	#region Internal methods

	private void OnClickIcon(OnClickedUIBehavion clickedUI)
	{
		if(clickedUI is LanguageIcon)
		{
			LanguageIcon icon = clickedUI as LanguageIcon;
			LanguageManager.Instance.TrySetLanguage(icon.languageKey);
		}
	}

	private void OnChangeLanguage()
	{
		for(int i=0; i<_icons.Length; i++)
		{
			if(_icons[i] != null)
			{
				_icons[i].SetSelected(_icons[i].languageKey.Equals(LanguageManager.Instance.SelectedLanguage));
			}
		}
	}
	#endregion
}
