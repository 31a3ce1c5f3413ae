/*
 * Sends a matchmaking action for a battle type, optionally with the runes chosen for that battle.
 * It reads back the server's action, battle type and result code. The length prefix is computed
 * after all fields are written because the rune list makes the request size vary.
 */
using System;
using MyNetwork;
using Battle;
using Utils;

namespace MyNetwork.ClientMessage
{
	class MultiplayerSearchActionMsg : IClientMessage, IServerMessage
	{
		public MultiplayerActionType actionType;
		public BattleType battleType;
		public byte resultCode;
		public Battle.Runes.Rune[] runesForBattle;


		public MultiplayerSearchActionMsg(){}


		public MultiplayerSearchActionMsg( MultiplayerActionType actionType, BattleType battleType, Battle.Runes.Rune[] runes ){
			this.actionType = actionType;
			this.battleType = battleType;
			resultCode = 0;//все ок
			this.runesForBattle = runes;
		}


		public MultiplayerSearchActionMsg( MultiplayerActionType actionType, BattleType battleType ){
			this.actionType = actionType;
			this.battleType = battleType;
			resultCode = 0;//все ок
		}


		public byte[] toByteArray(){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.MULTIPLAYER_SEARCH_ACTION);

			buffer.WriteByte((byte)actionType);
			buffer.WriteByte((byte)battleType);
			// Both constructors set this to 0, so a request always sends 0 unless the field is
			// changed before sending.
			buffer.WriteByte(resultCode);
			// Runes are written as a short count followed by each rune's own bytes with no
			// separator. With no runes the count is 0 and nothing follows.
			if(runesForBattle != null){
				buffer.WriteShort(runesForBattle.Length);
				for(int i = 0; i < runesForBattle.Length; i ++){
					buffer.WriteBytes(runesForBattle[i].toByteArray());
				}
			}else{
				buffer.WriteShort(0);
			}

			buffer.WriteFirstShort(buffer.Count());

			return buffer.ToArray();
		}


		public void wrap( byte[] b ){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;
			actionType = (MultiplayerActionType)buffer.ReadByte();
			battleType = (BattleType)buffer.ReadByte();
			resultCode = buffer.ReadByte();
			// Only the three echoed bytes are read; the reply carries no rune list.
			DebugManager.Log("handle msg " + actionType + "/" + resultCode);
		}

	}
}
