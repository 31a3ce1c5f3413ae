// Stand-in for the Unity engine (UnityEngine.AudioClip): a sound asset holder; there is no audio device.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
