/*
 * Process-wide singleton that carries battle setup across the scene change to the battle scene.
 * Each Start method records the battle location, switches to the BATTLE scene and logs an
 * analytics event when a network manager exists. The network handler assembles replay parts into
 * replayData, which a replay action source later takes and clears. The constructor also loads the
 * back map collection used to instantiate background maps by ID.
 */
using Battle.InitializeData;
using UnityEngine;

public class BattleManager
{
    private static BattleManager instance;

    public BattleLocation location { get; private set; }
    public int selectedTutorialIndex = -1;
    public long lastOnlineBattleID;

    public Battle.Controller.BattleController ActiveBattle { get; set; }

    public ReplayData replayData;

    private BattleManager()
    {
        // The handler is subscribed only if a network manager exists when Instance is first read.
        // Otherwise replay parts are never collected by this object.
        if (MyNetwork.NetworkManager.Instance != null) MyNetwork.NetworkManager.Instance.OnHandleServerMessage += OnHandleNetMsg;

        _backMapCollection = Resources.Load<BackMapCollection>("BACK_MAP_COLLECTION");
    }

    /// <summary>
    /// Start tutorial battle with selected tutorial index
    /// </summary>
    public void StartTutorialBattle(int index)
    {
        selectedTutorialIndex = index;
        // Location is set before ChangeScene is called, so the value is in place when the battle
        // scene starts.
        location = BattleLocation.LOCAL;
        GameManager.Instance.ChangeScene(GameScene.BATTLE);
        if (MyNetwork.NetworkManager.Instance != null) MyNetwork.NetworkManager.Instance.LogEventGoogleAnalitics("BattleEvent", "StartBattle", "TutorialLevel" + index, 0);
    }


    public void StartRealtimeBattle()
    {
        location = BattleLocation.REALTIME;
        GameManager.Instance.ChangeScene(GameScene.BATTLE);
        if (MyNetwork.NetworkManager.Instance != null) MyNetwork.NetworkManager.Instance.LogEventGoogleAnalitics("BattleEvent", "StartBattle", "RealtimeBattle", 0);
    }


    public void StartReplayBattle()
    {
        location = BattleLocation.REPLAY;
        GameManager.Instance.ChangeScene(GameScene.BATTLE);
        if (MyNetwork.NetworkManager.Instance != null) MyNetwork.NetworkManager.Instance.LogEventGoogleAnalitics("BattleEvent", "StartBattle", "LoadingReplay", 0);
    }


    /// <summary>
    /// Get back map by id
    /// </summary>
    public BackgroundMapComponent InstanceBackMapByID(short id)
    {
        // Returns null when the "BACK_MAP_COLLECTION" asset failed to load or the ID has no map.
        if (_backMapCollection == null)
            return null;

        var component = _backMapCollection.GetByMapID(id);
        if (component != null)
        {
            return UnityEngine.Object.Instantiate(component);
        }
        else return null;
    }



    private static object objectlock = new object();

    private BackMapCollection _backMapCollection;

    public static BattleManager Instance
    {
        get
        {
            lock (objectlock)
            {
                if (instance == null)
                    instance = new BattleManager();

                return instance;
            }
        }
    }

    private void OnHandleNetMsg(MyNetwork.IServerMessage message)
    {
        if (message is MyNetwork.ServerMessage.LoadReplayDataPart)
        {
            var data = message as MyNetwork.ServerMessage.LoadReplayDataPart;
            // A part from a different battle discards the partial replay and starts a new one
            // sized by that battle's total packet count.
            if (replayData == null || replayData.battleID != data.battleID)
            {
                replayData = new ReplayData(data.battleID, data.totalPacketCount);
            }
            // Parts are stored by their packet number, so a replay counts as complete only once
            // ReplayData reports that every expected part has arrived.
            replayData.AddReplayPart(data.currentPacketNumber, data.packetsArray);
            DebugManager.Log(string.Format("[{0}] loaded part of replay packets {1}/{2}", data.packetsArray.Length, data.currentPacketNumber, data.totalPacketCount));
        }
    }
}
