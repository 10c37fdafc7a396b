/*
 * Tracks whether any camera currently sees this object's renderer, using Unity's visibility
 * callbacks.
 */
using UnityEngine;

public class Stairs : MonoBehaviour {

	public bool visible = false;

	void OnBecameVisible() {
		visible = true;
	}

	void OnBecameInvisible() {
		visible = false;
	}

}
