/*
 * Spike trap that hurts creatures and trap-breakable containers on trigger entry. It can also
 * start its parent Animator after a delay with a chosen or random animation index.
 */
using UnityEngine;
using Pathfinding;

public class TrapSpikesTrigger : MonoBehaviour {

    public bool animator;
    public float damage = 1;
    public float customSpeed = 1;
    public float customTimeOffset;
    [Range(-1, 1)]
    [Tooltip("-1 - dont use")]
    public int customType = -1;
    public float damageModForAI = 1;
    Animator parent;

    public Debuff debuff;
    public Controller ParentDamageSource;
    void Start() {
        if (animator)
        {
            parent = GetComponentInParent<Animator>();
            parent.enabled = false;
            // A zero customTimeOffset gives a random start delay of 0.5 to 2 seconds, so traps
            // placed together start out of step.
            Invoke(nameof(StartParent), customTimeOffset != 0 ? customTimeOffset : Random.Range(0.5f, 2));
        }
    }

    private void StartParent()
    {
        parent.enabled = true;
        // With customType -1, the integer Random.Range picks 0 or 1.
        parent.SetInteger("Index", customType != -1 ? customType : Random.Range(0, 2));
        parent.speed = customSpeed;
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if (coll.GetComponent<Creature>())
        {
            // Damage is 8% of maximum HP plus 0.9 of damage, or 2% plus half for a boss, capped at
            // 40. HP_max 50 and damage 1 gives 4.9.
            float dmg = (coll.GetComponent<Creature>().HP_max * ((coll.GetComponent<BossAI>() ? 0.02f : 0.08f))) + (damage * ((coll.GetComponent<BossAI>() ? 0.5f : 0.9f)));
            dmg = Mathf.Clamp(dmg, 0, 40);
            coll.GetComponent<Creature>().SetDamage(dmg, 1, true, ParentDamageSource);
            if (debuff)
            {
                coll.GetComponent<Creature>().AddEffect(debuff, true);
            }
        }
        else if (coll.GetComponent<Container>())
        {
            if (coll.GetComponent<Container>().canBeDestroyedByTrap)
            {
                coll.GetComponent<Container>().SetDamage(1, true);
            }
        }   
    }
}
