/*
 * Parses one chunk of a replay that is sent in several parts. After the header come the battle ID,
 * this chunk's number, the total chunk count and a last-chunk flag.
 */
using UnityEngine;

namespace MyNetwork.ServerMessage
{
    public class LoadReplayDataPart : IServerMessage
    {
        public long battleID;
        public short currentPacketNumber;
        public short totalPacketCount;
        public bool isLastPacket;
        public byte[] packetsArray;

        public LoadReplayDataPart()
        {

        }

        public void wrap(byte[] b)
        {
            Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer(b);

            buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;

            this.battleID = buffer.ReadLong();

            this.currentPacketNumber = buffer.ReadShort();

            this.totalPacketCount = buffer.ReadShort();

            this.isLastPacket = buffer.ReadBoolean();

            // No length prefix is read here; the chunk data runs to the end of the buffer.
            this.packetsArray = buffer.ReadRemainingBytes();
            
        }

    }

}
