// Stand-in for the game's server: multiplayer search, the server's campaign levels and the battles it runs for them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PlayerData;
using Utils;

namespace EmbattleServer
{
    public partial class GameServer
    {
        private const byte SEARCH_BEGIN = 0, SEARCH_CANCEL = 1, SEARCH_FOUND = 2;
        private const byte COMPANING = 1, MULTIPLAYER = 2;
        private const byte CAPTURE = 0, RANDOM = 100;
        /// <summary>A player searching alone that long plays against the bot.</summary>
        private const double BOT_AFTER_SECONDS = 5;
        private const float TICK_SECONDS = 0.05f;
        /// <summary>The client's CampaignRecordsWindowUI.RECORDS_COUNT.</summary>
        private const int RECORDS_COUNT = 12;
        /// <summary>Records of a replay part at most (a packet's length is 16 bits).</summary>
        private const int REPLAY_PART_BYTES = 16000;

        /// <summary>The level of multiplayer battles, and those of the server's campaign section (section 1).</summary>
        public const string MULTIPLAYER_MAP = "TutorialLevel3";
        public static readonly string[] CAMPAIGN_MAPS = { "TutorialLevel1", "TutorialLevel3" };

        private class Search
        {
            public Session session;
            public byte battleType;
            public DateTime since;
        }

        private readonly List<Search> _searches = new List<Search>();
        private readonly List<ServerBattle> _battles = new List<ServerBattle>();
        private readonly List<ServerBattle> _finishedBattles = new List<ServerBattle>();
        private long _lastBattleID;
        private Thread _battleThread;

        private void StartBattles()
        {
            _battleThread = new Thread(BattleLoop);
            _battleThread.IsBackground = true;
            _battleThread.Start();
        }

        private void StopBattles()
        {
            _battleThread.Join();
        }

        // Every battle runs in real time; searches alone for too long get the bot.
        private void BattleLoop()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (_running)
            {
                Thread.Sleep(TimeSpan.FromSeconds(TICK_SECONDS));
                double now = clock.Elapsed.TotalSeconds;
                lock (_sync)
                {
                    foreach (ServerBattle battle in _battles.ToArray())
                    {
                        battle.Update((float)(now - last));
                    }
                    foreach (Search search in _searches.ToArray())
                    {
                        if ((DateTime.UtcNow - search.since).TotalSeconds >= BOT_AFTER_SECONDS)
                        {
                            _searches.Remove(search);
                            Log(search.session.player.name + " found no opponent: the bot plays");
                            StartBattle(MULTIPLAYER, MULTIPLAYER_MAP, -1, new Session[] { search.session, null });
                        }
                    }
                }
                last = now;
            }
        }

        private ServerBattle StartBattle(byte kind, string map, int campaignLevel, Session[] sessions)
        {
            PlayerRecord[] players = new PlayerRecord[sessions.Length];
            for (int i = 0; i < sessions.Length; i++)
            {
                players[i] = sessions[i] == null ? null : sessions[i].player;
            }
            ServerBattle battle = new ServerBattle(++_lastBattleID, kind, CAPTURE, LevelMap.Load(map), campaignLevel, players, BattleEnded);
            for (int i = 0; i < sessions.Length; i++)
            {
                battle.participants[i].session = sessions[i];
                if (sessions[i] != null && kind == MULTIPLAYER)
                {
                    SearchAnswer(sessions[i], SEARCH_FOUND, CAPTURE, 1);
                }
            }
            _battles.Add(battle);
            Log("battle " + battle.battleID + " on " + map + " for " + string.Join(", ", Array.ConvertAll(players, p => p == null ? "the bot" : p.name)));
            return battle;
        }

        /// <summary>The running battle this player is in, if any.</summary>
        private ServerBattle FindBattle(PlayerRecord player)
        {
            foreach (ServerBattle battle in _battles)
            {
                if (battle.Find(player) != null)
                {
                    return battle;
                }
            }
            return null;
        }

        // [u8 battle code][inner message]
        private void BattleMessage(Session session, BigEndianByteBuffer body)
        {
            byte code = body.ReadByte();
            ServerBattle battle = FindBattle(session.player);
            if (battle != null)
            {
                ServerBattle.Participant participant = battle.Find(session.player);
                participant.session = session;
                battle.Handle(session, participant, code, body);
                return;
            }
            battle = _battles.Find(b => b.viewers.Contains(session));
            if (battle != null)
            {
                battle.Handle(session, null, code, body);
            }
        }

