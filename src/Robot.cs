/*
 * Drives a ranged enemy that cycles a movement animation, fires eight projectiles in a star
 * pattern at the player when in range and in line of sight, and reacts to damage, knockback and
 * death. FixedUpdate recomputes feet position, direction and distance to the player each physics
 * step, and those cached values feed both the attack check and the animation culling. A
 * self-rescheduling coroutine loop advances sprite frames. Damage and death effects are delegated
 * to the camera's MainCam component.
 */
using UnityEngine;
using System;
using System.Collections;
 
public class Robot : MonoBehaviour {
	public SpriteRenderer sprite_renderer;
	public Sprite[] atk_sprites;
	public MeltOnLava melt_script;
	public Sprite[] move_anim; public float move_rate;
	public Sprite[] death_anim; public float death_rate;
	public float hp;
	private Sprite[] current_anim;
	private int current_frame;
	private IEnumerator anim_routine;
	private float current_rate;
	public Transform feet_pos;
	private GameObject player_go;
	private Transform player_feet_pos;
	public Collider2D collider_2d;
	private float dist;
	private Vector2 dir_v2;
	private Vector2 feet_v2;
	private Vector2 player_feet_v2;
	private bool dead;
	private int anim_num;
	private Player player_script;
	private MainCam cam_script;
	private float blood;
	private int drop_amount;
	private Color blood_color;
	public LayerMask layers;
	private float atk_cd;
	private float pushed;
	private Vector2 push_force;
	public Collider2D true_collider_2d;
	public Rigidbody2D rigidbody_2d;

	private float range = 12.5f;
	private float damage = 0.2f;
	private float shove_force = 10f;
	private float projectile_speed = 3.4f;
	private float roam_dist = 24f; 
	private float atk_cd_time = 4.8f;

	private void Start(){
		// Scales the cooldown by a random 0.8 to 1.2 factor, e.g. 4.8 becomes between 3.84 and
		// 5.76 seconds.
		atk_cd_time *= UnityEngine.Random.Range(0.8f, 1.2f);
		player_go = GameObject.FindWithTag("Player");
		player_feet_pos = GameObject.FindWithTag("Player Feet").GetComponent<Transform>();
		player_script = player_go.GetComponent<Player>();
		cam_script = Camera.main.gameObject.GetComponent<MainCam>();
		// The integer overload excludes the upper bound, so 3 or 4 gold coins drop.
		drop_amount = UnityEngine.Random.Range(3, 5);
		blood_color = new Color(0.4f, 0.4f, 0.4f);


		current_anim = move_anim;
		current_rate = move_rate;
		current_frame = UnityEngine.Random.Range(0, current_anim.Length);
		Animate();
	}

	private void Update() {

		// The hit tint fades from red back to white over 0.2 seconds; skipped once dead so the
		// grey death tint stays.
		if (blood > 0f && !dead) {
			blood = Mathf.Max(0f, blood - UnityEngine.Time.deltaTime/0.2f);
			float inv_blood = 1f - blood;
			sprite_renderer.color = new Color(1f, inv_blood, inv_blood);
		}
		if (hp > 0f && anim_num != 0) {
			
			NewAnim(0);
		}
		atk_cd = Mathf.Max(0f, atk_cd - Time.deltaTime);
		if (hp > 0) {
			// Knockback decays at 3 per second alive, so a push of 1 lasts about a third of a
			// second.
			pushed = Mathf.Max(0f, pushed - UnityEngine.Time.deltaTime*3);
		} else {
			pushed = Mathf.Max(0f, pushed - UnityEngine.Time.deltaTime*1.6f);
		}
		
	}

	private void FixedUpdate() {
		// Restores the trigger collider only after a push has fully decayed; PushBack turns it
		// solid for the duration.
		if (hp > 0 && pushed == 0) {
			true_collider_2d.isTrigger = true;
		}
		// Velocity is zeroed every step, so the body only moves while a push is active.
		rigidbody_2d.velocity = Vector2.zero;
		feet_v2 = new Vector2(feet_pos.position.x, feet_pos.position.y);
		// The cached feet, direction and distance values are also read by clear_shot and Animate.
		player_feet_v2 = new Vector2(player_feet_pos.position.x+player_script.border_distance, player_feet_pos.position.y);
		dir_v2 = (player_feet_v2 - feet_v2).normalized;
		dist = Vector2.Distance(feet_v2, player_feet_v2);
		if (hp == 0f && pushed > 0f) {
			rigidbody_2d.velocity = push_force*pushed*0.5f;
		} else if (pushed > 0.75f) {
			// Only the first quarter of an alive push moves the body: velocity starts at
			// push_force and falls to zero as pushed drops from 1 to 0.75.
			rigidbody_2d.velocity = push_force*(pushed-0.75f)*4f;
		} else {
			if (pushed > 0f || hp == 0f) {
				rigidbody_2d.velocity = Vector2.zero;
			}
		}
		
		// clear_shot must be evaluated after the values above are refreshed.
		if (dist < range && atk_cd == 0f && !dead && clear_shot) {
			atk_cd = atk_cd_time;
			Attack();
		}
	}

