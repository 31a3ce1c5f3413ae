/*
 * Decodes a player-progress packet into level, experience and free skill points. Fields are read
 * in order after a leading type byte that is skipped.
 */
#region Using Statements

using System;
using Utils;

#endregion // Using Statements

namespace PlayerData
{
    /// <summary>
    /// Player level, experience and available skill points.
    /// </summary>
    public class MainPlayerProgressData : PlayerProgressSynchData
    {
        #region Fields

        public byte level;
        public Int32 currentExp;
        public byte availableSkillPoints;

        #endregion // Fields

        public MainPlayerProgressData()
        {

        }

        /// <summary>
        /// Parses at once; the parameterless constructor leaves every field zero until wrap is
        /// called.
        /// </summary>
        public MainPlayerProgressData(byte[] packet)
        {
            wrap(packet);
        }

        #region IDeserializeFromByteArray

        public override void wrap(byte[] packet)
        {
            var buffer = new BigEndianByteBuffer(packet);
            buffer.ReadByte(); // packet type;
            level = buffer.ReadByte();
            currentExp = buffer.ReadInt();
            availableSkillPoints = buffer.ReadByte();
        }

        #endregion // IDeserializeFromByteArray
    }
}
