using System;
using System.IO;
using UnityEngine;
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
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "embattle-tests-" + Environment.ProcessId + ".json"));
            Environment.SetEnvironmentVariable("EMBATTLE_SERVER_IP", "127.0.0.1");
        }

        /// <summary>Clears the engine and PlayerPrefs, saves the given language and nickname, starts the scene and runs a few frames.</summary>
        public static void Start(string scene, string language = "English", string nickname = "")
        {
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetString("lastPlayerNickname", nickname);
            LanguageManager.Instance.TrySetLanguage(language);
            EngineLoop.Start(scene);
            EngineLoop.RunFrames(3, EngineLoop.FixedStep);
        }

        public static string Text(string path)
        {
            return EngineLoop.Find(path).GetComponent<Text>().text;
        }

        public static bool IsActive(string path)
        {
            return EngineLoop.Find(path) != null;
        }
    }
}
