/*
 * Altar that, on use, spawns a group of networked creatures around the target, makes them
 * immortal, worthless and loot-free, sets their faction, and buffs the target for the group's
 * lifetime. A group qualifies when its minFloor is below the current depth; either the last
 * qualifying group or a random one is chosen. Cooldown and visual swap work as in the plain altar:
 * Condition restores the visuals after timeUseOffset, and DisableIUO jumps straight to the used
 * state.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class UO_AltarSpawnCreature : IUO
{
	public RandomCreature[] creatures;

	public bool randomCreature;

	public c.Factions creatureFaction;

	public Buff buff;

	public GameObject[] disableOnUse;

	public GameObject[] enableOnUse;

	public float rangeAroundTarget = 1f;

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
		int index = 0;
		List<RandomCreature> list = new List<RandomCreature>();
		int curDeep = PlayerPrefs.GetInt("curDeep", 1);
		for (int j = 0; j < creatures.Length; j++)
		{
			// Strict comparison: a group with minFloor 3 qualifies from depth 4.
			if (creatures[j].minFloor < curDeep)
			{
				list.Add(creatures[j]);
			}
		}
		if (list.Count > 0)
		{
			// Without randomCreature the last qualifying group in array order is taken; with it,
			// any index from 0 to Count − 1 is picked, as the int overload of Range excludes its
			// maximum.
			index = ((!randomCreature) ? ((list.Count > 1) ? (list.Count - 1) : 0) : ((list.Count <= 1) ? 0 : UnityEngine.Random.Range(0, list.Count)));
			// If no group qualifies, nothing spawns and no buff is given, but the cooldown still
			// starts.
			foreach (Creature creature in list[index].creatures)
			{
				Vector2 position = target.transform.position;
				int attempts = 0;
				// Up to 12 random points within rangeAroundTarget are tried; on the 13th attempt
				// the target's own position is used.
				do
				{
					position = (Vector2)target.transform.position + UnityEngine.Random.insideUnitCircle * rangeAroundTarget;
					attempts++;
					if (attempts > 12)
					{
						position = target.transform.position;
						break;
					}
				}
				while (target.ctrl.ObstacleToTarget(position, true));
				// Instantiated through Photon by prefab name, at a random whole-degree rotation.
				GameObject spawned = PhotonNetwork.Instantiate(creature.gameObject.name, position, Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)), 0);
				if (spawned.GetComponent<SavingObject>())
				{
					UnityEngine.Object.Destroy(spawned.GetComponent<SavingObject>());
				}
				spawned.GetComponent<Mob>().InitializeSpawnedMob(list[index].time);
				// Integer division: a target of level 10 adds 2 levels.
				spawned.GetComponent<Mob>().lvl += target.lvl / 4;
				spawned.GetComponent<Mob>().mobPrice = 0;
				spawned.GetComponent<Mob>().XP_price = 0;
				spawned.GetComponent<Mob>().Armor += 80;
				if (!spawned.GetComponent<AIController>().additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
				{
					spawned.GetComponent<AIController>().additional_behaviorsList.Add(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);
				}
				spawned.GetComponent<Mob>().faction = creatureFaction;
				spawned.GetComponent<Mob>().dropItems = new List<SO_Item>();
				spawned.GetComponent<Mob>().dropHeals = new List<ItemDrop>();
				spawned.GetComponent<Mob>().dropTrash = new List<SO_Item>();
				spawned.GetComponent<Mob>().dropedGo = new List<GameObject>();
				// Only a Character target with PLAYER faction gets the spawns as pets on the Pets
				// layer.
				if (target is Character && creatureFaction == c.Factions.PLAYER)
				{
					((PlayerController)target.ctrl).AddPet(spawned, false);
					spawned.layer = LayerMask.NameToLayer("Pets");
				}
			}
			// A new Buff built from the template takes the group's time, so the buff lasts as long
			// as the group.
			Buff buff = new Buff(this.buff);
			buff.time = list[index].time;
			buff.timeReal = list[index].time;
			target.AddEffect(buff);
		}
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
				if (!obj.GetComponentInChildren<ParticleSystem>())
				{
					obj.SetActive(true);
				}
			}
		}
		_time = Time.time + timeUseOffset;
		used = true;
	}
}
