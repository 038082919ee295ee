/*
 * Falling-stalactite hazard driven by iTween. When enabled, its shadow fades in while the sprite
 * drops to bottom_y over 1.4 s, and the tween's oncomplete calls Smash on this object. Smash hides
 * both, starts the particle object and plays the sound. It hurts the player only if a
 * Player-tagged collider is overlapping, then deactivates after 0.6 s. OnDisable raises the sprite
 * 14 units above bottom_y and clears the touch count for the next drop. Init instead cancels the
 * tweens and hides everything almost at once.
 */
using UnityEngine;
using System.Collections;
using DigitalRuby.SoundManagerNamespace;

public class FallingStalag : MonoBehaviour {
	public AudioSource explode_source;
	public Player player_script;
	public GameObject stalag_sprite;
	public GameObject stalag_shadow;
	public GameObject chop_ps;
	/// <summary>
	/// Counts overlapping Player-tagged colliders, so Smash can tell whether the player is under it
	/// at impact.
	/// </summary>
	private int player_touch;
	public float bottom_y;
	public float damage;
	public float push_force;

	public
	void Init()
	{
		StartCoroutine(DisableAfterInit());
	}
	
	IEnumerator DisableAfterInit()
	{
		iTween.Stop(stalag_sprite);
		iTween.Stop(stalag_shadow);
		iTween.ColorTo(stalag_sprite, iTween.Hash("a", 0, "time", 0));
		iTween.ColorTo(stalag_shadow, iTween.Hash("a", 0, "time", 0));
		yield return new WaitForSeconds(0.05f);
		gameObject.SetActive(false);
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.CompareTag("Player"))
		{
			player_touch++;
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		if(coll.CompareTag("Player"))
		{
			player_touch--;
		}
	}

	void OnEnable()
	{
		// The sprite fades in only during the second half of the fall, through the 0.7 s delay,
		// while the shadow fades in over the full 1.4 s.
		iTween.ColorTo(stalag_sprite, iTween.Hash("a", 1, "time", 0.7f, "delay", 0.7f, "easetype", iTween.EaseType.easeInCubic));
		iTween.ColorTo(stalag_shadow, iTween.Hash("a", 1, "time", 1.4f, "easetype", "linear"));
		iTween.MoveTo(stalag_sprite, iTween.Hash("y", bottom_y, "time", 1.4f, "islocal", true, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "Smash", "oncompletetarget", gameObject));
	}

	void Smash()
	{
		chop_ps.SetActive(true);
		iTween.ColorTo(stalag_sprite, iTween.Hash("a", 0, "time", 0));
		iTween.ColorTo(stalag_shadow, iTween.Hash("a", 0, "time", 0));
		StartCoroutine(DisableAfter(0.6f));

		explode_source.Play();

		if (player_touch > 0) {
			Attack();
		}
	}

	void Attack()
	{
		player_script.DamageHP(damage);
		// Pushes the player away from the stalactite's own position with push_force.
		player_script.DamageStun(new Vector2(transform.position.x, transform.position.y), push_force);
	}

	IEnumerator DisableAfter(float t)
	{
		yield return new WaitForSeconds(t);
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		stalag_sprite.transform.localPosition = new Vector3(0, 14 + bottom_y, 0);
		chop_ps.SetActive(false);
		player_touch = 0;
	}
}
