// Stand-in for the Unity engine (UnityEngine.Random): pseudo-random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static float value
        {
            get { return (float)_random.NextDouble(); }
        }
    }
}
