/*
 * Tells the server the player is leaving the battle. The message is only the header, so its length
 * short is 6: 4 for the session key plus 2 for the code.
 */
using MyNetwork;
using Utils;

namespace MyNetwork.ClientMessage
{
	public class LeaveBattle: IClientMessage
	{
		public LeaveBattle ()
		{
		}


		public byte[] toByteArray ()
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteShort(6);
			buffer.WriteInt( NetworkManager.SESSION_KEY );
			buffer.WriteShort( NetMessageCode.LEAVE_BATTLE );
			return buffer.ToArray();
		}
	}
}
