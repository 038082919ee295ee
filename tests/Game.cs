// Drives the host the way a user does: typed commands in, the printed lines out.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game : IDisposable {
	public readonly string prefs_path = Path.Combine(Path.GetTempPath(), "cave-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	// A first start: preload writes the defaults and opens the main menu.
	public Game(int seed = 1) {
		Program.Setup(prefs_path, seed);
		Do("wait 1.3");
	}

	// Runs the command lines and returns what the host printed.
	public string Do(params string[] lines) {
		StringWriter output = new StringWriter();
		foreach (string line in lines) Program.Command(line, output);
		return output.ToString();
	}

	// One frame with the axis held, as a tap of a key, then the 0.2 s before a menu takes another step.
	public string Tap(string axis, int value) {
		return Do("hold " + axis + " " + value, "wait 0.02", "release " + axis, "wait 0.2");
	}

	// From the main menu through the loading screen into the game, at the saved level.
	public string Play(int level = 1) {
		PlayerPrefs.SetInt("level", level);
		return Do("press Return", "wait 2.5");
	}

	public Player player { get { return GameObject.Find("Player").GetComponent<Player>(); } }
	public MainCam cam { get { return Camera.main.GetComponent<MainCam>(); } }

	// The printed lines that start with the given word.
	public static string[] Lines(string output, string start) {
		return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(start)).ToArray();
	}

	public void Dispose() {
		File.Delete(prefs_path);
	}
}
