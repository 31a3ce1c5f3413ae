// Stand-in for the Hellmade Eazy Sound Manager v1 (Hellmade.Sound.Audio): one tracked audio, playing or stopped.
using UnityEngine;

namespace Hellmade.Sound
{
    public class Audio
    {
        public int audioID { get; private set; }
        public AudioClip clip { get; private set; }
        public float volume { get; set; }
        public bool loop { get; set; }
        public bool persist { get; set; }
        public bool playing { get; private set; }

        public Audio(int audioID, AudioClip clip, float volume, bool loop, bool persist)
        {
            this.audioID = audioID;
            this.clip = clip;
            this.volume = volume;
            this.loop = loop;
            this.persist = persist;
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
