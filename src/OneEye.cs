using UnityEngine;
using System.Collections;

/// <summary>
/// Floating eye that roams, chases the player's feet while it has a clear line to them, heads for
/// the last seen spot after losing them, bites in range and can be shoved back alive or dead. The
/// weapons push it with weight 14, between the bat's 20 and the rat's 10.
/// </summary>
public class OneEye : MonoBehaviour {

	private float move_speed = 3.1f;
	private float atk_cd_time = 2.5f;
	private float range = 0.5f;
	private float damage = 0.15f;
	private float shove_force = 9f;
	private float roam_dist = 24f;
	private float sight_dist = 10f;
	private float turn_dist = 0.7f;

	// Bite frames shown on bite_sprite_renderer, open then closed.
	public Sprite open_bite;
	public Sprite closed_bite;

	// MeltOnLava on the feet child (prnt = this object); hp 0 lets a dead eye melt in liquid.
	public MeltOnLava melt_script;
	// The body sprite child (with ZOnFoot); shows the animations and the hit tint.
	public SpriteRenderer sprite_renderer;
	// Bite overlay child, disabled at start.
	public SpriteRenderer bite_sprite_renderer;
	// The eye drawn over the body: a child with ZOnFootEye (feet = feet_pos) and a SpriteRenderer.
	public ZOnFootEye eye_script;
	public SpriteRenderer eye_sprite_renderer;
	// Collider on the feet child tagged "Enemy Feet": a trigger while alive, solid when shoved or dead.
	public Collider2D true_collider_2d;

	public Sprite[] move_anim;
	public Sprite[] hurt_anim;
	public Sprite[] death_anim;
	public float move_rate;
	public float hurt_rate;
	public float death_rate;
	public float hp = 1.5f;

	private Sprite[] current_anim;
	private int current_frame;
	private IEnumerator anim_routine;
	private float current_rate;

	// What blocks sight and roaming: the block layer (1 << 8), never the eye's own layer.
	public LayerMask layers;
	// The feet child; sight rays and distances start here.
	public Transform feet_pos;
	// Rigidbody2D on this object; every move sets its velocity.
	public Rigidbody2D rigidbody_2d;
	// The trigger collider tagged "Enemy" on this object, and its first Collider2D: the weapons
	// drop an eye once it is disabled.
	public Collider2D collider_2d;

	private GameObject player_go;
	private Transform player_feet_pos;
	private Player player_script;
	private MainCam cam_script;

	private float dist;
	private float dir;
	private Vector2 dir_v2;
	private Vector2 feet_v2;
	private Vector2 player_feet_v2;

	private bool dead = false;
	private int anim_num = 0;
	private float atk_cd;
	private float random_due;
	private float dist_per_step;

	private bool spotted = false;
	private Vector2 last_spot;
	private Vector2 last_dir_v2;
	private int last_dir;

	private float blood = 0f;
	private int drop_amount;
	private Color blood_color;

	private float pushed = 0f;
	private Vector2 push_force;

	private float flip_cd = 0f;
	private float flip_cd_buildup = 0.1f;

	// Headings tried in turn when the way ahead is blocked, as offsets from the current heading.
	private static readonly int[] turn_offsets = { 0, 45, -45, 90, -90, 135, -135, 180 };

	void Start () {
		// Spreads a group's speed, reach and cooldown by 0.8 to 1.2 so they do not move in step.
		move_speed *= Random.Range (0.8f, 1.2f);
		roam_dist *= Random.Range (0.8f, 1.2f);
		atk_cd_time *= Random.Range (0.8f, 1.2f);
		random_due = Random.Range (50, 150);

		dist_per_step = move_speed * Time.fixedDeltaTime;
		last_dir_v2 = new Vector2 (1f, 0f);
		last_dir = 0;

		player_go = GameObject.FindWithTag ("Player");
		player_feet_pos = GameObject.FindWithTag ("Player Feet").GetComponent<Transform> ();
		player_script = player_go.GetComponent<Player> ();
		cam_script = Camera.main.gameObject.GetComponent<MainCam> ();

		// Integer range leaves out the max: 2 or 3 gold.
		drop_amount = Random.Range (2, 4);
		blood_color = new Color (0.9f, 0f, 0f);

		atk_cd = atk_cd_time;
		current_anim = move_anim;
		current_rate = move_rate;
		current_frame = Random.Range (0, current_anim.Length);
		Animate ();
	}

