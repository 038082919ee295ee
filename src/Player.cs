/*
 * Drives the player character: it reads keyboard, mouse or gamepad input, moves the Rigidbody2D,
 * aims and fires five weapons, handles pickups and hazards, and draws the HUD with immediate-mode
 * GUI. Update runs the countdown timers first, then input, facing, weapon rotation and lava
 * damage, while FixedUpdate applies the enemy slow, velocity, wall raycasts and recoil decay.
 * Reload timers, stun time and slow time all count down to exactly zero, and most gates test for
 * that zero. Weapon levels, ammo, cash, hp and the current weapon index persist through
 * PlayerPrefs between levels, and Start must load the level number before InitWeapons decides
 * whether to refill or reload ammo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PixelArtRotation;

public class Player : MonoBehaviour {

	/// <summary>
	/// Current spendable cash; Cash adds to both this and total_cash and saves both to PlayerPrefs.
	/// </summary>
	private int cash;

	public AudioSource blaster_fire_source;
	public AudioSource force_gun_fire_source;
	public AudioSource launcher_fire_source;
	public AudioSource soloshot_fire_source;
	public AudioSource pulse_rifle_fire_source;
	public AudioSource weapon_switch_source;
	public AudioSource foot_steps_source;
	public AudioSource hp_pickup_source;
	public AudioSource ammo_pickup_source;
	public AudioSource core_pickup_source;
	public AudioSource gold_collect_source;
	public AudioSource hurt_source;
	public AudioSource lava_source;
	public AudioSource water_source;
	public AudioSource fall_intro_source;
	public Sprite fall_sprite;

	public Texture2D hp_2d;
	public Texture2D cash_2d;
	public Texture2D ammo_2d;
	public Texture2D ammo_2d_border;
	public Texture2D hp_border_2d;
	public Texture2D ammo_red_2d;
	public Texture2D ammo_blue_2d;
	public Texture2D ammo_yellow_2d;
	public Texture2D ammo_purple_2d;
	public Texture2D ammo_green_2d;
	public Texture2D ammo_red_2d_border;
	public Texture2D ammo_blue_2d_border;
	public Texture2D ammo_yellow_2d_border;
	public Texture2D ammo_purple_2d_border;
	public Texture2D ammo_green_2d_border;
	public GunReloadAnim blaster_anim;
	public GunReloadAnim force_gun_anim;
	public GunReloadAnim launcher_anim;
	public GunReloadAnim soloshot_anim;
	public GunReloadAnim pulse_rifle_anim;

	public SpriteRenderer blaster_flash;
	public SpriteRenderer force_gun_flash;
	public SpriteRenderer launcher_flash;
	public SpriteRenderer soloshot_flash;
	public SpriteRenderer pulse_rifle_flash;

	public Transform rotate_transform;
	public GameObject rotate_aim_go;
	/// <summary>
	/// Last non-zero right-stick direction, kept so the aim holds when the stick is released; Start
	/// sets it to (1, 0).
	/// </summary>
	Vector2 last_gamepad_axis;
	Texture2D white_2d;
	Texture2D red_2d;
	Texture2D black_hud_2d;
	int screen_width;
	/// <summary>
	/// Count of merchant triggers the player overlaps; ChangeWeapon does nothing unless this is
	/// above zero.
	/// </summary>
	int merchants;
	Rect hp_2d_rect;
	Rect cash_2d_rect;
	Rect ammo_2d_rect;
	Rect hp_border_2d_rect;
	Rect cash_text_rect;
	Rect cash_text_black_rect;
	Rect ammo_text_rect;
	Rect ammo_text_black_rect;
	Rect max_ammo_text_rect;
	Rect max_ammo_text_black_rect;
	Rect black_hud_rect;
	Rect level_num_rect;
	Rect level_num_black_rect;
	GUIStyle hud_style;
	GUIStyle hud_black_style;
	GUIStyle hud_small_style;
	GUIStyle hud_small_black_style;
	GUIStyle level_num_style;
	GUIStyle level_num_black_style;
	int level_num;
	public GUISkin main_font;
	public float hp = 1f;
	/// <summary>
	/// Seconds the level banner stays on screen; HudGUI uses min(1, value) as alpha, so it is
	/// opaque for three seconds and fades over the last one.
	/// </summary>
	float level_num_fade = 4f;
	float move_speed = 5f;
	float water_slow = 0.5f;
	float blaster_bullet_speed = 32f;
	float launcher_bullet_speed = 12f;
	float soloshot_bullet_speed = 28f;
	string weapon = "blaster";
	int smoke_ps_er = 50;
	int fire_ps_er = 50;
	int dust_ps_er = 70;
	int splash_ps_er = 18;
	/// <summary>
	/// Stays true until RecoverFall, and HandleAnim skips all run and idle animation while it is
	/// set.
	/// </summary>
	bool falling = true;
	/// <summary>
	/// Velocity kick added to movement after a shot; UpdateRecoil halves it every fixed step.
	/// </summary>
	Vector2 recoil;

	int weapon_i;
	float blaster_reload_time;
	float blaster_reload;
	float force_gun_reload_time;
	float force_gun_reload;
	float launcher_reload_time;
	float launcher_reload;
	float soloshot_reload_time;
	float soloshot_reload;
	float pulse_rifle_reload_time;
	float pulse_rifle_reload;
	public int blaster_level;
	public int force_gun_level;
	public int launcher_level;
	public int soloshot_level;
	public int pulse_rifle_level;
	int blaster_ammo;
	int force_gun_ammo;
	int launcher_ammo;
	int soloshot_ammo;
	int pulse_rifle_ammo;
	int blaster_ammo_max;
	int force_gun_ammo_max;
	int launcher_ammo_max;
	int soloshot_ammo_max;
	int pulse_rifle_ammo_max;
	public GameObject badger_gps_go;
	MainCam cam_script;
	int total_cash;
	public bool loading;
	/// <summary>
	/// Enemy-feet colliders currently overlapped; EnemySlow refreshes the slow timer while any of
	/// them is still live and enabled.
	/// </summary>
	List<Collider2D> enemy_slow = new List<Collider2D>();
	List<Collider2D> remove_enemy_slow = new List<Collider2D>();
	float enemy_slow_time = 0.1f;
	int facing = 1;
	/// <summary>
	/// Sign flipped before every blaster and soloshot bullet, so successive spread offsets
	/// alternate sides; the two weapons share it.
	/// </summary>
	int blaster_switch = 1;
	float damage_stun_time = 0.2f;
	/// <summary>
	/// HP packs and ammo drops in trigger range; the del_ lists collect items to remove after
	/// iterating, since a list cannot be changed inside its own foreach.
	/// </summary>
	List<GameObject> hp_drops = new List<GameObject>();
	List<GameObject> del_hp_drops = new List<GameObject>();
	List<GameObject> ammo_drops = new List<GameObject>();
	List<GameObject> del_ammo_drops = new List<GameObject>();
	public GameObject blaster_bullet_pool;
	GameObject[] blaster_bullets;
	public GameObject launcher_bullet_pool;
	GameObject[] launcher_bullets;
	public GameObject soloshot_bullet_pool;
	GameObject[] soloshot_bullets;
	public ParticleSystem smoke_ps;
	public ParticleSystem fire_ps;
	public ParticleSystem dust_ps;
	public ParticleSystem splash_ps;
	public Animator anim;
	public Transform feet_transform;
	public Transform smithy_sprite_transform;
	GameObject smithy_sprite_go;
	SpriteRenderer smithy_sprite;
	public bool lock_movement = true;
	public GameObject[] weapons_go;
	public Transform[] weapons_sprite_transform;
	public Transform[] weapons_muzzle;
	public Transform[] weapons_muzzle_point;
	public PixelRotation[] weapons_rotate_script;
	public Transform force_gun_collider_transform;
	public ForceGunCollider force_gun_collider_script;
	public Transform pulse_rifle_collider_transform;
	public PulseRifleCollider pulse_rifle_collider_script;
	public SpriteRenderer pulse_ray_sprite_renderer;
	public Transform pulse_ray_transform;
	bool freeze_ray;
	

	public Vector3 weapon_local_pos;
	public Transform weapon_transform;
	public Transform weapon_sprite_transform;
	public Transform weapon_muzzle;
	public Transform weapon_muzzle_point;
	PixelRotation weapon_rotate_script;
	public PixelRotation pulse_beam_rotate_script;
	public Transform pulse_rifle_beam_point;
	Vector2 axii;
	public Vector2 aim_vector;
	Vector3 aim_vector3;
	float aim_angle;
	Rigidbody2D rigidbody_2d;
	float enemy_slow_t;
	float enemy_slow_f;
	/// <summary>
	/// Overlap counters rather than flags, so standing across two water or lava triggers does not
	/// end the wading state when only one is left.
	/// </summary>
	int water_contacts;
	int lava_contacts;
	bool normal_death;
	bool water_death;
	bool lava_death;
	bool gamepad_connected;
	public bool lock_weapon = false;
	/// <summary>
	/// True after any of the three death kinds; HPDmg sets exactly one of them, choosing lava over
	/// water over a normal death.
	/// </summary>
	public bool death { get { return normal_death || water_death || lava_death; } }
	float damage_stun;
	Vector2 shove_vel;
	public LayerMask block_layer;
	/// <summary>
	/// Signed push-back from a wall within 0.75 units, set by BorderDistance each fixed step.
	/// </summary>
	public float border_distance;
	Vector2 left_v2;
	Vector2 right_v2;
	float sound_volume;

	void Awake () {
		// Footstep, water and lava loops are silenced by setting volume to zero rather than
		// stopping them, and this saved volume is what FeetSound restores.
		sound_volume = PlayerPrefs.GetFloat("sound_volume");
		StopFeetSounds();
	}

	void Start () {
		rigidbody_2d = GetComponent<Rigidbody2D>();
		cam_script = Camera.main.GetComponent<MainCam>();
		// Picks the first PixelRotation among children; SelectWeapon replaces it with the entry
		// for the saved weapon a few steps later.
		weapon_rotate_script = GetComponentInChildren<PixelRotation>();	
		gamepad_connected = PlayerPrefs.GetInt("gamepad") == 1;
		// With a gamepad the stick aim marker is shown and the mouse cursor hidden, and Controls
		// reads the aim axes instead of the mouse.
		if(gamepad_connected){
			rotate_aim_go.SetActive(true);
			Cursor.visible = false;
		}	

		smithy_sprite_go = smithy_sprite_transform.gameObject;
		smithy_sprite = smithy_sprite_go.GetComponent<SpriteRenderer>();

		// Matches the HUD colour to the blaster until SelectWeapon sets the saved weapon.
		ammo_2d = ammo_red_2d;
		ammo_2d_border = ammo_red_2d_border;

		screen_width = Screen.width;
		// InitGUIStuff must run before InitWeapons because it loads level_num, which InitWeapons
		// uses to choose between FillAmmo and LoadAmmo.
		InitGUIStuff();
		InitWeapons();

		last_gamepad_axis = new Vector2(1, 0);

		// Makes the GPS object fully transparent at once; GPS fades it back in on demand.
		iTween.ColorTo(badger_gps_go, iTween.Hash("time", 0, "a", 0));

		left_v2 = new Vector2(-1, 0);
		right_v2 = new Vector2(1, 0);

		cash = PlayerPrefs.GetInt("cash");
		total_cash = PlayerPrefs.GetInt("total_cash");
			
		// Each pool is the set of Bullet children under its parent object, all deactivated, and
		// firing reuses whichever is inactive.
		blaster_bullets = InitPool(blaster_bullet_pool);
		launcher_bullets = InitPool(launcher_bullet_pool);
		soloshot_bullets = InitPool(soloshot_bullet_pool);

		// Runs last because it needs weapon_sprite_transform, which SelectWeapon sets inside
		// InitWeapons.
		FallFromAbove();
	}

	void Update () {
		// Timers runs first so every zero test in this frame sees the decremented values.
		Timers();

		// Input is ignored while loading, dead, stunned or paused, so axii and the aim keep their
		// last values during those times.
		if(!loading && !death && damage_stun == 0 && !cam_script.paused)
			Controls();

		// After death the sprite keeps flipping only while the death knock-back stun lasts, so the
		// body faces against its slide.
		if(!death || (death && damage_stun > 0))	
			if(!cam_script.paused)
				FlipPlayer();
		if(!death){
			if(damage_stun == 0 && !cam_script.paused)
				RotateWeapon();
			LavaDamage();
		}
		HandleAnim();

		DustPS();
		SplashPS();
	}

	void OnGUI () {
		GUI.skin = main_font;
		HudGUI();
	}

	/// <summary>
	/// EnemySlow runs before Movement so the slow timer it refreshes is already counted in this
	/// step's speed.
	/// </summary>
	void FixedUpdate () {
		EnemySlow();
		Movement();
		if(!death)
			BorderDistance();

		UpdateRecoil();
	}

	void OnTriggerEnter2D (Collider2D coll) {
		string tag = coll.tag;
		if(tag == "Enemy Feet"){
			enemy_slow.Add(coll);
		}
		else if(tag == "Water"){
			// Only the first overlapping water trigger lowers the sprite, and only leaving the
			// last one raises it again, in OnTriggerExit2D.
			if(water_contacts == 0)
				WaterEnter();
			water_contacts++;
		}
		else if(tag == "Lava"){
			if(lava_contacts == 0)
				LavaEnter();
			lava_contacts++;
		}
		else if(tag == "HP Pack"){
			// Guards against a second enter event listing the same pack twice; the prompt sprite
			// is shown every time.
			if(!hp_drops.Contains(coll.gameObject))
				hp_drops.Add(coll.gameObject);
			coll.gameObject.GetComponentInChildren<SimpleAnimation>().gameObject.GetComponentInChildren<SpriteRenderer>().enabled = true;
		}
		else if(tag == "Ammo Red" || tag == "Ammo Blue" || tag == "Ammo Yellow" || tag == "Ammo Purple" || tag == "Ammo Green"){
			if(!ammo_drops.Contains(coll.gameObject))
				ammo_drops.Add(coll.gameObject);
			// The third SpriteRenderer under an ammo drop is treated as its prompt and hidden
			// again on exit.
			coll.GetComponentsInChildren<SpriteRenderer>()[2].enabled = true;
		}
		else if(tag == "Core Red" || tag == "Core Blue" || tag == "Core Yellow" || tag == "Core Purple" || tag == "Core Green"){
			// Each core colour adds one to its own saved counter at once and the core object is
			// deactivated, with no button press needed.
			switch (tag){
				case "Core Red":
					PlayerPrefs.SetInt("red_core", PlayerPrefs.GetInt("red_core") + 1);
				break;
				case "Core Blue":
					PlayerPrefs.SetInt("blue_core", PlayerPrefs.GetInt("blue_core") + 1);
				break;
				case "Core Yellow":
					PlayerPrefs.SetInt("yellow_core", PlayerPrefs.GetInt("yellow_core") + 1);
				break;
				case "Core Purple":
					PlayerPrefs.SetInt("purple_core", PlayerPrefs.GetInt("purple_core") + 1);
				break;
				case "Core Green":
					PlayerPrefs.SetInt("green_core", PlayerPrefs.GetInt("green_core") + 1);
				break;
			}
			core_pickup_source.Play();
			coll.gameObject.SetActive(false);
		}
		else if(tag == "Merchant"){
			merchants++;
			// Looks only at the first two SimpleAnimation children of the merchant and shows the
			// one named "E Button".
			GameObject[] go_arr = new GameObject[2] {coll.gameObject.GetComponentsInChildren<SimpleAnimation>()[0].gameObject, coll.gameObject.GetComponentsInChildren<SimpleAnimation>()[1].gameObject};
			foreach(GameObject go in go_arr){
				if(go.name == "E Button")
					go.GetComponent<SpriteRenderer>().enabled = true;
			}
		}
	}

	void OnTriggerExit2D (Collider2D coll) {
		string tag = coll.tag;
		if(tag == "Enemy Feet"){
			enemy_slow.Remove(coll);
		}
		else if(tag == "Water"){
			if(water_contacts == 1)
				WaterExit();
			water_contacts--;
		}
		else if(tag == "Lava"){
			if(lava_contacts == 1)
				LavaExit();
			lava_contacts--;
		}
		else if(tag == "HP Pack"){
			hp_drops.Remove(coll.gameObject);
			coll.gameObject.GetComponentInChildren<SimpleAnimation>().gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;
		}
		else if(tag == "Ammo Red" || tag == "Ammo Blue" || tag == "Ammo Yellow" || tag == "Ammo Purple" || tag == "Ammo Green"){
			ammo_drops.Remove(coll.gameObject);
			coll.GetComponentsInChildren<SpriteRenderer>()[2].enabled = false;
		}
		else if(tag == "Merchant"){
			merchants--;
			GameObject[] go_arr = new GameObject[2] {coll.gameObject.GetComponentsInChildren<SimpleAnimation>()[0].gameObject, coll.gameObject.GetComponentsInChildren<SimpleAnimation>()[1].gameObject};
			foreach(GameObject go in go_arr){
				if(go.name == "E Button")
					go.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
	}

	void EnemySlow () {
		// Any live, enabled enemy-feet collider resets the slow timer to 0.1 s, so the slow ends
		// about 0.1 s after the last one leaves or is disabled.
		foreach (Collider2D coll in enemy_slow){
			if(coll != null && coll.enabled){
				enemy_slow_t = enemy_slow_time;
			}
			else{
				// Null or disabled colliders are collected here and dropped below, as they can
				// vanish without an exit event.
				remove_enemy_slow.Add(coll);
			}
		}

		bool changed = false;
		foreach (Collider2D coll in remove_enemy_slow){
			enemy_slow.Remove(coll);
			changed = true;
		}

		if(changed){
			// The list is only replaced when something was removed, so nothing is allocated on
			// normal steps.
			remove_enemy_slow = new List<Collider2D>();
		}
	}

	void Timers () {
		// Each countdown is clamped at zero so the weapons can test reload == 0 exactly.
		blaster_reload = Mathf.Max(0, blaster_reload - Time.deltaTime);
		force_gun_reload = Mathf.Max(0, force_gun_reload - Time.deltaTime);
		launcher_reload = Mathf.Max(0, launcher_reload - Time.deltaTime);
		soloshot_reload = Mathf.Max(0, soloshot_reload - Time.deltaTime);
		pulse_rifle_reload = Mathf.Max(0, pulse_rifle_reload - Time.deltaTime);
		damage_stun = Mathf.Max(0, damage_stun - Time.deltaTime);
		if(level_num_fade > 0)
			level_num_fade = Mathf.Max(0, level_num_fade - Time.deltaTime);
		enemy_slow_t = Mathf.Max(0, enemy_slow_t - Time.deltaTime);
		// enemy_slow_f is the speed factor Movement applies: 1 normally, 0.5 while the slow timer
		// is running.
		if(enemy_slow_t == 0){
			enemy_slow_f = 1;
		}
		else{
			enemy_slow_f = 0.5f;
		}
	}

	void Controls () {
		axii = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
		if(!lock_weapon){
			if(!gamepad_connected){
				// Mouse aim is the world point under the cursor minus the player position,
				// normalised, so only the direction is kept.
				aim_vector3 = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z)) - transform.position;
				aim_vector = new Vector2(aim_vector3.x, aim_vector3.y).normalized;
			}	
			else{
				Vector2 axis = new Vector2(Input.GetAxisRaw("Aim Horizontal"), Input.GetAxisRaw("Aim Vertical"));
				Vector2 axis_n = axis.normalized;
				// A centred stick gives a zero vector, which would leave no direction, so the
				// previous direction is kept instead.
				if(axis.magnitude > 0){
					last_gamepad_axis = axis_n;
				}
				aim_vector = last_gamepad_axis;
			}
		}
		// Computed even when the weapon is locked, so rotation keeps using the last aim vector.
		aim_angle = Mathf.Atan2(aim_vector.y, aim_vector.x) * Mathf.Rad2Deg;
		if(!lock_weapon){
			CheckScroll();
			WeaponUpdate();
			PickUpE();
			GPS();
		}
	}

	void PickUpE () {
		if(Input.GetButtonDown("Equip")){
			PickupHPs();
			PickupAmmos();
		}
	}

	public void InitWeapons () {
		// A level of zero means the weapon is not owned; it gives a maximum ammo of zero and
		// ChangeWeapon skips it, except the blaster.
		blaster_level = PlayerPrefs.GetInt("blaster");
		force_gun_level = PlayerPrefs.GetInt("force_gun");
		launcher_level = PlayerPrefs.GetInt("launcher");
		soloshot_level = PlayerPrefs.GetInt("soloshot");
		pulse_rifle_level = PlayerPrefs.GetInt("pulse_rifle");
			
		// Maximum ammo scales with level, for example a level 2 blaster holds 660 and a level 3
		// launcher 150.
		blaster_ammo_max = 330 * blaster_level;
		force_gun_ammo_max = 60 * force_gun_level;
		launcher_ammo_max = 50 * launcher_level;
		soloshot_ammo_max = 100 * soloshot_level;
		pulse_rifle_ammo_max = 60 * pulse_rifle_level;
		// On level 1 every weapon is refilled to its maximum; later levels take the counts that
		// SaveAmmoPrefs stored.
		if(level_num == 1){
			FillAmmo();
		}
		else{
			LoadAmmo();
		}

		// Higher levels shorten the delay: blaster level 1 gives 0.07 + 2 * 0.03 = 0.13 s and
		// level 3 gives 0.07 s; soloshot level 1 gives 1.0 s and level 3 gives 0.4 s.
		blaster_reload_time = 0.07f + (((3 - blaster_level) * 0.03f));
		force_gun_reload_time = 0.6f;
		launcher_reload_time = 0.8f;
		soloshot_reload_time = 0.4f + (((3 - soloshot_level) * 0.3f));
		pulse_rifle_reload_time = 0.7f;

		// Every weapon starts with a full reload pending, so none can fire in the first moments,
		// and the reload animations are timed to match.
		blaster_reload = blaster_reload_time;
		blaster_anim.play_time = blaster_reload_time;
		force_gun_reload = force_gun_reload_time;
		force_gun_anim.play_time = force_gun_reload_time;
		launcher_reload = launcher_reload_time;
		launcher_anim.play_time = launcher_reload_time;
		soloshot_reload = soloshot_reload_time;
		soloshot_anim.play_time = soloshot_reload_time;
		pulse_rifle_reload = pulse_rifle_reload_time;
		pulse_rifle_anim.play_time = pulse_rifle_reload_time;

		// The weapon index saved by SaveAmmoPrefs; a player with no saved value gets index 0, the
		// blaster.
		SelectWeapon(PlayerPrefs.GetInt("current_weapon_i"));
	}

	void WeaponUpdate () {
		// Only the selected weapon's fire routine runs, so other weapons never fire even though
		// all reload timers count down.
		switch (weapon){
			case "blaster":
				Blaster();
			break;
			case "force_gun":
				ForceGun();
			break;
			case "launcher":
				Launcher();
			break;
			case "soloshot":
				Soloshot();
			break;
			case "pulse_rifle":
				PulseRifle();
			break;
		}
	}

	/// <summary>
	/// Fraction of the current reload that has passed, from 0 just after a shot to 1 when ready;
	/// for example a launcher with 0.2 of 0.8 s left gives 0.75.
	/// </summary>
	float weapon_cd_progress {
		get{
			float cd = 0f;
			switch (weapon){
				case "blaster":
					cd = blaster_reload/blaster_reload_time;
				break;
				case "force_gun":
					cd = force_gun_reload/force_gun_reload_time;
				break;
				case "launcher":
					cd = launcher_reload/launcher_reload_time;
				break;
				case "soloshot":
					cd = soloshot_reload/soloshot_reload_time;
				break;
				case "pulse_rifle":
					cd = pulse_rifle_reload/pulse_rifle_reload_time;
				break;
			}
			return 1 - cd;
		}
	}

	/// <summary>
	/// Wheel and buttons are checked separately, so one frame with both can switch twice.
	/// </summary>
	void CheckScroll () {
		float move = Input.GetAxis("Mouse Wheel");
		if(move > 0){
			ChangeWeapon(1);
		}
		else if(move < 0){
			ChangeWeapon(-1);
		}
		if(Input.GetButtonDown("Weapon Up")){
			ChangeWeapon(1);
		}
		else if(Input.GetButtonDown("Weapon Down")){
			ChangeWeapon(-1);
		}
	}
	/// <summary>
	/// Indices wrap from 4 to 0 and from 0 to 4; this only runs while the player stands at a
	/// merchant.
	/// </summary>
	void ChangeWeapon (int i) {	
		if(merchants > 0){
			if(i == 1){
				if(weapon_i < 4){
					weapon_i ++;
				}
				else{
					weapon_i = 0;
				}
			}			
			else{
				if(weapon_i > 0){
					weapon_i --;
				}
				else{
					weapon_i = 4;
				}
			}

			// An unowned weapon is skipped by stepping again in the same direction; index 0 is
			// never skipped, so the recursion always ends.
			if((weapon_i == 1 && force_gun_level == 0) || (weapon_i == 2 && launcher_level == 0) || (weapon_i == 3 && soloshot_level == 0) || (weapon_i == 4 && pulse_rifle_level == 0)){
				ChangeWeapon(i);
			}
			else{			
				weapon_switch_source.Play();
				SelectWeapon(weapon_i);
			}
		}
	}

	void FlipPlayer () {
		// Mathf.Sign returns 1 for zero, so aiming straight up or down faces right.
		if(damage_stun == 0)
			facing = (int)Mathf.Sign(aim_vector.x);
		else
			facing = -(int)Mathf.Sign(rigidbody_2d.velocity.x);

		smithy_sprite_transform.localScale = new Vector3(facing, 1, 1);
		weapon_sprite_transform.localScale = new Vector3(facing, 1, 1);
		// The tiny z offset, flipped with facing, moves the weapon just in front of or behind the
		// body sprite.
		weapon_local_pos = new Vector3(weapon_local_pos.x, weapon_local_pos.y, facing * 0.00001f * -1);
	}

	void SelectWeapon (int index) {
		weapon_i = index;
		for(int i = 0; i < weapons_go.Length; i ++){
			weapons_go[i].SetActive(false);
		}
		// Exactly one weapon object stays active, and the per-weapon transforms and rotator are
		// swapped to match it.
		weapons_go[weapon_i].SetActive(true);
		weapon_sprite_transform = weapons_sprite_transform[weapon_i];
		weapon_muzzle = weapons_muzzle[weapon_i];
		weapon_muzzle_point = weapons_muzzle_point[weapon_i];
		weapon_rotate_script = weapons_rotate_script[weapon_i];
		switch (weapon_i){
			case 0:
				// Each case restarts that weapon's reload, so switching cannot be used to fire at
				// once, and sets the HUD ammo colour and the weapon name used by the string
				// switches.
				blaster_reload = blaster_reload_time;
				ammo_2d = ammo_red_2d;
				ammo_2d_border = ammo_red_2d_border;
				weapon = "blaster";
			break;
			case 1:
				force_gun_reload = force_gun_reload_time;
				ammo_2d = ammo_blue_2d;
				ammo_2d_border = ammo_blue_2d_border;
				weapon = "force_gun";
			break;
			case 2:
				launcher_reload = launcher_reload_time;
				ammo_2d = ammo_yellow_2d;
				ammo_2d_border = ammo_yellow_2d_border;
				weapon = "launcher";
			break;
			case 3:
				soloshot_reload = soloshot_reload_time;
				ammo_2d = ammo_purple_2d;
				ammo_2d_border = ammo_purple_2d_border;
				weapon = "soloshot";
			break;
			case 4:
				pulse_rifle_reload = pulse_rifle_reload_time;
				ammo_2d = ammo_green_2d;
				ammo_2d_border = ammo_green_2d_border;
				weapon = "pulse_rifle";
			break;
		}
	}

	void RotateWeapon () {
		// The sprite is mirrored by FlipPlayer when aiming left, so the angle is mirrored too:
		// aiming at (-1, 0) gives 0 degrees instead of 180.
		if(aim_vector.x > 0){
			weapon_rotate_script.Angle = Mathf.RoundToInt(aim_angle);
			weapon_muzzle.rotation = Quaternion.Euler(0f, 0f, aim_angle);
			weapon_transform.localPosition = weapon_local_pos + w_recoil;
		}	
		else{
			weapon_rotate_script.Angle = Mathf.RoundToInt(Mathf.Atan2(aim_vector.y, -aim_vector.x) * Mathf.Rad2Deg);
			weapon_muzzle.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(aim_vector.y, -aim_vector.x) * Mathf.Rad2Deg);
			weapon_transform.localPosition = weapon_local_pos + w_recoil;
		}
		force_gun_collider_transform.rotation = Quaternion.Euler(0f, 0f, aim_angle);
		// While freeze_ray is set the pulse rifle collider keeps its previous rotation.
		if(!freeze_ray)
			pulse_rifle_collider_transform.rotation = Quaternion.Euler(0f, 0f, aim_angle);


		rotate_transform.rotation = Quaternion.Euler(0f, 0f, aim_angle);
	}

	void Movement () {
		if(!loading && !lock_movement){
			if(damage_stun == 0 && !death){
				if (water_contacts == 0 && lava_contacts == 0){
					// Input is normalised so diagonals are no faster, then recoil is added and the
					// slow factor applied; for example walking right while slowed in water gives 5
					// * 0.5 * 0.5 = 1.25 units per second.
					rigidbody_2d.velocity = (((axii.normalized * move_speed) + recoil) * enemy_slow_f);
				}
				else{
					rigidbody_2d.velocity = (((axii.normalized * move_speed) + recoil) * enemy_slow_f) * water_slow;
				}
			}
			else if(damage_stun > 0){
				rigidbody_2d.velocity = shove_vel * enemy_slow_f;
				shove_vel*=0.8f;
			}
		}
		else{
			// Loading or a movement lock pins velocity to zero, which also cancels any recoil or
			// shove.
			rigidbody_2d.velocity = Vector2.zero;
		}
	}

	void HandleAnim () {
		if(!falling && !death && damage_stun == 0){
			// Checks velocity as well as input so pushing against a wall that stops the body plays
			// idle instead of running.
			if(axii.magnitude > 0 && rigidbody_2d.velocity.magnitude > 0){
				if (axii.x > 0){
					RunAnim(1);
				}
				else if (axii.x < 0){
					RunAnim(-1);
				}
				else{
					// Purely vertical movement runs in the facing direction, which RunAnim treats
					// as forward.
					RunAnim(facing);
				}
			}
			else{
				StopFeetOnly();
				IdleAnim();
			}
		}
		// Footstep sounds keep updating while stunned or falling, and stop being updated once hp
		// reaches zero.
		if(hp > 0)
			FeetSound();	
	}

	GameObject[] InitPool (GameObject p) {
		Bullet[] bullets = p.GetComponentsInChildren<Bullet>();
		GameObject[] new_bullets = new GameObject[bullets.Length];
		for(int i = 0; i < bullets.Length; i ++){
			new_bullets[i] = bullets[i].gameObject;
			new_bullets[i].SetActive(false);
		}

		return new_bullets;
	}

	GameObject GetBlasterBullet () {
		GameObject return_go = gameObject;
		// Linear scan for the first inactive bullet; setting i to the length ends the loop after
		// the first match.
		for (int i = 0; i < blaster_bullets.Length; i ++){
			if(!blaster_bullets[i].activeSelf){
				return_go = blaster_bullets[i];
				i = blaster_bullets.Length;
			}			
		}
		return return_go;
	}

	GameObject GetLauncherBullet () {
		GameObject return_go = gameObject;
		for (int i = 0; i < launcher_bullets.Length; i ++){
			if(!launcher_bullets[i].activeSelf){
				return_go = launcher_bullets[i];
				i = launcher_bullets.Length;
			}			
		}
		return return_go;
	}

	GameObject GetSoloshotBullet () {
		GameObject return_go = gameObject;
		for (int i = 0; i < soloshot_bullets.Length; i ++){
			if(!soloshot_bullets[i].activeSelf){
				return_go = soloshot_bullets[i];
				i = soloshot_bullets.Length;
			}			
		}
		return return_go;
	}

	/// <summary>
	/// Saves both totals straight away, so collected cash persists even if the level is left
	/// without another save.
	/// </summary>
	public void Cash (int i) {
		gold_collect_source.Play();
		cash += i;
		total_cash += i;
		PlayerPrefs.SetInt("cash", cash);
		PlayerPrefs.SetInt("total_cash", total_cash);
	}

	public void CashReduced (int i) {
		cash -= i;
	}

	public void DamageHP (float f) {
		if(!death){
			// Small random pitch changes keep repeated hits from sounding identical.
			hurt_source.pitch = Random.Range(0.9f, 1.1f);
			hurt_source.Play();
			HPDmg(f);
			cam_script.Vibr8(0.2f, 1f);
		}	
	}

	void HPDmg (float f) {
		// hp is clamped at zero, so an overkill hit ends at 0 and the death branch runs only while
		// death is still false.
		hp = Mathf.Max(0, hp - f);
		if(hp == 0){
			// Lava death fades the feet and stops the body at once; water and normal deaths
			// instead let the shove carry on for 0.5 s through DeathThrow.
			if(lava_contacts > 0){
				lava_death = true;
				iTween.ColorTo(feet_transform.gameObject, iTween.Hash("time", 0.2f, "a", 0, "easetype", "linear", "delay", 1.1f));
				anim.SetInteger("state", 9);
				fire_ps.SetEmissionRate(0);
				smoke_ps.SetEmissionRate(0);
				rigidbody_2d.velocity = Vector2.zero;
			}
			else if(water_contacts > 0){
				water_death = true;
				anim.SetInteger("state", 10);
				DeathThrow();
			}
			else{
				normal_death = true;
				anim.SetInteger("state", 8);
				DeathThrow();
			}
			cam_script.GameOver();
			StopFeetSounds();
			weapon_sprite_transform.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			cam_script.ShakeScreen(new Vector2(0.08f, 0), 4);
		}
	}

	void HudGUI () {
		GUI.DrawTexture(black_hud_rect, black_hud_2d);
		GUI.DrawTexture(hp_2d_rect, hp_2d);
		GUI.DrawTexture(cash_2d_rect, cash_2d);

		GUI.DrawTexture(ammo_2d_rect, ammo_2d_border);
		// The group clips the coloured ammo texture to the reload progress, so it fills from left
		// to right; at 0.75 progress it shows 45 of 60 pixels.
		GUI.BeginGroup(new Rect(ammo_2d_rect.x, ammo_2d_rect.y, Mathf.RoundToInt(ammo_2d_rect.width * weapon_cd_progress), ammo_2d_rect.height));
		GUI.DrawTexture(new Rect(0, 0, ammo_2d_rect.width, ammo_2d_rect.height), ammo_2d);
		GUI.EndGroup();

		GUI.DrawTexture(hp_border_2d_rect, hp_border_2d);
		// The red health bar is 172 pixels at full hp, so hp 0.5 draws 86 pixels inside its
		// border.
		GUI.DrawTexture(new Rect(64, 16, Mathf.RoundToInt(172 * hp), 16), red_2d);

		// Each text is drawn twice, a black copy two pixels lower first and the white copy over
		// it, to give a drop shadow.
		GUI.Box(cash_text_black_rect, cash.ToString(), hud_black_style);
		GUI.Box(cash_text_rect, cash.ToString(), hud_style);

		string ammo_string = string.Empty;
		int clip_ammo = 0;
		switch (weapon){
			case "blaster":
				ammo_string = blaster_ammo.ToString();
				clip_ammo = blaster_ammo;
			break;
			case "force_gun":
				ammo_string = force_gun_ammo.ToString();
				clip_ammo = force_gun_ammo;
			break;
			case "launcher":
				ammo_string = launcher_ammo.ToString();
				clip_ammo = launcher_ammo;
			break;
			case "soloshot":
				ammo_string = soloshot_ammo.ToString();
				clip_ammo = soloshot_ammo;
			break;
			case "pulse_rifle":
				ammo_string = pulse_rifle_ammo.ToString();
				clip_ammo = pulse_rifle_ammo;
			break;
		}
		
		GUI.Box(ammo_text_black_rect, ammo_string, hud_black_style);
		GUI.Box(ammo_text_rect, ammo_string, hud_style);

		// The "/max" label shifts left by 34 pixels for one-digit counts and 16 for two digits so
		// it stays beside the current count.
		if(clip_ammo < 10){
			GUI.Box(new Rect(max_ammo_text_black_rect.x - 34, max_ammo_text_black_rect.y, max_ammo_text_black_rect.width, max_ammo_text_black_rect.height), "/" + max_ammo, hud_small_black_style);
			GUI.Box(new Rect(max_ammo_text_rect.x - 34, max_ammo_text_rect.y, max_ammo_text_rect.width, max_ammo_text_rect.height), "/" + max_ammo, hud_small_style);
		}
		else if (clip_ammo < 100){
			GUI.Box(new Rect(max_ammo_text_black_rect.x - 16, max_ammo_text_black_rect.y, max_ammo_text_black_rect.width, max_ammo_text_black_rect.height), "/" + max_ammo, hud_small_black_style);
			GUI.Box(new Rect(max_ammo_text_rect.x - 16, max_ammo_text_rect.y, max_ammo_text_rect.width, max_ammo_text_rect.height), "/" + max_ammo, hud_small_style);
		}
		else{
			GUI.Box(max_ammo_text_black_rect, "/" + max_ammo, hud_small_black_style);
			GUI.Box(max_ammo_text_rect, "/" + max_ammo, hud_small_style);
		}

		if(level_num_fade > 0){
			GUI.color = new Color(1, 1, 1, Mathf.Min(1, (level_num_fade)));
			// The banner shows the saved level number minus one, and "Home" for level 1 or below.
			if(level_num > 1){
				GUI.Box(level_num_black_rect, "Level " + (level_num - 1), level_num_black_style);
				GUI.Box(level_num_rect, "Level " + (level_num - 1), level_num_style);
			}
			else{
				GUI.Box(level_num_black_rect, "Home", level_num_black_style);
				GUI.Box(level_num_rect, "Home", level_num_style);
			}				
			GUI.color = new Color(1, 1, 1, 1);
		}
	}

	/// <summary>
	/// Maximum ammo for the selected weapon, or 0 if the weapon name matches none of the cases.
	/// </summary>
	int max_ammo {
		get{
			int return_val = 0;
			switch (weapon){
				case "blaster":
					return_val = blaster_ammo_max;
				break;
				case "force_gun":
					return_val = force_gun_ammo_max;
				break;
				case "launcher":
					return_val = launcher_ammo_max;
				break;
				case "soloshot":
					return_val = soloshot_ammo_max;
				break;
				case "pulse_rifle":
					return_val = pulse_rifle_ammo_max;
				break;
			}
			return return_val;
		}
	}

	void InitGUIStuff () {
		level_num = PlayerPrefs.GetInt("level");
		hp_2d_rect = new Rect(16, 8, 32, 32);
		ammo_2d_rect = new Rect(278, 5, 60, 64);
		cash_2d_rect = new Rect(460, 8, 32, 32);
		ammo_text_rect = new Rect(348, 4, 32, 32);
		max_ammo_text_rect = new Rect(400, 10, 32, 32);
		ammo_text_black_rect = new Rect(348, 6, 32, 32);
		max_ammo_text_black_rect = new Rect(400, 12, 32, 32);
		cash_text_rect = new Rect(504, 4, 32, 32);
		cash_text_black_rect = new Rect(504, 6, 32, 32);

		hp_border_2d_rect = new Rect(60, 12, 180, 26);
		black_hud_rect = new Rect(0, 0, 650, 50);

		// The level banner spans the full screen width captured in Start, so a later resize does
		// not re-centre it.
		level_num_rect = new Rect(0, 62, screen_width, 50);
		level_num_black_rect = new Rect(0, 68, screen_width, 50);
		hud_style = new GUIStyle();
		hud_style.fontSize = 38;
		hud_style.normal.textColor = new Color(1, 1, 1, 1);
		hud_style.alignment = TextAnchor.UpperLeft;
		hud_black_style = new GUIStyle();
		hud_black_style.fontSize = 38;
		hud_black_style.normal.textColor = new Color(0, 0, 0, 1);
		hud_black_style.alignment = TextAnchor.UpperLeft;
		hud_small_style = new GUIStyle();
		hud_small_style.fontSize = 18;
		hud_small_style.normal.textColor = new Color(1, 1, 1, 1);
		hud_small_style.alignment = TextAnchor.UpperLeft;
		hud_small_black_style = new GUIStyle();
		hud_small_black_style.fontSize = 18;
		hud_small_black_style.normal.textColor = new Color(0, 0, 0, 1);
		hud_small_black_style.alignment = TextAnchor.UpperLeft;
		level_num_style = new GUIStyle();
		level_num_style.fontSize = 48;
		level_num_style.normal.textColor = new Color(1, 1, 1, 1);
		level_num_style.alignment = TextAnchor.UpperCenter;
		level_num_black_style = new GUIStyle();
		level_num_black_style.fontSize = 48;
		level_num_black_style.normal.textColor = new Color(0, 0, 0, 1);
		level_num_black_style.alignment = TextAnchor.UpperCenter;



		// One-pixel textures stretched by DrawTexture give solid fills: white, light red for
		// health, and 40 percent black for the HUD backing.
		white_2d = new Texture2D(1, 1);
		white_2d.SetPixel(0, 0, new Color(1, 1, 1, 1));
		white_2d.Apply();
		red_2d = new Texture2D(1, 1);
		red_2d.SetPixel(0, 0, new Color(1, 0.2f, 0.2f, 1));
		red_2d.Apply();
		black_hud_2d = new Texture2D(1, 1);
		black_hud_2d.SetPixel(0, 0, new Color(0, 0, 0, 0.4f));
		black_hud_2d.Apply();
	}

	void DustPS () {
		if(water_contacts == 0 && lava_contacts == 0){
			if(rigidbody_2d.velocity.magnitude > 0.2f){
				// Dust rate scales with speed relative to walking speed: 70 at full speed 5, 35 at
				// 2.5, and none below 0.2 or while in water or lava.
				dust_ps.SetEmissionRate(dust_ps_er * rigidbody_2d.velocity.magnitude/move_speed);
			}
			else{
				dust_ps.SetEmissionRate(0);
			}
		}
		else{
			dust_ps.SetEmissionRate(0);
		}
	}

	void SplashPS () {
		if(water_contacts > 0){
			if(rigidbody_2d.velocity.magnitude > 0.2f){
				// Splash uses the same rule with a base of 18, and only while in water.
				splash_ps.SetEmissionRate(splash_ps_er * rigidbody_2d.velocity.magnitude/move_speed);
			}
			else{
				splash_ps.SetEmissionRate(0);
			}
		}
		else{
			splash_ps.SetEmissionRate(0);
		}
	}

	void WaterEnter () {
		Descend();
	}
	void WaterExit () {
		Ascend();
	}
	void LavaEnter () {
		Descend();
		fire_ps.SetEmissionRate(fire_ps_er);
		smoke_ps.SetEmissionRate(smoke_ps_er);
	}
	void LavaExit () {
		Ascend();
		fire_ps.SetEmissionRate(0);
		smoke_ps.SetEmissionRate(0);
	}
	/// <summary>
	/// Lava drains 0.5 hp per second through HPDmg, skipping the hurt sound and stun, so full
	/// health lasts two seconds.
	/// </summary>
	void LavaDamage () {
		if(!death && lava_contacts > 0){
			HPDmg(0.5f * Time.deltaTime);
		}
	}

	void Ascend () {
		smithy_sprite_transform.localPosition = new Vector3(0, 0, 0);
		weapon_local_pos = new Vector3(0, 0, weapon_local_pos.z);
		weapon_transform.localPosition = weapon_local_pos + w_recoil;
	}
	void Descend () {
		// Lowering the body and weapon makes the character look sunk into the liquid; Ascend
		// restores both, keeping the facing z offset.
		smithy_sprite_transform.localPosition = new Vector3(0, -0.04f, 0);
		weapon_local_pos = new Vector3(0, -0.17f, weapon_local_pos.z);
		weapon_transform.localPosition = weapon_local_pos + w_recoil;
	}

	void IdleAnim () {
		if(water_contacts == 0 && lava_contacts == 0){		
			anim.SetInteger("state", 0);
		}
		else{
			anim.SetInteger("state", 1);
		}
	}
	void RunAnim (int dir) {			
		// Forward run states 2 and 3 play when moving the way the character faces; moving the
		// other way gives 4 and 5; the odd number of each pair is used in water or lava.
		if((dir == 1 && facing == 1) || (dir == -1 && facing == -1)){
			if(water_contacts == 0 && lava_contacts == 0){		
				anim.SetInteger("state", 2);
			}
			else{
				anim.SetInteger("state", 3);
			}
		}
		else {
			if(water_contacts == 0 && lava_contacts == 0){		
				anim.SetInteger("state", 4);
			}
			else{
				anim.SetInteger("state", 5);
			}
		}
	}
	void DeathThrow () {
		// Lets the death shove slide for half a second before the body is stopped.
		StartCoroutine(StopMove(0.50f));
	}

	IEnumerator StopMove (float f) {
		yield return new WaitForSeconds(f);
		rigidbody_2d.velocity = Vector2.zero;
	}

	/// <summary>
	/// Takes the push direction directly, whereas DamageStun below works it out from a hit
	/// position.
	/// </summary>
	public void DamageStunDir (Vector2 incoming, float force) {
		shove_vel = (incoming * force);
		damage_stun = damage_stun_time;
		StopFeetSounds();
		if(hp > 0){
			if(water_contacts == 0 && lava_contacts == 0){		
				anim.SetInteger("state", 6);
			}
			else{
				anim.SetInteger("state", 7);
			}
		}
	}

	public void DamageStun (Vector2 incoming, float force) {
		Vector2 own_v2 = new Vector2(feet_transform.position.x, feet_transform.position.y);
		// The push points from the hit position to the player's feet, so the player is driven away
		// from the source.
		Vector2 dir_v2 = (own_v2 - incoming).normalized;
		shove_vel = (dir_v2 * force);
		damage_stun = damage_stun_time;
		StopFeetSounds();
		if(hp > 0){
			if(water_contacts == 0 && lava_contacts == 0){		
				anim.SetInteger("state", 6);
			}
			else{
				anim.SetInteger("state", 7);
			}
		}
	}

	void BorderDistance () {
		Vector2 own_v2 = new Vector2(feet_transform.position.x, feet_transform.position.y);
		// Both rays reach 0.75 units; a wall on one side only yields a push, as in a left wall at
		// 0.5 giving 0.25 and a right wall at 0.5 giving -0.25, while walls on both sides or
		// neither give 0.
		RaycastHit2D left_c = Physics2D.Raycast(own_v2, left_v2, 0.75f, block_layer);
		RaycastHit2D right_c = Physics2D.Raycast(own_v2, right_v2, 0.75f, block_layer);
		bool has_left = (left_c.collider != null);
		bool has_right = (right_c.collider != null);

		if(has_left && !has_right){
			border_distance = 0.75f - left_c.distance;
		}
		else if (has_right && !has_left){
			border_distance = right_c.distance - 0.75f;
		}
		else{
			border_distance = 0;
		}
	}

	IEnumerator MuzzleFlash (SpriteRenderer sr, float t) {
		sr.enabled = true;
		yield return new WaitForSeconds(t);
		sr.enabled = false;
	}

	/// <summary>
	/// Treats a trigger axis beyond 0.1 either way as held fire, so a slight resting value is
	/// ignored.
	/// </summary>
	bool gamepad_fire { get { return (Mathf.Abs(Input.GetAxis("Fire Axis")) > 0.1f); } }

	void Blaster () {
		if(Input.GetButton("Fire") || gamepad_fire){
			// Holding fire repeats automatically, since each shot only needs the reload to be back
			// at zero and ammo above zero.
			if(blaster_reload == 0 && blaster_ammo > 0){
				blaster_ammo--;
				blaster_reload = blaster_reload_time;
				blaster_fire_source.pitch = Random.Range(0.8f, 1.2f);
				blaster_fire_source.Play();
				blaster_switch *= -1;
				// The integer Random.Range gives -5 to 4 degrees, and the alternating sign spreads
				// successive shots to both sides of the aim.
				float aim_dev = aim_angle + (Random.Range (-5, 5) * blaster_switch);
				Vector2 vel_dir = DegToVec(aim_dev);
				// The bullet is positioned and rotated before SetActive, then its velocity is set
				// after, once it is active.
				GameObject bullet_e = GetBlasterBullet();
				bullet_e.transform.position = weapon_muzzle_point.position;
				bullet_e.GetComponentInChildren<Collider2D>().transform.rotation = Quaternion.Euler(0f, 0f, aim_dev);
				bullet_e.GetComponent<PixelRotation>().Angle = Mathf.RoundToInt(aim_dev);
				bullet_e.GetComponent<LaserBullet>().vel_dir = vel_dir;
				bullet_e.SetActive(true);
				bullet_e.GetComponent<Rigidbody2D>().velocity = vel_dir * blaster_bullet_speed;
				cam_script.ShakeScreen(vel_dir * 0.05f, 2);
				recoil = (-aim_vector * 1f);
				StartCoroutine(MuzzleFlash(blaster_flash, 0.034f));
				blaster_anim.StartAnim();
				cam_script.BloomOn(0.5f);
			}
		}
	}

	void ForceGun () {
		if(Input.GetButton("Fire") || gamepad_fire){
			if(force_gun_reload == 0 && force_gun_ammo > 0){
				force_gun_ammo--;
				force_gun_reload = force_gun_reload_time;
				force_gun_fire_source.pitch = Random.Range(0.8f, 1.2f);
				force_gun_fire_source.Play();
				// The force gun fires no bullet; its collider script is handed the aim direction
				// instead.
				force_gun_collider_script.Shoot(aim_vector);
				cam_script.ShakeScreen(aim_vector * 0.14f, 2);
				// Heavy recoil of 15 halves each fixed step and takes eight steps to drop under
				// 0.1, giving a brief shove backwards.
				recoil = -aim_vector * 15f;
				StartCoroutine(MuzzleFlash(force_gun_flash, 0.034f));
				force_gun_anim.StartAnim();
				cam_script.BloomOn(0.6f);
			}
		}
	}

	void Launcher () {
		if(Input.GetButton("Fire") || gamepad_fire){
			if(launcher_reload == 0 && launcher_ammo > 0){
				launcher_ammo--;				
				launcher_reload = launcher_reload_time;
				launcher_fire_source.pitch = Random.Range(0.8f, 1.2f);
				launcher_fire_source.Play();
				GameObject bullet_e = GetLauncherBullet();
				bullet_e.transform.position = weapon_muzzle_point.position;
				bullet_e.GetComponentInChildren<BoxCollider2D>().transform.rotation = Quaternion.Euler(0f, 0f, aim_angle);
				bullet_e.GetComponent<PixelRotation>().Angle = Mathf.RoundToInt(aim_angle);
				bullet_e.SetActive(true);
				bullet_e.GetComponent<Rigidbody2D>().velocity = aim_vector * launcher_bullet_speed;
				cam_script.ShakeScreen(aim_vector * 0.06f, 2);
				recoil = -aim_vector * 1.2f;
				StartCoroutine(MuzzleFlash(launcher_flash, 0.034f));
				launcher_anim.StartAnim();
				cam_script.BloomOn(0.4f);
			}
		}
	}

	void Soloshot () {
		if(Input.GetButton("Fire") || gamepad_fire){
			if(soloshot_reload == 0 && soloshot_ammo > 0){
				soloshot_ammo -= 1;
				soloshot_reload = soloshot_reload_time;
				soloshot_fire_source.pitch = Random.Range(0.8f, 1.2f);
				soloshot_fire_source.Play();
				// One ammo fires three bullets, each offset by -10 to -1 degrees with alternating
				// sign, so the spread fans to both sides.
				for (int i = 0; i < 3; i ++){
					blaster_switch *= -1;
					float aim_dev = aim_angle + (Random.Range (-10, 0) * blaster_switch);
					Vector2 vel_dir = DegToVec(aim_dev);
					GameObject bullet_e = GetSoloshotBullet();
					bullet_e.transform.position = weapon_muzzle_point.position;
					bullet_e.GetComponentInChildren<Collider2D>().transform.rotation = Quaternion.Euler(0f, 0f, aim_dev);
					bullet_e.GetComponent<PixelRotation>().Angle = Mathf.RoundToInt(aim_dev);
					bullet_e.GetComponent<SoloshotBullet>().vel_dir = vel_dir;
					bullet_e.SetActive(true);
					bullet_e.GetComponent<Rigidbody2D>().velocity = vel_dir * soloshot_bullet_speed;
				}
				cam_script.ShakeScreen(aim_vector * 0.08f, 2);
				recoil = -aim_vector * 5.6f;
				StartCoroutine(MuzzleFlash(soloshot_flash, 0.034f));
				soloshot_anim.StartAnim();
				cam_script.BloomOn(0.8f);
			}
		}
	}

	void PulseRifle () {
		if(Input.GetButton("Fire") || gamepad_fire){
			if(pulse_rifle_reload == 0 && pulse_rifle_ammo > 0){
				// The reload is set before ammo is spent, the reverse of the other weapons, which
				// changes nothing since both happen in the same frame.
				pulse_rifle_reload = pulse_rifle_reload_time;
				pulse_rifle_ammo--;
				pulse_rifle_fire_source.pitch = Random.Range(0.8f, 1.2f);
				pulse_rifle_fire_source.Play();
				pulse_beam_rotate_script.Angle = Mathf.RoundToInt(aim_angle);
				pulse_rifle_collider_script.Shoot();
				// The ray sprite is moved to the beam point and shown for 0.1 s, longer than the
				// 0.034 s muzzle flash.
				pulse_ray_transform.position = pulse_rifle_beam_point.position;
				cam_script.ShakeScreen(aim_vector * 0.12f, 2);
				recoil = -aim_vector * 9f;
				StartCoroutine(MuzzleFlash(pulse_rifle_flash, 0.034f));
				StartCoroutine(MuzzleFlash(pulse_ray_sprite_renderer, 0.1f));
				pulse_rifle_anim.StartAnim();
				cam_script.BloomOn(1.4f);
			}
		}		
	}

	Vector2 DegToVec (float deg) {
		float rad = deg * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
	}

	/// <summary>
	/// Also stores the weapon index, which InitWeapons reads back to reselect that weapon on the
	/// next level.
	/// </summary>
	public void SaveAmmoPrefs () {
		PlayerPrefs.SetInt("blaster_ammo", blaster_ammo);
		PlayerPrefs.SetInt("force_gun_ammo", force_gun_ammo);
		PlayerPrefs.SetInt("launcher_ammo", launcher_ammo);
		PlayerPrefs.SetInt("soloshot_ammo", soloshot_ammo);
		PlayerPrefs.SetInt("pulse_rifle_ammo", pulse_rifle_ammo);
		PlayerPrefs.SetInt("current_weapon_i", weapon_i);
	}

	void UpdateRecoil () {
		// Runs every fixed step, so recoil roughly halves per physics tick whatever the frame
		// rate.
		recoil*=0.5f;
		if(recoil.magnitude < 0.1f){
			recoil = Vector2.zero;
		}
	}

	/// <summary>
	/// Scales recoil to a small visual kick of the weapon; a force gun shot moves it back 0.6 units
	/// at first.
	/// </summary>
	Vector3 w_recoil { get {
			return new Vector3(recoil.x * 0.04f, recoil.y * 0.04f, 0);
		}
	}

	void PickupHPs () {
		foreach(GameObject go in hp_drops){
			// hp is tested before each pack, so once healed to full the remaining packs stay on
			// the ground.
			if(hp < 1){
				del_hp_drops.Add(go);
				PickupHP(go);
			}
		}
		foreach(GameObject go in del_hp_drops){
			hp_drops.Remove(go);
		}
		del_hp_drops = new List<GameObject>();
	}

	void PickupAmmos () {
		foreach(GameObject go in ammo_drops){
			string tag = go.tag;
			// Drops for a weapon already at its maximum are left in place; one whose maximum is
			// zero is never picked up.
			if(tag == "Ammo Red" && blaster_ammo < blaster_ammo_max)
				PickupAmmo(go, "blaster");
			else if (tag == "Ammo Blue" && force_gun_ammo < force_gun_ammo_max)
				PickupAmmo(go, "force_gun");
			else if (tag == "Ammo Yellow" && launcher_ammo < launcher_ammo_max)
				PickupAmmo(go, "launcher");
			else if (tag == "Ammo Purple" && soloshot_ammo < soloshot_ammo_max)
				PickupAmmo(go, "soloshot");
			else if (tag == "Ammo Green" && pulse_rifle_ammo < pulse_rifle_ammo_max)
				PickupAmmo(go, "pulse_rifle");
		}

		foreach(GameObject go in del_ammo_drops){
			ammo_drops.Remove(go);
		}
		del_ammo_drops = new List<GameObject>();
	}

	void PickupHP (GameObject go) {
		go.SetActive(false);
		hp_pickup_source.pitch = Random.Range(0.9f, 1.1f);
		hp_pickup_source.Play();
		// Heals 0.3 clamped at 1, so 0.8 becomes 1.0 and the extra 0.1 is lost.
		hp = Mathf.Min(1, hp + 0.3f);
	}

	void PickupAmmo (GameObject go, string wpn) {
		go.SetActive(false);
		// Queued here rather than in PickupAmmos because removal must wait until that loop
		// finishes.
		del_ammo_drops.Add(go);
		ammo_pickup_source.pitch = Random.Range(0.9f, 1.1f);
		ammo_pickup_source.Play();
		switch (wpn){
			case "blaster":
				// Refills clamp at the weapon's maximum, for example a level 1 blaster with 200
				// goes to 330, not 440.
				blaster_ammo = Mathf.Min(blaster_ammo_max, blaster_ammo + 240);
			break;
			case "force_gun":
				force_gun_ammo = Mathf.Min(force_gun_ammo_max, force_gun_ammo + 60);
			break;
			case "launcher":
				launcher_ammo = Mathf.Min(launcher_ammo_max, launcher_ammo + 40);
			break;
			case "soloshot":
				soloshot_ammo = Mathf.Min(soloshot_ammo_max, soloshot_ammo + 70);
			break;
			case "pulse_rifle":
				pulse_rifle_ammo = Mathf.Min(pulse_rifle_ammo_max, pulse_rifle_ammo + 40);
			break;
		}
		// Ammo is saved on every pickup so the count survives into the next level.
		SaveAmmoPrefs();
	}

	void FeetSound () {
		// Lava mutes the other loops and keeps the lava loop audible whether or not the player
		// moves.
		if (lava_contacts > 0){
			StopFeetSounds();
			lava_source.volume = sound_volume;
		}
		else if(rigidbody_2d.velocity.magnitude > 0 && axii.magnitude > 0.01f){
			// A time scale under 0.5 mutes all foot sounds while moving.
			if(Time.timeScale < 0.5f){
				StopFeetSounds();
			}
			else if (water_contacts > 0){
				StopFeetSounds();
				water_source.volume = sound_volume;
			}
			else{
				StopFeetSounds();
				foot_steps_source.volume = sound_volume;
			}
		}
	}

	void StopFeetSounds () {
		foot_steps_source.volume = 0;
		water_source.volume = 0;
		lava_source.volume = 0;
	}

	void StopFeetOnly () {
		foot_steps_source.volume = 0;
		water_source.volume = 0;
	}

	void GPS () {
		if(Input.GetButtonDown("GPS")){
			// A zero-time tween shows the GPS object at once, and its completion callback starts
			// the 4.9 s fade out in BadgerGPSOut.
			iTween.ColorTo(badger_gps_go, iTween.Hash("time", 0, "a", 1, "oncompletetarget", gameObject, "oncomplete", "BadgerGPSOut"));
		}
	}

	void BadgerGPSOut () {
		iTween.ColorTo(badger_gps_go, iTween.Hash("time", 4.9f, "a", 0));
	}

	public void FillAmmo () {
		blaster_ammo = blaster_ammo_max;
		force_gun_ammo = force_gun_ammo_max;
		launcher_ammo = launcher_ammo_max;
		soloshot_ammo = soloshot_ammo_max;
		pulse_rifle_ammo = pulse_rifle_ammo_max;
	}

	void LoadAmmo () {
		blaster_ammo = PlayerPrefs.GetInt("blaster_ammo");
		force_gun_ammo = PlayerPrefs.GetInt("force_gun_ammo");
		launcher_ammo = PlayerPrefs.GetInt("launcher_ammo");
		soloshot_ammo = PlayerPrefs.GetInt("soloshot_ammo");
		pulse_rifle_ammo = PlayerPrefs.GetInt("pulse_rifle_ammo");
	}

	void FellOnSurface () {
		// Swaps the sprite to the landing pose, shakes the camera and waits 1.5 s before control
		// returns.
		smithy_sprite.sprite = fall_sprite;
		cam_script.ShakeScreen(new Vector2(0, 0.16f), 2);
		fall_intro_source.Play();
		StartCoroutine(StopFalling());
	}

	IEnumerator StopFalling () {
		yield return new WaitForSeconds(1.5f);
		RecoverFall();
	}

	/// <summary>
	/// Turns the animator back on and clears both locks, so movement and firing start only from
	/// here.
	/// </summary>
	void RecoverFall () {
		falling = false;
		lock_movement = false;
		lock_weapon = false;
		weapon_sprite_transform.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		anim.enabled = true;
	}

	void FallFromAbove () {
		if(level_num > 1){
			// Later levels restore saved hp and drop the body in from 12.2 units above over one
			// second; the tween completion calls FellOnSurface.
			hp = PlayerPrefs.GetFloat("hp");
			weapon_sprite_transform.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			iTween.ColorFrom(feet_transform.gameObject, iTween.Hash("time", 1f, "a", 0, "easetype", iTween.EaseType.easeInCubic));
			iTween.MoveFrom(smithy_sprite_go, iTween.Hash("time", 1f, "y", 12.2f, "islocal", true, "oncomplete", "FellOnSurface", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInCubic));
		}
		else{
			// Level 1 starts at full hp with control given back at once and no drop animation.
			hp = 1;
			RecoverFall();			
		}
	}
}
