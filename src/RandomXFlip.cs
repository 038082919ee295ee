/*
 * Mirrors the object horizontally on start, with a one-in-two chance.
 */
using UnityEngine;

public class RandomXFlip : MonoBehaviour {

    // Use this for initialization
    void Start () {
        if (Random.Range(0, 2) == 0) {
            transform.localScale = new Vector3(-1, 1, 1);
        }
	}
}
