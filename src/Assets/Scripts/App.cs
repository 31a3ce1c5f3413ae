/*
 * Keeps the game running when unfocused, touches the language manager singleton, then starts the
 * main-menu music.
 */
using UnityEngine;
public class App : MonoBehaviour {
    void Start()
    {
        Application.runInBackground = true;
        LanguageManager.Instance.ToString();
        SoundManager.PlayMusic(GameResource.Instance.musicClipsCollection.mainMenuMusic, 1f, true, true);
    }
}
