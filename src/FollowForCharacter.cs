/*
 * Each frame, snaps this object to the first PlayerController found plus an offset, optionally
 * clamped in x and y, and stays put while paused or stopped.
 */
using UnityEngine;

public class FollowForCharacter : MonoBehaviour
{
	public bool useBorder;

	public Vector3 offset;

	public Vector2 minBorder;

	public Vector2 maxBorder;

	private Transform target;

	private Vector2 targetPos;

	public bool stop;

	private void Update()
	{
		// The search repeats every frame until a player exists.
		if (!target && Object.FindObjectOfType<PlayerController>())
			target = Object.FindObjectOfType<PlayerController>().transform;
		if (target == null || Time.timeScale == 0f || stop)
			return;
		targetPos = target.position + offset;
		if (useBorder)
		{
			targetPos.x = Mathf.Clamp(targetPos.x, minBorder.x, maxBorder.x);
			targetPos.y = Mathf.Clamp(targetPos.y, minBorder.y, maxBorder.y);
		}
		transform.position = targetPos;
	}
}
