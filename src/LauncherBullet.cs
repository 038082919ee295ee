/*
 * Drives a launcher rocket that wobbles randomly in flight. On hitting a tagged target it plays
 * the blast sound, blooms the camera according to its distance from the player, triggers the
 * LauncherSplosion area blast and plays a frame animation. The "launcher" level in PlayerPrefs is
 * read in Start to choose blast radius, animation set and light range. A hit during the first two
 * physics steps after spawn or reset is only half handled by DelaySplode, and FixedUpdate finishes
 * it once wait_frames reaches zero. After the animation the object hides, stops its smoke and
 * deactivates 3 s later, and OnDisable resets it for reuse.
 */
using UnityEngine;
using System.Collections;
using PixelArtRotation;

public class LauncherBullet : MonoBehaviour {
  public SpriteRenderer sprite_renderer;
  public SpriteRenderer anim_renderer;
  public Collider2D collider_2d;
  public CircleCollider2D trigger_2d;
  public Rigidbody2D rigidbody_2d;
  public LauncherSplosion splode_script;
  public Light lit;
  public Light splosion_lit;
  public ParticleSystem smoke_ps;
  public ParticleSystem smoke_splosion_ps;
  public PixelRotation pr;
  public AudioSource splosion_source;
  public AudioSource smoke_source;

  Sprite[] anim_sprites;
  public Sprite[] anim_sprites1;
  public Sprite[] anim_sprites2;
  public Sprite[] anim_sprites3;
  int frame;
  int wait_frames_i = 2;
  int wait_frames;
  Transform player_transform;
  MainCam cam_script;
  bool delayed_splosion;
  void Start () {
    wait_frames = wait_frames_i;
    // Levels 2 and 3 enlarge the blast; any other value, including the 0 that GetInt returns for a
    // missing key, uses the level 1 settings.
    switch (PlayerPrefs.GetInt("launcher")) {
      case 2:
        trigger_2d.radius = 2f;
        anim_sprites = anim_sprites2;
        splosion_lit.range = 5;
        break;
      case 3:
        trigger_2d.radius = 2.8f;
        anim_sprites = anim_sprites3;
        splosion_lit.range = 7.5f;
        break;
      default:
        trigger_2d.radius = 1.5f;
        anim_sprites = anim_sprites1;
        splosion_lit.range = 2.5f;
        break;
    }
    anim_renderer.sprite = anim_sprites[0];
    cam_script = Camera.main.GetComponent<MainCam>();
    player_transform = GameObject.Find("Player").transform;
  }

  void FixedUpdate () {
    // The check comes before the decrement, so a deferred hit fires on the first step that begins
    // with wait_frames already at 0.
    if (delayed_splosion && wait_frames == 0)
      DelayedSplode();
    if (wait_frames > 0)
      wait_frames --;
    // Each axis gets a random nudge of up to 0.6, then the vector is renormalized and rescaled to
    // the old speed, so only the direction wobbles: (10, 0) nudged to (10.3, -0.4) is scaled back
    // to length 10.
    rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x + Random.Range(-0.6f,0.6f),rigidbody_2d.velocity.y + Random.Range(-0.6f,0.6f))
                              .normalized
                              *rigidbody_2d.velocity.magnitude;
    // The heading is rounded to whole degrees before being handed to the pixel rotation.
    pr.Angle = VecToDeg(rigidbody_2d.velocity.normalized);
  }

  Vector2 DegToVec( float deg ) {
    float rad = deg * Mathf.Deg2Rad;
    return new Vector2( Mathf.Cos( rad ), Mathf.Sin( rad ) );
  }
  int VecToDeg (Vector2 vec) {
    return Mathf.RoundToInt(Mathf.Atan2(vec.y, vec.x)*Mathf.Rad2Deg);
  }

  void OnTriggerEnter2D (Collider2D coll) {
    if (coll.tag ==  "Enemy" || coll.tag == "Block" || coll.tag == "Chest" || coll.tag == "Bullet Border" || coll.tag == "Stalag" || coll.tag == "Mole" || coll.tag == "Mole Hand") {
      smoke_source.Stop();
      splosion_source.pitch = Random.Range(0.9f,1.1f);
      splosion_source.Play();

      float dist = Vector2.Distance(transform.position, player_transform.position);
      // Bloom is full strength 2 within 5 units and falls off as 2 / (dist - 4) beyond, so dist 6
      // gives 1 and dist 9 gives 0.4; both formulas give 2 at dist 5.
      if (dist<=5)
        cam_script.BloomOn(2f);
      else
        cam_script.BloomOn(2f * (1/(dist-4)));

      // A non-zero wait_frames means the rocket was fired or reset less than two physics steps
      // ago.
      if (wait_frames == 0)
        Splode();
      else
        DelaySplode();
    }
  }

  void Splode () {
    collider_2d.enabled = false;
    rigidbody_2d.velocity = Vector2.zero;
    sprite_renderer.enabled = false;
    anim_renderer.enabled = true;
    lit.enabled = false;
    // iTween fades the blast light intensity from 8 to 0 over 0.15 s, calling SplosionLight with
    // each new value.
    iTween.ValueTo(gameObject, iTween.Hash("from", 8, "to", 0, "time", 0.15f, "onupdate", "SplosionLight"));
    smoke_splosion_ps.Play();
    splode_script.Splode();
    StartAnim();
  }
  /// <summary>
  /// Only stops and hides the rocket; the blast, light fade and animation wait for DelayedSplode,
  /// called from FixedUpdate.
  /// </summary>
  void DelaySplode () {
    delayed_splosion = true;
    collider_2d.enabled = false;
    rigidbody_2d.velocity = Vector2.zero;
    sprite_renderer.enabled = false;
    lit.enabled = false;
  }
  void DelayedSplode () {
    delayed_splosion = false;
    anim_renderer.enabled = true;
    iTween.ValueTo(gameObject, iTween.Hash("from", 8, "to", 0, "time", 0.15f, "onupdate", "SplosionLight"));
    smoke_splosion_ps.Play();
    splode_script.Splode();
    StartAnim();
  }

  void StartAnim () {
    StartCoroutine(Animation());
  }
  IEnumerator Animation () {
    // Frame 0 is already showing, so the first wait advances to frame 1; at 0.066 s per frame, an
    // 8-sprite set runs about 0.46 s before frame resets to 0.
    yield return new WaitForSeconds(0.066f);
    frame ++;
    if (frame < anim_sprites.Length) {
      anim_renderer.sprite = anim_sprites[frame];
      StartCoroutine(Animation());
    } else {
      frame = 0;
      StartCoroutine(DisableAfter(3f));
    }
  }

  IEnumerator DisableAfter (float t) {
    anim_renderer.enabled = false;
    ParticleSystemE.SetEmissionRate(smoke_ps, 0);
    yield return new WaitForSeconds(t);
    gameObject.SetActive(false);
  }

  void OnDisable () {
    collider_2d.enabled = true;
    sprite_renderer.enabled = true;
    anim_renderer.enabled = false;
    lit.enabled = true;
    ParticleSystemE.SetEmissionRate(smoke_ps, 100);
    // anim_sprites is set only in Start, so it is still null if the object is disabled before
    // Start has run.
    if (anim_sprites != null)
      anim_renderer.sprite = anim_sprites[0];
    wait_frames = wait_frames_i;
  }

  void SplosionLight (float f) {
    splosion_lit.intensity = f;
  }
}
