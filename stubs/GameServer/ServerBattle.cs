// Stand-in for the game's server: one battle it runs itself on a level of src/Resources/Data/LevelsXML, sending the
// battle messages of ../shared/notes/protocol.md to its players and recording them with their times.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Utils;

namespace EmbattleServer
{
    /// <summary>A level as SerializeToXml writes it: towers (team, type, level, soldiers, x, y) and paths.</summary>
    public class LevelMap
    {
        public class TowerData
        {
            public byte team;
            public byte type;
            public int level;
            public float soldiers;
            public float x;
            public float y;
        }

        public class PathData
        {
            public byte source;
            public byte target;
            public bool isUnique;
            public float length;
            public List<float[]> nodes = new List<float[]>();
        }

        public string name;
        public short mapID;
        public List<TowerData> towers = new List<TowerData>();
        public List<PathData> paths = new List<PathData>();

        public static LevelMap Load(string name)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "LevelsXML", name + ".xml"));
            LevelMap map = new LevelMap { name = name, mapID = short.Parse(xml.SelectSingleNode("/LevelData/MapID").InnerText) };
            foreach (XmlNode node in xml.SelectNodes("/LevelData/Towers/Tower"))
            {
                map.towers.Add(new TowerData
                {
                    team = byte.Parse(node.Attributes["teamID"].Value),
                    type = byte.Parse(node.Attributes["type"].Value),
                    level = int.Parse(node.Attributes["level"].Value),
                    soldiers = Number(node.Attributes["soldiersCount"].Value),
                    x = Number(node.Attributes["x"].Value),
                    y = Number(node.Attributes["y"].Value)
                });
            }
            foreach (XmlNode node in xml.SelectNodes("/LevelData/Paths/Path"))
            {
                PathData path = new PathData
                {
                    source = byte.Parse(node.Attributes["source"].Value),
                    target = byte.Parse(node.Attributes["target"].Value),
                    isUnique = bool.Parse(node.Attributes["isUnique"].Value),
                    length = Number(node.Attributes["length"].Value)
                };
                foreach (XmlNode point in node.SelectNodes("Nodes/Node"))
                {
                    path.nodes.Add(new float[] { Number(point.Attributes["x"].Value), Number(point.Attributes["y"].Value) });
                }
                map.paths.Add(path);
            }
            return map;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public class ServerBattle
    {
        private const byte LEVEL_DATA = 1, LOADING_STEP = 2, BEGIN_COUNTDOWN = 3, PLAYER_SURRENDER = 5, MEMBERS_DATA = 6,
            TOWERS_SQUADS_DATA = 7, SNAPSHOT = 10, ATTACK_DATA = 11, BEGIN_TRANSFORM_TOWER = 12, SUCCESS_TRANSFORM_TOWER = 13,
            DEFENCIVE_UNLIMITED_RANGE_STATE = 16, END_RESULT = 30;
        private const byte HOUSE = 0, DEFENSIVE = 1, ALTAR = 2;
        private const float COUNTDOWN = 3f, SNAPSHOT_INTERVAL = 0.5f, SQUAD_SPEED = 0.19f;
        public const byte VIEWER_ID = 100;
        public const int WIN_EXP = 50, LOSS_EXP = 10;

        // The client's tables: HouseTower, DefensiveTower, AltarTower, BattleConstants.LEVEL_UP_TIMERS.
        private static readonly float[] HOUSE_CAPACITY = { 12f, 20f, 30f, 44f, 60f };
        private static readonly float[] HOUSE_PRICE = { 5f, 10f, 20f, 30f, -1f };
        private static readonly float[] DEFENSIVE_PRICE = { 20f, 40f, 60f, -1f };
        private static readonly float[] DEFENSIVE_RADIUS = { 0.75f, 0.82f, 0.9f, 1f };
        private static readonly float[] LEVEL_UP_TIMERS = { 10f, 6f, 8f, 10f, 12f };

        /// <summary>A real player (with a session while connected) or the bot that holds its towers.</summary>
        public class Participant
        {
            public byte id;
            public PlayerRecord player;
            public GameServer.Session session;
            public bool loaded;
            public bool IsBot { get { return player == null; } }
        }

        private class Tower
        {
            public byte id;
            public byte type;
            public byte owner;
            public int level;
            public float soldiers;
            public float x;
            public float y;
            public bool unlimitedRange;
            public float transformLeft = -1f;
            public byte targetType;
            public int targetLevel;
        }

        private class Squad
        {
            public int id;
            public byte owner;
            public byte source;
            public byte target;
            public float power;
            public float passed;
            public float length;
        }

        /// <summary>A battle message as it went out, at its battle time (replays and viewers replay these).</summary>
        public class Record
        {
            public float time;
            public byte code;
            public byte[] body;
        }

        public readonly long battleID;
        public readonly byte kind;
        public readonly byte battleType;
        public readonly LevelMap map;
        public readonly int campaignLevel;
        public readonly List<Participant> participants = new List<Participant>();
        /// <summary>Games watching the battle (player id 100): they load it and then get every message.</summary>
        public readonly List<GameServer.Session> viewers = new List<GameServer.Session>();
        /// <summary>Every message sent to the players, from the replay's start: members (as viewer 100), level and towers at time 0.</summary>
        public readonly List<Record> records = new List<Record>();
        public float time { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isOver { get; private set; }
        public byte winner { get; private set; }

        private readonly List<Tower> _towers = new List<Tower>();
        private readonly List<Squad> _squads = new List<Squad>();
        private readonly Dictionary<long, float> _pathLengths = new Dictionary<long, float>();
        private float _countdownLeft = -1f;
        private float _snapshotTimer;
        private int _lastSquadID;
        private readonly Action<ServerBattle> _onEnd;

        /// <summary>Players get ids 1, 2... in order; team 1 of the level is player 1's, team 3 (or 2) player 2's.</summary>
        public ServerBattle(long battleID, byte kind, byte battleType, LevelMap map, int campaignLevel, PlayerRecord[] players, Action<ServerBattle> onEnd)
        {
            this.battleID = battleID;
            this.kind = kind;
            this.battleType = battleType;
            this.map = map;
            this.campaignLevel = campaignLevel;
            _onEnd = onEnd;
            for (int i = 0; i < players.Length; i++)
            {
                participants.Add(new Participant { id = (byte)(i + 1), player = players[i], loaded = players[i] == null });
            }
            for (int i = 0; i < map.towers.Count; i++)
            {
                LevelMap.TowerData data = map.towers[i];
                byte owner = data.team == 1 ? (byte)1 : data.team == 0 ? (byte)0 : (byte)2;
                _towers.Add(new Tower { id = (byte)i, type = data.type, owner = owner, level = data.level, soldiers = data.soldiers, x = data.x, y = data.y });
            }
            foreach (LevelMap.PathData path in map.paths)
            {
                _pathLengths[PathKey(path.source, path.target)] = path.length;
                if (!path.isUnique)
                {
                    _pathLengths[PathKey(path.target, path.source)] = path.length;
                }
            }
            for (byte step = 0; step < 3; step++)
            {
                LoadingStep(null, null, step);
            }
        }

        public Participant Find(PlayerRecord player)
        {
            foreach (Participant participant in participants)
            {
                if (participant.player == player)
                {
                    return participant;
                }
            }
            return null;
        }

        // ---- client messages

        /// <summary>A battle message (op 100) of a participant (null for a viewer, who only loads the battle).</summary>
        public void Handle(GameServer.Session session, Participant participant, byte code, BigEndianByteBuffer body)
        {
            if (code == LOADING_STEP)
            {
                LoadingStep(session, participant, body.ReadByte());
                return;
            }
            if (participant == null || isOver || !isPlaying)
            {
                return;
            }
            if (code == ATTACK_DATA)
            {
                Attack(participant, body);
            }
            else if (code == BEGIN_TRANSFORM_TOWER)
            {
                body.ReadByte();
                BeginTransform(participant, body.ReadByte(), body.ReadByte());
            }
            else if (code == DEFENCIVE_UNLIMITED_RANGE_STATE)
            {
                body.ReadByte();
                Tower tower = Find(body.ReadByte());
                bool isOn = body.ReadBoolean();
                if (tower != null && tower.owner == participant.id && tower.type == DEFENSIVE)
                {
                    tower.unlimitedRange = isOn;
                    BigEndianByteBuffer echo = new BigEndianByteBuffer();
                    echo.WriteByte(participant.id);
                    echo.WriteByte(tower.id);
                    echo.WriteBoolean(isOn);
                    Broadcast(DEFENCIVE_UNLIMITED_RANGE_STATE, echo);
                }
            }
        }

        // Step 0 members, 1 level, 2 towers; step 3: this participant is ready (the battle starts when all are).
        private void LoadingStep(GameServer.Session session, Participant you, byte step)
        {
            BigEndianByteBuffer body = new BigEndianByteBuffer();
            if (step == 0)
            {
                body.WriteLong(battleID);
                body.WriteByte(kind);
                body.WriteByte(battleType);
                body.WriteBoolean(isPlaying);
                body.WriteByte(you == null ? VIEWER_ID : you.id);
                WritePlayers(body);
                Send(session, MEMBERS_DATA, body);
            }
            else if (step == 1)
            {
                Send(session, LEVEL_DATA, LevelData());
            }
            else if (step == 2)
            {
                body.WriteShort(_towers.Count);
                foreach (Tower tower in _towers)
                {
                    WriteBlob(body, TowerInit(tower));
                }
                Send(session, TOWERS_SQUADS_DATA, body);
            }
            else if (step == 3)
            {
                if (you != null)
                {
                    you.loaded = true;
                }
                if (isPlaying)
                {
                    Send(session, SNAPSHOT, Snapshot());
                }
                else if (_countdownLeft < 0f && participants.TrueForAll(p => p.loaded))
                {
                    _countdownLeft = COUNTDOWN;
                    BigEndianByteBuffer countdown = new BigEndianByteBuffer();
                    countdown.WriteFloat(COUNTDOWN);
                    Broadcast(BEGIN_COUNTDOWN, countdown);
                }
            }
        }

        // [u8 player][i16 k][k × u8 source][u8 target][f32 ratio]: squads leave the player's towers that have a path to the target.
        private void Attack(Participant participant, BigEndianByteBuffer body)
        {
            body.ReadByte();
            byte[] sources = body.ReadBytes(body.ReadShort());
            byte target = body.ReadByte();
            float ratio = Math.Min(1f, Math.Max(0f, body.ReadFloat()));
            SendSquads(participant.id, sources, target, ratio);
        }

        private void SendSquads(byte owner, byte[] sources, byte target, float ratio)
        {
            List<byte[]> sent = new List<byte[]>();
            foreach (byte sourceID in sources)
            {
                Tower source = Find(sourceID);
                float length;
                if (source == null || source.owner != owner || !_pathLengths.TryGetValue(PathKey(sourceID, target), out length))
                {
                    continue;
                }
                float power = source.soldiers * ratio;
                if (power < 1f)
                {
                    continue;
                }
                source.soldiers -= power;
                Squad squad = new Squad { id = _lastSquadID++, owner = owner, source = sourceID, target = target, power = power, length = length };
                _squads.Add(squad);

                BigEndianByteBuffer data = new BigEndianByteBuffer();
                data.WriteByte(owner);
                data.WriteInt(squad.id);
                data.WriteByte(sourceID);
                data.WriteByte(target);
                data.WriteFloat(0f);
                data.WriteFloat(power);
                data.WriteByte(0);
                data.WriteFloat(SQUAD_SPEED);
                sent.Add(data.ToArray());
            }
            if (sent.Count > 0)
            {
                BigEndianByteBuffer attack = new BigEndianByteBuffer();
                attack.WriteByte(owner);
                attack.WriteShort(sent.Count);
                foreach (byte[] squad in sent)
                {
                    WriteBlob(attack, squad);
                }
                Broadcast(ATTACK_DATA, attack);
            }
        }

        // A level-up (same type, next level) for its price, or a change of type keeping the soldiers; done after its time.
        private void BeginTransform(Participant participant, byte towerID, byte type)
        {
            Tower tower = Find(towerID);
            if (tower == null || tower.owner != participant.id || tower.transformLeft >= 0f)
            {
                return;
            }
            int level = tower.level;
            if (type == tower.type)
            {
                float price = Price(tower.type, tower.level);
                if (price < 0f || tower.soldiers < price)
                {
                    return;
                }
                tower.soldiers -= price;
                level = tower.level + 1;
            }
            else
            {
                level = 0;
            }
            tower.targetType = type;
            tower.targetLevel = level;
            tower.transformLeft = LEVEL_UP_TIMERS[Math.Min(level, LEVEL_UP_TIMERS.Length - 1)];

            BigEndianByteBuffer begin = new BigEndianByteBuffer();
            begin.WriteByte(participant.id);
            begin.WriteByte(towerID);
            begin.WriteByte(type);
            begin.WriteByte(participant.id);
            begin.WriteByte((byte)level);
            begin.WriteFloat(tower.transformLeft);
            begin.WriteFloat(tower.soldiers);
            Broadcast(BEGIN_TRANSFORM_TOWER, begin);
        }

        /// <summary>Surrender (op 103): the others are told, and the battle ends with this participant's loss.</summary>
        public void Surrender(Participant participant)
        {
            if (isOver)
            {
                return;
            }
            BigEndianByteBuffer body = new BigEndianByteBuffer();
            body.WriteByte(participant.id);
            Broadcast(PLAYER_SURRENDER, body);
            End(participant);
        }

        // ---- the battle's time

        public void Update(float dt)
        {
            if (isOver)
            {
                return;
            }
            if (!isPlaying)
            {
                if (_countdownLeft >= 0f)
                {
                    _countdownLeft -= dt;
                    if (_countdownLeft < 0f)
                    {
                        isPlaying = true;
                        Broadcast(SNAPSHOT, Snapshot());
                    }
                }
                return;
            }

            time += dt;
            foreach (Tower tower in _towers)
            {
                float capacity = Capacity(tower);
                if (tower.owner != 0 && tower.soldiers < capacity)
                {
                    tower.soldiers = Math.Min(capacity, tower.soldiers + capacity / 30f * dt);
                }
                if (tower.transformLeft >= 0f)
                {
                    tower.transformLeft -= dt;
                    if (tower.transformLeft < 0f)
                    {
                        tower.type = tower.targetType;
                        tower.level = tower.targetLevel;
                        BroadcastTower(tower);
                    }
                }
            }
            foreach (Squad squad in _squads.ToArray())
            {
                squad.passed += SQUAD_SPEED * dt;
                if (squad.passed >= squad.length)
                {
                    _squads.Remove(squad);
                    Arrive(squad);
                }
            }

            _snapshotTimer += dt;
            if (_snapshotTimer >= SNAPSHOT_INTERVAL)
            {
                _snapshotTimer = 0f;
                Broadcast(SNAPSHOT, Snapshot());
            }

            foreach (Participant participant in participants)
            {
                bool hasTower = _towers.Exists(t => t.owner == participant.id);
                bool hasSquad = _squads.Exists(s => s.owner == participant.id);
                if (!hasTower && !hasSquad)
                {
                    End(participant);
                    return;
                }
            }
        }

        // The client's LocalBattleController.OnSquadCameToTower: reinforce an own tower, or fight and capture.
        private void Arrive(Squad squad)
        {
            Tower tower = Find(squad.target);
            if (tower.owner == squad.owner)
            {
                tower.soldiers += squad.power;
                return;
            }
            float deal = squad.power;
            if (tower.type == DEFENSIVE)
            {
                deal = Math.Max(0f, deal - (tower.level + 1));
            }
            if (tower.soldiers < deal)
            {
                tower.owner = squad.owner;
                tower.soldiers = deal - tower.soldiers;
                tower.transformLeft = -1f;
                BroadcastTower(tower);
            }
            else
            {
                tower.soldiers -= deal;
            }
        }

        // The other participant wins.
        private void End(Participant loser)
        {
            winner = participants.Find(p => p != loser).id;
            isOver = true;
            BigEndianByteBuffer body = new BigEndianByteBuffer();
            body.WriteShort(participants.Count);
            foreach (Participant participant in participants)
            {
                body.WriteByte(participant.id);
                body.WriteShort(5);
                bool isWin = participant.id == winner;
                body.WriteBoolean(isWin);
                body.WriteInt(isWin ? WIN_EXP : LOSS_EXP);
                body.WriteByte(isWin ? (byte)4 : (byte)0);
                body.WriteShort(0);
            }
            Broadcast(END_RESULT, body);
            _onEnd(this);
        }

        // ---- the messages' bodies

        /// <summary>BattleLoadingData: [i64 id][u8 kind][u8 type][i16 p][p × blob BattlePlayer].</summary>
        public byte[] LoadingData()
        {
            BigEndianByteBuffer data = new BigEndianByteBuffer();
            data.WriteLong(battleID);
            data.WriteByte(kind);
            data.WriteByte(battleType);
            WritePlayers(data);
            return data.ToArray();
        }

        private void WritePlayers(BigEndianByteBuffer body)
        {
            body.WriteShort(participants.Count);
            foreach (Participant participant in participants)
            {
                WriteBlob(body, BattlePlayer(participant));
            }
        }

        private byte[] BattlePlayer(Participant participant)
        {
            BigEndianByteBuffer main = new BigEndianByteBuffer();
            main.WriteByte(participant.IsBot ? (byte)1 : (byte)0);
            main.WriteByte(participant.id);
            main.WriteByte(participant.id);
            main.WriteByte(participant.id == 1 ? (byte)1 : (byte)2);
            main.WriteShort(0);

            BigEndianByteBuffer personal = new BigEndianByteBuffer();
            BigEndianByteBuffer runesAndTree = new BigEndianByteBuffer();
            if (!participant.IsBot)
            {
                personal.WriteString(participant.player.name);
                personal.WriteShort(0);
                personal.WriteByte((byte)participant.player.level);

                runesAndTree.WriteByte(3);
                runesAndTree.WriteShort(0);
                BigEndianByteBuffer bonus = new BigEndianByteBuffer();
                bonus.WriteBoolean(false);
                for (int i = 0; i < 7; i++)
                {
                    bonus.WriteFloat(0f);
                }
                WriteBlob(runesAndTree, bonus.ToArray());
                byte[] tree = participant.player.skillTree ?? new byte[0];
                WriteBlob(runesAndTree, tree);
            }

            BigEndianByteBuffer data = new BigEndianByteBuffer();
            WriteBlob(data, main.ToArray());
            WriteBlob(data, personal.ToArray());
            WriteBlob(data, runesAndTree.ToArray());
            return data.ToArray();
        }

        private BigEndianByteBuffer LevelData()
        {
            BigEndianByteBuffer body = new BigEndianByteBuffer();
            body.WriteShort(map.mapID);
            body.WriteShort(map.paths.Count);
            for (int i = 0; i < map.paths.Count; i++)
            {
                LevelMap.PathData path = map.paths[i];
                body.WriteShort(i);
                body.WriteByte(path.source);
                body.WriteByte(path.target);
                body.WriteBoolean(path.isUnique);
                body.WriteFloat(path.length);
                body.WriteShort(path.nodes.Count);
                foreach (float[] node in path.nodes)
                {
                    body.WriteFloat(node[0]);
                    body.WriteFloat(node[1]);
                }
            }
            return body;
        }

        private byte[] TowerInit(Tower tower)
        {
            BigEndianByteBuffer data = new BigEndianByteBuffer();
            data.WriteByte(tower.type);
            data.WriteByte(tower.id);
            data.WriteByte(tower.owner);
            data.WriteByte((byte)tower.level);
            data.WriteFloat(tower.x);
            data.WriteFloat(tower.y);
            data.WriteFloat(tower.soldiers);
            data.WriteFloat(Capacity(tower));
            data.WriteFloat(Price(tower.type, tower.level));
            if (tower.type == DEFENSIVE)
            {
                data.WriteFloat(DEFENSIVE_RADIUS[Math.Min(tower.level, DEFENSIVE_RADIUS.Length - 1)]);
                data.WriteBoolean(tower.unlimitedRange);
            }
            else if (tower.type == ALTAR)
            {
                data.WriteFloat(0f);
            }
            data.WriteShort(0);
            return data.ToArray();
        }

        private BigEndianByteBuffer Snapshot()
        {
            BigEndianByteBuffer body = new BigEndianByteBuffer();
            body.WriteFloat(time);
            body.WriteShort(_towers.Count);
            foreach (Tower tower in _towers)
            {
                BigEndianByteBuffer data = new BigEndianByteBuffer();
                data.WriteByte(tower.type);
                data.WriteByte(tower.id);
                data.WriteShort((int)tower.soldiers);
                if (tower.type == ALTAR)
                {
                    data.WriteByte(0);
                    data.WriteFloat(0f);
                }
                WriteBlob(body, data.ToArray());
            }
            return body;
        }

        private void BroadcastTower(Tower tower)
        {
            BigEndianByteBuffer body = new BigEndianByteBuffer();
            WriteBlob(body, TowerInit(tower));
            Broadcast(SUCCESS_TRANSFORM_TOWER, body);
        }

        private static float Capacity(Tower tower)
        {
            return tower.type == HOUSE ? HOUSE_CAPACITY[Math.Min(tower.level, HOUSE_CAPACITY.Length - 1)] : 0f;
        }

        private static float Price(byte type, int level)
        {
            if (type == HOUSE)
            {
                return HOUSE_PRICE[Math.Min(level, HOUSE_PRICE.Length - 1)];
            }
            return type == DEFENSIVE ? DEFENSIVE_PRICE[Math.Min(level, DEFENSIVE_PRICE.Length - 1)] : -1f;
        }

        private Tower Find(byte id)
        {
            return id < _towers.Count ? _towers[id] : null;
        }

        private static long PathKey(byte source, byte target)
        {
            return (source << 8) | target;
        }

        // ---- sending

        private void Broadcast(byte code, BigEndianByteBuffer body)
        {
            byte[] bytes = body.ToArray();
            records.Add(new Record { time = time, code = code, body = bytes });
            foreach (Participant participant in participants)
            {
                Send(participant.session, code, bytes);
            }
            foreach (GameServer.Session viewer in viewers)
            {
                Send(viewer, code, bytes);
            }
        }

        // To one game; with no session, to the replay's start.
        private void Send(GameServer.Session session, byte code, BigEndianByteBuffer body)
        {
            if (session == null)
            {
                records.Add(new Record { time = 0f, code = code, body = body.ToArray() });
            }
            Send(session, code, body.ToArray());
        }

        public static void Send(GameServer.Session session, byte code, byte[] body)
        {
            if (session == null || !session.connected)
            {
                return;
            }
            BigEndianByteBuffer packet = new BigEndianByteBuffer();
            packet.WriteByte(code);
            packet.WriteBytes(body);
            session.Send(GameServer.OP_BATTLE_MESSAGE, packet);
        }

        public static void WriteBlob(BigEndianByteBuffer buffer, byte[] blob)
        {
            buffer.WriteShort(blob.Length);
            buffer.WriteBytes(blob);
        }
    }
}
