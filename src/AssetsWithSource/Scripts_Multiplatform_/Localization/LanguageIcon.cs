/*
 * Shows a language icon whose border marks selection. On Awake it hides the border and adds an
 * EventTrigger that sends pointer clicks to the inherited OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageIcon : OnClickedUIBehavion
{
	[SerializeField]
	private GameObject _border;

	public string languageKey;

	/// <summary>
	/// The border is optional. With a null _border, selection changes do nothing.
	/// </summary>
	public void SetSelected(bool value)
	{
		if(_border != null)
		{
			_border.SetActive(value);
		}
	}

	#region Internal methods

	void Awake()
	{
		// disable border when start
		SetSelected(false);


		// Add action to Event trigger
		EventTrigger eventTrigger = gameObject.AddComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		entry.callback.AddListener((eventData) => { OnClick(); } );
		eventTrigger.triggers.Add(entry);
	}
	#endregion
}
