/*
 * Shared editor data for map points: group, id, element, the list of towers and one path slot per
 * tower.
 */
using UnityEngine;

namespace Battle.Tower.MapEditor
{
	public abstract class BaseTowerInitializeComponent : CachedTransform
	{
		public int towersGroup;

		public byte towerID;

		public ElementType element;

		[HideInInspector]
		public TowerInitializerComponent[] towerComponents;

		[HideInInspector]
		public TowerPathCreater[] createdPaths;

		public virtual void UpdatesTowersArray(byte id, TowerInitializerComponent[] towers)
		{
			towerID = id;
			if (towers != null)
			{
				// The id is stored even when towers is null, but the arrays and the name only
				// change when it is not null. Reallocating here drops any earlier paths.
				towerComponents = towers;
				createdPaths = new TowerPathCreater[towers.Length];
				UpdateGOName();
			}
		}

		public virtual Vector3 GetStartPathPosition()
		{
			return cachedTransform.position;
		}

		protected abstract void UpdateGOName();
	}
}
