/*
 * Sets this object's z to its feet's y times 0.001 plus a tiny random offset, so lower feet give
 * lower z; with start_only set, this happens only once in Start.
 */
using UnityEngine;

public class ZOnFoot : MonoBehaviour {

	public Transform feet;
	public bool start_only;
	private float adjust_z;

	// Use this for initialization
	void Start () 
	{
		adjust_z = Random.Range (-0.00001f, 0.00001f);
		transform.position = new Vector3 (transform.position.x, transform.position.y, feet.position.y*0.001f + adjust_z);
	}

	// Update is called once per frame
	void Update () 
	{
		if (!start_only) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, feet.position.y*0.001f + adjust_z);
		}
	}
}
