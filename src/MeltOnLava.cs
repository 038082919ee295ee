/*
 * Counts how many water and lava triggers the object is inside. On each physics step while in any
 * of them, it fades a stopped zero-hp object to transparent black with its collider off. It also
 * calls Kill on a Frog or Robot on prnt when kill_on_lava is set and the body has stopped.
 */
using UnityEngine;

public class MeltOnLava : MonoBehaviour {

	void FixedUpdate(){
		FadeOnLiquid ();
	}

	public GameObject prnt;
	public Rigidbody2D ri_2d;
	public Collider2D coll_2d;

	void FadeOnLiquid(){
		if (water > 0 || lava > 0) {
			if (hp == 0) {
				if (ri_2d.velocity.magnitude < 0.1f) {
					// fading makes the tween and the collider change happen once. The return skips
					// the kill check only on that first step.
					if (!fading) {
						fading = true;
						coll_2d.enabled = false;

						iTween.ColorTo (prnt, iTween.Hash ("time", 1, "a", 0, "r", 0, "g", 0, "b", 0));
						return;
					}
				}
			}

			if (kill_on_lava) {
				if (ri_2d.velocity.magnitude < 0.1f) {
					Frog f = prnt.GetComponent<Frog> ();
					if (f != null) {
						f.Kill ();
					} else {
						Robot r = prnt.GetComponent<Robot> ();
						if (r != null) {
							r.Kill ();
						}
					}
				}
			}
		}
	}

	// Trigger //
	bool fading;

	public bool kill_on_lava;
	public float hp = 1;

	/// <summary>
	/// These are counters, not flags, so overlapping triggers of the same tag keep the object
	/// counted as inside until it has left all of them.
	/// </summary>
	int water = 0;
	int lava = 0;

	void OnTriggerEnter2D(Collider2D coll){
		string tag = coll.tag;
		switch (tag) {
		case "Water":
			water++;		
			break;
		case "Lava":
			lava++;
			break;
		default:
			break;
		}
	}

	void OnTriggerExit2D(Collider2D coll){
		string tag = coll.tag;

		switch (tag) {
		case "Water":
			water--;
			break;
		case "Lava":
			lava--;
			break;
		default:
			break;
		}
	}
}
