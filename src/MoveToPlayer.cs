/*
 * Pulls the parent toward the player whenever this object is within 2 units, moving faster the
 * farther it is inside that range.
 */
using UnityEngine;

public class MoveToPlayer : MonoBehaviour
{
	private float distance;

	private Transform target;

	private void FixedUpdate()
	{
		if (!target)
			target = Object.FindObjectOfType<PlayerController>().transform;
		distance = (target.transform.position - transform.position).sqrMagnitude;
		if (distance < 4f)
			transform.parent.Translate((target.transform.position - transform.position) * Time.deltaTime);
	}
}
