// Stand-in for the Unity engine (Application, RuntimePlatform): platform flags as the host sets them; Quit() asks the host to end.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public static class Application
    {
        public static bool isPlaying
        {
            get { return EngineLoop.IsPlaying; }
        }

        public static bool isMobilePlatform
        {
            get { return EngineLoop.IsMobile; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (EngineLoop.IsWebGL)
                {
                    return RuntimePlatform.WebGLPlayer;
                }
                return EngineLoop.IsMobile ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool runInBackground { get; set; }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        // No browser here: the request is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
