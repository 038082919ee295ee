/*
 * Replaces the object's sprite and animation frames with a gamepad sprite when the "gamepad"
 * preference is 1.
 */
using UnityEngine;

public class GamepadReplace : MonoBehaviour {
	public Sprite gamepad_sprite;
	private SimpleAnimation sa;
	private void Start () {
		// Copies the parent's x scale.
		transform.localScale = new Vector3(transform.parent.localScale.x,1f,1f);
		if(PlayerPrefs.GetInt("gamepad") == 1){
			sa = gameObject.GetComponent<SimpleAnimation>();
			sa.frames = new Sprite[]{gamepad_sprite, gamepad_sprite};
			gameObject.GetComponent<SpriteRenderer>().sprite = gamepad_sprite;
		}
	}
}
