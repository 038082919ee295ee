/*
 * Runs a buried enemy that stays hidden until the player enters its trigger; after ready_in
 * seconds it surfaces, hurts the player if still inside, and alternately slams its left and right
 * hands. Start caches the camera and player scripts and hides the object. FixedUpdate measures the
 * distance between the two feet points and starts a slam tween whose completion callback calls
 * SlamLeft or SlamRight, while Update runs the cooldown and fades the hit tint. DamageHP lowers
 * hp, keeps the mole attacking, and on death stops the tweens, swaps sprites and scatters gold and
 * diamonds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mole : MonoBehaviour {

	public AudioSource spawn_source;
	public AudioSource fist_source;
	public AudioSource death_source;

	public GameObject ground_particles;
	public GameObject dust_particles;

	public GameObject left_hand;
	public GameObject right_hand;
	public GameObject body;

	public GameObject left_hand_shadow;
	public GameObject right_hand_shadow;

	public GameObject blood_go;
	public Sprite death_sprite;

	public SimpleAnimation simple_anim;

	Transform left_hand_shadow_t;
	Transform right_hand_shadow_t;

	Vector2 left_hand_v2;
	Vector2 right_hand_v2;

	public Transform feet_pos;

	Transform player_feet_pos;

	MainCam cam_script;
	Player player_script;

	// Use this for initialization
	void Start () {
		cam_script = Camera.main.gameObject.GetComponent<MainCam> ();
		player_script = GameObject.Find ("Player").GetComponent<Player> ();

		player_feet_pos = GameObject.FindWithTag ("Player Feet").GetComponent<Transform> ();

		left_hand_shadow_t = left_hand_shadow.GetComponent<Transform> ();
		right_hand_shadow_t = right_hand_shadow.GetComponent<Transform> ();

		// Hand hit points are read from the shadows at Start and never updated, so slams are
		// judged against those fixed points.
		left_hand_v2 = new Vector2 (left_hand_shadow_t.position.x, left_hand_shadow_t.position.y);
		right_hand_v2 = new Vector2 (right_hand_shadow_t.position.x, right_hand_shadow_t.position.y);

		blood_color = new Color (0.9f, 0, 0);

		// Integer Random.Range excludes the upper bound, so 10 to 19 gold and 3 to 5 diamonds drop
		// on death.
		drop_amount = Random.Range (10, 20);
		drop_amount_diamond = Random.Range (3, 6);

		// Starts fully transparent; ReadyT sets alpha back to 1 when the mole surfaces.
		iTween.ColorTo (this.gameObject, iTween.Hash ("time", 0, "a", 0));
	}
	
	// Update is called once per frame
	void Update () {
		if (blood > 0) {
			if (!death) {
				// blood falls from 1 to 0 over 0.2 s as g rises, so the tint goes from red (1,0,0)
				// back to white. Halfway through, g is 0.5.
				blood = Mathf.Max (0, blood - Time.deltaTime / 0.2f);
				float g = 1 - blood;

				iTween.ColorUpdate (body, iTween.Hash ("time", 0, "r", 1, "g", g, "b", g));
				iTween.ColorUpdate (left_hand, iTween.Hash ("time", 0, "r", 1, "g", g, "b", g));
				iTween.ColorUpdate (right_hand, iTween.Hash ("time", 0, "r", 1, "g", g, "b", g));
			}
		}

		if (ready) {
			// The cooldown starts at 1.8 and only runs once ready, so the first slam begins 1.8 s
			// after surfacing.
			atk_cd = Mathf.Max (0, atk_cd - Time.deltaTime);
		}
	}

	public float hp = 50;

	float ready_in = 2;
	float sight_range = 12;
	float atk_cd = 1.8f;
	float atk_cd_time = 1.8f;

	void FixedUpdate(){
		feet_v2 = new Vector2 (feet_pos.position.x, feet_pos.position.y);
		player_feet_v2 = new Vector2 (player_feet_pos.position.x, player_feet_pos.position.y);

		player_distance = Vector2.Distance (feet_v2, player_feet_v2);

		if (ready) {
			if (atk_cd == 0) {
				if (!death) {
					if (!player_script.death) {
						// attacked keeps slams going outside sight range: a hit sets it to 4, and
						// each slam takes one off.
						if (player_distance < sight_range || attacked > 0) {
							atk_cd = atk_cd_time;
							attacked--;

							// Hand and shadow rise over 0.8 s, then drop in 0.05 s. The drop's
							// completion calls SlamLeft or SlamRight by name, so those names must
							// stay in step. The 1.8 s cooldown outlasts this 0.85 s sequence.
							if (hand_to_slam == 1) {
								iTween.ColorTo (left_hand_shadow, iTween.Hash ("time", 0.8f, "a", 0.5f, "easetype", iTween.EaseType.easeOutCubic));
								iTween.ColorTo (left_hand_shadow, iTween.Hash ("time", 0.05f, "y", 0, "delay", 0.8f, "a", 1, "easetype", "linear"));

								iTween.MoveTo (left_hand, iTween.Hash ("time", 0.8f, "y", 1, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
								iTween.MoveTo (left_hand, iTween.Hash ("time", 0.05f, "y", 0, "delay", 0.8f, "islocal", true, "oncomplete", "SlamLeft", "oncompletetarget", this.gameObject, "easetype", "linear"));
							} else {
								iTween.ColorTo (right_hand_shadow, iTween.Hash ("time", 0.8f, "a", 0.5f, "easetype", iTween.EaseType.easeOutCubic));
								iTween.ColorTo (right_hand_shadow, iTween.Hash ("time", 0.05f, "y", 0, "delay", 0.8f, "a", 1, "easetype", "linear"));

								iTween.MoveTo (right_hand, iTween.Hash ("time", 0.8f, "y", 1, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
								iTween.MoveTo (right_hand, iTween.Hash ("time", 0.05f, "y", 0, "delay", 0.8f, "islocal", true, "oncomplete", "SlamRight", "oncompletetarget", this.gameObject, "easetype", "linear"));
							}

							// Flips between 1 and -1, alternating left and right slams.
							hand_to_slam *= -1;
						}
					}
				}
			}
		}
	}

	int smithy_touch;

	float player_distance;

	Vector2 feet_v2;
	Vector2 player_feet_v2;

	bool readying;
	public bool ready;

	void OnTriggerEnter2D(Collider2D coll){
		if (coll.CompareTag ("Player")) {
			smithy_touch ++;

			// readying starts the surfacing sequence only once. smithy_touch keeps counting
			// entries and exits, so ReadyT knows whether the player is still inside.
			if (readying == false) {
				readying = true;

				// The count is half of ready_in divided by the physics step, e.g. 2 * 0.5 / 0.02 =
				// 50.
				cam_script.ShakeScreen (new Vector2 (0.1f, 0), Mathf.RoundToInt (ready_in * 0.5f / Time.fixedDeltaTime));
				cam_script.mole_shake = true;

				StartCoroutine (ReadyT ());
			}
		}
	}

	void OnTriggerExit2D(Collider2D coll){
		if (coll.CompareTag ("Player")) {
			smithy_touch--;
		}
	}

	/// <summary>
	/// Linear falloff from 1 at distance 0 to 0 at distance 4 or more. At distance 1 it is 0.75,
	/// giving 0.225 damage and 37.5 stun on surfacing.
	/// </summary>
	float player_near{ get{ return Mathf.Max(0, (4 - player_distance) * 0.25f);}}

	IEnumerator ReadyT(){
		yield return new WaitForSeconds (ready_in);
		ready = true;

		cam_script.mole_shake = false;
		cam_script.ShakeScreen (new Vector2 (0, -0.32f), 2);
		cam_script.FadeTimeFrom (2e-7f, 0.0001f, 0.06f);

		iTween.ColorTo (this.gameObject, iTween.Hash ("time", 0, "a", 1));
		ground_particles.SetActive (true);
		dust_particles.SetActive (true);

		spawn_source.Play ();

		if (smithy_touch > 0) {
			player_script.DamageHP (0.3f * player_near);
			player_script.DamageStun (feet_v2, Mathf.Max (0f, 50 * player_near));
		}
	}

	int hand_to_slam = 1;

	void Slam(){
		cam_script.ShakeScreen (new Vector2 (0, 0.1f), 2);
		cam_script.DropMoleStalags ();

		fist_source.Play ();
	}

	void SlamLeft(){
		Slam ();

		float left_distance = Vector2.Distance (left_hand_v2, player_feet_v2);
		// Only a player within 1 unit of the hand point is hurt. At 0.4 units left_near is 0.6,
		// giving 0.18 damage and 12 stun.
		float left_near = Mathf.Max (0, 1 - left_distance);

		if (left_near > 0) {
			player_script.DamageHP (0.3f * left_near);
			player_script.DamageStun (left_hand_v2, Mathf.Max (0f, 20 * left_near));
		}
	}

	void SlamRight(){
		Slam ();

		float right_distance = Vector2.Distance (right_hand_v2, player_feet_v2);
		float right_near = Mathf.Max (0, 1 - right_distance);

		if (right_near > 0) {
			player_script.DamageHP (0.3f * right_near);
			player_script.DamageStun (right_hand_v2, Mathf.Max (0f, 20 * right_near));
		}
	}
		

	public bool death;
	int attacked = 0;

	float blood = 0;
	Color blood_color;

	int drop_amount;
	int drop_amount_diamond;

	public void DamageHP(float f){
		DamageHP (f, transform.position);
	}

	public void DamageHP(float f, Vector3 blood_pos){
		if (!death) {
			hp = Mathf.Max (0, hp - f);

			// Any hit, even from outside sight range, buys four more slams through the attacked
			// check in FixedUpdate.
			attacked = 4;

			cam_script.Sleep ();

			if (hp == 0) {
				death = true;

				cam_script.ThrowBlood (new Vector3(blood_pos.x, blood_pos.y, transform.position.z), blood_color, 10);

				iTween.Stop (left_hand);
				iTween.Stop (right_hand);

				iTween.Stop (left_hand_shadow);
				iTween.Stop (right_hand_shadow);

				iTween.Stop (body);

				death_source.Play ();

				simple_anim.frames = new Sprite[] { death_sprite,death_sprite,death_sprite,death_sprite };
				body.GetComponent<SpriteRenderer> ().sprite = death_sprite;

				iTween.ColorTo (left_hand, iTween.Hash ("time", 0, "a", 0, "easetype", "linear"));
				iTween.ColorTo (left_hand_shadow, iTween.Hash ("time", 0, "a", 0, "easetype", "linear"));

				iTween.ColorTo (right_hand, iTween.Hash ("time", 0, "a", 0, "easetype", "linear"));
				iTween.ColorTo (right_hand_shadow, iTween.Hash ("time", 0, "a", 0, "easetype", "linear"));

				iTween.ColorTo (body, iTween.Hash ("time", 0, "r", 0.5f, "g", 0.5f, "b", 0.5f));

				blood_go.SetActive (true);

				for (int i = 0; i < drop_amount; i++) {
					cam_script.DropGold (new Vector3 (transform.position.x + Random.Range (-0.7f, 0.7f), transform.position.y + Random.Range (-0.7f, 0.7f), -5));
				}

				for (int i = 0; i < drop_amount_diamond; i++) {
					cam_script.DropDiamond (new Vector3 (transform.position.x + Random.Range (-0.7f, 0.7f), transform.position.y + Random.Range (-0.7f, 0.7f), -5));
				}
			} else {
				// Non-fatal hits restart the red tint that Update fades over 0.2 s. Death skips
				// it, since Update stops fading once death is set.
				blood = 1;

				cam_script.ThrowBlood (new Vector3(blood_pos.x, blood_pos.y, transform.position.z), blood_color, 10);
			}
		}
	}

}
