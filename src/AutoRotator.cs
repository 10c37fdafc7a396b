/*
 * Spins the object about its local z axis by speed degrees each physics step unless time is
 * paused.
 */
using UnityEngine;

public class AutoRotator : MonoBehaviour {

	public float speed = 1f;

	private Transform myTransform;

	void Awake () {
		this.myTransform = transform;
	}

	void FixedUpdate () {
		if (Time.timeScale > 0) {
			// Rotation is per fixed step, so the spin rate depends on the fixed timestep.
			this.myTransform.Rotate (new Vector3(0, 0, this.speed));
		}
	}
}
