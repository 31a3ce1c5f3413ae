/*
 * Asks the server for matchmaking-scene counts. It reads back, as three shorts in this order, the
 * players online, the players waiting for a match and the running multiplayer battles.
 */
using MyNetwork;
using Utils;

namespace MyNetwork.ClientMessage
{
	public class MultiplayerSceneStaticticMsg : IClientMessage, IServerMessage
	{
		public short playersOnline;
		public short inWaitingMultiplayer;
		public short multiplayerBattlesOnline;


		public MultiplayerSceneStaticticMsg(){}


		public byte[] toByteArray(){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			// The request is header only: 4 bytes of session key plus 2 of code.
			buffer.WriteShort(6);
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.MULTIPLAYER_SCENE_STATISTIC);
			return buffer.ToArray();
		}


		public void wrap( byte[] b ){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;
			playersOnline = buffer.ReadShort();
			inWaitingMultiplayer = buffer.ReadShort();
			multiplayerBattlesOnline = buffer.ReadShort();
		}

	}
}
