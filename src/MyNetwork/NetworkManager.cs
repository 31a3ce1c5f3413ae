/*
 * Owns the game's single network connection and turns its raw byte stream into typed server
 * messages. Awake picks a WebSocket or a TCP/UDP connection by platform and fills two tables that
 * map message codes to the classes that parse them. Each frame, Update pumps the connection and
 * dispatches its connection events. While connected, it also sends a keep-alive ping about once a
 * second and drains received byte chunks through OnBytesReceives, which splits and joins them into
 * whole length-prefixed packets. PacketToServerMessage builds the matching message object,
 * OnHandleAnyMessage applies authentication and progress data to the player and campaign managers,
 * and each parsed message is then raised to subscribers.
 */
using MyNetwork.BattleMessage;
using MyNetwork.ClientMessage;
using MyNetwork.ServerMessage;
using PlayerData;
using ServerMessage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

namespace MyNetwork
{
    public class NetworkManager : MonoBehaviour
    {
        public delegate void OnNetworkEventDelegate(NetworkEvent netEvent);
        public event OnNetworkEventDelegate OnNetEvent;

        public delegate void OnHandleMessageDelegate(IServerMessage message);
        public event OnHandleMessageDelegate OnHandleServerMessage;

        /// <summary>
        /// Process-wide value copied from a successful AuthenticationResponce; it stays 0 until one
        /// arrives.
        /// </summary>
        public static int SESSION_KEY = 0;

        /// <summary>
        /// Assigned by the first instance to run Awake; any later instance removes its own
        /// component instead.
        /// </summary>
        public static NetworkManager Instance;

        /// <summary>
        /// Refreshed in Update only after the frame's events are dispatched, so inside
        /// OnNetworkEvent it still holds the previous frame's state.
        /// </summary>
        public bool IsConnectedToServer { get; private set; }

        public bool testAutoconnect = false;

        public bool isTryReconnectToServer = false;

        [SerializeField]
        private GoogleAnalyticsV4 _googleAnalitic;

        private INetworkConnection _currentConnection;

        /// <summary>
        /// Seconds since the last ping. After authentication it is set to 100, so the next frame's
        /// check exceeds 1 and a ping goes out at once.
        /// </summary>
        private float _sendClientStateTimer = 0;

        /// <summary>
        /// Maps the opcode read from bytes 6–7 of a packet to the class that parses it; filled once
        /// in Awake.
        /// </summary>
        private Dictionary<short, Type> _messageClasses;
        /// <summary>
        /// Maps the one-byte header code of a battle sub-message to its class, for WrapBattleMsg.
        /// </summary>
        private Dictionary<byte, Type> _battleMessagesClasses;

        private int _lastSocketState = -1;

        /// <summary>
        /// Bytes of an incomplete packet kept between calls to OnBytesReceives and placed in front
        /// of the next chunk.
        /// </summary>
        private byte[] _lastPacketRemainingBytes;

        /// <summary>
        /// For the TCP/UDP connection this only queues the message; it is written during the
        /// connection's next Update, and only if it is connected then.
        /// </summary>
        public void SendClientMessage(IClientMessage mess)
        {
            _currentConnection.SendMessage(mess);
        }
        

