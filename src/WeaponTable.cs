/*
 * Runs a weapon shop menu tied to a 2D trigger zone. While something is inside the trigger,
 * pressing Equip opens the menu, locks player movement and weapons, and OnGUI draws it. Horizontal
 * input cycles a focus index over five weapons. UpdateFocus reads that weapon's saved level and
 * core flag from PlayerPrefs and builds the title, description, level, button and price text. The
 * GPS button spends saved cash to raise the focused weapon's saved level, then has the player
 * rebuild its weapons. Layout is computed once in Start from the screen size.
 */
using UnityEngine;

public class WeaponTable : MonoBehaviour {

	public GUISkin radical_font;
	public SpriteRenderer btn_sr;
	public Texture2D weapon_highlight_2d;
	public Texture2D menu_bg_2d;
	public Texture2D dollar_2d;
	public Texture2D right_click_2d;
	public Texture2D space_2d;
	public Texture2D a_2d;
	public Texture2D y_2d;

	MainCam cam_script;
	Texture2D equip_2d;
	Texture2D gps_2d;
	Player player_script;

	/// <summary>
	/// True while the menu is open; Update and OnGUI both branch on it.
	/// </summary>
	bool menu_up;
	bool near_table;

	GUIStyle title_style;
	GUIStyle level_style;
	GUIStyle desc_style;
	GUIStyle price_style;
	GUIStyle purchase_style;
	GUIStyle equip_text_style;
	Rect menu_bg_rect;
	Rect weapon_highlight_rect;
	Rect dollar_rect;
	Rect title_rect;
	Rect level_rect;
	Rect desc_rect;
	Rect price_rect;
	Rect purchase_rect;
	Rect equip_rect;
	Rect gps_rect;
	Rect equip_text_rect;
	Rect gps_text_rect;

	string title_text = "title";
	string level_text = "level";
	/// <summary>
	/// Saved level of the focused weapon; 0 means not owned, and at 3 purchase is refused and the
	/// text shows max.
	/// </summary>
	int level_i = 1;
	string desc_text = "description.";
	string purchase_text = "purchase";
	string price_text = "999";
	int price_i = 999;
	/// <summary>
	/// 1 when the core the focused weapon needs is saved as owned; 0 blocks purchase and dims the
	/// price.
	/// </summary>
	int core = 1;

	/// <summary>
	/// Index 0 to 4 into the parallel arrays below and the switch cases in Update and UpdateFocus.
	/// </summary>
	int focus;
	/// <summary>
	/// Seconds left before another horizontal scroll is accepted; Update counts it down to 0.
	/// </summary>
	float numb_h;

	/// <summary>
	/// Indexed by focus, so the order must match desc_text_arr, prices and both switch statements.
	/// </summary>
	string[] title_text_arr = {"blaster", "force gun", "launcher", "tripleshot", "pulse rifle"};
	string[] desc_text_arr = {"rapidly fires projectiles.",
							  "fires a forcefield that\npushes enemies back.",
							  "fires a nuke that explodes on impact.",
							  "fires 3 projectiles per shot.",
							  "fires a ray that travels\nthrough anything."};
	/// <summary>
	/// Base price per level; UpdateFocus multiplies it by the next level number.
	/// </summary>
	int[] prices = {3000, 4000, 6000, 5000, 8000};

	// Use this for initialization
	void Start () 
	{
		player_script = GameObject.Find ("Player").GetComponent<Player> ();
		cam_script = Camera.main.GetComponent<MainCam> ();
		// Chooses the prompt icons for gamepad or mouse and keyboard from the saved setting.
		if (PlayerPrefs.GetInt ("gamepad") == 1) {
			equip_2d = a_2d;
			gps_2d = y_2d;
		} else {
			equip_2d = right_click_2d;
			gps_2d = space_2d;
		}
		InitGUI ();
		UpdateFocus ();
	}

