/*
 * A gold coin that moves toward the player and, once within 0.2 units, pays 2 cash, hides itself
 * and deactivates half a second later.
 */
using UnityEngine;
using System.Collections;

public class GoldDrop : MonoBehaviour {
	private float speed = 10f;
	private float dist;
	private float min_dist = 0.2f;
	/// <summary>
	/// Starts true, so the coin cannot cash in until OnDisable has run once and reset it.
	/// </summary>
	private bool cashed = true;
	public SpriteRenderer sprite_renderer;
	private int cash;
	public Transform player_transform;
	public Player player_script;
	public Light lit;
	private void Start () {
		cash = 2;
	}
	private void OnDisable(){
		cashed = false;
		sprite_renderer.enabled = true;
		lit.enabled = true;
	}
	private void Update () {
		dist = Vector2.Distance(new Vector2(transform.position.x, transform.position.y),new Vector2(player_transform.position.x, player_transform.position.y));
		if(dist < min_dist && !cashed){
			CashIn();
		}
		else{
			// Moves at 10 units per second toward the player, with z fixed at -8.
			transform.position = Vector3.MoveTowards(transform.position, new Vector3(player_transform.position.x,player_transform.position.y,-8),Time.deltaTime*speed);
		}
	}
	private void CashIn(){
		cashed = true;
		sprite_renderer.enabled = false;
		lit.enabled = false;
		player_script.Cash(cash);
		StartCoroutine(DisableAfterSound());
	}
	private IEnumerator DisableAfterSound(){
		// Waits 0.5 s after hiding before deactivating, which triggers OnDisable's reset.
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(false);
	}
}
