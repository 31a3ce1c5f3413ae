/*
 * Keeps an editor-built level in the scene hierarchy and turns it into game data. Tower and spawn
 * components are looked up under this object on every call, and path objects live under a "Paths"
 * child. The level is exported either as an XML file or through the ILevelData getters.
 * UpdateTowersDataPaths hands out index-based IDs, files each path into its source's createdPaths
 * slot for its target's ID, moves broken paths under "WrongPaths" and creates missing ones.
 * SerializeToXml and GetSquadPathData read whatever IDs and nodes the path children hold at that
 * moment, so they reflect the last rebuild.
 */
using Battle.InitializeData;
using Battle.Tower.MapEditor;
using Battle.Squad;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Reflection;

/// <summary>
/// Lets this component's Unity callbacks run outside Play mode; the editing methods below also
/// return early on their own while the application is playing.
/// </summary>
[ExecuteInEditMode]
public class LevelDataPrefab : CachedTransform, ILevelData
{
    /// <summary>
    /// Cache of the tower components found by the last GetInitializeTowersData call; each lookup
    /// overwrites it.
    /// </summary>
    private TowerInitializerComponent[] _towers;

    /// <summary>
    /// Written into the XML as its integer enum value.
    /// </summary>
    public BattleType battleType;

    /// <summary>
    /// Default tower prefab, loaded from Resources the first time CreateDefaultInitComponent needs
    /// it and reused after that.
    /// </summary>
    private TowerInitializerComponent _towerInitPrefab;
    /// <summary>
    /// Icon prefab, loaded from Resources the first time CreatePreviewIcons needs it and reused
    /// after that.
    /// </summary>
    private TowerPreviewIcon _previewIconPrefab;
    /// <summary>
    /// The "Towers" child that new default towers are parented to; it is found or created on first
    /// use.
    /// </summary>
    private Transform _towerContainer;
    /// <summary>
    /// Passed to each path's UpdatePathByPathfounderA when UpdatePathsByPathfounder reruns
    /// pathfinding.
    /// </summary>
    public bool useSecondPathFind = true;
    [HideInInspector]
    public bool pathsVisible = true;

