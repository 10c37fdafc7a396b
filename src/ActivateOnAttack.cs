using UnityEngine;

// A usable object (lever, switch...) that a hit uses as if the attacker had pressed it.
public class ActivateOnAttack : MonoBehaviour
{
    public void SetDamage(Creature attacker)
    {
        IUO iuo = GetComponentInChildren<IUO>();
        if (iuo == null || !iuo.Condition(attacker))
            return;

        if (iuo.UO)
            iuo.UO.OnUse();
        else
            iuo.OnUse();
    }
}
