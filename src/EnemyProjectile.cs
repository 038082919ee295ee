/*
 * Enemy shot that hurts and shoves the player when it reaches the player's "Projectile Collider".
 * Otherwise it bursts on a block, once its grace period has passed, or on the bullet border. On
 * any hit it shows the explosion sprite briefly and then deactivates itself. OnDisable restores
 * the collider, sprite and lifetime so the object can be enabled again, and OnEnable plays the
 * fire sound each time.
 */
using UnityEngine;
using System.Collections;
using DigitalRuby.SoundManagerNamespace;

public class EnemyProjectile : MonoBehaviour {
	public AudioSource fire_source;
	public AudioSource collided_source;
	public float damage;
	public float shove_force;
	public Vector2 v2;
	public Transform player_point;
	public Player player_script;
	public Sprite normal_sprite;
	public Sprite explosion_sprite;
	public Collider2D coll_2d;
	public Rigidbody2D rig_2d;
	public SpriteRenderer sr;
	private float life_time;
	/// <summary>
	/// Blocks are ignored until life_time passes 0.25 s; the bullet border stops the shot at any
	/// age.
	/// </summary>
	private float avoid_blocks = 0.25f;
	private
	void Update()
	{
		life_time += Time.deltaTime;
	}
	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.CompareTag("Projectile Collider") && player_script.hp > 0)
		{
			player_script.DamageHP(damage);
			player_script.DamageStunDir(v2, shove_force);
			StartCoroutine(DisableAfter());
			PlaySound(collided_source);
		}
		else if((life_time > avoid_blocks && coll.CompareTag("Block")) || coll.CompareTag("Bullet Border")){
			StartCoroutine(DisableAfter());
			PlaySound(collided_source);
		}
	}
	IEnumerator DisableAfter()
	{
		// Turning the collider off first keeps further triggers from firing during the 0.034 s
		// flash.
		coll_2d.enabled = false;
		rig_2d.velocity = Vector2.zero;
		sr.sprite = explosion_sprite;
		float old_z = transform.position.z;
		// Pulls the sprite to z = -1 for the flash, then restores the old depth before
		// deactivating.
		transform.position = new Vector3(transform.position.x, transform.position.y, -1);
		yield return new WaitForSeconds(0.034f);
		transform.position = new Vector3(transform.position.x, transform.position.y, old_z);
		gameObject.SetActive(false);
	}
	void OnEnable()
	{
		PlaySound(fire_source);
	}
	void OnDisable()
	{
		coll_2d.enabled = true;
		sr.sprite = normal_sprite;
		life_time = 0;
	}
	void PlaySound(AudioSource aud)
	{
		aud.PlayOneShotSoundManaged(aud.clip);
	}
}
