/*
 * Fills a campaign level icon from the values passed to Initialize and forwards pointer clicks to
 * the base class's OnClickUI event; the stored level is zero-based.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Icon of a campaign level in the level preview: number, battle type, lock and stars of the level.
/// </summary>
public class CampaignIconUI : OnClickedUIBehavion, IPointerClickHandler
{
	[SerializeField]
	private Text _levelText;
	[SerializeField]
	private GameObject[] _battleTypeIcons;
	[SerializeField]
	private GameObject _lockImage;
	[SerializeField]
	private GameObject[] _stars;
	[SerializeField]
	private GameObject _selectedImage;

	public int level { get; private set; }

	public void Initialize(BattleType battleType, int level, bool isOpen, int stars)
	{
		this.level = level;

		if (_levelText != null)
		{
			_levelText.text = (level + 1).ToString();
		}

		for (int i = 0; i < _battleTypeIcons.Length; i++)
		{
			// Only the icon whose index equals the BattleType value is on; a value past the array
			// turns every icon off.
			_battleTypeIcons[i].SetActive(i == (int)battleType);
		}

		if (_lockImage != null)
		{
			_lockImage.SetActive(!isOpen);
		}

		for (int i = 0; i < _stars.Length; i++)
		{
			// Stars show only on open levels; with stars = 2, elements 0 and 1 are on and the rest
			// off.
			_stars[i].SetActive(isOpen && i < stars);
		}
	}

	public void SetSelected(bool value)
	{
		if (_selectedImage != null)
		{
			_selectedImage.SetActive(value);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		OnClick();
	}
}
