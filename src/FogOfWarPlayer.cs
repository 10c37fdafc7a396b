/*
 * Each LateUpdate, writes this object's x and y into the shared fog material's numbered
 * player-position vector.
 */
using UnityEngine;

public class FogOfWarPlayer : MonoBehaviour
{
	public Renderer FogOfWarRenderer;

	public int number;

	private Vector3 pos;

	private void LateUpdate()
	{
		pos.x = transform.position.x;
		pos.z = transform.position.y;
		FogOfWarRenderer.sharedMaterial.SetVector("_Player" + number + "_Pos", pos);
	}
}
