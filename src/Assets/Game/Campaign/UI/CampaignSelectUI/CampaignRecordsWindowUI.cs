/*
 * Lists the best campaign records for one section and level, and lets the player pick one to
 * replay. Record arrays are cached in a static dictionary keyed "section_level" that all windows
 * share. Awake builds a fixed pool of RECORDS_COUNT rows, so it must run before SetTargetRecords.
 * SetTargetRecords fills rows from the cache or shows an error or loading message. SaveRecords
 * stores fetched records and redraws if they belong to the level on screen. Row clicks move the
 * highlight and selectedBattleID, and the watch button raises the window's own OnClick.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MyNetwork;
using Battle.InitializeData;

public class CampaignPlayerRecordUI : OnClickedUIBehavion
{
	[SerializeField] GameObject _selectedImage;
	[SerializeField] Text _recordText;
	[SerializeField] Text _playerName;

	public int position { get; private set; }

	public void Initialize(int position)
	{
		this.position = position;

		// The click goes to OnClick, so the window identifies the row by its position through
		// OnClickUI.
		var trigger = new EventTrigger.Entry();
		trigger.eventID = EventTriggerType.PointerClick;
		trigger.callback.AddListener((eventData) =>
		{ 
			OnClick();
		});
		var eventTrigger = gameObject.AddComponent<EventTrigger>();
		eventTrigger.triggers.Add(trigger);
	}

	public void SetRecordValues(string record, string playerName)
	{	
		if (_recordText != null)
		{
			_recordText.text = record;
		}
		if (_playerName != null)
		{
			_playerName.text = playerName;
		}
	}

	public void SetSelected(bool value)
	{
		if (_selectedImage != null)
		{
			_selectedImage.SetActive(value);
		}
	}
}

/// <summary>
/// record is formatted as seconds; battleData supplies the battle ID and player name.
/// </summary>
public struct BattleRecordStruct
{
	public int record;
	public BattleLoadingData battleData;

	public BattleRecordStruct(int record, BattleLoadingData loadingData)
	{
		this.record = record;
		this.battleData = loadingData;
	}
}

public class CampaignRecordsWindowUI : OnClickedUIBehavion
{
	/// <summary>
	/// Size of the row pool; records past this count are not shown.
	/// </summary>
	public static int RECORDS_COUNT = 12;

	/// <summary>
	/// -1 means no battle is selected.
	/// </summary>
	public long selectedBattleID;

	/// <summary>
	/// Static, so it is shared by every window and outlives a destroyed one; stays null until the
	/// first SaveRecords.
	/// </summary>
	private static Dictionary<string, BattleRecordStruct[]> _recordsDictionary;

	[SerializeField] CampaignPlayerRecordUI _playerRecordPrefab;
	[SerializeField] RectTransform _recordsContainer;	
	[SerializeField] TextColorButton _watchButton;

	[SerializeField] Text _recordTitle;
	[SerializeField] Text _nameTitle;
	[SerializeField] Text _errorText;
	
	/// <summary>
	/// Remembered so SaveRecords can tell whether incoming records belong to the level on screen.
	/// </summary>
	private byte _selectedSection;
	private byte _selectedLevel;

	private List<CampaignPlayerRecordUI> _battlesInfoComponentUI = new List<CampaignPlayerRecordUI>();

	private BattleRecordStruct[] _selectedRecords;
	private int _selectedRecordIndex;

	void Awake()
	{
		_battlesInfoComponentUI = new List<CampaignPlayerRecordUI>();
		for (int i = 0; i < RECORDS_COUNT; i++)
		{
			var BattleInfoUI = Instantiate(_playerRecordPrefab);
			BattleInfoUI.Initialize(i);
			BattleInfoUI.SetActive(false);
			BattleInfoUI.OnClickUI += OnClickRecord;
			
			BattleInfoUI.transform.SetParent(_recordsContainer, false);
			_battlesInfoComponentUI.Add(BattleInfoUI);
		}

		if (_watchButton != null)
		{
			_watchButton.OnClickUI += OnClickWatchReplay;
		}
	}

	public void UpdateTextLanguage()
	{
		if (_nameTitle != null)
		{
			_nameTitle.text = LanguageManager.GetText("name_caps");
		}
		if (_recordTitle != null)
		{
			_recordTitle.text = LanguageManager.GetText("record_caps");
		}
	}

	//	------------------ Records ------------------

	public void SetWaitingLoadingBattle(bool value)
	{
		var text = _watchButton.GetComponentInChildren<Text>();
		if (text != null)
		{
			text.text = value ? LanguageManager.GetText("loading_caps") : LanguageManager.GetText("watch");
		}
	}

	public void SetTargetRecords(byte section, byte level)
	{
		// Reset before the checks so an early return leaves no stale selection, rows or watch
		// button.
		selectedBattleID = -1;
		_selectedSection = section;
		_selectedLevel = level;	
		_watchButton.gameObject.SetActive(false);	

		for (int i = 0; i < _battlesInfoComponentUI.Count; i++)
		{
			_battlesInfoComponentUI[i].SetActive(false);
		}

		// Checked before the cache, so even cached records stay hidden while offline.
		var nm = NetworkManager.Instance;
		if (nm == null || !nm.IsConnectedToServer)
		{
			_errorText.text = LanguageManager.GetText("needServerConnection_caps");
			return;
		}

		if (section == 0)
		{
			_errorText.text = LanguageManager.GetText("campaignRecordsEmpty_caps");
			return;
		}

		if (_recordsDictionary != null && _recordsDictionary.ContainsKey(GetRecordDictionaryKey(section, level)))
		{
			_selectedRecords = _recordsDictionary[GetRecordDictionaryKey(section, level)];

			if (_selectedRecords == null || _selectedRecords.Length == 0)
			{
				_errorText.text = LanguageManager.GetText("campaignRecordsEmpty_caps");
				return;
			}

			_errorText.text = string.Empty;
			// The first record is selected by default, matching the row-0 highlight below.
			selectedBattleID = _selectedRecords[0].battleData.battleID;
			for (int i = 0; i < _selectedRecords.Length; i++)
			{
				// Records beyond the pool size are dropped.
				if (i >= _battlesInfoComponentUI.Count)
				{
					break;
				}
				_battlesInfoComponentUI[i].SetActive(true);
				_battlesInfoComponentUI[i].SetSelected(i == 0);

				var record = _selectedRecords[i];
				_battlesInfoComponentUI[i].SetRecordValues(MyMathfUtils.TimeSecToString(record.record), record.battleData.battlePlayers[0].playerName);
			}
			_watchButton.gameObject.SetActive(true);
		}
		else
		{			
			// Cleared so row clicks cannot select a battle from the previously shown level.
			_selectedRecords = null;
			_errorText.text = LanguageManager.GetText("loading_caps");
		}
	}	

	public void SaveRecords(byte section, byte level, BattleRecordStruct[] records)
	{
		if (_recordsDictionary == null)
		{
			_recordsDictionary = new Dictionary<string, BattleRecordStruct[]>();
		}
		
		// Overwrites any earlier array for the same level.
		_recordsDictionary[GetRecordDictionaryKey(section, level)] = records;

		if (_selectedSection == section && _selectedLevel == level)
		{
			SetTargetRecords(section, level);
		}
	}

	public bool CheckExistLevelRecords(byte section, byte level)
	{
		if (_recordsDictionary == null)
		{
			return false;
		}
		return _recordsDictionary.ContainsKey(GetRecordDictionaryKey(section, level));
	}		
	
	private void OnClickWatchReplay(OnClickedUIBehavion clickedUI)
	{
		if (clickedUI == _watchButton)
		{
			OnClick();	
		}
	}

	void OnDestroy()
	{	
		if (_watchButton != null)
		{
			_watchButton.OnClickUI -= OnClickWatchReplay;
		}
	}	

	protected string GetRecordDictionaryKey(byte section, byte level)
	{
		// Example: section 2, level 5 gives "2_5".
		return section + "_" + level;
	}

	private void OnClickRecord(OnClickedUIBehavion clickedUI)
	{
		if (clickedUI != null && clickedUI is CampaignPlayerRecordUI)
		{
			var btnUI = clickedUI as CampaignPlayerRecordUI;
			// position was set in Initialize and equals the index into _selectedRecords.
			_selectedRecordIndex = btnUI.position;
			for (int i = 0; i < _battlesInfoComponentUI.Count; i++)
			{
				_battlesInfoComponentUI[i].SetSelected(i == _selectedRecordIndex);
			}

			if (_selectedRecords != null && _selectedRecordIndex < _selectedRecords.Length)
			{
				selectedBattleID = _selectedRecords[_selectedRecordIndex].battleData.battleID;
			}
		}
	}
}
