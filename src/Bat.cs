/*
 * A bat enemy driven by physics steps. Each FixedUpdate clears its velocity, measures the
 * direction and distance from its feet to the player's feet, then picks one behaviour in priority
 * order: knockback, stun, roaming while the player is dead, chasing on clear line of sight,
 * heading for the last sighting, or roaming. Update runs the timers the physics step reads: bite
 * cooldown, knockback decay, hurt tint and the facing-flip cooldown. Animation runs as a chain of
 * coroutines that NewAnim stops and restarts. Other scripts act on it through DamageHP and the
 * PushBack methods, which set the hp, push and animation state the loops react to.
 */
using UnityEngine;
using System.Collections;

public class Bat : MonoBehaviour {

	private float move_speed = 3.4f;
	private float atk_cd_time = 3f;
	private float range = 0.5f;
	private float damage = 0.1f;
	private float shove_force = 8.0f;
	private float roam_dist = 24f;
	private float sight_dist = 12f;

	public Sprite open_bite;
	public Sprite closed_bite;

	/// <summary>
	/// Seconds until the next bite is allowed; MoveToTarget only attacks when this is exactly zero.
	/// </summary>
	private float atk_cd;

	public MeltOnLava melt_script;
	public SpriteRenderer sprite_renderer;
	public SpriteRenderer bite_sprite_renderer;
	public Collider2D true_collider_2d;

	public Sprite[] move_anim;
	public Sprite[] hurt_anim;
	public Sprite[] death_anim;
	public float move_rate;
	public float hurt_rate;
	public float death_rate;
	public float hp;

	private Sprite[] current_anim;
	private int current_frame;
	private IEnumerator anim_routine;
	private float current_rate;

	private float turn_dist = 0.7f;

	public LayerMask layers;
	public Transform feet_pos;
	private GameObject player_go;
	private Transform player_feet_pos;
	public Rigidbody2D rigidbody_2d;
	public Collider2D collider_2d;

	private float dist;

	private float dir;
	private Vector2 dir_v2;

	private Vector2 feet_v2;
	private Vector2 player_feet_v2;

	private bool dead = false;

	private int anim_num = 0;

	private Player player_script;
	private MainCam cam_script;

	/// <summary>
	/// Physics steps left before Roam picks a new heading, counted down by one per roaming step.
	/// </summary>
	private float random_due = 100.0f;

	private bool spotted = false;
	private Vector2 last_spot;
	private Vector2 last_dir_v2;
	private int last_dir;

	private float step;
	private float fd_time;
	private float dist_per_step;

	/// <summary>
	/// Strength of the red hurt tint, set to 1 by a hit and faded to 0 over 0.2 s in Update.
	/// </summary>
	private float blood = 0.0f;

	private int drop_amount;
	private Color blood_color;

	//PUSH BACK//
	private float pushed = 0.0f;
	/// <summary>
	/// Knockback velocity per unit of push; pushed runs from 1 down to 0 and scales this in
	/// FixedUpdate.
	/// </summary>
	private Vector2 push_force;

	/// <summary>
	/// flip_cd_buildup grows by 0.2 per flip and decays by 1 per second, so rapid side-to-side
	/// flips are spaced further and further apart.
	/// </summary>
	private float flip_cd = 0.0f;
	private float flip_cd_buildup = 0.1f;

	// Use this for initialization.
	void Start () {
		// Speed, roam range and bite cooldown each vary per bat by up to 20% either way.
		move_speed *= Random.Range (0.8f, 1.2f);
		roam_dist *= Random.Range (0.8f, 1.2f);
		atk_cd_time *= Random.Range (0.8f, 1.2f);

		// The integer Range excludes its top, so the first heading change comes after 50 to 149
		// roaming steps.
		random_due = Random.Range (50, 150);

		fd_time = Time.fixedDeltaTime;
		// Distance covered in one physics step at full speed; used to decide when the bat is close
		// enough to stop.
		dist_per_step = move_speed * fd_time;
		last_dir_v2 = new Vector2 (1f, 0f);
		last_dir = 0;

		player_go = GameObject.FindWithTag ("Player");
		player_feet_pos = GameObject.FindWithTag ("Player Feet").GetComponent<Transform> ();
		player_script = player_go.GetComponent<Player> ();
		cam_script = Camera.main.gameObject.GetComponent<MainCam> ();

		drop_amount = Random.Range(1, 3);
		blood_color = new Color (0.9f, 0f, 0f);

		atk_cd = atk_cd_time;
		current_anim = move_anim;
		current_rate = move_rate;
		// Starting on a random frame keeps bats spawned together from flapping in step.
		current_frame = Random.Range (0, current_anim.Length);
		Animate ();
	}

