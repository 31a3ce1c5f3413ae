#region Using Statements

using Utils;

#endregion Using Statements

namespace PlayerData
{
    /// <summary>
    /// This is abstract class for all data types which describe player progress.
    /// It is container for all game progress and another data derived from it.
    /// </summary>
    public abstract class PlayerProgressSynchData : IDeserializeFromByteArray 
    {
        #region Abstract method
        public abstract void wrap(byte[] packet);
        #endregion // Abstract methods

        #region Static methodsss

        public static PlayerProgressSynchData WrapFromPacket(byte[] packet)
        {
            if (packet == null || packet.Length < 3)
            {
                return null;
            }
            
            // check what's type of PlayerProgressData
            var type = (PlayerProgressType)packet[0];
            
            PlayerProgressSynchData data = null;
            
            switch (type)
            {
                case PlayerProgressType.EXP_PROGRESS:
                    data = new MainPlayerProgressData(packet);
                    break;
                case PlayerProgressType.CAMPAIGN_PROGRESS:
                    data = new CampaignSectionData(packet);
                    break;
            }
            
            return data;
        }

        #endregion
    }
}