    /// <summary>
    /// After refreshing IDs, works in three passes: validate existing paths, pave tower-to-tower
    /// paths within each group, then pave spawn paths. Existing path objects are reused through the
    /// createdPaths slots, so tower paths already in place are not recreated.
    /// </summary>
    public void UpdateTowersDataPaths()
    {
        if (Application.isPlaying)
            return;

        TowerInitializerComponent[] towers = GetInitializeTowersData();
        SpawnInitializeComponent[] spawns = GetSpawnComponents();

        // Towers get indexes 0..n-1 in hierarchy order, and each call also receives the full tower
        // array.
        for (byte i = 0; i < towers.Length; i++)
            towers[i].UpdatesTowersArray(i, towers);

        // Spawn indexes continue after the towers, so they never collide with tower indexes: with
        // 4 towers, spawns get 4, 5 and so on.
        int firstSpawnID = towers.Length;
        for (byte i = 0; i < spawns.Length; i++)
            spawns[i].UpdatesTowersArray((byte)(firstSpawnID + i), towers);

        // Both containers are created on demand so that later lookups by name find them.
        Transform pathContainer = cachedTransform.FindChild("Paths");
        if (pathContainer == null)
        {
            pathContainer = new GameObject("Paths").transform;
            pathContainer.SetParent(cachedTransform);
        }

        Transform badPathContainer = cachedTransform.FindChild("WrongPaths");
        if (badPathContainer == null)
        {
            badPathContainer = new GameObject("WrongPaths").transform;
            badPathContainer.SetParent(cachedTransform);
        }

        TowerPathCreater[] paths = pathContainer.GetComponentsInChildren<TowerPathCreater>();

        //check links
        //destory wrong path components
        foreach (TowerPathCreater path in paths)
        {
            // A path is set aside when an end is missing, when it leads back to its own source, or
            // when its ends lie in different tower groups. It is moved rather than deleted, and
            // because it leaves "Paths" it is no longer serialized.
            if (path.sourceTower == null || path.targetTower == null || path.sourceTower == path.targetTower || path.sourceTower.towersGroup != path.targetTower.towersGroup)
                path.cachedTransform.SetParent(badPathContainer);
            else
            {
                // Each valid path is filed in the source's slot for the target ID, which is how
                // the paving pass below recognises pairs that already have a path.
                path.sourceTower.createdPaths[path.targetTower.towerID] = path;
                // Names are rebuilt from the current IDs on every call, so renumbered towers show
                // in the names, e.g. "2 - 5" or "2 - 5 unique".
                if (path.sourceTower is SpawnInitializeComponent)
                    path.gameObject.name = "spawn path from i=" + path.sourceTower.towerID + " - " + path.targetTower.towerID;
                else
                {
                    path.gameObject.name = path.sourceTower.towerID + " - " + path.targetTower.towerID;
                    // A non-unique tower path also fills the target's slot for the source, so one
                    // object serves both directions; a unique path covers only source to target.
                    if (path.uniquePath)
                        path.gameObject.name += " unique";
                    else
                        path.targetTower.createdPaths[path.sourceTower.towerID] = path;
                }
            }
        }

        //pave needed paths
        for (int i = 0; i < towers.Length; i++)
        {
            TowerPathCreater[] towerPaths = towers[i].createdPaths;
            for (int j = 0; j < towerPaths.Length; j++)
            {
                // Skips a tower's own slot and any tower in another group; j is the target's index
                // in the towers array.
                if (i == j || towers[i].towersGroup != towers[j].towersGroup)
                    continue;

                TowerPathCreater tpath = towerPaths[j];
                // An empty slot means there is no path yet, so a new one is created from tower i
                // to tower j under "Paths".
                if (tpath == null)
                {
                    tpath = new GameObject(towers[i].towerID + " - " + j).AddComponent<TowerPathCreater>();
                    tpath.cachedTransform.SetParent(pathContainer);
                    tpath.Initialize(towers[i], towers[j]);
                    towerPaths[j] = tpath;

                    // If the reverse slot is empty, the new path is shared both ways; if the other
                    // tower already has its own path back, this one is marked one-way. Example:
                    // towers 0 and 1 with no paths built: at i=0, j=1 the method creates "0 - 1"
                    // and fills towers[1] slot 0, so at i=1, j=0 the slot is taken and nothing new
                    // is made.
                    if (towers[j].createdPaths[i] == null)
                        towers[j].createdPaths[i] = tpath;
                    else
                    {
                        tpath.uniquePath = true;
                        tpath.gameObject.name += " unique";
                    }
                }
            }
        }

        //if spawn create path option check and pave needed paths
        for (int i = 0; i < spawns.Length; i++)
        {
            // A spawn set to manual paths gets a path object with no target, named NOT_INIT_ plus
            // its ID, and no automatic paths. A new object of this kind is added each time this
            // method runs.
            if (spawns[i].createPathManually)
            {
                TowerPathCreater tpath = new GameObject("NOT_INIT_" + spawns[i].towerID).AddComponent<TowerPathCreater>();
                tpath.cachedTransform.SetParent(pathContainer);
                tpath.Initialize(spawns[i], null);
                tpath.uniquePath = true;
                continue;
            }

            TowerPathCreater[] towerPaths = spawns[i].createdPaths;
            for (int j = 0; j < towerPaths.Length; j++)
            {
                // A path to tower j is paved in two cases: the spawn paves to all towers and j is
                // in a different group, or PaveThePathToTarget accepts j. In every other case the
                // slot is skipped.
                bool pathInAnyGroup = spawns[i].PavePathesToAllTowers() && !(spawns[i].towersGroup == towers[j].towersGroup);

                if (!pathInAnyGroup && !spawns[i].PaveThePathToTarget(towers[j]))
                    continue;

                TowerPathCreater tpath = towerPaths[j];
                // Spawn paths are always one-way and are stored only in the spawn's own slots.
                if (tpath == null)
                {
                    tpath = new GameObject("spawn path from i=" + spawns[i].towerID + " - " + j).AddComponent<TowerPathCreater>();
                    tpath.cachedTransform.SetParent(pathContainer);
                    tpath.Initialize(spawns[i], towers[j]);
                    tpath.uniquePath = true;
                    towerPaths[j] = tpath;
                }
            }
        }
    }

