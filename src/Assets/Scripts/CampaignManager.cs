/*
 * Holds campaign progress for each section in one shared instance, created lazily under a lock,
 * with one array slot per CampaignSection value below COMPLITE. Sections arrive through
 * SetCampaignSection and are read back by index. The tutorial slot is filled on first read from
 * TutorialManager's local progress. Writes to the tutorial slot are passed back to
 * TutorialManager, which stores them and updates its target tutorial battle.
 */
using UnityEngine;
using Utils;
using Tutorial;

public class CampaignManager 
{
	private static CampaignManager instance;

	private static object objectlock = new object();

	private CampaignSectionData[] _sections;
	


	private CampaignManager ()
	{   
		// Slots start null, and IsSectionOpen and IsLevelOpen treat a null slot as closed.
		_sections = new CampaignSectionData[(int)CampaignSection.COMPLITE];
	}

	#region Static methods

	/// <summary>  Singletone realization.  </summary>
	public static CampaignManager Instance
	{
		get
		{
			lock(objectlock)
			{
				if(instance == null)
				{
					instance = new CampaignManager();

				}
				return instance;
			}
		}
	}

	#endregion

	#region PUBLIC INTERLAYER

	public int GetCampaingSectionsCount()
	{
		return _sections.Length;
	}

	public byte GetLastOpenSection()
	{
		// Scans from index 1 and returns the index just before the first null or closed slot. For
		// example, with slots 1 and 2 open and slot 3 null it returns 2; when every slot is open
		// it returns the last index.
		for (int i = 1; i < _sections.Length; i++)
		{
			if (_sections [i] == null || !_sections [i].isOpen) 
			{
				return (byte)(i - 1);
			}
		}

		return (byte)(_sections.Length - 1);
	}

	public bool IsSectionOpen(byte section)
	{
		CampaignSectionData data = GetCampaignSectionData (section);
		if (data != null)
			return data.isOpen;
		return false;
	}

	public bool IsLevelOpen(byte sectioID, int level)
	{
		CampaignSectionData data = GetCampaignSectionData (sectioID);
		if (data != null)
			return data.IsLevelOpen (level);
		return false;
	}

	public CampaignSectionData	GetCampaignSectionData (byte sectioIndex)
	{
		if (sectioIndex < 0 || sectioIndex >= _sections.Length)
			return null;

		// The tutorial slot is loaded lazily from TutorialManager, so reading it never returns
		// null while that manager can build its section.
		if(sectioIndex == (byte)CampaignSection.TUTORIAL && _sections[(int)CampaignSection.TUTORIAL] == null)
		{
			_sections [(int)CampaignSection.TUTORIAL] = TutorialManager.Instance.LocalLoadSectionProgress ();
		}

		return _sections [sectioIndex];
	}

	public void SetCampaignSection(CampaignSectionData sectionData)
	{
		if (sectionData == null)
			return;
		int sectionID = sectionData.sectionID;

		// An out-of-range sectionID is not stored, but the tutorial check below still runs.
		if (sectionID >= 0 && sectionID < _sections.Length)
			_sections [sectionID] = sectionData;

		// Tutorial data is also persisted locally, and its currentProgress becomes the target
		// tutorial battle.
		if (sectionID == (byte)CampaignSection.TUTORIAL) 
		{
			TutorialManager.Instance.SavePlayerTutorialProgress (sectionData);
			TutorialManager.Instance.SetTargetTutorialBattle (sectionData.currentProgress);
		}
	}

	#endregion
}
