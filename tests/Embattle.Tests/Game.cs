using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine is static: every test runs in one collection, one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Embattle.Tests
{
    /// <summary>Starts the game's scenes in process as the host does, with PlayerPrefs in a temporary file.</summary>
    public static class Game
    {
        static Game()
        {
            // The static constructor sets this before any member of Game runs; the process id
            // keeps separate test processes from sharing one prefs file.
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "embattle-tests-" + Environment.ProcessId + ".json"));
            Environment.SetEnvironmentVariable("EMBATTLE_SERVER_IP", "127.0.0.1");
        }

        /// <summary>Empties the tests' PlayerPrefs file, for prefs a test sets before Start(keepPrefs: true).</summary>
        public static void ClearPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// A new start of the program: clears the engine and the game's singletons (PlayerPrefs too unless kept),
        /// saves the given language and nickname, starts the scene and runs a few frames.
        /// </summary>
        public static void Start(string scene, string language = "English", string nickname = "", bool keepPrefs = false)
        {
            EngineLoop.Reset();
            foreach (Type singleton in new Type[] { typeof(GameManager), typeof(PlayerManager), typeof(CampaignManager), typeof(Tutorial.TutorialManager), typeof(BattleManager), typeof(MainMenu.MainMenuModel) })
            {
                // If a singleton's field is renamed, GetField gives null and SetValue throws;
                // nulling it makes the next access build a new instance.
                singleton.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            // Static state outside the singletons that would otherwise carry from one test into
            // the next.
            typeof(MainMenu.CampaignMainView).GetField("_useLastLevelValues", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(CampaignRecordsWindowUI).GetField("_recordsDictionary", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MyNetwork.NetworkManager.SESSION_KEY = 0;
            if (!keepPrefs)
            {
                ClearPrefs();
            }
            // Saved after any clearing, so the nickname is there even when the prefs were emptied.
            PlayerPrefs.SetString("lastPlayerNickname", nickname);
            LanguageManager.Instance.TrySetLanguage(language);
            EngineLoop.Start(scene);
            EngineLoop.RunFrames(3, EngineLoop.FixedStep);
        }

        /// <summary>Runs frames, giving the network real time between them, until the condition holds (false after that many real seconds).</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 10)
        {
            // The condition is checked before each frame, so one that already holds returns true
            // without running a frame.
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                EngineLoop.RunFrames(1, EngineLoop.FixedStep);
                // The sleep gives the network real time, since the limit is in seconds, not
                // frames.
                Thread.Sleep(2);
            }
            return true;
        }

        public static string Scene()
        {
            return SceneManager.GetActiveScene().name;
        }

        public static string Text(string path)
        {
            // Throws when Find gives null for the path.
            return EngineLoop.Find(path).GetComponent<Text>().text;
        }

        public static bool IsActive(string path)
        {
            return EngineLoop.Find(path) != null;
        }
    }
}
