/*
 * Holds a tower's starting state for a battle, either read from a server byte array or built
 * locally with default values. WrapFromByteArray reads the tower type from the first byte and
 * picks the subclass, whose constructor passes the bytes to its own wrap. ConstructDefaultData
 * instead picks the subclass from a TowerType and fills capacity, price and radius from the tower
 * classes' per-level tables. Effect lists, when present, are read by the shared
 * TryDeserializeEffects.
 */
using MyNetwork;
using MyNetwork.BattleMessage;
using UnityEngine;
using Utils;

namespace Battle.InitializeData
{
    public abstract class TowerInitializeData : IServerMessage
    {
        public byte towerID;
        public byte playerID;//Player
        public Vector3 position;
        public float soldiersCount;
        public int level;

        /// <summary>
        /// Set by the subclass setters or read from the wire; stays 0 when neither sets it.
        /// </summary>
        public float towerMaxCapacity;
        public float towerNextLevelPrice;

        public TowerEffect[] towerEffects;

        /// <summary>
        /// All parsing is left to the subclass's wrap, which runs before the subclass constructor
        /// body.
        /// </summary>
        public TowerInitializeData(byte[] serializeArray)
        {
            wrap(serializeArray);
        }

        public TowerInitializeData(byte id, byte playerID, Vector3 towerPosition, float soldiersCount, int towerLevel)
        {
            this.towerID = id;
            this.playerID = playerID;
            this.level = towerLevel;
            this.soldiersCount = soldiersCount;
            this.position = towerPosition;
        }

        public static TowerInitializeData WrapFromByteArray(byte[] array)
        {
            if (array == null)
                return null;

            // Only HOUSE, DEFENSIVE and ALTAR are recognised; any other type byte, SPECIAL
            // included, gives null.
            TowerType type = (TowerType)array[0];

            switch (type)
            {
                case TowerType.HOUSE: return new HouseInitializeData(array);
                case TowerType.DEFENSIVE: return new DefensiveInitializeData(array);
                case TowerType.ALTAR: return new AltarInitializeData(array);
            }

            return null;
        }

        /// <summary>
        /// Forwards the tower's UniqueID, position and type to the overload below.
        /// </summary>
        public static TowerInitializeData ConstructDefaultData(BaseTower tower,  byte playerID, float soldiersCount, int level)
        {
            return ConstructDefaultData(tower.UniqueID, tower.cachedTransform.position,tower.GetTowerType(),playerID,soldiersCount,level);
        }

        public static TowerInitializeData ConstructDefaultData(byte id, Vector3 position, TowerType type, byte playerID, float soldiersCount, int level)
        {
            if (type == TowerType.HOUSE)
            {
                HouseInitializeData data = new HouseInitializeData(id, playerID, position, soldiersCount, level);
                // The level indexes the static per-level tables, so it has to be a valid index
                // into them.
                data.SetHouseValues(HouseTower.MAX_CAPACITY[level], HouseTower.LEVEL_UP_PRICE[level]);
                return data;
            }
            else if (type == TowerType.DEFENSIVE)
            {
                DefensiveInitializeData data = new DefensiveInitializeData(id, playerID, position, soldiersCount, level);
                // Defensive towers start with a max capacity of 0; altars get 0 for both capacity
                // and rune progress.
                data.SetDefensiveValues(0f, DefensiveTower.LEVEL_UP_PRICE[level], DefensiveTower.DEFAULT_RADIUS[level]);
                return data;
            }
            else if (type == TowerType.ALTAR)
            {
                AltarInitializeData data = new AltarInitializeData(id, playerID, position, soldiersCount, level);
                data.SetAltarValues(0f, 0f);
                return data;
            }

            // Other tower types have no default data and give null.
            return null;
        }

        /// <summary>
        /// Expects a 2-byte count followed by 5 bytes per effect (a 1-byte type and a 4-byte
        /// float), so a count of 3 needs 2 + 15 = 17 bytes. An array shorter than 2 bytes leaves
        /// towerEffects as it was.
        /// </summary>
        protected void TryDeserializeEffects(byte[] bytesArray)
        {
            if (bytesArray == null || bytesArray.Length < 2)
                return;

            BigEndianByteBuffer effectReader = new BigEndianByteBuffer(bytesArray);
            //2 byte effects count, 5 byte effect info
            towerEffects = new TowerEffect[effectReader.ReadShort()];

            for (int i = 0; i < towerEffects.Length; i++)
                towerEffects[i] = new TowerEffect((TowerEffectType)effectReader.ReadByte(), effectReader.ReadFloat());
        }

        internal abstract TowerType GetTowerType();

        public abstract void wrap(byte[] b);
    }
}
