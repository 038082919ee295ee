/*
 * Seeds saved settings and progress with starting values the first time the game runs, and hides
 * the cursor when gamepad mode is on. It then clears the track timer and loads the main menu scene
 * after a 1.2 second pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreLoad : MonoBehaviour {

    // Use this for initialization
    void Start () {
		// The "level" key marks an existing save, so all of these defaults are written only when
		// it is missing; a save that already has "level" keeps every stored value untouched.
		if (!PlayerPrefs.HasKey("level")){
            PlayerPrefs.SetFloat("music_volume", 0.75f);
            PlayerPrefs.SetFloat("sound_volume", 1f);
            PlayerPrefs.SetFloat("screen_shake", 1f);
            PlayerPrefs.SetFloat("chromatic", 1f);
            PlayerPrefs.SetFloat("force_feedback", 1f);
            PlayerPrefs.SetInt("gamepad", 0);
            PlayerPrefs.SetInt("track_num", 1);
            PlayerPrefs.SetFloat("hp", 1f);
            PlayerPrefs.SetInt("level", 1);
            PlayerPrefs.SetInt("cash", 6000);
            PlayerPrefs.SetInt("total_cash", 0);
            PlayerPrefs.SetInt("current_weapon_i", 0);
            PlayerPrefs.SetInt("blaster", 1);
            PlayerPrefs.SetInt("force_gun", 1);
            PlayerPrefs.SetInt("launcher", 0);
            PlayerPrefs.SetInt("soloshot", 0);
            PlayerPrefs.SetInt("pulse_rifle", 0);
            PlayerPrefs.SetInt("blaster_ammo", 0);
            PlayerPrefs.SetInt("force_gun_ammo", 0);
            PlayerPrefs.SetInt("launcher_ammo", 0);
            PlayerPrefs.SetInt("soloshot_ammo", 0);
            PlayerPrefs.SetInt("pulse_rifle_ammo", 0);
            PlayerPrefs.SetInt("red_core", 1);
            PlayerPrefs.SetInt("blue_core", 1);
            PlayerPrefs.SetInt("yellow_core", 0);
            PlayerPrefs.SetInt("purple_core", 0);
            PlayerPrefs.SetInt("green_core", 0);
            // Any reported joystick name switches a fresh save to gamepad mode.
            if (Input.GetJoystickNames().Length > 0)
            {
                PlayerPrefs.SetInt("gamepad", 1);
            }
        }
        if (PlayerPrefs.GetInt("gamepad") == 1)
        {
            Cursor.visible = false;
        }

        // Cleared on every launch, not only on the first one.
        PlayerPrefs.SetFloat("track_time", 0f);

        StartCoroutine(LoadMainMenu());
    }
    IEnumerator LoadMainMenu(){
        yield return new WaitForSeconds(1.2f);
        SceneManager.LoadScene("main_menu");
    }
}
