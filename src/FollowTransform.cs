/*
 * Unless frozen, copies follow's position every frame. It passes rotation's z angle, rounded to
 * whole degrees, to the pixel-art rotation.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour {
	public Transform follow;
	public Transform rotation;
	public PixelArtRotation.PixelRotation pixel_rotation;
	public bool freeze;
	private
	void Update ()
	{
		if (!freeze) {
			transform.position = new Vector3 (follow.position.x, follow.position.y, follow.position.z);
			pixel_rotation.Angle = Mathf.RoundToInt (rotation.eulerAngles.z);
		}
	}
}
