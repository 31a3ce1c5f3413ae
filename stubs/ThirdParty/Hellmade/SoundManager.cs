// Stand-in for the Hellmade Eazy Sound Manager v1 (SoundManager): tracks what plays and logs it; no audio device.
using System.Collections.Generic;
using Hellmade.Sound;
using UnityEngine;

public static class SoundManager
{
    public static bool initialized;

    private static int _nextAudioID;
    private static List<Audio> _musicAudio = new List<Audio>();

    /// <summary>Plays background music; the music already playing is stopped first.</summary>
    public static int PlayMusic(AudioClip clip, float volume, bool loop, bool persist)
    {
        Init();
        StopAllMusic(-1f);

        Audio audio = new Audio(clip);
        _musicAudio.Add(audio);
        Debug.Log("SoundManager: PlayMusic " + ClipName(clip));
        audio.Play();
        return _nextAudioID++;
    }

    /// <summary>Plays a sound effect; without an audio device it is over once logged.</summary>
    public static int PlaySound(AudioClip clip, float volume)
    {
        Init();
        Debug.Log("SoundManager: PlaySound " + ClipName(clip) + " volume " + volume);
        return _nextAudioID++;
    }

    /// <summary>The tracked music audio playing this clip, or null.</summary>
    public static Audio GetAudio(AudioClip clip)
    {
        Init();
        foreach (Audio audio in _musicAudio)
        {
            if (audio.clip == clip)
            {
                return audio;
            }
        }
        return null;
    }

    /// <summary>Stops every music audio and forgets it (the fade-out ends at once here).</summary>
    public static void StopAllMusic(float fadeOutSeconds)
    {
        Init();
        foreach (Audio audio in _musicAudio)
        {
            if (audio.playing)
            {
                Debug.Log("SoundManager: StopMusic " + ClipName(audio.clip) + " fade " + fadeOutSeconds);
                audio.Stop();
            }
        }
        _musicAudio.Clear();
    }

    private static void Init()
    {
        initialized = true;
    }

    private static string ClipName(AudioClip clip)
    {
        return clip != null ? clip.name : "null";
    }
}
