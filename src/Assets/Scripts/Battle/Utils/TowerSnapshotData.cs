/*
 * Base for per-tower state snapshots decoded from big-endian bytes. CreateSnapshotDataFromBytes
 * reads a tower-type byte, an id byte and a soldier-count short, then builds the matching
 * subclass. Altar snapshots also read a progress byte and a shield float.
 */
using Battle.Controller;
using Utils;

namespace Battle.Tower
{
	public abstract class TowerSnapshotData
	{
		public byte towerID;

		public short soldiersCount;

		public TowerSnapshotData(byte id, short soldiers)
		{
			towerID = id;
			soldiersCount = soldiers;
		}

		public static TowerSnapshotData CreateSnapshotDataFromBytes(byte[] bytes)
		{
			// Inputs shorter than 3 bytes give null, as does any unlisted tower type.
			if (bytes.Length < 3)
			{
				return null;
			}
			BigEndianByteBuffer bigEndianByteBuffer = new BigEndianByteBuffer(bytes);
			TowerType towerType = (TowerType)bigEndianByteBuffer.ReadByte();
			byte id = bigEndianByteBuffer.ReadByte();
			short soldiers = bigEndianByteBuffer.ReadShort();
			switch (towerType)
			{
			case TowerType.HOUSE:
				return new HouseSnapshotData(id, soldiers);
			case TowerType.DEFENSIVE:
				return new DefenciveSnapshotData(id, soldiers);
			case TowerType.ALTAR:
			{
				// Progress arrives as a whole percent, so a byte of 50 becomes 0.5.
				float progress = bigEndianByteBuffer.ReadByte() / 100f;
				float shield = bigEndianByteBuffer.ReadFloat();
				return new AltarSnapshotData(id, soldiers, progress, shield);
			}
			default:
				return null;
			}
		}
	}
}
