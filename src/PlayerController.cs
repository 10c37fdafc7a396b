/*
 * Controls a player character, both the locally controlled one and remote copies, which become
 * kinematic, non-simulated bodies. Update merges input from bindings, the on-screen joystick or
 * arrows, picks a facing from a mouse-ray target, a locked or auto target, the right stick or
 * movement, adjusts camera zoom, then ticks pets and spawned mobs before itself; FixedUpdate moves
 * and drives their AI physics ticks. Skill choices load per class from FileBasedPrefs and go out
 * over Photon when connected. The object persists across scene loads, as do owned pets.
 */
using System.Collections;
using c;
using InControl;
using Photon.Pun;
using UnityEngine;

public class PlayerController : Controller
{
	[Header("PlayerController")]
	public Vector2 _direction;

	private MovementArrows MA;

	public bool rotateToTarget;

	public bool autoTarget;

	public RightPanel RP;

	public GameObject targetCursor;

	/// <summary>
	/// Copy of targetCursor spawned by Init and left hidden here.
	/// </summary>
	private GameObject tC;

	private UltimateJoystick UJ;

	/// <summary>
	/// Raw score; GetScore reports it divided by ten.
	/// </summary>
	private int score;

	public bool lockTarget;

	[Header("Sounds")]
	public AudioClip[] DushSounds;

	/// <summary>
	/// Consecutive frames the mouse ray found no target; at 32 the target is dropped.
	/// </summary>
	private int counterForResetTarget;

	/// <summary>
	/// Earliest time for the next throttled target rotation in FixedUpdate.
	/// </summary>
	private float nextRotate;

	private int clearedFloors;

	private void Start()
	{
		Object.DontDestroyOnLoad(gameObject);
		if (controlled)
		{
			Init();
			LoadDefault();
			if (((Character)_creature).checkPet)
				LoadPets();
		}
		else
		{
			// Remote copies use the non-root animator and are taken out of physics, so physics
			// never moves them.
			GetComponent<Animator>().runtimeAnimatorController = GetComponent<Character>().animatorNotRoot;
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			GetComponent<Rigidbody2D>().simulated = false;
		}
	}

	public void AddScore(int value)
	{
		score += value;
	}

	public int GetScore()
	{
		// Integer division: a raw 25 reports 2.
		return score / 10;
	}

	private void LoadDefault()
	{
		Character character = (Character)_creature;
		// Online, the RPC reaches every client including this one; offline it is called directly.
		// Each skill index is the pref curSkill<class number>_spd, _str or _spc narrowed to a
		// byte.
		if (PhotonNetwork.IsConnected)
		{
			photonView.RPC("LoadDefaultRPC", RpcTarget.All, character.charClass, (byte)FileBasedPrefs.GetInt("curSkill" + (int)character.charClass + "_spd"), (byte)FileBasedPrefs.GetInt("curSkill" + (int)character.charClass + "_str"), (byte)FileBasedPrefs.GetInt("curSkill" + (int)character.charClass + "_spc"));
		}
		else
		{
			LoadDefaultRPC(character.charClass, (byte)FileBasedPrefs.GetInt("curSkill" + (int)character.charClass + "_spd"), (byte)FileBasedPrefs.GetInt("curSkill" + (int)character.charClass + "_str"), (byte)FileBasedPrefs.GetInt("curSkill" + (int)character.charClass + "_spc"));
		}
		if (PlayerInputManager.Instance)
			PlayerInputManager.Instance.UpdateSkillsIcons();
		else
			Object.FindObjectOfType<PlayerInputManager>().UpdateSkillsIcons();
	}

	[PunRPC]
	public void LoadDefaultRPC(CharacterClasses charClass, byte spd, byte str, byte spec)
	{
		// Only the three skill fields of the given class are set; other classes' fields and
		// unlisted classes are left unchanged.
		switch (charClass)
		{
		case CharacterClasses.WARRIOR:
			warriorSkill_Speed = (WarriorSkillsSpeed)spd;
			warriorSkill_Strength = (WarriorSkillsStrength)str;
			warriorSkill_Special = (WarriorSkillsSpecial)spec;
			break;
		case CharacterClasses.ARCHER:
			archerSkill_Speed = (ArcherSkillsSpeed)spd;
			archerSkill_Strength = (ArcherSkillsStrength)str;
			archerSkill_Special = (ArcherSkillsSpecial)spec;
			break;
		case CharacterClasses.WIZARD:
			wizardSkill_Speed = (WizardSkillsSpeed)spd;
			wizardSkill_Strength = (WizardSkillsStrength)str;
			wizardSkill_Special = (WizardSkillsSpecial)spec;
			break;
		case CharacterClasses.HUNTER:
			hunterSkill_Speed = (HunterSkillsSpeed)spd;
			hunterSkill_Strength = (HunterSkillsStrength)str;
			hunterSkill_Special = (HunterSkillsSpecial)spec;
			break;
		case CharacterClasses.BERSERKER:
			bersSkill_Speed = (BerserkerSkillsSpeed)spd;
			bersSkill_Strength = (BerserkerSkillsStrength)str;
			bersSkill_Special = (BerserkerSkillsSpecial)spec;
			break;
		case CharacterClasses.NECROM:
			NecroSPD = (NecromSkillSpeed)spd;
			NecroSTR = (NecromSkillStrength)str;
			NecroSPEC = (NecromSkillSpecial)spec;
			break;
		}
	}

