/*
 * Parses the server's authentication reply. wrap first reads the session key from inside the
 * header, then jumps to the body and reads a result byte. On success it reads the player name, a
 * count-prefixed list of progress records and a battle flag. On a wrong-version result it reads
 * the required version pair. Any other result leaves every field except the key and the result at
 * its default.
 */
using UnityEngine;

namespace MyNetwork.ServerMessage
{
    public class AuthenticationResponce : IServerMessage
    {
        public int sessionAuthKey;
        public AuthenticationResult authResult;
        public byte requareClientVersion;// if authResult = WRONG_CLIENT_VERSION
        public byte requareClientSubversion;

        public string playerName;

        public PlayerData.PlayerProgressSynchData[] synchDataArray; // if authResult = SUCCESS


        public bool inBattle;
        public BattleType battleType;
        public BattleKind battleKind;
        

        public AuthenticationResponce()
        {

        }

        public void wrap(byte[] b)
        {
            Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer(b);

            // Offset 2 skips the 2-byte length field; the length, key 4 and command 2 make up the
            // 8-byte header.
            buffer.positionIndex = 2;
            this.sessionAuthKey = buffer.ReadInt();

            buffer.positionIndex = NetConstants.SERVER_MSG_HEADER;

            this.authResult = (AuthenticationResult)buffer.ReadByte();


            if (this.authResult == AuthenticationResult.SUCCESS)
            {
                playerName = buffer.ReadString();

                short lenSynchData = buffer.ReadShort();
                // A zero count yields an empty array, not null.
                synchDataArray = new PlayerData.PlayerProgressSynchData[lenSynchData];
                for (int i = 0; i < lenSynchData; i++)
                {
                    synchDataArray[i] = PlayerData.PlayerProgressSynchData.WrapFromPacket(buffer.TryReadSerializeObjectBytesArray());
                }

                inBattle = buffer.ReadBoolean();

                // The battle details follow only when the flag is set; battleKind is read before
                // battleType, and swapping the two reads would assign each value to the wrong
                // field.
                if (inBattle)
                {
                    battleKind = (BattleKind)buffer.ReadByte();
                    battleType   = (BattleType)buffer.ReadByte();
                }
            }
            else if (this.authResult == AuthenticationResult.WRONG_CLIENT_VERSION)
            {
                requareClientVersion = buffer.ReadByte();
                requareClientSubversion = buffer.ReadByte();
            }
        }
    }
}
