/*
 * Builds a small level by hand in edit mode, runs the level prefab's path building, pathfinding
 * and length steps, writes it as XML under Assets/Resources/Data/LevelsXML and reads the file back
 * to check towers, spawns and paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Battle.Tower.MapEditor;
using UnityEngine;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The level editor in edit mode: paving the paths of a level and exporting it as XML.</summary>
    public class LevelEditorTests
    {
        /// <summary>
        /// Creates a named child object at the given world position and returns its new component
        /// of type T.
        /// </summary>
        private static T AddChild<T>(Transform parent, string name, Vector3 position) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = position;
            return go.AddComponent<T>();
        }

        [Fact]
        public void PathsArePavedWithinGroupsAndToSpawnsAndTheLevelExportsAsXml()
        {
            EngineLoop.Reset();
            // Edit mode for the prefab's editor calls; the flag is static, so finally puts play
            // mode back for the tests that follow.
            EngineLoop.IsPlaying = false;
            try
            {
                LevelDataPrefab level = new GameObject("SmallLevel").AddComponent<LevelDataPrefab>();
                Transform towers = new GameObject("Towers").transform;
                towers.SetParent(level.transform);
                TowerInitializerComponent a = AddChild<TowerInitializerComponent>(towers, "A", new Vector3(-1f, 0f, 0f));
                TowerInitializerComponent b = AddChild<TowerInitializerComponent>(towers, "B", new Vector3(1f, 0f, 0f));
                TowerInitializerComponent other = AddChild<TowerInitializerComponent>(towers, "Other", new Vector3(0f, 1f, 0f));
                a.element = ElementType.FIRE;
                a.count = 10;
                b.element = ElementType.DARK;
                b.towerType = TowerType.DEFENSIVE;
                b.level = 1;
                // Other is alone in group 1, while A and B keep their default group.
                other.towersGroup = 1;
                AddChild<SpawnInitializeComponent>(level.transform, "Spawn", new Vector3(0f, -1f, 0f));

                level.UpdateTowersDataPaths();
                string[] paths = level.transform.Find("Paths").GetComponentsInChildren<TowerPathCreater>().Select(p => p.gameObject.name).ToArray();
                // Only A and B share a group, so the one tower path is 0 - 1; the spawn takes ID 3
                // after the three towers and gets a path to each tower. Names are sorted because
                // child order is not what is checked.
                Assert.Equal(new[] { "0 - 1", "spawn path from i=3 - 0", "spawn path from i=3 - 1", "spawn path from i=3 - 2" }, paths.OrderBy(p => p).ToArray());
                // A and B hold the same path object, as A's second entry and B's first.
                Assert.Same(a.createdPaths[1], b.createdPaths[0]);

                level.UpdatePathsByPathfounder();
                level.UpdatePathsLength();
                // SerializeToXml writes here under the level object's name, so the folder must
                // exist first.
                string folder = Path.Combine(AppContext.BaseDirectory, "../../Assets/Resources/Data/LevelsXML");
                Directory.CreateDirectory(folder);
                level.SerializeToXml();

                XmlDocument xml = new XmlDocument();
                xml.Load(Path.Combine(folder, "SmallLevel.xml"));
                XmlNodeList towerNodes = xml.SelectNodes("/LevelData/Towers/Tower");
                Assert.Equal(3, towerNodes.Count);
                // Tower nodes follow the towers' order: node 1 is B with teamID 3, type 1 and
                // level 1; node 0 is A, with 10 soldiers and x written to three decimals.
                Assert.Equal("3", towerNodes[1].Attributes["teamID"].Value);
                Assert.Equal("1", towerNodes[1].Attributes["type"].Value);
                Assert.Equal("1", towerNodes[1].Attributes["level"].Value);
                Assert.Equal("10", towerNodes[0].Attributes["soldiersCount"].Value);
                Assert.Equal("-1.000", towerNodes[0].Attributes["x"].Value);
                // One tower path and three spawn paths.
                Assert.Equal(4, xml.SelectNodes("/LevelData/Paths/Path").Count);
                Assert.Equal("3", xml.SelectSingleNode("/LevelData/SpawnPoints/SpawnPoint").Attributes["id"].Value);

                XmlNode path = xml.SelectSingleNode("/LevelData/Paths/Path[@source='0']");
                Assert.Equal("1", path.Attributes["target"].Value);
                Vector3[] nodes = path.SelectNodes("Nodes/Node").Cast<XmlNode>()
                    .Select(n => new Vector3(float.Parse(n.Attributes["x"].Value), float.Parse(n.Attributes["y"].Value), 0f)).ToArray();
                // More than two nodes: pathfinding added points between the two towers.
                Assert.True(nodes.Length > 2);
                float length = 0f;
                for (int i = 1; i < nodes.Length; i++)
                {
                    length += Vector3.Distance(nodes[i - 1], nodes[i]);
                }
                // The length attribute must equal the sum of node-to-node distances to two decimal
                // places.
                Assert.Equal(length, float.Parse(path.Attributes["length"].Value), 2);

                // a spawn whose path is drawn by hand has no target tower: its path goes to no tower (100)
                AddChild<SpawnInitializeComponent>(level.transform, "Manual", new Vector3(0f, -2f, 0f)).createPathManually = true;
                level.UpdateTowersDataPaths();
                // The manual spawn takes the next ID, 4.
                Assert.Contains(level.GetSquadPathData(), p => p.pathDirection.sourceTowerID == 4 && p.pathDirection.targetTowerID == 100);
            }
            finally
            {
                EngineLoop.IsPlaying = true;
            }
        }
    }
}
