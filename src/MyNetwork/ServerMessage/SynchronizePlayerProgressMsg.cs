/*
 * Parses a progress sync push from the server: after the header, a 16-bit count is followed by
 * that many serialized records, and each one becomes a PlayerProgressSynchData.
 */
using PlayerData;
using UnityEngine;

namespace ServerMessage
{
    public class SynchronizePlayerProgressMsg : MyNetwork.IServerMessage
    {
        public PlayerProgressSynchData[] synchDataArray;



        public SynchronizePlayerProgressMsg()
        {

        }

        public void wrap(byte[] b)
        {
            Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer(b);

            buffer.positionIndex = MyNetwork.NetConstants.SERVER_MSG_HEADER;

            // A count of zero gives an empty array rather than null.
            short lenSynchData = buffer.ReadShort();
            synchDataArray = new PlayerProgressSynchData[lenSynchData];
            for(int i=0; i < lenSynchData; i++)
            {
                synchDataArray[i] = PlayerProgressSynchData.WrapFromPacket(buffer.TryReadSerializeObjectBytesArray());
            }

        }
    }
}
