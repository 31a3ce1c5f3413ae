/*
 * Controls a tower's transform menu. A single hidden main button expands into house, defensive and
 * altar buttons, and each of these raises OnClickTransformButton with its TowerType. A separate
 * gift button raises OnClickGiftTower with the player id stored by InitializeGiftButton. The owner
 * subscribes to the events, calls UpdateSelectedButton to tint the current type, and calls
 * SetVisible to show the menu collapsed.
 */
using UnityEngine;

public class TransformButtons : MonoBehaviour
{
	[SerializeField]
	private ClickedElement _mainHiddenBtn;

	[SerializeField]
	private GameObject _transformButtonsContainer;

	[Space]
	[SerializeField]
	private ClickedElement _houseButton, _defenceButton, _altarButton;

	[SerializeField]
	private SpriteRenderer _houseBtnBack, _defenciveBtnBack, _altarBtnBack;

	[Header("Gift button")]
	[SerializeField]
	private ClickedElement _giftButton;

	[SerializeField]
	private Sprite[] _giftBtnBackSprites;

	[SerializeField]
	private SpriteRenderer _giftBtnBackRenderer;
	/// <summary>
	/// Stays 0 until InitializeGiftButton sets it, and is sent unchanged with every gift click.
	/// </summary>
	private byte _giftBtnPlayerID;

	/// <summary>
	/// True while only the main button shows; ShowTransformButtons acts only in this state, and
	/// SetVisible(true) restores it.
	/// </summary>
	private bool _buttonsIsHidden = true;

	private Animator _animator;

	#region Action delegates
	public delegate void OnClickShowTransformButtonsDelegate();
	public event OnClickShowTransformButtonsDelegate OnClickShowTransformButtons;

	public delegate void OnClickTransformButtonDelegate(TowerType towerType);
	public event OnClickTransformButtonDelegate OnClickTransformButton;

	public delegate void OnClickGiftTowerDelegate(byte playerID);
	public event OnClickGiftTowerDelegate OnClickGiftTower;
	#endregion




	public void UpdateSelectedButton(TowerType selectedType, ElementType element)
	{
		Color elementColor = ElementValues.GetColorByElement(element);

		// Only the button that matches selectedType gets the element colour; the other two go back
		// to white.
		_houseBtnBack.color = (selectedType == TowerType.HOUSE) ? elementColor : Color.white;
		_defenciveBtnBack.color = (selectedType == TowerType.DEFENSIVE) ? elementColor : Color.white;
		_altarBtnBack.color = (selectedType == TowerType.ALTAR) ? elementColor : Color.white;
	}

	public void InitializeGiftButton(byte playerID, ElementType element)
	{
		_giftBtnPlayerID = playerID;

		if(_giftButton != null)
		{
			_giftButton.SetActive(true);
		}

		Sprite sprite = null;
		int elementInt = (int)element;
		// An element outside the sprite array leaves sprite null, which clears the renderer's
		// sprite.
		if(elementInt >= 0 && elementInt < _giftBtnBackSprites.Length)
		{
			sprite = _giftBtnBackSprites[elementInt];
		}

		if(_giftBtnBackRenderer != null)
		{
			_giftBtnBackRenderer.sprite = sprite;
		}
	}

	public void HideGiftButton()
	{
		if(_giftButton != null)
		{
			_giftButton.SetActive(false);
		}
	}

	public void ShowTransformButtons()
	{
		if(_buttonsIsHidden)
		{
			if(OnClickShowTransformButtons != null)
			{
				// Listeners run before the buttons expand, and only on the first expansion after a
				// reset.
				OnClickShowTransformButtons();
			}

			_buttonsIsHidden = false;
			_mainHiddenBtn.SetActive(false);
			_transformButtonsContainer.SetActive(true);

			if(_animator != null)
			{
				_animator.SetTrigger("show");
			}
		}
	}

	#region Engine Metods
	void Awake()
	{
		_animator = GetComponent<Animator>();

		_houseButton.	OnMouseDownEvent += new ClickedElement.OnMouseDownDelegate(OnClickHouseButton);
		_defenceButton.	OnMouseDownEvent += new ClickedElement.OnMouseDownDelegate(OnClickDefenciveButton);
		_altarButton.	OnMouseDownEvent += new ClickedElement.OnMouseDownDelegate(OnClickAltarButton);
		_mainHiddenBtn.	OnMouseDownEvent += new ClickedElement.OnMouseDownDelegate(OnClickHiddenMainBtn);
		_giftButton.	OnMouseDownEvent += new ClickedElement.OnMouseDownDelegate(OnClickGiftButton);

		// The gift button starts switched off through HideGiftButton until InitializeGiftButton
		// turns it on.
		HideGiftButton();
	}

	void OnDestroy()
	{
		// Removing a freshly created delegate works because delegates compare equal by target and
		// method.
		_houseButton.OnMouseDownEvent -= new ClickedElement.OnMouseDownDelegate(OnClickHouseButton);
		_defenceButton.OnMouseDownEvent -= new ClickedElement.OnMouseDownDelegate(OnClickDefenciveButton);
		_altarButton.OnMouseDownEvent -= new ClickedElement.OnMouseDownDelegate(OnClickAltarButton);
		_mainHiddenBtn.OnMouseDownEvent -= new ClickedElement.OnMouseDownDelegate(OnClickHiddenMainBtn);
		_giftButton.OnMouseDownEvent -= new ClickedElement.OnMouseDownDelegate(OnClickGiftButton);
	}
	#endregion


	public void SetVisible(bool isVisible)
	{
		gameObject.SetActive(isVisible);

		// Hiding leaves the expanded state as it is; showing always resets to the collapsed main
		// button.
		if(isVisible)
		{
			_buttonsIsHidden = true;
			_mainHiddenBtn.SetActive(true);
			_transformButtonsContainer.SetActive(false);
		}
	}

	#region Button events
	void OnClickHiddenMainBtn(ClickedElement element)
	{
		ShowTransformButtons();
	}

	void OnClickHouseButton(ClickedElement element)
	{
		if(OnClickTransformButton != null)
		{
			OnClickTransformButton(TowerType.HOUSE);
		}
	}

	void OnClickDefenciveButton(ClickedElement element)
	{
		if(OnClickTransformButton != null)
		{
			OnClickTransformButton(TowerType.DEFENSIVE);
		}
	}

	void OnClickAltarButton(ClickedElement element)
	{
		if(OnClickTransformButton != null)
		{
			OnClickTransformButton(TowerType.ALTAR);
		}
	}

	void OnClickGiftButton(ClickedElement element)
	{
		if(OnClickGiftTower != null)
		{
			OnClickGiftTower(_giftBtnPlayerID);
		}
	}
	#endregion
}
