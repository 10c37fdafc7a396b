/*
 * Keeps a list of creatures inside this trigger. The faction comes from a parent Creature, or else
 * from an ArrowController once it is inited; until then trigger events are ignored. Without an
 * ArrowController every creature is added regardless of faction; with one, only other factions.
 */
using System.Collections;
using System.Collections.Generic;
using c;
using UnityEngine;

public class RangeTrigger : MonoBehaviour
{
	public List<Transform> targetsList = new List<Transform>();

	public ArrowController AC;

	public Factions faction;

	private IEnumerator Start()
	{
		if (GetComponentInParent<Creature>())
		{
			faction = GetComponentInParent<Creature>().faction;
		}
		else if (AC)
		{
			while (!AC.inited)
			{
				yield return new WaitForFixedUpdate();
			}
			faction = AC.parent;
		}
	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (AC && !AC.inited)
			return;
		if (!coll.GetComponent<Creature>())
			return;
		// The Contains check keeps each transform listed once.
		if (!targetsList.Contains(coll.transform) && (AC == null || coll.GetComponent<Creature>().faction != faction))
			targetsList.Add(coll.transform);
		UpdateList();
	}

	private void OnTriggerExit2D(Collider2D coll)
	{
		if (AC && !AC.inited)
			return;
		if (targetsList.Contains(coll.transform))
			targetsList.Remove(coll.transform);
		UpdateList();
	}

	public void UpdateList()
	{
		if (targetsList.Count <= 0)
			return;
		// Walks backward so RemoveAt skips nothing; destroyed or inactive transforms are dropped.
		for (int i = targetsList.Count - 1; i >= 0; i--)
		{
			if (!targetsList[i] || !targetsList[i].gameObject.activeInHierarchy)
				targetsList.RemoveAt(i);
		}
	}
}
