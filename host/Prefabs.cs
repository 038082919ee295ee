// The prefabs and music that MainCam loads from Resources (Blocks/, Items/, Enemies/, Music/), built in code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers one builder per resource path with Engine.RegisterPrefab, plus eight music clips with
/// Engine.RegisterAsset. Each builder makes a GameObject hierarchy for a block, liquid, item or
/// enemy and fills the fields of its game script with the colliders, renderers, sounds and children
/// it has just created. Reg runs Art.Fill after each builder, so the builders only set what the
/// placeholders can't. The Child, Box and Circle helpers are shared with GameScene, and the layer
/// numbers come from Layers, whose collision matrix decides what each collider meets.
/// </summary>
public static class Prefabs {
	public static void Register() {
		// These four arrays are read in parallel by index and must keep the same length and order;
		// for example, i = 1 gives SoftRock, "soft_rock", 6 hp and a grey chop colour.
		string[] kinds = { "SoftGround", "SoftRock", "HardRock" };
		string[] types = { "soft_ground", "soft_rock", "hard_rock" };
		float[] hps = { 3f, 6f, 12f };
		Color[] chops = { new Color(0.45f, 0.3f, 0.2f), new Color(0.5f, 0.45f, 0.4f), new Color(0.3f, 0.3f, 0.35f) };
		for (int i = 0; i < 3; i++) {
			// Each value is copied into a loop-local variable before the lambdas capture it. The
			// lambdas run only when a prefab is built, and by then the shared i would be 3, past
			// the end of every array.
			string kind = kinds[i], type = types[i];
			float hp = hps[i];
			Color chop = chops[i];
			// Each rock kind yields three paths, for example "Blocks/SoftRock",
			// "Blocks/SoftRockGold" and "Blocks/SoftRockDiamond". The gold and diamond flags are
			// never both true.
			Reg("Blocks/" + kind, () => Block(kind, type, hp, chop, false, false));
			Reg("Blocks/" + kind + "Gold", () => Block(kind + "Gold", type, hp, chop, true, false));
			Reg("Blocks/" + kind + "Diamond", () => Block(kind + "Diamond", type, hp, chop, false, true));
		}
		// The tag doubles as the object's name, so these two prefabs differ only by tag.
		Reg("Blocks/Water", () => Liquid("Water"));
		Reg("Blocks/Lava", () => Liquid("Lava"));

		Reg("Items/Merchant", Merchant);
		Reg("Items/Bedroom", Bedroom);
		Reg("Items/Chest", Chest);
		Reg("Items/HP Pack", HPPack);
		// Five ammo colours but only four core colours, because there is no red core; each
		// iteration's colour is captured by its own lambda.
		foreach (string colour in new string[] { "Red", "Blue", "Yellow", "Purple", "Green" })
			Reg("Items/Ammo " + colour, () => Ammo(colour));
		foreach (string colour in new string[] { "Blue", "Yellow", "Purple", "Green" })
			Reg("Items/Core " + colour, () => Core(colour));
		// The name is copied for the same deferred-lambda reason as in the block loop; this gives
		// paths "Items/Stalagmite 1" to "Items/Stalagmite 3".
		for (int i = 1; i <= 3; i++) {
			string name = "Stalagmite " + i;
			Reg("Items/" + name, () => Stalagmite(name));
		}

		Reg("Enemies/Bat", Bat);
		Reg("Enemies/Rat", Rat);
		Reg("Enemies/Exploding Flower", ExplodingFlower);
		Reg("Enemies/Frog", Frog);
		Reg("Enemies/Robot", Robot);
		Reg("Enemies/Mole", Mole);
		Reg("Enemies/Eye", Eye);

		// The clips are registered directly rather than through Reg, so Art.Fill never touches
		// them. Their length is 90 + 10 × i seconds, from 100 for track 1 up to 170 for track 8.
		for (int i = 1; i <= 8; i++)
			Engine.RegisterAsset("Music/" + i, new AudioClip(i.ToString(), 90f + 10f * i));
	}

