/*
 * Altar snapshot that adds rune progress and a souls shield to the id and soldier count.
 */
namespace Battle.Tower
{
	public class AltarSnapshotData : TowerSnapshotData
	{
		public float runeProgress;

		public float altarSoulsShield;

		public AltarSnapshotData(byte id, short soldiers, float progress, float shield)
			: base(id, soldiers)
		{
			runeProgress = progress;
			altarSoulsShield = shield;
		}
	}
}
