/*
 * Previews levels in one campaign section as a row of icons centred on the selected level, with
 * arrow buttons, a lock image, a battle-type icon and the best time. SetSectionEndLevel loads the
 * section from CampaignManager, fades the icons in and selects a level. SelectLevel is the common
 * path for that call, for icon clicks and for the arrows. It redraws the row, updates the arrows
 * and raises the base OnClick. The arrows work by clicking the icon beside the middle slot, so the
 * row moves one level at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class CampaignLevelPreviewUI : OnClickedUIBehavion
{
	private const float HALF_WIDTH_STAR = 65;

	private const float MOVE_SPEED_LEVEL_ICONS_INSEC = 800f;	

	[SerializeField] Text _mapSelectTitleText;

	[SerializeField] CanvasGroup _iconsCanvasContainer;
	[SerializeField] CampaignIconUI[] _levelIcons;

	[SerializeField] Text _bestTimeText;	
	[SerializeField] GameObject[] _battleTypeIcons;
	[SerializeField] GameObject _lockMapImageGO;

	[SerializeField] Button _leftArrowBtn;
	[SerializeField] Button _rightArrowBtn;

	public int selectedLevel { get; private set; }

	private CampaignSectionData _campSection;

	public void UpdateTextLanguage()
	{
		if (_mapSelectTitleText != null)
		{
			_mapSelectTitleText.text = LanguageManager.GetText("mapSelect_caps");
		}
	}
	
	public void SetSectionEndLevel(byte section, int level)
	{
		_iconsCanvasContainer.alpha = 0f;
		// Resets the icon row to transparent and starts its fade-in.
		StartCoroutine("IncreaseIconsContainerAlpha");

		selectedLevel = -1;
		_campSection = CampaignManager.Instance.GetCampaignSectionData(section);
		
		SelectLevel(level);
	}
	
	/// <summary>
	/// The left arrow hides at the first level and the right arrow at the last; both hide when no
	/// section is loaded.
	/// </summary>
	private void UpdateArrowButtonsVisible()
	{
		if (_leftArrowBtn != null)
		{
			_leftArrowBtn.gameObject.SetActive(_campSection != null && selectedLevel > 0);	
		}
		if (_rightArrowBtn != null)
		{
			_rightArrowBtn.gameObject.SetActive(_campSection != null && selectedLevel < _campSection.GetLevelCount() - 1);
		}
	}

	protected virtual void Awake()
	{
		if (_leftArrowBtn != null)
		{
			_leftArrowBtn.onClick.AddListener(() => 
			{ 
				OnClickArrow(-1); 
			});
		}
		if (_rightArrowBtn != null)
		{
			_rightArrowBtn.onClick.AddListener(() =>
			{
				OnClickArrow(1);
			});
		}

		for (int i = 0; i < _levelIcons.Length; ++i)
		{
			_levelIcons[i].OnClickUI += OnClickLevelIcon;
			// Slot 2 is marked selected because UpdateViewToLevel puts the selected level in slot
			// 2.
			_levelIcons[i].SetSelected(i == 2);
		}
	}

	private void OnClickArrow(int direction)
	{
		if (_levelIcons == null || _levelIcons.Length == 0)
			return;
		// With five icons, 5 / 2 = 2, so the left arrow clicks slot 1 (selected level − 1) and the
		// right arrow clicks slot 3 (selected level + 1).
		int to = Mathf.Clamp(_levelIcons.Length / 2 + direction, 0, _levelIcons.Length);
		OnClickLevelIcon(_levelIcons[to]);
	}

	private void OnClickLevelIcon(OnClickedUIBehavion levelIcon)
	{
		if (levelIcon == null) return;
		if (!(levelIcon is CampaignIconUI)) return;
		CampaignIconUI icon = levelIcon as CampaignIconUI;
		// Clicking the current level does nothing, so OnClick is not raised again for the same
		// level.
		if(icon.level == selectedLevel) return;
		SelectLevel(icon.level);
	}

	public void SelectLevel(int newLevel)
	{
		selectedLevel = newLevel;
		UpdateViewToLevel(selectedLevel);
		UpdateArrowButtonsVisible();
		OnClick();
	}		



	private void UpdateViewToLevel(int levelIndex)
	{
		for (int i = 0; i < _levelIcons.Length; ++i)
		{
			// Slot i shows level levelIndex − 2 + i; for level 0, slots 0 and 1 map to −2 and −1
			// and are hidden.
			var index = levelIndex - 2 + i;
			bool active = _campSection != null && index >= 0 && index < _campSection.GetLevelCount();
			_levelIcons[i].SetActive(active);
			if (!active)
				continue;
			_levelIcons[i].Initialize(_campSection.GetBattleType(index), index, _campSection.IsLevelOpen(index), _campSection.GetLevelStars(index));
		}

		if (_campSection != null)
		{
			BattleType type = _campSection.GetBattleType(levelIndex);

			if (_lockMapImageGO != null)
			{
				_lockMapImageGO.SetActive(!_campSection.IsLevelOpen(levelIndex));
			}

			for (var i = 0; i < _battleTypeIcons.Length; i++)
			{
				// The battle-type icons are indexed by the BattleType's integer value, and only
				// the matching one stays on.
				_battleTypeIcons[i].SetActive(i == (int) type);
			}
			
			int record = _campSection.GetLevelRecord(levelIndex);
			if (_bestTimeText != null)
			{
				// A record of 0 hides the best-time text, though the text is still filled in.
				_bestTimeText.gameObject.SetActive(record > 0);
				_bestTimeText.text = LanguageManager.GetText("Best_time") + ":  " + MyMathfUtils.TimeSecToString(record);
			}
		}
	}

	/// <summary>
	/// Adds 2.5 alpha per second, reaching full opacity in about 0.4 s.
	/// </summary>
	private IEnumerator IncreaseIconsContainerAlpha()
	{
		while (_iconsCanvasContainer.alpha < 1f)
		{
			_iconsCanvasContainer.alpha += 2.5f * Time.deltaTime;
			yield return 0;
		}
	}
}
