/*
 * An enemy frog that loops its move animation and flashes red when hurt. When the player's feet
 * are in range, off cooldown and unblocked by a raycast, it plays three attack frames and asks the
 * camera script for four projectiles. PushBack calls set a decaying pushed timer that drives
 * knockback in FixedUpdate. Kill switches to the death animation, drops gold and blood, and leaves
 * the corpse pushable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Frog : MonoBehaviour {
	public SpriteRenderer sprite_renderer;
	public MeltOnLava melt_script;
	public Sprite[] atk_sprites;
	public Sprite[] move_anim;
	public float move_rate;
	public Sprite[] death_anim;
	public float death_rate;
	public float hp;
	private Sprite[] current_anim;
	private int current_frame;
	private IEnumerator anim_routine;
	private float current_rate;
	public Transform feet_pos;
	private float range = 10.0f;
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
	private float damage = 0.2f;
	private float shove_force = 8.0f;
	private float projectile_speed = 4.2f;
	private float blood;
	private int drop_amount;
	private Color blood_color;
	public LayerMask layers;
	private float atk_cd;
	private float atk_cd_time = 3.2f;
	private float pushed;
	private Vector2 push_force;
	public Collider2D true_collider_2d;
	public Rigidbody2D rigidbody_2d;
	private float roam_dist = 24.0f;
	private void Start () {
		// Spreads each frog's cooldown by up to 20%: the base 3.2 s becomes anything from 2.56 to
		// 3.84 s.
		atk_cd_time *= Random.Range (0.8f, 1.2f);
		player_go = GameObject.FindWithTag("Player");
		player_feet_pos = GameObject.FindWithTag("Player Feet").GetComponent<Transform>();
		player_script = player_go.GetComponent<Player>();
		cam_script = Camera.main.gameObject.GetComponent<MainCam>();
		// The upper bound of an integer Random.Range is exclusive, so this gives 3 or 4 gold.
		drop_amount = Random.Range(3,5);
		blood_color = new Color(0.9f,0,0.2f);
		current_anim = move_anim;
		current_rate = move_rate;
		current_frame = Random.Range(0,current_anim.Length);
		// Starts the self-rescheduling animation loop, which NewAnim later stops and restarts.
		Animate();
	}
	private void Update(){
		if(blood > 0f && !dead){
			// Blood drains from 1 to 0 in 0.2 s; green and blue track 1 - blood, so a hit tints
			// full red and fades back to white.
			blood = Mathf.Max(0f, blood - Time.deltaTime / 0.2f); 
			float inv_blood = (1f - blood);
			sprite_renderer.color = new Color(1f,inv_blood,inv_blood);
		}
		if(hp > 0 && anim_num != 0){
			NewAnim(0);
		}
		atk_cd = Mathf.Max(0f, atk_cd - Time.deltaTime);
		if(hp > 0f){
			// At these rates a full push of 1 wears off in about 0.33 s alive and 0.625 s dead.
			pushed = Mathf.Max (0f, pushed - Time.deltaTime * 3f);
		}
		else{
			pushed = Mathf.Max (0f, pushed - Time.deltaTime * 1.6f);
		}
	}
	private void FixedUpdate(){
		// Once a push ends, the solid collider that PushBack set goes back to being a trigger.
		if(hp > 0f && pushed == 0f)
		{
			true_collider_2d.isTrigger = true;
		}
		// Velocity is zeroed each step, so the frog moves only while the push branches below set
		// it.
		rigidbody_2d.velocity = Vector2.zero;
		feet_v2 = new Vector2(feet_pos.position.x, feet_pos.position.y);
		player_feet_v2 = new Vector2(player_feet_pos.position.x + player_script.border_distance, player_feet_pos.position.y);
		dir_v2 = (player_feet_v2 - feet_v2).normalized;
		dist = Vector2.Distance(feet_v2, player_feet_v2);
		if(hp == 0f && pushed > 0f){
			rigidbody_2d.velocity = push_force * pushed * 0.5f;
		}
		else if(pushed > 0.75f){
			rigidbody_2d.velocity = push_force * (pushed - 0.75f) * 4f;
		}
		else if(pushed > 0f || hp == 0f){
			rigidbody_2d.velocity = Vector2.zero;
		}
		if(dist < range && atk_cd == 0f && !dead && clear_shot){
			atk_cd = atk_cd_time;
			Attack();
		}
	}
	private void Attack(){
		StartCoroutine(AttackRoutine());
	}
	/// <summary>
	/// Death is rechecked after every 0.1 s wait because the frog can die partway through the
	/// wind-up.
	/// </summary>
	private IEnumerator AttackRoutine(){
		if(!dead){
			yield return new WaitForSeconds(0.1f); 
			if(!dead){
				sprite_renderer.sprite = atk_sprites[1];
			}
			yield return new WaitForSeconds(0.1f); 
			if(!dead){
				sprite_renderer.sprite = atk_sprites[2];
			}
			yield return new WaitForSeconds(0.1f); 
			if(!dead){
				sprite_renderer.sprite = atk_sprites[0];
				// A coin flip picks either the four axis directions or the four diagonals.
				if(Random.Range(0,2) == 0){
					FireTo(new Vector2(1f,0f));
					FireTo(new Vector2(-1f,0f));
					FireTo(new Vector2(0f,1f));
					FireTo(new Vector2(0f,-1f));
				}
				else{
					FireTo(new Vector2(1f,1f).normalized);
					FireTo(new Vector2(-1f,1f).normalized);
					FireTo(new Vector2(1f,-1f).normalized);
					FireTo(new Vector2(-1f,-1f).normalized);
				}
			}
		}
	}
	private void FireTo(Vector2 vec2){
		cam_script.EnemyProjectile(new Vector3(transform.position.x,transform.position.y,-0.5f), damage, vec2, projectile_speed, shove_force);
	}
	/// <summary>
	/// True when the ray from the feet toward the player hits nothing on the given layers; it reads
	/// the values FixedUpdate just computed.
	/// </summary>
	private bool clear_shot{get{
			return Physics2D.Raycast(feet_v2, dir_v2, dist, layers).collider == null;
		}}
	private Vector2 DegToVec(float deg){
		// For example, 90 degrees gives (0, 1).
		float rad = deg * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(rad),Mathf.Sin(rad));
	}
	private void Animate(){
		// Frames advance only within roam_dist of the player, but the next tick is always
		// scheduled. Before the first FixedUpdate, dist is 0, so the starting frame is shown.
		if(dist < roam_dist){
			sprite_renderer.sprite = current_anim[current_frame];
			if(current_frame < current_anim.Length - 1){
				current_frame++;
			}
			else{
				current_frame = 0;
			}
		}
		// The routine is kept so NewAnim can stop the pending tick before restarting.
		anim_routine = NextFrame(current_rate);
		StartCoroutine(anim_routine);
	}
	private IEnumerator NextFrame(float f){
		yield return new WaitForSeconds(f); 
		Animate();
	}
	/// <summary>
	/// hp is clamped at 0. Hits on a corpse skip Kill and take the else branch, so they still throw
	/// blood.
	/// </summary>
	public void DamageHP(float dmg){
		hp = Mathf.Max(0f, hp - dmg);
		if(!dead){
			cam_script.Sleep();
		}
		if(hp == 0f && !dead){
			Kill ();
		} else {
			cam_script.ThrowBlood(transform.position, blood_color, 5);
			blood = 1.0f;
		}
	}
	/// <summary>
	/// Index 0 selects the move set and 1 the death set; both restart at frame 0.
	/// </summary>
	private void NewAnim(int i){
		StopCoroutine(anim_routine);
		anim_num = i;
		switch(i){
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
		// hp must already be 0, and dead makes the death effects run once.
		if(hp == 0f && !dead){
			dead = true;
			collider_2d.enabled = false;
			true_collider_2d.isTrigger = false;
			melt_script.hp = 0f;
			NewAnim(1);
			for(int i = 0; i < drop_amount; i++){
				cam_script.DropGold(new Vector3(transform.position.x + Random.Range(-0.2f,0.2f), transform.position.y + Random.Range(-0.2f,0.2f),-5));
			}
			cam_script.ThrowBlood(transform.position, blood_color, 35);
			sprite_renderer.color = new Vector4(0.5f,0.5f,0.5f,1f);
		}
	}
	public void PushBackCenter(Vector2 loc, float force){
		// The offset is not normalized, so the push grows with distance from loc.
		PushBack(feet_v2 - loc, force);
	}
	public void PushBackCenterDead(Vector2 loc, float force){
		PushBackDead(feet_v2 - loc, force);
	}
	public void PushBack(Vector2 dir, float force){
		true_collider_2d.isTrigger = false;
		push_force = dir * force; 
		pushed = 1.0f;
	}
	public void PushBackDead(Vector2 dir, float force){
		// Only corpses respond, which lets a caller push dead frogs alone.
		if(hp == 0f){
			true_collider_2d.isTrigger = false;
			push_force = dir * force; 
			pushed = 1.0f;
		}
	}
}
