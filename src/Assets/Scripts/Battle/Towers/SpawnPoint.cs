/*
 * Runtime spawn point. On construction it looks up a path to every battle tower and keeps the
 * paths indexed alongside the tower array for later nearest-enemy queries.
 */
using Battle.Controller;

namespace Battle.Tower
{
	internal class SpawnPoint
	{
		public byte spawnerID;

		public BattleController _battle;

		public byte nearestTowerID;

		private BaseTower[] _towers;

		private TowerPath[] _pathes;

		private ElementType _element;

		public SpawnPoint(BattleController controller, byte id, ElementType element)
		{
			spawnerID = id;
			_battle = controller;
			_element = element;
			_towers = _battle.GetTowers();
			_pathes = new TowerPath[_towers.Length];
			float shortestLength = float.MaxValue;
			for (int i = 0; i < _towers.Length; i++)
			{
				TowerPath towerPath = _battle.FindPath(spawnerID, _towers[i].UniqueID);
				if (towerPath != null)
				{
					_pathes[i] = towerPath;
					if (towerPath.pathLength < shortestLength)
					{
						shortestLength = towerPath.pathLength;
						nearestTowerID = _towers[i].UniqueID;
					}
				}
			}
		}

		public BaseTower FindNearestEnemyTower()
		{
			BaseTower result = null;
			float shortestLength = float.MaxValue;
			for (int i = 0; i < _towers.Length; i++)
			{
				// Only towers of another element that have a path count, and the method returns
				// null when none qualify.
				if (_towers[i].Element != _element && _pathes[i] != null && _pathes[i].pathLength < shortestLength)
				{
					shortestLength = _pathes[i].pathLength;
					result = _towers[i];
				}
			}
			return result;
		}
	}
}
