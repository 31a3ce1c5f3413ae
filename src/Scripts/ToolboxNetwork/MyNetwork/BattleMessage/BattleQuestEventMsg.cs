/*
 * Decodes a quest notification for one player: three single bytes for player, quest type and step,
 * then a 16-bit count followed by that many 16-bit values.
 */
using Utils;
using Battle.Notifications;

namespace MyNetwork.BattleMessage
{
	public class BattleQuestEventMsg: IServerBattleMsg
	{
		public byte targetPlayerID;
		public BattleQuestType questType;
		public BattleQuestEventStep questStep;
		public short[] values;


		public BattleQuestEventMsg () {}


		public byte HeaderCode ()
		{
			return BattleMessageCode.QUEST_EVENT;
		}


		public void wrap (byte[] packet)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(packet);
			targetPlayerID = buffer.ReadByte();
			questType = (BattleQuestType)buffer.ReadByte();
			questStep = (BattleQuestEventStep)buffer.ReadByte();
			// A count of zero yields an empty array, not null.
			values = new short[buffer.ReadShort()];
			for(int i = 0; i < values.Length; i ++){
				values[i] = buffer.ReadShort();
			}
		}
	}
}
