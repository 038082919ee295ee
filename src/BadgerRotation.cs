using UnityEngine;

/// <summary>
/// The GPS pointer on the player's GPS overlay. It turns to point from where it is to the home
/// spot, whose place MainCam works out from the grid size at the start of each level.
/// </summary>
public class BadgerRotation : MonoBehaviour {

	// Home lies at (badger_offset, -badger_offset): grid rows run down the screen, so y is negated.
	public float badger_offset;

	void Update () {
		// Runs every frame because the pointer rides along with the player.
		Vector2 to_home = new Vector2 (badger_offset - transform.position.x, -badger_offset - transform.position.y);
		float angle = Mathf.Atan2 (to_home.y, to_home.x) * Mathf.Rad2Deg;
		// At angle 0 the pointer's sprite points right.
		transform.rotation = Quaternion.Euler (0f, 0f, angle);
	}
}
