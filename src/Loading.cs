/*
 * Shows a loading screen that picks a background by level, fades its text and progress bar in, and
 * loads the "game" scene asynchronously with activation held back. Start launches LoadGame, which
 * sets async and check_load; Update then polls ReadyToLoad, which updates load_progress for OnGUI
 * and, at the hold point, calls ActivateScene once to fade out and let the scene switch.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public GameObject black_fade;
    public GUISkin main_font;
    public SpriteRenderer background;
    public Sprite bg2;
    public Sprite bg3;
    public Texture2D bar_border_2d;

    private Texture2D white_2d;

    private float gui_fade;

    Rect load_text_rect, load_text_black_rect, bar_border_rect;
    GUIStyle load_text_style, load_text_black_style;

    int screen_width, screen_height;

    string load_text = "LOADING";
    float update_text_time = 2.0f;

    private int level_num;

    private float depth;
    private float depth_two;
    private int depth_two_int;

    void Start()
    {
        screen_width = Screen.width;
        screen_height = Screen.height;

        level_num = PlayerPrefs.GetInt("level");

        // Maps level to 0..1: level 1 gives 0, level 19 and up gives 1. Level 10 gives 0.5,
        // doubled to 1, so bg2; level 15 gives 0.78, doubled to 1.56, rounding to 2, so bg3. A
        // level of 0 or below goes negative, rounds to 0 and keeps the default sprite.
        depth = Mathf.Min(1, ((float)level_num - 1) / 18);
        depth_two = depth * 2;

        depth_two_int = Mathf.RoundToInt(depth_two);
        if (depth_two_int == 1)
        {
            background.sprite = bg2;
        }
        else if (depth_two_int == 2)
        {
            background.sprite = bg3;
        }

        load_text_rect = new Rect(0, 0, screen_width, screen_height);
        // The black copy sits 2 pixels lower and is drawn first, so it shows as a shadow under the
        // white text.
        load_text_black_rect = new Rect(0, 2, screen_width, screen_height);

        // A 180x26 bar, centred horizontally, with its top 32 pixels below the screen centre.
        bar_border_rect = new Rect(Mathf.RoundToInt(screen_width * 0.5f) - 90, Mathf.RoundToInt(screen_height * 0.5f) + 32, 180, 26);

        load_text_style = new GUIStyle();
        load_text_style.normal.textColor = new Color(1, 1, 1, 1f);
        load_text_style.alignment = TextAnchor.MiddleCenter;
        load_text_style.fontSize = 36;

        load_text_black_style = new GUIStyle();
        load_text_black_style.normal.textColor = new Color(0, 0, 0, 1f);
        load_text_black_style.alignment = TextAnchor.MiddleCenter;
        load_text_black_style.fontSize = 36;

        // A 1x1 white texture that OnGUI stretches into the bar fill.
        white_2d = new Texture2D(1, 1);
        white_2d.SetPixel(0, 0, new Color(1f, 1f, 1f, 1f));
        white_2d.Apply();

        load_text = funny_loading;

        iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 0));
        // UpdateGUIFade receives each tweened value, and gui_fade sets the GUI alpha in OnGUI.
        iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", 0f, "to", 1f, "onupdate", "UpdateGUIFade"));
        StartCoroutine(LoadGame());
    }

    void Update()
    {
        UpdateText();
        ReadyToLoad();
    }

    void OnGUI()
    {
        GUI.color = new Color(1, 1, 1, gui_fade);
        GUI.skin = main_font;
        GUI.Box(load_text_black_rect, load_text, load_text_black_style);
        GUI.Box(load_text_rect, load_text, load_text_style);

        GUI.DrawTexture(bar_border_rect, bar_border_2d);
        // The fill is inset 4 pixels inside the border. Its width scales with load_progress: 0.5
        // gives round(172 * 0.5) = 86 pixels.
        GUI.DrawTexture(new Rect(bar_border_rect.xMin + 4, bar_border_rect.yMin + 4, Mathf.RoundToInt((bar_border_rect.width - 8f) * load_progress), bar_border_rect.height - 10), white_2d); 
    }

    private void UpdateText()
    {
        update_text_time = Mathf.Max(0f, update_text_time - Time.deltaTime);
        if (update_text_time == 0)
        {
            float val = Random.Range(0.25f, 1f);
            // Cubing the value skews it short: the next interval falls between about 0.03 and 2
            // seconds.
            val = val * val * val * 2;
            update_text_time = val;
            load_text = funny_loading;
        }
    }

    IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(0.5f);
        async = SceneManager.LoadSceneAsync("game");
        // With activation off, the operation's progress stops at 0.9 until activation is allowed.
        async.allowSceneActivation = false;
        check_load = true;
        yield return async;
    }

    void ReadyToLoad()
    {
        // check_load stays false until LoadGame has assigned async.
        if (check_load)
        {
            // Dividing by 0.9 makes the bar read full at the hold point.
            load_progress = async.progress / 0.9f;
            if (!loading && async.progress == 0.9f)
            {
                // Setting the flag keeps later frames from calling ActivateScene again.
                loading = true;
                ActivateScene();
            }
        }
    }

    void ActivateScene()
    {
        iTween.ColorTo(black_fade, iTween.Hash("time", 0.25f, "a", 1));
        iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", 1f, "to", 0f, "onupdate", "UpdateGUIFade"));
        StartCoroutine(LoadNow());
    }

    IEnumerator LoadNow()
    {
        // Waits longer than the 0.25 second fade, so the screen is black before the scene
        // activates.
        yield return new WaitForSeconds(0.3f);
        async.allowSceneActivation = true;
    }

    void UpdateGUIFade(float val)
    {
        gui_fade = val;
    }

    string funny_loading
    {
        get
        {
            string text = "LOADING";
            // The integer overload excludes the maximum, so this yields 1 or 2.
            int rand_val = Random.Range(1, 3);
            switch (rand_val)
            {
                case 1:
                    text = "LOADING";
                    break;
                case 2:
                    text = "LOADING";
                    break;
            }

            return text;
        }
    }

    private bool check_load;
    private bool loading;
    private AsyncOperation async;
    private float load_progress = 0f;
}
