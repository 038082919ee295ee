// The "game" scene, which Unity keeps as a scene file: the camera with MainCam, the Player and every object their scripts link.
using System;
using System.Collections.Generic;
using UnityEngine;
using PixelArtRotation;
using UnityStandardAssets.ImageEffects;
using static Prefabs;

public static class GameScene {
	// Pool sizes: enough for a busy moment (a mole fight, a launcher blast over gold blocks, a long blaster burst).
	const int GoldDrops = 80, DiamondDrops = 40, Chops = 64, Bloods = 24, Projectiles = 100, Stalags = 150;
	const int BlasterBullets = 80, LauncherBullets = 12, SoloshotBullets = 36;
	const int ReloadFrames = 4, SplosionFrames = 8;

	static List<GameObject> roots;

	public static void Build() {
		roots = new List<GameObject>();

		// Camera
		GameObject cam_go = Root("Main Camera", new Vector3(0f, 0f, -10f));
		cam_go.tag = "MainCamera";
		Camera cam = cam_go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 5.4f;
		MainCam mc = cam_go.AddComponent<MainCam>();
		mc.bloom = cam_go.AddComponent<BloomOptimized>();
		mc.vignette = cam_go.AddComponent<VignetteAndChromaticAberration>();
		mc.music_source = Child(cam_go, "Music", Vector3.zero).AddComponent<AudioSource>();
		GameObject menu_sounds = Child(cam_go, "Menu Sounds", Vector3.zero);
		mc.menu_scroll_sound = menu_sounds.AddComponent<AudioSource>();
		mc.menu_click_sound = menu_sounds.AddComponent<AudioSource>();
		mc.menu_buy_sound = menu_sounds.AddComponent<AudioSource>();
		mc.multi_kill_source = menu_sounds.AddComponent<AudioSource>();
		menu_sounds.AddComponent<SoundVolume>();
		// Starts black; MainCam.Start fades it out and CheckForLoad darkens it near the edges.
		GameObject fade = Child(cam_go, "Black Fade", new Vector3(0f, 0f, 1f));
		fade.transform.localScale = new Vector3(30f, 18f, 1f);
		fade.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 1f);
		mc.black_fade = fade;

		// Player
		Player p = BuildPlayer();
		Transform player_t = p.transform;
		mc.player_transform = player_t;

		// GPS overlay: rides over the player; Player fades it with iTween, BadgerRotation turns the pointer home.
		GameObject gps = Root("GPS", new Vector3(0f, 0f, -7f));
		gps.AddComponent<FollowTransform3>().follow_vec3 = player_t;
		gps.AddComponent<SpriteRenderer>();
		GameObject pointer = Child(gps, "GPS Pointer", Vector3.zero);
		pointer.AddComponent<SpriteRenderer>();
		mc.badger_rot_script = pointer.AddComponent<BadgerRotation>();
		p.badger_gps_go = gps;

		GameObject light = Root("Player Light", new Vector3(0f, 0f, -10f));
		light.AddComponent<Light>();
		mc.player_light_pos = light.transform;

		GameObject floor = Root("Floor", new Vector3(45f, -45f, 1f));
		floor.transform.localScale = new Vector3(100f, 100f, 1f);
		mc.floor_sr = floor.AddComponent<SpriteRenderer>();

		GameObject crosshair = Root("Long Shot Crosshair", new Vector3(0f, 0f, -5f));
		mc.longshot_crosshair_pos = crosshair.transform;
		mc.longshot_crosshair_sprite = crosshair.AddComponent<SpriteRenderer>();
		mc.longshot_crosshair_sprite.enabled = false;

		// Bullet borders just outside the level: top and left stay, MainCam moves bottom and right to the level's size.
		Border(new Vector3(45f, 2.4f, 0f), new Vector2(200f, 2f));
		Border(new Vector3(-2.4f, -45f, 0f), new Vector2(2f, 200f));
		mc.bottom_bullet_border = Border(new Vector3(45f, -100f, 0f), new Vector2(200f, 2f));
		mc.right_bullet_border = Border(new Vector3(100f, -45f, 0f), new Vector2(2f, 200f));

