// Jobs 16-22: banners, death, the next level, pause, music, GPS and the screen effects.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class FlowTests {
	static readonly string[] Banners = { "MultiKill", "KillStreak", "LongShot", "Bank", "Destruction" };
	static readonly string[] PauseRows = { "Resume", "Home", "Main Menu" };

	static void Kills(Game g, int n, float dist = 2f) {
		// Each call reports one kill at the given distance, counted from the player's own
		// position.
		for (int i = 0; i < n; i++) g.cam.EnemiesSlain(dist, g.player.transform.position);
	}

	// The banner title and number on the HUD after the next fixed step, or "" when none shows.
	static string Banner(Game g) {
		// The "wait 0.04" lets a fixed step run so the kills above are counted before the HUD is
		// read.
		string[] boxes = Game.Lines(g.Do("wait 0.04", "gui"), "box").Select(b => b.Substring(b.IndexOf('"'))).ToArray();
		int i = Array.FindIndex(boxes, b => Banners.Contains(b.Trim('"')));
		// The number is read two boxes after the first title box.
		return i < 0 ? "" : boxes[i].Trim('"') + " " + boxes[i + 2].Trim('"');
	}

	// The alpha `look` prints for an object, 1 when it prints none, -1 when the object is not in view.
	static float Alpha(string look, string path) {
		string line = Game.Lines(look, "object " + path + " ").FirstOrDefault();
		if (line == null) return -1f;
		int i = line.IndexOf(" alpha ");
		// Adding 7 skips " alpha ". The invariant culture parses the dot whatever the machine's
		// locale is.
		return i < 0 ? 1f : float.Parse(line.Substring(i + 7), CultureInfo.InvariantCulture);
	}

	// Job 16
	[Fact]
	public void ThreeKillsInOneStepShowMultiKillForEightTenthsOfASecond() {
		using (Game g = new Game(1)) {
			g.Play();
			Kills(g, 2);
			Assert.Equal("", Banner(g));
			// The Banner call above let a step pass, so this step counts 3 kills, not 5.
			Kills(g, 3);
			Assert.Equal("MultiKill 3", Banner(g));
			g.Do("wait 0.8");
			Assert.Equal("", Banner(g));
		}
	}

	[Fact]
	public void MultiKillThresholdRisesAndTheHundredthKillShowsKillStreakInstead() {
		using (Game g = new Game(1)) {
			g.Play();
			Kills(g, 3);
			// Lets the step pass so that the mark rises.
			Banner(g);
			// The mark is now 3 kills + 3, sinking 0.3 a second.
			g.Do("wait 1");
			Kills(g, 3);
			// After 1 s the mark is about 6 - 0.3 = 5.7, and 3 kills stay under it.
			Assert.Equal("", Banner(g));
			// 3 + 3 + 94 makes the hundredth kill.
			Kills(g, 94);
			Assert.Equal("KillStreak 100", Banner(g));
		}
	}

	[Fact]
	public void LongShotBankAndDestructionShowOnlyPastTheirMarksAndFiveSecondsApart() {
		using (Game g = new Game(1)) {
			g.Play();
			g.Do("wait 4");
			Vector3 at = g.player.transform.position;
			// At the marks but not past them: a 10-unit kill, 50 gold, 6 blocks.
			Kills(g, 1, 10f);
			// 25 drops of 2 gold make exactly 50.
			for (int i = 0; i < 25; i++) g.cam.DropGold(at);
			g.cam.destruction = 6;
			Assert.Equal("", Banner(g));
			Kills(g, 1, 12f);
			Assert.Equal("LongShot 12.00", Banner(g));
			// Past the marks, but too soon after the last banner.
			g.Do("wait 1");
			for (int i = 0; i < 26; i++) g.cam.DropGold(at);
			g.cam.destruction = 7;
			Assert.Equal("", Banner(g));
			// 1 + 4.4 = 5.4 s after LongShot. Only the 26 drops made after the wait count: 52, not
			// 104.
			g.Do("wait 4.4");
			for (int i = 0; i < 26; i++) g.cam.DropGold(at);
			Assert.Equal("Bank 52", Banner(g));
			g.Do("wait 5.4");
			// 5.4 s after Bank, the same 7 blocks now show a banner.
			g.cam.destruction = 7;
			Assert.Equal("Destruction 7", Banner(g));
		}
	}

	// Job 17
	[Fact]
	public void HpZeroSlowsTimeAndThreeSecondsLaterRestartsAtHome() {
		using (Game g = new Game(1)) {
			g.Play(2);
			Player p = g.player;
			// The first hit leaves 0.4. The second stops hp at 0 rather than taking it to -0.2.
			p.DamageHP(0.6f);
			Assert.False(p.death);
			Assert.Equal(1f, Time.timeScale);
			p.DamageHP(0.6f);
			Assert.Equal(0f, p.hp);
			Assert.Equal(8, p.anim.GetInteger("state"));
			Assert.Equal(0.2f, Time.timeScale);
			// 3 s of game time, 0.56 of them at a fifth of the speed.
			Assert.DoesNotContain("scene", g.Do("wait 5"));
			// 0.56 s at a fifth of the speed takes 2.8 s of wait, and the other 2.44 s bring it to
			// about 5.24 s. The load therefore falls between the two waits.
			string output = g.Do("wait 3", "gui");
			Assert.Contains("scene loading\nscene game", output.Replace("\r", ""));
			Assert.Contains("\"Home\"", output);
			// Death restarts at level 1 even though this run began at level 2.
			Assert.Equal(1, PlayerPrefs.GetInt("level"));
			Assert.Equal(1f, g.player.hp);
			Assert.Equal(1f, Time.timeScale, 2);
		}
	}

	// Job 18
	[Fact]
	public void WalkingToTheRightEdgeDarkensThenLoadsLevelTwoKeepingAmmoHpAndMusic() {
		using (Game g = new Game(1)) {
			g.Play();
			g.player.DamageHP(0.25f);
			// The ammo box after a few shots, which must differ from the full 330. It is compared
			// again after the load.
			string ammo = Game.Lines(g.Do("hold Fire", "wait 0.2", "release Fire", "gui"), "box 348,6 ")[0];
			Assert.NotEqual("box 348,6 32x32 \"330\"", ammo);
			string look = "";
			g.Do("hold Horizontal 1");
			// Within 1 unit of the edge the screen darkens; only the edge itself loads.
			for (int i = 0; i < 400 && Alpha(look, "Main Camera/Black Fade") < 0.3f; i++) look = g.Do("wait 0.02", "look");
			Assert.InRange(Alpha(look, "Main Camera/Black Fade"), 0.3f, 0.45f);
			g.Do("release Horizontal");
			// Stopping short of the edge only darkens the screen. No scene loads.
			Assert.DoesNotContain("scene", g.Do("wait 1"));
			float music_time = g.cam.music_source.time;
			string output = g.Do("hold Horizontal 1", "wait 1", "release Horizontal", "wait 2");
			Assert.Contains("scene loading\nscene game", output.Replace("\r", ""));
			Assert.Equal(2, PlayerPrefs.GetInt("level"));
			// 1 - 0.25, kept across the load.
			Assert.Equal(0.75f, g.player.hp, 3);
			Assert.Contains(ammo, g.Do("gui"));
			Assert.Equal("1", g.cam.music_source.clip.name);
			// The music plays on through the load: its time has moved on by 1 to 4 s and has not
			// gone back to the start.
			Assert.InRange(g.cam.music_source.time, music_time + 1f, music_time + 4f);
		}
	}

	// Job 19
	[Fact]
	public void PauseStopsTheGameAndResumeRestoresTheTimeScale() {
		using (Game g = new Game(1)) {
			g.Play();
			float x = g.player.transform.position.x;
			string gui = g.Do("press Pause", "hold Horizontal 1", "wait 0.5", "gui");
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("Resume", MenuTests.Highlighted(gui, PauseRows));
			// With the time scale at 0, the held axis moves nothing.
			Assert.Equal(x, g.player.transform.position.x);
			gui = g.Do("press Return", "wait 0.5", "gui");
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("Resume", gui);
			Assert.True(g.player.transform.position.x > x + 1f);
		}
	}

	[Fact]
	public void PausingInSlowMotionResumesInSlowMotion() {
		using (Game g = new Game(1)) {
			g.Play();
			// A hit of 1 kills and sets the time scale to 0.2.
			g.player.DamageHP(1f);
			g.Do("press Pause");
			Assert.Equal(0f, Time.timeScale);
			g.Do("press Pause");
			Assert.Equal(0.2f, Time.timeScale);
		}
	}

	[Fact]
	public void PauseMenuWrapsAndHomeRestartsAtLevelOne() {
		using (Game g = new Game(1)) {
			g.Play(2);
			g.Do("press Pause");
			// Up from Resume wraps to the last row.
			g.Tap("Vertical", 1);
			Assert.Equal("Main Menu", MenuTests.Highlighted(g.Do("gui"), PauseRows));
			g.Tap("Vertical", 1);
			Assert.Equal("Home", MenuTests.Highlighted(g.Do("gui"), PauseRows));
			g.Do("press Return");
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("scene loading\nscene game", g.Do("wait 2").Replace("\r", ""));
			Assert.Equal(1, PlayerPrefs.GetInt("level"));
		}
	}

	// Job 20
	[Fact]
	public void NextTrackSkipsAndAFinishedTrackIsFollowedByAnotherOne() {
		using (Game g = new Game(1)) {
			// Start on the last track, 160 s in.
			PlayerPrefs.SetInt("track_num", 8);
			PlayerPrefs.SetFloat("track_time", 160f);
			g.Play();
			AudioSource music = g.cam.music_source;
			Assert.Equal("8", music.clip.name);
			Assert.True(music.isPlaying);
			g.Do("press Next Track");
			// Skipping wraps 8 round to 1.
			Assert.Equal("1", music.clip.name);
			// Track 8's end, still pending when it was skipped, changes nothing.
			g.Do("wait 10");
			Assert.Equal("1", music.clip.name);
			// After 101 s track 1 has given way to another one, started at most 1.5 s ago.
			g.Do("wait 91");
			Assert.NotEqual("1", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.InRange(music.time, 0f, 1.5f);
			// 8 wraps to 1.
			string next = (int.Parse(music.clip.name) % 8 + 1).ToString();
			g.Do("press Next Track");
			Assert.Equal(next, music.clip.name);
		}
	}

	// Job 21
	[Fact]
	public void GpsPointsHomeAndFadesOutOverFiveSeconds() {
		using (Game g = new Game(1)) {
			g.Play();
			g.Do("hold Horizontal 1", "wait 1", "release Horizontal");
			Assert.Equal(0f, Alpha(g.Do("look"), "GPS"));
			Assert.Equal(1f, Alpha(g.Do("press GPS", "look"), "GPS"));
			Transform pointer = GameObject.Find("GPS Pointer").transform;
			float home = g.cam.badger_mid;
			Assert.Equal(15f, home, 2);
			// The pointer aims at (home, -home), that is (15, -15).
			float angle = Mathf.Atan2(-home - pointer.position.y, home - pointer.position.x) * Mathf.Rad2Deg;
			// Euler z is kept in 0..360, so a negative Atan2 angle is shifted: -45 becomes 315.
			Assert.Equal((angle + 360f) % 360f, pointer.eulerAngles.z, 1);
			// iTween's default ease (out-expo) drops fast, then creeps to the end.
			Assert.InRange(Alpha(g.Do("wait 0.5", "look"), "GPS"), 0.3f, 0.7f);
			Assert.InRange(Alpha(g.Do("wait 2", "look"), "GPS"), 0.02f, 0.1f);
			Assert.Equal(0f, Alpha(g.Do("wait 2.5", "look"), "GPS"));
		}
	}

	// Job 22
	[Fact]
	public void ShotsAndHitsRumbleBloomShakeAndFreezeScaledByTheSettings() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("gamepad", 1);
			PlayerPrefs.SetInt("current_weapon_i", 1);
			foreach (string key in new[] { "screen_shake", "chromatic", "force_feedback" }) PlayerPrefs.SetFloat(key, 0.5f);
			g.Play();
			MainCam cam = g.cam;
			g.Do("press Fire");
			Assert.Equal(0.126f, GamePad.left, 3);
			Assert.Equal(0.42f, GamePad.right, 3);
			g.Do("wait 0.03");
			Assert.InRange(cam.bloom.intensity, 0.4f, 0.6f);
			Assert.Equal(0f, cam.vignette.chromaticAberration);
			g.Do("wait 0.4");
			Assert.Equal(0f, GamePad.left + GamePad.right + cam.bloom.intensity);
			// Half of a force gun kick is too weak for aberration; the mole's slam is not.
			cam.ShakeScreen(new Vector2(0f, -0.32f), 2);
			g.Do("wait 0.03");
			Assert.Equal(6.4f, cam.vignette.chromaticAberration, 3);
			Assert.Equal(0.325f, GamePad.left, 3);
			// The freeze lasts under 0.05 s. After that the time scale is back to 1.
			cam.Sleep();
			Assert.True(Time.timeScale < 0.001f);
			g.Do("wait 0.05");
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void ZeroSettingsTurnShakeChromaticAndRumbleOff() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("gamepad", 1);
			PlayerPrefs.SetFloat("screen_shake", 0f);
			PlayerPrefs.SetFloat("force_feedback", 0f);
			g.Play();
			// The mole's slam; chromatic stays at 1 but has no shake to follow.
			g.cam.ShakeScreen(new Vector2(0f, -0.32f), 2);
			g.Do("wait 0.03");
			// A setting of 0 silences the rumble entirely, even for the slam.
			Assert.Equal(0f, GamePad.left + GamePad.right);
			Assert.Equal(0f, g.cam.vignette.chromaticAberration);
		}
	}
}
