/*
 * Carries attack data both ways: the sending constructor builds a big-endian packet once and
 * toByteArray returns it as is, while wrap fills playerID and squadsData from an incoming packet
 * of length-prefixed squad records.
 */
using Utils;
using Battle;
using Battle.InitializeData;


namespace MyNetwork.BattleMessage
{
	public class AttackDataMessage: IClientBattleMsg, IServerBattleMsg
	{

		//sended get
		public byte playerID;
		public float battleTime;
		public SquadInitializeData[] squadsData;


		//sended set

		private byte[] _packetToSend;


		public AttackDataMessage() { }


		/// <summary>
		/// Source is written with a 16-bit length before its bytes, so the receiver knows where
		/// target starts; e.g. three source bytes give 1+2+3+1+4 = 11 bytes.
		/// </summary>
		public AttackDataMessage (byte playerID, byte[] source, byte target, float attackCount){
			this.playerID = playerID;
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteByte(playerID);
			buffer.WriteShort(source.Length);
			buffer.WriteBytes(source);
			buffer.WriteByte(target);
			buffer.WriteFloat(attackCount);

			_packetToSend = buffer.ToArray();
		}


		public byte HeaderCode (){
			return BattleMessageCode.ATTACK_DATA;
		}


		public void wrap (byte[] b){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			playerID = buffer.ReadByte();
			squadsData = new SquadInitializeData[buffer.ReadShort()];
			for(int i = 0; i < squadsData.Length; i ++){
				byte[] squadBytes = buffer.TryReadSerializeObjectBytesArray();
				squadsData[i] = new SquadInitializeData();
				squadsData[i].wrap( squadBytes);
			}
		}


		public byte[] toByteArray (){
			return _packetToSend;
		}

	}
}
