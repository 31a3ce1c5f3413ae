using UnityEngine;

/// <summary>
/// Base of the UI elements which report a click to their owner by the event OnClickUI.
/// </summary>
public class OnClickedUIBehavion : MonoBehaviour
{
	public delegate void ClickUIDelegate(OnClickedUIBehavion clickedUI);

	public event ClickUIDelegate OnClickUI;

	public void OnClick()
	{
		if (OnClickUI != null)
		{
			OnClickUI(this);
		}
	}

	public void SetActive(bool value)
	{
		gameObject.SetActive(value);
	}
}
