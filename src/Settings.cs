/*
 * Runs a settings menu driven by keyboard or gamepad, with seven rows: five sliders holding values
 * from 0 to 1, a gamepad on/off checkbox and a Back entry. Start loads each value from PlayerPrefs
 * and builds the styles and row rects. Each Update ticks a repeat timer, moves the focused row
 * with the vertical axis, nudges the focused value with the horizontal axis and handles the
 * confirm button. OnGUI only reads the shared state (focus and the value fields) to draw the rows.
 * Values are written back to PlayerPrefs only in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

public class Settings : MonoBehaviour
{
    public GUISkin main_font;

    Texture2D white_2d;

    GUIStyle main_title_style;
    GUIStyle title_style;
    GUIStyle title_highlight_style;
    GUIStyle title_shadow_style;

    GUIStyle label_style;
    GUIStyle label_highlight_style;
    GUIStyle label_shadow_style;

    Rect main_title_rect;
    Rect music_rect;
    Rect sound_rect;
    Rect screen_shake_rect;
    Rect chromatic_rect;
    Rect force_feedback_rect;
    Rect gamepad_rect;
    Rect quit_rect;

    public Texture2D border_2d;
    public Texture2D border_flat_2d;
    public Texture2D box_border_2d;
    public Texture2D box_border_flat_2d;

    /// <summary>
    /// Index of the highlighted row: 0 Music, 1 Sound, 2 Screen Shake, 3 Chromatic Aberration, 4
    /// Force Feedback, 5 Gamepad, 6 Back; UpdateFocus keeps it within 0..6 by wrapping.
    /// </summary>
    int focus = 0;
    /// <summary>
    /// Seconds left before the vertical axis may move focus again; each move resets it to v_numb_t
    /// (0.2 s), so holding the stick steps about five rows per second.
    /// </summary>
    float v_numb;
    float v_numb_t = 0.2f;
    /// <summary>
    /// Added or subtracted once per frame while the horizontal axis is held, so a full sweep from 0
    /// to 1 takes 50 frames.
    /// </summary>
    float adjust_speed = 0.02f;

    float music_f;
    float sound_f;
    float screen_shake_f;
    float chromatic_f;
    float force_feedback_f;
    int gamepad_i;

    public AudioSource menu_scroll_sound;
    public AudioSource menu_click_sound;
    /// <summary>
    /// Set when the sound volume changes; AdjustFloat plays one click at the new volume once the
    /// horizontal input is released.
    /// </summary>
    bool sound_on_up;

    void Start()
    {
        // The cursor is hidden while gamepad mode (1) is on; the same rule is repeated wherever
        // gamepad_i changes.
        if (PlayerPrefs.GetInt("gamepad") == 1) { Cursor.visible = false; } else { Cursor.visible = true; } 

        // GetFloat returns 0 for a key that was never saved, so on a first run every slider starts
        // at 0.
        music_f = PlayerPrefs.GetFloat("music_volume");
        sound_f = PlayerPrefs.GetFloat("sound_volume");

        screen_shake_f = PlayerPrefs.GetFloat("screen_shake");

        chromatic_f = PlayerPrefs.GetFloat("chromatic");

        force_feedback_f = PlayerPrefs.GetFloat("force_feedback");

        gamepad_i = PlayerPrefs.GetInt("gamepad");

        InitGUI();
    }

    void Update()
    {
        // Clamping at 0 lets UpdateFocus test for exactly 0f.
        v_numb = Mathf.Max(0f, v_numb - Time.deltaTime);

        // Order matters: focus moves before AdjustFloat and EnterButton read it, so they act on
        // the newly selected row in the same frame.
        UpdateFocus();

        AdjustFloat();

        EnterButton();
    }

    void OnGUI()
    {
        GUI.skin = main_font;

        GUI.Box(main_title_rect, "Settings", main_title_style);

        // A focused row draws its label twice, a black copy in place and a white copy 2 px higher,
        // which gives a drop shadow; it also uses the full-opacity border.
        if (focus == 0) //Music
        {
            GUI.Box(music_rect, "Music", label_shadow_style);
            GUI.Box(new Rect(0f, music_rect.yMin - 2f, music_rect.width, music_rect.height), "Music", label_highlight_style);

            // The slider bar starts at the screen centre: a 180x26 border with a fill inset 4 px
            // that is 172 px wide at value 1, so music_f 0.5 gives an 86 px fill.
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), music_rect.yMin + 4f, 180f, 26f), border_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, music_rect.yMin + 8f, Mathf.RoundToInt(172f * music_f), 16f), white_2d);
        }
        else
        {
            GUI.Box(music_rect, "Music", label_style);

            // Unfocused sliders are drawn at half alpha with the flat border and the fill 2 px
            // lower; GUI.color must be reset afterwards or every later draw in this pass would
            // stay translucent.
            GUI.color = new Color(1f,1f,1f,0.5f);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), music_rect.yMin + 4f, 180f, 26f), border_flat_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, music_rect.yMin + 10f, Mathf.RoundToInt(172f * music_f), 16f), white_2d);
            GUI.color = new Color(1f,1f,1f,1f);
        }

        if (focus == 1) //Sound
        {
            GUI.Box(sound_rect, "Sound", label_shadow_style);
            GUI.Box(new Rect(0f, sound_rect.yMin - 2f, sound_rect.width, sound_rect.height), "Sound", label_highlight_style);

            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), sound_rect.yMin + 4f, 180f, 26f), border_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, sound_rect.yMin + 8f, Mathf.RoundToInt(172f * sound_f), 16f), white_2d);
        }
        else
        {
            GUI.Box(sound_rect, "Sound", label_style);

            GUI.color = new Color(1f,1f,1f,0.5f);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), sound_rect.yMin + 4f, 180f, 26f), border_flat_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, sound_rect.yMin + 10f, Mathf.RoundToInt(172f * sound_f), 16f), white_2d);
            GUI.color = new Color(1f,1f,1f,1f);
        }

        if (focus == 2) //Screen Shake
        {
            GUI.Box(screen_shake_rect, "Screen Shake", label_shadow_style);
            GUI.Box(new Rect(0f, screen_shake_rect.yMin - 2f, screen_shake_rect.width, screen_shake_rect.height), "Screen Shake", label_highlight_style);

            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), screen_shake_rect.yMin + 4f, 180f, 26f), border_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, screen_shake_rect.yMin + 8f, Mathf.RoundToInt(172f * screen_shake_f), 16f), white_2d);
        }
        else
        {
            GUI.Box(screen_shake_rect, "Screen Shake", label_style);

            GUI.color = new Color(1f,1f,1f,0.5f);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), screen_shake_rect.yMin + 4f, 180f, 26f), border_flat_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, screen_shake_rect.yMin + 10f, Mathf.RoundToInt(172f * screen_shake_f), 16f), white_2d);
            GUI.color = new Color(1f,1f,1f,1f);
        }

        if (focus == 3) //Chromatic Aberration
        {
            GUI.Box(chromatic_rect, "Chromatic Aberration", label_shadow_style);
            GUI.Box(new Rect(0f, chromatic_rect.yMin - 2f, chromatic_rect.width, chromatic_rect.height), "Chromatic Aberration", label_highlight_style);

            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), chromatic_rect.yMin + 4f, 180f, 26f), border_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, chromatic_rect.yMin + 8f, Mathf.RoundToInt(172f * chromatic_f), 16f), white_2d);
        }
        else
        {
            GUI.Box(chromatic_rect, "Chromatic Aberration", label_style);

            GUI.color = new Color(1f,1f,1f,0.5f);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), chromatic_rect.yMin + 4f, 180f, 26f), border_flat_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, chromatic_rect.yMin + 10f, Mathf.RoundToInt(172f * chromatic_f), 16f), white_2d);
            GUI.color = new Color(1f,1f,1f,1f);
        }

        if (focus == 4) //Force Feedback
        {
            GUI.Box(force_feedback_rect, "Force Feedback", label_shadow_style);
            GUI.Box(new Rect(0f, force_feedback_rect.yMin - 2f, force_feedback_rect.width, force_feedback_rect.height), "Force Feedback", label_highlight_style);

            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), force_feedback_rect.yMin + 4f, 180f, 26f), border_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, force_feedback_rect.yMin + 8f, Mathf.RoundToInt(172f * force_feedback_f), 16f), white_2d);
        }
        else
        {
            GUI.Box(force_feedback_rect, "Force Feedback", label_style);

            GUI.color = new Color(1f,1f,1f,0.5f);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), force_feedback_rect.yMin + 4f, 180f, 26f), border_flat_2d);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, force_feedback_rect.yMin + 10f, Mathf.RoundToInt(172f * force_feedback_f), 16f), white_2d);
            GUI.color = new Color(1f,1f,1f,1f);
        }

        if (focus == 5) //Gamepad
        {
            GUI.Box(gamepad_rect, "Gamepad", label_shadow_style);
            GUI.Box(new Rect(0f, gamepad_rect.yMin - 2f, gamepad_rect.width, gamepad_rect.height), "Gamepad", label_highlight_style);

            // A checkbox instead of a bar: a 24x26 box border whose 16x16 white square is drawn
            // only when gamepad_i is 1.
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), gamepad_rect.yMin + 4f, 24f, 26f), box_border_2d);
            if (gamepad_i == 1) { GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, gamepad_rect.yMin + 8f, 16f, 16f), white_2d); }
        }
        else
        {
            GUI.Box(gamepad_rect, "Gamepad", label_style);

            GUI.color = new Color(1f,1f,1f,0.5f);
            GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f), gamepad_rect.yMin + 4f, 24f, 26f), box_border_flat_2d);
            if (gamepad_i == 1) { GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) + 4f, gamepad_rect.yMin + 10f, 16f, 16f), white_2d); }
            GUI.color = new Color(1f,1f,1f,1f);
        }

        if (focus == 6) //Back
        {
            GUI.Box(quit_rect, "Back", title_shadow_style);
            // Back spans the full screen width and uses the larger centred title styles instead of
            // the right-aligned label styles.
            GUI.Box(new Rect(0f, quit_rect.yMin - 2f, Screen.width, quit_rect.height), "Back", title_highlight_style);
        }
        else
        {
            GUI.Box(quit_rect, "Back", title_style);
        }
    }

    /// <summary>
    /// Builds the styles and rects from the screen size read once at Start, so they match the
    /// resolution at that moment. Each style comes in three variants that differ only in colour:
    /// half-alpha white for normal, opaque white for highlight, black for shadow.
    /// </summary>
    void InitGUI()
    {
        main_title_style = new GUIStyle();
        main_title_style.fontSize = Mathf.RoundToInt(Screen.height * 0.06f);
        main_title_style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        main_title_style.alignment = TextAnchor.MiddleCenter;

        title_style = new GUIStyle();
        title_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        title_style.alignment = TextAnchor.MiddleCenter;

        title_highlight_style = new GUIStyle();
        title_highlight_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_highlight_style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        title_highlight_style.alignment = TextAnchor.MiddleCenter;

        title_shadow_style = new GUIStyle();
        title_shadow_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_shadow_style.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        title_shadow_style.alignment = TextAnchor.MiddleCenter;

        label_style = new GUIStyle();
        label_style.fontSize = Mathf.RoundToInt(Screen.height * 0.045f);
        label_style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        label_style.alignment = TextAnchor.UpperRight;

        label_highlight_style = new GUIStyle();
        label_highlight_style.fontSize = Mathf.RoundToInt(Screen.height * 0.045f);
        label_highlight_style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        label_highlight_style.alignment = TextAnchor.UpperRight;

        label_shadow_style = new GUIStyle();
        label_shadow_style.fontSize = Mathf.RoundToInt(Screen.height * 0.045f);
        label_shadow_style.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        label_shadow_style.alignment = TextAnchor.UpperRight;

        // Rows begin at 23.4% of screen height and step by 10%, so at a height of 1080 px Music
        // sits at y 253 and Gamepad at y 793. Each row is 20% tall, but UpperRight alignment keeps
        // the text at its top edge, ending 16 px left of the centre where the bar starts.
        main_title_rect = new Rect(0f, 0f, Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        music_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.234f), Mathf.RoundToInt(Screen.width * 0.5f) - 16, Mathf.RoundToInt(Screen.height * 0.2f));
        sound_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.334f), Mathf.RoundToInt(Screen.width * 0.5f) - 16, Mathf.RoundToInt(Screen.height * 0.2f));
        screen_shake_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.434f), Mathf.RoundToInt(Screen.width * 0.5f) - 16, Mathf.RoundToInt(Screen.height * 0.2f));
        chromatic_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.534f), Mathf.RoundToInt(Screen.width * 0.5f) - 16, Mathf.RoundToInt(Screen.height * 0.2f));
        force_feedback_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.634f), Mathf.RoundToInt(Screen.width * 0.5f) - 16, Mathf.RoundToInt(Screen.height * 0.2f));
        gamepad_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.734f), Mathf.RoundToInt(Screen.width * 0.5f) - 16, Mathf.RoundToInt(Screen.height * 0.2f));
        // Back is placed at 82% rather than continuing the 10% step.
        quit_rect = new Rect(0f, Mathf.RoundToInt(Screen.height * 0.82f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));

        // A 1x1 white texture, stretched by DrawTexture, fills every bar and the checkbox; Apply
        // uploads the pixel set by SetPixel.
        white_2d = new Texture2D(1, 1);
        white_2d.SetPixel(0, 0, new Color(1, 1, 1, 1));
        white_2d.Apply();
    }

    void UpdateFocus()
    {
        // Down (negative axis) moves to the next row and up moves to the previous one, both
        // wrapping, and only once the repeat timer has run out; the 0.1 threshold ignores small
        // stick drift.
        if (Input.GetAxisRaw("Vertical") < -0.1f && v_numb == 0f)
        {
            v_numb = v_numb_t;

            if (focus < 6) { focus += 1; } else { focus = 0; }
            menu_scroll_sound.Play();
        }
        else if (Input.GetAxisRaw("Vertical") > 0.1f && v_numb == 0f)
        {
            v_numb = v_numb_t;

            if (focus > 0) { focus -= 1; } else { focus = 6; }
            menu_scroll_sound.Play();
        }
    }

    void AdjustFloat()
    {
        // Unlike focus movement, this has no repeat timer and no threshold, so any nonzero
        // horizontal input changes the value every frame, clamped to 0..1.
        if (Input.GetAxisRaw("Horizontal") > 0f)
        {
            switch (focus)
            {
                case 0:
                    music_f = Mathf.Min(1f, music_f + adjust_speed);
                    break;
                case 1:
                    sound_f = Mathf.Min(1f, sound_f + adjust_speed);
                    // Sound volume is applied to the menu's own sources at once, so the change is
                    // heard while adjusting; the other sliders are only held in fields here and
                    // saved in OnDestroy.
                    AdjustSoundVolume();
                    break;
                case 2:
                    screen_shake_f = Mathf.Min(1f, screen_shake_f + adjust_speed);
                    break;
                case 3:
                    chromatic_f = Mathf.Min(1f, chromatic_f + adjust_speed);
                    break;
                case 4:
                    force_feedback_f = Mathf.Min(1f, force_feedback_f + adjust_speed);
                    break;
                case 5:
                    // Right turns gamepad mode on and left turns it off; GamepadAdjust ignores
                    // repeats, so holding the direction clicks only once.
                    GamepadAdjust(1);
                    break;
                default:
                    break;
            }
        }
        else if (Input.GetAxisRaw("Horizontal") < 0f)
        {
            switch (focus)
            {
                case 0:
                    music_f = Mathf.Max(0f, music_f - adjust_speed);
                    break;
                case 1:
                    sound_f = Mathf.Max(0f, sound_f - adjust_speed);
                    AdjustSoundVolume();
                    break;
                case 2:
                    screen_shake_f = Mathf.Max(0f, screen_shake_f - adjust_speed);
                    break;
                case 3:
                    chromatic_f = Mathf.Max(0f, chromatic_f - adjust_speed);
                    break;
                case 4:
                    force_feedback_f = Mathf.Max(0f, force_feedback_f - adjust_speed);
                    break;
                case 5:
                    GamepadAdjust(0);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Plays the deferred click on the first frame with no horizontal input after a sound
            // change, giving one sample at the new volume instead of one per frame.
            if (sound_on_up)
            {
                sound_on_up = false;
                menu_click_sound.Play();
            }
        }
    }

    /// <summary>
    /// Applies the requested mode (0 or 1) only when it differs from the current one, so the calls
    /// repeated each frame while the direction is held do nothing.
    /// </summary>
    void GamepadAdjust(int i)
    {
        if (gamepad_i != i)
        {     
            gamepad_i = i;
            menu_click_sound.Play();

            if (gamepad_i == 1) { Cursor.visible = false; } else { Cursor.visible = true; } 
        }
    }

    /// <summary>
    /// Both menu sources share the sound volume, so the scroll and click sounds reflect the slider
    /// at once.
    /// </summary>
    void AdjustSoundVolume()
    {
        menu_scroll_sound.volume = sound_f;
        menu_click_sound.volume = sound_f;

        sound_on_up = true;
    }

    void EnterButton()
    {
        // Confirm acts only on rows 5 and 6 and does nothing on the slider rows.
        if (Input.GetButtonDown("Equip") || Input.GetKeyDown(KeyCode.Return))
        {
            switch (focus)
            {
                case 5:
                    // Toggles rather than sets, so Enter flips the checkbox while left and right
                    // set it directly.
                    if (gamepad_i == 0) { gamepad_i = 1; } else { gamepad_i = 0; } 
                    menu_click_sound.Play();
                    if (gamepad_i == 1) { Cursor.visible = false; } else { Cursor.visible = true; } 
                    break;
                case 6:
                    // LoadSceneDelayed waits 0.1 s before the load, so the click started on this
                    // frame begins playing first.
                    StartCoroutine(LoadSceneDelayed("main_menu"));
                    menu_click_sound.Play();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Writes every field back under the same keys Start reads, so the next time this menu opens it
    /// shows the saved state.
    /// </summary>
    void OnDestroy()
    {
        PlayerPrefs.SetFloat("music_volume", music_f);
        PlayerPrefs.SetFloat("sound_volume", sound_f);

        PlayerPrefs.SetFloat("screen_shake", screen_shake_f);

        PlayerPrefs.SetFloat("chromatic", chromatic_f);

        PlayerPrefs.SetFloat("force_feedback", force_feedback_f);

        PlayerPrefs.SetInt("gamepad", gamepad_i);
    }

    IEnumerator LoadSceneDelayed(string s)
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(0.1f);

        SceneManager.LoadScene(s);
    }
}
