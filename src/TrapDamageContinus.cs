/*
 * Damages creatures and trap-breakable containers standing in its trigger, at most once per timeCD
 * for the whole trap.
 */
using UnityEngine;

public class TrapDamageContinus : MonoBehaviour {
    public float timeCD = 0.2f;
    public float damage = 0.3f;
    private float currentTime = 0;

    void OnEnable()
    {
        // Lets the first contact after enabling hit at once.
        currentTime = 0;
    }

	void OnTriggerStay2D(Collider2D collision)
    {
        if(Time.time > currentTime)
        {
            if (collision.GetComponent<Creature>())
            {
                // Damage is 5% of maximum HP (0.5% for a boss) plus damage, capped at 10. HP_max
                // 100 with damage 0.3 gives 5.3.
                float dmg = (collision.GetComponent<Creature>().HP_max * (collision.GetComponent<BossAI>() ? 0.005f : 0.05f)) + damage;
                dmg = Mathf.Clamp(dmg, 0, 10);
                collision.GetComponent<Creature>().SetDamage(dmg, 1);
            }
            else if (collision.GetComponent<Container>())
            {
                if (collision.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    collision.GetComponent<Container>().SetDamage(damage<1 ? damage : damage / 3, true);
                }
            }

            currentTime = Time.time + timeCD;
        }
    }
}
