/*
 * Carries a tower transform between client and server and has no session header of its own;
 * BattlePacketMsg adds that when it wraps an IClientBattleMsg. The client form is five bytes. The
 * server form has the same five bytes followed by two floats, TransformTime and RemainingPower.
 */
using Utils;



namespace MyNetwork.BattleMessage
{
	public class BeginTransformTowerMessage: IClientBattleMsg, IServerBattleMsg
	{



		public byte playerID;
		public byte towerID;
		public TowerType towerType;
		public byte targetPlayerID;
		public int level;
		public float TransformTime;
		public float RemainingPower;



		public BeginTransformTowerMessage() { }


		public BeginTransformTowerMessage( byte playerId, byte towerID, TowerType type, byte targetPlayerID, int lvl){
			this.playerID = playerId;
			this.towerID = towerID;
			this.towerType = type;
			this.targetPlayerID = targetPlayerID;
			this.level = lvl;
		}


		public byte[] toByteArray ()
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteByte(this.playerID);
			buffer.WriteByte(this.towerID);
			buffer.WriteByte( (byte)this.towerType );
			buffer.WriteByte( this.targetPlayerID );
			// Level is cut to one byte, so only 0 to 255 arrive intact; in the default unchecked
			// context 300 is sent as 44.
			buffer.WriteByte( (byte)this.level );
			return buffer.ToArray();
		}

		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			playerID = buffer.ReadByte();
			towerID = buffer.ReadByte();
			towerType = (TowerType) buffer.ReadByte();
			targetPlayerID = buffer.ReadByte();
			level = buffer.ReadByte();
			// These two floats exist only in the server form, so they stay 0 on a message built
			// with the five-argument constructor.
			TransformTime = buffer.ReadFloat();
			RemainingPower = buffer.ReadFloat();
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.BEGIN_TRANSFORM_TOWER;
		}
	}
}