	// Registers a builder; every prefab gets its blank art once built.
	static void Reg(string path, Func<GameObject> build) {
		// The wrapper runs the builder first, so Art.Fill only reaches the public fields that are
		// still null and the renderers and sources left empty.
		Engine.RegisterPrefab(path, () => {
			GameObject root = build();
			Art.Fill(root);
			return root;
		});
	}

	// ---- small shared parts (GameScene builds with them too) ----

	internal static GameObject Child(GameObject parent, string name, Vector3 local_pos) {
		GameObject go = new GameObject(name);
		// Passing false parents the object without keeping its world position, so the local
		// position set next is measured from the parent.
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = local_pos;
		return go;
	}

	/// <summary>
	/// A flat variant for 2D layouts; z stays 0.
	/// </summary>
	internal static GameObject Child(GameObject parent, string name, float x, float y) {
		return Child(parent, name, new Vector3(x, y, 0f));
	}

	static GameObject Tagged(string name, string tag) {
		GameObject go = new GameObject(name);
		go.tag = tag;
		return go;
	}

	/// <summary>
	/// The size is in local units before any scale; a trigger reports overlaps without pushing
	/// bodies apart.
	/// </summary>
	internal static BoxCollider2D Box(GameObject go, float w, float h, bool trigger) {
		BoxCollider2D b = go.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h);
		b.isTrigger = trigger;
		return b;
	}

	internal static CircleCollider2D Circle(GameObject go, float r, bool trigger) {
		CircleCollider2D c = go.AddComponent<CircleCollider2D>();
		c.radius = r;
		c.isTrigger = trigger;
		return c;
	}

	// A looping sprite animation on go.
	static SimpleAnimation Anim(GameObject go, int frames, float frame_time) {
		// The existing SpriteRenderer is reused when there is one. Prompt adds and disables its
		// renderer before calling Anim, so the animation drives that hidden renderer instead of
		// adding a second one.
		SimpleAnimation a = go.AddComponent<SimpleAnimation>();
		a.sprite_renderer = go.GetComponent<SpriteRenderer>();
		if (a.sprite_renderer == null) a.sprite_renderer = go.AddComponent<SpriteRenderer>();
		// The frames are named after the object, so each animation's blank frames can be told
		// apart.
		a.frames = Art.Blanks(go.name, frames);
		a.frame_time = frame_time;
		return a;
	}

	// A button prompt over an item, hidden until the player is near; swaps to the gamepad button in gamepad mode.
	static GameObject Prompt(GameObject parent, string name) {
		// The prompt floats 0.9 above the item's pivot.
		GameObject go = Child(parent, name, 0f, 0.9f);
		go.AddComponent<SpriteRenderer>().enabled = false;
		Anim(go, 2, 0.4f);
		go.AddComponent<GamepadReplace>();
		return go;
	}

	// An inactive particle effect that a script switches on.
	static GameObject Particles(GameObject parent, string name) {
		GameObject go = Child(parent, name, 0f, 0f);
		go.AddComponent<ParticleSystem>();
		// The object is turned off after the ParticleSystem is added, so nothing plays until a
		// script activates it.
		go.SetActive(false);
		return go;
	}

	// ---- blocks ----

	static GameObject Block(string name, string type, float hp, Color chop, bool gold, bool diamond) {
		// A solid 1.5 × 1.5 box on the Block layer, the layer that the enemies' block_layer masks
		// and the player's mask name.
		GameObject go = Tagged(name, "Block");
		go.layer = Layers.Block;
		go.AddComponent<SpriteRenderer>();
		Box(go, 1.5f, 1.5f, false);
		Block b = go.AddComponent<global::Block>();
		b.hp = hp;
		b.block_type = type;
		b.gold = gold;
		b.diamond = diamond;
		b.chop_color = chop;
		return go;
	}

	/// <summary>
	/// A trigger on the Item layer, so the player walks into it and shots fly through it, as
	/// Layers.Setup keeps Bullet away from Item.
	/// </summary>
	static GameObject Liquid(string tag) {
		GameObject go = Tagged(tag, tag);
		go.layer = Layers.Item;
		go.AddComponent<SpriteRenderer>();
		Box(go, 1.5f, 1.5f, true);
		return go;
	}

	// ---- items ----

	// The merchant: a trigger that lets the player switch weapons, his animated sprite, the "E Button" prompt,
	// and the weapon table whose own trigger opens the shop.
	static GameObject Merchant() {
		GameObject go = Tagged("Merchant", "Merchant");
		go.layer = Layers.Item;
		// The 4 × 3 trigger covers the whole stall, much wider than the table below it.
		Box(go, 4f, 3f, true);
		GameObject body = Child(go, "Merchant Sprite", 0f, 0f);
		Anim(body, 4, 0.2f);
		Prompt(go, "E Button");

		GameObject table = Child(go, "Weapon Table", -0.9f, -0.9f);
		// The Table layer meets only the Player layer, so only the player's body sets off this
		// trigger and his projectile hitbox never does.
		table.layer = Layers.Table;
		table.AddComponent<SpriteRenderer>();
		Box(table, 2f, 1.2f, true);
		GameObject btn = Child(table, "Table Button", 0f, 0.9f);
		SpriteRenderer btn_sr = btn.AddComponent<SpriteRenderer>();
		btn_sr.enabled = false;
		// The button sprite starts hidden; WeaponTable gets it through btn_sr.
		table.AddComponent<WeaponTable>().btn_sr = btn_sr;
		return go;
	}

	static GameObject Bedroom() {
		// Decoration only: a sprite with no collider or script.
		GameObject go = new GameObject("Bedroom");
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static GameObject Chest() {
		GameObject go = Tagged("Chest", "Chest");
		Chest c = go.AddComponent<global::Chest>();
		// The chest keeps the Default layer and a solid box, so bullets, which meet Default, stop
		// on it.
		Box(go, 1f, 0.8f, false);
		c.sr = go.AddComponent<SpriteRenderer>();
		c.ps_go = Particles(go, "Chest Particles");
		c.ps_burst_go = Particles(go, "Chest Burst");
		return go;
	}

	// HP pack: the player lights the sprite of its first SimpleAnimation child, the prompt.
	static GameObject HPPack() {
		GameObject go = Tagged("HP Pack", "HP Pack");
		go.layer = Layers.Item;
		go.AddComponent<SpriteRenderer>();
		Box(go, 0.8f, 0.8f, true);
		Prompt(go, "HP Prompt");
		return go;
	}

	// Ammo pack: the player lights its third SpriteRenderer (pack, shadow, prompt).
	static GameObject Ammo(string colour) {
		// The order of these calls makes the pack's own renderer first, the shadow second and the
		// prompt third. Reordering them changes which renderer the player lights.
		GameObject go = Tagged("Ammo " + colour, "Ammo " + colour);
		go.layer = Layers.Item;
		go.AddComponent<SpriteRenderer>();
		Box(go, 0.8f, 0.8f, true);
		Child(go, "Shadow", 0f, -0.2f).AddComponent<SpriteRenderer>();
		Prompt(go, "Ammo Prompt");
		return go;
	}

	static GameObject Core(string colour) {
		GameObject go = Tagged("Core " + colour, "Core " + colour);
		go.layer = Layers.Item;
		// Anim finds no SpriteRenderer here, so it adds the one the core is drawn with.
		Anim(go, 4, 0.15f);
		Circle(go, 0.4f, true);
		return go;
	}

	static GameObject Stalagmite(string name) {
		// All three stalagmite variants share the "Stalag" tag and differ only in name. They sit
		// on Default behind a solid box, so shots hit them.
		GameObject go = Tagged(name, "Stalag");
		Stalagmite s = go.AddComponent<global::Stalagmite>();
		s.sr = go.AddComponent<SpriteRenderer>();
		s.coll_2d = Box(go, 0.8f, 0.8f, false);
		s.explode_source = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
		go.AddComponent<RandomXFlip>();
		s.ps_go = Particles(go, "Stalag Particles");
		return go;
	}

	// ---- enemies ----

	// The parts every walking or flying enemy shares: the root tagged "Enemy" with its hit trigger (its first Collider2D,
	// switched off on death) and rigidbody, the body sprite kept in depth by its feet, and the feet tagged "Enemy Feet"
	// whose collider is a trigger while alive and solid when shoved or dead, and which melt the corpse in water or lava.
	class Parts {
		public GameObject root;
		/// <summary>
		/// The root's hit trigger, the first Collider2D on the root.
		/// </summary>
		public Collider2D hit;
		public Rigidbody2D body;
		public SpriteRenderer sprite;
		public SpriteRenderer bite;
		public Transform feet;
		/// <summary>
		/// The feet circle; MeltOnLava holds it through coll_2d.
		/// </summary>
		public Collider2D feet_coll;
		public MeltOnLava melt;
	}

	/// <summary>
	/// kill_on_lava is passed straight to MeltOnLava. Frog and Robot pass true; Bat, Rat and Eye
	/// pass false.
	/// </summary>
	static Parts Enemy(string name, bool kill_on_lava) {
		Parts p = new Parts();
		p.root = Tagged(name, "Enemy");
		p.root.layer = Layers.Enemy;
		p.hit = Circle(p.root, 0.45f, true);
		// The hit circle is raised 0.25 to sit on the body sprite. With the root at y = 0, the hit
		// centre is at 0.25 and the feet centre is at −0.25, with radius 0.25.
		p.hit.offset = new Vector2(0f, 0.25f);
		p.body = p.root.AddComponent<Rigidbody2D>();

		GameObject feet = Child(p.root, name + " Feet", 0f, -0.25f);
		feet.tag = "Enemy Feet";
		// EnemyFeet is a layer that Bullet ignores, so shots only register on the raised hit
		// circle.
		feet.layer = Layers.EnemyFeet;
		p.feet = feet.transform;
		p.feet_coll = Circle(feet, 0.25f, true);
		p.melt = feet.AddComponent<MeltOnLava>();
		p.melt.prnt = p.root;
		p.melt.ri_2d = p.body;
		p.melt.coll_2d = p.feet_coll;
		p.melt.kill_on_lava = kill_on_lava;

		GameObject sprite = Child(p.root, name + " Body", 0f, 0.25f);
		p.sprite = sprite.AddComponent<SpriteRenderer>();
		sprite.AddComponent<ZOnFoot>().feet = p.feet;

		// The bite sprite sits 0.3 to the right and starts hidden. Frog and Robot never link it,
		// so for them it just stays disabled.
		GameObject bite = Child(p.root, name + " Bite", 0.3f, 0f);
		p.bite = bite.AddComponent<SpriteRenderer>();
		p.bite.enabled = false;
		return p;
	}

	static GameObject Bat() {
		Parts p = Enemy("Bat", false);
		Bat b = p.root.AddComponent<global::Bat>();
		b.melt_script = p.melt;
		b.sprite_renderer = p.sprite;
		b.bite_sprite_renderer = p.bite;
		b.true_collider_2d = p.feet_coll;
		b.collider_2d = p.hit;
		b.rigidbody_2d = p.body;
		b.feet_pos = p.feet;
		// The block mask is passed as a bit mask: 1 shifted by the layer number, here 1 << 8.
		b.layers = 1 << Layers.Block;
		b.move_anim = Art.Blanks("bat_move", 4);
		b.hurt_anim = Art.Blanks("bat_hurt", 2);
		b.death_anim = Art.Blanks("bat_death", 4);
		b.move_rate = 0.08f;
		b.hurt_rate = 0.08f;
		b.death_rate = 0.12f;
		b.hp = 2f;
		return p.root;
	}

	static GameObject Rat() {
		Parts p = Enemy("Rat", false);
		Rat r = p.root.AddComponent<global::Rat>();
		r.melt_script = p.melt;
		r.sprite_renderer = p.sprite;
		r.bite_sprite_renderer = p.bite;
		r.true_collider_2d = p.feet_coll;
		r.collider_2d = p.hit;
		r.rigidbody_2d = p.body;
		r.feet_pos = p.feet;
		r.layers = 1 << Layers.Block;
		r.move_anim = Art.Blanks("rat_move", 4);
		r.hurt_anim = Art.Blanks("rat_hurt", 2);
		r.death_anim = Art.Blanks("rat_death", 4);
		r.move_rate = 0.1f;
		r.hurt_rate = 0.08f;
		r.death_rate = 0.12f;
		r.hp = 3f;
		return p.root;
	}

	static GameObject Frog() {
		Parts p = Enemy("Frog", true);
		Frog f = p.root.AddComponent<global::Frog>();
		f.melt_script = p.melt;
		f.sprite_renderer = p.sprite;
		f.true_collider_2d = p.feet_coll;
		f.collider_2d = p.hit;
		f.rigidbody_2d = p.body;
		f.feet_pos = p.feet;
		f.layers = 1 << Layers.Block;
		f.atk_sprites = Art.Blanks("frog_attack", 3);
		f.move_anim = Art.Blanks("frog_move", 4);
		f.death_anim = Art.Blanks("frog_death", 4);
		f.move_rate = 0.15f;
		f.death_rate = 0.12f;
		f.hp = 4f;
		return p.root;
	}

	static GameObject Robot() {
		Parts p = Enemy("Robot", true);
		Robot r = p.root.AddComponent<global::Robot>();
		r.melt_script = p.melt;
		r.sprite_renderer = p.sprite;
		r.true_collider_2d = p.feet_coll;
		r.collider_2d = p.hit;
		r.rigidbody_2d = p.body;
		r.feet_pos = p.feet;
		r.layers = 1 << Layers.Block;
		r.atk_sprites = Art.Blanks("robot_attack", 3);
		r.move_anim = Art.Blanks("robot_move", 4);
		r.death_anim = Art.Blanks("robot_death", 4);
		r.move_rate = 0.15f;
		r.death_rate = 0.12f;
		r.hp = 6f;
		return p.root;
	}

	// The flower stands still: a hit trigger that the player sets off, its body and the explosion on top.
	static GameObject ExplodingFlower() {
		GameObject go = Tagged("Exploding Flower", "Enemy");
		go.layer = Layers.Enemy;
		// The flower has neither a rigidbody nor MeltOnLava; its only collider is the 0.45 trigger
		// created on the next lines.
		ExplodingPlant e = go.AddComponent<ExplodingPlant>();
		e.collider_2d = Circle(go, 0.45f, true);
		e.splosion = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
		// These feet have no collider; ZOnFoot reads only their transform.
		e.feet_pos = Child(go, "Exploding Flower Feet", 0f, -0.25f).transform;
		GameObject body = Child(go, "Exploding Flower Body", 0f, 0.25f);
		e.sprite_renderer = body.AddComponent<SpriteRenderer>();
		body.AddComponent<ZOnFoot>().feet = e.feet_pos;
		GameObject ex = Child(go, "Explosion", 0f, 0.25f);
		e.ex_sprite_renderer = ex.AddComponent<SpriteRenderer>();
		e.ex_sprite_renderer.enabled = false;
		e.ex_sprites = Art.Blanks("explosion", 5);
		e.ex_frame_time = 0.05f;
		e.move_anim = Art.Blanks("flower_move", 4);
		e.death_anim = Art.Blanks("flower_death", 4);
		e.move_rate = 0.15f;
		e.death_rate = 0.12f;
		e.hp = 2f;
		go.AddComponent<RandomXFlip>();
		return go;
	}

	// The eye: the shared parts plus the eye sprite drawn over the body.
	static GameObject Eye() {
		// hp is not set here, so OneEye keeps whatever value its own field gives it.
		Parts p = Enemy("Eye", false);
		OneEye e = p.root.AddComponent<OneEye>();
		e.melt_script = p.melt;
		e.sprite_renderer = p.sprite;
		e.bite_sprite_renderer = p.bite;
		e.true_collider_2d = p.feet_coll;
		e.collider_2d = p.hit;
		e.rigidbody_2d = p.body;
		e.feet_pos = p.feet;
		e.layers = 1 << Layers.Block;
		// The eye sits 0.3 above the root, just over the body sprite at 0.25, and gets its own
		// feet-based depth script.
		GameObject eye = Child(p.root, "Eye Ball", 0f, 0.3f);
		e.eye_sprite_renderer = eye.AddComponent<SpriteRenderer>();
		e.eye_script = eye.AddComponent<ZOnFootEye>();
		e.eye_script.feet = p.feet;
		e.move_anim = Art.Blanks("eye_move", 4);
		e.hurt_anim = Art.Blanks("eye_hurt", 2);
		e.death_anim = Art.Blanks("eye_death", 4);
		e.move_rate = 0.1f;
		e.hurt_rate = 0.08f;
		e.death_rate = 0.12f;
		return p.root;
	}

	// The mole: a trigger that wakes it when the player comes near, the body ("Mole") one level down, the fists
	// ("Mole Hand") two levels down, their shadows marking where they land, and effects switched on later.
	static GameObject Mole() {
		GameObject go = new GameObject("Mole");
		// The root is on the Item layer, so shots pass through the 2.5-radius wake circle and only
		// the body and hands on Enemy take hits.
		go.layer = Layers.Item;
		Mole m = go.AddComponent<global::Mole>();
		Circle(go, 2.5f, true);
		m.spawn_source = go.AddComponent<AudioSource>();
		m.fist_source = go.AddComponent<AudioSource>();
		m.death_source = go.AddComponent<AudioSource>();
		go.AddComponent<SoundVolume>();
		m.feet_pos = Child(go, "Mole Feet", 0f, -0.5f).transform;

		m.body = Child(go, "Mole Body", 0f, 0f);
		m.body.tag = "Mole";
		m.body.layer = Layers.Enemy;
		Box(m.body, 1.6f, 1.4f, true);
		m.simple_anim = Anim(m.body, 4, 0.15f);

		GameObject hands = Child(go, "Mole Hands", 0f, 0f);
		// The shadows are children of the root rather than of "Mole Hands", so moving the hands
		// leaves the shadows where they were. Each shadow starts at the same local point as its
		// hand, (±1.5, −1).
		m.left_hand_shadow = Child(go, "Left Hand Shadow", -1.5f, -1f);
		m.right_hand_shadow = Child(go, "Right Hand Shadow", 1.5f, -1f);
		m.left_hand = Child(hands, "Left Hand", -1.5f, -1f);
		m.right_hand = Child(hands, "Right Hand", 1.5f, -1f);
		foreach (GameObject h in new GameObject[] { m.left_hand, m.right_hand }) {
			h.tag = "Mole Hand";
			h.layer = Layers.Enemy;
			Box(h, 0.8f, 0.8f, true);
		}
		// Every shadow and hand gets a renderer, while the body already has one from Anim.
		foreach (GameObject s in new GameObject[] { m.left_hand_shadow, m.right_hand_shadow, m.left_hand, m.right_hand })
			s.AddComponent<SpriteRenderer>();

		// All three effects start inactive, through Particles.
		m.ground_particles = Particles(go, "Ground Particles");
		m.dust_particles = Particles(go, "Dust Particles");
		m.blood_go = Particles(go, "Mole Blood");
		return go;
	}
}
