/*
 * Generates and runs one dungeon level from the camera object. Start reads the saved level number
 * and sizes a square string grid. It stamps structures, rooms and liquids into the grid, fills the
 * remaining cells with block names, clears the start area, instantiates the Resources prefabs, and
 * then scatters items and enemies on open cells. Each frame the camera trails the player toward
 * the aim, the screen darkens near the map edge and the next scene loads at it, and pause, music,
 * bloom and rumble are updated. FixedUpdate turns per-step counters fed by the public methods into
 * banners and screen shake, and PlayerPrefs carries level, music and health between scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using XInputDotNetPure;

public class MainCam : MonoBehaviour {
	/// <summary>
	/// Set to the first controller in Start and passed to every GamePad.SetVibration call,
	/// including the stop in OnDestroy.
	/// </summary>
	PlayerIndex gamepad_index;

	public BadgerRotation badger_rot_script;

	/// <summary>
	/// vibrate_setting scales every rumble power and is 1 when the preference is unset. vibrate
	/// holds the seconds of rumble left: Vibr8 and Vibr8d set it, and XInputUpdate runs it down and
	/// cuts both motors once it is 0.
	/// </summary>
	float vibrate_setting;
	float vibrate;


	/// <summary>
	/// Distance from the map edge, in world units, inside which black_fade starts to darken; see
	/// CheckForLoad.
	/// </summary>
	float load_dist_fade = 1.0f;
	public VignetteAndChromaticAberration vignette;


	public AudioSource menu_scroll_sound;
	public AudioSource menu_click_sound;
	public AudioSource menu_buy_sound;
	public AudioSource multi_kill_source;

	/// <summary>
	/// Per-physics-step tallies: EnemiesSlain raises them between steps, and MultiKill reads and
	/// then clears them.
	/// </summary>
	int enemies_slain_since_fixed = 0;
	float longest_shot = 0;

	int grid_size;
	int total_tiles;
	float room_density;

	/// <summary>
	/// World units between neighbouring cell centres. Column j sits at x = j*grid_space and row i
	/// at y = -i*grid_space, so rows run downward.
	/// </summary>
	float grid_space = 1.4999f;

	float player_mid;
	public float badger_mid;

	/// <summary>
	/// Placeholder limits. Clamping only starts once cam_started is set, and CalcCamLimits replaces
	/// all four before that.
	/// </summary>
	float min_x = -1.5f;
	float max_y = 1.5f;
	int half_grid;

	public Transform player_light_pos;

	float max_x = 150;
	float min_y = -150;

	/// <summary>
	/// Flipped after each shake offset so that successive offsets land on alternate sides.
	/// </summary>
	int shake_dir = 1;



	public Transform bottom_bullet_border;
	public Transform right_bullet_border;




	/// <summary>
	/// Banner thresholds. Each is raised after its banner shows, and Update lowers it back toward
	/// its starting value, so the same feat needs a bigger number to show again soon after.
	/// </summary>
	float multi_kill_t = 3;
	float longest_shot_t = 10;
	float gold_collected_t = 50;
	float destruction_t = 6;
	string multi_kill_title = "";
	string multi_kill_label = "";

public GameObject black_fade;
/// <summary>
/// Cleared while a hit-stop coroutine runs, so Sleep cannot start a second one on top.
/// </summary>
bool sleep_routine_enabled = true;

	public BloomOptimized bloom;

	float bloom_boost;
	float bloom_pow;


	public SpriteRenderer floor_sr;
	public Sprite soft_rock_floor;
	public Sprite hard_rock_floor;


	public GameObject gold_drop_pool_parent;
	GameObject[] gold_drop_pool;
	public GameObject diamond_drop_pool_parent;
	GameObject[] diamond_drop_pool;
	public GameObject chop_pool_parent;
	GameObject[] chop_pool;
	public GameObject blood_pool_parent;
	GameObject[] blood_pool;
	public GameObject projectile_pool_parent;
	GameObject[] projectile_pool;
	public GameObject stalag_pool_parent;
	GameObject[] stalag_pool;

	/// <summary>
	/// Cell contents: null means not yet decided, "" means open floor, "Water" or "Lava" means a
	/// liquid, and any other string is a block prefab name under Resources/Blocks.
	/// </summary>
	string[,] level_grid;

	int level_num;
	bool game_over;
	int kill_streak;
	int prev_kill_streak;
	Texture2D black_2d;
	Player player_script;
	public Texture2D cursor_2d;
	public Transform player_transform;
	/// <summary>
	/// depth runs from 0 on level 1 to 1 from level 19 on. depth_two doubles it, and depth_two_int
	/// rounds that to block tier 0, 1 or 2.
	/// </summary>
	float depth;
	float depth_two;
	int depth_two_int;
	Grids Grid;
	int screen_shakes;
	float shake_x;
	float shake_y;
	bool shake_center;
	Vector2 shake_v2;
	public bool mole_shake;
	float time_since_multikill;
	int spawn_stalag;
	bool gamepad_connected;

	/// <summary>
	/// False until InitCam has measured the view. Until then the camera is not clamped and
	/// CheckForLoad does nothing.
	/// </summary>
	bool cam_started = false;

	/// <summary>
	/// World position of the kill that set the current longest shot; ShowBanner puts the crosshair
	/// marker there.
	/// </summary>
	Vector3 crosshair_vec3 = new Vector3();
	void Start () {
		Cursor.SetCursor(cursor_2d, new Vector2(16,12), CursorMode.Auto);

		// AudioListener.volume is global and survives scene loads, and the pause menu lowers it to
		// 0.1 before leaving through Home or Main Menu, so each level restores full volume.
		AudioListener.volume = 1;

		// Written by the previous scene. Level 1, or 0 when the key is unset, takes the Level1Grid
		// branch further down.
		level_num = PlayerPrefs.GetInt("level");

		gamepad_index = (PlayerIndex)0;



		// The black twin of each style is drawn a few pixels lower first, so the white text gets a
		// shadow.
		multikill1_style = new GUIStyle();
		multikill1_style.alignment = TextAnchor.MiddleCenter;
		multikill1_style.fontSize = 74;
		multikill1_style.normal.textColor = Color.white;
		multikill1_style_black = new GUIStyle();
		multikill1_style_black.alignment = TextAnchor.MiddleCenter;
		multikill1_style_black.fontSize = 74;
		multikill1_style_black.normal.textColor = Color.black;

		multikill_style = new GUIStyle();
		multikill_style.alignment = TextAnchor.MiddleCenter;
		multikill_style.fontSize = 68;
		multikill_style.normal.textColor = Color.white;
		multikill_style_black = new GUIStyle();
		multikill_style_black.alignment = TextAnchor.MiddleCenter;
		multikill_style_black.fontSize = 68;
		multikill_style_black.normal.textColor = Color.black;



		pause_menu_style = new GUIStyle();
		pause_menu_style.alignment = TextAnchor.MiddleCenter;
		pause_menu_style.fontSize = 32;
		pause_menu_style.normal.textColor = new Color(1,1,1,0.4f);

		pause_menu_highlight_style = new GUIStyle();
		pause_menu_highlight_style.alignment = TextAnchor.MiddleCenter;
		pause_menu_highlight_style.fontSize = 32;
		pause_menu_highlight_style.normal.textColor = Color.white;
		pause_menu_shadow_style = new GUIStyle();
		pause_menu_shadow_style.alignment = TextAnchor.MiddleCenter;
		pause_menu_shadow_style.fontSize = 32;
		pause_menu_shadow_style.normal.textColor = new Color(0,0,0,1);

		// A single 80%-opaque black pixel that PauseGUI stretches across the menu panel.
		black_2d = new Texture2D(1,1);
		black_2d.SetPixel(0,0, new Color(0,0,0,0.8f));
		black_2d.Apply();

		// Computed once from the screen size at Start: a 400x210 panel centred on screen, with
		// three 50-pixel rows stacked inside it.
		pause_menu_rect = new Rect(Mathf.RoundToInt(Screen.width*0.5f-200), Mathf.RoundToInt(Screen.height*0.5f-105), 400, 210);

		resume_rect = new Rect(Mathf.RoundToInt(Screen.width*0.5f-200), Mathf.RoundToInt(Screen.height*0.5f-75), 400, 50);
		home_rect = new Rect(Mathf.RoundToInt(Screen.width*0.5f-200), Mathf.RoundToInt(Screen.height*0.5f-25), 400, 50);
		main_menu_rect = new Rect(Mathf.RoundToInt(Screen.width*0.5f-200), Mathf.RoundToInt(Screen.height*0.5f+25), 400, 50);


		// Full-width banner strip whose top sits 304 pixels above the screen centre.
		multi_kill_rect = new Rect(0, Mathf.RoundToInt(Screen.height/2f-304), Screen.width, 100);


		gamepad_connected = PlayerPrefs.GetInt("gamepad") == 1;

		shake_cam_setting = PlayerPrefs.GetFloat("screen_shake", 1);
		chromatic_setting = PlayerPrefs.GetFloat("chromatic", 1);
		vibrate_setting = PlayerPrefs.GetFloat("force_feedback", 1);



		gold_drop_pool = InitGoldDropPool(gold_drop_pool_parent);
		diamond_drop_pool = InitDiamondDropPool(diamond_drop_pool_parent);
		chop_pool = InitChopPool(chop_pool_parent);
		blood_pool = InitBloodPool(blood_pool_parent);
		projectile_pool = InitProjectilePool(projectile_pool_parent);

		stalag_pool = InitStalagPool(stalag_pool_parent);

		// A value of 0 leaves the whole level without stalagmites; SpawnStalags shows how the
		// other values are used.
		spawn_stalag = Random.Range(0,5);

		// The grid side grows by two cells per level: 23 on level 1, 41 on level 10, and capped at
		// 61 from level 20.
		grid_size = Mathf.Min(61, 21+2*level_num);

		level_grid = new string[grid_size,grid_size];



		// Example: level 10 gives 9/18 = 0.5, and level 19 and later give 1.
		depth = Mathf.Min(1,(level_num-1)/18f);

		depth_two = depth*2;
		// On level 10 depth_two is 1, which gives tier 1 and the soft rock floor. Tier 0 keeps the
		// sprite already on floor_sr.
		depth_two_int = Mathf.RoundToInt(depth_two);

		if(depth_two_int ==1) {
			floor_sr.sprite = soft_rock_floor;
		} else if(depth_two_int==2) {
			floor_sr.sprite = hard_rock_floor;
		}


		player_script = player_transform.gameObject.GetComponent<Player>();


		Grid = new Grids();


		// Order matters here. DefiniteGrids sets total_tiles for the next two steps and writes
		// only null cells, so its structures go down first. Rooms and liquids then overwrite
		// anything, FillGrid turns leftover nulls into blocks, and StartPointGrid rewrites the
		// centre before SpawnGrid instantiates everything. SpawnMole runs before SpawnEnemies so
		// that SkipMole sees mole_pos.
		if(level_num>1) {

			DefiniteGrids();
			OpenGrids();
			WaterLavaGrid();
			FillGrid();

			StartPointGrid();
			SpawnGrid();
			SpawnItems();

			// Moles start at level 10, where depth is 0.5. There the call is Range(0, 2), because
			// RoundToInt rounds 2.5 to 2, so a mole appears half the time. At depth 1 the call is
			// Range(0, 1), which always returns 0.
			if(level_num>=10 && Random.Range(0, Mathf.RoundToInt(4-depth*3))==0) {
				SpawnMole();
			}
			
			SpawnEnemies();

		} else {
			// The first level has a fixed layout with no items or enemies.
			Level1Grid();
			FillGrid();
			SpawnGrid();
		}



		// InitCam waits 0.1 seconds before measuring the view, and the camera follows unclamped
		// until then.
		StartCoroutine (InitCam ());

		// Fades the black overlay from its current alpha to clear over a quarter second.
		iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 0));

		// Resumes the music track and position saved by the previous scene.
		ContinueTrack();

	}

	void Update() {

		if(lock_cam==false) {
				// The camera eases toward the player and the aim through limited_cam_x/y, which
				// also add the current shake offset.
				transform.position = new Vector3(limited_cam_x,limited_cam_y,-10);
		}

		CheckForLoad();

		XInputUpdate();
		LightFollow();
		Bloomify();
		Pause();

		MusicPlayer();


		// Feeds the cooldowns that MultiKill checks before showing a banner.
		time_since_multikill += Time.deltaTime;


		// Thresholds fall back to their floors. multi_kill_t drops by 0.3 per second, so a raised
		// value of 9 returns to 3 after 20 seconds.
		multi_kill_t = Mathf.Max(3, multi_kill_t - Time.deltaTime*0.3f);
		longest_shot_t = Mathf.Max(10, longest_shot_t - Time.deltaTime*0.05f);
		gold_collected_t = Mathf.Max(50, gold_collected_t - Time.deltaTime*5f);
		destruction_t = Mathf.Max(6, destruction_t - Time.deltaTime*0.25f);
	}

	void FixedUpdate() {
		// Runs every physics step, because the kill, gold and destruction counters it reads are
		// per step.
		MultiKill();

		// Pause sets timeScale to 0 and hit-stop sets it to 0.0001, so the shake offset is held
		// during both.
		if(Time.timeScale>0.1f) {
			ScreenShake();
		}
	}



	void OnGUI() {
		// The banner and the pause menu use different skins, so the skin is swapped before each
		// part.
		GUI.skin = radical_font;
		BannerGUI();
		GUI.skin = main_font;
		PauseGUI();
	}


	void Bloomify() {
		// A boost of 1 fades to 0 in a third of a second. The intensity is that fading value times
		// the strength passed to BloomOn.
		bloom_boost = Mathf.Max(0, bloom_boost - Time.deltaTime*3);
		bloom.intensity = bloom_boost * bloom_pow;
	}

	void LightFollow() {
		// Each frame the light is pushed along the aim and then moved 3% of the way to the player.
		// Held still, it settles about 4.5 aim lengths ahead on x (0.97*0.14/0.03) and 3.2 on y.
		// The easing is per frame, not per second.
		player_light_pos.position = new Vector3(Mathf.Lerp(player_light_pos.position.x+player_script.aim_vector.x*0.14f, player_transform.position.x, 0.03f),Mathf.Lerp(player_light_pos.position.y+player_script.aim_vector.y*0.1f, player_transform.position.y, 0.03f), -10);
	}

	float limited_cam_x {
		get {
			// Uses the same easing as LightFollow but at 5%, so the camera settles about 2.66 aim
			// lengths ahead on x (0.95*0.14/0.05). The shake is added after the clamp, so a shake
			// can push the view past the limit.
			float l_cam_x = Mathf.Lerp(transform.position.x+player_script.aim_vector.x*0.14f, player_transform.position.x, 0.05f);

					if(cam_started) {
						if(l_cam_x<min_x){

							l_cam_x = min_x;
						} else if(l_cam_x>max_x) {
							l_cam_x = max_x;
						}
			}
			return l_cam_x+shake_x;
		}
	}
	float limited_cam_y {
		get {
			// The vertical push is 0.1, so the camera settles 1.9 aim lengths ahead on y.
			float l_cam_y = Mathf.Lerp(transform.position.y+player_script.aim_vector.y*0.1f, player_transform.position.y, 0.05f);

					if(cam_started) {
						if(l_cam_y<min_y) {
							l_cam_y = min_y;
						} else if(l_cam_y>max_y) {
							l_cam_y = max_y;
						}
					}
			return l_cam_y+shake_y;
		}
	}

	/// <summary>
	/// Half the visible height and width in world units, measured by CalcCamLimits.
	/// </summary>
	float y_ortho;
	float x_ortho;

	/// <summary>
	/// Opens a 3x3 room at the grid centre and walls it with a full 5x5 ring of blocks. It then
	/// places the player, light, camera and merchant in that room. It runs after FillGrid, so these
	/// cells override whatever generation put there.
	/// </summary>
	void StartPointGrid() {
		int half_size = 1;
		half_grid = Mathf.FloorToInt(grid_size*0.5f);
		int min = half_grid - half_size;

		int max = half_grid + half_size+1;

		// Example: a 41-cell grid gives half_grid 20 and player_mid about 30. The player is placed
		// at y = -player_mid because rows run downward.
		player_mid = half_grid*grid_space;

		// One cell up and left of the centre, handed to badger_rot_script.
		badger_mid = (half_grid-1)*grid_space;
		badger_rot_script.badger_offset = badger_mid;

		for (int i = min; i < max; i++)
		{
			for (int j = min; j < max; j++)
			{
				level_grid[i, j] = "";
			}
		}

		// The sixteen assignments cover the whole ring two cells out: rows half_grid±2 across five
		// columns, and columns half_grid±2 across the three rows between them.
		level_grid[half_grid-2, half_grid] = Normal_Block;

		level_grid[half_grid-2, half_grid-1] = Normal_Block;
		level_grid[half_grid-2, half_grid-2] = Normal_Block;

		level_grid[half_grid-2, half_grid+1] = Normal_Block;
		level_grid[half_grid-2, half_grid+2] = Normal_Block;

		level_grid[half_grid+2, half_grid] = Normal_Block;

		level_grid[half_grid+2, half_grid-1] = Normal_Block;
		level_grid[half_grid+2, half_grid-2] = Normal_Block;

		level_grid[half_grid+2, half_grid+1] = Normal_Block;
		level_grid[half_grid+2, half_grid+2] = Normal_Block;

		level_grid[half_grid, half_grid-2] = Normal_Block;
		level_grid[half_grid-1, half_grid-2] = Normal_Block;

		level_grid[half_grid+1, half_grid-2] = Normal_Block;

		level_grid[half_grid, half_grid+2] = Normal_Block;
		level_grid[half_grid-1, half_grid+2] = Normal_Block;

		level_grid[half_grid+1, half_grid+2] = Normal_Block;


		// The player stands 0.16 above the centre cell, at z -1.
		player_transform.position = new Vector3(player_mid, -player_mid+0.16f, -1);
		player_light_pos.position = new Vector3(player_transform.position.x+player_script.aim_vector.x*0.14f, player_transform.position.y+player_script.aim_vector.y, -10);

		transform.position = new Vector3(player_mid,-player_mid+0.16f,transform.position.z);

		// The merchant stands about one cell left of and one cell above the player.
		Instantiate (Resources.Load("Items/Merchant"), new Vector3(player_mid-1.4f, -player_mid+1.56f, 0), Quaternion.identity);
	}

	/// <summary>
	/// Builds the fixed first-level layout: a 5x5 room at the centre, a 3x3 room up and to the
	/// right, one linking cell, and a corridor along the centre row. On level 1 the grid is 23 wide
	/// and half_grid is 11, so the corridor reaches column 22, the last one. That gives the player
	/// a path to the edge where CheckForLoad loads the next level.
	/// </summary>
	void Level1Grid() {

		int half_size = 2;
		half_grid = Mathf.FloorToInt(grid_size*0.5f);
		int min = half_grid - half_size;
		
		int max = half_grid + half_size+1;
		
		player_mid = half_grid*grid_space;
		
		badger_mid = (half_grid-1)*grid_space;
		badger_rot_script.badger_offset = badger_mid;
		
		
		for (int i = min; i < max; i++)
		{
			for (int j = min; j < max; j++)
			{
				level_grid[i, j] = "";
			}
		}

		for (int i = min+1; i < max-1; i++)
		{
			for (int j = min+1; j < max-1; j++)
			{
				// i and j run over the middle 3x3 and are shifted 3 rows up and 5 columns right.
				// This opens rows half_grid-4 to half_grid-2 and columns half_grid+4 to
				// half_grid+6.
				level_grid[i-3, j+5] = "";
			}
		}

		// Opens the cell between the side room's bottom row and the corridor below it.
		level_grid[half_grid-1, half_grid+5] = "";


		for (int k = 2; k < 12; k++)
		{
			level_grid[half_grid, half_grid+k] = "";
		}

		Instantiate (Resources.Load("Items/Bedroom"), new Vector3(player_mid, -player_mid, 0), Quaternion.identity);


		player_transform.position = new Vector3(player_mid, -player_mid+0.16f, -1);
		player_light_pos.position = new Vector3(player_transform.position.x+player_script.aim_vector.x*0.14f, player_transform.position.y+player_script.aim_vector.y, -10);

		transform.position = new Vector3(player_mid,-player_mid+0.16f,transform.position.z);

		// Offsets of 7.3 right and 4.46 up land near the middle of the side room, about 5 columns
		// right of and 3 rows above the centre cell.
		Instantiate (Resources.Load("Items/Merchant"), new Vector3(player_mid+7.3f, -player_mid+4.46f, 0), Quaternion.identity);
	}

	/// <summary>
	/// Scatters fixed structure patterns at random anchors in rows and columns 1 to grid_size-2.
	/// Common ones are placed at any depth, medium ones only past depth 0.25, and rare ones only
	/// past depth 0.5.
	/// </summary>
	void DefiniteGrids() {

		total_tiles = grid_size * grid_size;

		float rare_spawn = Random.Range(0.00025f, 0.0005f);
		float medi_spawn = Random.Range(0.0005f, 0.0010f);
		float comm_spawn = Random.Range(0.0025f, 0.0050f);
		// Density grows with depth, up to four times at depth 1. For example, a 41x41 grid
		// (1681 tiles) at depth 0.5 gets 11 to 21 common structures.
		rare_spawn = rare_spawn+rare_spawn*depth*3;
		medi_spawn = medi_spawn+medi_spawn*depth*3;
		comm_spawn = comm_spawn+comm_spawn*depth*3;

		// Counts round to the nearest whole number. Level 2 has 625 tiles and depth 1/18, which
		// gives 2 to 4 common structures and none of the others, since those need more depth.
		int rare_count = Mathf.RoundToInt(rare_spawn*total_tiles);
		int medi_count = Mathf.RoundToInt(medi_spawn*total_tiles);
		int comm_count = Mathf.RoundToInt(comm_spawn*total_tiles);



		if(depth>0.5f) {
		for (int a = 0; a < rare_count; a++) {

			SetDefiniteGrid(Random.Range(1,grid_size-1), Random.Range(1,grid_size-1), Grid.definite_rare);
		}
		}
		if(depth>0.25f) {
		for (int a = 0; a < medi_count; a++) {
			SetDefiniteGrid(Random.Range(1,grid_size-1), Random.Range(1,grid_size-1), Grid.definite_medium);
		}
		}
		for (int a = 0; a < comm_count; a++) {
			SetDefiniteGrid(Random.Range(1,grid_size-1), Random.Range(1,grid_size-1), Grid.definite_common);
		}

	}



	/// <summary>
	/// Stamps Grid.versatile at 2 to 2.8 percent of the tiles. Example: 625 tiles give 12 to 18
	/// stamps, because RoundToInt takes 12.5 to 12. Unlike structures, these overwrite cells
	/// already set.
	/// </summary>
	void OpenGrids() {
		room_density = Random.Range(0.02f,0.028f);

		int room_total = Mathf.RoundToInt(room_density*total_tiles);

		for (int r = 0; r < room_total; r++) {
			SetOpenGrid(Random.Range(1, grid_size-1), Random.Range(1, grid_size-1), Grid.versatile);
		}
	}

	/// <summary>
	/// The number of stamps is up to 1 percent of the tiles. Past depth 0.5 they are lava, past 0.1
	/// water, and at level 2 (depth about 0.056) there are none.
	/// </summary>
	void WaterLavaGrid() {
		float w_total_d = Random.Range(0f,0.01f);
		int w_total = Mathf.RoundToInt(w_total_d*total_tiles);

		if(depth>0.5f) {
			for (int w = 0; w < w_total; w++) {
				SetLavaGrid(Random.Range(1, grid_size-1), Random.Range(1, grid_size-1), Grid.water_lava);
			}
		} else if(depth>0.1f){
			for (int l = 0; l < w_total; l++) {
				SetWaterGrid(Random.Range(1, grid_size-1), Random.Range(1, grid_size-1), Grid.water_lava);
			}
		}
	}

	/// <summary>
	/// Stamps pattern with its top-left cell at (rows, columns). The end is clipped at grid_size-1,
	/// so the last row and column are never written here and a stamp near that edge keeps only the
	/// part that fits. Only null cells change, so the first stamp to reach a cell keeps it. "o"
	/// opens the cell, "g" and "d" choose ore blocks, and any other symbol leaves it null for
	/// FillGrid.
	/// </summary>
	void SetDefiniteGrid(int rows, int columns, string[,] pattern) {

		int s_rows = Mathf.Min(grid_size-1, rows+pattern.GetLength(0));
		int s_columns = Mathf.Min(grid_size-1, columns+pattern.GetLength(1));

		for(int r = rows; r < s_rows; r++) {
			for(int c = columns; c < s_columns; c++) {
				if(level_grid[r,c]==null) {
					if(pattern[r-rows, c-columns]=="o") {

						level_grid[r, c] = "";
					} else if(pattern[r-rows, c-columns]=="g") {
						level_grid[r, c] = Gold_Block;
					} else if(pattern[r-rows, c-columns]=="d") {
						level_grid[r, c] = Diamond_Block;
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same clipping as SetDefiniteGrid but writes over any content. "o" opens the cell,
	/// "w" and "l" place water and lava, and other symbols leave the cell untouched.
	/// </summary>
	void SetOpenGrid(int rows, int columns, string[,] pattern) {
		

		int s_rows = Mathf.Min(grid_size-1, rows+pattern.GetLength(0));
		int s_columns = Mathf.Min(grid_size-1, columns+pattern.GetLength(1));
		
		for(int r = rows; r < s_rows; r++) {
			for(int c = columns; c < s_columns; c++) {
			
					if(pattern[r-rows, c-columns]=="o") {
						
						level_grid[r, c] = "";
					} else if(pattern[r-rows, c-columns]=="w") {
						level_grid[r, c] = "Water";
					} else if(pattern[r-rows, c-columns]=="l") {
						level_grid[r, c] = "Lava";
					}
					
			}
		}

	}



	/// <summary>
	/// Only "w" and "o" are read: "w" becomes Water, "o" opens the cell, and anything else is left
	/// alone.
	/// </summary>
	void SetWaterGrid(int rows, int columns, string[,] pattern) {
		
		
		int s_rows = Mathf.Min(grid_size-1, rows+pattern.GetLength(0));
		int s_columns = Mathf.Min(grid_size-1, columns+pattern.GetLength(1));
		
		for(int r = rows; r < s_rows; r++) {
			for(int c = columns; c < s_columns; c++) {
				
				if(pattern[r-rows, c-columns]=="w") {
					level_grid[r, c] = "Water";
				} else if(pattern[r-rows, c-columns]=="o") {
					level_grid[r,c] = "";
				}
				
			}
		}
	}
	
	/// <summary>
	/// Reads the same water_lava pattern as SetWaterGrid, but its "w" cells become Lava.
	/// </summary>
	void SetLavaGrid(int rows, int columns, string[,] pattern) {
		
		
		int s_rows = Mathf.Min(grid_size-1, rows+pattern.GetLength(0));
		int s_columns = Mathf.Min(grid_size-1, columns+pattern.GetLength(1));
		
		for(int r = rows; r < s_rows; r++) {
			for(int c = columns; c < s_columns; c++) {
				
				if(pattern[r-rows, c-columns]=="w") {
					level_grid[r, c] = "Lava";
				} else if(pattern[r-rows, c-columns]=="o") {
					level_grid[r,c] = "";
				}
				
			}
		}
	}

	/// <summary>
	/// Every cell still undecided becomes a tiered block. Open cells and liquid cells are kept.
	/// </summary>
	void FillGrid() {
		for (int i = 0; i < grid_size; i++) {
			for (int j = 0; j < grid_size; j++) {
				if(level_grid[i,j]==null) {
					level_grid[i,j] = Normal_Block;
				}
			}
		}

	}

	/// <summary>
	/// When c is above 0.09 (91% of calls), the tier comes from BlockTier and follows depth. The
	/// other 9% split into 3% for each of the three kinds at any depth, so a few off-tier blocks
	/// appear everywhere.
	/// </summary>
	string Normal_Block {
		get {
			string block_spawned = "";

			float c = Random.Range(0f,1f);

			if (c > 0.09f) {
				switch(BlockTier) {
				case 0:
					block_spawned = "SoftGround";
					break;
				case 1:
					block_spawned = "SoftRock";
					break;
				case 2:
					block_spawned = "HardRock";
					break;
				}
			} else if(c<0.03f) {
				
					block_spawned = "SoftGround";

					
				
				
			} else if(c<0.06f) {
				
					block_spawned = "SoftRock";
				
				
				
			} else {
				
					block_spawned = "HardRock";
				
				
			}


			return block_spawned;
		}
	}

	/// <summary>
	/// Same odds as Normal_Block, using the gold variant of each kind.
	/// </summary>
	string Gold_Block {
		get {
			string block_spawned = "";



			float c = Random.Range(0f,1f);

			if (c > 0.09f) {
				switch(BlockTier) {
				case 0:
					block_spawned = "SoftGroundGold";
					break;
				case 1:
					block_spawned = "SoftRockGold";
					break;
				case 2:
					block_spawned = "HardRockGold";
					break;
				}
			} else if(c<0.03f) {
				
				block_spawned = "SoftGroundGold";
				
				
				
			} else if(c<0.06f) {
				
				block_spawned = "SoftRockGold";
				
				
				
			} else {
				
				block_spawned = "HardRockGold";
				
				
			}
			
			
			return block_spawned;
		}
	}

	/// <summary>
	/// Same odds again, using the diamond variants.
	/// </summary>
	string Diamond_Block {
		get {
			string block_spawned = "";
			
			float c = Random.Range(0f,1f);
			
			if (c > 0.09f) {
				switch(BlockTier) {
				case 0:
					block_spawned = "SoftGroundDiamond";
					break;
				case 1:
					block_spawned = "SoftRockDiamond";
					break;
				case 2:
					block_spawned = "HardRockDiamond";
					break;
				}
			} else if(c<0.03f) {
				
				block_spawned = "SoftGroundDiamond";
				
				
				
			} else if(c<0.06f) {
				
				block_spawned = "SoftRockDiamond";
				
				
				
			} else {
				
				block_spawned = "HardRockDiamond";
				
				
			}
			
			return block_spawned;
		}
	}




	/// <summary>
	/// Instantiates a prefab for each non-empty cell, taking its name from the grid. Liquids sit
	/// behind at z 0.99 and 0.375 lower, and each block is told its cell through GridPos.
	/// </summary>
	void SpawnGrid() {

		for (int i = 0; i < grid_size; i++) {
			for (int j = 0; j < grid_size; j++) {
				if(level_grid[i,j]=="Water" || level_grid[i,j]=="Lava") {
					if(j!=0) {
						Instantiate (Resources.Load("Blocks/" + level_grid[i,j]), new Vector3(j * grid_space, -i * grid_space-0.375f, 0.99f), Quaternion.identity);
					} else {
						Instantiate (Resources.Load("Blocks/" + level_grid[i,j]), new Vector3(j * grid_space, -i * grid_space-0.375f, 0.99f), Quaternion.identity);
					}

				} else if(level_grid[i,j]!="") {
					if(j!=0) {
						// Z gets slightly nearer the camera with
						// each row, so lower rows draw over the rows above.
						GameObject g = Instantiate (Resources.Load("Blocks/" + level_grid[i,j]), new Vector3(j * grid_space, -i * grid_space, -i*grid_space*0.001f-0.00078f), Quaternion.identity) as GameObject;

						g.GetComponent<Block>().GridPos(i,j);

					} else {
						GameObject g = Instantiate (Resources.Load("Blocks/" + level_grid[i,j]), new Vector3(j * grid_space, -i * grid_space, -i*grid_space*0.001f-0.00078f), Quaternion.identity) as GameObject;

						g.GetComponent<Block>().GridPos(i,j);

					}
				}


			}
		}
	}


	/// <summary>
	/// True when (c, r) lies outside the square of half-width offset around the centre. An offset of
	/// 5 keeps an 11x11 block free of items and enemies.
	/// </summary>
	bool SkipGridCentre(int c, int r, int offset) {

		return (c<half_grid-offset)
				|| (c>half_grid+offset)
				|| (r<half_grid-offset)
				|| (r>half_grid+offset);
	}

	/// <summary>
	/// True when (c, r) is clear of the mole. The excluded columns run from mole_pos[0]-offset to
	/// mole_pos[0]+offset+1, and the excluded rows from mole_pos[1]-offset to mole_pos[1]+offset.
	/// With offset 1 and a mole at column 20, row 30, that is columns 19 to 22 and rows 29 to 31.
	/// Without a mole, mole_pos stays (0, 0) and the excluded patch sits in the top-left corner.
	/// </summary>
	bool SkipMole(int c, int r, int offset) {

		return (c<mole_pos[0]-offset)
			|| (c>mole_pos[0]+offset+1)
			|| (r<mole_pos[1]-offset)
			|| (r>mole_pos[1]+offset);
	}


	/// <summary>
	/// Each open cell outside the centre 11x11 gets a 1 in 8 roll, then one of nine outcomes, five
	/// of which are stalagmites. A chest needs a further 1 in 3, so about 1 open cell in 216 gets
	/// one. A health pack needs a further 1 in 6, so about 1 in 432.
	/// </summary>
	void SpawnItems() {
		for (int i = 0; i < grid_size; i++) {
			for (int j = 0; j < grid_size; j++) {
				if(level_grid[i,j]=="" && SkipGridCentre(j, i, 5) && Random.Range(0,8)==0) {
				
					switch(Random.Range(0,9)) {

					case 0: //Chest
						if(Random.Range(0,3)==0) {
							Instantiate (Resources.Load("Items/Chest"), new Vector3(j * grid_space+Random.Range(-0.2f,0.2f), -i * grid_space+Random.Range(-0.2f,0.2f), 0.99f), Quaternion.identity);
						}
						
						break;
					case 1: //Ammo
							if(Random.Range(0,2)==0) {
								SpawnAmmoDrops(new Vector3(j * grid_space, -i * grid_space, 0.99f));
								
							}
						break;
					case 2: //Stalag
						SpawnStalags(new Vector3(j * grid_space, -i * grid_space, 0.99f));
						break;
					case 3: //Stalag
						SpawnStalags(new Vector3(j * grid_space, -i * grid_space, 0.99f));
						break;
					case 4: //Stalag
						SpawnStalags(new Vector3(j * grid_space, -i * grid_space, 0.99f));
						break;
					case 5: //Stalag
						SpawnStalags(new Vector3(j * grid_space, -i * grid_space, 0.99f));
						break;
					case 6: //Stalag
						SpawnStalags(new Vector3(j * grid_space, -i * grid_space, 0.99f));
						break;
					case 7: //Health
							if(Random.Range(0,6)==0) {
								Instantiate (Resources.Load("Items/HP Pack"), new Vector3(j * grid_space+Random.Range(-0.3f,0.3f), -i * grid_space+Random.Range(-0.3f,0.3f), 0.99f), Quaternion.identity);
							}
						break;
					case 8: // Core
							SpawnCores(new Vector3(j * grid_space, -i * grid_space, 0.99f));
						break;


					} //switch
				}
			
			}
		}
	}

	int[] mole_pos = new int[] {0, 0};

	/// <summary>
	/// Tries up to ten random columns. For each column it scans rows from the top for the first row
	/// where a 5-wide, 2-deep open patch has an open 3-wide row beneath it and lies outside the
	/// centre 25x25. The first match gets the mole, and both loop counters are pushed to their
	/// limits to end the search. If every try fails, no mole spawns.
	/// </summary>
	void SpawnMole() {


		int a =0;

		int total_tries = 10;

		for (int c = 0; c < total_tries; c++) {
			a = Random.Range(2, grid_size-3);

			for (int r = 2; r < grid_size-2; r++) {
				if(level_grid[r, a-2] ==""
				   && level_grid[r, a-1] ==""
				   && level_grid[r, a] ==""
				   && level_grid[r, a+1] ==""
				   && level_grid[r, a+2] ==""
				   && level_grid[r+1, a-2] ==""
				   && level_grid[r+1, a-1] ==""
				   && level_grid[r+1, a] ==""
				   && level_grid[r+1, a+1] ==""
				   && level_grid[r+1, a+2] ==""
				   && level_grid[r+2, a-1] ==""
				   && level_grid[r+2, a] ==""
				   && level_grid[r+2, a+1] ==""
				   && SkipGridCentre(a, r, 12)) {
					Instantiate (Resources.Load("Enemies/Mole"), new Vector3(a * grid_space, -r * grid_space, 0.99f), Quaternion.identity);
					mole_pos[0] = a;
					mole_pos[1] = r;
					r = grid_size-2;
					c = total_tries;
				}
			}
		}
	}

	void SpawnEnemies() {

		// s is the level's favourite enemy type, used for one in three spawns. While round(10 *
		// depth) is 0 or 1, s is always 0.
		int r = Random.Range(0, Mathf.Min(5, Mathf.RoundToInt(10*depth)));

		int s = Random.Range(r, Mathf.Min(5, Mathf.RoundToInt(10*depth)));

		for (int i = 0; i < grid_size; i++) {
			for (int j = 0; j < grid_size; j++) {

				// Each open cell outside the centre 11x11 and clear of the mole gets an enemy with
				// chance min(50, level_num+10) percent. That is 15% on level 5 and 50% from level
				// 40 on.
				if(level_grid[i,j]=="" && SkipGridCentre(j, i, 5) && SkipMole(j, i, 1) && Random.Range(0f,1f) < Mathf.Min(50,level_num+10)/100f) {

					// Two spawns in three roll a random type; the third uses the level's favourite
					// s.
					if(Random.Range(0,3)>0) {
						// The upper bound is exclusive, so Robot (5) only appears once round(6 *
						// depth) reaches 6. At 0 the range returns 0, so the earliest levels
						// only get bats.
						r = Random.Range(0, Mathf.RoundToInt(6*depth));
					} else {
						r = s;
					}

					switch(r) { 
					
					case 0:
						Instantiate (Resources.Load("Enemies/Bat"), new Vector3(j * grid_space, -i * grid_space, 0.99f), Quaternion.identity);
						break;
					case 1:
						Instantiate (Resources.Load("Enemies/Rat"), new Vector3(j * grid_space, -i * grid_space, 0.99f), Quaternion.identity);
						break;
					case 2:
						Instantiate (Resources.Load("Enemies/Eye"), new Vector3(j * grid_space, -i * grid_space, 0.99f), Quaternion.identity);
						break;
					case 3:
						Instantiate (Resources.Load("Enemies/Exploding Flower"), new Vector3(j * grid_space+Random.Range(-0.4f,0.4f), -i * grid_space+Random.Range(-0.32f,0.48f), 0.99f), Quaternion.identity);
						break;
					case 4:
						Instantiate (Resources.Load("Enemies/Frog"), new Vector3(j * grid_space+Random.Range(-0.2f,0.2f), -i * grid_space+Random.Range(-0.32f,0.48f), 0.99f), Quaternion.identity);
						break;
					case 5:
						Instantiate (Resources.Load("Enemies/Robot"), new Vector3(j * grid_space+Random.Range(-0.3f,0.3f), -i * grid_space+Random.Range(-0.32f,0.48f), 0.99f), Quaternion.identity);
						break;
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Places one or two ammo drops. A roll of 1 to 4 gives the matching weapon's colour only if
	/// that weapon's preference is above 0. Any other outcome, including a roll of 0, gives Red, so
	/// Red has at least a 1 in 5 chance per drop.
	/// </summary>
	void SpawnAmmoDrops(Vector3 v3) {
		int total_drops = Random.Range(1,3);
		string colour = "";

		for(int i = 0; i < total_drops; i++) {
			int k = Random.Range(0,5);
			if(k==1 && PlayerPrefs.GetInt("force_gun")>0) {
				colour = "Blue";
			} else if(k==2 && PlayerPrefs.GetInt("launcher")>0) {
				colour = "Yellow";
			} else if(k==3 && PlayerPrefs.GetInt("soloshot")>0) {
				colour = "Purple";
			} else if(k==4 && PlayerPrefs.GetInt("pulse_rifle")>0) {
				colour = "Green";
			} else {
				colour = "Red";
			}
			Instantiate (Resources.Load("Items/Ammo "+colour), new Vector3(v3.x+Random.Range(-0.6f,0.6f), v3.y+Random.Range(-0.5f,0.7f), v3.z), Quaternion.identity);
		}
	}

	bool core_dropped = false;
	/// <summary>
	/// At most one core is attempted for the life of this component, with a 1 in 20 chance per
	/// call. It takes the first colour, in the order blue, yellow, purple, green, whose preference
	/// is still 0. If all four are set, nothing spawns, but core_dropped still blocks further
	/// tries.
	/// </summary>
	void SpawnCores(Vector3 v3) {

		if(core_dropped==false && Random.Range(0,20)==0) {
			core_dropped = true;
			string colour = "";
			

			if(PlayerPrefs.GetInt("blue_core")==0) {
				colour = "Blue";
			} else if(PlayerPrefs.GetInt("yellow_core")==0) {
				colour = "Yellow";
			} else if(PlayerPrefs.GetInt("purple_core")==0) {
				colour = "Purple";
			} else if(PlayerPrefs.GetInt("green_core")==0) {
				colour = "Green";
			}

			if(colour!="") {
				Instantiate (Resources.Load("Items/Core "+colour), new Vector3(v3.x+Random.Range(-0.5f,0.5f), v3.y+Random.Range(-0.4f,0.6f), v3.z), Quaternion.identity);
			}

		}
	}


	/// <summary>
	/// Spawns between 1 and spawn_stalag-1 stalagmites, or exactly 1 when spawn_stalag is 1. Each
	/// uses one of the variants "Stalagmite 1" to "Stalagmite 3".
	/// </summary>
	void SpawnStalags(Vector3 v3) {
		if (spawn_stalag > 0) {
			int total_stalag = Random.Range(1, spawn_stalag);
			
			for(int i = 0; i < total_stalag; i++) {
				Instantiate (Resources.Load("Items/Stalagmite "+Random.Range(1,4)), new Vector3(v3.x+Random.Range(-0.5f,0.5f), v3.y+Random.Range(-0.3f,0.5f), v3.z), Quaternion.identity);
			}
		}
	}

	/// <summary>
	/// Measures the view after a 0.1-second delay, then enables clamping and the edge check.
	/// </summary>
	IEnumerator InitCam() {
		yield return new WaitForSeconds(0.1f);
		CalcCamLimits();

		cam_started = true;
	}

	/// <summary>
	/// Converting screen point (0,0) to world space gives the bottom-left corner, so subtracting it
	/// from the camera position gives the half extents. The view's left edge stops 0.75 left of
	/// column 0's centre, and the right side mirrors that. With 23 columns and a half width of 8,
	/// min_x is 7.25 and max_x is about 25.75. The vertical limits get an extra 0.1875 at each end.
	/// </summary>
	void CalcCamLimits() {
		Vector3 bottom_left = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));

		y_ortho = transform.position.y-bottom_left.y;
		x_ortho = transform.position.x-bottom_left.x;

		min_x = -0.75f+x_ortho;
		max_y = 0.75f-y_ortho;

		max_x = ((grid_size-1)*grid_space)-min_x;
		min_y = -((grid_size-1)*grid_space)-max_y;

		min_y = min_y-0.1875f;
		max_y = max_y+0.1875f;

		// The bullet borders are placed just beyond the bottom and right edges of the furthest
		// views.
		bottom_bullet_border.position = new Vector3(bottom_bullet_border.position.x, min_y-y_ortho-1.624f, bottom_bullet_border.position.z);
		right_bullet_border.position = new Vector3(max_x+x_ortho+1.582f, right_bullet_border.position.y, right_bullet_border.position.z);
	}

	public bool loading;

	float load_dist;
	float min_x_dist;
	float max_x_dist;
	float min_y_dist;
	float max_y_dist;

	/// <summary>
	/// Finds the player's distance to the nearest map edge. The edges lie 0.75 outside the first
	/// and last columns and 0.9375 outside the first and last rows, and the distance is capped at
	/// 100. At 0 the next level loads. Within load_dist_fade the overlay alpha is (1 - d)/2 with
	/// the default fade of 1, so d = 0.5 gives 0.25. Further away the overlay is cleared.
	/// </summary>
	void CheckForLoad() {
		if(cam_started) {

			if(loading == false) {
				load_dist = 100;

				min_x_dist = player_transform.position.x+0.75f;
				max_x_dist = max_x+x_ortho-player_transform.position.x;
				min_y_dist = player_transform.position.y-min_y+y_ortho;
				max_y_dist = max_y+y_ortho-player_transform.position.y;
				if(min_x_dist<load_dist){
					load_dist = min_x_dist;
				}
				if(max_x_dist<load_dist){
					load_dist = max_x_dist;
				}
				if(min_y_dist<load_dist){
					load_dist = min_y_dist;
				}
				if(max_y_dist<load_dist){
					load_dist = max_y_dist;
				}


				load_dist = Mathf.Max(0, load_dist);

				if(load_dist==0) {
					LoadNextLevel();

				} else if(load_dist<load_dist_fade) {

					iTween.ColorUpdate(black_fade, iTween.Hash("time", 0, "a", (load_dist_fade-load_dist)/(load_dist_fade*2)));
				} else {

					iTween.ColorUpdate(black_fade, iTween.Hash("time", 0, "a", 0));
				}

			} else {
				// Once loading has started, the overlay is held fully black.
				iTween.ColorUpdate(black_fade, iTween.Hash("time", 0, "a", 1));

			}
		}
	}

	/// <summary>
	/// Sets loading first, so CheckForLoad stops measuring and holds the screen black. It then
	/// saves ammo and the next level number, and LoadLevelAfter moves to the "loading" scene a
	/// quarter second later.
	/// </summary>
	void LoadNextLevel() {
		loading = true;
		player_script.loading = true;
		player_script.SaveAmmoPrefs();
		PlayerPrefs.SetInt("level",level_num+1);
		

		iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 1));
		FadeMusicOut(0.25f);
		StartCoroutine(LoadLevelAfter("loading",0.25f));
	}

	/// <summary>
	/// Started by GameOver. Waits 3 scaled seconds, which stretch while the slow motion lasts, then
	/// saves and restarts from level 1 through the "loading" scene.
	/// </summary>
	IEnumerator LoadFirstLevel() {
		yield return new WaitForSeconds(3f);
		loading = true;
		player_script.loading = true;
		player_script.SaveAmmoPrefs();
		PlayerPrefs.SetInt("level",1);
		
		
		iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 1));
		FadeMusicOut(0.25f);

		yield return new WaitForSeconds(0.25f);

		SaveTrack();
		SceneManager.LoadScene("loading");
	}
	
	IEnumerator LoadFirstLevelFromPause() {
		loading = true;
		player_script.loading = true;
		// Paused play runs at timeScale 0, where WaitForSeconds would never finish, so time is
		// restored before the wait.
		Time.timeScale = 1;
		player_script.SaveAmmoPrefs();
		PlayerPrefs.SetInt("level",1);
		
		
		iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 1));
		FadeMusicOut(0.25f);

		yield return new WaitForSeconds(0.25f);

		SaveTrack();
		SceneManager.LoadScene("loading");
	}

	/// <summary>
	/// Same exit as LoadFirstLevelFromPause but to "main_menu", leaving the saved level number
	/// unchanged.
	/// </summary>
	IEnumerator LoadMainMenu() {
		loading = true;
		player_script.loading = true;
		Time.timeScale = 1;

		player_script.SaveAmmoPrefs();

		iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 1));
		FadeMusicOut(0.25f);

		yield return new WaitForSeconds(0.25f);

		SaveTrack();
		SceneManager.LoadScene("main_menu");
	}

	IEnumerator LoadLevelAfter(string level_name, float time) {
		FadeMusicOut(time);
		yield return new WaitForSeconds(time);

		SaveTrack();
		SceneManager.LoadScene(level_name);
	}

	/// <summary>
	/// Stored so the next scene's ContinueTrack resumes the same track at the same point, and the
	/// player keeps the current health.
	/// </summary>
	void SaveTrack() {
		PlayerPrefs.SetInt("track_num", track_num);
		PlayerPrefs.SetFloat("track_time", music_source.time);
		PlayerPrefs.SetFloat("hp", player_script.hp);
	}

	/// <summary>
	/// Restarts the saved track at the saved time and schedules a random new track for when the
	/// rest of the clip has played.
	/// </summary>
	void ContinueTrack() {
		float track_time = PlayerPrefs.GetFloat("track_time");
		track_num = PlayerPrefs.GetInt("track_num");

		AudioClip audio_clip = Resources.Load("Music/"+track_num) as AudioClip;

		music_source.clip = audio_clip;
		music_source.Play();
		music_source.time = track_time;

		FadeMusicIn(0.25f);

		music_ienumerator = NewTrackAfter(audio_clip.length - track_time, true);
		StartCoroutine(music_ienumerator);
	}


	IEnumerator NewTrackAfter(float t, bool random_track) {
		// The clip plays on in real time while the game is paused or slowed, so the wait does too.
		yield return new WaitForSecondsRealtime(t);
		NextTrack(random_track);
	}

	/// <summary>
	/// If the random pick equals the current track, it steps to the next number instead, wrapping
	/// from 8 to 1; a manual skip always steps. The same track therefore never plays twice in a
	/// row. The old timer is stopped, so only one track change is ever pending.
	/// </summary>
	void NextTrack(bool random_track) {
		int new_track = track_num;
		if(random_track) {
			new_track = Random.Range(1,total_tracks+1);
		}
		if(new_track==track_num) {
			if(new_track<total_tracks) {
				new_track++;
			} else {
				new_track = 1;
			}
		}
		track_num = new_track;

		

		AudioClip audio_clip = Resources.Load("Music/"+track_num) as AudioClip;
		
		music_source.clip = audio_clip;
		music_source.Play();
		music_source.time = 0;
		
		StopCoroutine(music_ienumerator);
		music_ienumerator = NewTrackAfter(audio_clip.length, true);
		StartCoroutine(music_ienumerator);
	}

	void MusicPlayer() {
		if(Input.GetButtonDown("Next Track")) {
			NextTrack(false);
		}
	}

	/// <summary>
	/// iTween calls MusicVolume by name on each update, so that method must keep its name.
	/// </summary>
	void FadeMusicOut(float t) {
		iTween.ValueTo(gameObject, iTween.Hash("time", t, "from", music_source.volume, "to", 0, "onupdate", "MusicVolume"));
	}
	
	void FadeMusicIn(float t) {
		// Fades in up to the saved music_volume preference.
		iTween.ValueTo(gameObject, iTween.Hash("time", t, "from", 0, "to", PlayerPrefs.GetFloat("music_volume"), "onupdate", "MusicVolume"));
	}
	
	void MusicVolume(float v) {
		music_source.volume = v;
	}

	/// <summary>
	/// Blends between neighbouring tiers so that hardness changes gradually across levels. The
	/// rounded tier is kept, and the chance of the neighbouring tier grows as depth_two approaches
	/// it. Example: level 8 has depth_two 7/9, about 0.78, so tier 1 comes up 78% of the time and
	/// tier 0 22%.
	/// </summary>
	int BlockTier {
		get {
			int norm_int = depth_two_int;

			if(depth_two < 0.5f) {

				if(Random.Range (0f,1f) < depth_two) {
					norm_int = 1;
				}

			} else if(depth_two < 1 ) {

				if(Random.Range (0f,1f) < 1-depth_two) {
					norm_int = 0;
				}

			} else if(depth_two < 1.5f ) {

				if(Random.Range (0f,1f) < depth_two-1) {
					norm_int = 2;
				}

			} else {

				if(Random.Range (0f,1f) < 2-depth_two) {
					norm_int = 1;
				}

			}
			return norm_int;
		}
	}

	//Gold
	GameObject[] InitGoldDropPool(GameObject p) {
		// GetComponentsInChildren skips inactive objects by default, so only pool children active
		// when the scene starts are collected. Each one is then deactivated to mark it free.
		GoldDrop[] arr = p.GetComponentsInChildren<GoldDrop>();
		GameObject[] output = new GameObject[arr.Length];
		
		for(int i = 0; i < arr.Length; i++) {
			output[i] = arr[i].gameObject;
			output[i].SetActive(false);
		}
		
		return output;
	}
	
	/// <summary>
	/// Hands out the first inactive entry. If every entry is in use, it returns this component's
	/// own GameObject.
	/// </summary>
	GameObject GetGoldDrop() {
		GameObject[] arr = gold_drop_pool;
		GameObject output = gameObject;
		for(int i = 0; i < arr.Length; i++) {
			if(arr[i].activeSelf==false) {
				output = arr[i];
				i = arr.Length;
			}
		}
		
		return output;
	}

	
	public void DropGold(Vector3 point) {

		// gold_collected is a per-step tally for the Bank banner: a gold drop counts 2 and a
		// diamond drop 10.
		gold_collected+=2;
		GameObject g = GetGoldDrop();
		g.transform.position = point;
		g.SetActive(true);
	}

	//Diamond
	GameObject[] InitDiamondDropPool(GameObject p) {
		DiamondDrop[] arr = p.GetComponentsInChildren<DiamondDrop>();
		GameObject[] output = new GameObject[arr.Length];
		
		for(int i = 0; i < arr.Length; i++) {
			output[i] = arr[i].gameObject;
			output[i].SetActive(false);
		}
		
		return output;
	}
	
	GameObject GetDiamondDrop() {
		GameObject[] arr = diamond_drop_pool;
		GameObject output = gameObject;
		for(int i = 0; i < arr.Length; i++) {
			if(arr[i].activeSelf==false) {
				output = arr[i];
				i = arr.Length;
			}
		}
		
		return output;
	}
	
	
	public void DropDiamond(Vector3 point) {
		gold_collected+=10;
		GameObject g = GetDiamondDrop();
		g.transform.position = point;
		g.SetActive(true);
	}

	//Chop
	GameObject[] InitChopPool(GameObject p) {
		Chop[] arr = p.GetComponentsInChildren<Chop>();
		GameObject[] output = new GameObject[arr.Length];
		
		for(int i = 0; i < arr.Length; i++) {
			output[i] = arr[i].gameObject;
			output[i].SetActive(false);
		}
		
		return output;
	}
	
	public void ThrowChop(Vector3 point, Color clr, int amount) {
		// The colour and particle cap are set before activation, so the system starts with them.
		GameObject g = GetDisabledGO(chop_pool);

		ParticleSystem p = g.GetComponent<ParticleSystem>();
		p.startColor = clr;
		p.maxParticles = amount;

		g.transform.position = point;
		g.SetActive(true);
	}

	//Blood
	GameObject[] InitBloodPool(GameObject p) {
		Blood[] arr = p.GetComponentsInChildren<Blood>();
		GameObject[] output = new GameObject[arr.Length];
		
		for(int i = 0; i < arr.Length; i++) {
			output[i] = arr[i].gameObject;
			output[i].SetActive(false);
		}
		
		return output;
	}
	
	GameObject[] InitProjectilePool(GameObject p) {
		EnemyProjectile[] arr = p.GetComponentsInChildren<EnemyProjectile>();
		GameObject[] output = new GameObject[arr.Length];
		
		for(int i = 0; i < arr.Length; i++) {
			output[i] = arr[i].gameObject;
			output[i].SetActive(false);
		}
		
		return output;
	}

	/// <summary>
	/// Unlike the other pools, these entries are passed to FallingStalag.Init here instead of being
	/// deactivated.
	/// </summary>
	GameObject[] InitStalagPool(GameObject p) {
		FallingStalag[] arr = p.GetComponentsInChildren<FallingStalag>();
		GameObject[] output = new GameObject[arr.Length];
		
		for(int i = 0; i < arr.Length; i++) {
			output[i] = arr[i].gameObject;
			arr[i].Init();
		}
		
		return output;
	}
	
	
	public void ThrowBlood(Vector3 point, Color clr, int amount) {
		GameObject g = GetDisabledGO(blood_pool);

		ParticleSystem p = g.GetComponent<ParticleSystem>();
		p.startColor = clr;
		p.maxParticles = amount;
		
		g.transform.position = point;
		g.SetActive(true);
	}

	/// <summary>
	/// Covers the 23x23 square centred on mole_pos. Each open cell has a 1 in 3 chance of a
	/// stalactite, each after its own random delay of up to 0.9 seconds. Cells outside the grid are
	/// skipped: for a mole at column 3, the square spans columns -8 to 14 and keeps 0 to 14.
	/// </summary>
	public void DropMoleStalags() {
		
		int a = 11;
		
		for(int i = 0; i < 2*a+1; i++) {
			for(int j = 0; j < 2*a+1; j++) {
				int row = mole_pos[1]+i-a;
				int column = mole_pos[0]+j-a;
				
				
				
				if(row<grid_size && column<grid_size && row>=0 && column>=0) {
					if(level_grid[row, column]=="" && Random.Range(0,3)==0) {
						StartCoroutine(DropStalagAfter(row, column, Random.Range(0f,0.9f)));
					}
				}

			}
		}
		
	}

	/// <summary>
	/// After the delay, takes a free pooled stalactite and drops it within half a unit of the cell
	/// centre.
	/// </summary>
	IEnumerator DropStalagAfter(int row, int column, float t) {

		yield return new WaitForSeconds(t);
		
		GameObject go = GetDisabledGO(stalag_pool);
		go.transform.position = new Vector3(column*grid_space+Random.Range(-0.5f,0.5f), -row*grid_space+Random.Range(-0.5f,0.5f), 0);
		go.SetActive(true);

	}

	/// <summary>
	/// Searches linearly for the first inactive entry. If none is free, it falls back to this
	/// component's own GameObject.
	/// </summary>
	GameObject GetDisabledGO(GameObject[] arr) {
		GameObject output = gameObject;
		for(int i = 0; i < arr.Length; i++) {
			if(arr[i].activeSelf==false) {
				output = arr[i];
				i = arr.Length;
			}
		}
		
		return output;
	}

	/// <summary>
	/// The shake is scaled down beyond 5 units, so at distance 10 it has half the force. The two
	/// negations here and in ShakeScreen cancel, so shake_v2 points from the source toward the
	/// player.
	/// </summary>
	public void ShakeScreenPoint(Vector2 p2, float force, int shakes) {
		Vector2 my_v2 = new Vector2(player_transform.position.x, player_transform.position.y);
		float dist = Vector2.Distance (p2, my_v2);

		float dist_mult = 1;

		if(dist>5) {
			dist_mult = 5/dist;
		}
		Vector2 output_v2 = (my_v2-p2).normalized*force*dist_mult;

		
		ShakeScreen(-output_v2, shakes);
	}

	public void ShakeScreen(Vector2 v2, int shakes) {


		// A new shake replaces the running one only if none is running or the new one is at least
		// as strong. mole_shake or a zero screen-shake setting suppresses it, but the rumble below
		// is sent either way.
		if(screen_shakes==0 || v2.magnitude>=shake_v2.magnitude) {
			if(mole_shake==false && shake_cam_setting>0) {
				shake_v2 = -v2*shake_cam_setting;
				screen_shakes = shakes;
			}
			
		}

		// The rumble lasts at least 0.2 seconds, or two physics steps per shake if longer: 10
		// shakes at a 0.02 step give 0.4 seconds. Its power is six times the magnitude, capped at
		// 1, and the x direction picks the side.
		Vibr8d(Mathf.Max(0.2f,shakes*2*Time.fixedDeltaTime), v2.normalized.x, Mathf.Min (1, v2.magnitude*6));
	}

	void ScreenShake() {

		float shake_mag = shake_v2.magnitude;
		// While the shake is at least 0.14, the aberration follows its size; a magnitude of 0.2 at
		// full setting gives 16.
		if(shake_mag>=0.14f && screen_shakes > 0 && chromatic_setting>0) {
			vignette.chromaticAberration = shake_mag*80*chromatic_setting;
		} else if(chromatic_setting>0) {
			vignette.chromaticAberration = 0;
		}

		// Steps alternate between an offset and the centre, and each offset step uses up one shake
		// while the side flips. Three shakes run: offset, centre, opposite offset, centre, offset.
		// shake_dir and shake_center carry over into the next shake.
		if(screen_shakes > 0) {
			if(shake_center ==  false) {
				screen_shakes--;
				shake_x = (shake_v2.x*shake_dir);
				shake_y = shake_v2.y*shake_dir;


				shake_dir *= -1;
				
				shake_center = true;
			} else {
				shake_x = 0;
				shake_y = 0;
				shake_center = false;
			}
			
			} else {
				shake_x = 0;
				shake_y = 0;
			}



	}

	/// <summary>
	/// Starts a brief hit-stop unless one is already running or the game is over.
	/// </summary>
	public void Sleep() {
		if(!game_over && sleep_routine_enabled) {
			sleep_routine = Sleeparator();
		StartCoroutine (sleep_routine);
		}
	}
	

	IEnumerator sleep_routine;

	/// <summary>
	/// Almost stops time. The wait is scaled, so 0.000001666 seconds at a timeScale of 0.0001 lasts
	/// about 0.0167 real seconds, one frame at 60 fps. The loop only holds while something else has
	/// raised timeScale above 0.5.
	/// </summary>
	IEnumerator Sleeparator() {
		sleep_routine_enabled = false;
		Time.timeScale = 0.0001f;
		
		while(Time.timeScale>0.5f) {
			yield return null;
		}

		yield return new WaitForSeconds(0.000001666f);
		Time.timeScale = 1;
		
		
		sleep_routine_enabled = true;
	}

	/// <summary>
	/// Same as Sleeparator, but the pause lasts 0.0002 * f real seconds; f = 100 gives 0.02
	/// seconds.
	/// </summary>
	IEnumerator SleepFor(float f) {

		sleep_routine_enabled = false;
		Time.timeScale = 0.0001f;
		

		
		while(Time.timeScale>0.5f) {
			yield return null;
		}

		yield return new WaitForSeconds(0.00000002f*f);
		Time.timeScale = 1;

		
		sleep_routine_enabled = true;
	}

	void OnDestroy() {
		// Stops the motors so the rumble does not outlast this scene.
		GamePad.SetVibration(gamepad_index, 0, 0);
	}

	/// <summary>
	/// Slows time to 0.2, then after a 0.56 delay ramps it back to 1 over half a second through
	/// FadeTime. Meanwhile LoadFirstLevel restarts from level 1, and game_over blocks further
	/// hit-stops.
	/// </summary>
	public void GameOver() {
		game_over = true;
		Time.timeScale = 0.2f;
		iTween.ValueTo(gameObject, iTween.Hash("time", 0.5f, "delay", 0.56f, "from", 0.2f, "to", 1, "onupdate", "FadeTime"));
		StartCoroutine (LoadFirstLevel());
	}

	public void FadeTimeFrom(float delay, float speed, float time) {
		Time.timeScale = speed;
		iTween.ValueTo(gameObject, iTween.Hash("time", time, "delay", delay, "from", speed, "to", 1, "onupdate", "FadeTime"));
	}

	/// <summary>
	/// Called by name from the iTween ValueTo updates in GameOver and FadeTimeFrom.
	/// </summary>
	void FadeTime(float f) {
		Time.timeScale = f;
	}

	float shake_cam_setting;
	float chromatic_setting;

	/// <summary>
	/// x from -1 to 1 splits the rumble between motors. x = 1 gives the left motor 0.3 * pow and
	/// the right motor pow, x = -1 the reverse, and x = 0 gives both 0.65 * pow. The motors run
	/// until XInputUpdate counts vibrate down to 0.
	/// </summary>
	public void Vibr8d(float t, float x, float raw_pow) {
		if (gamepad_connected) {

			float pow = raw_pow*vibrate_setting;
				
				
				vibrate = t;
				
				float right_grip = (x + 1) / 2;
				float left_grip = 1 - right_grip;

					float left_motor = Mathf.Max(0.3f, 0.3f + left_grip * 0.7f) * pow;
					float right_motor = Mathf.Max(0.3f, 0.3f + right_grip * 0.7f) * pow;
					GamePad.SetVibration(gamepad_index, left_motor,
					                     right_motor);
		}
	}

	public void Vibr8(float t, float raw_pow) {
		if (gamepad_connected) {

			float pow = raw_pow*vibrate_setting;
			
			
			vibrate = t;
			
			GamePad.SetVibration(gamepad_index, pow,
			                     pow);
		}
	}

	void XInputUpdate() {
		// The motors are stopped on every frame that vibrate is 0. The countdown uses scaled time,
		// so rumble lasts longer in slow motion and does not run down while paused.
		if (vibrate == 0) {
			GamePad.SetVibration(gamepad_index, 0, 0);

		}
		vibrate = Mathf.Max(vibrate - Time.deltaTime, 0);
	}



	/// <summary>
	/// A new flash takes over only when the previous one has faded or the new one is at least as
	/// strong; it restarts the boost at 1.
	/// </summary>
	public void BloomOn(float pow) {
		if(bloom_boost==0 || pow>=bloom_pow) {
			bloom_pow = pow;
			bloom_boost = 1;
		}
	}

	/// <summary>
	/// Shows at most one banner per physics step, in this priority: kill streak, multikill, long
	/// shot, bank, destruction. Streak milestones fall every hundred kills from 100 to 5000. They
	/// are checked from the top for one crossed since the last step, so going from 198 to 203 kills
	/// shows 200.
	/// </summary>
	void MultiKill() {
		bool no_streak_banner = true;
		if(kill_streak>prev_kill_streak && kill_streak>0 && time_since_multikill>0.3f) {
			for (int i = 5000; i >= 100; i -= 100) {
				if(no_streak_banner && kill_streak>=i && prev_kill_streak<i) {
					time_since_multikill = 0;

					no_streak_banner = false;
					multi_kill_title = "KillStreak";
					multi_kill_label = i.ToString();

					StartCoroutine(ShowBanner(0.8f));
					i = 100;
				}
			}
		}
		if(no_streak_banner) {
			// A multikill needs at least multi_kill_t kills (3 at rest) within one step. The
			// threshold then becomes the larger of itself and the count, plus 3, so 4 kills raise
			// it to 7. The other banners also need 5.3 seconds since the last banner.
			if(enemies_slain_since_fixed>=multi_kill_t && time_since_multikill>0.3f) {
				time_since_multikill = 0;
				multi_kill_title = "MultiKill";
				multi_kill_label = enemies_slain_since_fixed.ToString();
				StartCoroutine(ShowBanner(0.8f));

				multi_kill_t = Mathf.Max(multi_kill_t, enemies_slain_since_fixed)+3;
			} else if(longest_shot>10 && longest_shot>longest_shot_t && time_since_multikill>5.3f) {
				time_since_multikill = 0;
				multi_kill_title = "LongShot";
				multi_kill_label = longest_shot.ToString("F2");
				StartCoroutine(ShowBanner(0.8f));
				
				longest_shot_t = longest_shot+2;
			} else if(gold_collected>50 && gold_collected>gold_collected_t && time_since_multikill>5.3f) {
				time_since_multikill = 0;
				multi_kill_title = "Bank";
				multi_kill_label = gold_collected.ToString();
				StartCoroutine(ShowBanner(0.8f));
				
				gold_collected_t = gold_collected+20;
			} else if(destruction>=6 && destruction>destruction_t && time_since_multikill>5.3f) {
				time_since_multikill = 0;
				multi_kill_title = "Destruction";
				multi_kill_label = destruction.ToString();
				StartCoroutine(ShowBanner(0.8f));
				
				destruction_t = destruction+4;
			}
		}

		// The step tallies are cleared whether or not a banner showed.
		enemies_slain_since_fixed = 0;
		longest_shot = 0;
		gold_collected = 0;
		destruction = 0;

		prev_kill_streak = kill_streak;
	}

	/// <summary>
	/// Kills at 14 units or more still count but never set the long shot. The position of the
	/// longest recorded kill is kept for the crosshair.
	/// </summary>
	public void EnemiesSlain(float dist, Vector3 v3) {
		enemies_slain_since_fixed++;
		kill_streak++;

		if(dist<14) {
			if(dist>longest_shot) {
				longest_shot = dist;
				crosshair_vec3 = v3;
			}
		}


	}

	IEnumerator ShowBanner(float t) {
		multi_kill_source.Play();

		// The crosshair marker is shown only for long-shot banners, at the kill that set the
		// record.
		if(multi_kill_title=="LongShot") {
			longshot_crosshair_pos.position = new Vector3(crosshair_vec3.x, crosshair_vec3.y, -5f);
			longshot_crosshair_sprite.enabled = true;
		}

		multikilling = true;
		int banner = ++banners_shown;
		// The banner stays up for t scaled seconds, unless a newer one has taken its place.
		yield return new WaitForSeconds(t);
		if(banner==banners_shown) {
			longshot_crosshair_sprite.enabled = false;
			multikilling = false;
		}

	}


	/// <summary>
	/// Takes a free projectile and passes it the damage, shove and direction. Once it is active, it
	/// is launched along v2 at speed vel.
	/// </summary>
	public void EnemyProjectile(Vector3 point, float damage, Vector2 v2, float vel, float shove_force) {
		GameObject g = GetDisabledGO(projectile_pool);
		EnemyProjectile ep = g.GetComponent<EnemyProjectile>();
		ep.damage = damage;
		ep.shove_force = shove_force;
		ep.v2 = v2;
		g.transform.position = point;
		g.SetActive(true);
		g.GetComponent<Rigidbody2D>().velocity = v2*vel;
	}

	/// <summary>
	/// Marks a cell open after generation. Of the code here, only DropMoleStalags reads the grid
	/// later, so opened cells can receive mole stalactites.
	/// </summary>
	public void EmptyGridBlock(int r, int c) {
		level_grid[r,c] = "";
	}

	bool multikilling = false;
	int banners_shown;

	GUIStyle multikill_style;
	GUIStyle multikill_style_black;
	GUIStyle multikill1_style;
	GUIStyle multikill1_style_black;
	Rect multi_kill_rect;

	public Transform longshot_crosshair_pos;
	public SpriteRenderer longshot_crosshair_sprite;

	/// <summary>
	/// Title and label are each drawn in black 6 pixels lower first, then in white, which gives a
	/// drop shadow; the label sits 66 pixels below the title.
	/// </summary>
	void BannerGUI() {
		if(multikilling) {
			GUI.Box(new Rect(multi_kill_rect.x, multi_kill_rect.y+6, multi_kill_rect.width, multi_kill_rect.height), multi_kill_title, multikill_style_black);
			GUI.Box(multi_kill_rect, multi_kill_title, multikill_style);
			GUI.Box(new Rect(multi_kill_rect.x, multi_kill_rect.y+72, multi_kill_rect.width, multi_kill_rect.height), multi_kill_label, multikill_style_black);
			GUI.Box(new Rect(multi_kill_rect.x, multi_kill_rect.y+66, multi_kill_rect.width, multi_kill_rect.height), multi_kill_label, multikill_style);
		}
	}

	public GUISkin radical_font;
	public GUISkin main_font;

	bool lock_cam;

	/// <summary>
	/// Per-step tallies raised from outside this class and cleared by MultiKill.
	/// </summary>
	public int destruction;
	public int gold_collected;


	public bool paused;
	/// <summary>
	/// prev_time_scale keeps the time scale found on pausing, such as mid slow motion, so resuming
	/// returns to it. v_numb is the stick repeat delay, with v_numb_t giving 0.2 seconds between
	/// steps.
	/// </summary>
	float prev_time_scale;
	int pause_focus;
	float v_numb;
	float v_numb_t = 0.2f;

	GUIStyle pause_menu_style;
	GUIStyle pause_menu_highlight_style;
	GUIStyle pause_menu_shadow_style;
	Rect pause_menu_rect;
	Rect resume_rect;
	Rect home_rect;
	Rect main_menu_rect;

	public AudioSource music_source;
	int track_num;
	IEnumerator music_ienumerator;
	/// <summary>
	/// Tracks are loaded from Resources/Music by number, from 1 to total_tracks.
	/// </summary>
	int total_tracks = 8;

	/// <summary>
	/// The focused entry gets a black shadow copy and a white copy raised 2 pixels; the other
	/// entries draw in 40% white.
	/// </summary>
	void PauseGUI() {
		if(paused) {
			GUI.DrawTexture(pause_menu_rect, black_2d);
			if(pause_focus==0) {
				GUI.Box(new Rect(resume_rect.xMin, resume_rect.yMin, resume_rect.width, resume_rect.height), "Resume", pause_menu_shadow_style);
				GUI.Box(new Rect(resume_rect.xMin, resume_rect.yMin-2, resume_rect.width, resume_rect.height), "Resume", pause_menu_highlight_style);
			} else {
				GUI.Box(resume_rect, "Resume", pause_menu_style);
			}
			if(pause_focus==1) {
				GUI.Box(new Rect(home_rect.xMin, home_rect.yMin, home_rect.width, home_rect.height), "Home", pause_menu_shadow_style);
				GUI.Box(new Rect(home_rect.xMin, home_rect.yMin-2, home_rect.width, home_rect.height), "Home", pause_menu_highlight_style);
			} else {
				GUI.Box(home_rect, "Home", pause_menu_style);
			}
			if(pause_focus==2) {
				GUI.Box(new Rect(main_menu_rect.xMin, main_menu_rect.yMin, main_menu_rect.width, main_menu_rect.height), "Main Menu", pause_menu_shadow_style);
				GUI.Box(new Rect(main_menu_rect.xMin, main_menu_rect.yMin-2, main_menu_rect.width, main_menu_rect.height), "Main Menu", pause_menu_highlight_style);
			} else {
				GUI.Box(main_menu_rect, "Main Menu", pause_menu_style);
			}
		}
	}

	void Pause() {
		// Uses unscaled time, because timeScale is 0 while paused.
		v_numb = Mathf.Max(0, v_numb-Time.unscaledDeltaTime);
		if(Input.GetButtonDown("Pause")) {
			if(!paused) {
				paused = true;
				AudioListener.volume = 0.1f;
				prev_time_scale = Time.timeScale;
				Time.timeScale = 0;
			} else {
				paused = false;
				AudioListener.volume = 1;
				Time.timeScale = prev_time_scale;
				pause_focus = 0;
				v_numb = 0;
			}
			menu_click_sound.Play();
		}
		// Equip or Return activates the focused entry. The vertical axis moves focus through the
		// three entries, wrapping at either end, at most once every 0.2 seconds while held.
		if(paused) {
			if(Input.GetButtonDown("Equip")
			   || Input.GetKeyDown(KeyCode.Return)) {
				switch(pause_focus) {
				case 0:
					paused = false;
					AudioListener.volume = 1;
					Time.timeScale = prev_time_scale;
					pause_focus = 0;
					v_numb = 0;
					menu_click_sound.Play();
					break;
				case 1:
					StartCoroutine (LoadFirstLevelFromPause());
					menu_click_sound.Play();
					break;
				case 2:
					StartCoroutine (LoadMainMenu());
					menu_click_sound.Play();
					break;
				}
			}
			if(Input.GetAxisRaw ("Vertical")<0 && v_numb == 0) {
				v_numb = v_numb_t;
				if(pause_focus<2) {
					pause_focus++;
				} else {
					pause_focus = 0;
				}
				menu_scroll_sound.Play ();
			} else if(Input.GetAxisRaw ("Vertical")>0 && v_numb == 0) {
				v_numb = v_numb_t;
				if(pause_focus>0) {
					pause_focus--;
				} else {
					pause_focus = 2;
				}
				menu_scroll_sound.Play ();
			}
		}
	}
}
