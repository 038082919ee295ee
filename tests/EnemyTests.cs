using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests {
	[Fact]
	public void ABatChasesAndBitesThePlayerAndShotsKnockItBackAndKillItForItsGold() {
		// job 14
		using (Game g = new Game(1)) {
			g.Play(1);
			Bat bat = Cave.Put("Enemies/Bat", 19.5f, -16.4f).GetComponent<Bat>();
			g.Do("mouse 1920 540", "wait 4");
			Assert.Equal(0.9f, g.player.hp, 3);
			// step back to get a clear shot at it as it comes again
			g.player.transform.position = new Vector3(13.5f, -16.34f, -1f);
			g.Do("wait 0.3");
			g.Do("press Fire");
			// Waits frame by frame, for at most 30 frames (about 0.5 s), until the shot lands and
			// hp leaves 2, so the x read next is taken right at the hit.
			for (int i = 0; i < 30 && bat.hp == 2f; i++) g.Do("wait 0.0167");
			float x = bat.transform.position.x;
			// In this 0.1 s the knockback must carry the bat more than 0.3 units to the right of
			// where the hit found it.
			g.Do("wait 0.1");
			Assert.Equal(1f, bat.hp);
			Assert.True(bat.transform.position.x > x + 0.3f);
			g.Do("wait 0.1", "press Fire", "wait 0.25");
			Assert.Equal(0f, bat.hp);
			Assert.False(bat.collider_2d.enabled);
			Assert.NotEmpty(Cave.Named("Blood"));
			g.Do("wait 1");
			// The 6000 starting cash plus a drop of 2 or 4.
			Assert.Contains(Cave.Cash(g), new int[] { 6002, 6004 });
		}
	}

	[Fact]
	public void AShotFromPointBlankHitsTheBatBitingThePlayer() {
		using (Game g = new Game(1)) {
			g.Play(1);
			Bat bat = Cave.Put("Enemies/Bat", 17.5f, -16.4f).GetComponent<Bat>();
			g.Do("mouse 1920 540", "wait 0.5", "press Fire", "wait 0.1");
			// Point blank, the one shot still lands: hp goes from 2 to 1.
			Assert.Equal(1f, bat.hp);
		}
	}

	[Fact]
	public void FrogsShootProjectilesThatHurtThePlayer() {
		using (Game g = new Game(1)) {
			g.Play(1);
			// one in line and one on the diagonal, for either pattern of four
			Cave.Put("Enemies/Frog", 19.5f, -16.39f);
			Cave.Put("Enemies/Frog", 14.5f, -14.39f);
			g.Do("wait 1.5");
			// at least one hit of 0.2
			Assert.True(g.player.hp < 0.81f);
		}
	}

	[Fact]
	public void AnExplodingFlowerBlowsUpAtTheTouchAndDropsGold() {
		using (Game g = new Game(1)) {
			g.Play(1);
			ExplodingPlant flower = Cave.Put("Enemies/Exploding Flower", 16.5f, -16.4f).GetComponent<ExplodingPlant>();
			g.Do("wait 1");
			// The blast costs the player 0.3 of his hp.
			Assert.Equal(0.7f, g.player.hp, 3);
			Assert.Equal(0f, flower.hp);
			Assert.False(flower.collider_2d.enabled);
			Assert.Contains(Cave.Cash(g), new int[] { 6002, 6004 });
		}
	}

	[Fact]
	public void ACorpseInLavaMeltsAway() {
		using (Game g = new Game(1)) {
			g.Play(1);
			Cave.Put("Blocks/Lava", 21f, -16.9f);
			Frog frog = Cave.Put("Enemies/Frog", 21f, -16.4f).GetComponent<Frog>();
			// alive it stays
			g.Do("wait 1");
			Assert.Equal(1f, frog.sprite_renderer.color.a);
			g.Do("mouse 1920 540", "hold Fire", "wait 1.2", "release Fire", "wait 2");
			Assert.Equal(0f, frog.hp);
			Assert.Equal(0f, frog.sprite_renderer.color.a, 2);
		}
	}

	[Fact]
	public void TheMoleRisesUnhurtHurtsThePlayerInReachDropsStalactitesAndDiesForGoldAndDiamonds() {
		// job 15
		using (Game g = new Game(1)) {
			PlayerPrefs.SetInt("blaster", 3);
			g.Play(1);
			// aim straight up: the camera settles over the player
			g.Do("mouse 960 1080", "wait 1");
			Mole mole = Cave.Put("Enemies/Mole", 16.5f, -14.5f).GetComponent<Mole>();
			g.Do("press Fire", "wait 0.3");
			Assert.False(mole.ready);
			// A shot before the mole is ready does no damage: hp is still 50.
			Assert.Equal(50f, mole.hp);
			g.Do("wait 2");
			Assert.True(mole.ready);
			Assert.True(g.player.hp < 0.9f);
			g.Do("hold Fire", "wait 4");
			Assert.NotEmpty(Cave.Named("Falling Stalag"));
			g.Do("wait 2", "release Fire", "wait 1");
			Assert.True(mole.death);
			// 10 to 19 gold and 3 to 5 diamonds
			Assert.InRange(Cave.Cash(g) - 6000, 50, 88);
		}
	}
}
