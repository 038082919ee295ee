/*
 * Plant enemy that explodes when it touches the player or when its hp reaches zero. FixedUpdate
 * stores the direction and distance from its feet to the player's feet, offset by the player's
 * border_distance. Animate uses that distance to pause frames when the player is far, and the
 * touch hit uses the direction to shove the player. Animate and NextFrame call each other to form
 * a frame loop, which NewAnim stops and restarts when switching between move and death frames.
 * Splode runs once, guarded by dead: it drops gold, throws blood, shakes the screen and steps
 * through the explosion sprites.
 */
using UnityEngine;
using System.Collections;
using DigitalRuby.SoundManagerNamespace;

public class ExplodingPlant : MonoBehaviour {
	public AudioSource splosion;
	public SpriteRenderer sprite_renderer;
	public SpriteRenderer ex_sprite_renderer;
	public Sprite[] ex_sprites;
	public float ex_frame_time;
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
	private GameObject player_go;
	private Transform player_feet_pos;
	public Collider2D collider_2d;
	private float dist;
	private float damage = 0.3f;
	private float shove_force = 16;
	private float roam_dist = 24;
	private Vector2 dir_v2;
	private Vector2 feet_v2;
	private Vector2 player_feet_v2;
	private bool dead;
	private int anim_num;
	private Player player_script;
	private MainCam cam_script;
	private float blood; // 0 = no flash, 1 = full flash
	private int drop_amount;
	private Color blood_color;


	// Use this for initialization
	void Start () {
		player_go =  GameObject.FindWithTag("Player");
		player_feet_pos = GameObject.FindWithTag("Player Feet").GetComponent<Transform>();
		player_script = player_go.GetComponent<Player>();
		cam_script = Camera.main.gameObject.GetComponent<MainCam>();

		// The int overload of Random.Range excludes the maximum, so 1 or 2 gold drops.
		drop_amount = Random.Range(1, 3);
		blood_color = new Color(0.1f, 0.64f, 0.1f);

		current_anim = move_anim;
		current_rate = move_rate;
		// A random starting frame keeps several plants from animating in lockstep.
		current_frame = Random.Range(0, current_anim.Length);
		Animate();
	}

	// Update is called once per frame
	private
	void Update () {

		if (blood > 0 && !dead) {
			// The flash fades over 0.2 s; at 60 fps each frame removes about 0.083, and lowering
			// green and blue tints the sprite red.
			blood = Mathf.Max(0, blood - Time.deltaTime / 0.2f);
			float bl = 1 - blood;
			sprite_renderer.color = new Color(1, bl, bl);
		}

		// While alive, any animation other than move is swapped back. Splode sets hp to 0, so the
		// death animation is never replaced.
		if (hp > 0 && anim_num != 0) {
			NewAnim(0);

		}
	}

	private
	void FixedUpdate()
	{
		feet_v2 = new Vector2(feet_pos.position.x, feet_pos.position.y);
		player_feet_v2 = new Vector2(player_feet_pos.position.x + player_script.border_distance, player_feet_pos.position.y);

		dir_v2 = (player_feet_v2 - feet_v2).normalized;
		dist = Vector2.Distance(feet_v2, player_feet_v2);
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if(!dead && coll.CompareTag("Player"))
		{
			Splode();
			player_script.DamageHP(damage);
			// Shoves along dir_v2, from the plant's feet toward the player's feet as of the last
			// FixedUpdate.
			player_script.DamageStunDir(dir_v2, shove_force);
		}
	}

	/// <summary>
	/// Turns an angle in degrees into a unit vector: 90 gives (0, 1).
	/// </summary>
	Vector2 DegToVec (float deg)
	{
		float rad = deg * Mathf.Deg2Rad;

		return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
	}

	void Animate()
	{
		// When the player is farther than roam_dist, the frame doesn't advance but the timer still
		// restarts, so animation resumes once the player returns.
		if (dist < roam_dist) {
			sprite_renderer.sprite = current_anim [current_frame];
			if (current_frame < current_anim.Length - 1) {
				current_frame++;
			} else {
				current_frame = 0;
			}
		} 
		anim_routine = NextFrame (current_rate);
		StartCoroutine (anim_routine);
	}

	IEnumerator NextFrame(float f)
	{
		yield return new WaitForSeconds(f);

		Animate();
	}

	// DAMAGE
	public void DamageHP(float dmg)
	{
		// hp is clamped at 0, and the camera Sleep runs only while alive. The killing hit goes to
		// Splode. Any other hit, including hits after death, throws blood with a count of 5 and
		// restarts the flash, which Update shows only while alive.
		hp = Mathf.Max(0, hp - dmg);
		
		if(!dead)
		{
			cam_script.Sleep();
		}
		
		if (hp == 0 && !dead) {
			Splode();
		}
		else {
			cam_script.ThrowBlood(transform.position, blood_color, 5);
			blood = 1;
		}
	}
	
	// ANIMATION
	private
	void NewAnim(int i)
	{
		// Stops the running frame loop first, since Animate starts a new one and two loops would
		// both advance frames.
		StopCoroutine (anim_routine);
		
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
	private
	void Splode()
	{
		if (!dead) {
			dead = true;
			// Forcing hp to 0 keeps Update from switching back to the move animation.
			hp = 0;
			collider_2d.enabled = false;
			PlaySound(splosion);
			NewAnim(1);
			
			for (int i = 0; i < drop_amount; i++) {
				cam_script.DropGold(new Vector3(transform.position.x + Random.Range(-0.2f, 0.2f), transform.position.y + Random.Range(-0.2f, 0.2f), -5));
			}
			
			cam_script.ThrowBlood(transform.position, blood_color, 15);
			sprite_renderer.color = new Color(0.5f, 0.5f, 0.5f);
			cam_script.ShakeScreenPoint(new Vector2(transform.position.x, transform.position.y), 0.15f, 4);
			
			StartCoroutine(ExplodeNow());
		}
	}

	IEnumerator ExplodeNow()
	{
		// The renderer's current sprite shows first, then ex_sprites[1] to [4], each for
		// ex_frame_time. The array therefore needs at least five entries, and the whole burst
		// lasts five frame times.
		ex_sprite_renderer.enabled = true;

		yield return new WaitForSeconds(ex_frame_time);

		ex_sprite_renderer.sprite = ex_sprites[1];

		yield return new WaitForSeconds(ex_frame_time);

		ex_sprite_renderer.sprite = ex_sprites[2];

		yield return new WaitForSeconds(ex_frame_time);

		ex_sprite_renderer.sprite = ex_sprites[3];

		yield return new WaitForSeconds(ex_frame_time);

		ex_sprite_renderer.sprite = ex_sprites[4];

		yield return new WaitForSeconds(ex_frame_time);

		ex_sprite_renderer.enabled = false;
	}
	void PlaySound(AudioSource aud)
	{
		aud.PlayOneShotSoundManaged(aud.clip);
	}
}
