/*
 * Decodes the level packet into a background map ID and a short-counted list of squad paths, each
 * turned into a SquadPathData. Every path is read field by field in wire order, so any change to
 * the server layout must be matched here step for step.
 */
using Utils;
using UnityEngine;
using Battle;
using Battle.InitializeData;


namespace MyNetwork.BattleMessage
{
	internal class BattleLevelData: IServerBattleMsg
	{

		public short backgroundMapID;
		public SquadPathData[] paths;


		public BattleLevelData ()
		{
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.LEVEL_DATA;
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			backgroundMapID = buffer.ReadShort();
			int pathsCount = buffer.ReadShort();
			paths = new SquadPathData[pathsCount];
			DebugManager.Log("PATHS count = " + paths.Length + ", packet size (" + b.Length + ")");
			for(int i = 0;i < paths.Length; i ++){
				int id = buffer.ReadShort();
				byte startTowerId = buffer.ReadByte();
				byte finishTowerId = buffer.ReadByte();
				bool isRandomPath = buffer.ReadBoolean();
				float probability = buffer.ReadFloat();
				// Each path ends with its own short point count, then that many point pairs.
				short pathPointsCount = buffer.ReadShort();
				Vector3[] pointsArray = new Vector3[pathPointsCount];
				for(int j = 0; j < pathPointsCount; j ++){
					// Each point is two floats, x then y; the two-argument Vector3 constructor
					// leaves z at 0.
					pointsArray[j] = new Vector3(buffer.ReadFloat(), buffer.ReadFloat());
				}
				paths[i] = new SquadPathData( startTowerId, finishTowerId, isRandomPath, probability, pointsArray );
			}
		}

	}
}
