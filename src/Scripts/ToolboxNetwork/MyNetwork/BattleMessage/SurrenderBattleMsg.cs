/*
 * Decodes a surrender notice whose first byte is the player id; an empty packet leaves playerID
 * unchanged.
 */
using Utils;


namespace MyNetwork.BattleMessage
{
	public class SurrenderBattleMsg: IServerBattleMsg
	{
		public byte playerID;//surrender player


		public SurrenderBattleMsg ()
		{
		}

		public byte HeaderCode ()
		{
			return BattleMessageCode.PLAYER_SURRENDER;
		}

		public void wrap (byte[] packet)
		{
			if(packet.Length > 0){
				playerID = packet[0];
			}
		}

	}
}
