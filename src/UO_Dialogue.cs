/*
 * Starts an NPC's dialogue on use and turns the NPC to face the creature in range, returning it to
 * its stored facing when no one is there. Initialize must run before the other members, since they
 * read the references it resolves. Leaving the range closes that NPC's dialogue.
 */
using UnityEngine;

public class UO_Dialogue : IUO
{
	private NPC npc;

	private Controller ctrl;

	private DialogueSystem DS;

	public bool useDefRotation = true;

	public Vector3 defaulRotation;

	public override void Initialize()
	{
		DS = UnityEngine.Object.FindObjectOfType<DialogueSystem>();
		npc = GetComponentInParent<NPC>();
		ctrl = npc.GetComponent<Controller>();
		// The facing is taken from transform.right at Initialize, overwriting any value set in the
		// inspector.
		defaulRotation = transform.right;
	}

	private void Update()
	{
		if (target == null && ctrl != null && useDefRotation)
		{
			ctrl.Rotate(defaulRotation);
		}
	}

	public override bool Condition(Creature t)
	{
		// Refuses while the NPC is fighting, a dialogue is already shown, or dialogueIndex lies
		// outside Nodes.
		return !npc.atFight && !DS.show && npc.dialogueIndex >= 0 && npc.dialogueIndex < npc.Nodes.Length;
	}

	public override void OnStay()
	{
		if (target)
		{
			ctrl.Rotate(target.transform.position - ctrl.transform.position);
		}
	}

	public override void OnUse()
	{
		SetTarget();
		DS.StartDialogue();
	}

	public override void OnExit()
	{
		CloseDialogue();
	}

	public void SetTarget()
	{
		DS.target = npc;
	}

	public void CloseDialogue()
	{
		DS.CloseDialog(npc);
	}
}