	// Update is called once per frame.
	void Update () {
		if (blood > 0f && !dead) {
			// Dividing by 0.2 empties a full tint of 1 in 0.2 s; red stays at 1 while green and
			// blue are lowered.
			blood = Mathf.Max (0f, blood - Time.deltaTime / 0.2f);
			float bc = 1f - blood;
			sprite_renderer.color = new Color (1f, bc, bc);
		}

		atk_cd = Mathf.Max (0f, atk_cd - Time.deltaTime);
		// A fresh push of 1 decays in 1/3 s while alive and in 0.625 s once dead.
		if (hp > 0f) {
			pushed = Mathf.Max (0f, pushed - Time.deltaTime * 3f);
		} else {
			pushed = Mathf.Max (0f, pushed - Time.deltaTime * 1.6f);
		}
		// The hurt animation gives way to flapping once pushed drops under 0.75, which is where
		// the knockback slide ends.
		if (hp > 0f && pushed < 0.75f && anim_num != 0) {
			NewAnim (0);
		}
		flip_cd = Mathf.Max (0f, flip_cd - Time.deltaTime);
		flip_cd_buildup = Mathf.Max (0f, flip_cd_buildup - Time.deltaTime);
	}

	void FixedUpdate () {
		// The physical collider stays a trigger except during knockback or after death.
		if (hp > 0f && pushed == 0f) {
			true_collider_2d.isTrigger = true;
		}
		// Velocity is rebuilt every step; if no branch below sets it, the bat stands still.
		rigidbody_2d.velocity = Vector2.zero;

		feet_v2 = new Vector2 (feet_pos.position.x, feet_pos.position.y);
		player_feet_v2 = new Vector2 (player_feet_pos.position.x + player_script.border_distance, player_feet_pos.position.y);
		dir_v2 = (player_feet_v2 - feet_v2).normalized;
		dir = Mathf.Atan2 (dir_v2.y, dir_v2.x) * Mathf.Rad2Deg;
		dist = Vector2.Distance (feet_v2, player_feet_v2);

		// The checks run in priority order, so the first match decides the step; dead bats slide
		// at half the push, fading as pushed falls.
		if (hp == 0f && pushed > 0f) {
			rigidbody_2d.velocity = push_force * pushed * 0.5f;
		} else if (pushed > 0.75f) {
			// Example: pushed = 0.875 on a live bat gives push_force * 0.5, which falls to zero as
			// pushed reaches 0.75; after that the next branch holds the bat still until pushed is
			// 0.
			rigidbody_2d.velocity = push_force * (pushed - 0.75f) * 4f;
		} else if (pushed > 0f || hp == 0f) {
			rigidbody_2d.velocity = Vector2.zero;
		} else if (player_script.death && dist < roam_dist) {
			Roam ();
		} else if (dist < sight_dist) {
			DetectPlayer ();
		} else if (spotted) {
			MoveToLastTarget ();
		} else if (in_roam_dist) {
			Roam();
		}

		// Facing follows horizontal velocity only when not pushed, so a knockback slide does not
		// flip the sprite.
		if (pushed == 0f && flip_cd == 0f) {
			if (rigidbody_2d.velocity.x < 0f) {
				flip_cd = flip_cd_buildup;
				flip_cd_buildup += 0.2f;
				transform.localScale = new Vector3 (-1f, 1f, 1f);
			} else if (rigidbody_2d.velocity.x > 0f) {
				flip_cd = flip_cd_buildup;
				flip_cd_buildup += 0.2f;
				transform.localScale = new Vector3 (1f, 1f, 1f);
			}
		}
	}

	private bool in_roam_dist {
		get {
			if (dist < roam_dist) {
				return true;
			}
			return false;
		}
	}

