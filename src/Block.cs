using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Breakable grid block; shows damage sprites at 75, 50 and 25 percent, and when broken clears its
/// grid cell and drops loot.
/// </summary>
public class Block : MonoBehaviour {
	//Different hp states for the block
	public Sprite hp_75;
	public Sprite hp_50;
	public Sprite hp_25;

	private SpriteRenderer sprite_renderer;
	private MainCam cam_script;

	public Sprite moss_sprite;

	//The current hp of the block
	public float hp;
	private float hp_max;

	//Used to determine if this block is gold
	public bool gold = false;
	public bool diamond = false;

	//Checks where in the big grid array this block is 
	private int[] grid_loc;

	private static Dictionary<string, int> br;
	private static Dictionary<string, int> bs;
	private static Dictionary<string, int> bt;

	public string block_type;

	//Different effects when the block is hit or destroyed
	public Color chop_color;

	void Start() {
		//Remember the starting hp and sometimes give plain blocks moss
		hp_max = hp;
		sprite_renderer = GetComponent<SpriteRenderer> ();
		cam_script = Camera.main.GetComponent<MainCam> ();

		// Integer range 0 to 9, so one plain block in ten gets moss.
		if (!gold && !diamond && Random.Range (0, 10) == 0) {
			sprite_renderer.sprite = moss_sprite;
		}
	}

	//Updates the sprite and hp if the block is hit (This occurs every time it is hit by the player)
	public void Damage(float dmg) {
		hp = Mathf.Max (0f, hp - dmg);
		if (hp == 0f) {
			cam_script.ThrowChop (transform.position, chop_color, 27);
			cam_script.destruction += 1;
			// GridPos must have been called before the block breaks, or grid_loc is null here.
			cam_script.EmptyGridBlock (grid_loc [0], grid_loc [1]);
			DestroyThis ();
		} else {
			// Checked lowest first, e.g. hp_max 100 and hp 40 gives hp_50; above 75 percent the
			// sprite is unchanged.
			if (hp <= (hp_max * 0.25f)) {
				sprite_renderer.sprite = hp_25;
			} else if (hp <= (hp_max * 0.5f)) {
				sprite_renderer.sprite = hp_50;
			} else if (hp <= (hp_max * 0.75f)) {
				sprite_renderer.sprite = hp_75;
			}
			// A block_type not listed throws no chips on a hit.
			switch (block_type) {
			case "soft_ground":
				cam_script.ThrowChop (transform.position, chop_color, 9);
				break;
			case "soft_rock":
				cam_script.ThrowChop (transform.position, chop_color, 6);
				break;
			case "hard_rock":
				cam_script.ThrowChop (transform.position, chop_color, 3);
				break;
			default:
				break;
			}
		}
	}

	//When the block is destroyed (This occurs only once)
	private void DestroyThis() {
		//If this block is gold/diamond, drop some number of gold/diamond
		if (gold) {
			int gold_amount = 0;
			switch (block_type) {
			case "soft_ground":
				// Max is left out: 3-4, 4-5 or 5-6 pieces; an unlisted type drops none.
				gold_amount = Random.Range (3, 5);
				break;
			case "soft_rock":
				gold_amount = Random.Range (4, 6);
				break;
			case "hard_rock":
				gold_amount = Random.Range (5, 7);
				break;
			default:
				break;
			}
			for (int i = 0; i < gold_amount; i++) {
				cam_script.DropGold (new Vector3 (transform.position.x + Random.Range (-0.6f, 0.6f), transform.position.y + Random.Range (-0.8f, 0.4f), -5f));
			}
		} else if (diamond) {
			int diamond_amount = 0;
			switch (block_type) {
			case "soft_ground":
				diamond_amount = Random.Range (3, 5);
				break;
			case "soft_rock":
				diamond_amount = Random.Range (4, 6);
				break;
			case "hard_rock":
				diamond_amount = Random.Range (5, 7);
				break;
			default:
				break;
			}
			for (int i = 0; i < diamond_amount; i++) {
				cam_script.DropDiamond (new Vector3 (transform.position.x + Random.Range (-0.6f, 0.6f), transform.position.y + Random.Range (-0.8f, 0.4f), -5f));
			}
		}
		gameObject.SetActive (false);
	}

	//Waits a few seconds. Not used for anything because DestroyThis uses gameObject.SetActive(false)
	private IEnumerator DisableAfter(float f) {
		yield return new WaitForSeconds (f);
	}

	//Used for blocks to find where it is on the grid array
	public void GridPos(int r, int c) {
		grid_loc = new int[2] {r, c};
	}
}