	private void Attack() {
		StartCoroutine(AttackRoutine());
	}
	/// <summary>
	/// Plays two wind-up frames 0.1 seconds apart, and each step rechecks dead so a kill mid-attack
	/// cancels the rest.
	/// </summary>
	private IEnumerator AttackRoutine() {
		if (!dead) {
			yield return new WaitForSeconds(0.1f);
			if (!dead) {
				sprite_renderer.sprite = atk_sprites[1];
			}
			yield return new WaitForSeconds(0.1f);
			if (!dead) {
				sprite_renderer.sprite = atk_sprites[2];
			}
			yield return new WaitForSeconds(0.1f);
			if (!dead) {
				sprite_renderer.sprite = atk_sprites[0];
				FireTo(new Vector2(1, 0));
				FireTo(new Vector2(-1, 0));
				FireTo(new Vector2(0, 1));
				FireTo(new Vector2(0, -1));
				// Diagonals are normalized so all eight projectiles share the same speed.
				FireTo(new Vector2(1, 1).normalized);
				FireTo(new Vector2(-1, 1).normalized);
				FireTo(new Vector2(1, -1).normalized);
				FireTo(new Vector2(-1, -1).normalized);
			}
		}
	}

	private void FireTo(Vector2 vec2) {
		cam_script.EnemyProjectile(new Vector3(transform.position.x, transform.position.y, -0.5f), damage, vec2, projectile_speed, shove_force);
	}

	private bool clear_shot {
		get {
			// True when nothing on the given layers lies between this unit's feet and the player's
			// feet.
			return Physics2D.Raycast(feet_v2, dir_v2, dist, layers).collider == null;
		}
	}

	private Vector2 DegToVec(float deg) {
		float ang = deg*Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(ang), Mathf.Sin(ang));
	}

	private void Animate() {
		// Frames only advance within roam_dist, but the loop keeps rescheduling so animation
		// resumes when the player returns.
		if (dist < roam_dist) {
			sprite_renderer.sprite = current_anim[current_frame];
			if (current_frame < current_anim.Length-1) {
				current_frame += 1;
			} else {
				current_frame = 0;
			} 
		}

		// The routine is stored so NewAnim can stop it before starting another loop.
		anim_routine=NextFrame(current_rate);
		StartCoroutine(anim_routine);
	}

	private IEnumerator NextFrame(float f) {
		yield return new WaitForSeconds(f);
		Animate();
	}


	public void DamageHP(float dmg) {
		// Health is clamped at zero so the exact hp == 0f checks elsewhere work.
		hp = Mathf.Max(0, hp-dmg);
		if (!dead) {cam_script.Sleep();}
		if (hp == 0f && !dead) {
			Kill();
		} else {
			cam_script.ThrowBlood(transform.position, blood_color, 5);
			// Sets the tint to full red, which Update then fades out.
			blood = 1f; 
		}

	}

	private void NewAnim(int i) {
		StopCoroutine(anim_routine);
		anim_num = i;
		switch (i) {
			case 0:
				current_anim = move_anim;
				current_rate = move_rate;
				current_frame = 0;
				break;
			case 1:
				current_anim = death_anim;
				current_rate = death_rate;
				current_frame = 0;
				break;
		}
		Animate();
	}

	public void Kill(){
		if (hp == 0f && !dead) {
			dead = true;
			// Makes true_collider_2d solid so the corpse can still be shoved by PushBackDead.
			collider_2d.enabled = false;
			true_collider_2d.isTrigger = false;
			melt_script.hp = 0f;
			NewAnim(1);
			for (int i = 0; i < drop_amount; i++) {
				cam_script.DropGold(new Vector3(transform.position.x+UnityEngine.Random.Range(-0.2f, 0.2f), transform.position.y+UnityEngine.Random.Range(-0.2f, 0.2f), -5f));
			}
			cam_script.ThrowBlood(transform.position, blood_color, 35);
			sprite_renderer.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}

	public void PushBackCenter(Vector2 loc, float force) {
		// The offset is not normalized, so push strength grows with distance: a point 2 units away
		// with force 3 gives magnitude 6.
		PushBack(feet_v2 - loc, force);
	}
	public void PushBackCenterDead(Vector2 loc, float force) {
		PushBackDead(feet_v2 - loc, force);
	}
	public void PushBack(Vector2 dir, float force) {
		true_collider_2d.isTrigger = false;
		push_force = dir*force;
		pushed = 1f;
	}
	public void PushBackDead(Vector2 dir, float force) {
		if (hp == 0f) {
			true_collider_2d.isTrigger = false;
			push_force = dir*force;
			pushed = 1f;
		}
	}

}
