/*
 * Usable object that enables a component for timeActivatedOffset seconds and swaps two display
 * objects until a timeUseOffset cooldown passes. Condition both reports readiness and restores the
 * display once the cooldown ends, and FixedUpdate restores it as well.
 */
using UnityEngine;

public class UO_ActivateComponent : IUO
{
	public MonoBehaviour ActivatedComponent;

	public GameObject disableOnUse;

	public GameObject enableOnUse;

	public float timeActivatedOffset;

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
		ActivatedComponent.enabled = true;
		// The component's active time runs separately from the cooldown, e.g. 2 s active inside a
		// 5 s cooldown.
		Invoke("DisableComponent", timeActivatedOffset);
		_time = Time.time + timeUseOffset;
		used = true;
	}

	private void DisableComponent()
	{
		ActivatedComponent.enabled = false;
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
