/*
 * Setup data for a defensive tower. It is filled either from constructor values plus
 * SetDefensiveValues, or by decoding a big-endian packet in wrap. On top of the shared tower
 * fields it carries a shoot distance and an unlimited-range flag, and it reports its type as
 * DEFENSIVE.
 */
using UnityEngine;
using MyNetwork.BattleMessage;
using Utils;

namespace Battle.InitializeData
{
    public class DefensiveInitializeData : TowerInitializeData
    {
        public float shootDistance;
        public bool isUnlimitedRangeOn;
        public DefensiveInitializeData(byte[] serializeArray) : base(serializeArray)
        {
        }

        public DefensiveInitializeData(byte id, byte playerID, Vector3 towerPosition, float soldiersCount, int towerLevel) : base(id, playerID, towerPosition, soldiersCount, towerLevel)
        {
        }

        /// <summary>
        /// This setter leaves isUnlimitedRangeOn untouched, so only wrap sets that flag.
        /// </summary>
        public void SetDefensiveValues(float maxCapacity, float nextLevelPrice, float shootRange)
        {
            towerMaxCapacity = maxCapacity;
            towerNextLevelPrice = nextLevelPrice;
            shootDistance = shootRange;
        }

        /// <summary>
        /// Packet layout: one skipped byte; tower ID, player ID and level as single bytes; x and y
        /// floats; then soldiers, capacity, next-level price and shoot distance as floats; a
        /// boolean flag; and the effects block.
        /// </summary>
        public override void wrap(byte[] b)
        {
            BigEndianByteBuffer reader = new BigEndianByteBuffer(b);
            reader.ReadByte();
            towerID = reader.ReadByte();
            playerID = reader.ReadByte();
            level = reader.ReadByte();

            // Only x and y are read, so the two-argument Vector3 constructor leaves z at 0.
            position = new Vector3(reader.ReadFloat(), reader.ReadFloat());

            soldiersCount = reader.ReadFloat();

            towerMaxCapacity = reader.ReadFloat();
            towerNextLevelPrice = reader.ReadFloat();

            shootDistance = reader.ReadFloat();
            isUnlimitedRangeOn = reader.ReadBoolean();

            // The effects block is read last and passed to TryDeserializeEffects.
            byte[] effectArray = reader.TryReadSerializeObjectBytesArray();
            TryDeserializeEffects(effectArray);
        }


        internal override TowerType GetTowerType()
        {
            return TowerType.DEFENSIVE;
        }
    }
}
