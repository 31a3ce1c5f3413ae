/*
 * Editor marker for a tower that names its GameObject after its settings, for example "(3) HOUSE -
 * <element>: 2, 10".
 */
using UnityEngine;

namespace Battle.Tower.MapEditor
{
	[ExecuteInEditMode]
	public class TowerInitializerComponent : BaseTowerInitializeComponent
	{
		public TowerType towerType;

		public int count;

		public int level;

		public BaseTower createdTower;

		protected override void UpdateGOName()
		{
			base.gameObject.name = "(" + towerID + ") " + towerType.ToString() + " - " + element.ToString() + ": " + level.ToString() + ", " + count;
		}

		public override Vector3 GetStartPathPosition()
		{
			if (towerType == TowerType.HOUSE || towerType == TowerType.DEFENSIVE)
			{
				// House and defensive towers start their paths 0.025 units below their position.
				return cachedTransform.position + 0.025f * Vector3.down;
			}
			return base.GetStartPathPosition();
		}
	}
}
