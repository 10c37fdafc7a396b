/*
 * Decides, 0.1 s after spawn, whether a mercenary creature stays in the level or is destroyed, and
 * if it stays, scales its level and price to the dungeon. Only a creature at full HP is rolled. A
 * creature is removed when the "waterDung" progress is below 1, when the player already has that
 * pet, when a dungeon save exists, or when its chance roll fails. Each removal raises a
 * per-creature miss counter stored under "mercenary_" plus creatureID, and a creature that stays
 * resets it. SetAsMercenary turns a creature into the player's pet and switches its saving back
 * on.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class MercenaryController : MonoBehaviour
{
	public int minFloor = 5;

	[Range(0f, 1f)]
	public float chanceBeforeMinFloor = 0.05f;

	[Range(0f, 1f)]
	public float chanceAfterMinFloor = 0.3f;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);
		Debug.Log(gameObject.name + " has fullHP: " + GetComponent<Creature>().FullHP);
		// A creature that is not at full HP leaves the coroutine with its saving flag untouched.
		if (!GetComponent<Creature>().FullHP)
		{
			yield break;
		}
		// Saving is off for a candidate; SetAsMercenary switches it on again when the creature is
		// hired.
		GetComponent<SavingObject>().active = false;
		bool destroy = false;
		if (FileBasedPrefs.GetInt("waterDung", 0) < 1)
		{
			Debug.Log(gameObject.name + " is destroyed because it's too early (WD lvl: " + FileBasedPrefs.GetInt("waterDung", 0) + ")");
			destroy = true;
		}
		else if (((PlayerController)GameManager.Instance.Player_Mine().ctrl).HasPet(GetComponent<Creature>().creatureID))
		{
			Debug.Log(gameObject.name + " is destroyed because already exist");
			destroy = true;
		}
		else if (PlayerPrefs.GetInt("curDeep", 1) >= minFloor || FileBasedPrefs.GetInt("realDeep", 1) >= minFloor)
		{
			float random = UnityEngine.Random.value;
			Debug.Log(gameObject.name + " chance: " + random + " (need: " + chanceAfterMinFloor + ", so: " + (random > chanceAfterMinFloor) + ")");
			// The creature stays only if the roll is at or below the chance.
			if (random > chanceAfterMinFloor)
			{
				Debug.Log(gameObject.name + " is destroyed because haven't luck (after min floor)");
				destroy = true;
			}
		}
		else
		{
			float random = UnityEngine.Random.value;
			Debug.Log(gameObject.name + " chance: " + random + " (need: " + chanceBeforeMinFloor + ", so: " + (random > chanceBeforeMinFloor) + ")");
			if (random > chanceBeforeMinFloor)
			{
				int missedCount = FileBasedPrefs.GetInt("mercenary_" + GetComponent<Creature>().creatureID, 0);
				// Before minFloor a failed roll destroys the creature only while it has 3 or fewer
				// misses; from the fourth recorded miss on, it stays regardless of the roll.
				if (missedCount <= 3)
				{
					Debug.Log(gameObject.name + " is destroyed because haven't luck (before min floor)");
					destroy = true;
				}
			}
		}
		ConsoleProDebug.Watch("Mercenary", "DungeonSaving.HaveSave(): " + DungeonSaving.HaveSave());
		// An existing dungeon save also removes the creature, and this counts as a miss.
		if (destroy || DungeonSaving.HaveSave() || DungeonSaving.HaveStaticSave())
		{
			FileBasedPrefs.SetInt("mercenary_" + GetComponent<Creature>().creatureID, FileBasedPrefs.GetInt("mercenary_" + GetComponent<Creature>().creatureID, 0) + 1);
			Object.Destroy(gameObject);
			yield break;
		}
		FileBasedPrefs.SetInt("mercenary_" + GetComponent<Creature>().creatureID, 0);
		// The level snaps to the nearest multiple of 5: dungeon level 12 gives 10, 13 gives 15.
		GetComponent<Creature>().lvl = (int)RoundToFraction(GameManager.Instance.curDungLvl, 5f);
		GetComponent<Mob>().Init();
		// The price snaps to the nearest multiple of 250: 1130 gives 1250.
		GetComponent<Mob>().mobPrice = (int)RoundToFraction(GetComponent<Mob>().mobPrice, 250f);
		transform.localScale = Vector3.one;
	}

	public static float RoundToFraction(float value, float fraction)
	{
		// Math.Round's default rounds halves to even, so RoundToFraction(12.5, 5) gives 2 × 5 =
		// 10.
		return (float)Math.Round(value / fraction, 0) * fraction;
	}

	public static void SetAsMercenary(Creature hiringPet)
	{
		// Falls back to the object tagged Player when there is no GameManager or no local player.
		if (GameManager.Instance && GameManager.Instance.Player_Mine())
		{
			((PlayerController)GameManager.Instance.Player_Mine().ctrl).AddPet(hiringPet.gameObject, false);
		}
		else
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().AddPet(hiringPet.gameObject, false);
		}
		hiringPet.gameObject.layer = LayerMask.NameToLayer("Pets");
		hiringPet.GetComponent<Rigidbody2D>().useAutoMass = true;
		// The creature's child usable object is deactivated, so it can no longer be used.
		if (hiringPet.GetComponentInChildren<UsableObject>())
		{
			hiringPet.GetComponentInChildren<UsableObject>().gameObject.SetActive(false);
		}
		hiringPet.GetComponent<SavingObject>().active = true;
	}
}
