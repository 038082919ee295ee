/*
 * A pickup that glides toward the player at 10 units per second. Within 0.2 units it hides its
 * sprite and light, credits the player 10 and switches itself off half a second later.
 */
using UnityEngine;
using System.Collections;

public class DiamondDrop : MonoBehaviour {

	private float speed = 10.0f;
	private float min_dist = 0.2f;

	private float dist;
	private int cash;

	public SpriteRenderer sprite_renderer;
	public Transform player_transform;
	public Player player_script;
	public Light lit;

	private bool cashed = true;

	// Use this for initialization
	void Start () {
		cash = 10;
	}

	/// <summary>
	/// Disabling re-arms the pickup for its next activation: cashed goes back to false and the
	/// sprite and light come back on.
	/// </summary>
	void OnDisable() {
		cashed = false;
		sprite_renderer.enabled = true;
		lit.enabled = true;
	}

	// Update is called once per frame
	void Update () {
		dist = Vector2.Distance (new Vector2 (transform.position.x, transform.position.y), new Vector2 (player_transform.position.x, player_transform.position.y));
		// cashed blocks a second payout during the half-second before it disables; meanwhile it
		// keeps following the player.
		if (dist < min_dist && !cashed) {
			CashIn ();
		} else {
			transform.position = Vector3.MoveTowards (transform.position, new Vector3 (player_transform.position.x, player_transform.position.y, -8f), Time.deltaTime * speed);
		}
	}

	private void CashIn() {
		cashed = true;
		sprite_renderer.enabled = false;
		lit.enabled = false;
		player_script.Cash (cash);
		StartCoroutine (DisableAfterSound ());
	}

	private IEnumerator DisableAfterSound () {
		yield return new WaitForSeconds (0.5f);
		gameObject.SetActive (false);
	}
}
