/*
 * Trigger area of a force gun that keeps lists of what is inside it and hits them all when Shoot
 * is called. Trigger enter and exit sort colliders by tag and component into lists for each type.
 * Enemy bodies and their "Enemy Feet" colliders go into separate lists, and feet are resolved
 * through the collider's parent. Shoot stores the direction and runs every pass: listed targets
 * whose collider is still enabled take damage and most are pushed, while feet entries only get
 * PushBackDead. Targets found disabled are collected in a del_ list and removed after the loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForceGunCollider : MonoBehaviour {
	private List<Block> blocks = new List<Block>();
	/// <summary>
	/// A List can't be changed inside its own foreach, so each pass collects removals in its del_
	/// list and removes them afterwards.
	/// </summary>
	private List<Block> del_blocks = new List<Block>();
	private List<Chest> chests = new List<Chest>();
	private List<Chest> del_chests = new List<Chest> ();
	private List<Stalagmite> stalag = new List<Stalagmite> ();
	private List<Stalagmite> del_stalag = new List<Stalagmite> ();
	private List<Bat> bats = new List<Bat> ();
	private List<Bat> del_bats = new List<Bat>();
	private List<Bat> dead_bats = new List<Bat> ();
	private List<Rat> rats = new List<Rat>();
	private List<Rat> del_rats = new List<Rat>();
	private List<Rat> dead_rats = new List<Rat> ();
	private List<OneEye> eyes = new List<OneEye>();
	private List<OneEye> del_eyes = new List<OneEye>();
	private List<OneEye> dead_eyes = new List<OneEye> ();
	private List<ExplodingPlant> explants = new List<ExplodingPlant>();
	private List<ExplodingPlant> del_explants = new List<ExplodingPlant>();
	private List<Frog> frogs = new List<Frog>();
	private List<Frog> del_frogs = new List<Frog>();
	private List<Frog> dead_frogs = new List<Frog> ();
	private List<Robot> robots = new List<Robot>();
	private List<Robot> del_robots = new List<Robot>();
	private List<Robot> dead_robots = new List<Robot> ();
	private List<Mole> moles = new List<Mole>();
	private List<Mole> del_moles = new List<Mole>();
	/// <summary>
	/// Rebuilt every shot so a mole listed more than once still takes only one hit.
	/// </summary>
	private List<Mole> single_moles = new List<Mole>();

	private Vector2 vel_dir;
	private float damage = 6;
	private float force = 3;


	void Awake()
	{
		// With force_gun = 2, damage is 6 + 4 = 10 and force is 3 + 2 = 5. GetInt returns 0 for a
		// missing key, which leaves 6 and 3.
		damage += PlayerPrefs.GetInt("force_gun") * 2;
		force += PlayerPrefs.GetInt("force_gun") * 1;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		switch (coll.tag) {
		case "Enemy":
			// Each check falls through to the next type when the component is missing or already
			// listed, so a repeated enter adds no duplicate.
			Bat im_bat = coll.GetComponent<Bat>();
			if (im_bat != null && !bats.Contains(im_bat)) {
				bats.Add(im_bat);
			} else {
				Rat im_rat = coll.GetComponent<Rat>();
				if (im_rat != null && !rats.Contains(im_rat)) {
					rats.Add(im_rat);
				} else {
					OneEye im_eye = coll.GetComponent<OneEye>();
					if (im_eye != null && !eyes.Contains(im_eye)) {
						eyes.Add(im_eye);
					} else {
						ExplodingPlant im_explant = coll.GetComponent<ExplodingPlant>();
						if (im_explant != null && !explants.Contains(im_explant)) {
							explants.Add(im_explant);
						} else {
							Frog im_frog = coll.GetComponent<Frog>();
							if (im_frog != null && !frogs.Contains(im_frog)) {
								frogs.Add(im_frog);
							} else {
								Robot im_robot = coll.GetComponent<Robot>();
								if (im_robot != null && !robots.Contains(im_robot)) {
									robots.Add(im_robot);
								}
							}
						}
					}
				}
			}
			break;
		case "Mole":
			// The Mole script sits on the parent of a "Mole" collider and on the grandparent of a
			// "Mole Hand" collider. These adds have no Contains check, so one mole can be listed
			// several times; each exit removes one entry.
			Mole im_mole = coll.gameObject.transform.parent.GetComponent<Mole>();
			if (im_mole != null) {
				moles.Add(im_mole);
			}
			break;
		case "Mole Hand":
			Mole im_mole2 = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
			if (im_mole2 != null) {
				moles.Add(im_mole2);
			}
			break;
		case "Enemy Feet":
			// Feet colliders sit on a child of the enemy, so the enemy script is read from the
			// parent.
			Bat im_bat2 = coll.gameObject.transform.parent.GetComponent<Bat>();
			if (im_bat2 != null && !dead_bats.Contains(im_bat2)) {
				dead_bats.Add(im_bat2);
			} else {
				Rat im_rat2 = coll.gameObject.transform.parent.GetComponent<Rat>();
				if (im_rat2 != null && !dead_rats.Contains(im_rat2)) {
					dead_rats.Add(im_rat2);
				} else {
					OneEye im_eye2 = coll.gameObject.transform.parent.GetComponent<OneEye>();
					if (im_eye2 != null && !dead_eyes.Contains(im_eye2)) {
						dead_eyes.Add(im_eye2);
					} else {
						Frog im_frog2 = coll.gameObject.transform.parent.GetComponent<Frog>();
						if (im_frog2 != null && !dead_frogs.Contains(im_frog2)) {
							dead_frogs.Add(im_frog2);
						} else {
							Robot im_robot2 = coll.gameObject.transform.parent.GetComponent<Robot>();
							if (im_robot2 != null && !dead_robots.Contains(im_robot2)) {
								dead_robots.Add(im_robot2);
							}
						}
					}
				}
			}
			break;
		case "Block":
			Block im_block = coll.GetComponent<Block>();
			if (!blocks.Contains (im_block)) {
				blocks.Add (im_block);
			}
			break;
		case "Chest":
			Chest im_chest = coll.GetComponent<Chest>();
			if (!chests.Contains (im_chest)) {
				chests.Add (im_chest);
			}
			break;
		case "Stalag":
			Stalagmite im_stalag = coll.GetComponent<Stalagmite>();
			if (!stalag.Contains (im_stalag)) {
				stalag.Add (im_stalag);
			}
			break;
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		switch (coll.tag) {
		case "Enemy":
			Bat im_bat = coll.GetComponent<Bat>();
			// Exit checks types in the same order as enter, so it removes from the list the object
			// was added to.
			if (im_bat != null) {
				bats.Remove(im_bat);
			} else {
				Rat im_rat = coll.GetComponent<Rat>();
				if (im_rat != null) {
					rats.Remove(im_rat);
				} else {
					OneEye im_eye = coll.GetComponent<OneEye>();
					if (im_eye != null) {
						eyes.Remove(im_eye);
					} else {
						ExplodingPlant im_explant = coll.GetComponent<ExplodingPlant>();
						if (im_explant != null) {
							explants.Remove(im_explant);
						} else {
							Frog im_frog = coll.GetComponent<Frog>();
							if (im_frog != null) {
								frogs.Remove(im_frog);
							} else {
								Robot im_robot = coll.GetComponent<Robot>();
								if (im_robot != null) {
									robots.Remove(im_robot);
								}
							}
						}
					}
				}
			}
			break;
		case "Mole":
			Mole im_mole = coll.gameObject.transform.parent.GetComponent<Mole>();
			if (im_mole != null) {
				moles.Remove(im_mole);
			}
			break;
		case "Mole Hand":
			Mole im_mole2 = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
			if (im_mole2 != null) {
				moles.Remove(im_mole2);
			}
			break;
		case "Enemy Feet":
			Bat im_bat2 = coll.gameObject.transform.parent.GetComponent<Bat>();
			if (im_bat2 != null) {
				dead_bats.Remove(im_bat2);
			} else {
				Rat im_rat2 = coll.gameObject.transform.parent.GetComponent<Rat>();
				if (im_rat2 != null) {
					dead_rats.Remove(im_rat2);
				} else {
					OneEye im_eye2 = coll.gameObject.transform.parent.GetComponent<OneEye>();
					if (im_eye2 != null) {
						dead_eyes.Remove(im_eye2);
					} else {
						Frog im_frog2 = coll.gameObject.transform.parent.GetComponent<Frog>();
						if (im_frog2 != null) {
							dead_frogs.Remove(im_frog2);
						} else {
							Robot im_robot2 = coll.gameObject.transform.parent.GetComponent<Robot>();
							if (im_robot2 != null) {
								dead_robots.Remove(im_robot2);
							}
						}
					}
				}
			}
			break;
		case "Block":
			// List.Remove returns false rather than throwing when the item isn't listed.
			blocks.Remove (coll.GetComponent<Block> ());
			break;
		case "Chest":
			chests.Remove (coll.GetComponent<Chest> ());
			break;
		case "Stalag":
			stalag.Remove (coll.GetComponent<Stalagmite> ());
			break;
		}
	}

	public void Shoot(Vector2 dir)
	{
		vel_dir = dir;

		// Blocks, chests and stalagmites go first. For each enemy type, the feet pass runs before
		// the body pass.
		ShootBlocks();
		ShootChests ();
		ShootStalags ();
		ShootDeadBats();
		ShootBats();
		ShootDeadRats();
		ShootRats();
		ShootDeadEyes();
		ShootEyes();
		ShootExplants();
		ShootDeadFrogs();
		ShootFrogs();
		ShootDeadRobots();
		ShootRobots();
		ShootMoles ();
	}

	void ShootBats()
	{
		foreach (Bat i in bats) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.DamageHP(damage);
				// Push strength scales by type: bats 20, eyes 14, rats 10, frogs 2, robots 1. At
				// base force 3, a bat is pushed with 60.
				i.PushBack(vel_dir, force * 20);
			}
			else
			{
				// A disabled collider drops the bat from the list without damaging it.
				del_bats.Add(i);
			}
		}

		foreach (Bat j in del_bats) {
			bats.Remove(j);
		}

		// A fresh list clears the deferred removals before the next shot.
		del_bats = new List<Bat>();
	}
	
	void ShootDeadBats()
	{
		foreach (Bat i in dead_bats) {
			// Feet entries are pushed with PushBackDead at the same strength as live bats, and are
			// never damaged here.
			i.PushBackDead(vel_dir, force * 20);
		}
	}

	void ShootRats()
	{
		foreach (Rat i in rats) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.DamageHP(damage);
				i.PushBack(vel_dir, force * 10);
			}
			else
			{
				del_rats.Add(i);
			}
		}
		
		foreach (Rat j in del_rats) {
			rats.Remove(j);
		}
		
		del_rats = new List<Rat>();
	}
	
	void ShootDeadRats()
	{
		foreach (Rat i in dead_rats) {
			i.PushBackDead(vel_dir, force * 10);
		}
	}

	void ShootEyes()
	{
		foreach (OneEye i in eyes) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.DamageHP(damage);
				i.PushBack(vel_dir, force * 14);
			}
			else
			{
				del_eyes.Add(i);
			}
		}
		
		foreach (OneEye j in del_eyes) {
			eyes.Remove(j);
		}
		
		del_eyes = new List<OneEye>();
	}
	
	void ShootDeadEyes()
	{
		foreach (OneEye i in dead_eyes) {
			i.PushBackDead(vel_dir, force * 14);
		}
	}

	void ShootExplants()
	{
		foreach (ExplodingPlant i in explants) {
			// Exploding plants only take damage; the force gun never pushes them.
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.DamageHP(damage);
			}
			else
			{
				del_explants.Add(i);
			}
		}
		
		foreach (ExplodingPlant j in del_explants) {
			explants.Remove(j);
		}
		
		del_explants = new List<ExplodingPlant>();
	}
	
	void ShootFrogs()
	{
		foreach (Frog i in frogs) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.DamageHP(damage);
				i.PushBack(vel_dir, force * 2);
			}
			else
			{
				del_frogs.Add(i);
			}
		}
		
		foreach (Frog j in del_frogs) {
			frogs.Remove(j);
		}
		
		del_frogs = new List<Frog>();
	}
	
	void ShootDeadFrogs()
	{
		foreach (Frog i in dead_frogs) {
			i.PushBackDead(vel_dir, force * 2);
		}
	}

	void ShootRobots()
	{
		foreach (Robot i in robots) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.DamageHP(damage);
				i.PushBack(vel_dir, force * 1);
			}
			else
			{
				del_robots.Add(i);
			}
		}
		
		foreach (Robot j in del_robots) {
			robots.Remove(j);
		}
		
		del_robots = new List<Robot>();
	}
	
	void ShootDeadRobots()
	{
		foreach (Robot i in dead_robots) {
			i.PushBackDead(vel_dir, force * 1);
		}
	}

	void ShootMoles()
	{
		single_moles = new List<Mole> ();
		foreach (Mole i in moles) {
			// Damage lands only on moles that are ready and not dead. Moles that aren't ready stay
			// listed for later shots, and dead ones are removed.
			if(i.ready && !i.death && !single_moles.Contains(i))
			{
				single_moles.Add(i);
				i.DamageHP(damage);
			}
			else if(i.death)
			{
				del_moles.Add(i);
			}
		}
		
		foreach (Mole j in del_moles) {
			moles.Remove(j);
		}
		
		del_moles = new List<Mole>();
	}

	void ShootBlocks()
	{
		foreach (Block i in blocks) {
			// Blocks are checked by activeInHierarchy rather than collider state. They take a
			// third of the damage: 6 / 3 = 2 with no upgrade.
			if(i.gameObject.activeInHierarchy)
			{
				i.Damage (damage/3);
			}
			else
			{
				del_blocks.Add (i);
			}
		}
		
		foreach (Block j in del_blocks) {
			blocks.Remove (j);
		}
		
		del_blocks = new List<Block>();
	}
	
	void ShootChests()
	{
		foreach (Chest i in chests) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				// Chests and stalagmites get a hit with no amount, so the gun's damage level
				// doesn't affect them.
				i.Damage ();
			}
			else
			{
				del_chests.Add (i);
			}
		}
		
		foreach (Chest j in del_chests) {
			chests.Remove (j);
		}
		
		del_chests = new List<Chest>();
	}
	
	void ShootStalags()
	{
		foreach (Stalagmite i in stalag) {
			if(i.gameObject.GetComponent<Collider2D>().enabled)
			{
				i.Damage ();
			}
			else
			{
				del_stalag.Add (i);
			}
		}
		
		foreach (Stalagmite j in del_stalag) {
			stalag.Remove (j);
		}
		
		del_stalag = new List<Stalagmite>();
	}
}
