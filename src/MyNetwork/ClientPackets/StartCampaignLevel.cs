/*
 * Requests the start of a campaign level and reads the server's answer. toByteArray writes the
 * session key, command, section, level, selected tree and a count-prefixed list of rune encodings,
 * then writes the total length at the front. wrap skips the fixed header and reads section, level
 * and a result code.
 */
using Battle.Runes;
using System;

namespace MyNetwork.ClientMessage
{
    public class StartCampaignLevel : IClientMessage, IServerMessage
    {
        public byte section;
        public byte level;
        public byte selectedTree;
        public Rune[] runes;
        
        public byte  resultCode;

        public StartCampaignLevel()
        {
        }

        public StartCampaignLevel(byte section, byte level, byte selectedTree, Rune[] selectedRunes)
        {
            this.section = section;
            this.level = level;
            this.selectedTree = selectedTree;
            this.runes = selectedRunes;
        }
        
        public byte[] toByteArray()
        {
            var buf = new Utils.BigEndianByteBuffer();
            buf.WriteInt( NetworkManager.SESSION_KEY );
            buf.WriteShort(NetMessageCode.START_COMPANING);
            buf.WriteByte(section);
            buf.WriteByte(level);
            buf.WriteByte(selectedTree);

            // A null rune array goes out as a zero count, the same as an empty one.
            if (runes != null)
            {
                buf.WriteShort(runes.Length);
                for (int i = 0; i < runes.Length; i++)
                {
                    buf.WriteBytes(runes[i].toByteArray());
                }
            }
            else
            {
                buf.WriteShort(0);
            }
            

            // The length is written after the body so that Count() already covers the
            // variable-size rune data.
            buf.WriteFirstShort(buf.Count());

            return buf.ToArray();
        }


        public void wrap(byte[] b)
        {
            Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer(b);

            buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;

            this.section = buffer.ReadByte();
            this.level = buffer.ReadByte();

            // In the reply the result code follows section and level; selectedTree and runes are
            // not read back.
            this.resultCode = buffer.ReadByte();
        }

    }
}
