// Blank art and silent sound: the placeholders that stand in for the game's sprites, textures, fonts and clips.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Art {
	// A blank sprite with a name, for builders that fill sprite arrays.
	public static Sprite Blank(string name) {
		Sprite s = new Sprite();
		s.name = name;
		return s;
	}

	public static Sprite[] Blanks(string name, int count) {
		Sprite[] arr = new Sprite[count];
		for (int i = 0; i < count; i++)
			arr[i] = Blank(name + "_" + i);
		return arr;
	}

	// Every null public Sprite, AudioClip, Texture2D or GUISkin field of every component under root (inactive objects too)
	// gets a placeholder named after the field; renderers without a sprite and sources without a clip get blank ones.
	// Arrays are left to the builders.
	public static void Fill(GameObject root) {
		foreach (Component c in root.GetComponents<Component>()) {
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (f.GetValue(c) != null) continue;
				object blank = Placeholder(f.FieldType, f.Name);
				if (blank != null) f.SetValue(c, blank);
			}
			SpriteRenderer sr = c as SpriteRenderer;
			if (sr != null && sr.sprite == null) sr.sprite = Blank(root.name);
			AudioSource a = c as AudioSource;
			if (a != null && a.clip == null) a.clip = new AudioClip(root.name, 1f);
		}
		Transform t = root.transform;
		for (int i = 0; i < t.childCount; i++)
			Fill(t.GetChild(i).gameObject);
	}

	static object Placeholder(Type type, string name) {
		if (type == typeof(Sprite)) return Blank(name);
		if (type == typeof(AudioClip)) return new AudioClip(name, 1f);
		if (type == typeof(Texture2D)) {
			Texture2D tex = new Texture2D(1, 1);
			tex.name = name;
			return tex;
		}
		if (type == typeof(GUISkin)) {
			GUISkin skin = new GUISkin();
			skin.name = name;
			return skin;
		}
		return null;
	}
}
