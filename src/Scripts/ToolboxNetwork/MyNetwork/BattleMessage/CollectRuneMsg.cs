/*
 * Client request to collect a rune from a source, answered by the server with the same three bytes
 * and, optionally, the rune it created. The send side writes only the player, the source type and
 * the source ID. wrap reads those back and then looks for a trailing rune block.
 */
using Utils;
using Battle.Action;
using Battle.Runes;


namespace MyNetwork.BattleMessage
{
	public class CollectRuneMsg: IClientBattleMsg, IServerBattleMsg
	{

		public byte playerID;
		public RuneSourceType runeSourceType;
		public byte runeSourceID;

		// on server side
		public Rune createdRune;


		public CollectRuneMsg ()
		{
		}

		public CollectRuneMsg (byte playerID, RuneSourceType sourceType, byte sourceID)
		{
			this.playerID = playerID;
			this.runeSourceType = sourceType;
			this.runeSourceID = sourceID;
		}


		public byte[] toByteArray ()
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteByte(this.playerID);
			buffer.WriteByte( (byte) this.runeSourceType );
			buffer.WriteByte( this.runeSourceID );
			return buffer.ToArray();
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			playerID = buffer.ReadByte();
			runeSourceType = (RuneSourceType)buffer.ReadByte();
			runeSourceID = buffer.ReadByte();
			// The rune block is optional: with fewer than two bytes left, or a declared length
			// below 2, createdRune stays null.
			if(buffer.CanRead(2)){
				int runeDataLength = buffer.ReadShort();
				if(runeDataLength >= 2){
					createdRune = new Rune( buffer.ReadByte(), buffer.ReadByte() );
				}
			}
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.COLLECT_ALTAR_RUNE;
		}

	}
}
