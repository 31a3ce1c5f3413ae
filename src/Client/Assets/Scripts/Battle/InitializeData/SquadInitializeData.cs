/*
 * Builds a squad's starting state from a big-endian byte packet: its owner, ID, path, progress
 * along that path, power, kind and move speed.
 */
using UnityEngine;
using MyNetwork.BattleMessage;
using Utils;
using Battle.Squad;

namespace Battle.InitializeData
{
    public class SquadInitializeData : IDeserializeFromByteArray
    {
        public byte playerID;
        public int squadID;
        public PathDirection pathDirection;
        public float passedLength;
        public float soldiersPower;
        public SquadKind squadKind;
        public float moveSpeed;

        public SquadInitializeData()
        {
        }

        /// <summary>
        /// Fields are read in a fixed order, 20 bytes in all: player byte, 4-byte squad ID, source
        /// and target tower bytes, then passed length and power as floats, a kind byte, and a speed
        /// float.
        /// </summary>
        public void wrap(byte[] packet)
        {
            BigEndianByteBuffer reader = new BigEndianByteBuffer(packet);
            playerID = reader.ReadByte();
            squadID = reader.ReadInt();
            // C# evaluates arguments left to right, so the first byte becomes the source tower and
            // the second the target.
            pathDirection = new PathDirection(reader.ReadByte(), reader.ReadByte());
            passedLength = reader.ReadFloat();
            soldiersPower = reader.ReadFloat();
            squadKind = (SquadKind)reader.ReadByte();
            moveSpeed = reader.ReadFloat();
        }
    }
}
