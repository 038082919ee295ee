// The menu scenes (preload, main_menu, settings, controls, credits, loading) that Unity keeps as scene files.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each method builds one menu scene: an object with that scene's script, the AudioSources the
/// script links, and a SoundVolume beside them. Program.Scene runs these builders, then gives the
/// new roots blank art.
/// </summary>
public static class Menus {
	public static void PreLoad() {
		// global:: is needed because Menus has methods with the same names as these script types,
		// and inside this class a plain PreLoad would name the method.
		new GameObject("PreLoad").AddComponent<global::PreLoad>();
	}

	public static void MainMenu() {
		GameObject go = new GameObject("MainMenu");
		global::MainMenu menu = go.AddComponent<global::MainMenu>();
		menu.menu_scroll_sound = go.AddComponent<AudioSource>();
		menu.menu_click_sound = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
	}

	public static void Settings() {
		GameObject go = new GameObject("Settings");
		global::Settings settings = go.AddComponent<global::Settings>();
		settings.menu_scroll_sound = go.AddComponent<AudioSource>();
		settings.menu_click_sound = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
	}

	public static void Controls() {
		GameObject go = new GameObject("Controls");
		go.AddComponent<global::Controls>().menu_click_sound = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
	}

	public static void Credits() {
		GameObject go = new GameObject("Credits");
		go.AddComponent<global::Credits>().menu_click_sound = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
	}

	// The loading screen: a background picked by depth under a black sprite that fades out, then in again.
	public static void Loading() {
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		// The camera sits 10 units back at the origin, looking at the background and the fade,
		// which are both centred there.
		cam.AddComponent<Camera>().orthographic = true;

		GameObject bg = new GameObject("Background");
		bg.transform.localScale = new Vector3(20f, 12f, 1f);
		GameObject fade = new GameObject("Black Fade");
		// At z -1 the fade is nearer the camera than the background at z 0, so it draws over it.
		// Both are scaled 20 by 12 so the fade covers the background.
		fade.transform.position = new Vector3(0f, 0f, -1f);
		fade.transform.localScale = new Vector3(20f, 12f, 1f);
		SpriteRenderer fade_sr = fade.AddComponent<SpriteRenderer>();
		// The fade starts fully opaque, so the screen is black until the Loading script fades it.
		fade_sr.color = new Color(0f, 0f, 0f, 1f);

		global::Loading loading = new GameObject("Loading").AddComponent<global::Loading>();
		loading.background = bg.AddComponent<SpriteRenderer>();
		loading.black_fade = fade;
	}
}
