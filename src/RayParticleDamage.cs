/*
 * Sends SetDamage with the fixed damage to every particle-hit object carrying a Creature or
 * Container.
 */
using UnityEngine;

public class RayParticleDamage : MonoBehaviour {

    public c.Factions targets;

    public float damage;

	private void OnParticleCollision (GameObject other) {
        if(other.GetComponent<Creature>() || other.GetComponent<Container>())
            other.SendMessage("SetDamage", damage);
	}
}
