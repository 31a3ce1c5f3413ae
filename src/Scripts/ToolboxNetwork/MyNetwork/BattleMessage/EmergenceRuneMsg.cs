/*
 * Decodes a rune appearing on a squad: a 32-bit squad id followed by a length-prefixed rune record
 * that EmergencyRune.wrap parses.
 */
using Utils;
using Battle.Runes;


namespace MyNetwork.BattleMessage
{
	public class EmergenceRuneMsg: IServerBattleMsg
	{

		public int squadID;
		public EmergencyRune emergenceRune;


		public EmergenceRuneMsg ()
		{
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.EMERGENCE_RUNE;
		}


		public void wrap (byte[] packet)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer( packet );
			squadID = buffer.ReadInt();
			byte[] runeData = buffer.TryReadSerializeObjectBytesArray();
			emergenceRune = new EmergencyRune();
			emergenceRune.wrap( runeData );
		}

	}
}
