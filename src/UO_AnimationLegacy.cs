/*
 * Usable object that plays its legacy Animation on use and swaps two display objects, putting them
 * back once the timeUseOffset cooldown has passed, either in Condition or in FixedUpdate.
 */
using UnityEngine;

public class UO_AnimationLegacy : IUO
{
	public GameObject disableOnUse;

	public GameObject enableOnUse;

	public float timeUseOffset;

	private float _time;

	private bool used;

	public override bool Condition(Creature t)
	{
		if (used && Time.time > _time)
		{
			disableOnUse.SetActive(true);
			enableOnUse.SetActive(false);
			used = false;
		}
		return Time.time > _time;
	}

	public override void OnUse()
	{
		disableOnUse.SetActive(false);
		enableOnUse.SetActive(true);
		GetComponent<Animation>().Play();
		_time = Time.time + timeUseOffset;
		used = true;
	}

	private void FixedUpdate()
	{
		if (!disableOnUse.activeInHierarchy && Time.time > _time)
		{
			disableOnUse.SetActive(true);
			enableOnUse.SetActive(false);
		}
	}
}
