/*
 * Requests the list of running battles of one battle type and decodes the answer into
 * BattleLoadingData entries. The parameterless form keeps RANDOM as its type until wrap overwrites
 * it with the type the server echoes.
 */
using MyNetwork;
using Battle;
using Utils;
using Battle.InitializeData;


namespace MyNetwork.ClientMessage
{
	public class ActiveBattlesListMsg: IServerMessage, IClientMessage
	{
		public BattleLoadingData[] battlesDataArray;

		public BattleType battleType = BattleType.RANDOM;


		public ActiveBattlesListMsg() {}


		public ActiveBattlesListMsg(BattleType battleType) {
			this.battleType = battleType;
		}


		public byte[] toByteArray() {
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			// The leading short counts the bytes after it: 4 for the session key, 2 for the
			// message code and 1 for the battle type.
			buffer.WriteShort(7);
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.ACTIVE_BATTLES_LIST_INFO);

			buffer.WriteByte((byte)battleType);

			return buffer.ToArray();
		}


		public void wrap( byte[] b ) {
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;
			battleType = (BattleType)buffer.ReadByte();
			// A short count of entries follows; each entry is a serialized byte block handed to
			// BattleLoadingData.wrap.
			int size = buffer.ReadShort();
			battlesDataArray = new BattleLoadingData[size];
			for(int i = 0; i < battlesDataArray.Length; i ++){
				battlesDataArray[i] = new BattleLoadingData();
				battlesDataArray[i].wrap( buffer.TryReadSerializeObjectBytesArray() );
			}
		}

    }
}
