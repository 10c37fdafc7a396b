/*
 * One-shot rune trap. The first creature entering the trigger starts a coroutine that brightens
 * the sprite. The coroutine then damages and debuffs creatures in a radius, chips trap-breakable
 * containers, plays sounds, spawns particles and destroys the rune.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class TrapRune : MonoBehaviour {

    public float activateSpeed;
    public float radius = 1;
    public float damage;
    public GameObject DestroyParticles;
    public LayerMask targets;
    public List<Debuff> effects;
    public bool RandomEffect;
    public AudioClip ActivateSound;
    public AudioClip DestroySound;


    private SpriteRenderer SR;

    private bool activated;

    void OnEnable()
    {
        SR = GetComponent<SpriteRenderer>();
        // Adds a bonus from the saved realDeep value times a random factor of 0.8 to 1.2,
        // truncated. realDeep 10 with factor 1.15 adds 11.
        damage = damage + (int)(FileBasedPrefs.GetInt("realDeep") * Random.Range(0.8f, 1.2f));
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Once activated is set, later entries are ignored while the coroutine runs.
        if (!activated)
        {
            if (collision.GetComponent<Creature>())
            {
                activated = true;
                StartCoroutine(Activate());
            }
        }
    }

    IEnumerator Activate() {
        if (ActivateSound)
        {
            FindObjectOfType<SFXController>().PlaySFX(ActivateSound, transform.position);
        }

        // Each fixed step moves the colour a fraction activateSpeed * fixedDeltaTime of the way to
        // white. The blast waits until the red channel reaches 0.7.
        while (SR.color.r < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, activateSpeed * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }

        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, radius, targets);
        foreach(Collider2D col in cols)
        {
            if (col.GetComponent<Creature>())
            {
                if (damage != 0)
                {
                    col.GetComponent<Creature>().SetDamage(damage, 1, true, null, true);
                }
                if (effects != null)
                {
                    if (effects.Count > 0)
                    {
                        // A single effect is always applied. With several, RandomEffect picks one
                        // at random; otherwise all are applied.
                        if(effects.Count == 1)
                        {
                            col.GetComponent<Creature>().AddEffect(effects[0], true);
                        }
                        else if (RandomEffect)
                        {
                            int r = Random.Range(0, effects.Count);
                            col.GetComponent<Creature>().AddEffect(effects[r], true);
                        }
                        else
                        {
                            foreach (Debuff d in effects) {
                                col.GetComponent<Creature>().AddEffect(d, true);
                            }
                        }
                    }
                }
            }
            else if (damage != 0 && col.GetComponent<Container>())
            {
                // Containers take one point only when the rune deals damage and the container
                // allows trap destruction.
                if (col.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    col.GetComponent<Container>().SetDamage(1, true);
                }
            }
        }
        if (DestroySound)
        {
            FindObjectOfType<SFXController>().PlaySFX(DestroySound, transform.position);
        }
        Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 1.2f);
        Destroy(gameObject);
    }

    
}
