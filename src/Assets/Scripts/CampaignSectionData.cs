/*
 * Holds one campaign section's progress: its ID, open flag, current progress and an array of
 * per-level records, built either from values or by decoding a big-endian packet in wrap. The
 * level getters all go through GetLevelData and return a fixed default (false, CAPTURE, 0 stars,
 * -1 record) when no level with the requested ID is found.
 */
using UnityEngine;

using Utils;
using PlayerData;

public class CampaignSectionData:PlayerProgressSynchData
{
	//synch data
	public byte sectionID;
	public string titleTextKey;
	public int currentProgress;
	public bool isOpen;

	private LevelProgressData[] _levelsData;

	#region CONSTRUCTORS

	public CampaignSectionData(byte[] packet)
	{
		wrap (packet);
	}

	public CampaignSectionData(byte section, bool isOpen, LevelProgressData[] levels, int currentProgress)
	{
		this.sectionID = section;
		// The key is built from the section number, so section 3 gives "campaignTitle3".
		this.titleTextKey = "campaignTitle" + section;
		this.isOpen = isOpen;
		this.currentProgress = currentProgress;
		_levelsData = levels;
	}

	#endregion

	#region PUBLIC INTERLAYER

	/// <summary>
	/// Looks up by levelID rather than position: it first tries the slot at the same index, then
	/// scans every slot for a matching ID, so arrays with gaps or shuffled order still resolve.
	/// </summary>
	public LevelProgressData GetLevelData(int index)
	{
		bool isValid = _levelsData != null && index >= 0 && index < _levelsData.Length;
		if (isValid && _levelsData [index] != null && _levelsData [index].levelID == index)
			return _levelsData [index];

		if (_levelsData.Length > 0) 
		{
			for (int i = 0; i < _levelsData.Length; i++)
			{
				if (_levelsData [i] != null && _levelsData [i].levelID == index)
					return _levelsData [i];
			}
		}

		return null;
	}

	public int GetLevelCount()
	{
		return _levelsData.Length;
	}

	public bool IsLevelOpen(int index)
	{
		LevelProgressData data = GetLevelData(index);
		if (data != null)
			return data.isOpen;
		return false;
	}

	public int GetLastOpenLevel()
	{
		// Keeps the result a valid index, so currentProgress 7 with 5 levels returns 4.
		return Mathf.Clamp (currentProgress, 0, _levelsData.Length - 1);
	}

	public BattleType GetBattleType(int index)
	{
		LevelProgressData data = GetLevelData(index);
		if (data != null)
			return data.battleType;
		return BattleType.CAPTURE;
	}

	public int GetLevelStars(int index)
	{
		LevelProgressData data = GetLevelData(index);
		if (data != null)
			return data.compliteQuality;
		return 0;
	}

	public int GetLevelRecord(int index)
	{
		LevelProgressData data = GetLevelData(index);
		if (data != null)
			return data.bestRecord;
		return -1;
	}

	#endregion

	/// <summary>
	/// Field order here must match the sender's layout: class byte, section byte, bool, progress
	/// byte, short count, then one serialized object per level.
	/// </summary>
	public override void wrap(byte[] packet)
	{
		BigEndianByteBuffer buffer = new BigEndianByteBuffer (packet);
		//synch data
		byte classId = buffer.ReadByte ();
		sectionID = buffer.ReadByte ();
		isOpen = buffer.ReadBoolean();
		currentProgress = buffer.ReadByte();

		short arrayCount = buffer.ReadShort ();
		_levelsData = new LevelProgressData[arrayCount];

		for (int i = 0; i < arrayCount; i++)
		{
			// A missing or empty item leaves that slot null, which GetLevelData skips.
			byte[] itemData = buffer.TryReadSerializeObjectBytesArray ();
			if (itemData != null && itemData.Length > 0)
				_levelsData [i] = new LevelProgressData (itemData);
		}
	}
}
