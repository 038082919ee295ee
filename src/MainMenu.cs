/*
 * Draws a five-entry menu with immediate-mode GUI and lets keyboard or gamepad move a highlight
 * and activate an entry. Start sets the volume and cursor visibility and builds the styles and
 * rectangles once. Each frame, Update ticks the repeat cooldown, moves the focus index and checks
 * for activation, while OnGUI redraws every label from that same focus index. Activation plays a
 * click and, after a short coroutine delay, loads a scene or quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Sound //
		AudioListener.volume = 1;

		// Cursor Off //
		if (PlayerPrefs.GetInt ("gamepad") == 1) {
			Cursor.visible = false;
		} else {
			Cursor.visible = true;
		}

		InitGUI ();
	}
	
	// Update is called once per frame
	void Update () {
		// Clamping at 0 matters: UpdateFocus only accepts a move when v_numb is exactly 0, so a
		// held stick steps once every 0.2 s.
		v_numb = Mathf.Max (0, v_numb - Time.deltaTime);
		UpdateFocus ();
		EnterButton ();
	}

	public GUISkin main_font;

	public AudioSource menu_scroll_sound;
	public AudioSource menu_click_sound;

	GUIStyle title_style;
	GUIStyle title_highlight_style;
	GUIStyle title_shadow_style;

	Rect play_rect;
	Rect settings_rect;
	Rect controls_rect;
	Rect credits_rect;
	Rect quit_rect;

	/// <summary>
	/// Index of the highlighted entry, from 0 for Play to 4 for Quit. UpdateFocus wraps it, and
	/// both OnGUI and EnterButton read it.
	/// </summary>
	int focus = 0;

	void OnGUI(){
		GUI.skin = main_font;

		if (focus == 0) {
			// The focused entry draws black text at its rect and white text 2 pixels higher on
			// top, giving a drop shadow. Unfocused entries use the half-transparent style.
			GUI.Box (play_rect, "Play", title_shadow_style);
			GUI.Box (new Rect (0, play_rect.yMin - 2, Screen.width, play_rect.height), "Play", title_highlight_style);
		} else {
			GUI.Box (play_rect, "Play", title_style);
		}

		if (focus == 1) {
			GUI.Box (settings_rect, "Settings", title_shadow_style);
			GUI.Box (new Rect (0, settings_rect.yMin - 2, Screen.width, settings_rect.height), "Settings", title_highlight_style);
		} else {
			GUI.Box (settings_rect, "Settings", title_style);
		}

		if (focus == 2) {
			GUI.Box (controls_rect, "Controls", title_shadow_style);
			GUI.Box (new Rect (0, controls_rect.yMin - 2, Screen.width, controls_rect.height), "Controls", title_highlight_style);
		} else {
			GUI.Box (controls_rect, "Controls", title_style);
		}

		if (focus == 3) {
			GUI.Box (credits_rect, "Credits", title_shadow_style);
			GUI.Box (new Rect (0, credits_rect.yMin - 2, Screen.width, credits_rect.height), "Credits", title_highlight_style);
		} else {
			GUI.Box (credits_rect, "Credits", title_style);
		}
		
		if (focus == 4) {
			GUI.Box (quit_rect, "Quit", title_shadow_style);
			GUI.Box (new Rect (0, quit_rect.yMin - 2, Screen.width, quit_rect.height), "Quit", title_highlight_style);
		} else {
			GUI.Box (quit_rect, "Quit", title_style);
		}
	}

	void InitGUI(){
		// Title Style //
		title_style = new GUIStyle ();
		// Font size is 5% of screen height, e.g. 54 at 1080 pixels. Styles and rects are built
		// once from Start, so they keep the resolution of that moment.
		title_style.fontSize = Mathf.RoundToInt (Screen.height * (0.05f));
		title_style.normal.textColor = new Color (1, 1, 1, 0.5f);
		title_style.alignment = TextAnchor.MiddleCenter;

		// Highlight Text //
		title_highlight_style = new GUIStyle ();
		title_highlight_style.fontSize = Mathf.RoundToInt (Screen.height * (0.05f));
		title_highlight_style.normal.textColor = new Color (1, 1, 1, 1);
		title_highlight_style.alignment = TextAnchor.MiddleCenter;

		// Shadow Text //
		title_shadow_style = new GUIStyle ();
		title_shadow_style.fontSize = Mathf.RoundToInt (Screen.height * (0.05f));
		title_shadow_style.normal.textColor = new Color (0, 0, 0, 1);
		title_shadow_style.alignment = TextAnchor.MiddleCenter;

		// INIT RECTS //
		play_rect = new Rect(0, Mathf.RoundToInt(Screen.height*0.4f), Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
		settings_rect = new Rect(0, Mathf.RoundToInt(Screen.height*0.5f), Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
		controls_rect = new Rect(0, Mathf.RoundToInt(Screen.height*0.6f), Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
		credits_rect = new Rect(0, Mathf.RoundToInt(Screen.height*0.7f), Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
		quit_rect = new Rect(0, Mathf.RoundToInt(Screen.height*0.8f), Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
	}

	float v_numb = 0;
	float v_numb_t = 0.2f;

	void UpdateFocus(){
		// Negative vertical input moves down the list and wraps from Quit to Play. Positive input
		// moves up and wraps from Play to Quit.
		if (Input.GetAxisRaw ("Vertical") < -0.1f) {
			if (v_numb == 0) {
				v_numb = v_numb_t;

				if (focus < 4) {
					focus++;
				} else {
					focus = 0;
				}

				menu_scroll_sound.Play ();
			}
		} else if (Input.GetAxisRaw ("Vertical") > 0.1f) {
			if (v_numb == 0) {
				v_numb = v_numb_t;

				if (focus > 0) {
					focus--;
				} else {
					focus = 4;
				}

				menu_scroll_sound.Play ();
			}
		}
	}

	void EnterButton(){
		if (Input.GetButtonDown ("Equip") || Input.GetKeyDown (KeyCode.Return)) {
			switch (focus) {
			case 0:
				// Each case maps the focus index to a scene name. The load waits 0.1 s in a
				// coroutine, so the click played below starts before the scene changes.
				StartCoroutine (LoadSceneDelayed ("loading"));
				break;
			case 1:
				StartCoroutine (LoadSceneDelayed ("settings"));
				break;
			case 2:
				StartCoroutine (LoadSceneDelayed ("controls"));
				break;
			case 3:
				StartCoroutine (LoadSceneDelayed ("credits"));
				break;
			case 4:
				StartCoroutine (QuitDelayed ());
				break;
			default:
				break;
			}

			menu_click_sound.Play ();
		}
	}

	IEnumerator LoadSceneDelayed(string s){
		yield return new WaitForSeconds (0.1f);
		SceneManager.LoadScene (s);
	}

	IEnumerator QuitDelayed(){
		yield return new WaitForSeconds (0.1f);
		Application.Quit ();
	}
}