		// MainCam's pools: children start active (GetComponentsInChildren skips inactive ones); MainCam.Start turns them off.
		mc.gold_drop_pool_parent = Pool("Gold Drops", GoldDrops, delegate(GameObject g) {
			g.name = "Gold Drop";
			GoldDrop d = g.AddComponent<GoldDrop>();
			d.sprite_renderer = g.AddComponent<SpriteRenderer>();
			d.lit = g.AddComponent<Light>();
			d.player_transform = player_t;
			d.player_script = p;
		});
		mc.diamond_drop_pool_parent = Pool("Diamond Drops", DiamondDrops, delegate(GameObject g) {
			g.name = "Diamond Drop";
			DiamondDrop d = g.AddComponent<DiamondDrop>();
			d.sprite_renderer = g.AddComponent<SpriteRenderer>();
			d.lit = g.AddComponent<Light>();
			d.player_transform = player_t;
			d.player_script = p;
		});
		mc.chop_pool_parent = Pool("Chops", Chops, delegate(GameObject g) {
			g.name = "Chop";
			g.AddComponent<ParticleSystem>();
			g.AddComponent<Chop>();
		});
		mc.blood_pool_parent = Pool("Bloods", Bloods, delegate(GameObject g) {
			g.name = "Blood";
			g.AddComponent<ParticleSystem>();
			g.AddComponent<Blood>();
		});
		mc.projectile_pool_parent = Pool("Enemy Projectiles", Projectiles, delegate(GameObject g) {
			g.name = "Enemy Projectile";
			g.layer = Layers.Item;
			EnemyProjectile e = g.AddComponent<EnemyProjectile>();
			e.sr = g.AddComponent<SpriteRenderer>();
			e.rig_2d = g.AddComponent<Rigidbody2D>();
			e.coll_2d = Circle(g, 0.15f, true);
			e.fire_source = g.AddComponent<AudioSource>();
			e.collided_source = g.AddComponent<AudioSource>();
			g.AddComponent<SoundVolume>();
			e.player_script = p;
			e.player_point = player_t;
		});
		mc.stalag_pool_parent = Pool("Falling Stalags", Stalags, delegate(GameObject g) {
			g.name = "Falling Stalag";
			g.layer = Layers.Item;
			FallingStalag s = g.AddComponent<FallingStalag>();
			Circle(g, 0.7f, true);
			s.explode_source = g.AddComponent<AudioSource>();
			g.AddComponent<SoundVolume>();
			s.player_script = p;
			s.bottom_y = 0.25f;
			s.damage = 0.2f;
			s.push_force = 15f;
			// The sprite waits 14 units above where it lands, as OnDisable leaves it.
			s.stalag_sprite = Child(g, "Stalag Sprite", new Vector3(0f, 14f + s.bottom_y, 0f));
			s.stalag_sprite.AddComponent<SpriteRenderer>();
			s.stalag_shadow = Child(g, "Stalag Shadow", Vector3.zero);
			s.stalag_shadow.AddComponent<SpriteRenderer>();
			s.chop_ps = Child(g, "Stalag Chop", Vector3.zero);
			s.chop_ps.AddComponent<ParticleSystem>();
			s.chop_ps.SetActive(false);
		});

