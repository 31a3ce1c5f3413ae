// Stand-in for the game's server: its players, kept by name in memory and, when a file is given, in that JSON file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace EmbattleServer
{
    /// <summary>One player's progress as the server keeps it (the JSON file holds a list of these).</summary>
    public class PlayerRecord
    {
        /// <summary>The client's TutorialProgressStep.COMPLITE: the tutorial's level count.</summary>
        public const int TUTORIAL_LEVELS = 7;
        /// <summary>Levels of the server's own campaign section (section 1).</summary>
        public const int CAMPAIGN_LEVELS = 2;
        /// <summary>The client's PlayerManager.MAX_LEVEL.</summary>
        public const int MAX_LEVEL = 5;

        public string name;
        public int level = 1;
        public int exp;
        public int skillPoints;
        public int tutorialIndex;
        public int[] tutorialStars = new int[TUTORIAL_LEVELS];
        public int[] tutorialRecords = new int[TUTORIAL_LEVELS];
        public int campaignIndex;
        public int[] campaignStars = new int[CAMPAIGN_LEVELS];
        public int[] campaignRecords = new int[CAMPAIGN_LEVELS];
        public byte[] skillTree;
    }

    public class PlayerStore
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        private readonly string _file;
        private readonly List<PlayerRecord> _players = new List<PlayerRecord>();

        /// <summary>Players in memory only when file is null; else loaded from the file, if it exists.</summary>
        public PlayerStore(string file)
        {
            _file = file;
            if (_file != null && File.Exists(_file))
            {
                _players = JsonSerializer.Deserialize<List<PlayerRecord>>(File.ReadAllText(_file), JsonOptions);
            }
        }

        /// <summary>The player of that name; a new one (level 1, tutorial index 0) when there is none.</summary>
        public PlayerRecord GetOrCreate(string name, out bool isNew)
        {
            lock (_players)
            {
                isNew = false;
                foreach (PlayerRecord player in _players)
                {
                    if (player.name == name)
                    {
                        return player;
                    }
                }
                isNew = true;
                PlayerRecord created = new PlayerRecord { name = name };
                _players.Add(created);
                Save();
                return created;
            }
        }

        /// <summary>Writes every player to the file (nothing without one); call after a change.</summary>
        public void Save()
        {
            lock (_players)
            {
                if (_file != null)
                {
                    File.WriteAllText(_file, JsonSerializer.Serialize(_players, JsonOptions));
                }
            }
        }
    }
}
