/*
 * Tab strip for campaign sections that never selects on its own. A click or SelectSectionByID only
 * raises OnClickSection, and the owner must call SetSelectedCampaignSection to record the choice
 * and refresh the tabs. Awake subscribes to each tab's OnClickUI and OnDestroy unsubscribes. Tabs
 * past the manager's section count are hidden; the selected tab and closed sections are made
 * non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tabs of the campaign sections. A click on a tab asks the owner to select its section (OnClickSection);
/// the owner confirms the selection with SetSelectedCampaignSection.
/// </summary>
public class CampaignSectionsUI : MonoBehaviour
{
	public delegate void ClickSectionDelegate(byte sectionID);

	public event ClickSectionDelegate OnClickSection;

	/// <summary>Tab of the section i is the element i</summary>
	[SerializeField]
	private TextColorButton[] _sectionButtons;

	/// <summary>
	/// -1 means nothing is selected, so no tab is disabled for being the selected one.
	/// </summary>
	private int _selectedSection = -1;

	public void SelectSectionByID(byte sectionID)
	{
		if (OnClickSection != null)
		{
			OnClickSection(sectionID);
		}
	}

	public void SelectFirstNotCompliteSection()
	{
		CampaignManager manager = CampaignManager.Instance;
		// Fallback when no open section has unfinished levels: the last open section.
		byte section = manager.GetLastOpenSection();
		for (int i = 0; i < manager.GetCampaingSectionsCount(); i++)
		{
			CampaignSectionData data = manager.GetCampaignSectionData((byte)i);
			// A section is unfinished while its progress is below its level count; the first such
			// open section wins.
			if (data != null && data.isOpen && data.currentProgress < data.GetLevelCount())
			{
				section = (byte)i;
				break;
			}
		}
		SelectSectionByID(section);
	}

	public void SetSelectedCampaignSection(byte sectionID)
	{
		_selectedSection = sectionID;
		UpdateSectionButtons();
	}

	public void UpdateTextLanguage()
	{
		for (int i = 0; i < _sectionButtons.Length; i++)
		{
			Text title = _sectionButtons[i].GetComponentInChildren<Text>();
			if (title != null)
			{
				// Titles are looked up by tab index, so tab i must match the key "campaignTitle"
				// plus i.
				title.text = LanguageManager.GetText("campaignTitle" + i);
			}
		}
	}

	private void UpdateSectionButtons()
	{
		int sectionsCount = CampaignManager.Instance.GetCampaingSectionsCount();
		for (int i = 0; i < _sectionButtons.Length; i++)
		{
			_sectionButtons[i].SetActive(i < sectionsCount);
			_sectionButtons[i].SetInteractable(CampaignManager.Instance.IsSectionOpen((byte)i) && i != _selectedSection);
		}
	}

	private void OnClickSectionButton(OnClickedUIBehavion clickedUI)
	{
		for (int i = 0; i < _sectionButtons.Length; i++)
		{
			// The clicked tab is found by reference; a click from any other element is ignored.
			if (clickedUI == _sectionButtons[i])
			{
				SelectSectionByID((byte)i);
				return;
			}
		}
	}

	private void Awake()
	{
		for (int i = 0; i < _sectionButtons.Length; i++)
		{
			_sectionButtons[i].OnClickUI += OnClickSectionButton;
		}
		UpdateSectionButtons();
	}

	private void OnDestroy()
	{
		for (int i = 0; i < _sectionButtons.Length; i++)
		{
			if (_sectionButtons[i] != null)
			{
				_sectionButtons[i].OnClickUI -= OnClickSectionButton;
			}
		}
	}
}
