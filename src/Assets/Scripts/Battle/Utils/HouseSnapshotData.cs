/*
 * House tower snapshot holding only the base id and soldier count.
 */
namespace Battle.Tower
{
	public class HouseSnapshotData : TowerSnapshotData
	{
		public HouseSnapshotData(byte id, short soldiers)
			: base(id, soldiers)
		{
		}
	}
}
