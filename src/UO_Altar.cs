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

	/// <summary>
	/// Once the cooldown expires, the next check puts every object back to its pre-use state,
	/// random ones included.
	/// </summary>
	public override bool Condition(Creature t)
	{
		if (used && Time.time > _time)
		{
			if (disableOnUse != null && disableOnUse.Length != 0)
			{
				GameObject[] array = disableOnUse;
				foreach (GameObject gameObject in array)
				{
					gameObject.SetActive(true);
				}
			}
			if (enableOnUse != null && enableOnUse.Length != 0)
			{
				GameObject[] array2 = enableOnUse;
				foreach (GameObject gameObject2 in array2)
				{
					gameObject2.SetActive(false);
				}
			}
			if (randomEnableOnUse != null && randomEnableOnUse.Length != 0)
			{
				GameObject[] array3 = randomEnableOnUse;
				foreach (GameObject gameObject3 in array3)
				{
					gameObject3.SetActive(false);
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
			GameObject[] array = disableOnUse;
			foreach (GameObject gameObject in array)
			{
				gameObject.SetActive(false);
			}
		}
		if (enableOnUse != null && enableOnUse.Length != 0)
		{
			GameObject[] array2 = enableOnUse;
			foreach (GameObject gameObject2 in array2)
			{
				gameObject2.SetActive(true);
			}
		}
		if (randomEnableOnUse != null && randomEnableOnUse.Length != 0)
		{
			GameObject[] array3 = randomEnableOnUse;
			foreach (GameObject gameObject3 in array3)
			{
				// Each random object rolls on its own, so with chance 0.5 and four objects any
				// number from none to all may appear.
				if (UnityEngine.Random.value < chanceOnEnable)
				{
					gameObject3.SetActive(true);
				}
			}
		}
		target.AddEffect(effect);
		_time = Time.time + timeUseOffset;
		used = true;
	}

	/// <summary>
	/// Shows the used look without effects: enable objects that hold a particle system stay off.
	/// </summary>
	public override void DisableIUO()
	{
		if (disableOnUse != null && disableOnUse.Length != 0)
		{
			GameObject[] array = disableOnUse;
			foreach (GameObject gameObject in array)
			{
				gameObject.SetActive(false);
			}
		}
		if (enableOnUse != null && enableOnUse.Length != 0)
		{
			GameObject[] array2 = enableOnUse;
			foreach (GameObject gameObject2 in array2)
			{
				if (!gameObject2.GetComponentInChildren<ParticleSystem>())
				{
					gameObject2.SetActive(true);
				}
			}
		}
		_time = Time.time + timeUseOffset;
		used = true;
	}
}
