/*
 * Carries one serialized skill tree for one socket index in both directions. toByteArray builds an
 * outgoing frame of length prefix, session key, command, result byte, socket index, a zero short
 * and the count-prefixed tree bytes. wrap reads the result byte, socket index and tree from a
 * reply, starting past the fixed server header.
 */
namespace MyNetwork.ClientMessage
{
    class SaveSkillTreeMsg : IClientMessage, IServerMessage
    {
        public byte resultCode;
        public byte socketIndex;
        public byte[] treeArray;
        
        public SaveSkillTreeMsg()
        {
        }

        public SaveSkillTreeMsg(byte socketIndex, byte[] serializeTree)
        {
            this.socketIndex = socketIndex;
            treeArray = serializeTree;
        }
        
        /// <summary>
        /// treeArray must be set before this call, since its Length is read for both the frame
        /// length and the tree count.
        /// </summary>
        public byte[] toByteArray()
        {
            var buf = new Utils.BigEndianByteBuffer();
            
            // The 12 counts every byte after this prefix except the tree: key 4, command 2, result
            // 1, socket 1, zero short 2, tree length 2. A 5-byte tree gives 17.
            buf.WriteShort(12 + treeArray.Length);// 2 header var packet length
            buf.WriteInt( NetworkManager.SESSION_KEY ); // 4
            buf.WriteShort(NetMessageCode.SAVE_SKILL_TREE);// 2 command
            buf.WriteByte(resultCode);    // client on server , server don't add value response result code
            buf.WriteByte(socketIndex);

            buf.WriteShort(0);// static data
            buf.WriteShort(treeArray.Length);
            buf.WriteBytes(treeArray);
            return buf.ToArray();
        }

        public void wrap(byte[] b)
        {
            Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer(b);

            buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;

            resultCode = buffer.ReadByte();

            socketIndex = buffer.ReadByte();

            // This length is not stored; treeArray comes only from the read that follows.
            var length = buffer.ReadShort();

            treeArray = buffer.TryReadSerializeObjectBytesArray();
        }
    }
}
