using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// What the level and player tests share: the level's block cells, placing prefabs the way MainCam does, reading the HUD.
static class Cave {
	public const float Space = 1.4999f;

	// (row, column) of every standing block: row i lies at y = -i * Space, column j at x = j * Space.
	public static HashSet<(int, int)> Blocks() {
		return new HashSet<(int, int)>(Engine.objects.Where(o => o.activeSelf && o.GetComponent<Block>() != null)
			.Select(o => ((int)Math.Round(-o.transform.position.y / Space), (int)Math.Round(o.transform.position.x / Space))));
	}

	public static List<GameObject> Named(string name) {
		return Engine.objects.Where(o => o.activeSelf && o.name == name).ToList();
	}

	public static GameObject Put(string path, float x, float y) {
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path), new Vector3(x, y, 0.99f), Quaternion.identity);
	}

	// A block in grid cell (r, c), given its place in the grid as SpawnGrid does.
	public static Block PutBlock(string kind, int r, int c) {
		Block b = Put("Blocks/" + kind, c * Space, -r * Space).GetComponent<Block>();
		b.GridPos(r, c);
		return b;
	}

	// The text of the HUD box drawn at x,y in the last frame ("504,4" cash, "348,4" ammo).
	public static string Box(Game g, string at) {
		string line = Game.Lines(g.Do("gui"), "box " + at + " ").FirstOrDefault();
		return line == null ? null : line.Substring(line.IndexOf('"')).Trim('"');
	}

	public static int Cash(Game g) {
		return int.Parse(Box(g, "504,4"));
	}
}

public class LevelTests {
	[Fact]
	public void HomeIsAWalledGridWithItsRoomsCorridorMerchantAndAFullHud() {
		// job 7
		using (Game g = new Game(1)) {
			g.Play(1);
			HashSet<(int, int)> b = Cave.Blocks();
			List<(int, int)> open = new List<(int, int)>();
			for (int i = 9; i <= 13; i++) for (int j = 9; j <= 13; j++) open.Add((i, j));
			for (int i = 7; i <= 9; i++) for (int j = 15; j <= 17; j++) open.Add((i, j));
			open.Add((10, 16));
			for (int j = 14; j <= 22; j++) open.Add((11, j));
			Assert.Equal(23 * 23 - open.Count, b.Count);
			Assert.All(open, c => Assert.DoesNotContain(c, b));
			for (int k = 0; k < 23; k++) {
				Assert.Contains((0, k), b);
				Assert.Contains((22, k), b);
				Assert.Contains((k, 0), b);
				if (k != 11) Assert.Contains((k, 22), b);
			}
			Assert.Equal(new Vector3(16.5f, -16.34f, -1f).ToString(), g.player.transform.position.ToString());
			string look = g.Do("look");
			Assert.Contains("object Bedroom ", look);
			Assert.Contains("object Merchant/Weapon Table ", look);
			string gui = g.Do("gui");
			Assert.Contains("texture 64,16 172x16 ", gui);
			Assert.Contains("box 504,4 32x32 \"6000\"", gui);
			// the saved ammo of a first start is 0: home fills it
			Assert.Contains("box 348,4 32x32 \"330\"", gui);
			Assert.Contains("box 400,10 32x32 \"/330\"", gui);
			Assert.Contains("box 0,62 1920x50 \"Home\"", gui);
		}
	}

	[Fact]
	public void DeeperLevelWallsTheStartRoomAndDropsThePlayerIn() {
		// job 8
		// seed 13 makes a level whose rooms and veins open most of the start room's ring before it is walled
		using (Game g = new Game(13)) {
			PlayerPrefs.SetFloat("hp", 0.5f);
			g.Play(2);
			HashSet<(int, int)> b = Cave.Blocks();
			for (int k = 0; k < 25; k++) {
				Assert.Contains((0, k), b);
				Assert.Contains((24, k), b);
				Assert.Contains((k, 0), b);
				Assert.Contains((k, 24), b);
			}
			for (int i = 10; i <= 14; i++) for (int j = 10; j <= 14; j++) {
				bool ring = i == 10 || i == 14 || j == 10 || j == 14;
				Assert.Equal(ring, b.Contains((i, j)));
			}
			Assert.Equal(new Vector3(18f, -17.84f, -1f).ToString(), g.player.transform.position.ToString());
			Assert.Single(Cave.Named("Merchant"));
			// level 2: soft ground with gold veins, bats only, no mole yet
			Assert.True(Engine.objects.Count(o => o.name == "SoftGround") > b.Count / 2);
			Assert.Contains(Engine.objects, o => o.name.EndsWith("Gold"));
			Assert.DoesNotContain(Engine.objects, o => o.name.EndsWith("Diamond") || o.name == "Water" || o.name == "Lava");
			Assert.All(Engine.objects.Where(o => o.tag == "Enemy"), o => Assert.Equal("Bat", o.name));
			Assert.Null(GameObject.Find("Mole"));
			string gui = g.Do("gui");
			Assert.Contains("box 0,62 1920x50 \"Level 1\"", gui);
			Assert.Contains("texture 64,16 86x16 ", gui);
			Assert.Contains("box 348,4 32x32 \"0\"", gui);
			// still falling: no control
			g.Do("hold Horizontal 1", "wait 0.3");
			Assert.Equal(18f, g.player.transform.position.x, 2);
			g.Do("wait 2.5");
			Assert.True(g.player.transform.position.x > 19f);
		}
	}

	[Fact]
	public void DepthHardensTheRockAndBringsDiamondsLavaRobotsAndTheMoleButNothingNearTheStart() {
		using (Game g = new Game(1)) {
			g.Play(19);
			int blocks = Cave.Blocks().Count;
			Assert.True(Engine.objects.Count(o => o.name.StartsWith("HardRock")) > blocks * 0.8);
			Assert.Contains(Engine.objects, o => o.name.EndsWith("Diamond"));
			Assert.Contains(Engine.objects, o => o.name == "Lava");
			Assert.DoesNotContain(Engine.objects, o => o.name == "Water");
			Assert.Contains(Engine.objects, o => o.name == "Robot");
			Assert.NotNull(GameObject.Find("Mole"));
			// items and enemies keep out of the 11 x 11 cells around the start (centre cell 29); these ones stay put
			string[] spawned = { "Exploding Flower", "Frog", "Chest", "Stalag", "HP Pack", "Ammo Red" };
			Assert.DoesNotContain(Engine.objects, o => (spawned.Contains(o.tag) || spawned.Contains(o.name))
				&& Math.Abs(o.transform.position.x / Cave.Space - 29) < 5.5f && Math.Abs(-o.transform.position.y / Cave.Space - 29) < 5.5f);
		}
	}
}
