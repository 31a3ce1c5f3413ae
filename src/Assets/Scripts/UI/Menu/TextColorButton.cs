/*
 * Text button whose label colour follows two flags, interactable and pointer-over. Pointer events
 * and SetInteractable update a flag and recolour the text. Clicks reach OnClickUI only while the
 * button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Text button: its child Text takes the colour of the button state (normal, under the pointer, not interactable).
/// </summary>
public class TextColorButton : OnClickedUIBehavion, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private Text _text;

	[SerializeField]
	private Color _normalColor = Color.white;
	[SerializeField]
	private Color _overColor = new Color(1f, 0.95f, 0.23f);
	[SerializeField]
	private Color _disabledColor = Color.gray;

	private bool _interactable = true;
	private bool _isPointerOver;

	public void SetInteractable(bool value)
	{
		_interactable = value;
		UpdateTextColor();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_interactable)
		{
			OnClick();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_isPointerOver = true;
		UpdateTextColor();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_isPointerOver = false;
		UpdateTextColor();
	}

	private void UpdateTextColor()
	{
		if (_text == null)
		{
			return;
		}

		// Disabled wins over hover: a non-interactable button stays in the disabled colour even
		// under the pointer.
		if (!_interactable)
		{
			_text.color = _disabledColor;
		}
		else
		{
			_text.color = _isPointerOver ? _overColor : _normalColor;
		}
	}

	private void Awake()
	{
		// Applies the starting colour so the text matches the state before any event.
		UpdateTextColor();
	}
}