	private void DetectPlayer() {
		// Any hit on the layers mask between the bat and the player counts as blocked sight.
		if (Physics2D.Raycast (feet_v2, dir_v2, dist, layers).collider != null) {
			if (spotted) {
				MoveToLastTarget ();
			} else {
				Roam ();
			}
		} else {
			// Detects the enemy by them moving towards the player
			MoveToTarget ();
			// Stores where and in which direction the player was seen, for MoveToLastTarget and
			// Roam to reuse.
			spotted = true;
			last_spot = player_feet_v2;
			last_dir_v2 = dir_v2;
			last_dir = Mathf.RoundToInt (dir);
		}
	}

	private void Roam() {
		// A random turn of plus or minus 45 or 90 degrees, every 80 to 299 roaming steps.
		if (random_due == 0f) {
			random_due = Random.Range (80, 300);
			switch (Random.Range (0, 4)) {
			case 0:
				last_dir += 45;
				last_dir_v2 = DegToVec (last_dir);
				break;
			case 1:
				last_dir -= 45;
				last_dir_v2 = DegToVec (last_dir);
				break;
			case 2:
				last_dir += 90;
				last_dir_v2 = DegToVec (last_dir);
				break;
			case 3:
				last_dir -= 90;
				last_dir_v2 = DegToVec (last_dir);
				break;
			}
		} else {
			random_due -= 1f;
		}
		// Snaps last_dir to a multiple of 45. For example, 100 gives rem 10 and becomes 90, while
		// 30 gives frac 0.67 and becomes 45. C# keeps the sign on %, so -100 gives rem -10 and
		// becomes -90.
		int rem = last_dir % 45;
		float frac = rem / 45.0f;
		// i picks which side the obstacle search tries first.
		int i = 1;
		if (Random.Range (0, 2) == 0) {
			i = -1;
		}
		if (frac < 0.5f) {
			last_dir -= rem;
		} else {
			last_dir += 45 - rem;
		}
		last_dir_v2 = DegToVec (last_dir);
		// Probes turn_dist ahead and, on each hit, turns by a growing offset. The offsets add up,
		// so the headings tried are +45, -45, +90, -90, +135, -135 and 180 from the start, with
		// sides swapped when i is -1. If all eight probes hit, no velocity is set this step.
		for (int j = 0; j < 8; j++) {
			RaycastHit2D ob = Physics2D.Raycast (feet_v2, last_dir_v2, turn_dist, layers);
			if (ob.collider != null) {
				switch (j) {
				case 0:
					last_dir += (45 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				case 1:
					last_dir -= (90 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				case 2:
					last_dir += (135 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				case 3:
					last_dir -= (180 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				case 4:
					last_dir += (225 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				case 5:
					last_dir -= (270 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				case 6:
					last_dir += (315 * i);
					last_dir_v2 = DegToVec (last_dir);
					break;
				}
			} else {
				// Setting j to 8 ends the search at the first clear heading.
				j = 8;
				MoveToRoam ();
			}
		}
	}

	private void MoveToTarget() {
		// The bat stops one step short of range and bites there if its cooldown has run out;
		// otherwise it waits in place.
		float to_next_stop = (dist - range);
		if (to_next_stop > dist_per_step) {
			Move (dir_v2 * move_speed);
		} else if (atk_cd == 0f) {
			Attack ();
		}
	}

	private void MoveToRoam() {
		MoveRoam (last_dir_v2 * move_speed);
	}

	private void MoveToLastTarget() {
		float last_spot_dist = Vector2.Distance (feet_v2, last_spot);
		last_dir_v2 = (last_spot - feet_v2).normalized;
		if (last_spot_dist > dist_per_step) {
			Move (last_dir_v2 * move_speed);
			last_spot_dist -= move_speed;
			if (last_spot_dist == 0f) {
				spotted = false;
			}
		} else {
			// Within one step, the velocity is the remaining distance, and the sighting is cleared
			// so later steps go back to detecting or roaming.
			Move (last_dir_v2 * last_spot_dist);
			spotted = false;
		}
	}

	private void Move(Vector2 vel) {
		rigidbody_2d.velocity = vel;
	}

	private void MoveRoam(Vector2 vel) {
		rigidbody_2d.velocity = vel;
	}

	private Vector2 DegToVec(float deg) {
		float deg_rad = deg * Mathf.Deg2Rad;
		return new Vector2 (Mathf.Cos (deg_rad), Mathf.Sin (deg_rad));
	}

	private void Animate() {
		// Frames only advance while the player is within roam_dist, but the timer chain keeps
		// running either way.
		if (dist < roam_dist) {
			sprite_renderer.sprite = current_anim [current_frame];
			if (current_frame < current_anim.Length - 1) {
				current_frame += 1;
			} else {
				current_frame = 0;
			}
		}
		// Stored so NewAnim can stop this chain before starting another; otherwise two chains
		// would advance frames at once.
		anim_routine = NextFrame (current_rate);
		StartCoroutine (anim_routine);
	}

	IEnumerator NextFrame(float f) {
		yield return new WaitForSeconds (f);
		Animate ();
	}

	public void DamageHP(float dmg) {
		// hp is clamped at 0, which lets the exact test hp == 0 mark death throughout.
		hp = Mathf.Max (0f, hp - dmg);
		if (!dead) {
			cam_script.Sleep ();
		}
		// dead makes the death effects run once; later hits on the corpse fall to the else branch
		// and throw blood, but Update skips the tint while dead.
		if (hp == 0f && !dead) {
			dead = true;
			// Turns off the main collider and makes the physical one solid, as during knockback.
			collider_2d.enabled = false;
			true_collider_2d.isTrigger = false;
			melt_script.hp = 0f;
			cam_script.EnemiesSlain (dist, transform.position);
			NewAnim (2);
			cam_script.ThrowBlood(transform.position, blood_color, 15);
			// Drops 1 or 2 gold, scattered up to 0.2 units around the body.
			for (int i = 0; i < drop_amount; i++) {
				cam_script.DropGold (new Vector3 (transform.position.x + Random.Range(-0.2f, 0.2f), transform.position.y + Random.Range(-0.2f, 0.2f), -5f));
			}
			iTween.MoveTo(sprite_renderer.gameObject, iTween.Hash("time", 0.5f, "y", -0.6f, "islocal", true));
			sprite_renderer.color = new Color (0.5f, 0.5f, 0.5f);
		} else {
			cam_script.ThrowBlood(transform.position, blood_color, 5);
			blood = 1.0f;
		}
	}

	private void NewAnim(int i) {
		// Stopping first keeps a single frame chain; an index outside 0 to 2 keeps the current
		// animation but still restarts it.
		StopCoroutine (anim_routine);
		anim_num = i;
		switch (i) {
		case 0:
			current_anim = move_anim;
			current_rate = move_rate;
			current_frame = 0;
			break;
		case 1:
			current_anim = hurt_anim;
			current_rate = hurt_rate;
			current_frame = 0;
			break;
		case 2:
			current_anim = death_anim;
			current_rate = death_rate;
			current_frame = 0;
			break;
		}
		Animate ();
	}

	private void Attack() {
		atk_cd = atk_cd_time;
		player_script.DamageHP (damage);
		player_script.DamageStun (feet_v2, shove_force);
		// The bite overlay shows the open sprite, then the closed one, for 0.033 s each, then
		// hides.
		StartCoroutine (BiteSprite());
	}

	IEnumerator BiteSprite() {
		bite_sprite_renderer.sprite = open_bite;
		bite_sprite_renderer.enabled = true;
		yield return new WaitForSeconds (0.033f);
		bite_sprite_renderer.sprite = closed_bite;
		yield return new WaitForSeconds (0.033f);
		bite_sprite_renderer.enabled = false;
	}

	public void PushBackCenter(Vector2 loc, float force) {
		// The push direction points away from loc and is not normalised, so farther bats are
		// pushed harder. For example, feet 2 units right of loc with force 3 gives push_force (6,
		// 0).
		PushBack (feet_v2 - loc, force);
	}

	public void PushBackCenterDead(Vector2 loc, float force) {
		PushBackDead (feet_v2 - loc, force);
	}

	public void PushBack(Vector2 dir, float force) {
		// The collider is solid during the push; FixedUpdate turns it back into a trigger once a
		// living bat's pushed reaches 0.
		true_collider_2d.isTrigger = false;
		push_force = dir * force;
		pushed = 1.0f;
		if (hp > 0f) {
			NewAnim (1);
		} else {
			NewAnim (2);
		}
	}

	public void PushBackDead(Vector2 dir, float force) {
		// Acts only on bats that are already dead, so it always plays the death animation.
		if (hp == 0f) {
			true_collider_2d.isTrigger = false;
			push_force = dir * force;
			pushed = 1.0f;
			if (hp > 0f) {
				NewAnim (1);
			} else {
				NewAnim (2);
			}
		}
	}
}
