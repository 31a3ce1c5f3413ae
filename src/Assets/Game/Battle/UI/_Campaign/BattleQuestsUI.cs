/*
 * Shows the panel for a single timed battle quest, reacting only to stay-alive-time and
 * protect-road-time events. An added event turns the quest panel on, picks an icon by using
 * values[0] as a sprite index and fills localized description text with values[1]. Any other step
 * hides the panel once values[0] reaches the quality stored when the quest was added. Awake hides
 * both the component and the quest panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleQuestsUI : MonoBehaviour
{
	[SerializeField] Text _titleText;
	[SerializeField] Text _questTextField;
	[SerializeField] Image _iconImage;
	[SerializeField] Sprite[] _sprites;	
	[SerializeField] GameObject _questUI;

	/// <summary>
	/// Quality recorded on the added step; later steps are compared against it to decide whether to
	/// hide the panel.
	/// </summary>
	private short _lastSelectedCompliteQuality;

	public bool isVisible { get; private set; }

	public void OnQuestEvent(Battle.Notifications.BattleQuestType type, Battle.Notifications.BattleQuestEventStep eventStep, short[] values)
	{
		if (type != Battle.Notifications.BattleQuestType.STAY_ALIVE_TIME && type != Battle.Notifications.BattleQuestType.PROTECT_ROAD_TIME)
		{
			return;
		}

		if (eventStep == Battle.Notifications.BattleQuestEventStep.ADDED)
		{
			_questUI.SetActive(true);
			Sprite iconSprite = null;
			short newQuality = 0;

			if (values.Length > 0)
			{
				newQuality = values[0];
			}
			// A negative or too-large quality leaves the sprite null, so the icon object is hidden
			// below.
			if (newQuality >= 0 && newQuality < _sprites.Length)
			{
				iconSprite = _sprites[newQuality];
			}
			_lastSelectedCompliteQuality = newQuality;

			if (_iconImage != null)
			{
				_iconImage.gameObject.SetActive(iconSprite != null);
				_iconImage.sprite = iconSprite;
			}

			if (_questTextField != null)
			{
				// The key is built from the enum's integer value, e.g. a type whose value is 3
				// reads "questDescription3".
				string formatStr = LanguageManager.GetText("questDescription" + (int) type);

				string questStr = null;
				if (values.Length > 1)
				{
					questStr = values[1].ToString();
				}
				else
				{
					questStr = "?";
				}
			
				_questTextField.text = string.Format(formatStr, questStr);
			}
		}
		else
		{
			short completeQuality = 0;

			if (values.Length > 0)
			{
				completeQuality = values[0];
			}

			// Example: added with quality 2, a later step with 1 keeps the panel shown, while 2 or
			// 3 hides it.
			if (completeQuality >= _lastSelectedCompliteQuality)
			{
				_questUI.SetActive(false);
			}
		}
	}

	public void SetVisible(bool value)
	{
		// The title is refreshed only when the component was hidden before this call.
		if (isVisible == false)
		{
			UpdateLanguageText();
		}
		isVisible = value;
		gameObject.SetActive(value);
	}

	public void UpdateLanguageText()
	{
		if (_titleText != null)
		{
			_titleText.text = LanguageManager.GetText("tasks_caps") + ":";
		}
	}

	void Awake()
	{
		SetVisible(false);
		_questUI.SetActive(false);
	}
}
