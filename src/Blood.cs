/*
 * A blood effect that switches itself off half a second after each enable.
 */
using UnityEngine;
using System.Collections;

public class Blood : MonoBehaviour {
	void OnEnable() {
		StartCoroutine (DisableAfterDelay ());
	}
	IEnumerator DisableAfterDelay() {
		yield return new WaitForSeconds (0.5f);
		gameObject.SetActive (false);
	}
}
