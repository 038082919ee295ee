/*
 * A controls screen drawn with immediate-mode GUI. Start builds styles and rects scaled to the
 * screen height, OnGUI redraws the title and a shadowed Back label every frame, and Update watches
 * for Equip or Return to play a click and go back to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Controls : MonoBehaviour {

	public GUISkin main_font;

	public AudioSource menu_click_sound;

	private GUIStyle title_style;
	private GUIStyle title_highlight_style;
	private GUIStyle title_shadow_style;

	private Rect title_rect;

	private Rect quit_rect;

	// Use this for initialization
	void Start () {
		// PlayerPrefs gives 0 for a missing key, so the cursor stays visible unless gamepad was
		// saved as 1.
		if (PlayerPrefs.GetInt ("gamepad") == 1) {
			Cursor.visible = false;
		}
		InitGUI ();
	}

	// Update is called once per frame
	void Update () {
		EnterButton ();
	}

	void OnGUI() {
		GUI.skin = main_font;

		GUI.Box (title_rect, "Controls", title_style);

		GUI.Box (quit_rect, "Back", title_shadow_style);

		// The white Back sits 2 pixels above the black one, so the black copy shows as a drop
		// shadow.
		GUI.Box (new Rect (0, quit_rect.yMin - 2f, Screen.width, quit_rect.height), "Back", title_highlight_style);
	}

	private void InitGUI() {
		title_style = new GUIStyle ();
		// Font sizes follow screen height; a 1080-pixel screen gives a 65-point title and a
		// 54-point Back.
		title_style.fontSize = Mathf.RoundToInt (Screen.height * 0.06f);
		title_style.normal.textColor = new Color (1f, 1f, 1f, 1f);
		title_style.alignment = TextAnchor.MiddleCenter;

		title_highlight_style = new GUIStyle ();
		title_highlight_style.fontSize = Mathf.RoundToInt (Screen.height * 0.05f);
		title_highlight_style.normal.textColor = new Color (1f, 1f, 1f, 1f);
		title_highlight_style.alignment = TextAnchor.MiddleCenter;

		title_shadow_style = new GUIStyle ();
		title_shadow_style.fontSize = Mathf.RoundToInt (Screen.height * 0.05f);
		title_shadow_style.normal.textColor = new Color (0f, 0f, 0f, 1f);
		title_shadow_style.alignment = TextAnchor.MiddleCenter;

		title_rect = new Rect (0f, 0f, Screen.width, Mathf.RoundToInt (Screen.height * 0.2f));

		quit_rect = new Rect (0f, Mathf.RoundToInt (Screen.height * 0.82f), Screen.width, Mathf.RoundToInt (Screen.height * 0.2f));
	}

	private void EnterButton() {
		if (Input.GetButtonDown("Equip") || Input.GetKeyDown(KeyCode.Return)) {
			menu_click_sound.Play ();
			// The 0.1 s delay lets the click sound start before the scene changes; a second press
			// inside it starts another load.
			StartCoroutine (LoadSceneDelayed ("main_menu"));
		}
	}

	private IEnumerator LoadSceneDelayed(string s) {
		yield return new WaitForSeconds (0.1f);
		SceneManager.LoadScene (s);
	}
}
