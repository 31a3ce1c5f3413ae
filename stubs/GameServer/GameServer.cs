// Stand-in for the game's server: a TCP listener on 127.0.0.1 speaking the client's byte protocol (see ../shared/notes/protocol.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MyNetwork.ServerMessage;
using PlayerData;
using Utils;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace EmbattleServer
{
    /// <summary>
    /// Accepts game clients and reads their packets, [u16 L][i32 sessionKey][i16 opcode][body] with L = bytes after
    /// the length field; answers each as the game's server does and logs connections and log-ins to the console.
    /// </summary>
    public partial class GameServer
    {
        private const short OP_PING = 1;
        private const short OP_LOG_IN = 10;
        private const short OP_LOG_IN_RESPONCE = 11;
        private const short OP_TUTORIAL_LEVEL_COMPLITE = 20;
        private const short OP_SAVE_SKILL_TREE = 50;
        private const short OP_SYNCHRONIZE_PROGRESS = 12;
        public const short OP_BATTLE_MESSAGE = 100;
        private const short OP_MULTIPLAYER_SEARCH_ACTION = 101;
        private const short OP_LEAVE_BATTLE = 103;
        private const short OP_START_CAMPAIGN_LEVEL = 110;
        private const short OP_VIEW_ACTIVE_BATTLE = 120;
        private const short OP_LOAD_REPLAY = 130;
        private const short OP_REPLAY_PART = 131;
        private const short OP_ACTIVE_BATTLES_LIST = 200;
        private const short OP_CAMPAIGN_TOP_BATTLES = 201;
        private const short OP_SCENE_STATISTIC = 202;
        /// <summary>What TutorialBattleController gives every won tutorial level.</summary>
        private const int TUTORIAL_LEVEL_STARS = 4;
        /// <summary>TutorialBattleController._expRewards: the experience of a tutorial level won for the first time.</summary>
        private static readonly int[] TUTORIAL_EXP = { 10, 10, 15, 15, 15, 20, 25 };

        private TcpListener _listener;
        private Thread _acceptThread;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private volatile bool _running;
        private readonly PlayerStore _players;
        private readonly byte _requiredClientVersion;
        private readonly Random _random = new Random();
        /// <summary>Held while a packet is handled and while the battles run: one thing at a time.</summary>
        private readonly object _sync = new object();
        private readonly List<Session> _sessions = new List<Session>();

        /// <summary>A log-in from a client whose build version byte is not requiredClientVersion gets WRONG_CLIENT_VERSION.</summary>
        public GameServer(PlayerStore players, byte requiredClientVersion)
        {
            _players = players;
            _requiredClientVersion = requiredClientVersion;
        }

        /// <summary>One connected game: where its answers go and who logged in on it.</summary>
        public class Session
        {
            public Action<byte[]> write;
            public string remote;
            public int sessionKey;
            public PlayerRecord player;
            public volatile bool connected = true;

            /// <summary>One packet per write.</summary>
            public void Send(int opcode, BigEndianByteBuffer body)
            {
                BigEndianByteBuffer packet = new BigEndianByteBuffer();
                packet.WriteInt(sessionKey);
                packet.WriteShort(opcode);
                packet.WriteBytes(body.ToArray());
                packet.WriteFirstShort(packet.Count());
                byte[] bytes = packet.ToArray();
                lock (this)
                {
                    try
                    {
                        write(bytes);
                    }
                    catch (IOException)
                    {
                        connected = false;
                    }
                    catch (ObjectDisposedException)
                    {
                        connected = false;
                    }
                    catch (InvalidOperationException)
                    {
                        connected = false; // the game went away while this was sent
                    }
                }
            }
        }

        /// <summary>A game connected over WebSocket: each binary message is one framed packet, handled as over TCP.</summary>
        private class WebSocketClient : WebSocketBehavior
        {
            private readonly GameServer _server;
            private Session _session;

            public WebSocketClient(GameServer server)
            {
                _server = server;
            }

            protected override void OnOpen()
            {
                _session = new Session { remote = "WebSocket " + Context.UserEndPoint, write = Send };
                Log("connection from " + _session.remote);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsBinary)
                {
                    _server.TakePackets(new List<byte>(e.RawData), _session);
                }
            }

            protected override void OnClose(CloseEventArgs e)
            {
                _server.Disconnected(_session);
            }
        }

        private WebSocketServer _webSocketServer;

        /// <summary>The port listened on (the real one when Start was given 0).</summary>
        public int Port { get; private set; }

        /// <summary>TCP on port, WebSocket (ws://127.0.0.1:webPort/) on webPort.</summary>
        public void Start(int port, int webPort = Program.DEFAULT_WEB_PORT)
        {
            _webSocketServer = new WebSocketServer(IPAddress.Loopback, webPort);
            _webSocketServer.AddWebSocketService<WebSocketClient>("/", () => new WebSocketClient(this));
            _webSocketServer.Start();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;

            _acceptThread = new Thread(AcceptLoop);
            _acceptThread.IsBackground = true;
            _acceptThread.Start();
            StartBattles();
            Log("listening on 127.0.0.1:" + Port + ", WebSocket ws://127.0.0.1:" + webPort + "/");
        }

        public void Stop()
        {
            _running = false;
            _listener.Stop();
            _webSocketServer.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                {
                    client.Close();
                }
                _clients.Clear();
            }
            _acceptThread.Join();
            StopBattles();
            Log("stopped");
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return; // the listener was stopped
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                client.NoDelay = true;
                lock (_clients)
                {
                    _clients.Add(client);
                }
                Log("connection from " + client.Client.RemoteEndPoint);

                Thread readThread = new Thread(() => ReadLoop(client));
                readThread.IsBackground = true;
                readThread.Start();
            }
        }

        private void ReadLoop(TcpClient client)
        {
            string remote = client.Client.RemoteEndPoint.ToString();
            Session session = new Session { remote = remote, write = bytes => client.GetStream().Write(bytes, 0, bytes.Length) };
            List<byte> pending = new List<byte>();
            byte[] chunk = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int read;
                while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        pending.Add(chunk[i]);
                    }
                    TakePackets(pending, session);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            lock (_clients)
            {
                _clients.Remove(client);
            }
            client.Close();
            Disconnected(session);
        }

        private void Disconnected(Session session)
        {
            lock (_sync)
            {
                session.connected = false;
                _sessions.Remove(session);
                CancelSearch(session);
                _battles.ForEach(b => b.viewers.Remove(session));
            }
            Log("disconnected " + session.remote);
        }

        /// <summary>Cuts every whole packet off the front of the pending bytes and handles it.</summary>
        private void TakePackets(List<byte> pending, Session session)
        {
            while (pending.Count >= 2)
            {
                int length = (pending[0] << 8) | pending[1];
                if (pending.Count < 2 + length)
                {
                    return;
                }

                byte[] packet = pending.GetRange(0, 2 + length).ToArray();
                pending.RemoveRange(0, 2 + length);
                if (packet.Length < 8)
                {
                    Log("short packet (" + packet.Length + " bytes) from " + session.remote);
                    continue;
                }

                Handle(session, packet);
            }
        }

        private void Handle(Session session, byte[] packet)
        {
            lock (_sync)
            {
                HandlePacket(session, packet);
            }
        }

        private void HandlePacket(Session session, byte[] packet)
        {
            BigEndianByteBuffer body = new BigEndianByteBuffer(packet);
            body.positionIndex = 6;
            short opcode = body.ReadShort();
            if (opcode != OP_LOG_IN && opcode != OP_PING && session.player == null)
            {
                Log("op " + opcode + " before log-in from " + session.remote);
                return;
            }

            switch (opcode)
            {
                case OP_PING:
                    break;
                case OP_LOG_IN:
                    LogIn(session, body);
                    break;
                case OP_TUTORIAL_LEVEL_COMPLITE:
                    TutorialLevelComplite(session, body);
                    break;
                case OP_SAVE_SKILL_TREE:
                    SaveSkillTree(session, body);
                    break;
                case OP_BATTLE_MESSAGE:
                    BattleMessage(session, body);
                    break;
                case OP_MULTIPLAYER_SEARCH_ACTION:
                    SearchAction(session, body);
                    break;
                case OP_LEAVE_BATTLE:
                    LeaveBattle(session);
                    break;
                case OP_START_CAMPAIGN_LEVEL:
                    StartCampaignLevel(session, body);
                    break;
                case OP_VIEW_ACTIVE_BATTLE:
                    ViewBattle(session, body);
                    break;
                case OP_ACTIVE_BATTLES_LIST:
                    ActiveBattles(session, body);
                    break;
                case OP_LOAD_REPLAY:
                    LoadReplay(session, body);
                    break;
                case OP_CAMPAIGN_TOP_BATTLES:
                    CampaignTopBattles(session, body);
                    break;
                case OP_SCENE_STATISTIC:
                    SceneStatistic(session);
                    break;
                default:
                    Log("packet op " + opcode + " (" + packet.Length + " bytes) from " + session.remote + " not handled");
                    break;
            }
        }

        // [u8 build version][u8 platform][u8 auth kind][utf8 hash][str name] -> op 11
        private void LogIn(Session session, BigEndianByteBuffer request)
        {
            byte clientVersion = request.ReadByte();
            request.ReadByte();
            request.ReadByte();
            request.ReadString();
            string name = request.ReadString();

            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            if (clientVersion != _requiredClientVersion)
            {
                Log("log-in of " + name + " refused: client version " + clientVersion + ", required " + _requiredClientVersion);
                answer.WriteByte((byte)AuthenticationResult.WRONG_CLIENT_VERSION);
                answer.WriteByte(_requiredClientVersion);
                answer.WriteByte(0);
                session.Send(OP_LOG_IN_RESPONCE, answer);
                return;
            }

            bool isNew;
            session.player = _players.GetOrCreate(name, out isNew);
            session.sessionKey = _random.Next(1, int.MaxValue);
            Log("log-in of " + name + (isNew ? " (new player)" : "") + " from " + session.remote + ", session " + session.sessionKey);

            if (!_sessions.Contains(session))
            {
                _sessions.Add(session);
            }
            answer.WriteByte((byte)AuthenticationResult.SUCCESS);
            answer.WriteString(name);
            WriteSynchData(answer, session.player);
            ServerBattle battle = FindBattle(session.player);
            answer.WriteBoolean(battle != null);
            if (battle != null)
            {
                battle.Find(session.player).session = session;
                answer.WriteByte(battle.kind);
                answer.WriteByte(battle.battleType);
                Log(name + " goes back into battle " + battle.battleID);
            }
            session.Send(OP_LOG_IN_RESPONCE, answer);
        }

        // [u8 level][i32 battle time]: stars, record and the next tutorial index; a level not passed before also gives its
        // experience, and the new progress goes to the player (op 12).
        private void TutorialLevelComplite(Session session, BigEndianByteBuffer request)
        {
            int level = request.ReadByte();
            int battleTime = request.ReadInt();
            PlayerRecord player = session.player;
            if (level >= PlayerRecord.TUTORIAL_LEVELS)
            {
                return;
            }
            bool isFirstWin = player.tutorialIndex < level + 1;
            if (isFirstWin)
            {
                AddExperience(player, TUTORIAL_EXP[level]);
            }
            player.tutorialStars[level] = TUTORIAL_LEVEL_STARS;
            if (player.tutorialRecords[level] < battleTime)
            {
                player.tutorialRecords[level] = battleTime;
            }
            player.tutorialIndex = Math.Max(player.tutorialIndex, level + 1);
            _players.Save();
            Log(player.name + " won tutorial level " + level + " in " + battleTime + " s");
            if (isFirstWin)
            {
                SendProgress(session, player);
            }
        }

        // [u8 result][u8 socket][i16 0][i16 n][n bytes tree] -> the same with result 1 (kept), or 0 when the tree's points
        // are more than the player's
        private void SaveSkillTree(Session session, BigEndianByteBuffer request)
        {
            request.ReadByte();
            byte socket = request.ReadByte();
            request.ReadShort();
            byte[] tree = request.TryReadSerializeObjectBytesArray();
            bool isKept = SkillTreePoints(tree) <= session.player.skillPoints;
            if (isKept)
            {
                session.player.skillTree = tree;
                _players.Save();
            }
            Log(session.player.name + (isKept ? " saved skill tree " : " may not save skill tree ") + socket);

            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteByte(isKept ? (byte)1 : (byte)0);
            answer.WriteByte(socket);
            answer.WriteShort(0);
            ServerBattle.WriteBlob(answer, tree);
            session.Send(OP_SAVE_SKILL_TREE, answer);
        }

        // SkillTreeData: three branches, each a blob of its skill levels.
        private static int SkillTreePoints(byte[] tree)
        {
            BigEndianByteBuffer reader = new BigEndianByteBuffer(tree);
            int points = 0;
            for (int branch = 0; branch < 3; branch++)
            {
                foreach (byte level in reader.TryReadSerializeObjectBytesArray() ?? new byte[0])
                {
                    points += level;
                }
            }
            return points;
        }

        // [i16 k][k x blob SynchData]: the EXP block, the tutorial (section 0) and the server's campaign (section 1).
        private static void WriteSynchData(BigEndianByteBuffer packet, PlayerRecord player)
        {
            BigEndianByteBuffer exp = new BigEndianByteBuffer();
            exp.WriteByte((byte)PlayerProgressType.EXP_PROGRESS);
            exp.WriteByte((byte)player.level);
            exp.WriteInt(player.exp);
            exp.WriteByte((byte)player.skillPoints);

            packet.WriteShort(3);
            ServerBattle.WriteBlob(packet, exp.ToArray());
            ServerBattle.WriteBlob(packet, CampaignSection(0, true, player.tutorialIndex, player.tutorialStars, player.tutorialRecords, PlayerRecord.TUTORIAL_LEVELS - 1));
            ServerBattle.WriteBlob(packet, CampaignSection(1, player.tutorialIndex >= PlayerRecord.TUTORIAL_LEVELS, player.campaignIndex, player.campaignStars, player.campaignRecords, -1));
        }

        // [u8 1][u8 section][bool open][u8 progress][i16 n][n x blob ([u8 id][u8 BattleType][bool open][u8 stars][i32 record])]
        private static byte[] CampaignSection(byte section, bool isOpen, int progress, int[] stars, int[] records, int protectLevel)
        {
            BigEndianByteBuffer data = new BigEndianByteBuffer();
            data.WriteByte((byte)PlayerProgressType.CAMPAIGN_PROGRESS);
            data.WriteByte(section);
            data.WriteBoolean(isOpen);
            data.WriteByte((byte)progress);
            data.WriteShort(stars.Length);
            for (int i = 0; i < stars.Length; i++)
            {
                BigEndianByteBuffer level = new BigEndianByteBuffer();
                level.WriteByte((byte)i);
                level.WriteByte((byte)(i == protectLevel ? BattleType.PROTECT : BattleType.CAPTURE));
                level.WriteBoolean(i <= progress);
                level.WriteByte((byte)stars[i]);
                level.WriteInt(records[i]);
                ServerBattle.WriteBlob(data, level.ToArray());
            }
            return data.ToArray();
        }

        private static void Log(string message)
        {
            Console.WriteLine("[GameServer] " + message);
        }
    }
}
