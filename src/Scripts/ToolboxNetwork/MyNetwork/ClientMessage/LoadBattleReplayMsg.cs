/*
 * Asks the server to load a battle replay by ID, and reads back that ID with a flag telling
 * whether loading began.
 */
using MyNetwork;
using Utils;

namespace MyNetwork.ClientMessage
{
	internal class LoadBattleReplayMsg : IClientMessage, IServerMessage
	{
		public long battleID;
		public bool replaySuccesBeginLoad;


		public LoadBattleReplayMsg() { }

		public LoadBattleReplayMsg(long battleID){
			this.battleID = battleID;
		}


		public byte[] toByteArray(){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			// 14 is 4 for the session key, 2 for the code and 8 for the long battle ID.
			buffer.WriteShort(14);
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.LOAD_REPLAY_BATTLE);
			buffer.WriteLong(battleID);
			return buffer.ToArray();
		}


		public void wrap( byte[] b ){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;
			battleID = buffer.ReadLong();
			replaySuccesBeginLoad = buffer.ReadBoolean();
		}
	}
}
