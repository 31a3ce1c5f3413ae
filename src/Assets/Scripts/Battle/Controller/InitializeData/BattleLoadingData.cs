/*
 * Reads battle loading data from a big-endian packet in a fixed field order: battle ID, kind and
 * type bytes, then a count-prefixed player list.
 */
using Utils;

namespace Battle.InitializeData
{
    public class BattleLoadingData :IDeserializeFromByteArray
    {
        public long battleID;
        public BattleKind battleKind;
        public BattleType battleType;
        public BattlePlayer[] battlePlayers;

        public BattleLoadingData()
        {
           
        }

        public void wrap(byte[] packet)
        {
            BigEndianByteBuffer buf = new BigEndianByteBuffer(packet);

            battleID = buf.ReadLong();
            battleKind = (BattleKind)buf.ReadByte();
            battleType = (BattleType)buf.ReadByte();

            // The short count sizes the array; a zero count yields an empty array.
            battlePlayers = new BattlePlayer[buf.ReadShort()];
            for (int i = 0; i < battlePlayers.Length; i++)
            {
                battlePlayers[i] = new BattlePlayer(buf.TryReadSerializeObjectBytesArray());
            }
        }
    }
}
