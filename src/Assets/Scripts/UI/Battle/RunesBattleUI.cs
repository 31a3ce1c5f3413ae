using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rune panel of the controlled player: holds his rune buttons; pressing a rune button drags the rune
/// until it is released on a tower target (the battle controller applies it) or elsewhere (cancelled).
/// </summary>
public class RunesBattleUI : CachedRectTransform
{
	private const float NO_PLACE_MESSAGE_TIME = 2f;

	[SerializeField] private RectTransform _buttonsContainer;
	[SerializeField] private Text _noPlaceForRuneText;

	public bool selectingRuneTarget { get; private set; }
	public byte selectedRuneSocketID { get; private set; }

	private RuneButtonUI[] _buttons;

	public void InitializeButtons(RuneButtonUI[] buttons)
	{
		CancelSelecting();
		UnsubscribeButtons();

		_buttons = buttons;
		for (int i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].cachedRectTransform.SetParent(_buttonsContainer, false);
			_buttons[i].OnMouseDown += OnRuneButtonDown;
		}
	}

	public void CancelSelecting()
	{
		if (!selectingRuneTarget)
		{
			return;
		}

		selectingRuneTarget = false;
		RuneButtonUI button = GetButton(selectedRuneSocketID);
		if (button != null)
		{
			button.SetDrag(false);
		}
	}

	public void ShowNoPlaceForNewRune()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		_noPlaceForRuneText.text = LanguageManager.GetText("noPlaceForNewRune");
		_noPlaceForRuneText.gameObject.SetActive(true);

		StopCoroutine("HideNoPlaceMessageAfterTime");
		StartCoroutine("HideNoPlaceMessageAfterTime");
	}

	private IEnumerator HideNoPlaceMessageAfterTime()
	{
		yield return new WaitForSeconds(NO_PLACE_MESSAGE_TIME);
		_noPlaceForRuneText.gameObject.SetActive(false);
	}

	private void OnRuneButtonDown(byte id)
	{
		CancelSelecting();

		RuneButtonUI button = GetButton(id);
		if (button == null || button.rune == null)
		{
			return;
		}

		selectedRuneSocketID = id;
		selectingRuneTarget = true;
		button.SetDrag(true);
	}

	private RuneButtonUI GetButton(byte id)
	{
		if (_buttons == null || id >= _buttons.Length || _buttons[id] == null)
		{
			return null;
		}
		return _buttons[id];
	}

	private void UnsubscribeButtons()
	{
		if (_buttons == null)
		{
			return;
		}

		for (int i = 0; i < _buttons.Length; i++)
		{
			if (_buttons[i] != null)
			{
				_buttons[i].OnMouseDown -= OnRuneButtonDown;
			}
		}
	}

	private void Awake()
	{
		_noPlaceForRuneText.gameObject.SetActive(false);
	}

	private void LateUpdate()
	{
		// the input commanders take the release over a tower in Update; a release anywhere else cancels the rune
		if (selectingRuneTarget && (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(1)))
		{
			CancelSelecting();
		}
	}

	private void OnDestroy()
	{
		UnsubscribeButtons();
	}
}
