/*
 * Runs the light tutorial scene as a state machine driven by the `States` enum. Every transition
 * goes through `ChangeState`, which runs that state's setup once: UI masks, mentor dialogue index,
 * doors, objective text and hint messages. `Update` and `FixedUpdate` poll for the player actions
 * that finish a state, such as moving, hitting the dummy, equipping the axe, clearing rats or
 * defeating the boss. The public methods advance the same machine from outside, and
 * `EndOfTutorial` steps to the next enum value. `Start` must run `Initialize` before the player
 * exists; it then waits for the player and clears their inventory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocationManager_TutorialLight : ScriptManager
{
	#region VARIABLES

	/// <summary>
	/// Static flags, so their values outlive this instance and any scene reload; `Awake` resets all
	/// three to false, and `ChangeState` turns each one back on in the state that teaches that
	/// attack.
	/// </summary>
	public static bool CanUse_AttackSpd = true, CanUse_AttackSpec = true, CanUse_AttackStr = true;

	[Header("Data")]
	public AudioClip messageSound;
	[Header("UI objects")]
	public GameObject Stick;
	public GameObject AtckSpd, AtckStr, AtckSpec, AtckSpd2, AtckStr2, AtckSpec2;
	public GameObject StatsAndInv;
	public GameObject StickMask, SkillsMask, StatsAndInvMask, RightUpMask, knobMask;
	public GameObject RightPanelHand;
	public GameObject BossStats;
	public Image[] BossStatesHPs;
	public Text BossStatesName;
	public Text QuestText;
	public RectTransform StatsHeader;
	public GameObject[] DISABLE_ME;
	[Header("Scene objects")]
	public NPC Mentor;
	public Creature Dummy;
	public UO_Door door, door2, door3, door4, door5;
	public Container chestWithShield;
	public GameObject EnableBoss, DisableBoss;
	public GameObject Spawners;
	public Mob Boss;
	[Header("Other objects")]
	public GameObject AxeDrop;
	public SO_Item AxeItem;
	public List<GameObject> Rats;
	public List<GameObject> Rats2;
	public List<GameObject> BossSquad;
	public UIArrowToTarget arrow;
	public GameObject MentorHelpTable;
	[Header("Tutorial's mask positions")]
	public Vector2 posShowInventory;
	public Vector2 posSelectAxe, posEquipAxe;
	/// <summary>
	/// Only indices 0 to 2 are used; `ShowTutorialKnob` toggles or destroys them.
	/// </summary>
	public GameObject[] knobObjects;

	TutorialNew tutorial;
	/// <summary>
	/// Holds the `GameManager` found in `Awake`; the code also uses `GameManager.Instance`, and
	/// both are treated as the same object.
	/// </summary>
	GameManager GM;
	/// <summary>
	/// Holds the mentor's `UO_Dialogue` component; `SetTarget` followed by `OnUse` is the sequence
	/// used here to open the mentor's dialogue.
	/// </summary>
	UO_Dialogue UO;
	SFXController SFX;
	
	public States state;
	/// <summary>
	/// Order matters, because `EndOfTutorial` advances by adding 1 to the current value; for
	/// example `MoveToMe` + 1 is `FightLightStrike`. Inserting or reordering members changes which
	/// state follows which.
	/// </summary>
	public enum States { Initialize, MoveToMe, FightLightStrike, ReturnAfterLightStrike, GiveAxe, EquipAxeShowInventory, EquipAxeSelectAxe, EquipAxeEquip, KillMobs, KillThisRats, KillRatsDONE, KillThemAll2, TalkWithMentor2, TalkWithMentorRunSuccess, KillBossStart, KillBossProcess, RUN, END, _default }
	/// <summary>
	/// Cached on first use in the `END` branch of `FixedUpdate`; it can still be null when `RUN`
	/// starts, so that case looks it up directly.
	/// </summary>
	Transform stairs;
	/// <summary>
	/// Movement speed restored to the player whenever a state unfreezes them after setting speed to
	/// 0.
	/// </summary>
	float defSpeed = 7.5f;

	/// <summary>
	/// Set by `InvokeIfPlayerDontMove` once the movement hint is shown, so `FixedUpdate` can hide
	/// the hint on the first movement input.
	/// </summary>
	bool wsad;
	/// <summary>
	/// Set by `YouCanRUN` for PC and gamepad; cleared when the run key is pressed while moving.
	/// </summary>
	bool canMeRun; 
	/// <summary>
	/// Set by `ShowRightPanelHand` for any other input type; cleared once the player moves while
	/// the right panel is pressed.
	/// </summary>
	bool RunTutorial;
	/// <summary>
	/// Guards the run message so `RequestMessage` is sent only once, even though the condition
	/// stays true for many frames.
	/// </summary>
	bool hideTutoriRun;

	#endregion

	private void Awake() 
	{
		// Starts from `_default` so that `ChangeState(Initialize)` in `Start` passes the
		// same-state guard and runs its setup.
		state = States._default;

		tutorial = FindObjectOfType<TutorialNew>();
		GM = FindObjectOfType<GameManager>();

		UO = Mentor.GetComponent<UO_Dialogue>();
		arrow = FindObjectOfType<UIArrowToTarget>();

		MentorHelpTable.SetActive(false);

		// Stored before the scene starts.
		FileBasedPrefs.SetInt("curChar", 0);
		CanUse_AttackSpd = false;
		CanUse_AttackSpec = false;
		CanUse_AttackStr = false;
	}

	private IEnumerator Start() 
	{
		ChangeState(States.Initialize);

		// Assumes every entry is assigned; a null slot would throw and stop the coroutine before
		// the inventory is cleared.
		for (int i = 0; i < DISABLE_ME.Length; i++)
			DISABLE_ME[i].SetActive(false);
		
		// Polls once per physics step until the player object exists, because the inventory can
		// only be cleared after that.
		while (GameManager.Instance == null || GameManager.Instance.Player_Mine() == null)
			yield return new WaitForFixedUpdate();

		GameManager.Instance.Player_Mine().inventory.Clear();
	}

	private void Update() 
	{
		// The two run-hint modes are exclusive: `canMeRun` covers keyboard and gamepad, and
		// `RunTutorial` covers the right-panel hand.
		if (canMeRun)
		{
			if (KeyBinding.Instance.playerActions.Run.IsPressed && GM.Player_Mine().Direction != Vector2.zero)
			{
				tutorial.HideTutorialMessage();
				canMeRun = false;
			}
		}
		else if (RunTutorial && RightPanel.Instance.panelPress)
		{
			if (!hideTutoriRun)
			{
				tutorial.RequestMessage(true);
				hideTutoriRun = true;
			}

			if (GM.Player_Mine().Direction != Vector2.zero)
			{
				RightPanelHand.SetActive(false);
				RunTutorial = false;
			}
		}

		// The inventory steps are checked every frame. Each branch returns after a transition so
		// no later code runs in the same frame with stale state.
		if (state == States.EquipAxeShowInventory)
		{
			if (GM.screenState == GameManager.ScreenStates.INVENTORY) 
			{
				// Restores normal time on reaching the inventory screen and preselects slot 0,
				// where `EquipAxeSelectAxe` places the axe.
				Time.timeScale = 1;
				tutorial.RequestMessage(true);

				GameManager.Instance.Inventory.selectedIndex = 0;
				return;
			}
		}
		else if (state == States.EquipAxeSelectAxe)
		{
			// If the selection is still slot 0 when this state begins, the step moves on to
			// `EquipAxeEquip` on the next frame.
			if (GameManager.Instance.Inventory.selectedIndex == 0)
			{
				ChangeState(States.EquipAxeEquip);
				return;
			}
		}
		else if (state == States.EquipAxeEquip)
		{
			// Keeps slot 0 selected and its detail view open every frame, so the player can only
			// press equip on the axe.
			if (GameManager.Instance.Inventory.selectedIndex != 0 || !GameManager.Instance.Inventory.detImage.gameObject.activeInHierarchy)
			{
				GameManager.Instance.Inventory.selectedIndex = 0;
				GameManager.Instance.Inventory.OnSlotDown(0);
			}

			// Compares by item name, not by reference, so any weapon whose `Name` equals the axe's
			// name counts as equipped.
			if (GM.Player_Mine().Weapon && GM.Player_Mine().Weapon.Name == AxeItem.Name)
			{
				GameManager.Instance.Inventory.butDrop.interactable = true;
				ChangeState(States.KillMobs);
				return;
			}
		}
		else if (state == States.KillBossProcess)
		{
			if (KeyBinding.Instance.playerActions.Attack_Str.WasPressed)
				tutorial.HideTutorialMessage();

			// Fight ends below 1 HP rather than at 0; otherwise every HP bar shows the current/max
			// ratio, for example 30 of 120 fills 0.25.
			if (Boss.HP_cur < 1f)
			{
				ChangeState(States.RUN);
				return;
			}
			else
				foreach (Image im in BossStatesHPs)
					im.fillAmount = Boss.HP_cur / Boss.HP_max;
		}
	}

	private void FixedUpdate() 
	{
		// Calls `HealMe` on every physics step while the player's HP is 8 or less.
		if (GM.Player_Mine() && GM.Player_Mine().HP_cur <= 8)
			GM.HealMe();

		if (wsad)
		{
			if (state == States.MoveToMe)
			{
				if (GM.Player_Mine().Direction != Vector2.zero)
				{
					tutorial.HideTutorialMessage(); 
					wsad = false;
					return;
				}
			}
		}

		if (state == States.GiveAxe)
		{
			// Both branches lead to `EquipAxeShowInventory`, so the inventory lesson runs whether
			// the axe went into the bag or was already in hand.
			if (GM.Player_Mine().InventoryContainsItem(AxeItem))
			{
				ChangeState(States.EquipAxeShowInventory);
				return;
			}
			else if (GM.Player_Mine().Weapon && GM.Player_Mine().Weapon.Name == AxeItem.Name)
			{
				// The equipped axe goes through `EquipThisItemButton` with the selected index
				// temporarily set to -6, and the index is then restored to slot 0.
				GameManager.Instance.Inventory.selectedIndex = -6;
				GM.Inventory.EquipThisItemButton();
				GameManager.Instance.Inventory.selectedIndex = 0;
				ChangeState(States.EquipAxeShowInventory);
				return;
			}
		}
		else if (state == States.FightLightStrike)
		{
			// Advances after at least 9 damage; for example, with `HP_max` 20 the step ends once
			// the dummy is at 11 HP or less.
			if (Dummy.HP_cur <= Dummy.HP_max - 9)
			{
				tutorial.HideTutorialMessage();
				ChangeState(States.ReturnAfterLightStrike);
				return;
			}
		}
		else if (state == States.KillThisRats)
		{
			// Drops killed or deactivated rats first, so the arrow always points at a living one;
			// an empty list ends the step.
			ListNormalize(ref Rats);

			if (Rats.Count > 0)
				arrow.ChangeTarget(Rats[0].transform);
			else
			{
				arrow.ChangeTarget(null);
				ChangeState(States.KillRatsDONE);
			}
		}
		else if (state == States.KillThemAll2)
		{
			if (KeyBinding.Instance.playerActions.Attack_Spec.WasPressed)
				tutorial.HideTutorialMessage();

			// Same pattern as the first rat group; once the list is empty the mentor's second
			// report step begins.
			ListNormalize(ref Rats2);

			if (Rats2.Count > 0)
				arrow.ChangeTarget(Rats2[0].transform);
			else
			{
				arrow.ChangeTarget(null);
				ChangeState(States.TalkWithMentor2);
			}
		}
		else if (state == States.RUN)
		{
			// Squared distance, so 3 means about 1.73 units. The mentor follows and faces the
			// player only while farther than that.
			var dist = (Mentor.transform.position - GM.Player_Mine().transform.position).sqrMagnitude;
			if (dist > 3)
			{
				((AIController)Mentor.ctrl).MoveMain(GM.Player_Mine().transform.position, dist);
				Mentor.ctrl.Rotate((Vector2)(GM.Player_Mine().transform.position - Mentor.transform.position));
			}
		}
		else if (state == States.END)
		{
			// Runs only while the mentor is active and has no AI target. Deactivating the mentor
			// at the stairs ends this branch for good.
			if (Mentor.gameObject.activeInHierarchy && !((AIController)Mentor.ctrl).HasTarget())
			{
				if (!stairs) 
					stairs = FindObjectOfType<Stairs>().transform;

				var dist = (Mentor.transform.position - stairs.position).sqrMagnitude;
				// A squared distance of 1 is also 1 unit. The mentor walks toward the fixed point
				// (72.5, 24.5) and turns toward the stairs until within that range.
				if (dist > 1)
				{
					((AIController)Mentor.ctrl).MoveMain(new Vector2(72.5f, 24.5f), dist);
					Mentor.ctrl.Rotate((Vector2)(stairs.transform.position - Mentor.transform.position));
				}
				else
				{
					Mentor.gameObject.SetActive(false);
					SFXController.Instance.PlaySFX(GM.UseStairsSFX);
				}
			}
		}
	}

	/// <summary>
	/// Walks backward so that `RemoveAt` never shifts entries not yet checked. The `== null` test
	/// uses Unity's overload, which also catches destroyed objects.
	/// </summary>
	void ListNormalize(ref List<GameObject> list)
	{
		if (list.Count > 0)
			for (int i = list.Count - 1; i >= 0; i--)
				if (list[i] == null || !list[i].activeInHierarchy) list.RemoveAt(i);
	}

	/// <summary>
	/// Entry actions for each state; they are the only place most scene objects change.
	/// </summary>
	public void ChangeState(States s)
	{
		// Repeated requests for the current state are ignored, so polling code can call this every
		// frame without rerunning setup.
		if (state == s)
			return;

		state = s;
		switch (state)
		{
			case States.Initialize: 
				// A `lang` value of 0 selects English. Any other value selects the alternate text,
				// with a different opening line when `maxRaids` is 3 or more.
				if (FileBasedPrefs.GetInt("lang") == 0)
					tutorial.ShowMessage(new string[] { "Ah, a new recruit! Perfect. Where do you hail from, lad?.. Oh, it doesn't matter. Many like you have come before, and many more will come after. I don't have time to remember every would-be adventurer that comes through those doors.", 
				"Listen carefully, son. I am here to teach you how to fight, so that you don't die in your first encounter with a dire rat. Understood?", 
				"Outstanding, let's start with the basics. You do know how to walk, don't you friend? Then get over here! If I continue to shout across the room at you, the terrors of the dungeon will come running."}, true, true);
					else if (FileBasedPrefs.GetInt("maxRaids") < 3)
					tutorial.ShowMessage(new string[] { "Ого, да здесь новенький! Эй, парень, ты откуда вылез-то такой? А, неважно. Много вас в этих подземельях сгинуло, и много еще сгинет. Всех все равно не упомнишь.",
				"Слушай внимательно, парень. Я здесь, чтобы научить тебя, как не помереть при встрече с первой же крысой-переростком. Уяснил?", 
				"Начнем с азов. Ходить-то ты умеешь, радость моя? Так подойди сюда, мать твою! Если я продолжу так орать, сюда все местные монстры сбегутся."}, true, true);
					else
					tutorial.ShowMessage(new string[] { "Ого, а ты еще кто? Я тебя здесь раньше не видел, но, похоже, ты что-то да умеешь. Можешь, конечно, развернуться и уйти... но я обижусь. Да и с чего ты взял, что знаешь здесь все?..",
				"Слушай внимательно, парень. Я здесь, чтобы научить тебя, как не помереть при встрече с первой же крысой-переростком. Уяснил?", 
				"Начнем с азов. Ходить-то ты умеешь, радость моя? Так подойди сюда, мать твою! Если я продолжу так орать, сюда все местные монстры сбегутся."}, true, true);

				// Hides all combat and inventory UI and freezes the player at speed 0 until
				// `MoveToMe` restores `defSpeed`.
				Mentor.atFight = false;
				Mentor.RangeObj.SetActive(false);
				Stick.SetActive(false);
				AtckSpd.SetActive(false);
				AtckStr.SetActive(false);
				AtckSpec.SetActive(false);

				AtckSpd2.SetActive(false);
				AtckStr2.SetActive(false);
				AtckSpec2.SetActive(false);

				StatsAndInv.SetActive(false);
				RightPanelHand.SetActive(false);

				GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().speed_move = 0;
				StickMask.SetActive(false);
				SkillsMask.SetActive(false);
				knobMask.SetActive(false);
				ShowTutorialKnob(-1);
				StatsAndInvMask.SetActive(false);
				RightUpMask.SetActive(false);

				// The dummy starts in the Human faction and switches to Monster only in
				// `FightLightStrike`. The chest's hp starts at 100 and drops to 3 in
				// `KillThemAll2`.
				Dummy.faction = Factions.Human;
				door.needKey = true;
				arrow.notStairs = true;
				chestWithShield.hp = 100;
				QuestText.text = "";
				// The mentor stays fixed in place until `KillBossProcess` changes the constraint
				// to rotation only.
				Mentor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;
				Mentor.WeaponRightHandSprite.SetActive(false);
				DisableBoss.SetActive(true);
				EnableBoss.SetActive(false);
				StatsHeader.localPosition = new Vector2(0, 0);
				BossStats.SetActive(false);
				MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
				break;

			case States.MoveToMe:
				GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().speed_move = defSpeed;
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Go to the Mentor" : "Подойти к Наставнику");
				// After 2.6 s a movement hint is shown, but only if the player is still standing
				// at the start point.
				Invoke("InvokeIfPlayerDontMove", 2.6f);
				break;
			case States.FightLightStrike:
				AtckSpd.SetActive(true);
				AtckSpd2.SetActive(true);
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Hit the dummy" : "Навалять манекену");
				Dummy.faction = Factions.Monster;
				Dummy.lockAsTarget = true;
				arrow.ChangeTarget(Dummy.transform);
				tutorial.HideTutorialMessage();

				if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Press LMB for Quick Attack" : "Нажми ЛКМ для Быстрой Атаки", 1.8f);
				else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Press X for Quick Attack" : "Нажми X для Быстрой Атаки", 1.8f);

				CanUse_AttackSpd = true;
				// Auto-targeting is switched off for PC and on for other input types, and
				// `Main_OnChangeAutotarget` then applies the new toggle value.
				if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC) SettingsManager.Instance.main_autoTarget.isOn = false;
				else SettingsManager.Instance.main_autoTarget.isOn = true;
				SettingsManager.Instance.Main_OnChangeAutotarget();
				break;

			case States.ReturnAfterLightStrike:
				arrow.ChangeTarget(null);
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Return to the Mentor" : "Вернуться к Наставнику");
				Dummy.lockAsTarget = false;
				// The mentor's `dialogueIndex` rises through the tutorial (1 to 10), apparently
				// marking which exchange comes next.
				Mentor.dialogueIndex = 2;
				tutorial.HideTutorialMessage();
				break;

			case States.GiveAxe:
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Take the Axe" : "Взять Топор");
				break;

			case States.EquipAxeShowInventory:
				tutorial.ShowMessage(new string[] { FileBasedPrefs.GetInt("lang") == 0 ? "What do you think you're doing? I gave it to you to use, not to pocket! Wield it!" : "Эй! Ты куда его сунул?! Я тебе его дал попользоваться, а не чтоб ты его прикарманил! А ну доставай и бери в руки!" }, false, true);
				StatsAndInv.SetActive(true);
				StatsAndInvMask.SetActive(false);
				GM.Player_Mine().ctrl.speed_move = 0;

				// The player is frozen and the stick is masked while knob 0 points at the
				// inventory button.
				StickMask.SetActive(true);
				ShowTutorialKnob(0);
				tutorial.SetHandPosition(-Vector2.up * 65f, Vector2.zero);
				break;
			case States.EquipAxeSelectAxe:
				ShowTutorialKnob(1);
				tutorial.SetHandPosition(-Vector2.up * 65f, Vector2.zero);
				GM.Player_Mine().ctrl.speed_move = defSpeed;
				StickMask.SetActive(false);
				RightUpMask.SetActive(true);
				StatsAndInvMask.SetActive(true);

				// Swaps the axe into slot 0, which is the slot `Update` selects and forces. The
				// loop breaks after the first match.
				if (GM.Player_Mine().inventory[0].Name != AxeItem.Name)
					for (int i = 0; i < GM.Player_Mine().inventory.Count; i++)
						if (GM.Player_Mine().inventory[i].Name == AxeItem.Name)
						{
							GM.Player_Mine().inventory[i] = GM.Player_Mine().inventory[0];
							GM.Player_Mine().inventory[0] = AxeItem;
							GameManager.Instance.Inventory.DisplayInventory(GM.Player_Mine().inventory);
							break;
						}
				// Drop and destroy stay disabled until `KillMobs`, so the axe cannot be discarded
				// during the lesson.
				GameManager.Instance.Inventory.butDrop.interactable = false;
				GameManager.Instance.Inventory.butDestroy.interactable = false;
				break;
			case States.EquipAxeEquip:
				GameManager.Instance.Inventory.butDrop.interactable = false;
				ShowTutorialKnob(2);
				tutorial.SetHandPosition(Vector2.up * 65f, new Vector3(0f, 0f, -180f));
				SkillsMask.SetActive(false);
				GM.Player_Mine().ctrl.speed_move = 0;
				StickMask.SetActive(true);
				break;

			case States.KillMobs:
				GM.Player_Mine().ctrl.speed_move = defSpeed;
				StickMask.SetActive(false);
				RightUpMask.SetActive(false);
				knobMask.SetActive(false);
				StatsAndInvMask.SetActive(false);

				// Index 3 destroys the three knob objects, so no later state can show them again.
				ShowTutorialKnob(3); 

				GameManager.Instance.Inventory.butDestroy.interactable = true;
				GameManager.Instance.Inventory.butDrop.interactable = true;
				// Returns to the game screen and immediately opens the mentor's next dialogue with
				// index 3.
				GM.ChangeState(GameManager.ScreenStates.GAME); 

				Mentor.dialogueIndex = 3;
				UO.SetTarget();
				UO.OnUse();
				break;

			case States.KillThisRats:
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Kill the rats" : "Перебить крыс");
				// The door is unlocked first so that `OnUse` can open it.
				door.needKey = false;
				door.OnUse();
				Mentor.dialogueIndex = 4;
				break;
			case States.KillRatsDONE:
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Talk to the Mentor" : "Доложить Наставнику");
				arrow.ChangeTarget(Mentor.transform);
				Mentor.dialogueIndex = 5;
				break;
			case States.KillThemAll2:
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Kill even more rats!" : "Убить еще больше крыс!");
				AtckSpec.SetActive(true);
				AtckSpec2.SetActive(true);
				// Lowers the chest's hp to 3 in the same step that unlocks the shield input.
				chestWithShield.hp = 3;
				door2.needKey = false;
				door2.OnUse();
				Mentor.dialogueIndex = 6;

				if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Hold the Middle Mouse Button to raise shield" : "Зажми СКМ, чтобы поднять щит", 1.8f);
				else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Hold Y to raise shield" : "Зажми Y, чтобы поднять щит", 1.8f);

				CanUse_AttackSpec = true;
				break;
			case States.TalkWithMentor2:
				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Report to the Mentor... again" : "Доложить наставнику... еще раз"); 
				door3.needKey = false;
				door3.OnUse();
				arrow.ChangeTarget(Mentor.transform);
				Mentor.dialogueIndex = 7;
				// Moves the mentor instantly to the report spot and saves its facing as
				// `defaulRotation` for the dialogue component.
				Mentor.transform.position = new Vector2(65, 23); 
				Mentor.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -235));
				Mentor.GetComponent<UO_Dialogue>().defaulRotation = Mentor.transform.right;
				break;

			case States.KillBossStart:
				arrow.ChangeTarget(null);

				DisableBoss.SetActive(false);
				EnableBoss.SetActive(true);
				GM.BossArena = true;

				GM.Player_Mine().GetComponent<PlayerController>().attackRotateRange = 10f;
				GM.Player_Mine().GetComponent<PlayerController>().playerTarget = Boss.GetComponent<Mob>();

				StatsHeader.localPosition = new Vector2(0, -40);
				BossStats.SetActive(true);
				// Closes door4 only if it is currently open, then locks it, shutting the player
				// into the arena.
				if (door4.Opened.activeInHierarchy) door4.OnUse();
				door4.needKey = true;
				// The name comes from the localization key `mobMiniBoss_` plus the boss id,
				// colored with entry 2 of `mobNameColor`.
				BossStatesName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobMiniBoss_" + Boss.creatureID);
				BossStatesName.color = PlayerInputManager.Instance.mobNameColor[2];

				GM.Player_Mine().ctrl.speed_move = 0;
				StickMask.SetActive(true);
				StatsAndInvMask.SetActive(true);

				Mentor.GetComponent<UO_Dialogue>().useDefRotation = false;
				// Freezes every squad member that has an `AIController` by zeroing its speed
				// modifier, disabling the AI and stopping pathing until the fight starts.
				foreach (var mob in BossSquad)
					if (mob.GetComponent<AIController>())
					{
						mob.GetComponent<AIController>().speed_modSlowly = 0;
						mob.GetComponent<AIController>().enabled = false;
						mob.GetComponent<Pathfinding.AIPath>().canMove = false;
					}
				break; 

			case States.KillBossProcess:

				NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Survive" : "Выжить");
				GM.Player_Mine().ctrl.speed_move = defSpeed; 
				StickMask.SetActive(false);
				StatsAndInvMask.SetActive(false);
				AtckStr.SetActive(true);
				AtckStr2.SetActive(true);
				Spawners.SetActive(true);

				// Reverses the freeze from `KillBossStart` and registers each mob in the
				// `GameManager` mob lists.
				foreach (var mob in BossSquad)
					if (mob.GetComponent<AIController>())
					{
						mob.GetComponent<AIController>().enabled = true;
						mob.GetComponent<AIController>().speed_modSlowly = 1;
						mob.GetComponent<AIController>().OverlapTargets();
						mob.GetComponent<AIController>().Staing(1f);
						mob.GetComponent<Pathfinding.AIPath>().canMove = true;
						GameManager.Instance.mobsGo.Add(mob);
						GameManager.Instance.mobsAI.Add(mob.GetComponent<AIController>());
					}

				Mentor.GetComponent<AIController>().speed_move = 4f;
				Mentor.GetComponent<CircleCollider2D>().enabled = false;
				Mentor.atFight = true;
				Mentor.RangeObj.SetActive(true);
				// Toggling the mentor's GameObject off and on makes Unity run its components'
				// `OnDisable` and `OnEnable` after the combat flags change.
				Mentor.gameObject.SetActive(false);
				Mentor.gameObject.SetActive(true);
				Mentor.GetComponent<AIController>().OverlapTargets();
				Mentor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
				Mentor.WeaponRightHandSprite.SetActive(true);
				MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);

				if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Press RMB for Power Attack" : "Нажми ПКМ для Мощной Атаки", 1.8f);
				else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Press B for Power Attack" : "Нажми B для Мощной Атаки", 1.8f);

				CanUse_AttackStr = true;
				break; 
			
			case States.RUN:
				tutorial.HideTutorialMessage();
				GM.Player_Mine().GetComponent<PlayerController>().attackRotateRange = 2;
				((AIController)Mentor.ctrl).OverlapTargets();
				Mentor.atFight = false;
				Mentor.RangeObj.SetActive(true);
				Mentor.RangeObj.GetComponent<CircleCollider2D>().radius = 1;
				StatsHeader.localPosition = new Vector2(0, 0);
				BossStats.SetActive(false);

				door4.needKey = false;
				door5.needKey = false;
				door5.OnUse();

				Mentor.dialogueIndex = 9;
				Spawners.SetActive(false);
				// Ends the fight by dealing each remaining spawned or child mob damage equal to
				// its current HP, and deactivates each spawner.
				for (int i = 0; i < EnableBoss.transform.childCount; i++)
					if (EnableBoss.transform.GetChild(i).GetComponent<Spawner>())
					{
						foreach (GameObject mob in EnableBoss.transform.GetChild(i).GetComponent<Spawner>().mobs)
							mob.GetComponent<Mob>().SetDamage(mob.GetComponent<Mob>().HP_cur, 1, false);
						EnableBoss.transform.GetChild(i).gameObject.SetActive(false);
					}
					else if (EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>(false))
					{
						Mob childMob = EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>(false);
						childMob.SetDamage(childMob.HP_cur, 1, false);
					}
				MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
				// `stairs` may not be cached yet at this point, so it falls back to a scene
				// search.
				arrow.ChangeTarget(stairs != null ? stairs : FindObjectOfType<Stairs>().transform);
				break;

			default:
				break;
		}
	}

	void InvokeIfPlayerDontMove()
	{
		// Checks for exact equality with the start position, so any movement at all, even slight,
		// suppresses the hint.
		if (state == States.MoveToMe)
			if (GameManager.Instance.Player_Mine().transform.position == new Vector3(22.5f, 15, 0))
			{
				if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Use WASD to move" : "Используй WASD для движения", 0f);
				else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
					tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Use Left Stick to move" : "Используй Левый Стик для движения", 0f);
				wsad = true;
			}
	}

	public void NewAim(string text)
	{
		// Shows the objective as a popup with the quest sound and also keeps it in the persistent
		// quest label.
		GM.ShowMessage(text, GM.ShowQuestNameSound);
		QuestText.text = text;
	}

	public override void EndOfTutorial()
	{
		// Relies on enum order. From `END`, the next value is `_default`, which has no setup case.
		ChangeState((States)(state + 1));
	}

	public void ShowTutorialKnob(int index)
	{
		// Index 3 destroys knobs 0 to 2. Indices 0 to 2 show only that knob, and -1 hides all
		// three.
		if (index == 3) 
			for (int i = 0; i < 3; i++)
				Destroy(knobObjects[i].gameObject);
		else
			for (int i = 0; i < 3; i++) 
				knobObjects[i].SetActive(i == index);
	}

	public void MentorMoveToMe()
	{
		UO.SetTarget();
		UO.OnUse();
	}

	/// <summary>
	/// Index 1 is set before the state change so the mentor's next dialogue matches the attack
	/// lesson.
	/// </summary>
	public void ChangeStateToAttackSpeed()
	{
		Mentor.dialogueIndex = 1;
		ChangeState(States.FightLightStrike);
	}

	public void MentorDropAxe()
	{
		AxeDrop.SetActive(true);
		// The drop is shown and initialized before `GiveAxe` starts polling whether the player has
		// picked it up.
		AxeDrop.GetComponent<ItemDrop>().Init(0.15f);
		ChangeState(States.GiveAxe);
	}

	public void KillRats()
	{
		ChangeState(States.KillThisRats);
	}

	public void TeleportMentor_1()
	{
		// Places the mentor at the rat room, turns on the help table and uses the first door
		// again.
		Mentor.transform.position = new Vector2(36.5f, 38.65f);
		Mentor.transform.rotation = Quaternion.Euler(0,0, -80);
		Mentor.GetComponent<UO_Dialogue>().defaulRotation = Mentor.transform.right;
		MentorHelpTable.SetActive(true);
		door.OnUse();
	}

	public void MentorOpenDoorRats_2()
	{
		ChangeState(States.KillThemAll2);
	}

	public void YouCanRUN()
	{
		// Keyboard and gamepad get a sprint hint and return early. Only other input types reach
		// the delayed right-panel hand and the scolding dialogue.
		if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
		{
			tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Hold SHIFT for Sprinting" : "Зажми SHIFT для Бега", 0f);
			canMeRun = true;
			return;
		}
		else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
		{
			tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang") == 0 ? "Hold LEFT STICK BUTTON for Sprinting" : "Зажми ЛЕВЫЙ СТИК для Бега", 0f);
			canMeRun = true;
			return;
		}
		
		Invoke("ShowRightPanelHand", 0.3f);
		tutorial.ShowMessage(new string[] { FileBasedPrefs.GetInt("lang") == 0 ? "Oh, no, man! You'll be crawling for a week. Hurry up, I'm not going to wait for you all day!" : "Ну нет, парень! Ты так неделю будешь топать. Поднажми, я не собираюсь ждать тебя весь день!" }, false, false);
		// Calls `DisableIUO` if the use button is showing.
		if (GM.UseButton.gameObject.activeInHierarchy) GM.DisableIUO();
	}

	private void ShowRightPanelHand()
	{
		RightPanelHand.SetActive(true);
		RunTutorial = true;
	}

	public void TalkWithMentorBeforeBattle()
	{
		UO.SetTarget();
		UO.OnUse();
	}

	public void ShowBoss()
	{
		StartCoroutine(ShowBossCoroutine());
	}

	/// <summary>
	/// Uses realtime waits, so the camera sequence runs at the same pace whatever `Time.timeScale`
	/// is set to.
	/// </summary>
	IEnumerator ShowBossCoroutine()
	{
		UO.CloseDialogue();
		ChangeState(States.KillBossStart);

		// Shakes the camera, then after 0.2 s shows a point near the boss, then after 0.8 s
		// enables the arena offset and opens dialogue 8.
		CameraController.Instance.Shake(0.35f, 0.35f, true);
		yield return new WaitForSecondsRealtime(0.2f);
		CameraController.Instance.ShowPoint(Boss.transform.position + new Vector3(2, -1, -10), 0.1f, 1f);
		yield return new WaitForSecondsRealtime(0.8f);
		CameraController.Instance.useBossArenaOffset = true;
		Mentor.dialogueIndex = 8;

		UO.SetTarget();
		UO.OnUse();
	}

	public void StartBattle()
	{
		ChangeState(States.KillBossProcess);
	}

	public void EndBattle()
	{
		Mentor.dialogueIndex = 10;
		Mentor.GetComponent<UO_Dialogue>().enabled = false;

		NewAim(FileBasedPrefs.GetInt("lang") == 0 ? "Go to the Catacombs": "Отправиться в Катакомбы");
		// Sets the state directly instead of calling `ChangeState`; `END` has no setup case, and
		// `FixedUpdate` then walks the mentor to the stairs.
		state = States.END;
	}
}
