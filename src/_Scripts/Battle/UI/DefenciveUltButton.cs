/*
 * Ult button that shows a white icon with a border when active, and a grey icon without a border
 * otherwise.
 */
using UnityEngine;

public class DefenciveUltButton : ClickedElement
{
	[SerializeField]
	private GameObject _ultOnBorder;

	[SerializeField]
	private SpriteRenderer _iconRenderer;


	public void SetUltActive(bool value)
	{
		_iconRenderer.color = value ? Color.white : Color.grey;
		_ultOnBorder.SetActive(value);
	}
}
