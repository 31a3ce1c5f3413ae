/*
 * Asks the server to view an active battle by its ID, and reads only a result code from the reply.
 */
namespace MyNetwork.ClientMessage
{
    class ViewActiveBattleMsg : IClientMessage, IServerMessage
    {
        public long battleID;
        public byte resultCode;

        public ViewActiveBattleMsg()
        {
        }

        public ViewActiveBattleMsg(long battleID)
        {
            this.battleID = battleID;
        }

        public byte[] toByteArray()
        {
            var buf = new Utils.BigEndianByteBuffer();

            // The 14 counts the bytes after this prefix: key 4, command 2, battle ID 8.
            buf.WriteShort(14);
            buf.WriteInt( NetworkManager.SESSION_KEY );
            buf.WriteShort(NetMessageCode.VIEW_ACTIVE_BATTLE);
            buf.WriteLong(battleID);
            return buf.ToArray();
        }

        public void wrap(byte[] b)
        {
            Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer(b);

            buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;

            resultCode = buffer.ReadByte();
        }
    }
}
