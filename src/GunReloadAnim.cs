/*
 * Plays a sprite sequence once each time the object is enabled, spreading play_time evenly across
 * the frames. Each frame is also copied into the PixelRotation's source sprite so the rotated
 * render shows the same frame. A coroutine shows one frame, waits, and starts itself again until
 * the last frame; disabling resets to frame 0.
 */
using UnityEngine;
using System.Collections;
using PixelArtRotation;

public class GunReloadAnim : MonoBehaviour {
  public Sprite[] anim;
  int anim_num;
  float anim_length;
  public float play_time;
  float frame_time;
  public SpriteRenderer sprite_renderer;
  IEnumerator routine;
  public PixelRotation pixel_rotation;

  bool initialized;
  void Init () {
    if (!initialized) {
      initialized = true;
      anim_length = anim.Length;
      // Computed once on first enable, for example play_time 0.5 over 5 sprites gives 0.1 s per
      // frame.
      frame_time = play_time / anim_length;
    }
  }

  void OnEnable () {
    Init();
    StartAnim();
  }

  void OnDisable () {
    if (routine != null) StopCoroutine(routine);
    anim_num = 0;
    sprite_renderer.sprite = anim[anim_num];
    pixel_rotation._originalSprite = anim[anim_num];
  }

  public void StartAnim () {
    if (routine != null) StopCoroutine(routine);
    anim_num = 0;
    sprite_renderer.sprite = anim[anim_num];
    pixel_rotation._originalSprite = anim[anim_num];
    routine = UpdateFrame();
    StartCoroutine(routine);
  }

  IEnumerator UpdateFrame () {
    yield return new WaitForSeconds(frame_time);
    anim_num ++;
    sprite_renderer.sprite = anim[anim_num];
    pixel_rotation._originalSprite = anim[anim_num];
    // The chain stops once the last index is shown, so the final frame stays on screen.
    if (anim_num <anim_length-1) {
      routine = UpdateFrame();
      StartCoroutine(routine);
    }
  }

}
