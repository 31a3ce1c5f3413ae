/*
 * Altar variant of tower init data, adding rune progress. On the wire it is the common tower
 * header, then one float for rune progress, then the optional effect block.
 */
using UnityEngine;
using MyNetwork.BattleMessage;
using Utils;

namespace Battle.InitializeData
{
    public class AltarInitializeData : TowerInitializeData
    {
        public float runeProgressRatio;

        public AltarInitializeData(byte[] serializeArray) : base(serializeArray)
        {
        }

        public AltarInitializeData(byte id, byte playerID, Vector3 towerPosition, float soldiersCount, int towerLevel) : base(id, playerID, towerPosition, soldiersCount, towerLevel)
        {
            // The price is -1 when built locally; wrap overwrites it with the value from the wire.
            towerNextLevelPrice = -1;
        }

        public void SetAltarValues(float maxCapacity, float runeProgressRatio)
        {
            towerMaxCapacity = maxCapacity;
            this.runeProgressRatio = runeProgressRatio;
        }

        /// <summary>
        /// Reads big-endian: a type byte (skipped, since it only picked this class), then ID,
        /// player and level bytes, then x, y, soldiers, capacity, next price and rune ratio floats.
        /// That is 28 bytes before the effect block, and the one-byte level limits it to 0–255.
        /// </summary>
        public override void wrap(byte[] b)
        {
            BigEndianByteBuffer reader = new BigEndianByteBuffer(b);
            reader.ReadByte();
            towerID = reader.ReadByte();
            playerID = reader.ReadByte();
            level = reader.ReadByte();

            // z is left at 0.
            position = new Vector3(reader.ReadFloat(), reader.ReadFloat());

            soldiersCount = reader.ReadFloat();

            towerMaxCapacity = reader.ReadFloat();
            towerNextLevelPrice = reader.ReadFloat();

            runeProgressRatio = reader.ReadFloat();

            byte[] effectArray = reader.TryReadSerializeObjectBytesArray();
            TryDeserializeEffects(effectArray);
        }

        internal override TowerType GetTowerType()
        {
            return TowerType.ALTAR;
        }
    }
}
