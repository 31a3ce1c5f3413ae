/*
 * Decodes a warning about enemy roads: an element byte, the start delay as a float, then a 16-bit
 * count of path entries.
 */
using Utils;
using Battle.InitializeData;


namespace MyNetwork.BattleMessage
{
	public class ShowAttentionRoadMsg: IServerBattleMsg
	{
		public ElementType element;
		public float timeToStart;
		public PathDirection[] pathsDirection;



		public ShowAttentionRoadMsg () { }

		public byte HeaderCode ()
		{
			return BattleMessageCode.ATTENTION_ENEMY_ROAD;
		}

		public void wrap (byte[] packet)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer(packet);
			element = (ElementType)buffer.ReadByte();
			timeToStart = buffer.ReadFloat();
			short count = buffer.ReadShort();
			pathsDirection = new PathDirection[count];
			for(int i = 0; i < pathsDirection.Length; i ++){
				// Each entry starts with a 16-bit value that is read and discarded, which keeps
				// the cursor on the entry's two bytes.
				buffer.ReadShort();
				pathsDirection[i] = new PathDirection( buffer.ReadByte(), buffer.ReadByte() );
			}
		}

	}
}
