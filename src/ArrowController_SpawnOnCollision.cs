/*
 * Extends the projectile so that it spawns an object once, at its first contact with a Wall-tagged
 * non-creature collider or any container. The object appears half a unit behind the tip and is
 * turned by rotationMod degrees. A spawned mob gets blood particles, is registered with
 * GameManager and targets the nearest player. Every contact then goes on to the base trigger
 * handler.
 */
using UnityEngine; 
using Photon.Pun;

public class ArrowController_SpawnOnCollision : ArrowController
{
	[HeaderAttribute("ArrowController_SpawnOnCollision")]
	public bool spawnObjectOnEnterWall = true;

	public GameObject SpawnedObject;
	public float rotationMod;

	/// <summary>
	/// Set after the first spawn, so later contacts spawn nothing.
	/// </summary>
	private bool done;

	new private void OnTriggerEnter2D(Collider2D collision)
	{
		// && binds tighter than ||: the condition is a Wall tag without a Creature, or any
		// Container.
		if (!done && spawnObjectOnEnterWall && (collision.tag == "Wall" && !collision.GetComponent<Creature>() || collision.GetComponent<Container>()))
		{
			GameObject go = Instantiate(SpawnedObject, transform.position - transform.right*0.5f, Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + rotationMod));
			Debug.Log("INST");
			if (go.GetComponent<Mob>())
			{
				if (go.GetComponent<Mob>().bloodParticle || go.GetComponent<Mob>().bloodSlimeParticle)
				{
					Destroy(Instantiate(go.GetComponent<Mob>().bloodParticle ? go.GetComponent<Mob>().bloodParticle : go.GetComponent<Mob>().bloodSlimeParticle, transform.position, transform.rotation), 1f);
				}
				GameManager.Instance.AddMob(go.GetComponent<AIController>(), true);
				go.GetComponent<AIController>()._target = GameManager.Instance.Player_Nearest(go.transform.position).transform;
			}
			
			done = true;
		}
		base.OnTriggerEnter2D(collision);
	}
}