        // [i64 battle id, 0: any multiplayer battle] -> [u8 result]; 1: the game watches it (player id 100)
        private void ViewBattle(Session session, BigEndianByteBuffer body)
        {
            long battleID = body.ReadLong();
            ServerBattle battle = _battles.Find(b => battleID == 0 ? b.kind == MULTIPLAYER : b.battleID == battleID);
            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteByte(battle == null ? (byte)0 : (byte)1);
            session.Send(OP_VIEW_ACTIVE_BATTLE, answer);
            if (battle != null)
            {
                battle.viewers.Add(session);
                Log(session.player.name + " watches battle " + battle.battleID);
            }
        }

        // [u8 BattleType, RANDOM: all] -> [u8 BattleType][i16 n][n × blob BattleLoadingData]
        private void ActiveBattles(Session session, BigEndianByteBuffer body)
        {
            byte battleType = body.ReadByte();
            List<ServerBattle> running = _battles.FindAll(b => b.kind == MULTIPLAYER && (battleType == RANDOM || b.battleType == battleType));
            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteByte(battleType);
            answer.WriteShort(running.Count);
            foreach (ServerBattle battle in running)
            {
                ServerBattle.WriteBlob(answer, battle.LoadingData());
            }
            session.Send(OP_ACTIVE_BATTLES_LIST, answer);
        }

        // [u8 action][u8 BattleType][u8 0][i16 r][r runes] -> [u8 action][u8 BattleType][u8 result]
        private void SearchAction(Session session, BigEndianByteBuffer body)
        {
            byte action = body.ReadByte();
            byte battleType = body.ReadByte();
            if (action == SEARCH_CANCEL)
            {
                CancelSearch(session);
                SearchAnswer(session, SEARCH_CANCEL, battleType, 1);
                Log(session.player.name + " cancelled the search");
                return;
            }
            if (action != SEARCH_BEGIN || FindBattle(session.player) != null)
            {
                SearchAnswer(session, action, battleType, 0);
                return;
            }
            CancelSearch(session);
            SearchAnswer(session, SEARCH_BEGIN, battleType, 1);
            foreach (Search waiting in _searches)
            {
                if (waiting.battleType == battleType && waiting.session.player != session.player)
                {
                    _searches.Remove(waiting);
                    StartBattle(MULTIPLAYER, MULTIPLAYER_MAP, -1, new Session[] { waiting.session, session });
                    return;
                }
            }
            _searches.Add(new Search { session = session, battleType = battleType, since = DateTime.UtcNow });
            Log(session.player.name + " searches a battle of type " + battleType);
        }

        private void CancelSearch(Session session)
        {
            _searches.RemoveAll(s => s.session == session);
        }

        private static void SearchAnswer(Session session, byte action, byte battleType, byte result)
        {
            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteByte(action);
            answer.WriteByte(battleType);
            answer.WriteByte(result);
            session.Send(OP_MULTIPLAYER_SEARCH_ACTION, answer);
        }

        private void LeaveBattle(Session session)
        {
            ServerBattle battle = FindBattle(session.player);
            if (battle != null)
            {
                Log(session.player.name + " surrenders in battle " + battle.battleID);
                battle.Surrender(battle.Find(session.player));
            }
        }

        // [u8 section][u8 level][u8 tree][i16 r][r runes] -> [u8 section][u8 level][u8 result], 1: the battle against the bot
        private void StartCampaignLevel(Session session, BigEndianByteBuffer body)
        {
            byte section = body.ReadByte();
            byte level = body.ReadByte();
            PlayerRecord player = session.player;
            bool isOpen = section == 1 && level < CAMPAIGN_MAPS.Length && level <= player.campaignIndex
                && player.tutorialIndex >= PlayerRecord.TUTORIAL_LEVELS && FindBattle(player) == null;

            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteByte(section);
            answer.WriteByte(level);
            answer.WriteByte(isOpen ? (byte)1 : (byte)0);
            session.Send(OP_START_CAMPAIGN_LEVEL, answer);
            if (isOpen)
            {
                StartBattle(COMPANING, CAMPAIGN_MAPS[level], level, new Session[] { session, null });
            }
        }

        // [u8 section][u8 level] -> [u8 section][u8 level][i16 n] and, if n > 0, [i16 n][n × ([i32 seconds][blob BattleLoadingData])]:
        // the level's battles won by a player, best time first.
        private void CampaignTopBattles(Session session, BigEndianByteBuffer body)
        {
            byte section = body.ReadByte();
            byte level = body.ReadByte();
            List<ServerBattle> won = _finishedBattles.FindAll(b => section == 1 && b.kind == COMPANING && b.campaignLevel == level
                && b.participants.Exists(p => p.id == b.winner && !p.IsBot));
            won.Sort((a, b) => a.time.CompareTo(b.time));
            if (won.Count > RECORDS_COUNT)
            {
                won.RemoveRange(RECORDS_COUNT, won.Count - RECORDS_COUNT);
            }

            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteByte(section);
            answer.WriteByte(level);
            answer.WriteShort(won.Count);
            if (won.Count > 0)
            {
                answer.WriteShort(won.Count);
                foreach (ServerBattle battle in won)
                {
                    answer.WriteInt(Math.Max(1, (int)battle.time));
                    ServerBattle.WriteBlob(answer, battle.LoadingData());
                }
            }
            session.Send(OP_CAMPAIGN_TOP_BATTLES, answer);
        }

