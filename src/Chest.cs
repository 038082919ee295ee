/*
 * A breakable chest. Its first Damage call disables its collider, turns on its particle effects
 * and shows the cracked sprite, then spills a staggered shower of gold and diamonds through the
 * camera script.
 */
using UnityEngine;
using System.Collections;

public class Chest : MonoBehaviour {
	public SpriteRenderer sr;
	public Sprite crack_sprite;

	private MainCam cam_script;

	private Collider2D coll_2d;

	public GameObject ps_go;
	public GameObject ps_burst_go;

	// Use this for initialization
	void Start () {
		cam_script = Camera.main.gameObject.GetComponent<MainCam> ();
		coll_2d = GetComponent<Collider2D> ();
	}

	public void Damage() {
		coll_2d.enabled = false;
		Kill ();
	}

	private void Kill() {
		ps_go.SetActive (true);
		ps_burst_go.SetActive (true);
		sr.sprite = crack_sprite;
		// The integer Range excludes its top, so 5 to 9 gold drop, and the same number of
		// diamonds.
		int drop_amount = Random.Range (5, 10);
		for (int j = 0; j < drop_amount; j++) {
			// Drops are spaced 0.05 s apart, and each diamond waits an extra 0.025 s, so it falls
			// between gold drops: gold at 0.05 and 0.10, diamond at 0.075.
			StartCoroutine (GoldAfter (j * 0.05f));
		}
		for (int k = 0; k < drop_amount; k++) {
			StartCoroutine (DiamondAfter (k * 0.05f));
		}
	}

	private IEnumerator GoldAfter(float t) {
		yield return new WaitForSeconds (t);
		cam_script.DropGold (new Vector3 (transform.position.x + Random.Range (-0.2f, 0.2f), transform.position.y + Random.Range (-0.12f, 0.12f), -5f));
	}

	private IEnumerator DiamondAfter(float t) {
		yield return new WaitForSeconds (t + 0.025f);
		cam_script.DropDiamond (new Vector3 (transform.position.x + Random.Range (-0.2f, 0.2f), transform.position.y + Random.Range (-0.12f, 0.12f), -5f));
	}
}