		// The Player's bullet pools: every child has a Bullet; Player.Start gathers and turns them off.
		// They sit at the scene root so flying bullets don't move with the player.
		p.blaster_bullet_pool = Pool("Blaster Bullets", BlasterBullets, delegate(GameObject g) {
			g.name = "Blaster Bullet";
			g.layer = Layers.Bullet;
			LaserBullet b = g.AddComponent<LaserBullet>();
			g.AddComponent<Bullet>();
			b.rig_2d = g.AddComponent<Rigidbody2D>();
			b.coll_2d = Circle(g, 0.15f, true);
			b.sr = g.AddComponent<SpriteRenderer>();
			b.pr = g.AddComponent<PixelRotation>();
			b.ps = g.AddComponent<ParticleSystem>();
			b.lit = g.AddComponent<Light>();
			b.blaster_collision_source = g.AddComponent<AudioSource>();
			g.AddComponent<SoundVolume>();
		});
		p.launcher_bullet_pool = Pool("Launcher Bullets", LauncherBullets, delegate(GameObject g) {
			g.name = "Launcher Bullet";
			g.layer = Layers.Bullet;
			LauncherBullet b = g.AddComponent<LauncherBullet>();
			g.AddComponent<Bullet>();
			b.rigidbody_2d = g.AddComponent<Rigidbody2D>();
			// Player turns the rocket's BoxCollider2D (the first in its children) to the aim.
			b.collider_2d = Box(g, 0.2f, 0.2f, true);
			b.sprite_renderer = g.AddComponent<SpriteRenderer>();
			b.pr = g.AddComponent<PixelRotation>();
			b.lit = g.AddComponent<Light>();
			b.smoke_ps = g.AddComponent<ParticleSystem>();
			b.splosion_source = g.AddComponent<AudioSource>();
			b.smoke_source = g.AddComponent<AudioSource>();
			g.AddComponent<SoundVolume>();
			b.anim_sprites1 = Art.Blanks("splosion1", SplosionFrames);
			b.anim_sprites2 = Art.Blanks("splosion2", SplosionFrames);
			b.anim_sprites3 = Art.Blanks("splosion3", SplosionFrames);
			// The blast area: its own body, so its overlaps are its own and not the rocket's.
			GameObject splosion = Child(g, "Splosion", Vector3.zero);
			splosion.layer = Layers.Weapon;
			splosion.AddComponent<Rigidbody2D>();
			b.trigger_2d = Circle(splosion, 1.5f, true);
			b.splode_script = splosion.AddComponent<LauncherSplosion>();
			b.splode_script.cam_script = mc;
			b.anim_renderer = splosion.AddComponent<SpriteRenderer>();
			b.anim_renderer.enabled = false;
			b.splosion_lit = splosion.AddComponent<Light>();
			b.splosion_lit.intensity = 0f;
			b.smoke_splosion_ps = splosion.AddComponent<ParticleSystem>();
		});
		p.soloshot_bullet_pool = Pool("Soloshot Bullets", SoloshotBullets, delegate(GameObject g) {
			g.name = "Soloshot Bullet";
			g.layer = Layers.Bullet;
			SoloshotBullet b = g.AddComponent<SoloshotBullet>();
			g.AddComponent<Bullet>();
			b.rig_2d = g.AddComponent<Rigidbody2D>();
			b.coll_2d = Circle(g, 0.15f, true);
			b.sr = g.AddComponent<SpriteRenderer>();
			b.pr = g.AddComponent<PixelRotation>();
			b.hit_source = g.AddComponent<AudioSource>();
			g.AddComponent<SoundVolume>();
		});

