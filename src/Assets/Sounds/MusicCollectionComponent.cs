/*
 * Holds the menu and battle music clips and a rune-drop sound, assigned in the Inspector.
 */
using UnityEngine;

public class MusicCollectionComponent : MonoBehaviour
{
    public AudioClip mainMenuMusic;
    public AudioClip battleTDMusic;
    public AudioClip battleCaptureMusic;
    public AudioClip dropRuneSFX;
}
