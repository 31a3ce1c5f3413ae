// Stand-in for the Unity engine (UnityEngine.SceneManagement: SceneManager, Scene): scenes are built from <EngineLoop.ScenesFolder>/<name>.json at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name; }
        }
    }

    public static class SceneManager
    {
        internal static string _activeSceneName;

        public static Scene GetActiveScene()
        {
            return new Scene(_activeSceneName);
        }

        // At the end of the frame: every root object not kept by DontDestroyOnLoad goes, then the new scene is built.
        public static void LoadScene(string sceneName)
        {
            EngineLoop._pendingScene = sceneName;
        }
    }
}
