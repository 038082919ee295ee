/*
 * Breaks a stalagmite when it is damaged: it starts the particle object, disables the collider so
 * hits stop, swaps to the broken sprite and plays the explosion sound through the sound manager.
 */
using UnityEngine;
using DigitalRuby.SoundManagerNamespace;

public class Stalagmite : MonoBehaviour
{
    public AudioSource explode_source;

    public SpriteRenderer sr;
    public Sprite broken_sprite;
    public Collider2D coll_2d;

    public GameObject ps_go;

    public void Damage()
    {
        ps_go.SetActive(true);
        coll_2d.enabled = false;
        sr.sprite = broken_sprite;

        PlaySound(explode_source);
    }

    void PlaySound(AudioSource aud)
    {
        aud.PlayOneShotSoundManaged(aud.clip);
    }
}