		foreach (GameObject r in roots)
			Art.Fill(r);
		// The step, wading and lava loops play all the time; Player mutes and unmutes them by volume.
		foreach (AudioSource a in new AudioSource[] { p.foot_steps_source, p.water_source, p.lava_source }) {
			a.loop = true;
			a.Play();
		}
		roots = null;
	}

	static Player BuildPlayer() {
		GameObject pl = Root("Player", new Vector3(0f, 0f, -1f));
		pl.tag = "Player";
		pl.AddComponent<Rigidbody2D>();
		// The solid collider sits at the feet: 0.6 x 0.4 fits a corridor one block (1.5) wide.
		Box(pl, 0.6f, 0.4f, false).offset = new Vector2(0f, -0.3f);
		Player p = pl.AddComponent<Player>();
		p.block_layer = 1 << Layers.Block;
		// Player.RecoverFall frees the weapon together with the movement.
		p.lock_weapon = true;
		p.weapon_local_pos = Vector3.zero;

		GameObject smithy = Child(pl, "Smithy", Vector3.zero);
		smithy.AddComponent<SpriteRenderer>();
		p.anim = smithy.AddComponent<Animator>();
		p.smithy_sprite_transform = smithy.transform;

		// The feet: enemies aim at them, Player measures walls and shoves from them and fades their shadow.
		GameObject feet = Child(pl, "Player Feet", new Vector3(0f, -0.3f, 0.01f));
		feet.tag = "Player Feet";
		feet.AddComponent<SpriteRenderer>();
		p.feet_transform = feet.transform;

		// What enemy projectiles hit. Its own body keeps its overlaps out of Player's trigger counts.
		GameObject hitbox = Child(pl, "Projectile Collider", Vector3.zero);
		hitbox.tag = "Projectile Collider";
		hitbox.AddComponent<Rigidbody2D>();
		Box(hitbox, 0.5f, 0.7f, true);

		p.dust_ps = Child(pl, "Dust", new Vector3(0f, -0.3f, 0f)).AddComponent<ParticleSystem>();
		p.splash_ps = Child(pl, "Splash", new Vector3(0f, -0.3f, 0f)).AddComponent<ParticleSystem>();
		p.fire_ps = Child(pl, "Fire", new Vector3(0f, -0.2f, 0f)).AddComponent<ParticleSystem>();
		p.smoke_ps = Child(pl, "Smoke", new Vector3(0f, 0f, 0f)).AddComponent<ParticleSystem>();

		GameObject sounds = Child(pl, "Sounds", Vector3.zero);
		p.blaster_fire_source = sounds.AddComponent<AudioSource>();
		p.force_gun_fire_source = sounds.AddComponent<AudioSource>();
		p.launcher_fire_source = sounds.AddComponent<AudioSource>();
		p.soloshot_fire_source = sounds.AddComponent<AudioSource>();
		p.pulse_rifle_fire_source = sounds.AddComponent<AudioSource>();
		p.weapon_switch_source = sounds.AddComponent<AudioSource>();
		p.hp_pickup_source = sounds.AddComponent<AudioSource>();
		p.ammo_pickup_source = sounds.AddComponent<AudioSource>();
		p.core_pickup_source = sounds.AddComponent<AudioSource>();
		p.gold_collect_source = sounds.AddComponent<AudioSource>();
		p.hurt_source = sounds.AddComponent<AudioSource>();
		p.fall_intro_source = sounds.AddComponent<AudioSource>();
		sounds.AddComponent<SoundVolume>();
		// Player sets these volumes itself, so no SoundVolume here.
		GameObject feet_sounds = Child(pl, "Feet Sounds", Vector3.zero);
		p.foot_steps_source = feet_sounds.AddComponent<AudioSource>();
		p.water_source = feet_sounds.AddComponent<AudioSource>();
		p.lava_source = feet_sounds.AddComponent<AudioSource>();

		// Player turns rotate_transform to the aim; the gamepad aim arrow follows a point on it.
		GameObject aim_rotate = Child(pl, "Aim Rotate", Vector3.zero);
		p.rotate_transform = aim_rotate.transform;
		GameObject aim_point = Child(aim_rotate, "Aim Point", new Vector3(1.2f, 0f, 0f));
		GameObject arrow = Child(pl, "Aim Arrow", new Vector3(1.2f, 0f, -0.1f));
		arrow.AddComponent<SpriteRenderer>();
		FollowTransform ft = arrow.AddComponent<FollowTransform>();
		ft.follow = aim_point.transform;
		ft.rotation = aim_rotate.transform;
		ft.pixel_rotation = arrow.AddComponent<PixelRotation>();
		arrow.SetActive(false);
		p.rotate_aim_go = arrow;

		// Weapons, in Player's index order. All start inactive: SelectWeapon turns on the current one after
		// InitWeapons has set each GunReloadAnim.play_time, which GunReloadAnim reads at its first enable.
		GameObject weapon = Child(pl, "Weapon", Vector3.zero);
		p.weapon_transform = weapon.transform;
		string[] names = { "Blaster", "Force Gun", "Launcher", "Soloshot", "Pulse Rifle" };
		p.weapons_go = new GameObject[5];
		p.weapons_sprite_transform = new Transform[5];
		p.weapons_muzzle = new Transform[5];
		p.weapons_muzzle_point = new Transform[5];
		p.weapons_rotate_script = new PixelRotation[5];
		GunReloadAnim[] anims = new GunReloadAnim[5];
		SpriteRenderer[] flashes = new SpriteRenderer[5];
		for (int i = 0; i < 5; i++) {
			GameObject w = Child(weapon, names[i], Vector3.zero);
			// The sprite is mirrored by Player when aiming left; the muzzle inside it takes the mirrored angle.
			GameObject sprite = Child(w, names[i] + " Sprite", Vector3.zero);
			SpriteRenderer sr = sprite.AddComponent<SpriteRenderer>();
			PixelRotation pr = sprite.AddComponent<PixelRotation>();
			GunReloadAnim ga = sprite.AddComponent<GunReloadAnim>();
			ga.anim = Art.Blanks(names[i] + " reload", ReloadFrames);
			ga.sprite_renderer = sr;
			ga.pixel_rotation = pr;
			GameObject muzzle = Child(sprite, "Muzzle", Vector3.zero);
			// Shots start 0.8 from the pivot, clear of the player's own colliders in every direction (also while wading).
			GameObject point = Child(muzzle, "Muzzle Point", new Vector3(0.8f, 0f, 0f));
			GameObject flash = Child(point, "Flash", new Vector3(0f, 0f, -0.01f));
			flashes[i] = flash.AddComponent<SpriteRenderer>();
			flashes[i].enabled = false;
			p.weapons_go[i] = w;
			p.weapons_sprite_transform[i] = sprite.transform;
			p.weapons_muzzle[i] = muzzle.transform;
			p.weapons_muzzle_point[i] = point.transform;
			p.weapons_rotate_script[i] = pr;
			anims[i] = ga;
			w.SetActive(false);
		}
		p.blaster_anim = anims[0];
		p.force_gun_anim = anims[1];
		p.launcher_anim = anims[2];
		p.soloshot_anim = anims[3];
		p.pulse_rifle_anim = anims[4];
		p.blaster_flash = flashes[0];
		p.force_gun_flash = flashes[1];
		p.launcher_flash = flashes[2];
		p.soloshot_flash = flashes[3];
		p.pulse_rifle_flash = flashes[4];
		p.weapon_sprite_transform = p.weapons_sprite_transform[0];
		p.weapon_muzzle = p.weapons_muzzle[0];
		p.weapon_muzzle_point = p.weapons_muzzle_point[0];

		// Force gun: Player turns the pivot to the aim; the round area sits 1.5 ahead of it and has its own body,
		// so what it overlaps reaches ForceGunCollider only.
		GameObject fg_pivot = Child(p.weapons_go[1], "Force Gun Pivot", Vector3.zero);
		p.force_gun_collider_transform = fg_pivot.transform;
		GameObject fg_area = Child(fg_pivot, "Force Gun Area", new Vector3(1.5f, 0f, 0f));
		fg_area.AddComponent<Rigidbody2D>();
		Circle(fg_area, 1.5f, true);
		p.force_gun_collider_script = fg_area.AddComponent<ForceGunCollider>();

		// Pulse rifle: the ray's box starts at the pivot and runs 6 along its x (PulseRifleCollider lengthens it
		// for levels 2 and 3); the beam sprite is placed at the beam point when fired and shown for 0.1 s.
		GameObject pr_area = Child(p.weapons_go[4], "Pulse Rifle Area", Vector3.zero);
		pr_area.AddComponent<Rigidbody2D>();
		PulseRifleCollider prc = pr_area.AddComponent<PulseRifleCollider>();
		prc.box_2d = Box(pr_area, 6f, 0.3425f, true);
		prc.box_2d.offset = new Vector2(3f, 0f);
		p.pulse_rifle_collider_transform = pr_area.transform;
		p.pulse_rifle_collider_script = prc;
		p.pulse_rifle_beam_point = Child(pr_area, "Beam Point", Vector3.zero).transform;
		GameObject ray = Child(p.weapons_go[4], "Pulse Ray", new Vector3(0f, 0f, -0.01f));
		prc.sr = ray.AddComponent<SpriteRenderer>();
		prc.sr.enabled = false;
		prc.pr = ray.AddComponent<PixelRotation>();
		p.pulse_ray_sprite_renderer = prc.sr;
		p.pulse_ray_transform = ray.transform;
		p.pulse_beam_rotate_script = prc.pr;

		SetLayer(pl, Layers.Player);
		hitbox.layer = Layers.PlayerHitbox;
		fg_area.layer = Layers.Weapon;
		pr_area.layer = Layers.Weapon;
		return p;
	}

	static GameObject Root(string name, Vector3 pos) {
		GameObject g = new GameObject(name);
		g.transform.position = pos;
		roots.Add(g);
		return g;
	}

	// A pool parent at the origin with count active children, each made by fill.
	static GameObject Pool(string name, int count, Action<GameObject> fill) {
		GameObject parent = Root(name, Vector3.zero);
		for (int i = 0; i < count; i++)
			fill(Child(parent, name, Vector3.zero));
		return parent;
	}

	static Transform Border(Vector3 pos, Vector2 size) {
		GameObject g = Root("Bullet Border", pos);
		g.tag = "Bullet Border";
		Box(g, size.x, size.y, true);
		return g.transform;
	}

	static void SetLayer(GameObject g, int layer) {
		g.layer = layer;
		for (int i = 0; i < g.transform.childCount; i++)
			SetLayer(g.transform.GetChild(i).gameObject, layer);
	}
}
