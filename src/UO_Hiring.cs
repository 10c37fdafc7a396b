/*
 * Keeps an NPC turned toward the targeted creature, and turned back to its starting facing when
 * there is none. Use shows gold and gems and opens pet hiring for the parent controller's
 * creature, and only a human-faction Character may use it.
 */
using UnityEngine;

public class UO_Hiring : IUO
{
    GameManager GM;

    Controller ctrl;
    Creature npc;
    Vector3 defaulRotation;

    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

        ctrl = GetComponentInParent<Controller>();
        npc = transform.root.GetComponentInChildren<Creature>();
        // Captured once in Initialize, so Update turns back to the facing the object had at start.
        defaulRotation = transform.right;
    }

    public override bool Condition(Creature t)
    {
        return t is Character && t.faction == c.Factions.Human;
    }

    public override void OnStay()
    {
        if (target != null && ctrl != null)
            ctrl.Rotate(target.transform.position - transform.parent.position);
    }

    void Update()
    {
        if (target == null && ctrl != null)
            ctrl.Rotate(defaulRotation);
    }

    public override void OnUse()
    {
        GM.ShowGoldAndGems();
        GM.SelectHiringPet(ctrl._creature);
    }
}
