// The host's entry point: registers the scenes, prefabs and music, then runs frames driven by typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	// Lines (scene loads, script errors) waiting to be printed after the current command.
	static List<string> pending = new List<string>();
	/// <summary>
	/// How many of Engine.errors have already been queued, so each error is printed once.
	/// </summary>
	static int errors_seen;
	/// <summary>
	/// Makes sure the "quit" line is printed only once.
	/// </summary>
	static bool quit_told;

	public static void Main(string[] args) {
		string prefs = null;
		int seed = Environment.TickCount;
		// A flag counts only if a value follows it. ++i skips that value, and a flag at the very
		// end is ignored.
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--prefs") prefs = args[++i];
			else if (args[i] == "--seed") seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
		}
		Setup(prefs, seed);
		// Prints what Setup queued, such as "scene preload" and any errors, before the first
		// command is read.
		Flush(Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!Command(line, Console.Out)) break;
		}
	}

	public static void Setup(string prefs_path, int seed) {
		// Setup clears the engine and this class's static state first, so it can be called again.
		Engine.Reset();
		Layers.Setup();
		if (prefs_path != null) PlayerPrefs.path = prefs_path;
		UnityEngine.Random.InitState(seed);
		pending.Clear();
		errors_seen = 0;
		quit_told = false;

		Scene("preload", Menus.PreLoad);
		Scene("main_menu", Menus.MainMenu);
		Scene("settings", Menus.Settings);
		Scene("controls", Menus.Controls);
		Scene("credits", Menus.Credits);
		Scene("loading", Menus.Loading);
		Scene("game", GameScene.Build);
		Prefabs.Register();

		// The hook is set before Begin so that the preload scene is reported too. Errors raised
		// while a scene loads print before its "scene" line.
		Engine.onSceneLoaded = name => {
			NewErrors();
			pending.Add("scene " + name);
		};
		Engine.Begin("preload");
	}

	// Registers a scene builder; every root it builds gets its blank art.
	static void Scene(string name, Action build) {
		Engine.RegisterScene(name, () => {
			build();
			// Only parentless objects are passed, because Fill already walks down into children.
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.transform.parent == null) Art.Fill(go);
		});
	}

	// Runs one command line; false once the game has quit.
	public static bool Command(string line, TextWriter output) {
		// A null separator splits on any whitespace. A blank line gives no words and only flushes
		// output.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length > 0 && !Engine.quit) {
			try {
				Run(w, output);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				output.WriteLine("bad command: " + line.Trim());
			}
		}
		Flush(output);
		return !Engine.quit;
	}

	static void Run(string[] w, TextWriter output) {
		switch (w[0]) {
		case "press":
			Input.Press(Join(w, 1, w.Length));
			// press is the only command here that steps a frame by itself. hold and release wait
			// for the next step or wait.
			Engine.Step();
			break;
		case "hold":
			float v;
			// The last word is the value only if it parses and a name comes before it. "hold fire
			// 0.5" holds "fire" at 0.5, while "hold 2" holds "2" at 1.
			if (w.Length > 2 && float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				Input.Hold(Join(w, 1, w.Length - 1), v);
			else
				Input.Hold(Join(w, 1, w.Length), 1f);
			break;
		case "release":
			Input.Release(Join(w, 1, w.Length));
			break;
		case "mouse":
			Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0f);
			break;
		case "wait":
			Engine.Run(Number(w[1]));
			break;
		case "gui":
			Gui(output);
			break;
		case "look":
			Look(output);
			break;
		default:
			output.WriteLine("unknown command: " + string.Join(" ", w));
			break;
		}
	}

	static void Gui(TextWriter output) {
		foreach (GUIRecord r in GUI.records) {
			string where = Num(r.rect.x) + "," + Num(r.rect.y) + " " + Num(r.rect.width) + "x" + Num(r.rect.height);
			// Boxes print their text quoted, with newlines escaped. Other kinds print the texture
			// name, or "unnamed" if there is none.
			string what = r.kind == "box" ? "\"" + (r.text ?? "").Replace("\n", "\\n") + "\"" : (r.texture ?? "unnamed");
			output.WriteLine(r.kind + " " + where + " " + what + Alpha(r.color));
		}
	}

	// Every active object with an enabled sprite inside the main camera's view.
	static void Look(TextWriter output) {
		Camera cam = Camera.main;
		if (cam == null) {
			output.WriteLine("no camera");
			return;
		}
		Vector3 c = cam.transform.position;
		float h = cam.orthographicSize;
		// Half the view's width. For example, size 5.4 at a 16:9 aspect gives 9.6.
		float wide = h * cam.aspect;
		foreach (GameObject go in Engine.objects) {
			if (!go.activeInHierarchy) continue;
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			if (sr == null || !sr.enabled) continue;
			Vector3 p = go.transform.position;
			// Only the object's position is tested, not its sprite's bounds, and edges count as
			// inside.
			if (Math.Abs(p.x - c.x) > wide || Math.Abs(p.y - c.y) > h) continue;
			output.WriteLine("object " + Path(go.transform) + " [" + go.tag + "] (" + F2(p.x) + ", " + F2(p.y) + ")" + Alpha(sr.color));
		}
	}

	static void NewErrors() {
		for (; errors_seen < Engine.errors.Count; errors_seen++)
			pending.Add("error " + Engine.errors[errors_seen]);
	}

	static void Flush(TextWriter output) {
		NewErrors();
		if (Engine.quit && !quit_told) {
			quit_told = true;
			pending.Add("quit");
		}
		foreach (string s in pending) output.WriteLine(s);
		pending.Clear();
		output.Flush();
	}

	static string Path(Transform t) {
		// Builds a slash path from the root down, such as "Player/Weapon/Blaster".
		return t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;
	}

	static string Join(string[] w, int from, int to) {
		// Math.Max keeps the count from going negative. "press" alone joins zero words into an
		// empty name.
		return string.Join(" ", w, from, Math.Max(0, to - from));
	}

	static float Number(string s) {
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static string Num(float f) {
		// Rounds to at most two decimals and drops trailing zeros: 12.345 becomes "12.35" and 3
		// becomes "3".
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string F2(float f) {
		return f.ToString("0.00", CultureInfo.InvariantCulture);
	}

	static string Alpha(Color c) {
		return c.a < 1f ? " alpha " + F2(c.a) : "";
	}
}
