/*
 * A credits screen built like the other menu screens. Styles and rects scale with screen height,
 * and OnGUI redraws the title, two overlaid blocks of text and a shadowed Back label each frame.
 * Equip or Return plays a click and loads the main menu after 0.1 s. The headings and the credit
 * lines are separate strings drawn in one shared rect, so their vertical line-up depends on both
 * being centred the same way with the same font size.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Credits : MonoBehaviour {

	public GUISkin main_font;

	public AudioSource menu_click_sound;

	private GUIStyle title_style;
	private GUIStyle credits_style;
	private GUIStyle credits_headings_style;
	private GUIStyle title_highlight_style;
	private GUIStyle title_shadow_style;

	private Rect title_rect;
	private Rect credits_rect;
	private Rect credits_headings_rect;

	private Rect quit_rect;

	private string credits_text;
	private string credits_headings_text;

	// Use this for initialization
	void Start () {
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

		GUI.Box (title_rect, "Credits", title_style);

		// Headings are drawn first in half-transparent white, then the entries in full white over
		// the same area.
		GUI.Box (credits_headings_rect, credits_headings_text, credits_headings_style);
		GUI.Box (credits_rect, credits_text, credits_style);

		GUI.Box (quit_rect, "Back", title_shadow_style);

		// The white copy 2 pixels above the black one gives Back its shadow.
		GUI.Box (new Rect (0, quit_rect.yMin - 2f, Screen.width, quit_rect.height), "Back", title_highlight_style);
	}

	private void InitGUI() {
		title_style = new GUIStyle ();
		title_style.fontSize = Mathf.RoundToInt (Screen.height * 0.06f);
		title_style.normal.textColor = new Color (1f, 1f, 1f, 1f);
		title_style.alignment = TextAnchor.MiddleCenter;

		credits_style = new GUIStyle ();
		// Headings and entries share one font size so their line heights match; changing only one
		// would let the two texts drift apart line by line.
		credits_style.fontSize = Mathf.RoundToInt (Screen.height * 0.034f);
		credits_style.normal.textColor = new Color (1f, 1f, 1f, 1f);
		credits_style.alignment = TextAnchor.MiddleCenter;

		credits_headings_style = new GUIStyle ();
		credits_headings_style.fontSize = Mathf.RoundToInt (Screen.height * 0.034f);
		credits_headings_style.normal.textColor = new Color (1f, 1f, 1f, 0.5f);
		credits_headings_style.alignment = TextAnchor.MiddleCenter;

		title_highlight_style = new GUIStyle ();
		title_highlight_style.fontSize = Mathf.RoundToInt (Screen.height * 0.05f);
		title_highlight_style.normal.textColor = new Color (1f, 1f, 1f, 1f);
		title_highlight_style.alignment = TextAnchor.MiddleCenter;

		title_shadow_style = new GUIStyle ();
		title_shadow_style.fontSize = Mathf.RoundToInt (Screen.height * 0.05f);
		title_shadow_style.normal.textColor = new Color (0f, 0f, 0f, 1f);
		title_shadow_style.alignment = TextAnchor.MiddleCenter;

		title_rect = new Rect (0f, 0f, Screen.width, Mathf.RoundToInt (Screen.height * 0.2f));
		// Both rects span almost the whole screen from the top, overlapping the title and Back
		// areas.
		credits_rect = new Rect (0f, 0, Screen.width, Mathf.RoundToInt (Screen.height * 0.98f));
		credits_headings_rect = new Rect (0f, 0, Screen.width, Mathf.RoundToInt (Screen.height * 0.98f));

		quit_rect = new Rect (0f, Mathf.RoundToInt (Screen.height * 0.82f), Screen.width, Mathf.RoundToInt (Screen.height * 0.2f));

		// Every heading in credits_headings_text must fall on the same line as its entry here; adding a
		// line to one text needs the same newlines in the other.
		credits_text = "\n\nSam Carver\n\n\nLee Marlow\n\n\nRobin Ashby\n\n\nKit Sable (sfxr)\n\n\nPixelatto (Pixel Perfect),  Asthree Works (Pixel Art Rotation),\nPixel Placement (iTween),  Jordan Vale (Sound Manager)\n\n\nTen by Twenty, Chequered Ink";
		credits_headings_text = "Programming\n\n\nPixel Art\n\n\nMusic\n\n\nSound\n\n\nPlugins\n\n\n\nFonts";
	}

	private void EnterButton() {
		if (Input.GetButtonDown("Equip") || Input.GetKeyDown(KeyCode.Return)) {
			menu_click_sound.Play ();
			StartCoroutine (LoadSceneDelayed ("main_menu"));
		}
	}

	private IEnumerator LoadSceneDelayed(string s) {
		yield return new WaitForSeconds (0.1f);
		SceneManager.LoadScene (s);
	}
}
