/*
 * Shop NPC that faces the targeted player and otherwise stops and turns back to its starting
 * facing. Use opens the sell display, and it is allowed only while the NPC under the root belongs
 * to the human faction.
 */
using UnityEngine;

public class UO_Shop : IUO
{
    GameManager GM;

    Controller ctrl;
    NPC npc;
    Vector3 defaulRotation;

    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

        ctrl = GetComponentInParent<Controller>();
        npc = transform.root.GetComponentInChildren<NPC>();
        defaulRotation = transform.right;
    }


    public override bool Condition(Creature t)
    {
        return npc.faction == c.Factions.Human;
    }

    public override void OnStay()
    {
        if (target != null && ctrl != null)
            ctrl.Rotate(target.transform.position - transform.parent.position);
    }

    void Update()
    {
        if (target == null && ctrl != null)
        {
            // Zeroing the velocity every frame without a target holds the NPC still while idle.
            ctrl.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ctrl.Rotate(defaulRotation);
        }
    }

    public override void OnUse()
    {
        GM.DisplaySell();
    }
}
