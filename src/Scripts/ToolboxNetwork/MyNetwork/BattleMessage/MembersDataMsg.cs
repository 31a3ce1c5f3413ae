/*
 * Decodes the battle member list: battle id, kind, type, already-loaded flag and a player id, then
 * a 16-bit count of length-prefixed player records, each passed to the BattlePlayer constructor.
 */
using Utils;
using Battle;



namespace MyNetwork.BattleMessage
{
	public class MembersDataMsg: IServerBattleMsg
	{
		public long battleID;
		public BattleKind battleKind;
		public BattleType battleType;
		public bool alreadyLoaded;
		public byte playerID;
		public BattlePlayer[] battlePlayers;


		public MembersDataMsg ()
		{
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			// The fixed header takes 12 bytes (8+1+1+1+1) before the player count.
			battleID = buffer.ReadLong();
			battleKind = (BattleKind)buffer.ReadByte();
			battleType = (BattleType)buffer.ReadByte();
			alreadyLoaded = buffer.ReadBoolean();
			playerID = buffer.ReadByte();
			battlePlayers = new BattlePlayer[buffer.ReadShort()];
			for(int i = 0; i < battlePlayers.Length; i ++){
				battlePlayers[i] = new BattlePlayer(buffer.TryReadSerializeObjectBytesArray());
			}
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.MEMBERS_DATA;
		}
	}
}
