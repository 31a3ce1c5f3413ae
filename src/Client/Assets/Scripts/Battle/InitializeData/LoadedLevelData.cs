/*
 * Holds level setup data assigned through its public fields: the background map ID, the squad
 * paths and the tower setup data. Its getters hand back those same references.
 */
using MyNetwork.BattleMessage;
using UnityEngine;
using MyNetwork;
using Utils;

namespace Battle.InitializeData
{
    public class LoadedLevelData : ILevelData
    {
        public short mapID;
        public SquadPathData[] paths;
        public TowerInitializeData[] towersData;

        public LoadedLevelData()
        {

        }

        /// <summary>
        /// The level counts as loaded once both arrays are set; mapID is not checked, so a zero map
        /// ID still passes.
        /// </summary>
        public bool IsLoaded()
        {
            return paths != null && towersData != null;
        }

        public short GetBackgroundMapID()
        {
            return mapID;
        }

        public SquadPathData[] GetSquadPathData()
        {
            return paths;
        }

        public TowerInitializeData[] GetTowersInitializeData()
        {
            return towersData;
        }
    }
}
