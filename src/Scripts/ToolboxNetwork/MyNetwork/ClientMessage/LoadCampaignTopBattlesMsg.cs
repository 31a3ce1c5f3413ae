/*
 * Requests the top battle records for one campaign section and level. It decodes each reply record
 * into a battle ID paired with its BattleLoadingData.
 */
using MyNetwork;
using Battle;
using Utils;
using Battle.InitializeData;

namespace MyNetwork.ClientMessage
{
	public class LoadCampaignTopBattlesMsg: IServerMessage, IClientMessage
	{
		public byte section;
		public byte level;

		public BattleRecordStruct[] records;

		public LoadCampaignTopBattlesMsg() {}

		public LoadCampaignTopBattlesMsg(byte section, byte level) {
			this.section = section;
			this.level = level;
		}


		public byte[] toByteArray() {
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			// 8 is 4 for the session key, 2 for the code and one byte each for section and level.
			buffer.WriteShort(8);
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.LOAD_COMPANING_TOP_BATTLES_LIST);

			buffer.WriteByte(section);
			buffer.WriteByte(level);

			return buffer.ToArray();
		}


		public void wrap( byte[] b ) {
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;

			section = buffer.ReadByte();
			level = buffer.ReadByte();

			short size = buffer.ReadShort();
			if(size == 0){//no records
				records = new BattleRecordStruct[0];
				return;
			}

			// The first short only decides whether records follow; the array length comes from
			// this second short. Size 3 with recordSize 2 reads two records.
			short recordSize = buffer.ReadShort();
			records = new BattleRecordStruct[recordSize];

			for(int i = 0; i < records.Length; i ++){
				// Each record is an int battle ID followed by a serialized BattleLoadingData.
				int battleId = buffer.ReadInt();
				BattleLoadingData battleData = new BattleLoadingData();
				battleData.wrap( buffer.TryReadSerializeObjectBytesArray() );
				records[i] = new BattleRecordStruct(battleId, battleData);
			}
		}


	}
}
