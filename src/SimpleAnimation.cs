/*
 * Loops a sprite through the frames array, showing the next one every frame_time seconds by a
 * coroutine that restarts itself. A nonzero delay_t first waits a random time in 0..delay_t, so
 * copies start out of step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
    int frame;
    int total_frames;
    public Sprite[] frames;
    public SpriteRenderer sprite_renderer;
    public float frame_time;
    public float delay_t;

    void Start()
    {
        total_frames = frames.Length;

        if (delay_t == 0f) //Start normal
        {
            StartCoroutine(UpdateFrame()); //start frames
        }
        else
        {
            StartCoroutine(Delay());
        }
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(Random.Range(0f, delay_t));
        StartCoroutine(UpdateFrame());
    }

    IEnumerator UpdateFrame()
    {
        yield return new WaitForSeconds(frame_time);

        // Wraps after the last frame, so with 4 frames the index runs 1, 2, 3, 0.
        if (frame + 1 < total_frames)
        {
            frame += 1;
        }
        else
        {
            frame = 0;
        }

        sprite_renderer.sprite = frames[frame];

        StartCoroutine(UpdateFrame()); //rerun
    }
}
