/*
 * Ties this object's z to its feet's y, as a depth order, with an extra -0.002 offset. This places
 * it slightly lower in z than an object using the same formula without that offset.
 */
using UnityEngine;

public class ZOnFootEye : MonoBehaviour {

	public Transform feet;
	public bool start_only;
	private float adjust_z;
	private bool dead;

	// Use this for initialization
	void Start () 
	{
		adjust_z = Random.Range (-0.00001f, 0.00001f) - 0.002f;
		transform.position = new Vector3 (transform.position.x, transform.position.y, feet.position.y*0.001f + adjust_z);
	}

	// Update is called once per frame
	void Update () 
	{
		if (!start_only && !dead) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, feet.position.y*0.001f + adjust_z);
		} else if (dead) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, feet.position.y*0.001f);
		}
	}

	/// <summary>
	/// Once dead, both offsets are dropped and z follows the feet every frame, even when start_only
	/// is set.
	/// </summary>
	public void Died ()
	{
		dead = true;
		transform.position = new Vector3 (transform.position.x, transform.position.y, feet.position.y*0.001f);
	}
}
