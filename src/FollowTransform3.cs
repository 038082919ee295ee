/*
 * Copies follow_vec3's x and y every frame, pinning z at -7.
 */
using UnityEngine;

public class FollowTransform3 : MonoBehaviour {
	public Transform follow_vec3;
	private
	void Update ()
	{
		Vector3 pos = follow_vec3.position;
		transform.position = new Vector3(pos.x, pos.y, -7);
	}
}
