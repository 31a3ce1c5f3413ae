/*
 * Rebuilds a player's rune list: player byte, 16-bit count, then for each rune a discarded 16-bit
 * value and two bytes passed to the Rune constructor.
 */
using System.Collections.Generic;
using Utils;
using Battle.Runes;


namespace MyNetwork.BattleMessage
{
	public class SynchronizePlayerRunes: IServerBattleMsg
	{
		public byte playerID;
		public List<Rune> runes;


		public SynchronizePlayerRunes () {}

		public byte HeaderCode ()
		{
			return BattleMessageCode.SYNCHRONIZE_RUNES;
		}

		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(b);
			playerID = buffer.ReadByte();
			short count = buffer.ReadShort();
			// Each wrap replaces any earlier list with a fresh one.
			runes = new List<Rune>();
			for(int i = 0; i < count; i ++){
				buffer.ReadShort();
                runes.Add( new Rune( buffer.ReadByte(), buffer.ReadByte()) );
			}
		}
	}
}
