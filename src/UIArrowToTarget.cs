/*
 * Places an arrow on the player and rotates it toward a target. By default the target is the
 * scene's Stairs, and the arrow shows only while the stairs are off screen. After ChangeTarget it
 * points at the given transform and shows only beyond a set distance.
 */
using UnityEngine;

public class UIArrowToTarget : MonoBehaviour {

	private Stairs stairs;

	private Transform characterTransform;
	public bool notStairs;
	private Transform target;
	private GameObject image;

	void Start() {
		stairs = GameObject.FindObjectOfType<Stairs>();
		characterTransform = GameObject.FindObjectOfType<PlayerController>().transform;
		image = GetComponentInChildren<SpriteRenderer>().gameObject;
	}

	public void ChangeTarget(Transform target) {
		this.target = target;
		notStairs = true;
	}

	// Update is called once per frame
	void Update () {
		if(characterTransform == null)
			return;
		if (notStairs && target != null) {
			transform.position = characterTransform.position;
			// A squared distance of 1.5 is about 1.22 units, so the arrow hides once the player is
			// that close.
			image.SetActive(target != null && (transform.position - target.position).sqrMagnitude > 1.5f);
			if (!image.activeInHierarchy)
				return;
			Vector3 diff = target.position - transform.position;
			// The angle is in degrees about Z, so a target straight above gives (0, 1), which is
			// 90 degrees.
			float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
		else if(!notStairs && stairs.visible == false) {
			transform.position = characterTransform.position;
			Vector3 diff = stairs.transform.position - transform.position;
			float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			if(!image.activeInHierarchy)
				image.SetActive(true);
		}
		else if(image.activeInHierarchy) {
			// This is also reached when a set target has become null, which hides the arrow.
			image.SetActive(false);
		}
	}
}
