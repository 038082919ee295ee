/*
 * Handles a bullet's trigger hits: it picks the target by tag, then by component, and applies
 * damage and knockback. Every branch except a mole that is not ready, or is dead, ends in Splode,
 * which stops the bullet, shows the hit sprite and deactivates it 0.02 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bullet that is deactivated rather than destroyed after a hit. OnDisable undoes what Splode
/// changed so the object can be reused.
/// </summary>
public class SoloshotBullet : MonoBehaviour
{
    /// <summary>
    /// Fixed for each bullet; knockback strength is force times a multiplier chosen per enemy type
    /// below.
    /// </summary>
    float damage = 3f;
    float force = 2.4f;
    public Vector2 vel_dir;

    public Collider2D coll_2d;
    public Rigidbody2D rig_2d;

    public SpriteRenderer sr;
    public Sprite orig_sprite;
    public Sprite splode_sprite;

    public PixelArtRotation.PixelRotation pr;

    public AudioSource hit_source;

    void OnTriggerEnter2D(Collider2D coll)
    {
        string tag = coll.tag;

        // The component checks stop at the first match; an object tagged Enemy with none of these
        // components still explodes the bullet but takes no damage.
        if (tag == "Enemy")
        {
            Splode();

            Bat batE = coll.GetComponent<Bat>();

            if (batE != null)
            {
                batE.DamageHP(damage);
                // Knockback follows the bullet's travel: 2.4 × 20 = 48 for a Bat, against 24 for a
                // Rat, 33.6 for OneEye, 9.6 for Frog and 7.2 for Robot; ExplodingPlant takes
                // damage only.
                batE.PushBack(vel_dir, force * 20f);

                return;
            }

            Rat ratE = coll.GetComponent<Rat>();

            if (ratE != null)
            {
                ratE.DamageHP(damage);
                ratE.PushBack(vel_dir, force * 10f);

                return;
            }

            OneEye eyeE = coll.GetComponent<OneEye>();

            if (eyeE != null)
            {
                eyeE.DamageHP(damage);
                eyeE.PushBack(vel_dir, force * 14f);

                return;
            }

            ExplodingPlant plantE = coll.GetComponent<ExplodingPlant>();

            if (plantE != null)
            {
                plantE.DamageHP(damage);

                return;
            }

            Frog frogE = coll.GetComponent<Frog>();

            if (frogE != null)
            {
                frogE.DamageHP(damage);
                frogE.PushBack(vel_dir, force * 4f);

                return;
            }

            Robot robE = coll.GetComponent<Robot>();

            if (robE != null)
            {
                robE.DamageHP(damage);
                robE.PushBack(vel_dir, force * 3f);

                return;
            }

            return;
        }

        if (tag == "Mole")
        {
            // The Mole tag sits on a direct child of the Mole object; the bullet explodes only if
            // the mole is ready and not dead, otherwise it passes through untouched.
            Mole mo = coll.gameObject.transform.parent.GetComponent<Mole>();

            if (mo != null)
            {
                if (mo.ready && !mo.death)
                {
                    Splode();
                    mo.DamageHP(damage, transform.position);
                }
            }

            return;
        }

        if (tag == "Mole Hand")
        {
            // Hand colliders sit two levels below the Mole object, hence the double parent step.
            Mole mo = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();

            if (mo != null)
            {
                if (mo.ready && !mo.death)
                {
                    Splode();
                    mo.DamageHP(damage, transform.position);
                }
            }

            return;
        }

        if (tag == "Block")
        {
            Splode();
            // Blocks take two thirds of the damage: 3 × 2/3 = 2.
            coll.GetComponent<Block>().Damage(damage * (2f / 3f));

            return;
        }

        if (tag == "Chest")
        {
            Splode();
            coll.GetComponent<Chest>().Damage();

            return;
        }

        if (tag == "Stalag")
        {
            Splode();
            coll.GetComponent<Stalagmite>().Damage();

            return;
        }

        else
        {
            // Any other tag still explodes the bullet, with no damage dealt.
            Splode();
        }
    }

    void Splode()
    {
        hit_source.Play();

        // Velocity is zeroed so the hit sprite stays where the bullet struck.
        rig_2d.velocity = Vector2.zero;

        // Disabling the collider stops further triggers during the 0.02 s before the object is
        // deactivated.
        coll_2d.enabled = false;

        transform.position = new Vector3(transform.position.x, transform.position.y, -1f);

        sr.sprite = splode_sprite;
        // The PixelRotation component's _originalSprite is changed together with the renderer, so
        // both hold the hit sprite.
        pr._originalSprite = splode_sprite;

        StartCoroutine(DisableAfter());
    }

    IEnumerator DisableAfter()
    {
        yield return new WaitForSeconds(0.02f);

        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        coll_2d.enabled = true;

        transform.position = new Vector3(transform.position.x, transform.position.y, 0f);

        sr.sprite = orig_sprite;
        pr._originalSprite = orig_sprite;
    }
}
