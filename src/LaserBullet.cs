/*
 * Handles a laser shot that stops on the first trigger it enters, swaps to an impact sprite and
 * damages whatever it hit according to the collider's tag and components. Splode freezes and hides
 * the shot and starts a coroutine that deactivates the object. OnDisable then restores the flying
 * state so the same object can be fired again. Enemy types are matched by trying one component
 * after another, each with its own knockback multiple of force.
 */
using UnityEngine;
using System.Collections;
using PixelArtRotation;

public class LaserBullet : MonoBehaviour {
  public Vector2 vel_dir;
  public Collider2D coll_2d;
  public Rigidbody2D rig_2d;
  public SpriteRenderer sr;
  public Sprite orig_sprite;
  public Sprite splode_sprite;
  public PixelRotation pr;
  public ParticleSystem ps;
  public Light lit;
  public AudioSource blaster_collision_source;
  float damage = 1f;
  float force = 0.6f;
  /// <summary>
  /// Any trigger not matched below still stops the shot through Splode.
  /// </summary>
  void OnTriggerEnter2D (Collider2D coll) {
    // Components are tried in a fixed order and only the first one found is hit. Knockback scales
    // per type, for example 0.6 * 20 = 12 for a Bat and 0.6 * 3 = 1.8 for a Robot; ExplodingPlant
    // takes damage with no push.
    if (coll.tag == "Enemy") {
      Splode();
      Bat bat_script = coll.GetComponent<Bat>();
      if (bat_script != null) {
        bat_script.DamageHP(damage);
        bat_script.PushBack(vel_dir, force*20f);
      }
      else {
        Rat rat_script = coll.GetComponent<Rat>();
        if (rat_script != null) {
          rat_script.DamageHP(damage);
          rat_script.PushBack(vel_dir, force*10f);
        }
        else {
          OneEye eye_script = coll.GetComponent<OneEye>();
          if (eye_script != null) {
            eye_script.DamageHP(damage);
            eye_script.PushBack(vel_dir, force*14f);
          }
          else {
            ExplodingPlant explant_script = coll.GetComponent<ExplodingPlant>();
            if (explant_script != null) {
              explant_script.DamageHP(damage);
            }
            else {
              Frog frog_script = coll.GetComponent<Frog>();
              if (frog_script != null) {
                frog_script.DamageHP(damage);
                frog_script.PushBack(vel_dir, force*4f);
              }
              else {
                Robot robot_script = coll.GetComponent<Robot>();
                if (robot_script != null) {
                  robot_script.DamageHP(damage);
                  robot_script.PushBack(vel_dir, force*3f);
                }
              }
            }
          }
        }
      }
    } else if (coll.tag == "Mole") {
      // The Mole component sits on the parent of the body collider and two levels above the hand
      // collider. If the mole is not ready or is already dead, Splode is skipped and the shot
      // keeps flying through it.
      Mole mole_script = coll.gameObject.transform.parent.GetComponent<Mole>();
      if (mole_script != null && mole_script.ready && !mole_script.death) {
        Splode();
        mole_script.DamageHP(damage, transform.position);
      }
    } else if (coll.tag == "Mole Hand") {
      Mole mole_script = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
      if (mole_script != null && mole_script.ready && !mole_script.death) {
        Splode();
        mole_script.DamageHP(damage, transform.position);
      }
    } else if (coll.tag == "Block") {
      Splode();
      coll.GetComponent<Block>().Damage(damage);
    } else if (coll.tag == "Chest") {
      Splode();
      coll.GetComponent<Chest>().Damage();
    } else if (coll.tag == "Stalag") {
      Splode();
      coll.GetComponent<Stalagmite>().Damage();
    } else
      Splode();
  }

  void Splode () {
    ParticleSystemE.SetEmissionRate(ps, 0);
    blaster_collision_source.Play();
    rig_2d.velocity = Vector2.zero;
    // Turning the collider off stops further trigger calls, so one shot can only hit once.
    coll_2d.enabled = false;
    transform.position = new Vector3(transform.position.x, transform.position.y, -1f);
    sr.sprite = splode_sprite;
    pr._originalSprite = splode_sprite;
    lit.enabled = false;
    StartCoroutine(DisableAfter());
  }

  IEnumerator DisableAfter () {
    // After the impact sprite shows briefly it is hidden, and the object stays active for 2 more
    // seconds so the collision sound started in Splode is not cut off by deactivation.
    yield return new WaitForSeconds(0.034f);
    sr.enabled = false;
    yield return new WaitForSeconds(2);
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Undoes everything Splode changed, so the object can be enabled again as a fresh shot.
  /// </summary>
  void OnDisable () {
    coll_2d.enabled = true;
    lit.enabled = true;
    ParticleSystemE.SetEmissionRate(ps, 100);
    transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
    sr.enabled = true;
    sr.sprite = orig_sprite;
    pr._originalSprite = orig_sprite;
  }
}
