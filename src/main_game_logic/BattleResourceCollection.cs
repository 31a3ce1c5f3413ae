/*
 * Holds inspector-assigned prefab references for setting up a battle: the house, defensive and
 * altar tower prefabs, each paired with an array of customization components, plus tower
 * interface, rune emergence and result and skill tree UI prefabs. It contains no logic of its own.
 */
using UnityEngine;
using Battle.Runes;

namespace Battle
{
	class BattleResourceCollection : MonoBehaviour
	{
		[Header("HousePrefabs")]
		public HouseTower housePrefab;
		public TowerCustomizeComponent[] houseCustomizes;

		[Header("DefensivePrefabs")]
		public DefensiveTower defensivePrefab;
		public DefenciveTowerCustomize[] defenciveCustomizes;

		[Header("AltarPrefabs")]
		public AltarTower altarPrefab;
		public TowerCustomizeComponent[] altarCustomizes;

		[Header("TowerInterfaces")]
		public TowerEffectComponent towerEffectComponentPrefab;
		public TransformButtons transformButtonsPrefab;
		public TowerPowerCloud powerCloudPrefab;

		[Space()]
		public EmergenceRuneComponent emergenceRuneComponent;

		[Space()]
		[Header("UI prefabs")]
		public BattleResultUI battleResultUIPrefab;
		public SkillTree.SkillTreePreviewUI skillTreePreviewUI;
	}
}
