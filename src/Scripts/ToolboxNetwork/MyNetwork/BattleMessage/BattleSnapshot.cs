/*
 * Decodes a periodic server snapshot: battle time, then a 16-bit count of length-prefixed tower
 * records, then an optional length-prefixed block of special data.
 */
using UnityEngine;
using Battle;
using Utils;
using Battle.Squad;
using Battle.InitializeData;
using Battle.Tower;
using Battle.Runes;

namespace MyNetwork.BattleMessage
{
	internal class BattleSnapshot: IServerBattleMsg
	{
		public float battleTime;
		public TowerSnapshotData[] towersSyncData;
		public byte[] specialData;


		public BattleSnapshot ()
		{
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.SNAPSHOT;
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			battleTime = buffer.ReadFloat();
			towersSyncData = new TowerSnapshotData[buffer.ReadShort()];
			for(int i = 0; i < towersSyncData.Length; i ++){
				byte[] towerSnapData = buffer.TryReadSerializeObjectBytesArray();
				// An empty record leaves that array slot null, so readers of towersSyncData must
				// skip null entries.
				if(towerSnapData.Length > 0){
					towersSyncData[i] = TowerSnapshotData.CreateSnapshotDataFromBytes(towerSnapData);
				}
			}
			// Special data is optional; with fewer than two bytes left the field stays unset.
			if(buffer.CanRead(2)){
				specialData = buffer.TryReadSerializeObjectBytesArray();
			}
		}
	}
}
