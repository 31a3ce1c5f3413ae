/*
 * Editor spawn point that labels itself with its id and decides which towers get a path from it.
 */
using UnityEngine;

namespace Battle.Tower.MapEditor
{
	public class SpawnInitializeComponent : BaseTowerInitializeComponent
	{
		[SerializeField]
		private TextMesh _text;

		public bool createPathManually;

		public SpawnPointTag pointTag;

		public TowerInitializerComponent[] targetTowers;

		public override void UpdatesTowersArray(byte id, TowerInitializerComponent[] towers)
		{
			base.UpdatesTowersArray(id, towers);
			if (_text != null)
			{
				_text.text = id.ToString();
			}
		}

		protected override void UpdateGOName()
		{
			base.gameObject.name = "(" + towerID + ") SpawnPoint " + pointTag;
		}

		public bool PavePathesToAllTowers()
		{
			// A null or empty target list means paths go to every tower.
			return targetTowers == null || targetTowers.Length == 0;
		}

		public bool PaveThePathToTarget(TowerInitializerComponent targetTower)
		{
			if (PavePathesToAllTowers())
			{
				return true;
			}
			for (int i = 0; i < targetTowers.Length; i++)
			{
				// Null entries are skipped, and a match uses Equals on the given tower.
				if (targetTowers[i] != null && targetTowers[i].Equals(targetTower))
				{
					return true;
				}
			}
			return false;
		}
	}
}
