/*
 * Defensive tower snapshot holding only the base id and soldier count.
 */
namespace Battle.Tower
{
	public class DefenciveSnapshotData : TowerSnapshotData
	{
		public DefenciveSnapshotData(byte id, short soldiers)
			: base(id, soldiers)
		{
		}
	}
}
