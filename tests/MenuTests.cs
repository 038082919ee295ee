// Jobs 1-6: the first start, the main menu, settings, controls, credits and the loading screen.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
	/// <summary>
	/// The main menu's rows from top to bottom, the order in which a held or tapped vertical step
	/// walks and wraps.
	/// </summary>
	static readonly string[] Rows = { "Play", "Settings", "Controls", "Credits", "Quit" };

	// The one of the labels a menu highlights: it is drawn twice (a black shadow, then white 2 px higher).
	public static string Highlighted(string gui, params string[] labels) {
		// Single throws unless exactly one label is drawn twice, so a screen with no highlighted
		// row, or with more than one, fails the test. A label matches only when a box line ends
		// with it in quotes.
		return labels.Single(l => Game.Lines(gui, "box").Count(b => b.EndsWith("\"" + l + "\"")) == 2);
	}

	// Job 1
	[Fact]
	public void FirstStartWritesTheDefaultsAndALaterStartKeepsWhatIsSaved() {
		using (Game g = new Game(1)) {
			// These keys are the ones a first start sets to 1; the sum on the next line checks
			// that three others stay 0.
			foreach (string key in new[] { "level", "blaster", "force_gun", "red_core", "blue_core" })
				Assert.Equal(1, PlayerPrefs.GetInt(key));
			Assert.Equal(0, PlayerPrefs.GetInt("launcher") + PlayerPrefs.GetInt("yellow_core") + PlayerPrefs.GetInt("gamepad"));
			Assert.Equal(6000, PlayerPrefs.GetInt("cash"));
			Assert.Equal(0.75f, PlayerPrefs.GetFloat("music_volume"));
			// A later start.
			PlayerPrefs.SetInt("cash", 12);
			PlayerPrefs.SetInt("level", 4);
			PlayerPrefs.SetFloat("track_time", 30f);
			// Setup on the same prefs file acts as a later start, so the values set just above
			// must come through it.
			Program.Setup(g.prefs_path, 1);
			// The menu appears between 1.15 s and 1.25 s after Setup. track_time is reset to 0,
			// while cash and level keep their saved values.
			Assert.DoesNotContain("main_menu", g.Do("wait 1.15"));
			Assert.Contains("scene main_menu", g.Do("wait 0.1"));
			Assert.Equal(12, PlayerPrefs.GetInt("cash"));
			Assert.Equal(4, PlayerPrefs.GetInt("level"));
			Assert.Equal(0f, PlayerPrefs.GetFloat("track_time"));
		}
	}

	[Fact]
	public void AJoystickTurnsGamepadModeOnOnlyAtTheFirstStart() {
		using (Game g = new Game(1)) {
			// With the prefs wiped, the next Setup counts as a first start again. The joystick is
			// set before the first wait, so the start sees it.
			PlayerPrefs.DeleteAll();
			Program.Setup(g.prefs_path, 1);
			Input.joystickNames = new[] { "pad" };
			g.Do("wait 0.1");
			Assert.Equal(1, PlayerPrefs.GetInt("gamepad"));
			Assert.False(Cursor.visible);
			PlayerPrefs.SetInt("gamepad", 0);
			// Now gamepad is saved as 0, so the pad is ignored and the cursor stays visible.
			Program.Setup(g.prefs_path, 1);
			Input.joystickNames = new[] { "pad" };
			g.Do("wait 1.3");
			Assert.Equal(0, PlayerPrefs.GetInt("gamepad"));
			Assert.True(Cursor.visible);
		}
	}

	// Job 2
	[Fact]
	public void UpFromPlayWrapsToQuitAndEquipEndsTheProgram() {
		using (Game g = new Game(1)) {
			Assert.Equal("Play", Highlighted(g.Do("gui"), Rows));
			g.Tap("Vertical", 1);
			Assert.Equal("Quit", Highlighted(g.Do("gui"), Rows));
			// Equip on Quit prints nothing in the same step; the quit line comes only after a
			// later frame.
			Assert.DoesNotContain("quit", g.Do("press Equip"));
			Assert.Contains("quit", Game.Lines(g.Do("wait 0.2"), "quit"));
			Assert.True(Engine.quit);
		}
	}

	[Fact]
	public void AHeldMenuStepMovesOneRowEveryFifthOfASecondAndWraps() {
		using (Game g = new Game(1)) {
			// Held Down: a row at once, then one each 0.2 s, Quit wrapping to Play.
			g.Do("hold Vertical -1");
			// Worked timing: a step at 0 s gives Settings, and one at 0.2 s gives Controls. By
			// 0.95 s there are further steps at 0.4, 0.6 and 0.8 s, through Credits and Quit and
			// then round to Play.
			Assert.Equal("Settings", Highlighted(g.Do("wait 0.1", "gui"), Rows));
			Assert.Equal("Controls", Highlighted(g.Do("wait 0.2", "gui"), Rows));
			Assert.Equal("Play", Highlighted(g.Do("wait 0.65", "gui"), Rows));
		}
	}

	// Job 3
	[Fact]
	public void SettingsChangedWithTheArrowsAreSavedOnBackAndShownAtTheNextStart() {
		using (Game g = new Game(1)) {
			g.Tap("Vertical", -1);
			Assert.Contains("scene settings", g.Do("press Return", "wait 0.2"));
			// Held Left for 0.5 s is 30 frames of -0.02, so music drops from 0.75 to the 0.15
			// checked later.
			g.Do("hold Horizontal -1", "wait 0.5", "release Horizontal");
			// Up from Music wraps to Back, then Gamepad.
			g.Tap("Vertical", 1);
			g.Tap("Vertical", 1);
			Assert.Equal("Gamepad", Highlighted(g.Do("gui"), "Music", "Gamepad", "Back"));
			g.Do("hold Horizontal 1", "wait 0.2", "release Horizontal");
			// Nothing is saved before leaving.
			Assert.Equal(0.75f, PlayerPrefs.GetFloat("music_volume"));
			Assert.Equal(0, PlayerPrefs.GetInt("gamepad"));
			// Down from Gamepad reaches Back, and Return there saves both values.
			g.Tap("Vertical", -1);
			Assert.Contains("scene main_menu", g.Do("press Return", "wait 0.2"));
			Assert.Equal(0.15f, PlayerPrefs.GetFloat("music_volume"), 3);
			Assert.Equal(1, PlayerPrefs.GetInt("gamepad"));
			Program.Setup(g.prefs_path, 1);
			g.Do("wait 1.3");
			g.Tap("Vertical", -1);
			// After a restart the reopened settings screen is drawn from the saved values.
			string gui = g.Do("press Return", "wait 0.2", "gui");
			Assert.Contains("texture 964,261 26x16", gui);
			Assert.Contains(" 16x16 ", gui);
		}
	}

	[Fact]
	public void SettingBarsStopAtTheirEnds() {
		using (Game g = new Game(1)) {
			g.Tap("Vertical", -1);
			// Music 0.75 held Left for 60 frames of -0.02, sound 1 held Right.
			g.Do("press Return", "wait 0.2", "hold Horizontal -1", "wait 1", "release Horizontal");
			g.Tap("Vertical", -1);
			// Held Up for 0.3 s steps twice, from Sound to Music and round to Back, so Return
			// saves and leaves.
			g.Do("hold Horizontal 1", "wait 0.2", "release Horizontal", "hold Vertical 1", "wait 0.3", "release Vertical", "press Return", "wait 0.2");
			// 0.75 - 60 × 0.02 would be -0.45, so the bar stops at 0, and sound stays at 1 when
			// pushed past the top.
			Assert.Equal(0f, PlayerPrefs.GetFloat("music_volume"));
			Assert.Equal(1f, PlayerPrefs.GetFloat("sound_volume"));
		}
	}

	// Job 4
	[Fact]
	public void ControlsScreenShowsControlsAndReturnGoesBack() {
		using (Game g = new Game(1)) {
			g.Tap("Vertical", -1);
			g.Tap("Vertical", -1);
			Assert.Contains("scene controls", g.Do("press Return", "wait 0.2"));
			string gui = g.Do("gui");
			Assert.Contains("\"Controls\"", gui);
			Assert.Contains("\"Back\"", gui);
			Assert.Contains("scene main_menu", g.Do("press Return", "wait 0.2"));
		}
	}

	// Job 5
	[Fact]
	public void CreditsScreenShowsTheCreditsAndEquipGoesBack() {
		using (Game g = new Game(1)) {
			// Two Up taps go from Play to Quit, then to Credits. Equip opens a row as Return does.
			g.Tap("Vertical", 1);
			g.Tap("Vertical", 1);
			Assert.Contains("scene credits", g.Do("press Equip", "wait 0.2"));
			string gui = g.Do("gui");
			Assert.Contains("Sam Carver", gui);
			Assert.Contains("\"Back\"", gui);
			Assert.Contains("scene main_menu", g.Do("press Equip", "wait 0.2"));
		}
	}

	// Job 6
	[Fact]
	public void LoadingScreenFillsItsBarAndShowsTheGameAfterTheFade() {
		using (Game g = new Game(1)) {
			Assert.Contains("scene loading", g.Do("press Return", "wait 0.2"));
			string gui = g.Do("gui");
			Assert.Contains("\"LOADING\"", gui);
			// The bar starts 0 px wide and is full at 172 px by 0.75 s. The game scene appears
			// only after the fade, by 1.15 s.
			Assert.Contains(" 0x16 ", gui);
			gui = g.Do("wait 0.55", "gui");
			Assert.Contains(" 172x16 ", gui);
			Assert.DoesNotContain("scene game", gui);
			Assert.Contains("scene game", g.Do("wait 0.4"));
		}
	}

	[Fact]
	public void LoadingBackgroundDeepensAtLevelsSixAndFifteen() {
		// Each level gets a fresh Game because the background is chosen as the loading screen
		// opens. Level 5 keeps the base sprite, 6 to 14 show bg2 and 15 shows bg3.
		foreach (var c in new[] { (5, "Background"), (6, "bg2"), (14, "bg2"), (15, "bg3") }) {
			using (Game g = new Game(1)) {
				PlayerPrefs.SetInt("level", c.Item1);
				g.Do("press Return", "wait 0.15");
				Assert.Equal(c.Item2, GameObject.Find("Background").GetComponent<SpriteRenderer>().sprite.name);
			}
		}
	}
}