    /// <summary>
    /// Builds a new "MapPreview" object at the scene root, with a copy of the background raised to
    /// y = 1 and one icon per tower at that tower's position; each call adds another preview. At
    /// the end only the icons container is moved onto "HiddenForCameraLayer", not the background
    /// copy.
    /// </summary>
    public void CreatePreviewIcons()
    {
        TowerInitializerComponent[] towers = GetInitializeTowersData();

        GameObject container = new GameObject("MapPreview");

        BackgroundMapComponent mapBg = GetComponentInChildren<BackgroundMapComponent>();
        if (mapBg != null)
        {
            mapBg = MonoBehaviour.Instantiate<BackgroundMapComponent>(mapBg, Vector3.up, Quaternion.identity);
            mapBg.transform.SetParent(container.transform);
        }

        GameObject previewContainer = new GameObject("TowerPreviewIcons");
        previewContainer.transform.SetParent(container.transform);

        Transform iconsContainer = previewContainer.transform;
        foreach (Transform child in iconsContainer)
            GameObject.Destroy(child);

        // If the prefab can't be loaded, no icons are made, but the layer is still applied to the
        // empty container.
        if (_previewIconPrefab == null)
            _previewIconPrefab = Resources.Load<TowerPreviewIcon>("PrefabsForEditor/TowerPreviewIcon");

        if (_previewIconPrefab != null)
        {
            for (int i = 0; i < towers.Length; i++)
            {
                TowerInitializerComponent tower = towers[i];


                TowerPreviewIcon towerIcon = MonoBehaviour.Instantiate<TowerPreviewIcon>(_previewIconPrefab, tower.cachedTransform.position, Quaternion.identity);
                // Each icon shows only the tower's element and type.
                towerIcon.Initialize(tower.element, tower.towerType);
                towerIcon.transform.SetParent(iconsContainer, true);
            }
        }

        Utils.TransformUtils.SetLayerRecursively(previewContainer, LayerMask.NameToLayer("HiddenForCameraLayer"));
    }

    /// <summary>
    /// Returns spawn points in hierarchy order; this is the order UpdateTowersDataPaths uses when
    /// it offsets their IDs.
    /// </summary>
    public SpawnInitializeComponent[] GetSpawnComponents()
    {
        return GetComponentsInChildren<SpawnInitializeComponent>();
    }

    /// <summary>
    /// Writes the sections BattleType, MapID, Towers, Paths and SpawnPoints in that order, into a
    /// file named after this object. If no "Paths" child exists, the method returns before saving,
    /// so no file is written.
    /// </summary>
    public void SerializeToXml()
    {
        BackgroundMapComponent background = GetComponentInChildren<BackgroundMapComponent>();
        // -1 marks a level that has no background component.
        short backgroundID = -1;
        if (background != null)
            backgroundID = background.backgroundMapID;

        XmlDocument xmlDoc = new XmlDocument();
        XmlElement rootNode = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("LevelData"));

        XmlNode btNode = rootNode.AppendChild(xmlDoc.CreateElement("BattleType"));
        btNode.InnerText = ((int)battleType).ToString();

        XmlNode mapIDNode = rootNode.AppendChild(xmlDoc.CreateElement("MapID"));
        mapIDNode.InnerText = backgroundID.ToString();

        XmlElement towersNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Towers"));

        TowerInitializerComponent[] towersData = GetInitializeTowersData();
        if (towersData == null)
        {
            Debug.LogWarning("TowersArray is null");
            return;
        }

        foreach (TowerInitializerComponent towerData in towersData)
        {
            XmlElement towerNode = (XmlElement)towersNode.AppendChild(xmlDoc.CreateElement("Tower"));
            // The team ID is the element's enum value, the same mapping GetElementByID reverses.
            towerNode.SetAttribute("teamID", ((int)towerData.element).ToString());
            towerNode.SetAttribute("type", ((int)towerData.towerType).ToString());
            towerNode.SetAttribute("level", towerData.level.ToString());
            towerNode.SetAttribute("soldiersCount", towerData.count.ToString());
            // Only x and y are stored, rounded to three decimals (12.34567 becomes "12.346"); z is
            // dropped.
            towerNode.SetAttribute("x", towerData.cachedTransform.position.x.ToString("f3"));
            towerNode.SetAttribute("y", towerData.cachedTransform.position.y.ToString("f3"));
        }

        XmlElement pathsNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Paths"));

        Transform pathsContainer = cachedTransform.FindChild("Paths");
        if (pathsContainer == null)
        {
            Debug.LogWarning("Paths not found");
            return;
        }
        TowerPathCreater[] paths = pathsContainer.GetComponentsInChildren<TowerPathCreater>();

