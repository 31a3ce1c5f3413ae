// Stand-in for the Hellmade Eazy Sound Manager v1 (Hellmade.Sound.Audio): one tracked audio, playing or stopped.
using UnityEngine;

namespace Hellmade.Sound
{
    public class Audio
    {
        public AudioClip clip { get; private set; }
        public bool playing { get; private set; }

        public Audio(AudioClip clip)
        {
            this.clip = clip;
        }

        public void Play()
        {
            if (!playing)
            {
                Debug.Log("SoundManager: Play " + (clip != null ? clip.name : "null"));
            }
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
