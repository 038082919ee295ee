/*
 * Drives the player through typed input on a fresh Game per test and checks the results: position,
 * the camera, the HUD boxes read through Cave.Box, the standing blocks from Cave.Blocks and the
 * saved PlayerPrefs. Prefs are set before Play so that the level reads them as it loads. At level
 * 1, home, the player starts in cell row 11, column 11, so blocks put at column 10 or shots at the
 * west wall (column 8) land near him. Level 2 tests wait 2.5 s for the drop-in to end before
 * acting. Shoot, AtTheMerchant and Tap wrap common command sequences.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests {
	static Vector3 Pos(Game g) {
		return g.player.transform.position;
	}

	[Fact]
	public void TheAxesMoveThePlayerUntilABlockStopsHimTheMouseAimsAndTheCameraFollows() {
		// job 9
		using (Game g = new Game(1)) {
			g.Play(1);
			// A mouse at x 0, y 540 aims straight left. In 0.3 s the player moves from 16.5 to
			// about 15.
			g.Do("mouse 0 540", "hold Horizontal -1", "wait 0.3");
			Assert.InRange(Pos(g).x, 14.8f, 15.2f);
			Assert.True(g.player.aim_vector.x < -0.99f);
			// the home room's west wall (column 8) ends at x 12.75
			g.Do("wait 1.5", "release Horizontal");
			Assert.InRange(Pos(g).x, 13f, 13.2f);
			// the camera comes along, leading toward the aim
			Assert.InRange(g.cam.transform.position.x, 9.5f, 12.5f);
		}
	}

	[Fact]
	public void TheCameraStopsAtTheLevelsEdge() {
		using (Game g = new Game(1)) {
			g.Play(1);
			// Puts the player in cell (1, 1), just inside the top-left corner.
			g.player.transform.position = new Vector3(1.5f, -1.5f, -1f);
			g.Do("wait 2");
			// half a cell outside column 0 and row 0, plus the half view (9.6 x 5.4) and the 0.1875 margin
			Assert.Equal(8.85f, g.cam.transform.position.x, 2);
			Assert.Equal(-4.4625f, g.cam.transform.position.y, 2);
		}
	}

	[Fact]
	public void WaterHalvesTheSpeedAndLavaBurnsHalfTheHpASecond() {
		using (Game g = new Game(1)) {
			g.Play(1);
			// The water lies under the player's feet; while he is in it his speed reads 2.5.
			Cave.Put("Blocks/Water", 16.5f, -16.9f);
			g.Do("hold Horizontal 1", "wait 0.1");
			Assert.Equal(2.5f, g.player.GetComponent<Rigidbody2D>().velocity.x, 2);
			// Lava at his new x burns hp from 1 to about 0.5 in one second.
			Cave.Put("Blocks/Lava", Pos(g).x, -16.9f);
			g.Do("release Horizontal", "wait 1");
			Assert.InRange(g.player.hp, 0.45f, 0.55f);
		}
	}

	[Fact]
	public void TheGamepadAimKeepsTheLastStickDirection() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("gamepad", 1);
			g.Play(1);
			// The mouse alone would aim left, so an aim of (0, -1) after the stick is released
			// shows that the stick's last direction is kept.
			g.Do("mouse 0 540", "hold Aim Vertical -1", "wait 0.1", "release Aim Vertical", "wait 0.1");
			Assert.Equal(-1f, g.player.aim_vector.y, 3);
		}
	}

	[Fact]
	public void FireShootsAtTheReloadRateAndTheHudAmmoFalls() {
		// job 10
		using (Game g = new Game(1)) {
			g.Play(1);
			// Aiming right at the edge of the screen, the 4 shots take ammo from 330 to 326.
			g.Do("mouse 1920 540", "hold Fire", "wait 0.5", "release Fire", "wait 0.1");
			// blaster level 1 reloads in 0.13 s: shots at 0, 0.13, 0.27 and 0.4 s
			Assert.Equal("326", Cave.Box(g, "348,4"));
			Assert.Equal(4, Cave.Named("Blaster Bullet").Count(b => b.transform.position.x > 20f));
			// the reload bar is cut to the cooldown that has passed, then full again
			Assert.Contains("texture 278,5 0x64 ammo_red_2d\n", g.Do("press Fire", "gui"));
			Assert.Contains("texture 278,5 60x64 ammo_red_2d\n", g.Do("wait 0.15", "gui"));
		}
	}

	[Fact]
	public void FiringWithNoAmmoShootsNothing() {
		using (Game g = new Game(1)) {
			// Level 2 starts with the saved ammo of a first start, 0, since only home fills it.
			g.Play(2);
			string output = g.Do("wait 2.5", "mouse 1920 540", "hold Fire", "wait 0.5");
			Assert.Equal("0", Cave.Box(g, "348,4"));
			Assert.Empty(Cave.Named("Blaster Bullet"));
			Assert.DoesNotContain("error", output);
		}
	}

	[Fact]
	public void TripleshotFiresThreePelletsForOneAmmo() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("soloshot", 1);
			PlayerPrefs.SetInt("current_weapon_i", 3);
			g.Play(1);
			// The ammo goes from 100 to 99 while three pellets fly right.
			g.Do("mouse 1920 540", "press Fire", "wait 0.05");
			Assert.Equal("99", Cave.Box(g, "348,4"));
			Assert.Equal(3, Cave.Named("Soloshot Bullet").Count(b => b.transform.position.x > 17f));
		}
	}

	[Fact]
	public void ThePulseRayBreaksEveryBlockAlongIt() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("pulse_rifle", 1);
			PlayerPrefs.SetInt("current_weapon_i", 4);
			g.Play(1);
			// The 0.2 s wait lets the aim turn left before firing. The ray from x 16.5 reaches x
			// 10.5, column 7, but not column 6 at x 9.
			g.Do("mouse 0 540", "wait 0.2", "press Fire", "wait 0.1");
			// 6 long from the player at column 11: columns 8 and 7 of his row, not 6
			Assert.DoesNotContain((11, 8), Cave.Blocks());
			Assert.DoesNotContain((11, 7), Cave.Blocks());
			Assert.Contains((11, 6), Cave.Blocks());
		}
	}

	[Fact]
	public void TheLauncherRocketExplodesAtTheWallAndBreaksTheBlocksAround() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("launcher", 1);
			PlayerPrefs.SetInt("current_weapon_i", 2);
			g.Play(1);
			// The rocket uses one ammo, 50 to 49. It bursts at the west wall, clearing column 8 in
			// rows 10 to 12, while column 6 stays.
			g.Do("mouse 0 540", "press Fire", "wait 0.5");
			Assert.Equal("49", Cave.Box(g, "348,4"));
			foreach (int r in new int[] { 10, 11, 12 })
				Assert.DoesNotContain((r, 8), Cave.Blocks());
			Assert.Contains((11, 6), Cave.Blocks());
		}
	}

	[Fact]
	public void ShotsBreakAGoldBlockWhoseGoldFliesIntoTheCash() {
		// job 11
		using (Game g = new Game(1)) {
			g.Play(1);
			// The block sits in the cell west of the player. 0.25 s of fire leaves it standing;
			// another 0.15 s breaks it.
			Block b = Cave.PutBlock("SoftGroundGold", 11, 10);
			g.Do("mouse 0 540", "hold Fire", "wait 0.25", "release Fire");
			Assert.True(b.gameObject.activeSelf);
			g.Do("hold Fire", "wait 0.15", "release Fire", "wait 1");
			Assert.False(b.gameObject.activeSelf);
			// soft ground gold: 3 or 4 pieces of 2
			Assert.Contains(Cave.Cash(g), new int[] { 6006, 6008 });
			// The cash is saved as soon as the gold arrives.
			Assert.Equal(Cave.Cash(g), PlayerPrefs.GetInt("cash"));
		}
	}

	static void Shoot(Game g, int shots) {
		// Each 0.15 s wait is longer than the 0.13 s reload, so every press fires.
		for (int i = 0; i < shots; i++) g.Do("press Fire", "wait 0.15");
	}

	[Fact]
	public void HardRockShowsItsDamageAtThreeQuartersHalfAndAQuarterAndDropsMoreGold() {
		using (Game g = new Game(1)) {
			g.Play(1);
			Block b = Cave.PutBlock("HardRockGold", 11, 10);
			SpriteRenderer sr = b.GetComponent<SpriteRenderer>();
			g.Do("mouse 0 540");
			// Worked: the sprite changes after 3, 6 and 9 shots, and 12 shots break the block,
			// paying 10 or 12.
			Shoot(g, 2);
			Assert.DoesNotContain("hp_", sr.sprite.name);
			Shoot(g, 1);
			Assert.Equal("hp_75", sr.sprite.name);
			Shoot(g, 3);
			Assert.Equal("hp_50", sr.sprite.name);
			Shoot(g, 3);
			Assert.Equal("hp_25", sr.sprite.name);
			Shoot(g, 3);
			g.Do("wait 1");
			Assert.False(b.gameObject.activeSelf);
			Assert.Contains(Cave.Cash(g), new int[] { 6010, 6012 });
		}
	}

	[Fact]
	public void ADiamondBlockPaysTenADiamond() {
		using (Game g = new Game(1)) {
			g.Play(1);
			Cave.PutBlock("SoftRockDiamond", 11, 10);
			g.Do("mouse 0 540");
			// 6 shots break it, and 4 or 5 diamonds pay 40 or 50.
			Shoot(g, 6);
			g.Do("wait 1");
			Assert.Contains(Cave.Cash(g), new int[] { 6040, 6050 });
		}
	}

	[Fact]
	public void AChestPaysGoldAndDiamondsOnceAndAStalagmiteBreaksAtTheFirstHit() {
		using (Game g = new Game(1)) {
			g.Play(1);
			// The chest is one cell east of the player and the stalagmite is west of him, so the
			// mouse side picks the target.
			Cave.Put("Items/Chest", 18f, -16.34f);
			Stalagmite st = Cave.Put("Items/Stalagmite 1", 15f, -16.34f).GetComponent<Stalagmite>();
			g.Do("mouse 1920 540");
			Shoot(g, 2);
			g.Do("wait 1");
			// 5 to 9 of each: 12 a pair
			Assert.Contains(Cave.Cash(g) - 6000, new int[] { 60, 72, 84, 96, 108 });
			g.Do("mouse 0 540");
			Shoot(g, 1);
			Assert.False(st.coll_2d.enabled);
			Assert.Equal("broken_sprite", st.sr.sprite.name);
		}
	}

	[Fact]
	public void EquipTakesHpAndAmmoPacksByColourAndACoreIsTakenAtATouch() {
		// job 12
		using (Game g = new Game(1)) {
			// Hp starts at 0.5. The yellow core is taken and saved at a touch, but the packs wait
			// for Equip. One Equip takes all three: hp 0.8, red ammo 240 and force gun ammo 60.
			PlayerPrefs.SetFloat("hp", 0.5f);
			g.Play(2);
			g.Do("wait 2.5");
			Vector3 p = Pos(g);
			GameObject[] packs = { Cave.Put("Items/HP Pack", p.x, p.y), Cave.Put("Items/Ammo Red", p.x, p.y), Cave.Put("Items/Ammo Blue", p.x, p.y) };
			GameObject core = Cave.Put("Items/Core Yellow", p.x, p.y);
			g.Do("wait 0.1");
			Assert.False(core.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("yellow_core"));
			Assert.All(packs, o => Assert.True(o.activeSelf));
			g.Do("press Equip");
			Assert.Equal(0.8f, g.player.hp, 3);
			Assert.Equal("240", Cave.Box(g, "348,4"));
			Assert.Equal(60, PlayerPrefs.GetInt("force_gun_ammo"));
			Assert.All(packs, o => Assert.False(o.activeSelf));
		}
	}

	[Fact]
	public void PacksAreTakenOnlyBelowTheMaximumAndFillUpToIt() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetFloat("hp", 0.8f);
			PlayerPrefs.SetInt("blaster_ammo", 300);
			g.Play(2);
			g.Do("wait 2.5");
			Vector3 p = Pos(g);
			foreach (string item in new string[] { "HP Pack", "HP Pack", "Ammo Red", "Ammo Red" })
				Cave.Put("Items/" + item, p.x, p.y);
			// The first Equip fills hp to 1 and ammo to 330. At the maximum the second Equip takes
			// nothing, so one of each pack stays.
			g.Do("wait 0.1", "press Equip", "press Equip");
			Assert.Equal(1f, g.player.hp);
			Assert.Equal("330", Cave.Box(g, "348,4"));
			Assert.Single(Cave.Named("HP Pack"));
			Assert.Single(Cave.Named("Ammo Red"));
		}
	}

	static void AtTheMerchant(Game g) {
		Vector3 m = GameObject.FindWithTag("Merchant").transform.position;
		// Places the player at this offset from the merchant, then waits a frame before the shop
		// is used.
		g.player.transform.position = new Vector3(m.x - 0.9f, m.y - 0.96f, -1f);
		g.Do("wait 0.1");
	}

	// A tap in the shop, then what it shows.
	static string Tap(Game g, string axis, int value) {
		g.Tap(axis, value);
		return g.Do("gui");
	}

	[Fact]
	public void TheShopSellsAnUpgradeAndTheHudCashFalls() {
		// job 13
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("blaster_ammo", 330);
			g.Play(2);
			g.Do("wait 2.5", "mouse 1920 540", "hold Fire", "wait 0.5", "release Fire");
			AtTheMerchant(g);
			// Equip opens the shop on the blaster, level 1 for 6 000. GPS buys: cash 6000 becomes
			// 0, the ammo maximum rises to 660, and the 326 left is not refilled. The next price
			// is shown at alpha 0.5.
			string gui = g.Do("press Equip", "gui");
			Assert.Contains("\"blaster\"", gui);
			Assert.Contains("\"level 1\"", gui);
			Assert.Contains("\"6 000\"", gui);
			gui = g.Do("press GPS", "gui");
			Assert.Equal(2, PlayerPrefs.GetInt("blaster"));
			Assert.Contains("box 504,4 32x32 \"0\"", gui);
			// the spent ammo is not handed back
			Assert.Contains("box 348,4 32x32 \"326\"", gui);
			Assert.Contains("\"/660\"", gui);
			Assert.Contains("\"level 2\"", gui);
			Assert.Contains("\"9 000\" alpha 0.50", gui);
			Assert.Contains("\"force gun\"", Tap(g, "Horizontal", 1));
			// Equip closes the shop and gives movement back.
			Assert.DoesNotContain("\"force gun\"", g.Do("press Equip", "gui"));
			Assert.False(g.player.lock_movement);
		}
	}

	[Fact]
	public void TheShopRefusesAtTheTopLevelWithoutTheCoreOrWithoutCashUntilTheCoreIsTaken() {
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("blaster", 3);
			PlayerPrefs.SetInt("soloshot", 2);
			PlayerPrefs.SetInt("purple_core", 1);
			PlayerPrefs.SetInt("cash", 13000);
			g.Play(1);
			AtTheMerchant(g);
			// The blaster at level 3 shows max. Two steps right reach the launcher, which needs
			// the yellow core.
			Assert.Contains("\"max\"", g.Do("press Equip", "press GPS", "gui"));
			Tap(g, "Horizontal", 1);
			string gui = Tap(g, "Horizontal", 1);
			Assert.Contains("requires yellow core", gui);
			Assert.Contains("\"6 000\" alpha 0.50", gui);
			g.Do("press GPS");
			// One more step reaches soloshot; 15 000 is above the 13 000 held, so GPS buys
			// nothing.
			Assert.Contains("\"15 000\" alpha 0.50", Tap(g, "Horizontal", 1));
			g.Do("press GPS");
			Assert.Equal(13000, PlayerPrefs.GetInt("cash"));
			Assert.Equal(new int[] { 3, 0, 2 }, new int[] { PlayerPrefs.GetInt("blaster"), PlayerPrefs.GetInt("launcher"), PlayerPrefs.GetInt("soloshot") });
			// Once the core is touched, the launcher sells for 6 000, leaving 7 000.
			Cave.Put("Items/Core Yellow", Pos(g).x, Pos(g).y);
			Tap(g, "Horizontal", -1);
			g.Do("press GPS");
			Assert.Equal(1, PlayerPrefs.GetInt("launcher"));
			Assert.Equal(7000, Cave.Cash(g));
		}
	}

	[Fact]
	public void WeaponsSwitchOnlyAtTheMerchantSkippingTheOnesNotOwned() {
		using (Game g = new Game(1)) {
			g.Play(1);
			Assert.Equal("330", Cave.Box(g, "348,4"));
			// Away from the merchant, Weapon Up leaves the blaster's 330. At the merchant, Weapon
			// Down shows the force gun's 60, and the wheel brings back the blaster.
			g.Do("press Weapon Up");
			Assert.Equal("330", Cave.Box(g, "348,4"));
			AtTheMerchant(g);
			g.Do("press Weapon Down");
			Assert.Equal("60", Cave.Box(g, "348,4"));
			Tap(g, "Mouse Wheel", 1);
			Assert.Equal("330", Cave.Box(g, "348,4"));
		}
	}
}
