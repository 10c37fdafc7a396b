/*
 * Teleport pad armed by the first Character to enter. After its sprite brightens, every creature
 * in the radius is moved to a randomly chosen other pad, and the last chosen pad is destroyed
 * along with this one. When no other pad is left, creatures in the radius are damaged and
 * trap-breakable containers chipped instead. Other pads are gathered once in Start, so pads
 * created later are not exits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapTeleport : MonoBehaviour
{

    public float activateSpeed;
    public float radius = 1;
    public float damage = 15;
    public GameObject DestroyParticles;
    public GameObject UseParticles;
    public LayerMask targets;
    public AudioClip ActivateSound;
    public AudioClip DestroySound;

    private SpriteRenderer SR;

    private bool activated;

    List<TrapTeleport> otherTeleports;

	void Start()
	{
		SR = GetComponent<SpriteRenderer>();
		// Adds the saved realDeep value times a random 0.8 to 1.2, truncated, to damage. realDeep
		// 5 at 1.1 adds 5.
		damage = damage + (int)(FileBasedPrefs.GetInt("realDeep") * Random.Range(0.8f, 1.2f));
        otherTeleports = new List<TrapTeleport>(FindObjectsOfType<TrapTeleport>());
        otherTeleports.Remove(this);
	}

	void OnTriggerEnter2D(Collider2D collision)
    {
        if (!activated)
        {
            // Only a Character arms the pad, although any Creature in the radius is then affected.
            if (collision.GetComponent<Character>())
            {
                activated = true;
                StartCoroutine(Activate());
            }
        }
    }

    IEnumerator Activate() {
        if (ActivateSound)
        {
            SFXController.Instance.PlaySFX(ActivateSound, transform.position);
        }

        while (SR.color.r < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, activateSpeed * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }

        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, radius, targets);
        int exitIndex = -1;
        if (otherTeleports != null && otherTeleports.Count > 0)
        {
            // Pads destroyed since Start compare equal to null and are dropped. The loop runs
            // backwards so RemoveAt does not skip entries.
            for (int i = otherTeleports.Count - 1; i >= 0; i--)
            {
                if (otherTeleports[i] == null)
                {
                    otherTeleports.RemoveAt(i);
                }
            }
        }

        foreach (Collider2D col in cols)
        {
            if (col.GetComponent<Creature>())
            {
                if (otherTeleports != null && otherTeleports.Count > 0)
                {
                    // Each creature picks separately. exitIndex keeps the last pick, and only that
                    // target is destroyed below.
                    exitIndex = otherTeleports.Count == 1 ? 0 : Random.Range(0, otherTeleports.Count);
                    col.transform.position = otherTeleports[exitIndex].transform.position;
                    
                    if (DestroySound)
                    {
                        FindObjectOfType<SFXController>().PlaySFX(DestroySound, transform.position);
                    }
                    // Particles are spawned at the creature's new position and removed after 1.2
                    // seconds.
                    Destroy(Instantiate(UseParticles, col.transform.position, Quaternion.identity), 1.2f);
                }
                else
                {
                    // With no exits the pad acts as a damage trap, hitting for the scaled damage.
                    col.GetComponent<Creature>().SetDamage(damage, 1, true, null, true);
                }
            }
            else if (otherTeleports == null || otherTeleports.Count == 0)
            {
                // Containers are only chipped when the pad has no exit to send anything to.
                if (col.GetComponent<Container>())
                {
                    if (col.GetComponent<Container>().canBeDestroyedByTrap)
                    {
                        col.GetComponent<Container>().SetDamage(1, true);
                    }
                }
            }
        }
        if (DestroySound)
        {
            SFXController.Instance.PlaySFX(DestroySound, transform.position);
        }
        // exitIndex stays -1 when nobody was teleported, and the target trap is then left in place.
        if (exitIndex != -1)
        {
            Destroy(Instantiate(DestroyParticles, otherTeleports[exitIndex].transform.position, Quaternion.identity), 1.2f);
            Destroy(otherTeleports[exitIndex].gameObject);
        }
        
        // This pad always removes itself after activation, whether or not anyone was teleported.
        Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 1.2f);
        Destroy(gameObject);
    }
}
