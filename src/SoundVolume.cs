/*
 * Sets every AudioSource on this object to the saved sound volume once, at Start.
 */
using UnityEngine;

public class SoundVolume : MonoBehaviour
{
    float sound_volume;

    void Start()
    {
        sound_volume = PlayerPrefs.GetFloat("sound_volume");

        foreach (AudioSource source in GetComponents<AudioSource>())
        {
            source.volume = sound_volume;
        }
    }
}
