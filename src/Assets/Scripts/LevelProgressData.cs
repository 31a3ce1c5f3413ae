/*
 * Progress record for one level, built from values or decoded from a big-endian packet;
 * CampaignSectionData builds one per nonempty item in its packet.
 */
using UnityEngine;

using Utils;
using PlayerData;

public class LevelProgressData: IDeserializeFromByteArray
{
	public byte 	levelID;
	public BattleType battleType;
	public bool 	isOpen;
	public int 		compliteQuality;
	public int		bestRecord;

	#region CONSTRUCTORS

	public LevelProgressData(byte[] packet)
	{
		wrap (packet);
	}

	public LevelProgressData(byte id, BattleType type, bool isOpen, int compliteQuality, int bestRecord)
	{
		levelID = id;
		battleType = type;
		this.isOpen = isOpen;
		this.compliteQuality = compliteQuality;
		this.bestRecord = bestRecord;
	}

	#endregion

	/// <summary>
	/// Reads byte ID, byte battle type cast to the enum, boolean, byte quality (0 to 255) and a
	/// four-byte best record, in that order.
	/// </summary>
	public void wrap(byte[] packet)
	{
		BigEndianByteBuffer buffer = new BigEndianByteBuffer (packet);
		levelID = buffer.ReadByte ();
		battleType = (BattleType)buffer.ReadByte ();
		isOpen = buffer.ReadBoolean ();
		compliteQuality = buffer.ReadByte ();
		bestRecord = buffer.ReadInt ();
	}
}
