/*
 * Sends and receives a tower's on/off state for one player; toByteArray and wrap use the same
 * three-byte layout of player id, tower id and flag, so a packet written by one side reads back
 * unchanged.
 */
using Utils;


namespace MyNetwork.BattleMessage
{
	public class DefenciveUltStateMsg: IClientBattleMsg, IServerBattleMsg
	{

		public byte playerID;
		public byte towerID;
		public bool isOn;


		public DefenciveUltStateMsg ()
		{
		}

		public DefenciveUltStateMsg (byte playerID, byte towerID, bool isOn)
		{
			this.playerID = playerID;
			this.towerID = towerID;
			this.isOn = isOn;
		}


		public byte[] toByteArray ()
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer ();
			buffer.WriteByte(playerID);
			buffer.WriteByte(towerID);
			buffer.WriteBoolean(isOn);
			return buffer.ToArray();
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			playerID = buffer.ReadByte();
			towerID = buffer.ReadByte();
			isOn = buffer.ReadBoolean();
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.DEFENCIVE_UNLIMITED_RANGE_STATE;
		}

	}
}
