// The layers the scripts' raycast masks name and the project's layer collision matrix, which Unity keeps in the
// project's tag manager and 2D physics settings.
using UnityEngine;

public static class Layers {
	public const int Default = 0;		// chests, stalagmites, bullet borders
	public const int Block = 8;
	public const int Player = 9;		// the player's body
	public const int Enemy = 10;		// enemy roots with their hit trigger, the mole's body and hands
	public const int Bullet = 11;		// blaster bolts, tripleshot pellets, rockets
	public const int Item = 12;			// triggers shots fly through: pickups, merchant, water, lava, enemy projectiles, falling stalactites, the mole's wake circle
	public const int Table = 13;		// the weapon table's trigger
	public const int EnemyFeet = 14;
	public const int Weapon = 15;		// force gun area, pulse rifle area, the rocket's blast
	public const int PlayerHitbox = 16;	// the player's "Projectile Collider", apart from his body so the table meets him once

	// Shots meet only blocks, enemies and Default; the weapon areas don't meet the player, items or the table;
	// the table (which reacts to any collider) meets only the player's body.
	public static void Setup() {
		foreach (int l in new int[] { Bullet, Player, PlayerHitbox, Item, Table, EnemyFeet, Weapon })
			Physics2D.IgnoreLayerCollision(Bullet, l);
		foreach (int l in new int[] { Player, PlayerHitbox, Item, Table, Weapon })
			Physics2D.IgnoreLayerCollision(Weapon, l);
		for (int l = 0; l < 32; l++)
			if (l != Player) Physics2D.IgnoreLayerCollision(Table, l);
	}
}