        foreach (TowerPathCreater path in paths)
        {
            XmlElement pathNode = (XmlElement)pathsNode.AppendChild(xmlDoc.CreateElement("Path"));
            pathNode.SetAttribute("source", path.sourceTower.towerID.ToString());

            // Paths without a target tower, such as manual spawn paths, fall back to the ID stored
            // on the path itself.
            byte targetID = path.targetTowerID;

            if (path.targetTower != null)
                targetID = path.targetTower.towerID;

            pathNode.SetAttribute("target", targetID.ToString());
            // bool.ToString writes "True" or "False".
            pathNode.SetAttribute("isUnique", path.uniquePath.ToString());

            pathNode.SetAttribute("length", path.pathLength.ToString());
            XmlElement nodesNode = (XmlElement)pathNode.AppendChild(xmlDoc.CreateElement("Nodes"));
            List<Vector3> nodes = path.nodes;
            // The count is written before the nodes so a reader can size its list first.
            nodesNode.SetAttribute("count", nodes.Count.ToString());
            foreach (Vector3 node in nodes)
            {
                XmlElement nodeNode = (XmlElement)nodesNode.AppendChild(xmlDoc.CreateElement("Node"));
                nodeNode.SetAttribute("x", node.x.ToString("f3"));
                nodeNode.SetAttribute("y", node.y.ToString("f3"));
            }
        }