	void Update () {
		if (blood > 0f && !dead) {
			// The red hit tint fades over 0.2 s.
			blood = Mathf.Max (0f, blood - Time.deltaTime / 0.2f);
			float bc = 1f - blood;
			Tint (new Color (1f, bc, bc));
		}

		atk_cd = Mathf.Max (0f, atk_cd - Time.deltaTime);
		// A shove decays in about 0.33 s alive and 0.625 s dead.
		if (hp > 0f) {
			pushed = Mathf.Max (0f, pushed - Time.deltaTime * 3f);
		} else {
			pushed = Mathf.Max (0f, pushed - Time.deltaTime * 1.6f);
		}
		if (hp > 0f && pushed < 0.75f && anim_num != 0) {
			NewAnim (0);
		}
		flip_cd = Mathf.Max (0f, flip_cd - Time.deltaTime);
		flip_cd_buildup = Mathf.Max (0f, flip_cd_buildup - Time.deltaTime);
	}

	void FixedUpdate () {
		// Back to a trigger only once a shove has fully decayed, so it never sticks to the player.
		if (hp > 0f && pushed == 0f) {
			true_collider_2d.isTrigger = true;
		}
		// Cleared every step; a branch below must set it again or the eye hangs still.
		rigidbody_2d.velocity = Vector2.zero;

		feet_v2 = new Vector2 (feet_pos.position.x, feet_pos.position.y);
		player_feet_v2 = new Vector2 (player_feet_pos.position.x + player_script.border_distance, player_feet_pos.position.y);
		dir_v2 = (player_feet_v2 - feet_v2).normalized;
		dir = Mathf.Atan2 (dir_v2.y, dir_v2.x) * Mathf.Rad2Deg;
		dist = Vector2.Distance (feet_v2, player_feet_v2);

		// Same order as the bat: dead glide, the strong first quarter of a shove, a freeze for the
		// rest of it, then the AI.
		if (hp == 0f && pushed > 0f) {
			rigidbody_2d.velocity = push_force * pushed * 0.5f;
		} else if (pushed > 0.75f) {
			rigidbody_2d.velocity = push_force * (pushed - 0.75f) * 4f;
		} else if (pushed > 0f || hp == 0f) {
			rigidbody_2d.velocity = Vector2.zero;
		} else if (player_script.death && dist < roam_dist) {
			Roam ();
		} else if (dist < sight_dist) {
			DetectPlayer ();
		} else if (spotted) {
			MoveToLastTarget ();
		} else if (dist < roam_dist) {
			Roam ();
		}

		// Each flip lengthens the wait before the next, damping fast back-and-forth turning.
		if (pushed == 0f && flip_cd == 0f && rigidbody_2d.velocity.x != 0f) {
			flip_cd = flip_cd_buildup;
			flip_cd_buildup += 0.2f;
			transform.localScale = new Vector3 (rigidbody_2d.velocity.x < 0f ? -1f : 1f, 1f, 1f);
		}
	}

	private void DetectPlayer () {
		// Any block between the eye and the player hides the player.
		if (Physics2D.Raycast (feet_v2, dir_v2, dist, layers).collider != null) {
			if (spotted) {
				MoveToLastTarget ();
			} else {
				Roam ();
			}
		} else {
			MoveToTarget ();
			// Remembered so the eye keeps going there after losing sight, and roams on from the
			// chase heading.
			spotted = true;
			last_spot = player_feet_v2;
			last_dir_v2 = dir_v2;
			last_dir = Mathf.RoundToInt (dir);
		}
	}

	private void Roam () {
		// Every 80 to 299 steps the heading turns by 45 or 90 degrees either way.
		if (random_due == 0f) {
			random_due = Random.Range (80, 300);
			last_dir += (Random.Range (0, 2) == 0 ? 45 : 90) * (Random.Range (0, 2) == 0 ? 1 : -1);
		} else {
			random_due -= 1f;
		}
		// Roaming keeps to the eight 45 degree headings.
		last_dir = Mathf.RoundToInt (last_dir / 45f) * 45;
		// Which side is tried first is picked at random, so a wall does not always turn it one way.
		int side = Random.Range (0, 2) == 0 ? 1 : -1;
		int start_dir = last_dir;
		for (int j = 0; j < turn_offsets.Length; j++) {
			last_dir = start_dir + turn_offsets [j] * side;
			last_dir_v2 = DegToVec (last_dir);
			if (Physics2D.Raycast (feet_v2, last_dir_v2, turn_dist, layers).collider == null) {
				rigidbody_2d.velocity = last_dir_v2 * move_speed;
				return;
			}
		}
		// Walled in on all eight sides: it stays put this step.
	}

	private void MoveToTarget () {
		// Stops range short of the player's feet and bites there once the cooldown is over.
		if (dist - range > dist_per_step) {
			rigidbody_2d.velocity = dir_v2 * move_speed;
		} else if (atk_cd == 0f) {
			Attack ();
		}
	}