	/// <summary>
	/// Any 2D collider entering shows the button sprite and allows opening the menu; exiting hides
	/// it and disallows it.
	/// </summary>
	void OnTriggerEnter2D ()
	{
		btn_sr.enabled = true;
		near_table = true;
	}

	void OnTriggerExit2D ()
	{
		btn_sr.enabled = false;
		near_table = false;
	}

	// Update is called once per frame
	void Update () 
	{
		// Clamped so it settles at exactly 0, which the scroll checks below compare against.
		numb_h = Mathf.Max (0, numb_h - Time.deltaTime);

		// Opening needs the menu closed, the game unpaused and near_table set by the trigger.
		if (!menu_up && !cam_script.paused) {
			if (Input.GetButtonDown ("Equip") && near_table) {
				menu_up = true;
				PlayerLock (true);
				cam_script.menu_click_sound.Play ();
			}
		} else if (!cam_script.paused) {
			if (Input.GetButtonDown ("Equip")) {
				menu_up = false;
				PlayerLock (false);
				cam_script.menu_click_sound.Play ();
			} else if (Input.GetButtonDown ("GPS")) {
				// Purchase needs the weapon below level 3, enough saved cash for price_i and the
				// core owned; otherwise only a click plays and nothing changes.
				if (level_i < 3 && PlayerPrefs.GetInt ("cash") >= price_i && core == 1) {
					PlayerPrefs.SetInt ("cash", PlayerPrefs.GetInt ("cash") - price_i);
					player_script.CashReduced (price_i);
					// Each key here must match the one UpdateFocus reads for the same focus, or a
					// bought level would not show in the menu.
					switch (focus) {
					case 0:
						PlayerPrefs.SetInt ("blaster", PlayerPrefs.GetInt ("blaster") + 1);
						break;
					case 1:
						PlayerPrefs.SetInt ("force_gun", PlayerPrefs.GetInt ("force_gun") + 1);
						break;
					case 2:
						PlayerPrefs.SetInt ("launcher", PlayerPrefs.GetInt ("launcher") + 1);
						break;
					case 3:
						PlayerPrefs.SetInt ("soloshot", PlayerPrefs.GetInt ("soloshot") + 1);
						break;
					case 4:
						PlayerPrefs.SetInt ("pulse_rifle", PlayerPrefs.GetInt ("pulse_rifle") + 1);
						break;
					}
					// Called after the saved level is raised so the player's weapons reflect the
					// new level. The ammo and weapon in hand are saved first, as InitWeapons reloads them.
					player_script.SaveAmmoPrefs ();
					player_script.InitWeapons ();
					cam_script.menu_buy_sound.Play ();
					// Refreshes the texts so the new level, button label and next price appear at
					// once.
					UpdateFocus ();
				} else {
					cam_script.menu_click_sound.Play ();
				}
			}

			// Holding the stick scrolls at most one step per 0.2 seconds: a step sets numb_h, and
			// no step happens again until it decays to 0.
			if (Input.GetAxisRaw ("Horizontal") > 0.1f && numb_h == 0) {
				numb_h = 0.2f;
				ChangeFocus (1);
				cam_script.menu_scroll_sound.Play ();
			} else if (Input.GetAxisRaw ("Horizontal") < -0.1f && numb_h == 0) {
				numb_h = 0.2f;
				ChangeFocus (-1);
				cam_script.menu_scroll_sound.Play ();
			}
		}
	}

	/// <summary>
	/// Moves focus by one with wrap-around; any i other than 1 moves back. For example, focus 4
	/// forward gives 0, and focus 0 back gives 4.
	/// </summary>
	void ChangeFocus (int i)
	{
		if (i == 1) {
			if (focus < 4) {
				focus++;
			} else { 
				focus = 0;
			}
		} else {
			if (focus > 0) {
				focus--;
			} else {
				focus = 4;
			}
		}
		UpdateFocus ();
	}