        SpawnInitializeComponent[] spawns = GetComponentsInChildren<SpawnInitializeComponent>();
        if (spawns != null && spawns.Length > 0)
        {

            XmlElement spawnsNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("SpawnPoints"));
            for (int i = 0; i < spawns.Length; i++)
            {
                SpawnInitializeComponent spawn = spawns[i];
                XmlElement spawnNode = (XmlElement)spawnsNode.AppendChild(xmlDoc.CreateElement("SpawnPoint"));
                // These spawn IDs are the ones assigned after the tower IDs, so they match the
                // path source IDs written above.
                spawnNode.SetAttribute("id", spawn.towerID.ToString());
                spawnNode.SetAttribute("tag", ((int)spawn.pointTag).ToString());
            }
        }


        // Получаем path dll-ки
        string codeBasePath = Assembly.GetExecutingAssembly().CodeBase;
        // CodeBase is a file URI; UriBuilder.Path keeps escapes such as %20, which
        // UnescapeDataString turns back into spaces.
        System.UriBuilder uri = new System.UriBuilder(codeBasePath);
        string strPath = System.Uri.UnescapeDataString(uri.Path);


        // Goes up two folders from the assembly's directory: an assembly in
        // Proj/Library/ScriptAssemblies resolves to Proj/Assets/Resources/Data/LevelsXML/. The
        // trailing slash keeps a separator before the file name appended next.
        string assetsPath = Path.GetFullPath(new System.Uri(Path.Combine(Path.GetDirectoryName(strPath), "../../Assets/Resources/Data/LevelsXML/")).LocalPath);
        xmlDoc.Save(assetsPath + name + ".xml");
        Debug.Log(assetsPath + " save xml");
    }

    /// <summary>
    /// Player IDs map straight onto element enum values with no range check, e.g. ID 2 gives the
    /// element whose value is 2.
    /// </summary>
    public ElementType GetElementByID(byte playerID)
    {
        return (ElementType)playerID;
    }

    /// <summary>
    /// Works only in the editor; a level without a "Paths" child is left alone.
    /// </summary>
    public void UpdatePathsLength()
    {
        if (Application.isPlaying)
            return;

        TowerPathCreater[] paths = FindAllCreatedPaths();
        if (paths == null)
            return;

        for (int i = 0; i < paths.Length; i++)
            paths[i].UpdatePathLength();
    }

    /// <summary>
    /// Each path reruns its pathfinder, with useSecondPathFind choosing the variant.
    /// </summary>
    public void UpdatePathsByPathfounder()
    {
        if (Application.isPlaying)
            return;

        TowerPathCreater[] paths = FindAllCreatedPaths();
        if (paths == null)
            return;

        for (int i = 0; i < paths.Length; i++)
            paths[i].UpdatePathByPathfounderA(useSecondPathFind);
    }

    /// <summary>
    /// The flag is stored even when there are no paths; null paths and paths without a Seeker are
    /// skipped.
    /// </summary>
    public void SetVisibleSeekersGizmos(bool value)
    {
        if (Application.isPlaying)
            return;

		pathsVisible = value;

        TowerPathCreater[] paths = FindAllCreatedPaths();
        if (paths == null)
            return;

        for (int i = 0; i < paths.Length; i++)
        {
            Seeker seeker = null;
            if (paths[i] != null)
                seeker = paths[i].GetComponent<Seeker>();
            if (seeker != null)
                seeker.drawGizmos = value;
        }
    }

    /// <summary>
    /// Adds one default tower under the "Towers" child at (0, 0.5, 0); nothing happens if the
    /// prefab isn't found in Resources.
    /// </summary>
    public void CreateDefaultInitComponent()
    {
        if (Application.isPlaying)
            return;

        if (_towerInitPrefab == null)
            _towerInitPrefab = Resources.Load<TowerInitializerComponent>("PrefabsForEditor/DefaultInitTowerComponent");

        if (_towerInitPrefab != null)
        {
            if (_towerContainer == null)
            {
                _towerContainer = cachedTransform.FindChild("Towers");
                if (_towerContainer == null)
                {
                    _towerContainer = new GameObject("Towers").transform;
                    _towerContainer.SetParent(cachedTransform);
                }
            }

            GameObject towerInit = GameObject.Instantiate<GameObject>(_towerInitPrefab.gameObject, 0.5f * Vector3.up, Quaternion.identity);
            towerInit.transform.SetParent(_towerContainer);
        }
    }

    /// <summary>
    /// Builds runtime init data for each tower in hierarchy order;
    /// TowerInitializeData.ConstructDefaultData fills in the defaults from type and level.
    /// </summary>
    public TowerInitializeData[] GetTowersInitializeData()
    {
        TowerInitializerComponent[] towers = GetInitializeTowersData();
        TowerInitializeData[] initArray = new TowerInitializeData[towers.Length];

        for (int i = 0; i < towers.Length; i++)
        {
            // The two-argument Vector3 sets z to 0, so the tower's editor height is dropped.
            Vector3 towerPosition = new Vector3(towers[i].cachedTransform.position.x, towers[i].cachedTransform.position.y);
            TowerInitializeData towerData = TowerInitializeData.ConstructDefaultData
                                                                            (
                                                                                towers[i].towerID,
                                                                                towerPosition,
                                                                                towers[i].towerType,
                                                                                (byte)towers[i].element,
                                                                                towers[i].count,
                                                                                towers[i].level
                                                                            );
            
            initArray[i] = towerData;
        }

        return initArray;
    }

    /// <summary>
    /// Returns null, not an empty array, when there is no "Paths" child. Otherwise it returns one
    /// entry per path child, with the same target fallback as SerializeToXml.
    /// </summary>
    public SquadPathData[] GetSquadPathData()
    {
        Transform pathContainer = cachedTransform.FindChild("Paths");
        if (pathContainer == null)
        {
            return null;
        }

        TowerPathCreater[] paths = pathContainer.GetComponentsInChildren<TowerPathCreater>();
        SquadPathData[] result = new SquadPathData[paths.Length];

        for (int i = 0; i < paths.Length; i++)
        {
            TowerPathCreater path = paths[i];

            byte source = path.sourceTower.towerID;
            byte target = path.targetTower != null ? path.targetTower.towerID : path.targetTowerID;
            bool unique = path.uniquePath;
            float length = path.pathLength;
            // ToArray copies the node list, so later edits to the path don't change the returned
            // data.
            Vector3[] nodesArray = path.nodes.ToArray();

            result[i] = new SquadPathData(source, target, unique, length, nodesArray);
        }

        return result;
    }

    public short GetBackgroundMapID()
    {
        return 0x00;
    }

    /// <summary>
    /// Shared lookup for the three bulk path updates; null means the "Paths" child is missing.
    /// </summary>
    private TowerPathCreater[] FindAllCreatedPaths()
    {
        Transform pathContainer = cachedTransform.FindChild("Paths");
        if (pathContainer == null)
            return null;

        return pathContainer.GetComponentsInChildren<TowerPathCreater>();
    }

    /// <summary>
    /// Also overwrites the _towers cache.
    /// </summary>
    private TowerInitializerComponent[] GetInitializeTowersData()
    {
        _towers = GetComponentsInChildren<TowerInitializerComponent>();
        return _towers;
    }
}