	private void MoveToLastTarget () {
		float last_spot_dist = Vector2.Distance (feet_v2, last_spot);
		last_dir_v2 = (last_spot - feet_v2).normalized;
		if (last_spot_dist > dist_per_step) {
			rigidbody_2d.velocity = last_dir_v2 * move_speed;
		} else {
			// The last step lands on the spot; nothing more to follow.
			rigidbody_2d.velocity = last_dir_v2 * (last_spot_dist / Time.fixedDeltaTime);
			spotted = false;
		}
	}

	/// <summary>
	/// Degrees to unit vector, e.g. 0 gives (1, 0) and 90 gives (0, 1).
	/// </summary>
	private Vector2 DegToVec (float deg) {
		float deg_rad = deg * Mathf.Deg2Rad;
		return new Vector2 (Mathf.Cos (deg_rad), Mathf.Sin (deg_rad));
	}

	private void Tint (Color c) {
		sprite_renderer.color = c;
		eye_sprite_renderer.color = c;
	}

	private void Animate () {
		// Frames only advance near the player, but the loop keeps rescheduling itself.
		if (dist < roam_dist && current_anim.Length > 0) {
			sprite_renderer.sprite = current_anim [current_frame];
			current_frame = (current_frame + 1) % current_anim.Length;
		}
		anim_routine = NextFrame (current_rate);
		StartCoroutine (anim_routine);
	}

	IEnumerator NextFrame (float f) {
		yield return new WaitForSeconds (f);
		Animate ();
	}

	/// <summary>
	/// 0 is move, 1 hurt, 2 death. The old loop is stopped first so only one runs.
	/// </summary>
	private void NewAnim (int i) {
		StopCoroutine (anim_routine);
		anim_num = i;
		current_frame = 0;
		if (i == 0) {
			current_anim = move_anim;
			current_rate = move_rate;
		} else if (i == 1) {
			current_anim = hurt_anim;
			current_rate = hurt_rate;
		} else {
			current_anim = death_anim;
			current_rate = death_rate;
		}
		Animate ();
	}

	private void Attack () {
		atk_cd = atk_cd_time;
		player_script.DamageHP (damage);
		// The shove on the player starts from the eye's feet.
		player_script.DamageStun (feet_v2, shove_force);
		StartCoroutine (BiteSprite ());
	}

	IEnumerator BiteSprite () {
		bite_sprite_renderer.sprite = open_bite;
		bite_sprite_renderer.enabled = true;
		yield return new WaitForSeconds (0.033f);
		bite_sprite_renderer.sprite = closed_bite;
		yield return new WaitForSeconds (0.033f);
		bite_sprite_renderer.enabled = false;
	}

	/// <summary>
	/// hp never drops under 0; the dead flag makes the death block run once.
	/// </summary>
	public void DamageHP (float dmg) {
		hp = Mathf.Max (0f, hp - dmg);
		if (!dead) {
			cam_script.Sleep ();
		}
		if (hp == 0f && !dead) {
			dead = true;
			// The weapons drop an eye whose first collider is off.
			collider_2d.enabled = false;
			// The body stays solid so the corpse can still be shoved.
			true_collider_2d.isTrigger = false;
			melt_script.hp = 0f;
			cam_script.EnemiesSlain (dist, transform.position);
			NewAnim (2);
			cam_script.ThrowBlood (transform.position, blood_color, 15);
			for (int i = 0; i < drop_amount; i++) {
				cam_script.DropGold (new Vector3 (transform.position.x + Random.Range (-0.2f, 0.2f), transform.position.y + Random.Range (-0.2f, 0.2f), -5f));
			}
			Tint (new Color (0.5f, 0.5f, 0.5f));
			// The fallen eye no longer floats ahead of its body.
			eye_script.Died ();
		} else {
			cam_script.ThrowBlood (transform.position, blood_color, 5);
			blood = 1f;
		}
	}

	public void PushBackCenter (Vector2 loc, float force) {
		// Not normalized, like the siblings: the push grows with the distance from loc.
		PushBack (feet_v2 - loc, force);
	}

	public void PushBackCenterDead (Vector2 loc, float force) {
		PushBackDead (feet_v2 - loc, force);
	}

	public void PushBack (Vector2 dir, float force) {
		true_collider_2d.isTrigger = false;
		push_force = dir * force;
		pushed = 1f;
		NewAnim (hp > 0f ? 1 : 2);
	}

	public void PushBackDead (Vector2 dir, float force) {
		// Living eyes ignore this push.
		if (hp == 0f) {
			PushBack (dir, force);
		}
	}
}
