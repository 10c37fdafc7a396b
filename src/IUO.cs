/*
 * Base for usable world objects: subclasses override the empty hooks. While target is set,
 * FixedUpdate calls OnStay on every physics step, and Condition accepts any creature by default.
 */
using System;
using UnityEngine;

[Serializable]
[SerializeField]
public class IUO : MonoBehaviour, IUObject
{
	public UsableObject UO;

	public string Title_RU;

	public string Title_EN;

	public Creature target { get; set; }

	private void FixedUpdate()
	{
		if (target != null)
		{
			OnStay();
		}
	}

	public virtual void Initialize()
	{
	}

	public virtual bool Condition(Creature t)
	{
		return true;
	}

	public virtual void DisableIUO()
	{
	}

	public virtual void OnEnter(GameObject obj)
	{
	}

	public virtual void OnStay()
	{
	}

	public virtual void OnUse()
	{
	}

	public virtual void OnExit()
	{
	}
}