	/// <summary>
	/// Rebuilds all per-weapon display state from focus and PlayerPrefs; called at start, after
	/// each focus change and after each purchase.
	/// </summary>
	void UpdateFocus ()
	{
		title_text = title_text_arr[focus];
		desc_text = desc_text_arr[focus];

		switch (focus) {
		case 0:
			// Highlight boxes are 120 wide and step 120 apart from 300 left of centre, so the five
			// positions span the 600-wide background.
			weapon_highlight_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 300, Mathf.RoundToInt (Screen.height * 0.5f) + 80, 120, 120);
			level_i = PlayerPrefs.GetInt ("blaster");
			core = PlayerPrefs.GetInt ("red_core");
			if (core == 0) {
				// Descriptions without a line break get three breaks and those with one get two,
				// so this notice lands on the same line for every weapon.
				desc_text += "\n\n\n- requires red core";
			}
			break;
		case 1:
			weapon_highlight_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 180, Mathf.RoundToInt (Screen.height * 0.5f) + 80, 120, 120);
			level_i = PlayerPrefs.GetInt ("force_gun");
			core = PlayerPrefs.GetInt ("blue_core");
			if (core == 0) {
				desc_text += "\n\n- requires blue core";
			}
			break;
		case 2:
			weapon_highlight_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 60, Mathf.RoundToInt (Screen.height * 0.5f) + 80, 120, 120);
			level_i = PlayerPrefs.GetInt ("launcher");
			core = PlayerPrefs.GetInt ("yellow_core");
			if (core == 0) {
				desc_text += "\n\n\n- requires yellow core";
			}
			break;
		case 3:
			weapon_highlight_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) + 60, Mathf.RoundToInt (Screen.height * 0.5f) + 80, 120, 120);
			level_i = PlayerPrefs.GetInt ("soloshot");
			core = PlayerPrefs.GetInt ("purple_core");
			if (core == 0) {
				desc_text += "\n\n\n- requires purple core";
			}
			break;
		case 4:
			weapon_highlight_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) + 180, Mathf.RoundToInt (Screen.height * 0.5f) + 80, 120, 120);
			level_i = PlayerPrefs.GetInt ("pulse_rifle");
			core = PlayerPrefs.GetInt ("green_core");
			if (core == 0) {
				desc_text += "\n\n- requires green core";
			}
			break;
		}
		// Level 3 shows max with no button text; level 0 shows purchase with no level text; levels
		// 1 and 2 show upgrade.
		if (level_i == 3) {
			level_text = "max";
			purchase_text = string.Empty;
		} else {
			level_text = "level " + level_i.ToString ();
			if (level_i > 0) {
				purchase_text = "upgrade";
				level_text = "level " + level_i.ToString ();
			} else {
				purchase_text = "purchase";
				level_text = string.Empty;
			}
		}
		// Price of the next level is base times level plus one; for example, launcher at level 1
		// costs 6000 * 2 = 12000.
		price_i = prices[focus] * (level_i + 1);
		price_text = price_i.ToString ();
		int digit_count = price_text.Length;
		// Inserts a space before the last three digits, so 12000 becomes "12 000"; every base
		// price is at least 3000, so the string always has four or more digits.
		price_text = price_text.Substring (0, digit_count-3) + " " + price_text.Substring (digit_count-3, 3);

	}

	void OnGUI ()
	{
		GUI.skin = radical_font;

		// Nothing is drawn while paused, even with the menu open.
		if (menu_up && !cam_script.paused) {
			GUI.DrawTexture (weapon_highlight_rect, weapon_highlight_2d);
			GUI.DrawTexture (menu_bg_rect, menu_bg_2d);
			GUI.DrawTexture (gps_rect, gps_2d);
			GUI.DrawTexture (equip_rect, equip_2d);
			GUI.Box (title_rect, title_text, title_style);
			GUI.Box (desc_rect, desc_text, desc_style);
			GUI.Box (level_rect, level_text, level_style);
			GUI.Box (purchase_rect, purchase_text, purchase_style);
			// At level 3 the price and dollar icon are hidden.
			if (level_i < 3) {
				// Half alpha marks a purchase that the GPS handler would refuse for lack of cash
				// or core.
				if (PlayerPrefs.GetInt ("cash") < price_i || core == 0) {
					GUI.color = new Color (1, 1, 1, 0.5f);
				}
				GUI.Box (price_rect, price_text, price_style);
				// Restores full opacity so the icon and later boxes are not dimmed.
				GUI.color = new Color (1, 1, 1, 1);

				GUI.DrawTexture (dollar_rect, dollar_2d);
			}
			GUI.Box (gps_text_rect, "purchase / upgrade", equip_text_style);
			GUI.Box (equip_text_rect, "close", equip_text_style);
		}
	}

	/// <summary>
	/// Movement and weapon use are locked or unlocked together for as long as the menu is open.
	/// </summary>
	void PlayerLock (bool b)
	{
		player_script.lock_movement = b;
		player_script.lock_weapon = b;
	}

	/// <summary>
	/// Places every rectangle relative to the screen centre at call time; only the highlight
	/// rectangle is recomputed later, by UpdateFocus. Also builds the white text styles.
	/// </summary>
	void InitGUI ()
	{
		menu_bg_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 300, Mathf.RoundToInt (Screen.height * 0.5f) - 200, 600, 400);
		weapon_highlight_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 300, Mathf.RoundToInt (Screen.height * 0.5f) + 80, 120, 120);
		dollar_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) + 116, Mathf.RoundToInt (Screen.height * 0.5f) +18, 32, 32);
		title_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 300, Mathf.RoundToInt (Screen.height * 0.5f) - 170, 600, 64);
		desc_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 270, Mathf.RoundToInt (Screen.height * 0.5f) - 100, 540, 400);
		level_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 270, Mathf.RoundToInt (Screen.height * 0.5f) - 100, 540, 400);
		purchase_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 270, Mathf.RoundToInt (Screen.height * 0.5f) - 12, 540, 400);
		price_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 270, Mathf.RoundToInt (Screen.height * 0.5f) + 10, 540, 400);
		equip_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) + 180, Mathf.RoundToInt (Screen.height * 0.5f) + 204, 38, 38);
		gps_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) - 110, Mathf.RoundToInt (Screen.height * 0.5f) + 207, 46, 32);
		equip_text_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) + 250, Mathf.RoundToInt (Screen.height * 0.5f) + 207, 38, 38);
		gps_text_rect = new Rect (Mathf.RoundToInt (Screen.width * 0.5f) + 106, Mathf.RoundToInt (Screen.height * 0.5f) + 207, 38, 38);

		title_style = new GUIStyle ();
		title_style.normal.textColor = new Color32 (255, 255, 255, 255);
		title_style.fontSize = 64;
		title_style.alignment = TextAnchor.MiddleCenter;

		desc_style = new GUIStyle ();
		desc_style.normal.textColor = new Color32 (255, 255, 255, 255);
		desc_style.fontSize = 28;
		desc_style.alignment = TextAnchor.UpperLeft;

		level_style = new GUIStyle ();
		level_style.normal.textColor = new Color32 (255, 255, 255, 255);
		level_style.fontSize = 34;
		level_style.alignment = TextAnchor.UpperRight;

		purchase_style = new GUIStyle ();
		purchase_style.normal.textColor = new Color32 (255, 255, 255, 255);
		purchase_style.fontSize = 24;
		purchase_style.alignment = TextAnchor.UpperRight;

		price_style = new GUIStyle ();
		price_style.normal.textColor = new Color32 (255, 255, 255, 255);
		price_style.fontSize = 42;
		price_style.alignment = TextAnchor.UpperRight;

		equip_text_style = new GUIStyle ();
		equip_text_style.normal.textColor = new Color32 (255, 255, 255, 255);
		equip_text_style.fontSize = 28;
		equip_text_style.alignment = TextAnchor.UpperRight;
	}
}
