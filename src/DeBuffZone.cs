using UnityEngine;

// Necromancer rune: every enemy of the players' side standing in it carries the zone's debuff.
public class DeBuffZone : MonoBehaviour
{
    public Debuff effect;

    // The zone works on its own copy, so the caster can set its value without touching the asset.
    public void Init()
    {
        Debuff copy = ScriptableObject.CreateInstance<Debuff>();
        copy.CopyEffect(effect);
        effect = copy;
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        Creature creature = collision.GetComponent<Creature>();
        if (creature && creature.alive && creature.faction != Faction.Human && !creature.BuffsContains(effect))
            creature.AddEffect(effect, false);
    }
}
