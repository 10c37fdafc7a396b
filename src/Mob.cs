/*
 * Scales a spawned mob from its level, may turn it into an "upper" variant with changed stats and
 * looks, pre-rolls its loot and handles its death. Init clamps the level, rolls or applies the
 * upper, multiplies stats and scale by level, then runs base Init, loot generation and shadow
 * setup in that order, so upper bonuses are applied before the level multipliers scale them.
 * GenerateLoot spawns drops hidden into dropedGo at init time, and Death later hands that list to
 * GameManager.CreateLoot while awarding XP and score to the local player. KillDelay, started by
 * InitializeSpawnedMob, forces a summoned mob to die after a set time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Pathfinding.RVO;
using Pathfinding;
using UnityEngine.UI;
using Photon.Pun;

public class Mob : Creature {
	public AudioClip SeeTargetSound;
	[Header("Mob's")]
	public bool autoSetScale = true;
	public bool autoSetLvl = false;
	/// <summary>
	/// Experience given to the local player on Death; scaled by level in Init and by 1.5 in
	/// UseUppers, and read by MinimapTarget to shade enemy icons.
	/// </summary>
	public int XP_price;
	/// <summary>
	/// Upper bound on dropCount in GenerateLoot; Init adds one per 15 levels, multiplies it for
	/// elite and boss mobs and clamps it to 0–40.
	/// </summary>
	public int maxLoot = 6;
	public bool _fem = false;
	public int Armor;
	public GameObject Coin1, Coin2, Coin3, Coin4, Coin5; // медяк, серебрянка, золотая, платинка, алмазная
	public List<ItemDrop> dropHeals;
	public List<SO_Item> dropTrash;
	public List<SO_Item> dropItems;
	/// <summary>
	/// When set, Death skips GameManager.CheckMobsOnFloor; InitializeSpawnedMob sets it for
	/// summoned mobs.
	/// </summary>
	public bool uncheckInGM = false;
	/// <summary>
	/// Loot objects spawned inactive by GenerateLoot and handed to GameManager.CreateLoot on Death.
	/// </summary>
	public List<GameObject> dropedGo = new List<GameObject>();
	public bool useLevelBonuses = true;
	public enum MobClassess {animal, undead, humanoid, mutant, elemental, demon, OTHER, mechanism};
	public MobClassess mobClass;
	public enum MobPriority {normal, upper, elite, hero, miniBoss, boss};
	public MobPriority mobPriority = MobPriority.normal;
	/// <summary>
	/// normal means no upper; _endValue only bounds the random pick in GetUpper and has no case of
	/// its own.
	/// </summary>
	public enum MobUppers {normal, ghostly, big, poison_1, poison_2, mad, vampire, strong, demonic, _endValue};
	public MobUppers upper;
	public Color TargetOutline;
	private SFPolygon _sfPolygon;
	/// <summary>
	/// Keeps UseUppers from applying an upper twice; cleared again when an upper is rejected for
	/// this mob.
	/// </summary>
	private bool upperWasUsed = false;

	public override void Init () {
		// Without the GameManager singleton the whole setup, including base Init and loot, is
		// skipped.
		if (!GameManager.Instance) {
			return;
		}
		if (autoSetLvl) {
			lvl = Generation.GetRandomMobLvl ();
		}
		if (useLevelBonuses) {
			// Levels below normalLvl are raised to it with a 75% chance, so some mobs stay weaker
			// than the area's normal level.
			if (lvl < 1) {
				lvl = 1;
			} else if (lvl < normalLvl && UnityEngine.Random.value < 0.75f) {
				lvl = normalLvl;
			}
			if (!ctrl) {
				ctrl = GetComponent <Controller> ();
			}
			// шанс апгрейда в апперы +
			bool upperRolled = false;
			// Only normal-priority AI mobs of level 10 or more can roll an upper. The condition is
			// (lvl > 20 × normalLvl and one 15% draw) or a separate 8.5% draw, and mobs with
			// ESCAPE_APPROACHING are excluded.
			if (ctrl is AIController &&
			    mobPriority == MobPriority.normal &&
			    lvl >= 10) {
				if ((lvl > normalLvl * 20 && UnityEngine.Random.value < 0.15f || UnityEngine.Random.value < 0.085f) &&
				    !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.ESCAPE_APPROACHING)) {
					upperRolled = true;
					// A successful roll still only applies an upper when the AI has no
					// followTarget, or on a further 10% chance; either way upperRolled stays true.
					if (!((AIController)ctrl).followTarget || UnityEngine.Random.value < 0.1f) {
						GetUpper ();
					}
				}
			}
			// если бонусы получаются в префабе, upper - не 0
			if (!upperRolled && ctrl is AIController && upper != MobUppers.normal && !upperWasUsed) {
				UseUppers ();
			}
			// Example for lvl 20: HP_max × 1.9, attackDamage × 1.8, mobPrice × 2.2, XP_price
			// (below) × 1.8.
			HP_max *= 1 + 0.045f * lvl;
			attackDamage *= 1 + 0.04f * lvl;
			mobPrice = (int)(mobPrice * (1 + 0.06f * lvl));
			// Example: maxLoot 6 at lvl 20 becomes 6 + 1 = 7; an elite then gets round(12.6) = 13,
			// a boss round(24.5) = 25.
			maxLoot += lvl / 15;
			if (mobPriority == MobPriority.elite) {
				maxLoot = Mathf.RoundToInt (maxLoot * 1.8f);
			} else if (mobPriority == MobPriority.boss) {
				maxLoot = Mathf.RoundToInt (maxLoot * 3.5f);
			}
			maxLoot = Mathf.Clamp (maxLoot, 0, 40);
			if (mobPriority != MobPriority.boss && autoSetScale) {
				// Scale grows 0.4% per level, then only the x component is clamped to a band
				// chosen by level and used for all three axes. Example: lvl 20 on scale 1 gives
				// 1.08, inside 0.8–1.3, then a random factor of 0.93–1.025 is applied.
				transform.localScale *= 1 + 0.004f * lvl;
				float _sc = transform.localScale.x;
				if (lvl < 40) {
					_sc = Mathf.Clamp (_sc, 0.8f, 1.3f);
				} else if (lvl < 120) {
					_sc = Mathf.Clamp (_sc, 1f, 1.6f);
				} else {
					_sc = Mathf.Clamp (_sc, 1.2f, 2f);
				}
				_sc *= UnityEngine.Random.Range (0.93f, 1.025f);
				transform.localScale = new Vector3 (_sc, _sc, _sc);
			}
			XP_price = (int)(XP_price * (1 + 0.04f * lvl));
			// 30% of mobs, and every NO_BODY mob, lose WALKABLE.
			if (UnityEngine.Random.value < 0.3f || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY)) {
				if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.WALKABLE)) {
					((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.WALKABLE);
				}
			}
		}
		// Cached before base Init so EnableShadows below does not have to search for it.
		if (GetComponentInChildren <SFPolygon> ()) {
			_sfPolygon = GetComponentInChildren<SFPolygon>();
		}
		base.Init ();
		// Loot is rolled once at spawn; mobs with no price get none.
		if (mobPrice > 0) {
			GenerateLoot ();
		}
		if (SettingsManager.Instance) {
			EnableShadows(SettingsManager.Instance.vid_shadows.isOn);
		}
	}

	[PunRPC]
	public void AddToGM_RPC() {
		// Falls back to the object tagged GameController when the singleton is not yet assigned.
		if (GameManager.Instance) {
			GameManager.Instance.AddMob (GetComponent <AIController> ());
		} else {
			GameObject.FindGameObjectWithTag ("GameController").
				GetComponent<GameManager> ().AddMob (GetComponent <AIController> ());
		}
	}
	void GenerateLoot() {
		// Under Photon, only the owner of this object's PhotonView rolls loot; without a
		// PhotonView or a connection it is rolled locally.
		if (PhotonNetwork.IsConnected && GetComponent <PhotonView> () && !GetComponent <PhotonView> ().IsMine) { // loot only on owner
			return;
		}
		int curValue = 0;
		int pick = 0;
		int dropCount = 0;
		bool dropedTrash = false;
		bool dropedOther = false;
		// Each pass adds at least 1 to curValue, so the loop ends after at most mobPrice passes
		// even when nothing drops; dropped items add their value on top, and dropCount caps the
		// number of drops.
		while (curValue < mobPrice && dropCount < maxLoot) {
			curValue++;
			// The local player's art_itemDropChanceMod is subtracted from the roll, so a positive
			// modifier makes the coin and heal branch more likely.
			float _rnd = UnityEngine.Random.value - (GameManager.Instance && GameManager.Instance.Player_Mine() ?
				GameManager.Instance.Player_Mine().art_itemDropChanceMod : 0);
			// The threshold is 0.986, lowered by 0.015 each until trash and until an item has
			// dropped, and by 0.22 for bosses or 0.14 for heroes and mini-bosses. Example: a
			// normal mob with nothing dropped yet takes the rare branch when _rnd is 0.956 or
			// more.
			if (_rnd < 0.986f - (!dropedTrash ? 0.015f : 0) - (!dropedOther ? 0.015f : 0) - 
			    (mobPriority == MobPriority.boss ? 0.22f : (mobPriority == MobPriority.hero || mobPriority == MobPriority.miniBoss) ? 0.14f : 0)) {
				if (UnityEngine.Random.value < 0.65f) { 
					// лут монет
					float _number = UnityEngine.Random.value;
					// Higher coin tiers are reached when the roll falls under mobPrice divided by
					// a per-tier constant. Example: mobPrice 120 gives Coin5 below 0.2, Coin4
					// below 0.3, Coin3 below 0.5, and otherwise Coin2, since 120/115 exceeds 1. A
					// missing prefab lets the roll fall to the next tier.
					if (_number < mobPrice / 600f && Coin5) { // 5) алмаз
						curValue += Coin5.GetComponent <ItemDrop> ().PricePerUnit * Coin5.GetComponent <ItemDrop> ().Value;
						dropedGo.Add (PhotonNetwork.Instantiate (Coin5.name, transform.position, Quaternion.identity, 0));
					} else if (_number < mobPrice / 400f && Coin4) { // 4) платик
						curValue += Coin4.GetComponent <ItemDrop> ().PricePerUnit * Coin4.GetComponent <ItemDrop> ().Value;
						dropedGo.Add (PhotonNetwork.Instantiate (Coin4.name, transform.position, Quaternion.identity, 0));
					} else if (_number < mobPrice / 240f && Coin3) { // 3) золотой
						curValue += Coin3.GetComponent <ItemDrop> ().PricePerUnit * Coin3.GetComponent <ItemDrop> ().Value;
						dropedGo.Add (PhotonNetwork.Instantiate (Coin3.name, transform.position, Quaternion.identity, 0));
					} else if (_number < mobPrice / 115f && Coin2) { // 2) серебрянка
						curValue += Coin2.GetComponent <ItemDrop> ().PricePerUnit * Coin2.GetComponent <ItemDrop> ().Value;
						dropedGo.Add (PhotonNetwork.Instantiate (Coin2.name, transform.position, Quaternion.identity, 0));
					} else if (Coin1) { // 1) медяк
						curValue += Coin1.GetComponent <ItemDrop> ().PricePerUnit * Coin1.GetComponent <ItemDrop> ().Value;
						dropedGo.Add (PhotonNetwork.Instantiate (Coin1.name, transform.position, Quaternion.identity, 0));
					} else {
						// With no Coin1 assigned the pass drops nothing and dropCount is not
						// increased.
						continue;
					}
					dropedGo [dropedGo.Count - 1].GetComponent <ItemDrop> ().DefInit ();
					// Drops stay hidden until Death passes dropedGo to GameManager.CreateLoot.
					dropedGo [dropedGo.Count - 1].SetActive (false);
				} else { // лут хилок
					// Heals drop on 55% of the non-coin passes, and only when the list has
					// entries.
					if (UnityEngine.Random.value >= 0.55f || dropHeals.Count <= 0) {
						continue;
					}
					pick = dropHeals.Count == 1 ? 0 : UnityEngine.Random.Range (0, dropHeals.Count);
					curValue += dropHeals [pick].PricePerUnit * dropHeals [pick].Value;
					dropedGo.Add (PhotonNetwork.Instantiate (dropHeals [pick].gameObject.name, transform.position, Quaternion.identity, 0));
					dropedGo [dropedGo.Count - 1].SetActive (false);
				}
				dropCount++;
			} else {
				// лут любых предметов на выбор
				if (UnityEngine.Random.value < 0.85f && _rnd < 0.992f && dropItems.Count > 0) {
					int tries = 0;
					// Uses the object tagged Player, not the network's local player, to skip items
					// already owned.
					Character _player = GameObject.FindGameObjectWithTag ("Player").GetComponent <Character> ();
					while (true) { // ищем предмет пока выполняются условия
						pick = UnityEngine.Random.Range (0, dropItems.Count);
						tries++;
						// Gives up after 60 picks; null entries are logged and count as tries.
						if (tries > 60) {
							break;
						}
						if (!dropItems [pick]) {
							Debug.Log ("DROP ITEM IS EMPTY : " + gameObject.name);
							continue;
						}
						// An item qualifies when its PriceNormal / 10 is at most mobPrice, it is
						// not in the player's inventory or equipped list, and CanGenerateItem
						// allows it.
						if (dropItems [pick].PriceNormal / 10 <= mobPrice &&
						    !GameManager.ListContainsItem (_player.inventory, dropItems [pick])) {
							if (dropItems [pick] is SO_ItemEquip) {
								if (GameManager.ListContainsItem (_player.equiped, (SO_ItemEquip)dropItems [pick])) {
									continue;
								}
							}
							if (dropItems [pick].CanGenerateItem ()) {
								break;
							}
						}
					}
					// tries above 60 means no acceptable item was found, so this pass drops nothing.
					if (tries <= 60) {
						// For a boss the bound is 1.08, which _rnd cannot reach, so a found item
						// always drops; for other mobs a roll of 0.98 or more drops nothing.
						if (_rnd < 0.98f + (mobPriority == MobPriority.boss ? 0.1f : 0) && dropItems [pick].CanGenerateItem ()) {
							// Equipment counts as Price / 3 times its Quality, so better items use
							// up more of mobPrice.
							curValue += dropItems [pick].Price / 3 * (dropItems [pick] is SO_ItemEquip ? (int)((SO_ItemEquip)dropItems [pick]).Quality : 1);
							dropedGo.Add (dropItems [pick].CreateDrop (transform.position));
							dropedGo [dropedGo.Count - 1].GetComponent <ItemDrop> ().DefInit ();
							dropedGo [dropedGo.Count - 1].SetActive (false);
							// The item is removed from dropItems so this mob cannot drop it twice,
							// and it counts as two drops toward maxLoot.
							GameManager.RemoveItemFromList (ref dropItems, dropItems [pick], true);
							dropCount += 2;
							dropedOther = true;
						}
					}
				} else if (dropTrash.Count > 0 && UnityEngine.Random.value < 0.25f) {
					// Trash drops on 25% of the remaining passes, and when the player holds 12 or
					// more items only half of those rolls succeed.
					if (GameObject.FindGameObjectWithTag ("Player").GetComponent <Character> ().inventory.Count < 12 ||
					    UnityEngine.Random.value < 0.5f) {
						pick = dropTrash.Count == 1 ? 0 : UnityEngine.Random.Range (0, dropTrash.Count);
						curValue += dropTrash [pick].PriceNormal / 7;
						dropedGo.Add (dropTrash [pick].CreateDrop (transform.position));
						dropedGo [dropedGo.Count - 1].GetComponent <ItemDrop> ().DefInit ();
						dropedGo [dropedGo.Count - 1].SetActive (false);
						dropedTrash = true;
						GameManager.RemoveItemFromList (ref dropTrash, dropTrash [pick], true);
						dropCount++;
					}
				}
			}
		}
	}
		
	protected void GetUpper() {
		// Range over ints excludes the upper bound, so the pick is one of ghostly through demonic,
		// never normal or _endValue.
		upper = (MobUppers)UnityEngine.Random.Range (1, (int)MobUppers._endValue);
		UseUppers ();
	}

	public void UseUppers() {
		if (upperWasUsed) {
			return;
		}
		// A rejected upper below resets the flag and upper to normal and returns before the shared
		// tail, so the mob keeps its stats and priority.
		if (upper != MobUppers.normal) {
			upperWasUsed = true;
		}
		float _oldScale;
		// The cast assumes an AIController; Init only reaches this with one.
		AIController aiCtrl = (AIController)ctrl;
		switch (upper) {
		case MobUppers.ghostly:
			// Ghostly is refused for friendly mobs and for mobs already without a body; otherwise
			// it moves the mob to the MonNoBody layer and makes it translucent.
			if (faction == Faction.Friendly || aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.NO_BODY)) {
				upperWasUsed = false;
				upper = MobUppers.normal;
				return;
			}
			HP_max *= 1.25f;
			HP_cur = HP_max;
			gameObject.layer = LayerMask.NameToLayer ("MonNoBody");
			aiCtrl.speed_move *= 1.25f;
			aiCtrl.animSpeed *= 1.2f;
			foreach (SpriteRenderer _sprite in gameObject.GetComponentsInChildren <SpriteRenderer> ()) {
				_sprite.color = new Color (1, 1, 1, 0.32f);
			}
			aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.NO_BODY);
			// Each upper multiplies the current x scale and applies it to all axes, on top of any
			// scaling done before this call.
			_oldScale = gameObject.transform.localScale.x * 1.2f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.big:
			HP_max *= 1.2f;
			HP_cur = HP_max;
			attackDamage *= 1.15f;
			aiCtrl.speed_move *= 0.9f;
			aiCtrl.animSpeed *= 0.8f;
			if (!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.STRENGTH_ATTACK)) {
				aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.STRENGTH_ATTACK);
			}
			if (aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_DISTANCE) && !aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.STRENGTH_DISTANCE)) {
				aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.STRENGTH_DISTANCE);
			}
			_oldScale = gameObject.transform.localScale.x * 1.45f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.poison_1:
			// Poison and vampire uppers need a melee or pikeman combat behavior and are refused
			// when the mob already has that effect.
			if (aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.POISON_ATTACK) ||
			    (!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_MELEE) &&
			    !aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_PIKEMAN))) {
				upperWasUsed = false;
				upper = MobUppers.normal;
				return;
			}
			HP_max *= 0.8f;
			HP_cur = HP_max;
			aiCtrl.speed_move *= 0.9f;
			aiCtrl.animSpeed *= 0.85f;
			aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.POISON_ATTACK);
			foreach (SpriteRenderer _sprite in gameObject.GetComponentsInChildren <SpriteRenderer> ()) {
				_sprite.color = new Color (0.6f, 1, 0.75f, 1f);
			}
			_oldScale = gameObject.transform.localScale.x * 1.12f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.poison_2:
			if (faction == Faction.Friendly || aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.POISON_ATTACK) ||
				(!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_MELEE) &&
					!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_PIKEMAN))) {
				upperWasUsed = false;
				upper = MobUppers.normal;
				return;
			}
			HP_max *= 0.7f;
			HP_cur = HP_max;
			attackDamage *= 1.15f;
			aiCtrl.speed_move *= 0.95f;
			aiCtrl.animSpeed *= 0.95f;
			aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.POISON_ATTACK);
			// Poisonous mutants and animals also get SPAWN_SELF_ON_DIE, with themselves as the
			// object to spawn.
			if (mobClass == MobClassess.mutant || mobClass == MobClassess.animal) {
				aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.SPAWN_SELF_ON_DIE);
				aiCtrl.spawnedGo = gameObject;
			}
			foreach (SpriteRenderer _sprite in gameObject.GetComponentsInChildren <SpriteRenderer> ()) {
				_sprite.color = new Color (0.45f, 1, 0.55f, 1f);
			}
			_oldScale = gameObject.transform.localScale.x * 1.2f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.mad:
			HP_max *= 0.7f;
			HP_cur = HP_max;
			attackDamage *= 1.3f;
			aiCtrl.speed_move *= 1.4f;
			aiCtrl.animSpeed *= 1.25f;
			foreach (SpriteRenderer _sprite in gameObject.GetComponentsInChildren <SpriteRenderer> ()) {
				_sprite.color = new Color (1, 0.7f, 0.75f, 1f);
			}
			_oldScale = gameObject.transform.localScale.x * 1.25f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.vampire:
			if (aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.VAMPIRE) ||
				(!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_MELEE) && 
					!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_PIKEMAN))) {
				upperWasUsed = false;
				upper = MobUppers.normal;
				return;
			}
			HP_max *= 0.8f;
			HP_cur = HP_max;
			attackDamage *= 1.05f;
			aiCtrl.speed_move *= 1.3f;
			aiCtrl.animSpeed *= 1.2f;
			aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.VAMPIRE);
			foreach (SpriteRenderer _sprite in gameObject.GetComponentsInChildren <SpriteRenderer> ()) {
				_sprite.color = new Color (1, 0.6f, 0.85f, 0.9f);
			}
			_oldScale = gameObject.transform.localScale.x * 1.15f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.strong:
			HP_max *= 1.2f;
			HP_cur = HP_max;
			attackDamage *= 1.25f;
			aiCtrl.speed_move *= 0.8f;
			aiCtrl.animSpeed *= 0.85f;
			if (!aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.STRENGTH_ATTACK)) {
				aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.STRENGTH_ATTACK);
			}
			if (aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.COMBAT_DISTANCE) && !aiCtrl.behaviorsList.Contains (AIController.BEHAVIORS.STRENGTH_DISTANCE)) {
				aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.STRENGTH_DISTANCE);
			}
			aiCtrl.behaviorsList.Add (AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF);
			// Strong mobs also apply the stuning debuff on melee hits.
			ctrl.AttackDebuff = stuning;
			_oldScale = gameObject.transform.localScale.x * 1.4f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		case MobUppers.demonic:
			// Already-demonic mobs are refused; others become demons and gain +50 Armor on top of
			// the multipliers.
			if (mobClass == MobClassess.demon) {
				upperWasUsed = false;
				upper = MobUppers.normal;
				return;
			}
			foreach (SpriteRenderer _sprite in gameObject.GetComponentsInChildren <SpriteRenderer> ()) {
				_sprite.color = new Color (1, 0.5f, 0.55f, 1f);
			}
			mobClass = MobClassess.demon;
			HP_max *= 1.2f;
			HP_max += 20f;
			attackDamage += 2f;
			Armor += 50;
			HP_cur = HP_max;
			aiCtrl.speed_move *= 1.25f;
			aiCtrl.animSpeed *= 1.2f;
			_oldScale = gameObject.transform.localScale.x * 1.15f;
			gameObject.transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
			break;
		default:
			break;
		}
		Debug.Log("CREATED UPPER MOB " + gameObject.name + " : " + upper.ToString());
		// Every applied upper adds the saved "realDeep" value to HP_max. Example: realDeep 9 adds
		// 9 HP, adds clamp(3, 0.5, 10) = 3 damage and raises lvl by a random amount between 0.5
		// and 1.5 × normalLvl.
		HP_max += FileBasedPrefs.GetInt("realDeep", 0);
		HP_cur = HP_max;
		if (FileBasedPrefs.GetInt("realDeep", 0) > 3) {
			attackDamage += Mathf.Clamp(FileBasedPrefs.GetInt("realDeep", 0) / 3f, 0.5f, 10);
		}
		if (FileBasedPrefs.GetInt("realDeep", 0) > 4) {
			lvl += (int)UnityEngine.Random.Range(normalLvl * 0.5f, normalLvl * 1.5f);
		}
		// From Init this runs before the level multipliers, so the raised level, price and XP are
		// scaled again there.
		mobPrice = (int)(mobPrice * 1.5f);
		XP_price = (int)(XP_price * 1.5f);
		// Marking the mob as upper also keeps Init's elite and boss loot branches from applying.
		mobPriority = MobPriority.upper;
	}

	// SHADOWS =================================
	public void EnableShadows(bool active) {
		// Looks the polygon up again when Init has not cached it, so this can be called from
		// settings at any time.
		if (!_sfPolygon) {
			_sfPolygon = GetComponentInChildren <SFPolygon> ();
		}
		if (_sfPolygon) {
			_sfPolygon.enabled = active;
		}
	}

	// выделение цели; если цель под светом
	public void UpdateTargetProperties (bool selected, bool torch = false) {
		// Regeneration is blocked only while the mob is both selected and lit by a torch.
		if (selected && torch) {
			canRegen = false;
		} else {
			canRegen = true;
		}
	}

	/// <summary>
	/// Инициализация призванного мобика - умрет автоматом через time секунд, убрать со счетчика уровня, автоматом добавится в GameManager
	/// </summary>
	public void InitializeSpawnedMob(float time) {
		// autoAddToGM makes the controller register the mob, and uncheckInGM keeps its death from
		// counting in CheckMobsOnFloor.
		autoSetLvl = true;
		uncheckInGM = true;
		GetComponent <AIController> ().autoAddToGM = true;
		StartCoroutine(KillDelay(time));
	}

	IEnumerator KillDelay(float time) {
		yield return new WaitForSeconds(time);
		// Immortality flags are cleared first so the lethal damage below cannot be ignored.
		if (((AIController)ctrl).additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL)) {
			GetComponent <AIController> ().additional_behaviorsList.Remove (AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);
		}
		alive = true;
		Immortal = false;
		StopPetsImmortal ();
		// Deals five times HP_max; if the mob still counts as alive afterwards, OnDie is called
		// directly so the death always happens before the object is destroyed.
		SetDamage (HP_max * 5f, 1f, false, null, false, true);
		if (alive) {
			OnDie (null);
		}
		Destroy (gameObject);
	}

	[PunRPC]
	public override void Death()
	{
		if (!GameManager.Instance) {
			return;
		}
		// register my death in targets
		foreach (var _player in GameManager.Instance.playerList) {
			if (_player && _player.ctrl.playerTarget == this) {
				_player.ctrl.playerTarget = null;
				if (_player == GameManager.Instance.Player_Mine ()) {
					if (SettingsManager.Instance.main_autoTarget.isOn || 
						GameManager.Instance.Player_Mine ().GetComponent <PlayerController> ().lockTarget) {
						GameManager.Instance.Player_Mine().GetComponent <Controller>().UpdTarget(Vector2.zero);
					}
				}
			}
		}
		if (dead.Length > 0 && SettingsManager.Instance.main_blood.isOn) {
			// A single death prefab is placed slightly in front along -z and removed after 25
			// seconds; with several, each spawns with 30% chance and is flung with an impulse of
			// 28 in a random direction.
			if (dead.Length == 1) {
				Destroy(Instantiate(dead[0], transform.position - Vector3.forward, Quaternion.identity), 25);
			} else {
				for (int i = 0; i < dead.Length; i++) {
					if (UnityEngine.Random.value < 0.3f) {
						GameObject _dead = Instantiate(dead[i], transform.position, transform.rotation);
						_dead.GetComponent <Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range (-15, 15),
							UnityEngine.Random.Range (-15, 15)).normalized * 28f, ForceMode2D.Impulse);
						Destroy(_dead, 25);
					}
				}
			}
		}
		// XP and score go only to the local player's instance.
		if (GameManager.Instance.Player_Mine()) {
			GameManager.Instance.Player_Mine().AddXP(XP_price);
			((PlayerController)GameManager.Instance.Player_Mine().ctrl).AddScore(mobPrice);
		}
		GameManager.Instance.CreateLoot(dropedGo, this);
		CreateBlood();
		if (faction == Faction.Friendly) {
			// Friendly mobs are pets: the pet UI is told, and the player's spawned-mob list is
			// refreshed 0.1 seconds later.
			GameManager.Instance.PetUI.OnDie(this);
			GameManager.Instance.Player_Mine().ctrl.Invoke("UpdateSpawnedMobsList", 0.1f);
		}
		if (mobPriority == MobPriority.boss || mobPriority == MobPriority.miniBoss) {
			// Bosses with a BossAI run only its OnDeath; all other mobs run the AIController's
			// OnDeath followed by OnDeath_Root.
			if (ctrl is BossAI) {
				((BossAI)ctrl).OnDeath();
			} else {
				((AIController)ctrl).OnDeath();
				OnDeath_Root ();
			}
		} else {
			((AIController)ctrl).OnDeath();
			OnDeath_Root ();
		}
		if (!uncheckInGM) {
			GameManager.Instance.CheckMobsOnFloor (gameObject);
		}
		// The object is deactivated rather than destroyed, while the loot list given to CreateLoot
		// stays in use.
		gameObject.SetActive (false);
	}
}
