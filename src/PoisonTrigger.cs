using UnityEngine;

// Blood decal: while UsePoisoning is set (mutant blood, the wizard's poisoned corpses) a creature
// standing in it builds up poison once per timeCD.
public class PoisonTrigger : MonoBehaviour
{
    public bool UsePoisoning;
    public float damage = 1f;
    public float timeCD = 0.5f;
    private float next;

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!UsePoisoning || Time.time < next || !collision.GetComponent<Creature>())
            return;

        next = Time.time + timeCD;

        Debuff poison = ScriptableObject.CreateInstance<Debuff>();
        poison.debuffType = DebuffTypes.Poison;
        poison.time = 3f;
        poison.timeReal = 3f;
        poison.value = damage;

        collision.GetComponent<Creature>().AddPoison(poison);
    }
}
