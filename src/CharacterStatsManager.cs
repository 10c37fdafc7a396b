/*
 * Drives a character screen that shows the local player's class, spendable points, derived combat
 * stats, active effects, four attributes and three class skills, and lets the player spend points
 * and then apply or discard them. Enabling the component finds the skills database and the
 * character, then refreshes the skill slots, stats, effects list and attributes in that order.
 * Disabling it reloads the saved values, which drops anything not applied. Spending goes through
 * UpgradeAttribute or UpgradeSkill, which mark changes as pending and redraw everything.
 * ApplyUpgrades writes the new values to FileBasedPrefs and reloads them into the character, while
 * ResetUpgrades reads the saved values back. Update maps gamepad buttons onto these two and onto
 * leaving the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacterStatsManager : MonoBehaviour
{
    /// <summary>
    /// Read-outs written by UpdateStats. classIcon is only changed while
    /// PlayerInputManager.Instance exists.
    /// </summary>
    [Header("Stats")]
    [SerializeField] Image classIcon;
    [SerializeField] Text txt_ClassTitle;
    [SerializeField] Text txt_PointsValue;
    [SerializeField] Text txt_lvlValue;
    [SerializeField] Text txt_hpValue;
    [SerializeField] Text txt_mpValue;
    [SerializeField] Text txt_damageValue;
    [SerializeField] Text txt_defenceValue;
    [SerializeField] Text txt_resPoisonValue;
    [SerializeField] Text txt_resPertValue;
    [SerializeField] Text txt_speedMove;
    [SerializeField] Text txt_speedAttack;

    /// <summary>
    /// FillSkillsContainer instantiates one EffectPrefab under effectsContainer for each listed
    /// effect. ResetSkillsContainer destroys all of the container's children, so anything else
    /// parented there is removed too.
    /// </summary>
    [Header("Effects")]
    [SerializeField] GameObject EffectPrefab;
    [SerializeField] Transform effectsContainer;

    /// <summary>
    /// Each attribute row has a label, a value text whose parent also carries the Slider, a price
    /// text, and a button whose child at index 1 holds a Text set to "+" or to empty.
    /// UpdateAttributes relies on that layout.
    /// </summary>
    [Header("Attributes")]
    [SerializeField] Text stats_EndText;
    [SerializeField] Text stats_EndValue;
    [SerializeField] Text stats_EndPrice;
    [SerializeField] Button stats_EndButton;
    [SerializeField] Text stats_StrText;
    [SerializeField] Text stats_StrValue;
    [SerializeField] Text stats_StrPrice;
    [SerializeField] Button stats_StrButton;
    [SerializeField] Text stats_AglText;
    [SerializeField] Text stats_AglValue;
    [SerializeField] Text stats_AglPrice;
    [SerializeField] Button stats_AglButton;
    [SerializeField] Text stats_IntText;
    [SerializeField] Text stats_IntValue;
    [SerializeField] Text stats_IntPrice;
    [SerializeField] Button stats_IntButton;
    [SerializeField] GameObject ButtonApply;
    [SerializeField] GameObject ButtonReset;

    /// <summary>
    /// Slots for the class's speed, strength and special skill, filled from SkillsDB by
    /// UpdateSkills. ResetUpgrades sets their skill to null before they are filled again.
    /// </summary>
    [Header("Skills")]
    [SerializeField] SkillContainer skill_1;
    [SerializeField] SkillContainer skill_2;
    [SerializeField] SkillContainer skill_3;

    [Header("Other")]
    [SerializeField] GameObject defSelected;
    /// <summary>
    /// While its TextBox is active in the hierarchy, the B button closes the help panel instead of
    /// acting on the screen.
    /// </summary>
    [SerializeField] Help help;
    /// <summary>
    /// Loaded once from the Resources prefab named SkillsDB, by Initialize or by UpdateSkills,
    /// whichever runs first.
    /// </summary>
    SkillsDataBase SkillsDB;
    /// <summary>
    /// Found once and reused on later enables. Every refresh step needs it and its ctrl to be set.
    /// </summary>
    Character character;
    /// <summary>
    /// True while bought attributes or skills differ from what was last saved or reloaded.
    /// UpgradeAttribute and UpgradeSkill set it; ResetUpgrades, ApplyUpgrades and Initialize clear
    /// it. It shows the Apply and Reset buttons and enables the gamepad shortcuts in Update.
    /// </summary>
    bool canReset;
    /// <summary>
    /// False during Initialize, so the first refresh does not play the points animation. It gates
    /// the Up trigger in UpdateSkills and UpgradeAttribute.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Each time the screen is enabled, the whole view is rebuilt from the character's current
    /// values.
    /// </summary>
    public void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Leaving the screen discards unapplied spending, because ResetUpgrades restores attributes
    /// and points from FileBasedPrefs.
    /// </summary>
    private void OnDisable()
    {
        ResetUpgrades();
    }

    /// <summary>
    /// Resolves the dependencies, then runs the refresh steps. UpdateSkills must run before
    /// UpdateStats, because the level total in UpdateStats adds the levels held by the skill slots.
    /// ResetSkillsContainer must run before FillSkillsContainer, so that entries from an earlier
    /// enable are not kept next to the new ones.
    /// </summary>
    void Initialize()
    {
        // Cleared first, so the refresh below does not fire the points animation.
        initialized = false;
        // The cast expects the Resources asset to be a GameObject that carries a SkillsDataBase
        // component.
        if (!SkillsDB)
            SkillsDB = ((GameObject)Resources.Load("SkillsDB")).GetComponent<SkillsDataBase>();

        // With a GameManager present, the local player comes from Player_Mine. Otherwise the first
        // object tagged Player is used. The lookup only runs while the field is unset.
        if (!character)
            character = GameManager.Instance ? GameManager.Instance.Player_Mine() : GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();

        // Without a character or its controller, the screen is left as it was and initialized
        // stays false.
        if (!character || !character.ctrl)
            return;

        // Any exception from these steps is caught and ignored. The remaining steps are then
        // skipped, but initialized is still set below.
        try
        {
            canReset = false;
            UpdateSkills();
            UpdateStats();
            ResetSkillsContainer();
            FillSkillsContainer();
            UpdateAttributes();
        }
        catch { }


        initialized = true;
    }

    /// <summary>
    /// Handles input each frame for three cases, checked in order: an open help box, pending
    /// changes while the gamepad is the input type, and otherwise leaving the screen. The branches
    /// exclude each other. So B first closes help, then discards pending gamepad changes, and
    /// returns to the game only when neither of those applies.
    /// </summary>
    private void Update()
    {
        // When the help box is open, B closes the help panel through its PRUI_Controller and none
        // of the other branches run.
        if (help.TextBox.activeInHierarchy && KeyBinding.GetButtonUp_B())
        {
            if (KeyBinding.GetButtonUp_B())
            {
                help.GetComponentInChildren<PRUI_Controller>().Hide();
            }
        }
        else if (canReset && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
        {
            // B discards and Y applies the pending changes. Focus then goes back to defSelected,
            // because the refresh hides Apply and Reset and may disable other buttons.
            if (KeyBinding.GetButtonUp_B())
            {
                ResetUpgrades();
                EventSystem.current.SetSelectedGameObject(defSelected);
            }
            else if (KeyBinding.GetButtonUp_Y())
            {
                ApplyUpgrades();
                EventSystem.current.SetSelectedGameObject(defSelected);
            }
        }
        else if (KeyBinding.GetButtonUp_B())
        {
            // The selection is cleared before GameManager switches to the GAME state.
            EventSystem.current.SetSelectedGameObject(null);
            GameManager.Instance.ChangeState(GameManager.ScreenStates.GAME);
        }
    }

    /// <summary>
    /// Fills the stat read-outs from the character. The level total feeds the two resistance lines,
    /// where it is divided by 3 with integer division, so a total of 14 adds 4.
    /// </summary>
    void UpdateStats()
    {
        if (!character || !character.ctrl)
            return;

        // All four attribute texts are first reset to white, so after a class change only the new
        // class's main attribute is orange. The orange (1, 0.6, 0) is the same colour as the
        // #FF9900 used for attribute bonuses in UpdateAttributes.
        if (PlayerInputManager.Instance)
        {
            stats_EndText.color = Color.white;
            stats_EndValue.color = Color.white;
            stats_StrText.color = Color.white;
            stats_StrValue.color = Color.white;
            stats_IntText.color = Color.white;
            stats_IntValue.color = Color.white;
            stats_AglText.color = Color.white;
            stats_AglValue.color = Color.white;
            // ARCHER and HUNTER share agility, WIZARD and NECROM share intelligence. Each class
            // also gets its own icon sprite from the input manager.
            switch (character.charClass)
            {
                case CharacterClasses.WARRIOR:
                    stats_EndText.color = new Color(1f, 0.6f, 0f, 1f);
                    stats_EndValue.color = new Color(1f, 0.6f, 0f, 1f);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgWar;
                    break;
                case CharacterClasses.ARCHER:
                    stats_AglText.color = new Color(1f, 0.6f, 0f, 1f);
                    stats_AglValue.color = new Color(1f, 0.6f, 0f, 1f);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgArch;
                    break;
                case CharacterClasses.WIZARD:
                    stats_IntText.color = new Color(1f, 0.6f, 0f, 1f);
                    stats_IntValue.color = new Color(1f, 0.6f, 0f, 1f);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgWiz;
                    break;
                case CharacterClasses.HUNTER:
                    stats_AglText.color = new Color(1f, 0.6f, 0f, 1f);
                    stats_AglValue.color = new Color(1f, 0.6f, 0f, 1f);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgHunt;
                    break;
                case CharacterClasses.BERSERKER:
                    stats_StrText.color = new Color(1f, 0.6f, 0f, 1f);
                    stats_StrValue.color = new Color(1f, 0.6f, 0f, 1f);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgBers;
                    break;
                case CharacterClasses.NECROM:
                    stats_IntText.color = new Color(1f, 0.6f, 0f, 1f);
                    stats_IntValue.color = new Color(1f, 0.6f, 0f, 1f);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgNecr;
                    break;
            }
        }

        // The class title comes from GameManager.charClass, indexed by the enum's integer value.
        // The points field shows character.lvl, which is the pool that attribute purchases spend
        // from.
        txt_ClassTitle.text = GameManager.charClass((int)character.charClass);
        txt_PointsValue.text = character.lvl.ToString();
        // Counts of bought attribute points, taken from the underscored fields rather than the
        // Att_ properties used for effects below.
        int realLVL = character._attEndurance + character._attStrength + character._attIntelegence + character._attAgility;
        // The skill levels are added minus 2, the same rule ApplyUpgrades stores as
        // "realLvl_". If one is changed, the other must be changed to match. The slots are empty
        // while UpdateSkills has had no input manager to fill them.
        if (skill_1.skill && skill_2.skill && skill_3.skill)
            realLVL += skill_1.skill.lvl + skill_2.skill.lvl + skill_3.skill.lvl - 2;
        txt_lvlValue.text = realLVL.ToString();

        // Current and maximum health and stamina are cut to whole numbers, not rounded, so 99.9
        // shows as 99.
        txt_hpValue.text = ((int)character.HP_cur) + " / " + ((int)character.HP_max);
        txt_mpValue.text = ((int)character.ST_cur) + " / " + ((int)character.ST_max);
        // Left of the slash is attackDamage; right of it is base Damage plus the normalized weapon
        // damage. Both are shown with one decimal.
        txt_damageValue.text = character.attackDamage.ToString("F1") + " / " + (character.Damage + character.WeaponDamageNormalized).ToString("F1");
        // Shows the raw armor value and the reduction from ArmorPersent as a percentage, so an
        // ArmorDefence of 250 reads "250 / 50.0%".
        txt_defenceValue.text = character.ArmorDefence.ToString("F0") + " / " + (ArmorPersent(character) * 100).ToString("F1") + "%";
        // Poison resistance is PoisonMax plus a third of the level total plus the buff plus
        // agility. Agility counts 1.5 times for ARCHER and HUNTER, so with a level total of 12 and
        // agility 10 an archer gains 4 + 15. The float result is printed without a format.
        txt_resPoisonValue.text = (character.PoisonMax + realLVL / 3 + character.buff_poisonResist + character.Att_Agility * (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER ? 1.5f : 1f)).ToString();
        // Petrification resistance follows the same pattern with strength, which is weighted 1.5
        // only for BERSERKER.
        txt_resPertValue.text = (character.PertificationMax + realLVL / 3 + character.buff_stoneResist + character.Att_Strength * (character.charClass == CharacterClasses.BERSERKER ? 1.5f : 1f)).ToString();

        // A flat 15 is added to movement speed when the character has the speed effect that
        // matches its current battle state, as reported by GameManager.InBattle.
        int eff_speed = 0;
        if ((character.eff_speedOutOfBattle && !GameManager.Instance.InBattle(character)) || (character.eff_speedInBattle && GameManager.Instance.InBattle(character)))
            eff_speed += 15;

        // The bracket raises speed_move by the body armor's Speed percentage and the two modifiers
        // are applied. Dividing by speed_move again turns the result into a percentage of base
        // speed. Agility then adds 0.7 per point for ARCHER and HUNTER or 0.5 otherwise, so 20
        // agility on a warrior adds 10, and the effect bonus is added last.
        txt_speedMove.text = ((character.ctrl.speed_move + character.ctrl.speed_move * (character.Body ? character.Body.Speed : 0) / 100) * character.ctrl.speed_mod * character.ctrl.speed_modSlowly / character.ctrl.speed_move * 100 + character.Att_Agility * (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER ? 0.7f : 0.5f) + eff_speed).ToString("F1") + "%";
        // Attack speed starts at 100%. Each unit of the weapon's SpeedAttack adds 50, and agility
        // adds 0.6 per point for ARCHER and HUNTER or 0.4 otherwise. With no weapon, only the base
        // and the agility part remain.
        txt_speedAttack.text = (100f + (character.Weapon ? (character.Weapon.SpeedAttack * 50) : 0f) + character.Att_Agility * (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER ? 0.6f : 0.4f)).ToString("F1") + "%";
    }

    /// <summary>
    /// Turns a creature's armor into the fraction of damage it removes. Character uses
    /// ArmorDefence, Mob uses Armor, and any other creature counts as 0. Below 450 the fraction is
    /// armor / 500, so 250 gives 0.5 and 449 gives 0.898. From 450 up it is fixed at 0.9, and zero
    /// or negative armor gives 0.
    /// </summary>
    public static float ArmorPersent(Creature c)
    {
        float def = 0;
        if (c is Character)
        {
            def += ((Character)c).ArmorDefence;
        }
        else if (c is Mob)
        {
            def += ((Mob)c).Armor;
        }

        float am = 1f;
        if (def > 0)
        {
            if (def < 450)
                am = 1f - def / (500f);
            else
                am = 0.1f;
        }

        return 1 - am;
    }
    /// <summary>
    /// Applies the same curve as ArmorPersent directly to a defence value. The two copies of the
    /// curve must be changed together.
    /// </summary>
    public static float ClearArmorPersent(float defence)
    {
        float am = 1f;
        if (defence > 0)
        {
            if (defence < 450)
                am = 1f - defence / (500f);
            else
                am = 0.1f;
        }

        return 1 - am;
    }
    
    /// <summary>
    /// Removes every effect entry made by an earlier FillSkillsContainer. The loop runs from the
    /// last child down. Unity's Destroy takes effect at the end of the frame, so the children are
    /// still there while the loop runs.
    /// </summary>
    void ResetSkillsContainer()
    {
        if (effectsContainer.childCount > 0)
        {
            for (int i = effectsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(effectsContainer.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Adds one entry for each effect to be listed, in this order: buffs and debuffs with a
    /// non-empty Custom_TitleEN; every effect of the three artifacts, passed with the flag true;
    /// then the effects of head, body, weapon, shield and the shield's weapon, passed with the flag
    /// false and skipping those marked _addEffect. The container shows the entries in the order
    /// they are added.
    /// </summary>
    void FillSkillsContainer()
    {
        // Entries of buffsList that are neither a Buff nor a Debuff are skipped.
        if (character && character.buffsList != null && character.buffsList.Count > 0)
        {
            for (int i = 0; i < character.buffsList.Count; i++)
            {
                if (character.buffsList[i] is Buff)
                {
                    if (!string.IsNullOrEmpty(((Buff)character.buffsList[i]).Custom_TitleEN))
                    {
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize((Buff)character.buffsList[i]);
                    }
                }
                else if (character.buffsList[i] is Debuff)
                {
                    if (!string.IsNullOrEmpty(((Debuff)character.buffsList[i]).Custom_TitleEN))
                    {
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize((Debuff)character.buffsList[i]);
                    }
                }
            }
        }
        if (character.Art1 != null)
        {
            for (int i = 0; i < character.Art1.ArtEffects.Count; i++)
            {
                Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Art1.ArtEffects[i], true);
            }
        }
        if (character.Art2 != null)
        {
            for (int i = 0; i < character.Art2.ArtEffects.Count; i++)
            {
                Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Art2.ArtEffects[i], true);
            }
        }
        if (character.Art3 != null)
        {
            for (int i = 0; i < character.Art3.ArtEffects.Count; i++)
            {
                Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Art3.ArtEffects[i], true);
            }
        }
        // Head, body and shield effects are compared with ArmorEffect._addEffect; weapon and
        // shield-weapon effects are compared with WeaponEffects._addEffect.
        if (character.Head != null)
        {
            for (int i = 0; i < character.Head.effects.Count; i++)
            {
                if (character.Head.effects[i].effect != ArmorEffect._addEffect)
                    Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Head.effects[i], false);
            }
        }
        if (character.Body != null)
        {
            for (int i = 0; i < character.Body.effects.Count; i++)
            {
                if (character.Body.effects[i].effect != ArmorEffect._addEffect)
                    Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Body.effects[i], false);
            }
        }
        if (character.Weapon != null)
        {
            for (int i = 0; i < character.Weapon.effects.Count; i++)
            {
                if (character.Weapon.effects[i].effect != WeaponEffects._addEffect)
                    Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Weapon.effects[i], false);
            }
        }
        // ShieldWeapon is only looked at when a Shield is equipped.
        if (character.Shield != null)
        {
            if (character.Shield.effects != null && character.Shield.effects.Count > 0)
            {
                for (int i = 0; i < character.Shield.effects.Count; i++)
                {
                    if (character.Shield.effects[i].effect != ArmorEffect._addEffect)
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.Shield.effects[i], false);
                }
            }

            if (character.ShieldWeapon)
                Debug.Log("character.ShieldWeapon.effects count: " + character.ShieldWeapon.effects.Count);

            if (character.ShieldWeapon && character.ShieldWeapon.effects != null && character.ShieldWeapon.effects.Count > 0)
            {
                for (int i = 0; i < character.ShieldWeapon.effects.Count; i++)
                {
                    Debug.Log("character.ShieldWeapon eff: " + character.ShieldWeapon.effects[i].name);
                    if (character.ShieldWeapon.effects[i].effect != WeaponEffects._addEffect)
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(character.ShieldWeapon.effects[i], false);
                }
            }
        }
    }

    /// <summary>
    /// Writes the four attribute rows. In each row the effect text uses the Att_ value, while the
    /// price, cap, button and slider use the bought count in the underscored field. The next point
    /// costs the current count plus one. The count is capped at (bld_attributes + 1) × 10, so
    /// bld_attributes 2 allows 30, and at 50 in any case.
    /// </summary>
    void UpdateAttributes()
    {
        if (!character || !character.ctrl)
            return;
        // Endurance
        stats_EndText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ВЫНОСЛ." : "ENDURANCE") + (character.Att_Endurance_Mod > 0 ? "<color=#FF9900> (+" + character.Att_Endurance_Mod + ")</color>" : "") + ":";
        // The value is empty when the attribute is 0. A WARRIOR with 10 endurance reads "+15.0 /
        // +0.20"; any other class reads "+10 / +0.10".
        if (character.Att_Endurance > 0)
        {
            if (character.charClass == CharacterClasses.WARRIOR)
                stats_EndValue.text = "+" + (character.Att_Endurance * 1.5f).ToString("F1") + " / +" + (character.Att_Endurance * 0.02f).ToString("F2");
            else
                stats_EndValue.text = "+" + character.Att_Endurance + " / +" + (character.Att_Endurance * 0.01f).ToString("F2");
        }
        else
            stats_EndValue.text = "";

        // The price of the next point is the current count plus one, so going from 9 to 10 costs
        // 10. The price is blank at 50.
        if (character._attEndurance < 50)
            stats_EndPrice.text = (character._attEndurance + 1).ToString();
        else
            stats_EndPrice.text = "";

        // The button is interactable only when the points pool covers the price and the count is
        // below the building cap. With bld_attributes 2, count 12 and 15 points, the button works.
        // At count 30 the price turns to "-" even with points to spare.
        stats_EndButton.interactable = character.lvl >= character._attEndurance + 1 && character._attEndurance < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10;
        if (character._attEndurance >= (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
            stats_EndPrice.text = "-";
        // Child 1 of the button carries the "+" glyph, which is cleared while the button is not
        // interactable.
        stats_EndButton.transform.GetChild(1).GetComponentInChildren<Text>().text = stats_EndButton.interactable?"+":"";

        // At 50 the button is hidden, and no code in this class activates it again.
        if (character._attEndurance >= 50)
            stats_EndButton.gameObject.SetActive(false);

        // The slider on the value text's parent shows the bought count, not the total with
        // bonuses.
        stats_EndValue.transform.parent.GetComponent<Slider>().value = character._attEndurance;
        // Strength
        stats_StrText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "СИЛА" : "STRENGTH") + (character.Att_Strength_Mod > 0 ? "<color=#FF9900> (+" + character.Att_Strength_Mod + ")</color>" : "") + ":";
        // For strength, BERSERKER gets 0.75 and 1.5 per point and other classes get 0.5 and 1. So
        // 10 strength shows "+7.50 / +15.0" or "+5.0 / +10".
        if (character.Att_Strength > 0)
        {
            if (character.charClass == CharacterClasses.BERSERKER)
                stats_StrValue.text = "+" + (character.Att_Strength * 0.75f).ToString("F2") + " / +" + (character.Att_Strength * 1.5f).ToString("F1");
            else
                stats_StrValue.text = "+" + (character.Att_Strength * 0.5f).ToString("F1") + " / +" + character.Att_Strength;
        }
        else
            stats_StrValue.text = "";

        if (character._attStrength < 50)
            stats_StrPrice.text = (character._attStrength + 1).ToString();
        else
            stats_StrPrice.text = "";

        stats_StrButton.interactable = character.lvl >= character._attStrength + 1 && character._attStrength < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10;
        if (character._attStrength >= (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
            stats_StrPrice.text = "-";
        stats_StrButton.transform.GetChild(1).GetComponentInChildren<Text>().text = stats_StrButton.interactable ? "+" : "";

        if (character._attStrength >= 50)
            stats_StrButton.gameObject.SetActive(false);
        stats_StrValue.transform.parent.GetComponent<Slider>().value = character._attStrength;
        // Agility
        stats_AglText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ЛОВКОСТЬ" : "AGILITY") + (character.Att_Agility_Mod > 0 ? "<color=#FF9900> (+" + character.Att_Agility_Mod + ")</color>" : "") + ":";
        // Agility has three parts, the first two being percentages. ARCHER and HUNTER get 0.7%,
        // 0.6% and 1.5 per point; other classes get 0.5%, 0.4% and 1. These match the movement
        // speed, attack speed and poison resistance terms in UpdateStats.
        if (character.Att_Agility > 0)
        {
            if (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER)
                stats_AglValue.text = "+" + (character.Att_Agility * 0.7f).ToString("F1") + "% / +" + (character.Att_Agility * 0.6f).ToString("F1") + "% / +" + (character.Att_Agility * 1.5f).ToString("F1");
            else
                stats_AglValue.text = "+" + (character.Att_Agility * 0.5f).ToString("F1") + "% / +" + (character.Att_Agility * 0.4f).ToString("F1") + "% / +" + character.Att_Agility;
        }
        else
            stats_AglValue.text = "";

        if (character._attAgility < 50)
            stats_AglPrice.text = (character._attAgility + 1).ToString();
        else
            stats_AglPrice.text = "";

        stats_AglButton.interactable = character.lvl >= character._attAgility + 1 && character._attAgility < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10;
        if (character._attAgility >= (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
            stats_AglPrice.text = "-";
        stats_AglButton.transform.GetChild(1).GetComponentInChildren<Text>().text = stats_AglButton.interactable ? "+" : "";

        if (character._attAgility >= 50)
            stats_AglButton.gameObject.SetActive(false);
        stats_AglValue.transform.parent.GetComponent<Slider>().value = character._attAgility;
        // Intelegence
        stats_IntText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "РАЗУМ" : "INTELLIGENCE") + (character.Att_Intelegence_Mod > 0 ? "<color=#FF9900> (+" + character.Att_Intelegence_Mod + ")</color>" : "") + ":";
        // For intelligence, WIZARD and NECROM get 1.5, 0.03 and 1 per point; other classes get 1,
        // 0.02 and 0.5.
        if (character.Att_Intelegence > 0)
        {
            if (character.charClass == CharacterClasses.WIZARD || character.charClass == CharacterClasses.NECROM)
                stats_IntValue.text = "+" + (character.Att_Intelegence * 1.5f).ToString("F1") + " / +" + (character.Att_Intelegence * 0.03f).ToString("F2") + " / +" + character.Att_Intelegence.ToString("F0");
            else
                stats_IntValue.text = "+" + character.Att_Intelegence + " / +" + (character.Att_Intelegence * 0.02f).ToString("F2") + " / +" + (character.Att_Intelegence * 0.5f).ToString("F1");
        }
        else
            stats_IntValue.text = "";

        if (character._attIntelegence < 50)
            stats_IntPrice.text = (character._attIntelegence + 1).ToString();
        else
            stats_IntPrice.text = "";

        stats_IntButton.interactable = character.lvl >= character._attIntelegence + 1 && character._attIntelegence < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10;
        if (character._attIntelegence >= (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
            stats_IntPrice.text = "-";
        stats_IntButton.transform.GetChild(1).GetComponentInChildren<Text>().text = stats_IntButton.interactable ? "+" : "";

        if (character._attIntelegence >= 50)
            stats_IntButton.gameObject.SetActive(false);
        stats_IntValue.transform.parent.GetComponent<Slider>().value = character._attIntelegence;

        // Apply and Reset are visible only while there are unsaved purchases.
        ButtonApply.SetActive(canReset);
        ButtonReset.SetActive(canReset);

        // If nothing is selected, or the selected button has just become non-interactable, focus
        // moves to defSelected. This keeps gamepad navigation off a dead control.
        if (EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() && !EventSystem.current.currentSelectedGameObject.GetComponent<Button>().interactable))
            EventSystem.current.SetSelectedGameObject(defSelected);
    }

    /// <summary>
    /// Links the three slots to this manager and fills them from SkillsDB for the character's
    /// class. The speed choice is used directly as the array index, the strength choice adds 3 and
    /// the special choice adds 6, so a strength choice of 1 reads entry 4.
    /// </summary>
    void UpdateSkills()
    {
        // SetCSM runs before any early return, so the slots get this manager even when they cannot
        // be filled.
        skill_1.SetCSM(this);
        skill_2.SetCSM(this);
        skill_3.SetCSM(this);

        if (!SkillsDB)
            SkillsDB = ((GameObject)Resources.Load("SkillsDB")).GetComponent<SkillsDataBase>();

        // Returns before filling the slots when any dependency is missing. The slots then stay as
        // they were, or null after ResetUpgrades.
        if (!PlayerInputManager.Instance || !SkillsDB || !character || !character.ctrl)
            return;

        // All six branches follow one pattern, each with its own colour, skill array and building
        // key: bld_war, bld_arch, bld_wzrd, bld_hunt, bld_bers or bld_necr.
        switch (character.charClass)
        {
            case CharacterClasses.WARRIOR:
                skill_1.IconBG.color = PlayerInputManager.Instance.warCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.warCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.warCol;

                skill_1.Initialize(SkillsDB.WarriorSkills[(int)character.ctrl.warriorSkill_Speed]);
                // A slot can be upgraded when the building level is above the skill level, or when
                // the skill is a default one still below level 3. In both cases the points pool
                // must also be at least floor(level × 1.5). A default skill at level 2 with
                // building level 0 needs 3 points. At level 3 it also needs building level 4 or
                // more.
                skill_1.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_war", 0) > skill_1.skill.lvl || (skill_1.skill._default && skill_1.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_1.skill.lvl * 1.5f)));
                // The price shows "-" when the building does not allow the next level. The
                // exception is a default skill below level 3, whose price text is left unchanged.
                if (FileBasedPrefs.GetInt("bld_war", 0) <= skill_1.skill.lvl)
                {
                    if (skill_1.skill._default)
                    {
                        if (skill_1.skill.lvl >= 3)
                            skill_1.Price.text = "-";
                    }
                    else
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_1.Upgrade.interactable ? "+" : "";
                skill_2.Initialize(SkillsDB.WarriorSkills[3 + (int)character.ctrl.warriorSkill_Strength]);
                skill_2.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_war", 0) > skill_2.skill.lvl || (skill_2.skill._default && skill_2.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_2.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_war", 0) <= skill_2.skill.lvl)
                {
                    if (skill_2.skill._default)
                    {
                        if (skill_2.skill.lvl >= 3)
                            skill_2.Price.text = "-";
                    }
                    else
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_2.Upgrade.interactable ? "+" : "";
                skill_3.Initialize(SkillsDB.WarriorSkills[6 + (int)character.ctrl.warriorSkill_Special]);
                skill_3.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_war", 0) > skill_3.skill.lvl || (skill_3.skill._default && skill_3.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_3.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_war", 0) <= skill_3.skill.lvl)
                {
                    if (skill_3.skill._default)
                    {
                        if (skill_3.skill.lvl >= 3)
                            skill_3.Price.text = "-";
                    }
                    else
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_3.Upgrade.interactable ? "+" : "";
                break;

            case CharacterClasses.ARCHER:
                skill_1.IconBG.color = PlayerInputManager.Instance.arhcCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.arhcCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.arhcCol;

                skill_1.Initialize(SkillsDB.ArcherSkills[(int)character.ctrl.archerSkill_Speed]);
                skill_1.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_arch", 0) > skill_1.skill.lvl || (skill_1.skill._default && skill_1.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_1.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_arch", 0) <= skill_1.skill.lvl)
                {
                    if (skill_1.skill._default)
                    {
                        if (skill_1.skill.lvl >= 3)
                            skill_1.Price.text = "-";
                    }
                    else
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_1.Upgrade.interactable ? "+" : "";

                skill_2.Initialize(SkillsDB.ArcherSkills[3 + (int)character.ctrl.archerSkill_Strength]);
                skill_2.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_arch", 0) > skill_2.skill.lvl || (skill_2.skill._default && skill_2.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_2.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_arch", 0) <= skill_2.skill.lvl)
                {
                    if (skill_2.skill._default)
                    {
                        if (skill_2.skill.lvl >= 3)
                            skill_2.Price.text = "-";
                    }
                    else
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_2.Upgrade.interactable ? "+" : "";

                skill_3.Initialize(SkillsDB.ArcherSkills[6 + (int)character.ctrl.archerSkill_Special]);
                skill_3.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_arch", 0) > skill_3.skill.lvl || (skill_3.skill._default && skill_3.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_3.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_arch", 0) <= skill_3.skill.lvl)
                {
                    if (skill_3.skill._default)
                    {
                        if (skill_3.skill.lvl >= 3)
                            skill_3.Price.text = "-";
                    }
                    else
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_3.Upgrade.interactable ? "+" : "";
                Debug.Log("try upgrade skill (lvl: " + skill_3.skill.lvl + ")");
                break;


            case CharacterClasses.WIZARD:
                skill_1.IconBG.color = PlayerInputManager.Instance.wizCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.wizCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.wizCol;

                skill_1.Initialize(SkillsDB.WizardSkills[(int)character.ctrl.wizardSkill_Speed]);
                skill_1.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_wzrd", 0) > skill_1.skill.lvl || (skill_1.skill._default && skill_1.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_1.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_wzrd", 0) <= skill_1.skill.lvl)
                {
                    if (skill_1.skill._default)
                    {
                        if (skill_1.skill.lvl >= 3)
                            skill_1.Price.text = "-";
                    }
                    else
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_1.Upgrade.interactable ? "+" : "";

                skill_2.Initialize(SkillsDB.WizardSkills[3 + (int)character.ctrl.wizardSkill_Strength]);
                skill_2.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_wzrd", 0) > skill_2.skill.lvl || (skill_2.skill._default && skill_2.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_2.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_wzrd", 0) <= skill_2.skill.lvl)
                {
                    if (skill_2.skill._default)
                    {
                        if (skill_2.skill.lvl >= 3)
                            skill_2.Price.text = "-";
                    }
                    else
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_2.Upgrade.interactable ? "+" : "";

                skill_3.Initialize(SkillsDB.WizardSkills[6 + (int)character.ctrl.wizardSkill_Special]);
                skill_3.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_wzrd", 0) > skill_3.skill.lvl || (skill_3.skill._default && skill_3.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_3.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_wzrd", 0) <= skill_3.skill.lvl)
                {
                    if (skill_3.skill._default)
                    {
                        if (skill_3.skill.lvl >= 3)
                            skill_3.Price.text = "-";
                    }
                    else
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_3.Upgrade.interactable ? "+" : "";
                break;

            case CharacterClasses.HUNTER:
                skill_1.IconBG.color = PlayerInputManager.Instance.huntCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.huntCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.huntCol;

                skill_1.Initialize(SkillsDB.HunterSkills[(int)character.ctrl.hunterSkill_Speed]);
                skill_1.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_hunt", 0) > skill_1.skill.lvl || (skill_1.skill._default && skill_1.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_1.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_hunt", 0) <= skill_1.skill.lvl)
                {
                    if (skill_1.skill._default)
                    {
                        if (skill_1.skill.lvl >= 3)
                            skill_1.Price.text = "-";
                    }
                    else
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_1.Upgrade.interactable ? "+" : "";

                skill_2.Initialize(SkillsDB.HunterSkills[3 + (int)character.ctrl.hunterSkill_Strength]);
                skill_2.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_hunt", 0) > skill_2.skill.lvl || (skill_2.skill._default && skill_2.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_2.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_hunt", 0) <= skill_2.skill.lvl)
                {
                    if (skill_2.skill._default)
                    {
                        if (skill_2.skill.lvl >= 3)
                            skill_2.Price.text = "-";
                    }
                    else
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_2.Upgrade.interactable ? "+" : "";

                skill_3.Initialize(SkillsDB.HunterSkills[6 + (int)character.ctrl.hunterSkill_Special]);
                skill_3.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_hunt", 0) > skill_3.skill.lvl || (skill_3.skill._default && skill_3.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_3.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_hunt", 0) <= skill_3.skill.lvl)
                {
                    if (skill_3.skill._default)
                    {
                        if (skill_3.skill.lvl >= 3)
                            skill_3.Price.text = "-";
                    }
                    else
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_3.Upgrade.interactable ? "+" : "";
                break;

            case CharacterClasses.BERSERKER:
                skill_1.IconBG.color = PlayerInputManager.Instance.bersCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.bersCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.bersCol;

                skill_1.Initialize(SkillsDB.BerserkerSkills[(int)character.ctrl.bersSkill_Speed]);
                skill_1.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_bers", 0) > skill_1.skill.lvl || (skill_1.skill._default && skill_1.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_1.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_bers", 0) <= skill_1.skill.lvl)
                {
                    if (skill_1.skill._default)
                    {
                        if (skill_1.skill.lvl >= 3)
                            skill_1.Price.text = "-";
                    }
                    else
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_1.Upgrade.interactable ? "+" : "";

                skill_2.Initialize(SkillsDB.BerserkerSkills[3 + (int)character.ctrl.bersSkill_Strength]);
                skill_2.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_bers", 0) > skill_2.skill.lvl || (skill_2.skill._default && skill_2.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_2.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_bers", 0) <= skill_2.skill.lvl)
                {
                    if (skill_2.skill._default)
                    {
                        if (skill_2.skill.lvl >= 3)
                            skill_2.Price.text = "-";
                    }
                    else
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_2.Upgrade.interactable ? "+" : "";

                skill_3.Initialize(SkillsDB.BerserkerSkills[6 + (int)character.ctrl.bersSkill_Special]);
                skill_3.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_bers", 0) > skill_3.skill.lvl || (skill_3.skill._default && skill_3.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_3.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_bers", 0) <= skill_3.skill.lvl)
                {
                    if (skill_3.skill._default)
                    {
                        if (skill_3.skill.lvl >= 3)
                            skill_3.Price.text = "-";
                    }
                    else
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_3.Upgrade.interactable ? "+" : "";
                break;

            case CharacterClasses.NECROM:
                skill_1.IconBG.color = PlayerInputManager.Instance.necrCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.necrCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.necrCol;

                skill_1.Initialize(SkillsDB.NecromancerSkills[(int)character.ctrl.NecroSPD]);
                skill_1.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_necr", 0) > skill_1.skill.lvl || (skill_1.skill._default && skill_1.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_1.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_necr", 0) <= skill_1.skill.lvl)
                {
                    if (skill_1.skill._default)
                    {
                        if (skill_1.skill.lvl >= 3)
                            skill_1.Price.text = "-";
                    }
                    else
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_1.Upgrade.interactable ? "+" : "";

                skill_2.Initialize(SkillsDB.NecromancerSkills[3 + (int)character.ctrl.NecroSTR]);
                skill_2.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_necr", 0) > skill_2.skill.lvl || (skill_2.skill._default && skill_2.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_2.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_necr", 0) <= skill_2.skill.lvl)
                {
                    if (skill_2.skill._default)
                    {
                        if (skill_2.skill.lvl >= 3)
                            skill_2.Price.text = "-";
                    }
                    else
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_2.Upgrade.interactable ? "+" : "";

                skill_3.Initialize(SkillsDB.NecromancerSkills[6 + (int)character.ctrl.NecroSPEC]);
                skill_3.Upgrade.interactable = ((FileBasedPrefs.GetInt("bld_necr", 0) > skill_3.skill.lvl || (skill_3.skill._default && skill_3.skill.lvl < 3)) && !(character.lvl < Mathf.FloorToInt(skill_3.skill.lvl * 1.5f)));
                if (FileBasedPrefs.GetInt("bld_necr", 0) <= skill_3.skill.lvl)
                {
                    if (skill_3.skill._default)
                    {
                        if (skill_3.skill.lvl >= 3)
                            skill_3.Price.text = "-";
                    }
                    else
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = skill_3.Upgrade.interactable ? "+" : "";
                break;
        }
        // The Up trigger on the points text's Animator fires on every refresh after setup,
        // including those from ResetUpgrades and ApplyUpgrades.
        if (initialized)
            txt_PointsValue.GetComponent<Animator>().SetTrigger("Up");
    }

    /// <summary>
    /// Buys one point of an attribute: 0 is endurance, 1 strength, 2 agility, 3 intelligence. The
    /// checks repeat the rules UpdateAttributes uses for the buttons, so a call that fails them
    /// changes nothing. Any index, including one that bought nothing or is out of range, still
    /// marks changes as pending and redraws.
    /// </summary>
    public void UpgradeAttribute(int index)
    {
        switch (index)
        {
            case 0:     // Вынослив
                if (character.lvl >= character._attEndurance + 1 && character._attEndurance < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
                {
                    // The price comes out of the points pool before the count rises. With 5 points
                    // and endurance 4, the price of 5 leaves 0 points and endurance 5.
                    character.lvl -= (character._attEndurance + 1);
                    character.Att_Endurance = character._attEndurance + 1;
                }
                break;
            case 1:     // Сила
                if (character.lvl >= character._attStrength + 1 && character._attStrength < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
                {
                    character.lvl -= (character._attStrength + 1);
                    character.Att_Strength = character._attStrength + 1;
                }
                break;
            case 2:     // Ловкость
                if (character.lvl >= character._attAgility + 1 && character._attAgility < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
                {
                    character.lvl -= (character._attAgility + 1);
                    character.Att_Agility = character._attAgility + 1;
                }
                break;
            case 3:     // Разум
                if (character.lvl >= character._attIntelegence + 1 && character._attIntelegence < (FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10)
                {
                    character.lvl -= (character._attIntelegence + 1);
                    character.Att_Intelegence = character._attIntelegence + 1;
                }
                break;
        }
        if (initialized)
            txt_PointsValue.GetComponent<Animator>().SetTrigger("Up");
        // Set even when no purchase happened, which also shows Apply and Reset.
        canReset = true;
        UpdateStats();
        UpdateSkills();
        UpdateAttributes();
    }

    /// <summary>
    /// Marks changes as pending and redraws everything after a skill level changes. It takes no
    /// argument and spends nothing itself.
    /// </summary>
    public void UpgradeSkill()
    {
        canReset = true;
        UpdateStats();
        UpdateSkills();
        UpdateAttributes();
    }

    /// <summary>
    /// Discards unapplied purchases by reading the attributes and the points pool back from
    /// FileBasedPrefs under the class-specific keys; missing keys read as 0. It then rebuilds the
    /// slots and redraws.
    /// </summary>
    public void ResetUpgrades()
    {
        if (!character)
            return;
        character.Att_Endurance = FileBasedPrefs.GetInt(character.charClass.ToString() + "_endurance", 0);
        character.Att_Strength = FileBasedPrefs.GetInt(character.charClass.ToString() + "_strength", 0);
        character.Att_Agility = FileBasedPrefs.GetInt(character.charClass.ToString() + "_agility", 0);
        character.Att_Intelegence = FileBasedPrefs.GetInt(character.charClass.ToString() + "_intelegence", 0);
        character.lvl = FileBasedPrefs.GetInt("curPoints" + (int)character.charClass, 0);
        // The slots are emptied before UpdateSkills fills them again from SkillsDB.
        skill_1.skill = skill_2.skill = skill_3.skill = null;
        canReset = false;
        UpdateSkills();
        UpdateStats();
        UpdateAttributes();
    }

    /// <summary>
    /// Commits pending purchases. It recalculates the XP cap and saves the attributes, the points
    /// and the level total. Each skill slot then saves itself, the controller and the character
    /// reload from FileBasedPrefs, and the screen redraws. The saves must come before the LoadPrefs
    /// calls so the reload picks up the new values. All three slots must hold a skill, because
    /// their levels go into the total.
    /// </summary>
    public void ApplyUpgrades()
    {
        character.UpdateXPmax();
        // XP at or above the new cap is cut to half of the cap, so with a cap of 400 and 450 XP
        // the character keeps 200.
        if (character.xp_cur >= character.xp_max)
            character.xp_cur = character.xp_max * 0.5f;
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_endurance", character._attEndurance);
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_strength", character._attStrength);
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_agility", character._attAgility);
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_intelegence", character._attIntelegence);

        FileBasedPrefs.SetInt("curPoints" + (int)character.charClass, character.lvl);

        // Attributes of 3, 2, 1 and 0 with skill levels 1, 1 and 2 store 6 + 4 − 2 = 8.
        FileBasedPrefs.SetInt("realLvl_" + (int)character.charClass, character._attEndurance + character._attStrength + character._attIntelegence + character._attAgility + skill_1.skill.lvl + skill_2.skill.lvl + skill_3.skill.lvl - 2);

        // realLvl is read back from the key just written, so it equals the stored total.
        character.realLvl = FileBasedPrefs.GetInt("realLvl_" + (int)character.charClass, 0);
        canReset = false;
        skill_1.Save();
        skill_2.Save();
        skill_3.Save();

        character.ctrl.LoadPrefs();
        character.LoadPrefs();

        UpdateStats();
        UpdateSkills();
        UpdateAttributes();
    }
}
