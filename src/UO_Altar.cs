/*
 * Altar that buffs its target on use, swaps its disable and enable object sets, and may reveal
 * extra objects at random. After timeUseOffset seconds, the next Condition call restores all three
 * sets and clears used. DisableIUO puts the altar straight into the used state without giving the
 * buff.
 */
using UnityEngine;

public class UO_Altar : IUO
{
	public Buff effect;

	public GameObject[] disableOnUse;

	public GameObject[] enableOnUse;

	[Range(0f, 1f)]
	public float chanceOnEnable;

	public GameObject[] randomEnableOnUse;

	public float timeUseOffset;

	private float _time;

	public bool used;

	public override bool Condition(Creature t)
	{
		if (used && Time.time > _time)
		{
			if (disableOnUse != null && disableOnUse.Length != 0)
			{
				foreach (GameObject obj in disableOnUse)
				{
					obj.SetActive(true);
				}
			}
			if (enableOnUse != null && enableOnUse.Length != 0)
			{
				foreach (GameObject obj in enableOnUse)
				{
					obj.SetActive(false);
				}
			}
			if (randomEnableOnUse != null && randomEnableOnUse.Length != 0)
			{
				foreach (GameObject obj in randomEnableOnUse)
				{
					obj.SetActive(false);
				}
			}
			used = false;
		}
		return Time.time > _time;
	}

	public override void OnUse()
	{
		if (disableOnUse != null && disableOnUse.Length != 0)
		{
			foreach (GameObject obj in disableOnUse)
			{
				obj.SetActive(false);
			}
		}
		if (enableOnUse != null && enableOnUse.Length != 0)
		{
			foreach (GameObject obj in enableOnUse)
			{
				obj.SetActive(true);
			}
		}
		if (randomEnableOnUse != null && randomEnableOnUse.Length != 0)
		{
			foreach (GameObject obj in randomEnableOnUse)
			{
				// Each object rolls on its own, so with chance 0.5 and four objects anywhere from
				// none to all four may appear.
				if (UnityEngine.Random.value < chanceOnEnable)
				{
					obj.SetActive(true);
				}
			}
		}
		// target must already be set when OnUse runs.
		target.AddEffect(effect);
		_time = Time.time + timeUseOffset;
		used = true;
	}

	public override void DisableIUO()
	{
		if (disableOnUse != null && disableOnUse.Length != 0)
		{
			foreach (GameObject obj in disableOnUse)
			{
				obj.SetActive(false);
			}
		}
		if (enableOnUse != null && enableOnUse.Length != 0)
		{
			foreach (GameObject obj in enableOnUse)
			{
				// Objects with a ParticleSystem anywhere below them stay hidden in the disabled
				// state.
				if (!obj.GetComponentInChildren<ParticleSystem>())
				{
					obj.SetActive(true);
				}
			}
		}
		// Starting the cooldown here lets Condition restore the normal look once it expires.
		_time = Time.time + timeUseOffset;
		used = true;
	}
}
