/*
 * Lazily created singleton that builds battle objects from prefabs. It loads the
 * "BATTLE_RESOURCES" and "EFFECTS_COLLECTION" assets from Resources. Callers get a fresh instance
 * of a tower prefab chosen by TowerType. They can also get an element-specific customize prefab
 * chosen by TowerType and ElementType.
 */
using UnityEngine;

namespace Battle
{
    class BattleFactory
    {
        private static BattleFactory instance;
        private static object objectlock = new object();

        public static BattleFactory Instance
        {
            get
            {
                // The lock keeps concurrent first accesses from each constructing, and so each
                // loading resources for, a separate factory.
                lock (objectlock)
                {
                    if (instance == null) instance = new BattleFactory();

                    return instance;
                }
            }
        }

        public BattleResourceCollection resCollection;
        public EffectsCollectionComponent effectPrefabCollection;

        private BattleFactory()
        {
            resCollection = Resources.Load<BattleResourceCollection>("BATTLE_RESOURCES");
            effectPrefabCollection = Resources.Load<EffectsCollectionComponent>("EFFECTS_COLLECTION");
        }

        public BaseTower CreateTower(TowerType towerType)
        {
            GameObject created = null;
            switch (towerType)
            {
                case TowerType.HOUSE: created = resCollection.housePrefab.gameObject; break;
                case TowerType.DEFENSIVE: created = resCollection.defensivePrefab.gameObject; break;
                case TowerType.ALTAR: created = resCollection.altarPrefab.gameObject; break;
                // Unknown tower types yield null instead of an instance, so callers must check the
                // result.
                default: return null;
            }


            return GameObject.Instantiate(created).GetComponent<BaseTower>();
        }

        public TowerCustomizeComponent CreateTowerCustomize(TowerType type, ElementType towerElement)
        {
            GameObject customize = null;
            switch (type)
            {
                case TowerType.HOUSE:
                    {
                        // The element's integer value is the array index, so element 2 picks the
                        // third house customize. Each customize array must therefore have an entry
                        // for every element value.
                        customize = resCollection.houseCustomizes[(int)towerElement].gameObject;
                        break;
                    }
                case TowerType.ALTAR:
                    {
                        customize = resCollection.altarCustomizes[(int)towerElement].gameObject;
                        break;
                    }
                case TowerType.DEFENSIVE:
                    {
                        customize = resCollection.defenciveCustomizes[(int)towerElement].gameObject;
                        break;
                    }
            }

            // customize stays null when the type matches no case, and then no object is
            // instantiated.
            if (customize != null)
            {
                return GameObject.Instantiate(customize).GetComponent<TowerCustomizeComponent>();
            }
            else return null;
        }

    }
}
