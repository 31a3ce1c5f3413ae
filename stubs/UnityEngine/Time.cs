// Stand-in for the Unity engine (UnityEngine.Time): time advanced by the host's fixed frame step; deltaTime = step * timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static double _unscaledTime;
        private static float _timeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float time
        {
            get { return (float)_time; }
        }

        public static float unscaledTime
        {
            get { return (float)_unscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            // Unity measures real wall-clock time here; this stub gives the sum of the unscaled
            // frame steps instead.
            get { return (float)_unscaledTime; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * _timeScale;
            _unscaledTime += step;
            _time += deltaTime;
        }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            _timeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