        // [i64 battle id] -> op 130 [i64 id][bool known], then op 131 parts [i64 id][i16 part][i16 total][bool last][records],
        // a record [f32 time][u8 battle code][i16 size][size bytes].
        private void LoadReplay(Session session, BigEndianByteBuffer body)
        {
            long battleID = body.ReadLong();
            ServerBattle battle = _finishedBattles.Find(b => b.battleID == battleID);
            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteLong(battleID);
            answer.WriteBoolean(battle != null);
            session.Send(OP_LOAD_REPLAY, answer);
            if (battle == null)
            {
                return;
            }

            List<byte[]> parts = new List<byte[]>();
            BigEndianByteBuffer part = new BigEndianByteBuffer();
            foreach (ServerBattle.Record record in battle.records)
            {
                if (part.Count() + record.body.Length > REPLAY_PART_BYTES && part.Count() > 0)
                {
                    parts.Add(part.ToArray());
                    part = new BigEndianByteBuffer();
                }
                part.WriteFloat(record.time);
                part.WriteByte(record.code);
                ServerBattle.WriteBlob(part, record.body);
            }
            parts.Add(part.ToArray());
            for (int i = 0; i < parts.Count; i++)
            {
                BigEndianByteBuffer packet = new BigEndianByteBuffer();
                packet.WriteLong(battleID);
                packet.WriteShort(i);
                packet.WriteShort(parts.Count);
                packet.WriteBoolean(i == parts.Count - 1);
                packet.WriteBytes(parts[i]);
                session.Send(OP_REPLAY_PART, packet);
            }
            Log(session.player.name + " watches the replay of battle " + battleID + " (" + parts.Count + " parts)");
        }

        // -> [i16 online][i16 waiting][i16 battles]
        private void SceneStatistic(Session session)
        {
            BigEndianByteBuffer answer = new BigEndianByteBuffer();
            answer.WriteShort(_sessions.Count);
            answer.WriteShort(_searches.Count);
            answer.WriteShort(_battles.FindAll(b => b.kind == MULTIPLAYER).Count);
            session.Send(OP_SCENE_STATISTIC, answer);
        }

        // Experience, the campaign level's stars and best time for its winner; the new progress goes to the players at once (op 12).
        private void BattleEnded(ServerBattle battle)
        {
            _battles.Remove(battle);
            _finishedBattles.Add(battle);
            Log("battle " + battle.battleID + " ended, player " + battle.winner + " won");
            foreach (ServerBattle.Participant participant in battle.participants)
            {
                PlayerRecord player = participant.player;
                if (player == null)
                {
                    continue;
                }
                bool isWin = participant.id == battle.winner;
                AddExperience(player, isWin ? ServerBattle.WIN_EXP : ServerBattle.LOSS_EXP);
                if (isWin && battle.kind == COMPANING)
                {
                    int level = battle.campaignLevel;
                    int seconds = Math.Max(1, (int)battle.time);
                    player.campaignStars[level] = 4;
                    if (player.campaignRecords[level] == 0 || seconds < player.campaignRecords[level])
                    {
                        player.campaignRecords[level] = seconds;
                    }
                    player.campaignIndex = Math.Max(player.campaignIndex, Math.Min(level + 1, CAMPAIGN_MAPS.Length));
                }
                if (participant.session != null && participant.session.connected)
                {
                    SendProgress(participant.session, player);
                }
            }
            _players.Save();
        }

        // A level at PlayerManager.GetLevelUpExpirienceCount (100 + 10 x level), a skill point a level.
        private static void AddExperience(PlayerRecord player, int exp)
        {
            player.exp += exp;
            while (player.level < PlayerRecord.MAX_LEVEL && player.exp >= 100 + 10 * player.level)
            {
                player.exp -= 100 + 10 * player.level;
                player.level++;
                player.skillPoints++;
            }
        }

        private static void SendProgress(Session session, PlayerRecord player)
        {
            BigEndianByteBuffer sync = new BigEndianByteBuffer();
            WriteSynchData(sync, player);
            session.Send(OP_SYNCHRONIZE_PROGRESS, sync);
        }
    }
}
