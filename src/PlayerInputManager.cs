/*
 * Drives the local player's HUD and turns keyboard, gamepad and touch input into combat, item and
 * targeting actions. Awake registers the instance, and LateUpdate keeps retrying Init until a
 * local player exists; the skill-icon and bar-size methods do nothing before Init finishes. Each
 * frame, Update reads input and calls Attack, AttackStr, Block, Roll and the usable-slot methods,
 * which forward to the player's controller. LateUpdate then redraws health, stamina, experience,
 * the status sliders, the target panel and item hover titles. The selected usable slot lives in
 * curUsableIndex, is mirrored into FileBasedPrefs and is shared by the gamepad code and
 * UseSlotButton, while buff icons and the low-health red overlay are kept by UpdateBuffsList and a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateJoystickExample;
using Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using InControl;
using SmartLocalization;
using UnityEngine.Events;

public class PlayerInputManager : MonoBehaviour
{
  /// <summary>
  /// Animation found above the health bar in Init; LateUpdate plays it while health is at or below
  /// 23% of the maximum.
  /// </summary>
  private Animation HP_anim;
  public Image HP_bar, ST_bar, HP_barOld, ST_barOld, HP_barInd, ST_barInd, XP_bar;
  public Slider PoisonBar, PertificationBar;
  public Text itemTitleText;
  public Button[] usSlots;
  public Text HP_text, ST_text, XP_text, LVL_text;
  public Image pointBg;
  public Sprite pointBgWar, pointBgArch, pointBgWiz, pointBgHunt, pointBgBers, pointBgNecr;
  /// <summary>
  /// Target name colours, indexed by the integer value of a mob's priority in LateUpdate, so the
  /// array needs an entry for every priority that reaches the target panel.
  /// </summary>
  public UnityEngine.Color[] mobNameColor = new UnityEngine.Color[3];
  public Image mobHp1, mobHp2, mobHp1_old, mobHp2_old;
  public Text mobStatsText;
  public Text mobClassText;
  [Header("Skills icons")]
  public Image SpeedAttack;
  public Image StrengthAttack;
  public Image SpecialAttack;
  public Image SpeedAttackMin;
  public Image StrengthAttackMin;
  public Image SpecialAttackMin;
  public Button JerkButton;
  public Sprite[] warriorSkills;
  public Sprite[] archerSkills;
  public Sprite[] wizardSkills;
  public Sprite[] hunterSkills;
  public Sprite[] bersSkills;
  public Sprite[] necrSkills;

  //UI joystick.
  public UltimateJoystick joystick;
  public Toggle togVibr, togStick, togStickRun;
  public bool vibration;
  public Image RedScreen;

  /// <summary>
  /// Built in Init in class order warrior, archer, wizard, hunter, berserker, necromancer.
  /// UpdateSkillsIcons reads each inner array in blocks starting at 0, 3 and 6 for the speed,
  /// strength and special skills.
  /// </summary>
  private Sprite[][] skillsIcons;

  [Header("Buffs")]
  public GameObject Buff;
  public Transform buffsParent;
  /// <summary>
  /// Icons currently shown under buffsParent; UpdateBuffsList prunes and extends this list to
  /// follow the player's effects.
  /// </summary>
  List<EffectIcon> buffsObjects = new List<EffectIcon>();

  /// <summary>
  /// Usable slot selected for gamepad use, or -1 when none is selected. Each change is also written
  /// to the curUsableIndex pref so Init can restore it later.
  /// </summary>
  int curUsableIndex = -1;

  /// <summary>
  /// Set by Init once setup is done; UpdateSkillsIcons and UpdateBarsSize return early while it is
  /// false.
  /// </summary>
  private bool initialized;

  /// <summary>
  /// Last instance to run Awake.
  /// </summary>
  public static PlayerInputManager Instance;
    public Color warCol, arhcCol, wizCol, huntCol, bersCol, necrCol;

    private UI_RightTopBar RightTopBar;
    bool oncePerUpdate;
    /// <summary>
    /// Seconds each trailing bar has waited since its live bar dropped. A timer resets to 0 only
    /// when its trailing bar is no longer above the live one.
    /// </summary>
    private float hpOld_time, stOld_time, enemyOld;
    /// <summary>
    /// Frame widths computed by UpdateBarsSize; LateUpdate multiplies them by the fill amount to
    /// place the indicator images.
    /// </summary>
    private float sizeHP, sizeST;
    /// <summary>
    /// Target seen on the previous frame; a change snaps the enemy trailing bars instead of
    /// draining them from the old target's health.
    /// </summary>
    private Creature oldTarget;
    /// <summary>
    /// Whether this instance has already written the normalAttack pref, so Attack writes it only
    /// once.
    /// </summary>
    private bool normalAttack;
    /// <summary>
    /// Held state of the touch speed-attack button, set by SpdAttackPress and polled in Update.
    /// </summary>
    private bool spdAtck;
    public bool blockWasPressed;
    /// <summary>
    /// True while a RedScreenImpulse runs, which stops FixedUpdate from starting a new low-health
    /// pulse on every step.
    /// </summary>
    private bool colored;

    /// <summary>
    /// Resets the normalAttack pref to 0 and hides the red overlay by zeroing its alpha; Attack
    /// sets the pref back to 1 on this instance's first attack.
    /// </summary>
    void Awake()
	{
        Instance = this;
        FileBasedPrefs.SetInt("normalAttack", 0);
        RedScreen.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Called from LateUpdate every frame until it completes. It returns without setting
    /// initialized while the local player is missing or the death screen is shown, so setup waits
    /// for a live player.
    /// </summary>
    void Init()
	{
        Debug.Log("Try Init PIM!");

        if (initialized || GameManager.Instance.Player_Mine() == null) return;
        if (GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN) return;


        // Update needs RightTopBar to switch tabs when the system-screen key is released.
        RightTopBar = GetComponentInChildren<UI_RightTopBar>();

        // A saved index is reused only when it lies between 1 and Length-1 and its slot
        // holds an item. Any other saved value is replaced by the nearest filled slot around 0,
        // and that result is saved too. The result can be -1 when no filled slot is near.
        if (GameManager.Instance.Player_Mine().usables.Length > 0)
                if (FileBasedPrefs.GetInt("curUsableIndex", 0) > 0
                    && FileBasedPrefs.GetInt("curUsableIndex", 0) < GameManager.Instance.Player_Mine().usables.Length
                    && GameManager.Instance.Player_Mine().usables[FileBasedPrefs.GetInt("curUsableIndex", 0)] != null)
                    curUsableIndex = FileBasedPrefs.GetInt("curUsableIndex", 0);
                else
                {
                    // Example: with slots 0 and 1 empty and slot 2 filled, UsableGetNeighbour(0)
                    // checks 0, then 1, then 2 and returns 2.
                    curUsableIndex = UsableGetNeighbour(0);
                    FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                }

        // The Animation may sit on HP_bar or any of its ancestors; when none exists HP_anim stays
        // null and LateUpdate skips the low-health animation.
        HP_anim = HP_bar.GetComponentInParent<Animation>();
        UpdateSlots();
        UpdateBuffsList();

        skillsIcons = new Sprite[6][];
        skillsIcons[0] = warriorSkills;
        skillsIcons[1] = archerSkills;
        skillsIcons[2] = wizardSkills;
        skillsIcons[3] = hunterSkills;
        skillsIcons[4] = bersSkills;
        skillsIcons[5] = necrSkills;

        // initialized must already be true here, because both calls below return at once while it
        // is false.
        initialized = true;
        UpdateSkillsIcons();
        UpdateBarsSize();
    }

    public void UpdateSkillsIcons()
    {
        // Returns early until Init has built skillsIcons and a local player exists.
        if (!GameManager.Instance.Player_Mine() || !initialized) return;
        // Each class colour keeps the current alpha of the strength button's background, so
        // applying a class changes only the hue.
        warCol = new Color(0.6f, 0.06f, 0.06f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        arhcCol = new Color(0.08f, 0.4f, 0.08f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        wizCol = new Color(0.15f, 0.15f, 0.5f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        huntCol = new Color(0.5f, 0.25f, 0.1f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        bersCol = new Color(0.75f, 0.15f, 0.15f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        necrCol = new Color(0.5f, 0.25f, 0.5f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);

        Debug.Log("SpeedAttack active: " + SpeedAttack.gameObject.activeInHierarchy + ", skillsIcons.Length: " + skillsIcons.Length);
        Debug.Log("skillsIcons[0].Length: " + skillsIcons[0].Length + ", ctrl: "+(GameManager.Instance.Player_Mine().ctrl!=null));
        // The class chooses the colour, the point background sprite and three icons: speed at
        // index 0 plus the speed skill, strength at 3 plus the strength skill and special at 6
        // plus the special skill. For example, an archer whose strength skill value is 2 shows
        // archerSkills[5].
        if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.WARRIOR)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = warCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = warCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = warCol;
            SpeedAttack.sprite = skillsIcons[0][(int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Speed];
            StrengthAttack.sprite = skillsIcons[0][3 + (int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Strength];
            SpecialAttack.sprite = skillsIcons[0][6 + (int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Special];
            pointBg.sprite = pointBgWar;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.ARCHER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = arhcCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = arhcCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = arhcCol;
            SpeedAttack.sprite = skillsIcons[1][(int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Speed];
            StrengthAttack.sprite = skillsIcons[1][3 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Strength];
            SpecialAttack.sprite = skillsIcons[1][6 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Special];
            pointBg.sprite = pointBgArch;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.WIZARD)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = wizCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = wizCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = wizCol;
            SpeedAttack.sprite = skillsIcons[2][(int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Speed];
            StrengthAttack.sprite = skillsIcons[2][3 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Strength];
            SpecialAttack.sprite = skillsIcons[2][6 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Special];
            pointBg.sprite = pointBgWiz;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.HUNTER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = huntCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = huntCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = huntCol;
            SpeedAttack.sprite = skillsIcons[3][(int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Speed];
            StrengthAttack.sprite = skillsIcons[3][3 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Strength];
            SpecialAttack.sprite = skillsIcons[3][6 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Special];
            pointBg.sprite = pointBgHunt;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.BERSERKER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = bersCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = bersCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = bersCol;
            SpeedAttack.sprite = skillsIcons[4][(int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Speed];
            StrengthAttack.sprite = skillsIcons[4][3 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Strength];
            SpecialAttack.sprite = skillsIcons[4][6 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Special];
            pointBg.sprite = pointBgBers;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.NECROM)
		{
            SpeedAttack.transform.parent.GetComponent<Image>().color = necrCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = necrCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = necrCol;
            SpeedAttack.sprite = skillsIcons[5][(int)GameManager.Instance.Player_Mine().ctrl.NecroSPD];
            StrengthAttack.sprite = skillsIcons[5][3 + (int)GameManager.Instance.Player_Mine().ctrl.NecroSTR];
            SpecialAttack.sprite = skillsIcons[5][6 + (int)GameManager.Instance.Player_Mine().ctrl.NecroSPEC];
            pointBg.sprite = pointBgNecr;
        }
        // A custom skill in a slot replaces the class icon for that slot, whatever the class.
        if (GameManager.Instance.Player_Mine().ctrl.customSkill_Spd != null)
            SpeedAttack.sprite = GameManager.Instance.Player_Mine().ctrl.customSkill_Spd.icon;
        if (GameManager.Instance.Player_Mine().ctrl.customSkill_Str != null)
            StrengthAttack.sprite = GameManager.Instance.Player_Mine().ctrl.customSkill_Str.icon;
        if (GameManager.Instance.Player_Mine().ctrl.customSkill_Spec != null)
            SpecialAttack.sprite = GameManager.Instance.Player_Mine().ctrl.customSkill_Spec.icon;

        // The small icons copy the colour and sprite of the large ones, so this must come after
        // the custom-skill overrides.
        SpeedAttackMin.transform.parent.GetComponent<Image>().color = SpeedAttack.transform.parent.GetComponent<Image>().color;
        SpecialAttackMin.transform.parent.GetComponent<Image>().color = SpecialAttack.transform.parent.GetComponent<Image>().color;
        StrengthAttackMin.transform.parent.GetComponent<Image>().color = StrengthAttack.transform.parent.GetComponent<Image>().color;
        SpeedAttackMin.sprite = SpeedAttack.sprite;
        StrengthAttackMin.sprite = StrengthAttack.sprite;
        SpecialAttackMin.sprite = SpecialAttack.sprite;

    }

    /// <summary>
    /// Widens the health and stamina frames according to the maximum value. The first ten points
    /// give 100; each further point adds 5 up to 20, 6 up to 30, 4 up to 40, 3 up to 50 and 2 up to
    /// 75, after which the width stops growing. For example, HP_max 25 gives 100 + 10×5 + 5×6 =
    /// 180, any maximum of 75 or more gives 330, and a maximum of 0 gives 0.
    /// </summary>
    public void UpdateBarsSize()
    {
        float plusX = 0;
        if (!initialized || !GameManager.Instance?.Player_Mine()) return;
        for (int i = 0; i < GameManager.Instance.Player_Mine().HP_max; i++)
        {
            if (i < 10) plusX = 100;
            else if (i < 20) plusX += 5f;
            else if (i < 30) plusX += 6f;
            else if (i < 40) plusX += 4f;
            else if (i < 50) plusX += 3f;
            else if (i >= 75) break;
            else plusX += 2f;
        }
        // The width is kept so LateUpdate can position the indicator at sizeHP times the fill
        // amount.
        sizeHP = plusX;
        HP_bar.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(plusX, HP_bar.transform.parent.GetComponent<RectTransform>().sizeDelta.y);
        // The indicator's current position is cached so LateUpdate keeps its y and only moves x
        // along the bar.
        tempHp.x = HP_barInd.rectTransform.localPosition.x;
        tempHp.y = HP_barInd.rectTransform.localPosition.y;

        plusX = 0;
        for (int i = 0; i < GameManager.Instance.Player_Mine().ST_max; i++)
        {
            if (i < 10) plusX = 100;
            else if (i < 20) plusX += 5f;
            else if (i < 30) plusX += 6f;
            else if (i < 40) plusX += 4f;
            else if (i < 50) plusX += 3f;
            else if (i >= 75) break;
            else plusX += 2f;
        }
        // sizeST is the stamina width that LateUpdate scales by ST_bar's fill.
        sizeST = plusX;
        ST_bar.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(plusX, ST_bar.transform.parent.GetComponent<RectTransform>().sizeDelta.y);
        tempSt.x = HP_barInd.rectTransform.localPosition.x;
        tempSt.y = ST_barInd.rectTransform.localPosition.y;
    }

    /// <summary>
    /// Redraws every usable slot from the player's usables array; without a player, the visible
    /// count comes from the bld_pockets pref and slot contents are left as they are. Child 0 holds
    /// a text enabled only for filled slots, child 1 the item icon, child 2 the count text and
    /// child 3 the selection highlight.
    /// </summary>
    public void UpdateSlots()
    {
        for (int i = 0; i < usSlots.Length; i++)
        {
            // Slots at or past the pocket count are hidden. usables needs at least as many entries
            // as there are visible slots, because filled-slot checks index it by slot number.
            usSlots[i].gameObject.SetActive(i < ((GameManager.Instance.Player_Mine() ? GameManager.Instance.Player_Mine().usablesSize : FileBasedPrefs.GetInt("bld_pockets", 0))));
            // Highlight and label are cleared first so a slot that lost its item or its selection
            // does not keep them.
            usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>(true).color = Color.clear;
            usSlots[i].transform.GetChild(0).GetComponentInChildren<Text>(true).enabled = false;
            if (usSlots[i].gameObject.activeInHierarchy && GameManager.Instance.Player_Mine())
            {
                if (GameManager.Instance.Player_Mine().usables[i] != null)
                {
                    // The highlight is drawn only when the input pref equals 2 and this slot is
                    // the selected one.
                    if (curUsableIndex == i && PlayerPrefs.GetInt("input") == 2)
                        usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.white;


                    usSlots[i].transform.GetChild(0).GetComponentInChildren<Text>().enabled = true;

                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.white;
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().sprite = GameManager.Instance.Player_Mine().usables[i].Icon;
                    // The first Image found from the slot root is dimmed to half alpha for a
                    // filled slot and to 0.05 for an empty one.
                    usSlots[i].transform.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);

                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = GameManager.Instance.Player_Mine().usables[i].count.ToString();
                }
                else
                {
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
                    usSlots[i].transform.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.05f);
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = "";
                }
            }
        }
    }

    /// <summary>
    /// Indicator positions cached by UpdateBarsSize; LateUpdate rewrites x each frame and keeps y.
    /// </summary>
    Vector2 tempHp, tempSt;

    /// <summary>
    /// Uses the item in slot index: applies its effect to the player, plays its use sound, lowers
    /// its count and clears the slot when the count reaches 0. Does nothing while HP_cur is exactly
    /// 0 or when the slot is empty or holds a passive item. The slots are still redrawn whenever a
    /// player exists.
    /// </summary>
    public void UseSlotButton(int index)
    {
        if (GameManager.Instance.Player_Mine().HP_cur == 0)
            return;
        if (GameManager.Instance.Player_Mine().usables[index] != null && !GameManager.Instance.Player_Mine().usables[index].passive)
        {
            GameManager.Instance.Player_Mine().AddEffect(GameManager.Instance.Player_Mine().usables[index].effect, true);
            if (SFXController.Instance && GameManager.Instance.Player_Mine().usables[index].useSound)
                SFXController.Instance.PlaySFX(GameManager.Instance.Player_Mine().usables[index].useSound);

            // The pref stored under the item's name is lowered only while it is above 1, so this
            // path never brings it below 1.
            if (FileBasedPrefs.GetInt(GameManager.Instance.Player_Mine().usables[index].Name, 0) > 1)
            {
                FileBasedPrefs.SetInt(GameManager.Instance.Player_Mine().usables[index].Name, FileBasedPrefs.GetInt(GameManager.Instance.Player_Mine().usables[index].Name, 0) - 1);
            }
            GameManager.Instance.Player_Mine().usables[index].count--;
            if (GameManager.Instance.Player_Mine().usables[index].count <= 0)
            {
                // An emptied item leaves both the inventory and its slot. If a slot was selected,
                // the selection moves to the nearest filled slot around the emptied one, or to -1.
                GameManager.Instance.Player_Mine().inventory.Remove(GameManager.Instance.Player_Mine().usables[index]);
                GameManager.Instance.Player_Mine().usables[index] = null;
                if (curUsableIndex != -1)
                {
                    curUsableIndex = UsableGetNeighbour(index);
                    FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                }
            }
        }
        if (GameManager.Instance.Player_Mine())
            UpdateSlots();
    }

    /// <summary>
    /// Reads input only when a player exists, time is not paused, and the screen state is GAME,
    /// the normal play screen.
    /// </summary>
    void Update()
    {
        if (!GameManager.Instance || Time.timeScale == 0 || GameManager.Instance.Player_Mine() == null) return;

        if (Time.time > 0 && GameManager.Instance.screenState == GameManager.ScreenStates.GAME)
        {
            //Действия игрокаPress(!!) 
            if (GameManager.Instance.inputType == GameManager.InputTypes.PC || GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
            {
                // Outside the tutorial each attack key always works; inside it, each key waits for
                // the matching flag on LocationManager_TutorialLight.
                if (GameManager.Instance.location != Locations.tutorial || LocationManager_TutorialLight.CanUse_AttackSpd)
                {
                    
                    // Holding the speed-attack key calls Attack(true) every frame, and Attack
                    // limits the rate with the controller's nextAttack time. The release branch is
                    // reached only on the frame GetButton has turned false.
                    if (KeyBinding.GetButton(KeyAction.AttackSpd))
                    {
                        Attack(true);
                    }
                    else if (KeyBinding.GetButtonUp(KeyAction.AttackSpd))
                    {
                        Attack(false);
                    }
                }

                if (GameManager.Instance.location != Locations.tutorial || LocationManager_TutorialLight.CanUse_AttackStr)
                {                   
                    // Strength attack fires on key down, except for hunters, whose strength attack
                    // repeats every frame while the key is held; release always calls
                    // AttackStr(false).
                    if (KeyBinding.GetButtonDown(KeyAction.AttackStr) || (GameManager.Instance.Player_Mine().charClass == CharacterClasses.HUNTER  && KeyBinding.GetButton(KeyAction.AttackStr)))
                    {
                        AttackStr(true);
                    }
                    if (KeyBinding.GetButtonUp(KeyAction.AttackStr))
                    {
                        AttackStr(false);
                    }
                }

                if (GameManager.Instance.location != Locations.tutorial || LocationManager_TutorialLight.CanUse_AttackSpec)
				{
                    // The special key drives Block, which passes both press and release to the
                    // class's special action.
                    if (KeyBinding.GetButtonDown(KeyAction.AttackSpec))
                        Block(true);
                    if (KeyBinding.GetButtonUp(KeyAction.AttackSpec))
                        Block(false);
                }
            }
            else
            {
                    // For touch and other input types, the button state set through SpdAttackPress
                    // repeats the speed attack while it is held.
                    if (spdAtck) Attack(true);
            }

            if (KeyBinding.GetButtonDown(KeyAction.Roll))
            {
                Roll();
            }

            if (KeyBinding.GetButtonUp(KeyAction.SystemScr))
            {
                // Each release of the system-screen key asks the top-right bar for the tab after
                // the current one.
                RightTopBar.ChangeTab((int)RightTopBar.cur_state + 1);
            }
       

            Vector2 stickDir = Vector2.zero;
            if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
            {
                stickDir.x = KeyBinding.Instance.playerActions.ActiveDevice.RightStick.X;
                stickDir.y = KeyBinding.Instance.playerActions.ActiveDevice.RightStick.Y;
                // Stick deflection is clamped to unit length so diagonals don't exceed full
                // strength.
                if (stickDir.magnitude > 1) stickDir.Normalize();

                // With no selection, the nearest filled slot around -1 is picked. Since -1 itself
                // is out of range, this finds the lowest filled slot among 0 to 3.
                if (curUsableIndex == -1 && UsableGetNeighbour(-1) != -1)
                {
                    curUsableIndex = UsableGetNeighbour(-1);
                    FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }
                // UseHP uses the selected slot and then reselects the filled slot nearest to 0,
                // not the one just used.
                if (curUsableIndex != -1 && KeyBinding.GetButtonDown(KeyAction.UseHP))
                {
                    UseSlotButton(curUsableIndex);
                    curUsableIndex = UsableGetNeighbour(0);
                    FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }

                if (GameManager.Instance.Player_Mine().usables.Length > 0 && KeyBinding.GetButtonDown(KeyAction.UseMP))
                {
                    // UseMP moves the selection left and UseBuffs moves it right, each to the
                    // closest filled slot at most four steps away. When none is found, the
                    // selection stays where it was.
                    if (UsableGetNeighbour(curUsableIndex, true, false) != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(curUsableIndex, true, false);
                        if (curUsableIndex < 0) curUsableIndex = GameManager.Instance.Player_Mine().usables.Length - 1;

                        FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                    UpdateSlots();

                }
                if (GameManager.Instance.Player_Mine().usables.Length > 0 && KeyBinding.GetButtonDown(KeyAction.UseBuffs))
                {
                    if (UsableGetNeighbour(curUsableIndex, false) != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(curUsableIndex, false);
                        if (curUsableIndex > GameManager.Instance.Player_Mine().usables.Length - 1) curUsableIndex = 0;

                        FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                    UpdateSlots();
                }
                // The right stick aims at a target only while one is already set.
                if (stickDir != Vector2.zero && GameManager.Instance.Player_Mine().ctrl.playerTarget)
                {
                    GameManager.Instance.Player_Mine().ctrl.SetTarget(stickDir);
                }

            }

            //switch target
            if (KeyBinding.GetButtonUp(KeyAction.SwitchTargets))
            {
                UpdateTarget();
            }

            // слоты применения предметов
            if (GameManager.Instance.inputType == GameManager.InputTypes.PC && Input.anyKey && !DialogueSystem.Instance.show)
            {
                // Number keys 1 to 5 use slots 0 to 4 while no dialogue is open; the loop reads
                // usSlots[0..4], so at least five slots must be assigned.
                for (int i = 0; i < 5; i++)
                    if (usSlots[i].gameObject.activeInHierarchy)
                        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1 + i)) UseSlotButton(i);
            }

            // The jerk button should show when veterans is at least 1 and the player is moving.
            // SetActive is called only when that differs from the button's current state.
            if ((GameManager.Instance && GameManager.Instance.veterans >= 1 && ((PlayerController)GameManager.Instance.Player_Mine().ctrl)._direction!=Vector2.zero) != JerkButton.gameObject.activeInHierarchy)
		    {
                JerkButton.gameObject.SetActive(GameManager.Instance && GameManager.Instance.veterans >= 1 && GameManager.Instance.Player_Mine().ctrl.Direction != Vector2.zero);
		    }
        }
    }

    /// <summary>
    /// Both overloads forward to the controller's UpdTarget; the switch-target key uses the
    /// zero-offset one.
    /// </summary>
    public void UpdateTarget()
    {
        GameManager.Instance.Player_Mine().ctrl.UpdTarget(Vector2.zero);
    }

    public void UpdateTarget(Vector2 offset)
    {
        GameManager.Instance.Player_Mine().ctrl.UpdTarget(offset);
    }

    /// <summary>
    /// Finds the nearest filled usable slot within four steps of index, with no wrap-around, and
    /// returns -1 if none is found. With both flags true it checks index itself first, then the
    /// right side before the left at each distance. With only one flag it searches that side alone
    /// and skips index itself. Example: for usables [A, null, B, null, null] and index 3, left-only
    /// checks 2 and returns 2, while right-only checks 4 and then runs out of range, returning -1.
    /// </summary>
    public int UsableGetNeighbour(int index, bool left = true, bool right = true)
    {
        int lenght = GameManager.Instance.Player_Mine().usables.Length;
        for (int i = 0; i < 5; i++)
        {
            // Skipping distance 0 in a one-sided search makes the move always leave the current
            // slot.
            if (left != right && i == 0) continue;
            if (right && index + i >= 0 && index + i < lenght)
                if (GameManager.Instance.Player_Mine().usables[index + i] != null)
                    return index + i;
            if (left && index - i >= 0 && index - i < lenght)
                if (GameManager.Instance.Player_Mine().usables[index - i] != null)
                    return index - i;
        }
        return -1;
    }

    /// <summary>
    /// Retries Init, then redraws the HUD after Update has handled input. Drawing stops early while
    /// the death screen is shown.
    /// </summary>
    private void LateUpdate()
    {

        if (!GameManager.Instance || Time.timeScale == 0 || GameManager.Instance.Player_Mine() == null) return;
        if (!initialized) Init();

        if (!GameManager.Instance || GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN || GameManager.Instance.Player_Mine() == null) return;

        //Полоски HP,ST,XP
        HP_bar.fillAmount = GameManager.Instance.Player_Mine().HP_cur / GameManager.Instance.Player_Mine().HP_max;
        ST_bar.fillAmount = GameManager.Instance.Player_Mine().ST_cur / GameManager.Instance.Player_Mine().ST_max;
        XP_bar.fillAmount = GameManager.Instance.Player_Mine().xp_cur / GameManager.Instance.Player_Mine().xp_max;

        // The indicator rides the end of the fill: a 180-wide frame at half health puts it at x
        // 90. It is hidden at zero fill and shown again above zero.
        tempHp.x = sizeHP * HP_bar.fillAmount;
        HP_barInd.rectTransform.localPosition = tempHp;
        if (HP_bar.fillAmount == 0 && HP_barInd.gameObject.activeInHierarchy)
            HP_barInd.gameObject.SetActive(false);
        else
        if (HP_bar.fillAmount > 0 && !HP_barInd.gameObject.activeInHierarchy)
            HP_barInd.gameObject.SetActive(true);

        //плавность
        if (HP_barOld.fillAmount > HP_bar.fillAmount)
        {
            // The trailing bar waits 0.65 s of scaled time after a drop (no wait once health is
            // 0), then eases toward the live bar by a fraction of the gap each frame, using
            // unscaled time. Its timer resets only after it has caught up, so further hits during
            // a drain skip the wait. Gains snap it at once.
            if (hpOld_time > 0.65f || HP_bar.fillAmount == 0)
                HP_barOld.fillAmount = Mathf.Lerp(HP_barOld.fillAmount, HP_bar.fillAmount, Time.unscaledDeltaTime * 2f);
            else
                hpOld_time += Time.deltaTime;
        }
        else
        {
            hpOld_time = 0;
            HP_barOld.fillAmount = HP_bar.fillAmount;
        }
        //Лопнуть хп
        if (HP_anim)
        {
            // At or below 23% of maximum health the animation plays; for example, HP_max 200 gives
            // a threshold of 46. On recovery the animation stops, and the bar colour and text
            // scale it may have changed are set back to fixed values.
            if (GameManager.Instance.Player_Mine().HP_cur <= GameManager.Instance.Player_Mine().HP_max * 0.23f && !HP_anim.isPlaying)
                HP_anim.Play();
            else if (GameManager.Instance.Player_Mine().HP_cur > GameManager.Instance.Player_Mine().HP_max * 0.23f && HP_anim.isPlaying)
            {
                HP_anim.Stop();
                HP_bar.color = new Color(.75f, 0, 0, 1f);
                HP_text.transform.localScale = Vector3.one;
            }
        }


        tempSt.x = sizeST * ST_bar.fillAmount;
        ST_barInd.rectTransform.localPosition = tempSt;

        if (ST_barOld.fillAmount > ST_bar.fillAmount)
        {
            // Stamina uses the same trailing scheme with a 0.35 s wait and a faster rate of 3.5.
            if (stOld_time > 0.35f || ST_bar.fillAmount == 0)
                ST_barOld.fillAmount = Mathf.Lerp(ST_barOld.fillAmount, ST_bar.fillAmount, Time.unscaledDeltaTime * 3.5f);
            else
                stOld_time += Time.deltaTime;
        }
        else
        {
            stOld_time = 0;
            ST_barOld.fillAmount = ST_bar.fillAmount;
        }

        //UI On HP ST...
        if (GameManager.Instance.Player_Mine().PoisonCur > 0)
        {
            // Each status slider is shown while its value is above 0, filled as current over the
            // full maximum, and hidden once the value falls to 0.
            PoisonBar.gameObject.SetActive(true);
            PoisonBar.value = GameManager.Instance.Player_Mine().PoisonCur / GameManager.Instance.Player_Mine().PoisonMaxFull;
        }
        else if (PoisonBar.gameObject.activeInHierarchy) PoisonBar.gameObject.SetActive(false);

        if (GameManager.Instance.Player_Mine().PertificationCur > 0)
        {
            PertificationBar.gameObject.SetActive(true);
            PertificationBar.value = GameManager.Instance.Player_Mine().PertificationCur / GameManager.Instance.Player_Mine().PertificationMaxFull;
        }
        else if (PertificationBar.gameObject.activeInHierarchy) PertificationBar.gameObject.SetActive(false);

        // Health and stamina round up, so 12.2 of 50 reads 13/50 and a sliver of health never
        // shows as 0; experience is truncated instead.
        HP_text.text = Mathf.CeilToInt(GameManager.Instance.Player_Mine().HP_cur) + "/" + Mathf.CeilToInt(GameManager.Instance.Player_Mine().HP_max);
        ST_text.text = Mathf.CeilToInt(GameManager.Instance.Player_Mine().ST_cur) + "/" + Mathf.CeilToInt(GameManager.Instance.Player_Mine().ST_max);

        XP_text.text = ((int)GameManager.Instance.Player_Mine().xp_cur) + "/" + ((int)GameManager.Instance.Player_Mine().xp_max);
        LVL_text.text = GameManager.Instance.Player_Mine().lvl.ToString();

        // The panel shows for any non-mob target and for mobs whose priority is neither boss nor
        // miniBoss; otherwise it is hidden.
        if (GameManager.Instance.Player_Mine().ctrl.playerTarget != null && (!(GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob)
            || ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority != Mob.MobPriority.boss && ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority != Mob.MobPriority.miniBoss))
        {
            mobStatsText.transform.parent.gameObject.SetActive(true);
            if (mobNameColor.Length > 0 && GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob)
                mobStatsText.color = mobNameColor[(int)((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority];
            mobStatsText.text = "";

            // Hero mobs take their name from the mobMiniBoss_ key plus their creatureID. Other
            // mobs get an optional upper-rank prefix, with a fem_ variant, before the mobName_
            // text. The level is appended only for mobs.
            if (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob && ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority == Mob.MobPriority.hero)                
                mobStatsText.text += SmartLocalization.LanguageManager.Instance.GetTextValue("mobMiniBoss_" + GameManager.Instance.Player_Mine().ctrl.playerTarget.creatureID) + " " + 
                    (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob? SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + " " + GameManager.Instance.Player_Mine().ctrl.playerTarget.lvl: "");
            else
                { 
                if (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob && ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).upper != Mob.MobUppers.normal)
                    mobStatsText.text += SmartLocalization.LanguageManager.Instance.GetTextValue("mobUpper_" + (((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget)._fem ? "fem_" : "") + (((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).upper).ToString());
                mobStatsText.text += SmartLocalization.LanguageManager.Instance.GetTextValue("mobName_" + GameManager.Instance.Player_Mine().ctrl.playerTarget.creatureID) + " " +
                    (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob ? SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + " " + GameManager.Instance.Player_Mine().ctrl.playerTarget.lvl : "");
            }
            if (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob)
            {
                mobClassText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobClass_" + ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobClass.ToString());
            } else            
                mobClassText.text = "";

            
            // Both enemy bars show the same fraction of the target's health.
            mobHp1.fillAmount = GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_cur / GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_max;
            mobHp2.fillAmount = GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_cur / GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_max;
            // A new target snaps the trailing bars to its health, so no drain runs from the
            // previous target's value.
            if (oldTarget != GameManager.Instance.Player_Mine().ctrl.playerTarget)
            {
                mobHp1_old.fillAmount = mobHp1.fillAmount;
                mobHp2_old.fillAmount = mobHp2.fillAmount;
                oldTarget = GameManager.Instance.Player_Mine().ctrl.playerTarget;
            }

            if (mobHp2_old.fillAmount > mobHp2.fillAmount)
            {
                // Enemy trailing bars wait 0.3 s (none at zero health), then ease toward the live
                // bars at rate 3.2.
                if (enemyOld > 0.3f || mobHp2.fillAmount == 0f)
                {
                    mobHp1_old.fillAmount = Mathf.Lerp(mobHp1_old.fillAmount, mobHp1.fillAmount, Time.unscaledDeltaTime * 3.2f);
                    mobHp2_old.fillAmount = Mathf.Lerp(mobHp2_old.fillAmount, mobHp2.fillAmount, Time.unscaledDeltaTime * 3.2f);
                }
                else
                    enemyOld += Time.deltaTime;
            }
            else
            {
                enemyOld = 0;
                mobHp1_old.fillAmount = mobHp1.fillAmount;
                mobHp2_old.fillAmount = mobHp2.fillAmount;
            }
        }
        else
            mobStatsText.transform.parent.gameObject.SetActive(false);

        //поиск интерактивных предметов в мире
        if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
        {
            // Only PC input looks for item drops under the mouse, limited by the layer mask. A hit
            // on an ItemDrop that holds an item shows its title in its colour, 16 pixels above the
            // drop's screen position; otherwise the title is cleared.
            Collider2D itemdrop = Physics2D.OverlapPoint(CameraController.Instance.cam.ScreenToWorldPoint(Input.mousePosition), 65536);
            if (itemdrop != null && itemdrop.GetComponent<ItemDrop>() && itemdrop.GetComponent<ItemDrop>().item)
            {
                Color newCol;
                itemTitleText.text = GameManager.GetItemTitleAndColor(itemdrop.GetComponent<ItemDrop>().item, out newCol);
                itemTitleText.color = newCol;
                itemTitleText.transform.position = CameraController.Instance.cam.WorldToScreenPoint(itemdrop.transform.position) + Vector3.up * 16;
            }
            else itemTitleText.text = "";
        }
    }

    /// <summary>
    /// Called with true and false by the touch speed-attack button; for non-PC, non-gamepad input,
    /// Update repeats Attack(true) while this is true.
    /// </summary>
    public void SpdAttackPress(bool b)
	{
        spdAtck = b;
    }

    /// <summary>
    /// Fires the speed attack once the controller's cooldown has passed, then sets the next allowed
    /// time to now plus the creature's attackCD, whichever branch ran. Ignored on the input
    /// settings screen.
    /// </summary>
    public void Attack(bool press)
    {
        if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        if (!normalAttack)
        {
            FileBasedPrefs.SetInt("normalAttack", 1);
            normalAttack = true;
        }
        if (press)
        {
            if (Time.time > GameManager.Instance.Player_Mine().ctrl.nextAttack)
            {
                // A weapon whose type differs from the character's uses fixed ids: 0 for hands, 12
                // for bows and 18 for stuffs. Any other mismatched type attacks with nothing but
                // still starts the cooldown.
                if (GameManager.Instance.Player_Mine().Weapon && GameManager.Instance.Player_Mine().Weapon.weaponType != GameManager.Instance.Player_Mine().weaponType)
                {
                    if (GameManager.Instance.Player_Mine().Weapon.weaponType == WeaponTypes.hands)
                        GameManager.Instance.Player_Mine().ctrl.Attack(0);
                    else if (GameManager.Instance.Player_Mine().Weapon.weaponType == WeaponTypes.bows)
                        GameManager.Instance.Player_Mine().ctrl.Attack(12);
                    else if (GameManager.Instance.Player_Mine().Weapon.weaponType == WeaponTypes.stuffs)
                        GameManager.Instance.Player_Mine().ctrl.Attack(18);
                }
                else
                    switch (GameManager.Instance.Player_Mine().charClass)
                    {
                        // Ids come in blocks of nine per class, starting at 0, 9, 18, 27, 36 and
                        // 45. The speed skill value is added to the block start, and AttackStr
                        // adds the strength skill to the start plus 3. For example, a wizard with
                        // speed skill value 2 attacks with id 20.
                        case CharacterClasses.WARRIOR:
                            GameManager.Instance.Player_Mine().ctrl.Attack((int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Speed);
                            break;
                        case CharacterClasses.ARCHER:
                            GameManager.Instance.Player_Mine().ctrl.Attack(9 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Speed);
                            break;
                        case CharacterClasses.WIZARD:
                            GameManager.Instance.Player_Mine().ctrl.Attack(18 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Speed);
                            break;
                        case CharacterClasses.HUNTER:
                            GameManager.Instance.Player_Mine().ctrl.Attack(27 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Speed);
                            break;
                        case CharacterClasses.BERSERKER:
                            GameManager.Instance.Player_Mine().ctrl.Attack(36 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Speed);
                            break;
                        case CharacterClasses.NECROM:
                            // The necromancer's health speed skill is a held toggle: it is
                            // switched on here and switched off on release.
                            if (GameManager.Instance.Player_Mine().ctrl.NecroSPD == NecromSkillSpeed.necrSpdHealth)
                                GameManager.Instance.Player_Mine().ctrl.Necr_AttackSpd_Health(true);
                            else
                                GameManager.Instance.Player_Mine().ctrl.Attack(45 + (int)GameManager.Instance.Player_Mine().ctrl.NecroSPD);
                            break;
                    }
                GameManager.Instance.Player_Mine().ctrl.nextAttack = Time.time + GameManager.Instance.Player_Mine().ctrl._creature.attackCD;
            }
        }
        else
        //отпустили быстрый удар - выключить скилы, зависящие от нажатия
        {
            if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.NECROM && GameManager.Instance.Player_Mine().ctrl.NecroSPD == NecromSkillSpeed.necrSpdHealth)
                GameManager.Instance.Player_Mine().ctrl.Necr_AttackSpd_Health(false);
        }
    }

    /// <summary>
    /// Also ignored while time is paused; unlike Attack, it checks no cooldown.
    /// </summary>
    public void AttackStr(bool press)
    {
        if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS || Time.timeScale == 0f)
            return;
        if (press)
        {
            // An alternative-class shield replaces the class strength attack: a crossbow fires id
            // 30, and any other type does nothing.
            if (GameManager.Instance.Player_Mine().Shield && GameManager.Instance.Player_Mine().Shield.itemClass == ItemsClasses.Alternative)
            {
                switch (GameManager.Instance.Player_Mine().Shield.type)
                {
                    case SO_ItemShield.Types.CrossBow:
                        GameManager.Instance.Player_Mine().ctrl.Attack(30);
                        return;
                    default: return;
                }
            }
            switch (GameManager.Instance.Player_Mine().charClass)
            {
                default: return;
                case CharacterClasses.WARRIOR:
                    GameManager.Instance.Player_Mine().ctrl.Attack(3 + (int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Strength);
                    break;
                case CharacterClasses.ARCHER:
                    GameManager.Instance.Player_Mine().ctrl.Attack(12 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Strength);
                    break;
                case CharacterClasses.WIZARD:
                    GameManager.Instance.Player_Mine().ctrl.Attack(21 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Strength);
                    break;
                case CharacterClasses.HUNTER:
                    GameManager.Instance.Player_Mine().ctrl.Attack(30 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Strength);
                    break;
                case CharacterClasses.BERSERKER:
                    GameManager.Instance.Player_Mine().ctrl.Attack(39 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Strength);
                    break;
                case CharacterClasses.NECROM:
                    // The necromancer only sets the hunterSpec animator trigger, and only when
                    // staing is not 0.
                    if (GameManager.Instance.Player_Mine().ctrl.staing != 0)
                    {
                        GameManager.Instance.Player_Mine().ctrl.anim.SetTrigger("hunterSpec");
                    }
                    break;
            }
        }
        else
        {
            // Release matters only to the berserker's rotate skill, whose loop is called with
            // false to end it.
            if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.BERSERKER)
            {
                if (GameManager.Instance.Player_Mine().ctrl.bersSkill_Strength == BerserkerSkillsStrength.bersStrRotate)
                    GameManager.Instance.Player_Mine().ctrl.BersRotateAttackLoop(press);
            }
        }
    }

    /// <summary>
    /// Records the press in blockWasPressed and forwards both press and release to a class special.
    /// The class comes from the custom special skill's defaultClass when one is set, else from the
    /// character, so a custom skill uses its own class's handler.
    /// </summary>
    public void Block(bool press)
    {
        if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        blockWasPressed = press;
        switch (GameManager.Instance.Player_Mine().ctrl.customSkill_Spec ? GameManager.Instance.Player_Mine().ctrl.customSkill_Spec.defaultClass : GameManager.Instance.Player_Mine().charClass)
        {
            default: return;
            case CharacterClasses.WARRIOR:
                GameManager.Instance.Player_Mine().ctrl.Block(press);
                break;
            case CharacterClasses.ARCHER:
                GameManager.Instance.Player_Mine().ctrl.ArchSpecial(press);
                break;
            case CharacterClasses.WIZARD:
                GameManager.Instance.Player_Mine().ctrl.WizSpecial(press);
                break;
            case CharacterClasses.HUNTER:
                GameManager.Instance.Player_Mine().ctrl.HunterSpecial(press);
                break;
            case CharacterClasses.BERSERKER:
                GameManager.Instance.Player_Mine().ctrl.BersSpecFunction(press);
                break;
            case CharacterClasses.NECROM:
                GameManager.Instance.Player_Mine().ctrl.NecrSpecial(press);
                break;
        }
    }

    public void Roll()
    {
        // Rolls only when veterans is at least 1 and the controller is active. Online, the roll is
        // sent as an RPC to all clients, this one included; offline, Roll is called directly on
        // the PlayerController.
        if (GameManager.Instance && GameManager.Instance.veterans >= 1 && GameManager.Instance.Player_Mine().ctrl.gameObject.activeInHierarchy)
            if (PhotonNetwork.IsConnected)
                GameManager.Instance.Player_Mine().ctrl.photonView.RPC("Roll", RpcTarget.All);
            else
                ((PlayerController)GameManager.Instance.Player_Mine().ctrl).Roll();
    }

    /// <summary>
    /// Syncs buff icons in two passes. The first removes icons whose effect is gone, is no longer
    /// on the player, or is a zero-time buff while passive effects are hidden. The second creates
    /// icons for player buffs not yet shown. Falls back to the object tagged Player when
    /// GameManager has no local player, and does nothing if neither exists.
    /// </summary>
    public void UpdateBuffsList()
    {
        List<IEffect> buffsInWorld = new List<IEffect>();

        Character Player = null;
        if (GameManager.Instance && GameManager.Instance.Player_Mine())
        {
            Player = GameManager.Instance.Player_Mine();
        }
        else
            Player = GameObject.FindGameObjectWithTag("Player")?.GetComponent<Character>();

        if (Player == null) return;
        if (buffsObjects.Count > 0)
        {
            // Walking backwards lets RemoveAt drop an entry without skipping the next one.
            for (int i = buffsObjects.Count - 1; i >= 0; i--)
            {
                if (buffsObjects[i].effect == null) //почему то бывает что эффект пропадает
                {
                    if (buffsObjects[i] != null) Destroy(buffsObjects[i].gameObject);
                    buffsObjects.RemoveAt(i);
                }
                else
                if (!Player.BuffsContains(buffsObjects[i].effect) || buffsObjects[i].effect is Buff && ((Buff)buffsObjects[i].effect).time == 0f && SettingsManager.Instance.main_hidePassEffs.isOn)
                {
                    // Icons that survive are collected in buffsInWorld, so the second pass does
                    // not create a duplicate.
                    if (buffsObjects[i] != null) Destroy(buffsObjects[i].gameObject);
                    buffsObjects.RemoveAt(i);
                }
                else
                    buffsInWorld.Add(buffsObjects[i].effect);
            }
        }
        if (Player != null)
        {
            if (Player.buffsList.Count > 0)
            {
                int ind = 0;
                foreach (IEffect buff in Player.buffsList)
                {
                    // A buff gets an icon when it has none yet and is not a zero-time buff hidden
                    // by the passive-effects setting; a Buff with time 0 is shown only while that
                    // setting is off.
                    if (!buffsInWorld.Contains(buff))
                        if (!(buff is Buff) || ((Buff)buff).time > 0f || !SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                            effIconObj.Init(buff);
                            buffsObjects.Add(effIconObj);
                        }
                    ind += 1;
                }
            }
            // Equipment effects from the three artifacts, head, body, weapon and shield get an
            // icon on each call while passive effects are shown, without the already-shown check
            // used for buffs. Armour and weapon entries of type _addEffect are skipped.
            if (Player.Art1 != null)
                foreach (ItemEffectArtifact ef in Player.Art1.ArtEffects)
				{
                    if (!SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }

            if (Player.Art2 != null)
                foreach (ItemEffectArtifact ef in Player.Art2.ArtEffects)
				{
                    if (!SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }
            if (Player.Art3 != null)
                foreach (ItemEffectArtifact ef in Player.Art3.ArtEffects)
				{
                    if (!SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }
            if (Player.Head != null)
            {
                foreach (ItemEffectArmor ef in Player.Head.effects)
                {
                    if (ef.effect != ArmorEffect._addEffect && !SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }
            }
            if (Player.Body != null)
			{
                foreach (ItemEffectArmor ef in Player.Body.effects)
                {
                    if (ef.effect != ArmorEffect._addEffect && !SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }
            }
            if (Player.Weapon != null)
			{
                foreach (ItemEffectWeapon ef in Player.Weapon.effects)
                {
                    if (ef.effect != WeaponEffects._addEffect && !SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }
            }
            if (Player.Shield != null)
            {
                // Shield armour effects are checked for null and emptiness before use; its weapon
                // effects are read directly.
                if (Player.Shield.effects != null && Player.Shield.effects.Count>0)
                {
                    foreach (ItemEffectArmor ef in Player.Shield.effects)
                    {
                        if (ef.effect != ArmorEffect._addEffect && !SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                            effIconObj.Init(ef);
                            buffsObjects.Add(effIconObj);
                        }
                    }
                }
                foreach (ItemEffectWeapon ef in Player.Shield.effectsWeapon)
                {
                    if (ef.effect != WeaponEffects._addEffect && !SettingsManager.Instance.main_hidePassEffs.isOn)
                    {
                        EffectIcon effIconObj = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                        effIconObj.Init(ef);
                        buffsObjects.Add(effIconObj);
                    }
                }
            }
        }
    }

    Coroutine rsCoroutine;
    /// <summary>
    /// While health is under 23% and no pulse is running, starts a soft red pulse of alpha 0.75
    /// held for 0.22 s. The pulse clears colored when it ends, so pulses repeat for as long as
    /// health stays low.
    /// </summary>
    private void FixedUpdate()
    {
        if (GameManager.Instance.Player_Mine() && !colored && GameManager.Instance.Player_Mine().HP_cur < GameManager.Instance.Player_Mine().HP_max * 0.23f)
        {
            if (rsCoroutine != null) StopCoroutine(rsCoroutine);
            rsCoroutine = StartCoroutine(RedScreenImpulse(0.75f, 0.22f));
        }
    }

    /// <summary>
    /// Flashes a stronger, shorter pulse on damage, cancelling any pulse already running.
    /// </summary>
    public void GetDamageScreen()
    {
        
        if (rsCoroutine != null) StopCoroutine(rsCoroutine);
        rsCoroutine = StartCoroutine(RedScreenImpulse(0.8f, 0.07f));
    }

    /// <summary>
    /// Does nothing unless the damage-effect setting is on. Fades alpha toward value, holds for
    /// time seconds, then fades back to 0. Each frame it moves by the remaining gap divided by
    /// time, times the frame delta, so fades slow as they close in and stop within 0.02. For
    /// example, value 0.8, time 0.07 and a 0.016 s frame first add about 0.18. It starts from the
    /// overlay's current alpha, so a cancelled pulse continues smoothly.
    /// </summary>
    IEnumerator RedScreenImpulse(float value, float time)
    {
        if (!SettingsManager.Instance || !SettingsManager.Instance.vid_efDmg.isOn) yield break;
        colored = true;
        Color targetColor = new Color(1f, 1f, 1f, value);
        Color startColor = new Color(1f, 1f, 1f, 0f);
        Color newColor = RedScreen.color;

        while (Mathf.Abs(RedScreen.color.a - targetColor.a) > 0.02f)
        {
            newColor.a += (targetColor.a - RedScreen.color.a) / time * Time.deltaTime;
            RedScreen.color = newColor;
            yield return null;
        }
        yield return new WaitForSeconds(time); //дополнительная задержка

        while (Mathf.Abs(RedScreen.color.a - startColor.a) > 0.02f)
        {
            newColor.a += (startColor.a - RedScreen.color.a) / time * Time.deltaTime;
            RedScreen.color = newColor;
            yield return null;
        }
        // Clearing colored and the handle lets FixedUpdate start the next low-health pulse.
        colored = false;
        rsCoroutine = null;
        yield break;
    }
}