        /// <summary>
        /// Blocking HTTP GET. It returns true for a 2xx response whose body stream could be read,
        /// and false when creating, sending or reading throws.
        /// </summary>
        public bool IsInternetAvaible()
        {
            string htmlCode = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://google.com");

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    bool isSuccess = (int)response.StatusCode < 299 && (int)response.StatusCode >= 200;
                    if (isSuccess)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            char[] cs = new char[80];
                            reader.Read(cs, 0, cs.Length);
                            foreach (char ch in cs)
                            {
                                htmlCode += ch;
                            }
                        }
                    }
                }
            }
            catch { return false; }

            return htmlCode.Length > 0;
        }

        /// <summary>
        /// Forwarded only when an analytics component is assigned and the global flag allows
        /// sending.
        /// </summary>
        public void LogEventGoogleAnalitics(string eventCategory, string eventAction, string eventLabel, long value)
        {
            if (this._googleAnalitic != null && GameConstants.SEND_GOOGLE_ANALITICS)
            {
                _googleAnalitic.LogEvent(eventCategory, eventAction, eventLabel, value);
            }
        }

        /// <summary>
        /// The connect coroutine runs on this behaviour. For the TCP/UDP connection, the result
        /// comes back later as a CONNECT_SUCCESS or SERVER_DISCONNECT event handled in Update.
        /// </summary>
        public void ConnectToServer()
        {
            StartCoroutine(_currentConnection.Connect());
        }

        /// <summary>
        /// The reply arrives as an AuthenticationResponce and is applied in OnHandleAnyMessage.
        /// </summary>
        public void Authentication(string hash, string playerName)
        {
            AuthenticationRequest msg = new AuthenticationRequest(0, hash, playerName);

            SendClientMessage(msg);
        }

        /// <summary>
        /// Returns null for an unknown code. If wrap throws, the error is logged and the partly
        /// filled message is still returned, so a non-null result does not prove the parse
        /// succeeded.
        /// </summary>
        public IServerBattleMsg WrapBattleMsg(byte headerCode, byte[] packet)
        {
            Type battleMsgClass = null;
            if (_battleMessagesClasses.TryGetValue(headerCode, out battleMsgClass))
            {
                IServerBattleMsg msg = Activator.CreateInstance(battleMsgClass) as IServerBattleMsg;
                try
                {
                    if (msg != null)
                    {
                        msg.wrap(packet);
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log(headerCode + " error wrap battle msg " + battleMsgClass);
                }

                return msg;
            }

            return null;
           
        }

        /// <summary>
        /// Applies only main-progress and campaign-section blocks; null blocks and any other
        /// subtype are ignored.
        /// </summary>
        void OnHandleSynchData(PlayerProgressSynchData synchBlock)
        {
            if (synchBlock == null)
            {
                return;
            }
            if (synchBlock is MainPlayerProgressData)
            {
                PlayerManager.Instance.SetMainPlayerProgressData(synchBlock as MainPlayerProgressData);
            }
            else if (synchBlock is CampaignSectionData)
            {
                CampaignManager.Instance.SetCampaignSection(synchBlock as CampaignSectionData);
            }
        }

        void Awake()
        {
            // Set before the duplicate check, so even an instance that is about to be discarded
            // keeps the app running in the background.
            Application.runInBackground = true;
            // Destroy(this) removes only this component; the duplicate's GameObject stays in the
            // scene.
            if (Instance != null) { Destroy(this); return; }
            Instance = this;
            DontDestroyOnLoad(this.gameObject);


            if (this._googleAnalitic != null && GameConstants.SEND_GOOGLE_ANALITICS)
            {
                _googleAnalitic.StartSession();
            }

            // Dictionary.Add throws on a repeated key, so two codes sharing a value would stop
            // Awake here, before any connection is created.
            _messageClasses = new Dictionary<short, Type>();
            _messageClasses.Add(NetMessageCode.AUTHENTICATIONRE_RESPONCE, typeof(AuthenticationResponce));
            _messageClasses.Add(NetMessageCode.SYNCHRONIZE_PROGRESS_DATA, typeof(SynchronizePlayerProgressMsg));

            _messageClasses.Add(NetMessageCode.SAVE_SKILL_TREE, typeof(SaveSkillTreeMsg));

            _messageClasses.Add(NetMessageCode.START_COMPANING, typeof(StartCampaignLevel));

            _messageClasses.Add(NetMessageCode.BATTLE_MESSAGE, typeof(BattlePacketMsg));

            _messageClasses.Add(NetMessageCode.VIEW_ACTIVE_BATTLE, typeof(ViewActiveBattleMsg));

            _messageClasses.Add(NetMessageCode.LOAD_REPLAY_BATTLE, typeof(LoadBattleReplayMsg));
            _messageClasses.Add(NetMessageCode.BATTLE_REPLAY_DATA_PART, typeof(LoadReplayDataPart));

            _messageClasses.Add(NetMessageCode.LOAD_COMPANING_TOP_BATTLES_LIST, typeof(LoadCampaignTopBattlesMsg));

            _messageClasses.Add(NetMessageCode.MULTIPLAYER_SEARCH_ACTION, typeof(MultiplayerSearchActionMsg));

            _messageClasses.Add(NetMessageCode.ACTIVE_BATTLES_LIST_INFO, typeof(ActiveBattlesListMsg));

            _messageClasses.Add(NetMessageCode.MULTIPLAYER_SCENE_STATISTIC, typeof(MultiplayerSceneStaticticMsg));

            _battleMessagesClasses = new Dictionary<byte, Type>();
            _battleMessagesClasses.Add(BattleMessageCode.LEVEL_DATA, typeof(BattleLevelData));
            _battleMessagesClasses.Add(BattleMessageCode.TOWERS_SQUADS_DATA, typeof(TowersSquadsDataMsg));
            _battleMessagesClasses.Add(BattleMessageCode.LOADING_STEP, typeof(BattleLoadingStep));
            _battleMessagesClasses.Add(BattleMessageCode.PLAYER_SURRENDER, typeof(SurrenderBattleMsg));
            _battleMessagesClasses.Add(BattleMessageCode.MEMBERS_DATA, typeof(MembersDataMsg));
            _battleMessagesClasses.Add(BattleMessageCode.BEGIN_COUNTDOWN, typeof(BeginCoundown));
            _battleMessagesClasses.Add(BattleMessageCode.SNAPSHOT, typeof(BattleSnapshot));
            _battleMessagesClasses.Add(BattleMessageCode.ATTACK_DATA, typeof(AttackDataMessage));
            _battleMessagesClasses.Add(BattleMessageCode.BEGIN_TRANSFORM_TOWER, typeof(BeginTransformTowerMessage));
            
            _battleMessagesClasses.Add(BattleMessageCode.SUCCESS_TRANSFORM_TOWER, typeof(SuccessTransformTowerMessage));
            _battleMessagesClasses.Add(BattleMessageCode.BULLET_SHOOT, typeof(BulletShootMessage));
            
            _battleMessagesClasses.Add(BattleMessageCode.SQUAD_TAKE_DAMAGE, typeof(SquadTakeDamage));
            _battleMessagesClasses.Add(BattleMessageCode.DEFENCIVE_UNLIMITED_RANGE_STATE, typeof(DefenciveUltStateMsg));

            _battleMessagesClasses.Add(BattleMessageCode.COLLECT_ALTAR_RUNE, typeof(CollectRuneMsg));
            _battleMessagesClasses.Add(BattleMessageCode.USE_RUNE_DATA, typeof(UseRuneMsg));
            _battleMessagesClasses.Add(BattleMessageCode.SYNCHRONIZE_RUNES, typeof(SynchronizePlayerRunes));

            _battleMessagesClasses.Add(BattleMessageCode.EMERGENCE_RUNE, typeof(EmergenceRuneMsg));
            _battleMessagesClasses.Add(BattleMessageCode.ATTENTION_ENEMY_ROAD, typeof(ShowAttentionRoadMsg));

            _battleMessagesClasses.Add(BattleMessageCode.QUEST_EVENT, typeof(BattleQuestEventMsg));

            _battleMessagesClasses.Add(BattleMessageCode.END_RESULT, typeof(BattleEndResult));

            // WebGL players connect by WebSocket to the web port; every other platform uses the
            // TCP/UDP connection.
            _currentConnection = Application.platform == RuntimePlatform.WebGLPlayer ? (INetworkConnection)new WebSocketConnection(NetConstants.SERVER_IP, NetConstants.WEB_SERVER_PORT) : new TCPUDPSocketConnection();

            if (testAutoconnect && GameConstants.DEBUG_METHODS_ON)
            {
                // Debug-only path that connects and authenticates as a test player without any UI.
                StartCoroutine(ConnectToServerCoroutine());
            }
        }

        /// <summary>
        /// Waits a fixed second after starting the connect coroutine, then authenticates with an
        /// empty hash and a fixed test name.
        /// </summary>
        IEnumerator ConnectToServerCoroutine()
        {
            ConnectToServer();

            yield return new WaitForSeconds(1);
            
            Authentication(string.Empty, "PlayerTest");
        }


        /// <summary>
        /// Called before IsConnectedToServer is refreshed. On SERVER_DISCONNECT the flag therefore
        /// shows whether a live connection dropped, and only that case switches to the APP scene; a
        /// failed first attempt does not.
        /// </summary>
        void OnNetworkEvent(NetworkEvent netEvent)
        {
            switch (netEvent)
            {
                case NetworkEvent.CONNECT_SUCCESS:
                    DebugManager.Log("Connected to server!");
                    // In debug builds, a successful connect while on the main menu reloads that
                    // scene.
                    if (GameConstants.DEBUG_METHODS_ON && GameManager.Instance.currentScene == GameScene.MAIN_MENU)
                    {
                        GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
                    }
                    break;

                case NetworkEvent.SERVER_DISCONNECT:

                    DebugManager.Log("Disconnected from server!");
                    if (this.IsConnectedToServer)
                    {
                        GameManager.Instance.ChangeScene(GameScene.APP);
                    }

                    break;
            }

            // Subscribers see each event after the built-in handling above.
            if (this.OnNetEvent != null) { OnNetEvent(netEvent); }
        }

        void Update()
        {
            if (_currentConnection == null)
            {
                return;
            }

            // For the TCP/UDP connection this reads pending TCP data, detects a closed socket and
            // writes queued sends.
            _currentConnection.Update();
            if (this.IsConnectedToServer != _currentConnection.IsConnected())
            {
                DebugManager.Log("connected " + _currentConnection.IsConnected());
            }

            List<NetworkEvent> events = _currentConnection.GetNetworkEvents();
            if (events != null)
            {
                foreach (var ev in events)
                {
                    OnNetworkEvent(ev);
                }
            }
            // Taken from the connection after events are handled, so the next frame's comparison
            // and the disconnect check use this value.
            this.IsConnectedToServer = _currentConnection.IsConnected();

            if (this.IsConnectedToServer)
            {
                UpdateSendClientState();

                // Recv returns null once its queue is empty, so every chunk received so far is
                // handled in this frame.
                byte[] msg = _currentConnection.Recv();
                while (msg != null)
                {
                    OnBytesReceives(msg);
                    msg = _currentConnection.Recv();
                }
            }
        }



        private void UpdateSendClientState()
        {
            if (this.IsConnectedToServer)
            {
                _sendClientStateTimer += Time.deltaTime;
                // Once the time passes 1 s it resets to 0. For example, deltas of 0.6 and 0.5
                // reach 1.1, send a ping, and the extra 0.1 is dropped.
                if (_sendClientStateTimer > 1)
                {
                    _sendClientStateTimer = 0;
                    ClientStatePingMessage msg = new ClientStatePingMessage();

                    SendClientMessage(msg);
                }
            }
        }

        /// <summary>
        /// Reassembles packets from arbitrary chunks. A packet starts with a 2-byte length that
        /// excludes those 2 bytes, so the total packet size is that value plus 2.
        /// </summary>
        void OnBytesReceives(byte[] p)
        {
            // Joins the kept remainder in front of the new chunk, so a packet split across reads
            // is rebuilt in order.
            if (_lastPacketRemainingBytes != null)
            {
                byte[] fullPacket = new byte[p.Length + _lastPacketRemainingBytes.Length];
                System.Buffer.BlockCopy(_lastPacketRemainingBytes, 0, fullPacket, 0, _lastPacketRemainingBytes.Length);
                System.Buffer.BlockCopy(p, 0, fullPacket, _lastPacketRemainingBytes.Length, p.Length);
                _lastPacketRemainingBytes = null;
                p = fullPacket;
            }

            // Too short to read the header safely, so the bytes are kept until more arrive.
            if(p.Length < 6)
            {
                _lastPacketRemainingBytes = p;
                DebugManager.Log("Packet not full!!" + p.Length);
                return;
            }

            ushort headPacketLen = (ushort)ByteUtils.toShort(p, 0);
            // For example, a length field of 10 means 12 bytes in total.
            int desirePacketLen = headPacketLen + 2;

            if (p.Length == desirePacketLen)
            {
                PacketToServerMessage(p);
            }
            else if (p.Length > desirePacketLen)
            {
                // For example, with 20 bytes and a 12-byte packet, the first 12 are parsed and the
                // other 8 go back through this method, where they may again be split or kept as a
                // remainder.
                byte[] fullPacket = new byte[desirePacketLen];
                Array.Copy(p, fullPacket, desirePacketLen);

                PacketToServerMessage(fullPacket);

                byte[] remainingPacket = new byte[p.Length - desirePacketLen];
                Array.Copy(p, desirePacketLen, remainingPacket, 0, remainingPacket.Length);

                OnBytesReceives(remainingPacket);
            }
            else
            {
                _lastPacketRemainingBytes = p;
                DebugManager.Log("Packet not full!! " + p.Length + "/" + desirePacketLen);
            }


        }


        void PacketToServerMessage(byte[] packet)
        {
            // Bytes 2–5 hold the session key and bytes 6–7 the opcode. Unknown opcodes, and
            // classes that are not IServerMessage, are dropped without a log.
            int sessionKey = ByteUtils.toInt(packet, 2);
            short opCode = ByteUtils.toShort(packet, 6);
            Type messageClass = null;
            if (_messageClasses.TryGetValue(opCode, out messageClass))
            {
                IServerMessage msg = Activator.CreateInstance(messageClass) as IServerMessage;
                if (msg != null)
                {
                    msg.wrap(packet);
                    OnHandleAnyMessage(msg);
                }
            }
        }

        /// <summary>
        /// Applies authentication and progress sync itself, then raises OnHandleServerMessage for
        /// every message type, including those two.
        /// </summary>
        void OnHandleAnyMessage(IServerMessage serverMessage)
        {
            if (serverMessage is AuthenticationResponce)
            {
                AuthenticationResponce authResp = serverMessage as AuthenticationResponce;
                
                if (authResp.authResult == AuthenticationResult.SUCCESS)
                {
                    SESSION_KEY = authResp.sessionAuthKey;
                    DebugManager.Log("Session key is " + authResp.sessionAuthKey);
                    // Forces a ping on the next frame, because UpdateSendClientState checks for a
                    // value above 1.
                    _sendClientStateTimer = 100;
                    PlayerManager.Instance.playerName = authResp.playerName;

                    for (int i = 0; i < authResp.synchDataArray.Length; i++)
                    {
                        OnHandleSynchData(authResp.synchDataArray[i]);
                    }
                }
            }

            if (serverMessage is SynchronizePlayerProgressMsg)
            {
                SynchronizePlayerProgressMsg msg = serverMessage as SynchronizePlayerProgressMsg;

                Debug.Log("handle sync array " +msg.synchDataArray.Length);
                for (int i = 0; i < msg.synchDataArray.Length; i++)
                {
                    OnHandleSynchData(msg.synchDataArray[i]);
                }
            }
            
            if (this.OnHandleServerMessage != null)
            {
                OnHandleServerMessage(serverMessage);
            }
        }
    }
}
