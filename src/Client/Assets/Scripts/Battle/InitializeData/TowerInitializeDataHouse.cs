/*
 * Setup data for a house tower, set from constructor values plus SetHouseValues or decoded from a
 * big-endian packet in wrap, and reported as type HOUSE. Its packet layout matches the defensive
 * tower's up to the next-level price, then goes straight to the effects block with no range
 * fields.
 */
using UnityEngine;
using MyNetwork.BattleMessage;
using Utils;

namespace Battle.InitializeData
{
    public class HouseInitializeData : TowerInitializeData
    {
        public HouseInitializeData(byte[] serializeArray) : base(serializeArray)
        {
        }

        public HouseInitializeData(byte id, byte playerID, Vector3 towerPosition, float soldiersCount, int towerLevel) : base(id, playerID, towerPosition, soldiersCount, towerLevel)
        {
        }

        public void SetHouseValues(float maxCapacity, float nextLevelPrice)
        {
            towerMaxCapacity = maxCapacity;
            towerNextLevelPrice = nextLevelPrice;
        }

        public override void wrap(byte[] b)
        {
            BigEndianByteBuffer reader = new BigEndianByteBuffer(b);

            // The leading byte is read and discarded so that the tower ID comes from the second
            // byte.
            reader.ReadByte();
            towerID = reader.ReadByte();
            playerID = reader.ReadByte();
            level = reader.ReadByte();

            // Only x and y come from the packet, so z is 0.
            position = new Vector3(reader.ReadFloat(), reader.ReadFloat());

            soldiersCount = reader.ReadFloat();

            towerMaxCapacity = reader.ReadFloat();
            towerNextLevelPrice = reader.ReadFloat();

            // The effects block follows the next-level price directly and is passed to
            // TryDeserializeEffects.
            byte[] effectArray = reader.TryReadSerializeObjectBytesArray();
            TryDeserializeEffects(effectArray);
        }

        internal override TowerType GetTowerType()
        {
            return TowerType.HOUSE;
        }
    }
}
