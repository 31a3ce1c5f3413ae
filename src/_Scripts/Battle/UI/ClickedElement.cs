/*
 * A clickable element whose visibility flag follows its active state. It raises OnMouseDownEvent,
 * passing itself, only when ExecuteMouseDown is called.
 */
using UnityEngine;

public class ClickedElement : MonoBehaviour
{
	public delegate void OnMouseDownDelegate(ClickedElement clickedElement);
	public event OnMouseDownDelegate OnMouseDownEvent;

	public bool isVisible{get; private set;}

	public void SetActive(bool value)
	{
		isVisible = value;
		gameObject.SetActive(value);
	}

	void OnMouseDown()
	{

	}

	public void ExecuteMouseDown()
	{
		if(OnMouseDownEvent != null)
		{
			OnMouseDownEvent(this);
		}
	}
}