	/// <summary>
	/// Runs from Start and again from Update while the creature is not initialed; each call spawns
	/// a new target cursor.
	/// </summary>
	public void Init()
	{
		if (!GameManager.Instance)
			GameManager.Instance = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
		_creature = GetComponent<Character>();
		MA = Object.FindObjectOfType<MovementArrows>();
		if (CameraController.Instance)
			CameraController.Instance.SetOrthographicSize(((Character)_creature).FOV_normal);
		RP = Object.FindObjectOfType<RightPanel>();
		tC = Object.Instantiate(targetCursor);
		tC.SetActive(false);
		SetSpawnedMobsPositions(true);
	}

	/// <summary>
	/// A pet matches when its creatureID plus the current character index equals the saved "pet" +
	/// curChar string, e.g. ID "Cat" matches "Cat2" when curChar is 2. It is added unless a pet
	/// named like that enum entry is already present. The UI check at the end runs only when no
	/// saved pet matched.
	/// </summary>
	public void LoadPets()
	{
		// Spawns the PetsDB resource when no instance exists; the next check still tests Instance
		// before use.
		if (PetsDB.Instance == null)
		{
			Object.Instantiate(Resources.Load("PetsDB"));
		}
		if (PetsDB.Instance)
		{
			for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
			{
				if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar")) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar"))
				{
					if (Pets != null && Pets.Count > 0)
					{
						foreach (GameObject pet in Pets)
						{
							if (string.Equals(pet.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString()))
							{
								return;
							}
						}
					}
					AddPet(PetsDB.Instance.LoadPet((PetsDB.Pets)i, true), false);
					return;
				}
			}
		}
		GameManager.Instance.CheckPetsUiRightButton();
	}

	/// <summary>
	/// Appends the pet, makes its AI follow this player with that as its first target, and
	/// registers it with the companion UI. Non-temporary pets are detached from any parent and kept
	/// across scene loads.
	/// </summary>
	public void AddPet(GameObject go, bool temp = false)
	{
		Pets.Add(go);
		// Pets[Pets.Count - 1] is the object just added.
		Pets[Pets.Count - 1].GetComponent<AIController>().followTarget = transform;
		Pets[Pets.Count - 1].GetComponent<AIController>().firstTarget = true;
		Pets[Pets.Count - 1].GetComponent<AIController>().OverlapTargets(false);
		if (GameManager.Instance)
		{
			GameManager.Instance.PetUI.AddCompanion(Pets[Pets.Count - 1].GetComponent<Creature>(), Pets[Pets.Count - 1].GetComponent<Creature>().icon);
		}
		if (!temp)
		{
			Pets[Pets.Count - 1].transform.SetParent(null);
			Object.DontDestroyOnLoad(Pets[Pets.Count - 1]);
			SetSpawnedMobsPositions(false);
		}
	}

	private void Update()
	{
		if (!controlled)
			return;
		if (!_creature.initialed)
		{
			Init();
			_creature.Init();
		}
		// The joystick is looked up only on phone input and only until one is found.
		if (GameManager.Instance.inputType == GameManager.InputTypes.PHONE && !UJ)
		{
			UJ = UltimateJoystick.GetUltimateJoystick("Movement");
		}
		// Death and inventory screens freeze facing, zoom and ticks for this player, its pets and
		// mobs.
		if (GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN || GameManager.Instance.screenState == GameManager.ScreenStates.INVENTORY)
			return;
		// Attack animation speed is AttackSpeed times the modifier, capped to 0..2.8, except while
		// the right panel is pressed.
		if (RP && !RP.panelPress)
			anim.SetFloat("speedAttack", Mathf.Clamp(((Character)_creature).AttackSpeed * attackSpeedMod, 0f, 2.8f));
		// Sources add up: bound input plus joystick on phone or arrows, so two at once can give a
		// length above 1.
		Vector2 move = KeyBinding.Instance.playerActions.Move;
		_direction = move;
		if (UJ && GameManager.Instance.inputType == GameManager.InputTypes.PHONE)
		{
			_direction.x += UJ.GetHorizontalAxis();
			_direction.y += UJ.GetVerticalAxis();
		}
		else if (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.ARROWS)
		{
			if (!MA)
				MA = Object.FindObjectOfType<MovementArrows>();
			_direction += MA.Direction();
		}
		if (Time.timeScale > 0f)
		{
			// Block, stealth or wizard special zoom toward FOV_mod; running zooms faster toward
			// 12% above FOV_normal; otherwise back to FOV_normal.
			if (anim.GetBool("Block") || stealth || anim.GetBool("WizSpecial"))
				CameraController.Instance.LerpOrthographicSize(((Character)_creature).FOV_mod, 0.06f);
			else if (run)
				CameraController.Instance.LerpOrthographicSize(((Character)_creature).FOV_normal * 1.12f, 0.14f);
			else
				CameraController.Instance.LerpOrthographicSize(((Character)_creature).FOV_normal, 0.06f);
		}
		// PC mouse aiming runs only when no target is held or auto-target is off, nothing is
		// locked, time runs and the player can move.
		if (GameManager.Instance.inputType == GameManager.InputTypes.PC && ((playerTarget == null) || !GameManager.Instance.autoTarget) && !lockTarget && Time.timeScale > 0f && canMove)
		{
			GameManager.Instance.mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 mouseDirection = (GameManager.Instance.mouseWorldPosition - (Vector2)transform.position).normalized;
			bool targetFound = false;
			float nearestSqrDistance = 99f;
			// The ray follows the current facing for the distance to the mouse; the facing turns
			// toward the mouse afterwards, at the Rotate call below.
			foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, transform.right, (GameManager.Instance.mouseWorldPosition - (Vector2)transform.position).magnitude, (int)targets))
			{
				// Only creatures of another faction with a clear line count; nearestSqrDistance
				// starts at 99, so hits beyond about 9.95 units are ignored.
				if (!hit.transform.GetComponent<Creature>() || hit.transform.GetComponent<Creature>().faction == _creature.faction)
					continue;
				if (!((transform.position - hit.transform.position).sqrMagnitude < nearestSqrDistance) || ObstacleToTarget(hit.transform.position, true))
					continue;
				// The old target's highlight is cleared before the new one is marked, passing the
				// torch flag.
				if (playerTarget is Mob)
					((Mob)playerTarget).UpdateTargetProperties(false, false);
				playerTarget = hit.transform.GetComponent<Creature>();
				if (playerTarget is Mob)
					((Mob)playerTarget).UpdateTargetProperties(true, _creature.torch);
				nearestSqrDistance = (transform.position - hit.transform.position).sqrMagnitude;
				targetFound = true;
				counterForResetTarget = 0;
			}
			if (!targetFound)
			{
				// A held target survives 32 consecutive frames without a hit, so brief ray misses
				// do not drop it.
				if (counterForResetTarget >= 32)
				{
					if (playerTarget && playerTarget is Mob)
						((Mob)playerTarget).UpdateTargetProperties(false, false);
					playerTarget = null;
				}
				else
				{
					counterForResetTarget++;
				}
			}
			Rotate(mouseDirection, false);
		}
		else if (playerTarget != null && (GameManager.Instance.autoTarget || lockTarget))
		{
			// Locked or auto targets override movement facing.
			RotateToTarget(true);
		}
		else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD && KeyBinding.Instance.playerActions.ActiveDevice.RightStick != Vector2.zero)
		{
			// With a target held, the right stick does not turn the player.
			if (!playerTarget)
				Rotate(KeyBinding.Instance.playerActions.ActiveDevice.RightStick, false);
		}
		else
		{
			Rotate(_direction, false);
		}
		if (!stealth)
			ArchSpecial(false);
		// Pets and spawned mobs are ticked only from here, so they pause whenever this Update
		// returns early.
		for (int i = 0; i < Pets.Count; i++)
		{
			if (Pets[i])
				Pets[i].GetComponent<Creature>().UpdateTick();
		}
		for (int j = 0; j < SpawnedMobs.Count; j++)
		{
			if (SpawnedMobs[j])
				SpawnedMobs[j].GetComponent<Creature>().UpdateTick();
		}
		UpdateTick();
	}

	private void FixedUpdate()
	{
		if (!controlled)
			return;
		Move(_direction);
		// Auto or locked target rotation happens at most once per 0.5 s.
		if (Time.time > nextRotate && (GameManager.Instance.autoTarget || lockTarget))
		{
			RotateToTarget(false);
			nextRotate = Time.time + 0.5f;
		}
		// A locked target that is inactive or farther than about 4.24 units (squared 18) triggers
		// UpdTarget with a zero vector.
		if (playerTarget && (!playerTarget.gameObject.activeInHierarchy || (myTransform.position - playerTarget.transform.position).sqrMagnitude > 18f) && lockTarget)
			UpdTarget(Vector2.zero);
		for (int i = 0; i < Pets.Count; i++)
		{
			if (Pets[i])
				Pets[i].GetComponent<AIController>().FixedUpdateTick();
		}
		for (int j = 0; j < SpawnedMobs.Count; j++)
		{
			if (SpawnedMobs[j])
				SpawnedMobs[j].GetComponent<AIController>().FixedUpdateTick();
		}
	}

	/// <summary>
	/// Dodge roll, callable over the network: needs canMove, staing above zero and a nonzero
	/// direction. Faces the direction, damages visible non-wall containers and pushes AI within 0.5
	/// units, then plays the roll, or the slow roll under 4 ST_cur, disables movement and spends 4
	/// ST_cur. With ST_cur at 2.5 the slow roll plays and ST_cur becomes -1.5.
	/// </summary>
	[PunRPC]
	public void Roll()
	{
		if (!canMove || !(staing > 0f) || _direction == Vector2.zero)
			return;
		// Normalizing also shortens the stored _direction, e.g. (1,1) becomes about (0.71,0.71).
		if (_direction.magnitude > 1f)
		{
			_direction.Normalize();
		}
		float angle = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg;
		myTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		foreach (Collider2D col in Physics2D.OverlapCircleAll(myTransform.position, 0.5f, (int)targets))
		{
			if (col.GetComponent<Container>() && !col.GetComponent<Container>().hide && col.tag != "Wall")
				col.GetComponent<Container>().SetDamage(1f, false, false);
			else if (col.GetComponent<AIController>())
				col.GetComponent<AIController>().PushMeFromPoint(myTransform.position, 0.25f);
		}
		// Clearing Reset first keeps a pending Reset trigger from firing alongside the roll.
		anim.ResetTrigger("Reset");
		if (_creature.ST_cur >= 4f)
			anim.SetTrigger("roll");
		else
			anim.SetTrigger("rollSlow");
		canMove = false;
		_creature.ST_cur -= 4f;
		StartCoroutine(RollCloudCoroutine(transform.position));
	}

	/// <summary>
	/// After 0.125 s plays a random dash sound when any exist and SFXController is present, then
	/// spawns a roll cloud at the start position that is destroyed 2 s later.
	/// </summary>
	private IEnumerator RollCloudCoroutine(Vector2 position)
	{
		yield return new WaitForSeconds(0.125f);
		if (SFXController.Instance && DushSounds.Length != 0)
		{
			int soundIndex = 0;
			if (DushSounds.Length > 1)
			{
				// The upper bound is exclusive for integers, so every index is valid.
				soundIndex = Random.Range(0, DushSounds.Length);
			}
			SFXController.Instance.PlaySFX(DushSounds[soundIndex]);
		}
		Object.Destroy(Object.Instantiate(RollClouds, position, Quaternion.identity), 2f);
	}

	public void ClearedFloorsIncrement()
	{
		clearedFloors++;
	}

	public void ClearedFloorsSet(int value)
	{
		// Negative values are ignored.
		if (value >= 0)
			clearedFloors = value;
	}

	public int GetClearedFloorsCount()
	{
		return clearedFloors;
	}

	/// <summary>
	/// True only when a current pet's creatureID equals the enum name of the saved pet for the
	/// current character, matched as in LoadPets.
	/// </summary>
	public bool HasOwnPet()
	{
		if (PetsDB.Instance == null)
		{
			Object.Instantiate(Resources.Load("PetsDB"));
		}
		if (PetsDB.Instance && Pets != null && Pets.Count > 0)
		{
			for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
			{
				if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar")) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar"))
				{
					foreach (GameObject pet in Pets)
					{
						if (string.Equals(pet.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString()))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public bool HasPets()
	{
		// Spawned mobs count as well as pets.
		return Pets.Count > 0 || SpawnedMobs.Count > 0;
	}

	/// <summary>
	/// Searches both pets and spawned mobs by creatureID.
	/// </summary>
	public bool HasPet(string name)
	{
		if (HasPets())
		{
			foreach (GameObject pet in Pets)
			{
				if (pet.GetComponent<Creature>().creatureID == name)
				{
					return true;
				}
			}
			foreach (GameObject spawnedMob in SpawnedMobs)
			{
				if (spawnedMob.GetComponent<Creature>().creatureID == name)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Applies the faction to every pet and spawned mob.
	/// </summary>
	public void ChangePetsFaction(Factions faction)
	{
		foreach (GameObject pet in Pets)
		{
			pet.GetComponent<Creature>().faction = faction;
		}
		foreach (GameObject spawnedMob in SpawnedMobs)
		{
			spawnedMob.GetComponent<Creature>().faction = faction;
		}
	}

	[PunRPC]
	public void ShakeCameraInstance(float time, float str, bool ignoreControlled = false)
	{
		if (CameraController.Instance)
			CameraController.Instance.Shake(time, str, ignoreControlled);
	}
}
