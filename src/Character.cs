/*
 * Drives the player's creature. It derives combat and view figures from base attributes, artifact
 * modifiers and equipped items, restores saved items and upgrades from FileBasedPrefs, and manages
 * the inventory, quick-use slots and experience. Awake reads building levels and per-class
 * attributes and pushes them through InitializeStats, either locally or as a Photon RPC to all
 * clients; Start then runs Init, loads saved items when FullHP holds and resets default sprites.
 * Items enter through AddItem, which copies them, stacks usables, auto-equips into empty slots and
 * fills quick slots. EquipItem/UnequipItem and EquipArtifact/UnequipArtifact add and subtract the
 * same effects and modifiers, so each removal must mirror an earlier application, and
 * UseEffect/RemoveEffect turn buff types into the eff_ flags and modifier fields the derived
 * properties read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Tilemaps;
using SmartLocalization;
using Photon.Pun;
using System.Linq;
using UnityEngine.UI;
using System;

/// <summary>
/// Extends Creature with player-only state. Fields such as hpMod, mpMod, armorMod, damageMod,
/// damageMod_Value, mirrorDamageMod, rangeMod and damageResist are written here but not declared
/// here, so they come through the base.
/// </summary>
public class Character : Creature
{
    /// <summary>
    /// Base critical chance. CriticalChance adds the equipped weapon's own chance on top, so a
    /// weapon with 4 gives 1 + 4 = 5, and with no weapon it stays 1.
    /// </summary>
    private float criticalChance = 1f;

    [Header("Character")]

    public RuntimeAnimatorController animatorNotRoot;

    [HideInInspector]
    public bool ImEffects = true;

    /// <summary>
    /// Stored entries are the values returned by ItemCopy in AddItem. A usable entry may also be
    /// referenced from the usables quick-slot array.
    /// </summary>
    public List<SO_Item> inventory = new List<SO_Item>();

    public List<SO_ItemEquip> equiped = new List<SO_ItemEquip>();

    public int realLvl;

    /// <summary>
    /// Camera image effect that FixedUpdate switches on while poisoned. It is fetched lazily once
    /// CameraController.Instance exists and is disabled the moment it is found.
    /// </summary>
    private ContrastStretch contrStretch;

    public List<Creature> targetSources = new List<Creature>();

    /// <summary>
    /// Modifier parts of the four attributes, raised and lowered by EquipArtifact and
    /// UnequipArtifact. The Att_ properties add them to the base values, so every increase has to
    /// be undone by the matching decrease when the artifact comes off.
    /// </summary>
    public int Att_Endurance_Mod;
    public int Att_Strength_Mod;
    public int Att_Agility_Mod;
    public int Att_Intelegence_Mod;

    [Header("Body")]

    public SpriteRenderer HeadSprite;
    /// <summary>
    /// Renderers that EquipItem swaps when an item has an EquipSprite. EquipCheckDefaults puts the
    /// matching *Default sprites back for empty slots.
    /// </summary>
    public SpriteRenderer BodySprite;
    public SpriteRenderer HandsSprite;
    public SpriteRenderer RightHandSprite;
    public SpriteRenderer LeftHandSprite;
    public Sprite HeadDefault;
    public Sprite BodyDefault;
    public Sprite HandsDefault;
    public Sprite RightHandDefault;
    public Sprite LeftHandDefault;

    [Header("Inventory")]

    public SO_ItemHead Head;
    /// <summary>
    /// Equipped slot items, filled by LoadItems and by AddItem's auto-equip. The derived properties
    /// (Damage, WeaponDamage, ArmorDefence, BlockDefence, FOV_normal and others) read them,
    /// treating null as an empty slot.
    /// </summary>
    public SO_ItemBody Body;
    public SO_ItemShield Shield;
    public SO_ItemShield ShieldTemp;
    public SO_ItemWeapon Weapon;
    /// <summary>
    /// When set, EquipItem skips the left-hand sprite for this exact instance and mirrors the
    /// right-hand sprite for off-hand items.
    /// </summary>
    public SO_ItemWeapon ShieldWeapon;
    public SO_ItemRing Ring;
    public SO_ItemAmulet Amulet;
    /// <summary>
    /// Artifact slots. AddItem fills Art1 freely, Art2 only when bld_arts is at least 1 and Art3
    /// only when it is at least 2.
    /// </summary>
    public SO_ItemTrash Art1;
    public SO_ItemTrash Art2;
    public SO_ItemTrash Art3;
    /// <summary>
    /// Quick-use slots, sized from bld_pockets in Awake. AddItem puts non-passive usables into the
    /// first empty entry, and RemoveItem clears entries by name and count.
    /// </summary>
    public SO_ItemUsable[] usables;
    /// <summary>
    /// The enum's integer value serves as the inventory capacity, with inv_mod added, in both
    /// AddItem and AddRecipe.
    /// </summary>
    public InventorySize invSize;
    public int usablesSize;
    public int inv_mod = 0;
    public ItemsDataBase ItemsDB;

    [Header("Character")]

    public CharacterClasses charClass;
    public WeaponTypes weaponType;
    public string DamageSource = "-";
    public string DamageSourceUpper = "-";
    /// <summary>
    /// View-range bonus from _ViewRange artifacts. FOV_normal adds ViewMod/10 and FOV_mod adds
    /// ViewMod/20, so a value of 10 adds 1 and 0.5 respectively.
    /// </summary>
    public int ViewMod;
    /// <summary>
    /// Set true in Awake. It adds 1.75 to both field-of-view figures.
    /// </summary>
    private bool PC = false;

    /// <summary>
    /// xp_cur fills toward xp_max. UpdateXPmax resets xp_cur to 0 and recomputes xp_max from
    /// xp_max_normal and lvl.
    /// </summary>
    public float xp_cur = 0;
    public float xp_max = 150f;
    private const float xp_max_normal = 150f;
    /// <summary>
    /// XP that AddXP has granted but XPCoroutine has not yet moved into xp_cur. It never goes below
    /// 0.
    /// </summary>
    private float xp_mod;

    /// <summary>
    /// Snapshot of ST_max, taken in Start right after Init.
    /// </summary>
    public float defaultMP;

    public string helpID;
    private CameraController CC;
    public int killedMobs;
    /// <summary>
    /// Attack damage before the fight-building bonus. It is captured in Awake before
    /// InitializeStats overwrites attackDamage.
    /// </summary>
    private float defAttackDamage;
    /// <summary>
    /// Cached from Resources on first need in FixedUpdate.
    /// </summary>
    private Debuff zombieStenchDebuff;

    /// <summary>
    /// Base attribute values. Only the Att_ setters write them, and those setters leave the _Mod
    /// fields untouched.
    /// </summary>
    public int _attEndurance { get; private set; }
    public int _attStrength { get; private set; }
    public int _attAgility { get; private set; }
    public int _attIntelegence { get; private set; }
    /// <summary>
    /// Reads base plus modifier but writes only the base. With base 5 and Att_Endurance_Mod 2 it
    /// reads 7; assigning 6 then makes it read 8.
    /// </summary>
    public int Att_Endurance { 
        get { return _attEndurance + Att_Endurance_Mod; }
        set { _attEndurance = value; } }
    public int Att_Strength { 
        get { return _attStrength + Att_Strength_Mod; }
        set { _attStrength = value; } }
    public int Att_Agility { 
        get { return _attAgility + Att_Agility_Mod; }
        set { _attAgility = value; } }
    public int Att_Intelegence { 
        get { return _attIntelegence + Att_Intelegence_Mod; }
        set { _attIntelegence = value; } }

    /// <summary>
    /// Running totals from equipped artifacts, adjusted by EquipArtifact and UnequipArtifact.
    /// </summary>
    public int art_spheresMod_hp;
    public int art_spheresMod_mp;
    public int art_armorSpeedAnti;
    public int art_moveSpeed;
    public float art_itemDropChanceMod;
    public bool art_Minimap;

    /// <summary>
    /// UseEffect sets these flags and RemoveEffect clears them per buff type. Each is a plain bool,
    /// so two sources of one buff type share a flag, and removing either clears it.
    /// </summary>
    public bool eff_ignoreShield;
    public bool eff_devouring;
    public bool eff_murderer;
    public bool eff_paralysis;
    public bool eff_bum;
    public bool eff_speedOutOfBattle;
    public bool eff_speedInBattle;
    public bool eff_arrow_protection;
    public bool eff_arrow_mirror;
    public bool eff_bloodsucker;

    public float CriticalChance
    {
        get { return this.criticalChance + (this.Weapon != null ? this.Weapon.CriticalChance : 0);}
    }

    /// <summary>
    /// Starts at 1 and adds a third of the weapon's SpeedAttack, divided as a float so 2 gives
    /// about 0.67. It then adds 0.06 per agility point for ARCHER or HUNTER and 0.04 otherwise.
    /// With SpeedAttack 3 and agility 5 an ARCHER gets 1 + 1 + 0.3 = 2.3.
    /// </summary>
    public float AttackSpeed
    {
        get { return 1.0f + (this.Weapon != null ? (float)this.Weapon.SpeedAttack/3 : 0 ) 
                + this.Att_Agility * (charClass == CharacterClasses.ARCHER
                || charClass == CharacterClasses.HUNTER ? 0.06f : 0.04f);
        }
    }

    /// <summary>
    /// Scales attackDamage by damageMod as a fraction, adds the flat damageMod_Value, then adds
    /// strength at 0.75 per point for BERSERKER and 0.5 otherwise. With attackDamage 10, damageMod
    /// 0.2, damageMod_Value 3 and strength 4 a BERSERKER gets 12 + 3 + 3 = 18, and other classes
    /// get 17.
    /// </summary>
    public override float Damage
    {
        get 
        {
            return this.attackDamage * (1 + this.damageMod) 
                + this.damageMod_Value 
                + this.Att_Strength * (this.charClass == CharacterClasses.BERSERKER ? 0.75f : 0.5f);
        }
    }

    /// <summary>
    /// ARCHER and BERSERKER also count the Shield slot's Armor as weapon damage. Both parts are
    /// scaled by 1 + damageMod, and a missing weapon or shield contributes 0.
    /// </summary>
    public float WeaponDamage
    {
        get 
        {
            return (this.Weapon != null ? this.Weapon.Damage * (1 + this.damageMod): 0) + 
                ((this.charClass == CharacterClasses.ARCHER
                || this.charClass == CharacterClasses.BERSERKER) ? (this.Shield != null ? this.Shield.Armor * (1 + this.damageMod) : 0) : 0);
        }
    }

    /// <summary>
    /// Unscaled counterpart of WeaponDamage. It uses the midpoint of the weapon's min and max
    /// damage (4 and 8 give 6) plus shield armor for ARCHER and BERSERKER, and ignores damageMod.
    /// </summary>
    public float WeaponDamageNormalized
    {
        get 
        {
            return (this.Weapon != null ? ((this.Weapon._damageMin + this.Weapon._damageMax)/2f) : 0) + 
                ((this.charClass == CharacterClasses.ARCHER
                || this.charClass == CharacterClasses.BERSERKER) ? (this.Shield != null ? this.Shield.Armor : 0) : 0);
        }
    }

    /// <summary>
    /// With no shield equipped the block value falls back to 0.7.
    /// </summary>
    public float BlockDefence
    {
        get
        {
            var v = 0f + (this.Shield != null ? this.Shield.DamageDefence : 0.7f);
            return v;
        }
    }

    /// <summary>
    /// Sums intelligence (full weight for WIZARD and NECROM, half otherwise), armorMod, and the
    /// Armor of body, shield and head. A WIZARD with intelligence 6, armorMod 2 and body armor 5
    /// gets 6 + 2 + 5 = 13.
    /// </summary>
    public float ArmorDefence
    {
        get { 
            var statArmor = (this.Att_Intelegence * (this.charClass == CharacterClasses.WIZARD
                || this.charClass == CharacterClasses.NECROM ? 1 : 0.5f));
            var armorMod = this.armorMod;
            var bodyArmor = (this.Body != null ? this.Body.Armor : 0);
            var shieldArmor = (this.Shield != null ? this.Shield.Armor : 0);
            var headArmor = (this.Head != null ? this.Head.Armor : 0);

            var v = statArmor + armorMod + bodyArmor + shieldArmor + headArmor;

            return v;
        }
    }

    /// <summary>
    /// Uses the head's FOW_main, or 4 without a head, then adds 1.75 when PC, 0.4 with a torch and
    /// ViewMod/10. No head, PC, torch and ViewMod 10 give 4 + 1.75 + 0.4 + 1 = 7.15.
    /// </summary>
    public float FOV_normal
    {
        get { return (Head != null ? Head.FOW_main : 4) + (PC ? 1.75f : 0) + (torch ? 0.4f : 0) + ViewMod/10f; }
    }

    /// <summary>
    /// Same shape as FOV_normal, but with the head's FOW_mod (or 4.65), a 0.3 torch bonus and
    /// ViewMod/20.
    /// </summary>
    public float FOV_mod
    {
        get { return (Head != null ? Head.FOW_mod : 4.65f) + (PC ? 1.75f : 0) + (torch ? 0.3f : 0) + ViewMod/20f; }
    }

    /// <summary>
    /// Reads persistent upgrades and per-class attributes during Awake, so they are in place before
    /// Start calls Init.
    /// </summary>
    void Awake()
    {
        PC = true;

        // The bld_boat level picks inventory capacity: 1 gives middle, 2 large, 3 veryLarge, 4 to
        // 6 giant, and 0 or any other value small.
        switch (FileBasedPrefs.GetInt("bld_boat", 0))
        {
            case 1:
                this.invSize = InventorySize.middle;
                break;
            case 2:
                this.invSize = InventorySize.large;
                break;
            case 3:
                this.invSize = InventorySize.veryLarge;
                break;
            case 4:
            case 5:
            case 6:
                this.invSize = InventorySize.giant;
                break;
            default:
                this.invSize = InventorySize.small;
                break;
        }

        // Each bld_defence level adds 1.5 armor, so level 4 adds 6. The total is then passed to
        // InitializeStats as defence.
        this.armorMod += FileBasedPrefs.GetInt("bld_defence", 0) * 1.5f;
        // Taken before InitializeStats replaces attackDamage, so the bld_fght multiplier applies
        // to the unboosted value.
        defAttackDamage = this.attackDamage;
        
        // Online, the stats reach every client, this one included, through the InitializeStats
        // RPC; offline, the same arguments go through a direct call. Level comes from curPoints
        // plus the numeric class, the key XPCoroutine writes on level-up. Each bld_ level adds 3%
        // to its maximum, so bld_hsptl 5 multiplies HP by 1.15. The byte casts run unchecked,
        // keeping only the low 8 bits of each stored attribute.
        if (PhotonNetwork.IsConnected)
            photonView.RPC("InitializeStats", RpcTarget.All,
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_endurance", 0),
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_strength", 0),
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_agility", 0),
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_intelegence", 0),
                    FileBasedPrefs.GetInt("curPoints" + (int)this.charClass, 0),
                    this.hpMax * (1 + 0.03f * FileBasedPrefs.GetInt("bld_hsptl", 0)),
                    this.stMax * (1 + 0.03f * FileBasedPrefs.GetInt("bld_crit", 0)),
                    defAttackDamage * (1 + 0.03f * FileBasedPrefs.GetInt("bld_fght", 0)),
                    this.armorMod);
        else
            InitializeStats(
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_endurance", 0),
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_strength", 0),
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_agility", 0),
                    (byte) FileBasedPrefs.GetInt(this.charClass.ToString() + "_intelegence", 0),
                    FileBasedPrefs.GetInt("curPoints" + (int)this.charClass, 0),
                    this.hpMax * (1 + 0.03f * FileBasedPrefs.GetInt("bld_hsptl", 0)),
                    this.stMax * (1 + 0.03f * FileBasedPrefs.GetInt("bld_crit", 0)),
                    defAttackDamage * (1 + 0.03f * FileBasedPrefs.GetInt("bld_fght", 0)),
                    this.armorMod);

        // bld_pockets sets the number of quick slots. At 0 the array is empty and AddItem never
        // assigns a quick slot.
        this.usablesSize = FileBasedPrefs.GetInt("bld_pockets", 0);
        this.usables = new SO_ItemUsable[this.usablesSize];

        // Resets xp_cur to 0 and sizes xp_max for the level just loaded.
        this.UpdateXPmax();
    }

    /// <summary>
    /// Assigns through the Att_ setters, so only the base attributes change and artifact modifiers
    /// keep their values. armorMod is replaced outright by defence, which Awake has already built
    /// from the current armorMod plus the defence upgrade.
    /// </summary>
    [PunRPC]
    public void InitializeStats(byte end, byte str, byte agl, byte ing, int lvl, float hp, float st, float damage, float defence)
    {
        Att_Endurance = end;
        Att_Strength = str;
        Att_Agility = agl;
        Att_Intelegence = ing;
        this.lvl = lvl;
        this.HP_max = hp;
        this.ST_max = st;
        this.attackDamage = damage;
        this.armorMod = defence;
    }

    /// <summary>
    /// Runs after Awake, so Init sees the stats that InitializeStats set. ST_max is then captured
    /// as defaultMP.
    /// </summary>
    void Start()
    {
        this.Init();

        this.defaultMP = this.ST_max;

        // The key is built from the saved curChar value, so each character slot keeps its own real
        // level.
        this.realLvl = FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar").ToString(), 0);

        // Saved items are restored only when FullHP holds. EquipCheckDefaults runs either way, so
        // empty or spriteless slots show the default body parts.
        if (this.FullHP)
        {
            this.LoadItems();
        }

        this.EquipCheckDefaults();

        this.CC = GameObject.FindObjectOfType<CameraController>();
    }

    /// <summary>
    /// Per-frame ticking runs only while ctrl reports this character as controlled.
    /// </summary>
    void Update()
    {
        if (!this.ctrl.controlled)
            return;

        this.UpdateTick();
    }

    /// <summary>
    /// Restores saved items from per-name counters in FileBasedPrefs. The counters carry offsets:
    /// usables and artifacts add count - 1 copies, passives act once when above 1, and equipment is
    /// equipped only when its counter exceeds 100, after which the counter drops by one. All
    /// additions pass showPoput false, so loading raises no pickup popups.
    /// </summary>
    void LoadItems()
    {
        Debug.Log("FullHP : " + this.FullHP.ToString() + ", so I try load items.");

        int count = 0;

        // Loads the ItemsDB prefab from Resources and keeps its ItemsDataBase, which
        // UseItemCharacter later reads.
        this.ItemsDB = (Resources.Load("ItemsDB") as GameObject).GetComponent<ItemsDataBase>();

        // A stored count n adds n - 1 copies, so 4 yields 3 and 0 or 1 yields none. The counter
        // itself is left unchanged.
        foreach (SO_ItemUsable item in ItemsDB.usableItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);

            while (count > 1)
            {
                this.AddItem(item, showPoput: false);
                count--;
            }
        }

        // A passive acts once when its counter exceeds 1. Kept passives are added as items,
        // destroy-on-use ones only apply their effect, and the counter is then written back as 1.
        foreach (SO_ItemUsable item in ItemsDB.passiveItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);

            if (count > 1)
            {
                if (!item.destroyOnUsePassive)
                    this.AddItem(item, showPoput: false);
                else
                    this.AddEffect(item.effect, false);

                count--;
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }

        // Artifacts add count - 1 copies, after which the counter is reset to 1.
        foreach (SO_ItemTrash item in ItemsDB.artifactItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);

            if (count > 1)
            {
                while (count > 1)
                {
                    this.AddItem(item, showPoput: false);
                    count--;
                }

                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }

        // Each head whose counter exceeds 100 is copied into the Head slot, re-applied at its own
        // quality and equipped, and its counter drops by one.
        foreach (SO_ItemHead currentItem in ItemsDB.equipmentHead)
        {
            if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
            {
                this.Head = SO_ItemHead.Copy(currentItem, this.Head);
                this.Head.ChangeQuality(this.Head.Quality, true);

                FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                this.EquipItem(this.Head);
            }
        }

        foreach (SO_ItemBody currentItem in ItemsDB.equipmentBody)
        {
            if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
            {
                this.Body = SO_ItemBody.Copy(currentItem, this.Body);
                this.Body.ChangeQuality(this.Body.Quality, true);

                FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                this.EquipItem(this.Body);
            }
        }

        // Weapon and off-hand lists are chosen per class. A class not named in this chain gets no
        // weapon or off-hand restored.
        if (this.charClass == CharacterClasses.WARRIOR)
        {
            foreach (SO_ItemWeapon currentItem in ItemsDB.equipmentWeapon_WARRIOR)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Weapon = SO_ItemWeapon.Copy(currentItem, this.Weapon);
                    this.Weapon.ChangeQuality(Weapon.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Weapon);
                }
            }

            // Off-hand items go into the Shield slot and are equipped the same way as weapons.
            foreach (SO_ItemShield currentItem in ItemsDB.equipmentSecondWeapon_WARRIOR)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Shield = SO_ItemShield.Copy(currentItem, this.Shield);
                    this.Shield.ChangeQuality(Shield.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Shield);
                }
            }

        }
        else if (this.charClass == CharacterClasses.ARCHER)
        {
            foreach (SO_ItemWeapon currentItem in ItemsDB.equipmentWeapon_ARCHER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Weapon = SO_ItemWeapon.Copy(currentItem, this.Weapon);
                    this.Weapon.ChangeQuality(this.Weapon.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Weapon);
                }
            }

            foreach (SO_ItemShield currentItem in ItemsDB.equipmentSecondWeapon_ARCHER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Shield = SO_ItemShield.Copy(currentItem, this.Shield);
                    this.Shield.ChangeQuality(this.Shield.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Shield);
                }
            }

        }
        else if (this.charClass == CharacterClasses.WIZARD)
        {
            foreach (SO_ItemWeapon currentItem in ItemsDB.equipmentWeapon_WIZARD)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Weapon = SO_ItemWeapon.Copy(currentItem, this.Weapon);
                    this.Weapon.ChangeQuality(this.Weapon.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Weapon);
                }
            }

            foreach (SO_ItemShield currentItem in ItemsDB.equipmentSecondWeapon_WIZARD)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Shield = SO_ItemShield.Copy(currentItem, this.Shield);
                    this.Shield.ChangeQuality(this.Shield.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Shield);
                }
            }

        }
        else if (this.charClass == CharacterClasses.HUNTER)
        {
            foreach (SO_ItemWeapon currentItem in ItemsDB.equipmentWeapon_HUNTER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Weapon = SO_ItemWeapon.Copy(currentItem, this.Weapon);
                    this.Weapon.ChangeQuality(this.Weapon.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Weapon);
                }
            }

            foreach (SO_ItemShield currentItem in ItemsDB.equipmentSecondWeapon_HUNTER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Shield = SO_ItemShield.Copy(currentItem, this.Shield);
                    this.Shield.ChangeQuality(this.Shield.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Shield);
                }
            }

        }
        else if(this.charClass == CharacterClasses.BERSERKER)
        {
            // Only a weapon list is read for BERSERKER, so the Shield slot keeps whatever it
            // already held.
            foreach (SO_ItemWeapon currentItem in ItemsDB.equipmentWeapon_BERSERKER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Weapon = SO_ItemWeapon.Copy(currentItem, this.Weapon);
                    this.Weapon.ChangeQuality(this.Weapon.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Weapon);
                }
            }
        }
        else if (this.charClass == CharacterClasses.NECROM)
        {
            foreach (SO_ItemWeapon currentItem in ItemsDB.equipmentWeapon_NECROMANCER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Weapon = SO_ItemWeapon.Copy(currentItem, this.Weapon);
                    this.Weapon.ChangeQuality(this.Weapon.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Weapon);
                }
            }

            foreach (SO_ItemShield currentItem in ItemsDB.equipmentSecondWeapon_NECROMANCER)
            {
                if (FileBasedPrefs.GetInt(currentItem.Name, 0) > 100)
                {
                    this.Shield = SO_ItemShield.Copy(currentItem, this.Shield);
                    this.Shield.ChangeQuality(this.Shield.Quality, true);

                    FileBasedPrefs.SetInt(currentItem.Name, FileBasedPrefs.GetInt(currentItem.Name, 0) - 1);
                    this.EquipItem(this.Shield);
                }
            }
        }
    }

    /// <summary>
    /// Nulls are purged first. Entries then match by Name rather than by reference, since stored
    /// entries come from ItemCopy. Returns false for a null item or a null or empty inventory.
    /// </summary>
    public bool InventoryContainsItem(SO_Item item)
    {
        if (this.inventory != null && this.inventory.Count > 0 && item != null)
        {
            this.inventory.RemoveAll(i => i == null);
            foreach (SO_Item i in this.inventory)
            {
                if (item.Name == i.Name)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Acts only when ItemsDB.items holds this exact reference. The saved counter drops by one but
    /// never below 1 here, and the reference is then removed from ItemsDB.items.
    /// </summary>
    public void UseItemCharacter(SO_ItemUsable item)
    {
        if (this.ItemsDB.items.Contains(item))
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) > 1)
                FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);

            this.ItemsDB.items.Remove(item);
        }
    }

    /// <summary>
    /// Picks a multiplier by level band (above 5, 10, 15, 20, 30, 40, 50, 60 and 70) and grows
    /// xp_max linearly with lvl. At lvl 12 the multiplier is 1.6, giving 150 + (150 * 1.6 / 3) * 12
    /// = 1110; at lvl 0 the cap is 150.
    /// </summary>
    public void UpdateXPmax()
    {
        // Current progress is discarded whenever the cap is recomputed, including on level-up.
        this.xp_cur = 0;

        var modifXpmax = 1f;

        if (lvl > 70)
            modifXpmax = 5f;
        else if (lvl > 60)
            modifXpmax = 4f;
        else if (lvl > 50)
            modifXpmax = 3.5f;
        else if (lvl > 40)
            modifXpmax = 3.2f;
        else if (lvl > 30)
            modifXpmax = 2.8f;
        else if (lvl > 20)
            modifXpmax = 2.4f;
        else if (lvl > 15)
            modifXpmax = 2.1f;
        else if (lvl > 10)
            modifXpmax = 1.6f;
        else if (lvl > 5)
            modifXpmax = 1.2f;

        this.xp_max = xp_max_normal + (xp_max_normal * modifXpmax / 3) * lvl;
    }

    /// <summary>
    /// Spawns heal particles one unit behind the character, destroyed after 1 second, before
    /// running the base heal. The heal sound plays only when both SFXController.Instance and
    /// WizHealSound exist.
    /// </summary>
    public void AddHP(float value)
    {
        GameObject.Destroy(GameObject.Instantiate(this.GetComponent<PlayerController>().healParticles, this.transform.position - this.transform.forward, Quaternion.identity), 1f);
            
        base.AddHP(value);
        
        if (SFXController.Instance && this.WizHealSound)
            SFXController.Instance.PlaySFX(this.WizHealSound);
    }

    /// <summary>
    /// Non-positive amounts are ignored. xpMod is a percentage bonus and the result is truncated:
    /// 100 with xpMod 25 becomes 125, and 7 with xpMod 10 becomes 7.
    /// </summary>
    public void AddXP(int value)
    {
        if (value <= 0)
            return;

        value = (int) (value * (1f + this.xpMod / 100f));

        if (CameraController.Instance && CameraController.Instance.cam)
            Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), "+" + value.ToString() + "XP", Color.yellow, 1.2f);

        // Pending XP accumulates, so a restarted coroutine computes its step from the whole
        // remaining amount.
        this.xp_mod += value;
        // A coroutine already running is stopped, so only one drains xp_mod at a time.
        if (xpCoroutine != null)
            this.StopCoroutine(xpCoroutine);
        xpCoroutine = this.StartCoroutine(XPCoroutine());
    }

    private Coroutine xpCoroutine;

    /// <summary>
    /// Maps 2, 3, 4 and 5 to 120, 150, 170 and 200; any other value gives 100.
    /// </summary>
    private int XP_Bonus(int i)
    {
        switch(i)
        {
            case 2:
                return 120;
            case 3:
                return 150;
            case 4:
                return 170;
            case 5:
                return 200;
            default:
                return 100;
        }
    }

    /// <summary>
    /// Moves pending XP into xp_cur in about 30 per-frame steps, with the step size fixed at start:
    /// 300 pending gives steps of 10. When xp_cur passes xp_max the level rises and UpdateXPmax
    /// sets xp_cur to 0, so that step's overshoot is not carried over. The new level is saved under
    /// curPoints plus the class number, and the LvlUp counter goes up by one.
    /// </summary>
    IEnumerator XPCoroutine()
    {
        float step = this.xp_mod/30;

        while(this.xp_mod > 0)
        {
            // Min stops the final step from adding more than actually remains.
            this.xp_cur += Mathf.Min(step, this.xp_mod);
            this.xp_mod -= step;

            if (this.xp_mod < 0)
                this.xp_mod = 0;

            // The test is strictly greater, so landing exactly on xp_max levels up only once more
            // XP arrives.
            if (this.xp_cur > this.xp_max)
            {
                if(this.LevelUpSFX)
                    SFXController.Instance.PlaySFX(this.LevelUpSFX, SFXController.Instance.transform.position);

                this.lvl++;

                if (CameraController.Instance && CameraController.Instance.cam)
                    Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), LanguageManager.Instance.GetTextValue("LEVEL_UP"), Color.yellow, UnityEngine.Random.Range(1.3f, 1.5f));

                UpdateXPmax();
                FileBasedPrefs.SetInt("curPoints" + (int) charClass, lvl);
                FileBasedPrefs.SetInt("LvlUp", FileBasedPrefs.GetInt("LvlUp") + 1);
            }

            // Yields one frame per step, so the transfer is spread across frames.
            yield return null;
        }
    }

    /// <summary>
    /// Copies the item and shows a pickup popup unless showPoput is false. It then applies the item
    /// as a passive, merges it into a usable stack, auto-equips it or stores it, and may finally
    /// place it in a quick slot. The first scan decides whether a same-name stack has room, which
    /// admits a usable even when the inventory is full. A stack holds up to 3 plus bld_stacks.
    /// </summary>
    public void AddItem(SO_Item item, AudioClip SFX_OnGet = null, bool showPoput = true)
    {
        var newUsable = false;

        if (item is SO_ItemUsable && this.inventory.Count > 0)
        {
            foreach (SO_Item curItem in inventory)
            {
                if (curItem is SO_ItemUsable 
                      && curItem.Name == item.Name
                      && ! ((SO_ItemUsable) item).passive
                      && ((SO_ItemUsable) curItem).count < 3 + FileBasedPrefs.GetInt("bld_stacks", 0))
                {
                    newUsable = true;
                    break;
                }
            }
        }


        // Capacity is the invSize value plus inv_mod. A null item, or a full inventory with no
        // open stack, returns without doing anything.
        if (item != null && (inventory.Count < (int)invSize + inv_mod || newUsable))
        {
            // PIM is fetched lazily because the stacking and quick-slot paths below call
            // UpdateSlots on it.
            if (!this.PIM)
                this.PIM = GameManager.Instance.GetComponent<PlayerInputManager>();

            // Everything below works on the value returned by ItemCopy, not on the argument.
            item = ItemCopy(item);

            if (SFXController.Instance && SFX_OnGet)
                SFXController.Instance.PlaySFX(SFX_OnGet, this.transform.position);

            var text_color = Color.white;

            if (item is SO_ItemEquip)
            {
                if (showPoput)
                {
                    var popupMessage = "";

                    // Quality picks the popup colour; COMMON1 keeps white.
                    if (((SO_ItemEquip) item).Quality != Qualities.COMMON1)
                    {
                        switch (((SO_ItemEquip) item).Quality)
                        {
                            case Qualities.UNCOMMON2:
                                text_color = SO_ItemEquip.rare1_color;
                                break;
                            case Qualities.RARE3:
                                text_color = SO_ItemEquip.rare2_color;
                                break;
                            case Qualities.EPIC4:
                                text_color = SO_ItemEquip.rare3_color;
                                break;
                            case Qualities.LEGENDARY5:
                                text_color = SO_ItemEquip.rare4_color;
                                break;
                        }
                    }

                    // lang 0 shows TitleEN and any other value shows TitleRU. Items without a
                    // TitleEN use the localized item_ key instead.
                    if (!String.IsNullOrEmpty(item.TitleEN))
                        popupMessage += FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU;
                    else
                        popupMessage += LanguageManager.Instance.GetTextValue("item_" + item.Name);

                    // Non-common items get the TitleMod of their last effect appended to the name.
                    if (((SO_ItemEquip) item).Quality != Qualities.COMMON1)
                    {
                        if ((item is SO_ItemWeapon) && (((SO_ItemWeapon) item).effects != null)
                            && (((SO_ItemWeapon) item).effects.Count > 0))
                            popupMessage += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemWeapon) item).effects[((SO_ItemWeapon)item).effects.Count-1].TitleMod_EN : ((SO_ItemWeapon) item).effects[((SO_ItemWeapon)item).effects.Count-1].TitleMod_RU);
                        else if ((item is SO_ItemBody) && (((SO_ItemBody) item).effects != null)
                            && (((SO_ItemBody) item).effects.Count > 0))
                            popupMessage += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemBody) item).effects[((SO_ItemBody)item).effects.Count-1].TitleMod_EN : ((SO_ItemBody) item).effects[((SO_ItemBody)item).effects.Count-1].TitleMod_RU);
                        else if ((item is SO_ItemHead) && (((SO_ItemHead) item).effects != null)
                            && (((SO_ItemHead) item).effects.Count > 0))
                            popupMessage += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemHead) item).effects[((SO_ItemHead)item).effects.Count-1].TitleMod_EN : ((SO_ItemHead) item).effects[((SO_ItemHead)item).effects.Count-1].TitleMod_RU);
                        else if ((item is SO_ItemShield) && (((SO_ItemShield) item).effects != null)
                            && (((SO_ItemShield) item).effects.Count > 0))
                            popupMessage += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemShield) item).effects[((SO_ItemShield)item).effects.Count-1].TitleMod_EN : ((SO_ItemShield) item).effects[((SO_ItemShield)item).effects.Count-1].TitleMod_RU);
                    }

                    if (CameraController.Instance && CameraController.Instance.cam)
                        Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), popupMessage, text_color, 1f);
                }

                // Both flags are set even when showPoput is false. NewItem is written to
                // PlayerPrefs, not FileBasedPrefs.
                GameManager.Instance.showInvNew = true;
                PlayerPrefs.SetInt("NewItem", 1);
            }
            else
            {
                // Colour marks artifacts, passive usables and other usables; anything else is
                // white.
                if(item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact)
                    text_color = GameManager.Instance.Inventory.colorArtifacts;
                else if (item is SO_ItemUsable)
                {
                    if(((SO_ItemUsable)item).passive)
                        text_color = GameManager.Instance.Inventory.colorPassives;
                    else
                        text_color = GameManager.Instance.Inventory.colorUsables;
                }
                else
                    text_color = Color.white;

                if (showPoput)
                {
                    if(!String.IsNullOrEmpty(item.TitleEN))
                    {
                        if (CameraController.Instance && CameraController.Instance.cam)
                            Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU, text_color, 1.2f);
                    }
                    else
                    {
                        if (CameraController.Instance && CameraController.Instance.cam)
                            Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), LanguageManager.Instance.GetTextValue("trash_" + item.Name), text_color, 1.2f);
                    }
                }

                // Passive usables apply their effect immediately. Destroy-on-use passives return
                // here and are never stored.
                if (item is SO_ItemUsable && ((SO_ItemUsable) item).passive == true)
                {
                    AddEffect(((SO_ItemUsable)item).effect, showPoput);

                    if (((SO_ItemUsable)item).destroyOnUsePassive)
                        return;
                }
            }

            // Merges into the first same-name usable stack with room, increments its count and
            // returns, so the copy made above is not stored.
            if (item is SO_ItemUsable && this.inventory.Count > 0)
            {
                foreach (SO_Item curItem in inventory)
                {
                    if (curItem is SO_ItemUsable 
                        && curItem.Name == item.Name 
                        && ! ((SO_ItemUsable) item).passive 
                        && ((SO_ItemUsable) curItem).count < 3 + FileBasedPrefs.GetInt("bld_stacks", 0))
                    {
                        ((SO_ItemUsable) curItem).count++;
                        PIM.UpdateSlots();
                        return;
                    }
                }
            }

            if (item)
            {
                bool AddToInventory = true;
                
                // Auto-equip applies only to equipment and artifacts, and only while the
                // main_autoEquip setting is on.
                if ((item is SO_ItemEquip) || (item is SO_ItemTrash && ((SO_ItemTrash) item).Artifact))
                {
                    if (SettingsManager.Instance && SettingsManager.Instance.main_autoEquip.isOn)
                    {
                        // Equips into an empty head or body slot, an empty weapon slot when the
                        // weaponType matches this character's, or an empty shield slot when the
                        // shield lists this class. Other equipment falls through to the inventory.
                        if (((this.Head == null && item is SO_ItemHead))
                            || (this.Weapon == null && item is SO_ItemWeapon && ((SO_ItemWeapon) item).weaponType == this.weaponType)
                            || (this.Body == null && item is SO_ItemBody
                            || (this.Shield == null && item is SO_ItemShield && ((SO_ItemShield) item).characterClasses.Contains(this.charClass))))
                        {
                            GameManager.Instance.Inventory.EquipItem((SO_ItemEquip)item);
                            AddToInventory = false;
                        }
                        else if(item is SO_ItemTrash && ((SO_ItemTrash) item).Artifact)
                        {
                            // An artifact takes the first free slot that the bld_arts level
                            // unlocks and applies its modifiers through EquipArtifact. With all
                            // unlocked slots full it goes to the inventory.
                            if (Art1 == null)
                            {
                                Art1 = (SO_ItemTrash) item;
                                EquipArtifact((SO_ItemTrash) item);
                                AddToInventory = false;
                            }
                            else if (Art2 == null && FileBasedPrefs.GetInt("bld_arts", 0) >= 1)
                            {
                                Art2 = (SO_ItemTrash) item;
                                EquipArtifact((SO_ItemTrash) item);
                                AddToInventory = false;
                            }
                            else if (Art3 == null && FileBasedPrefs.GetInt("bld_arts", 0) >= 2)
                            {
                                Art3 = (SO_ItemTrash) item;
                                EquipArtifact((SO_ItemTrash) item);
                                AddToInventory = false;
                            }
                        }
                    }
                }
                
                if (AddToInventory)
                    inventory.Add(item);
            }

            // A non-passive usable also goes into the first empty quick slot, sharing the
            // reference just added to the inventory. With no empty slot nothing more happens.
            for (int i = 0; i < usables.Length; i++)
            {
                if (usables[i] == null && item is SO_ItemUsable && ! ((SO_ItemUsable) item).passive)
                {

                    usables[i] = (SO_ItemUsable)item;
                    PIM.UpdateSlots();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Checks the types in this order and copies each with a null destination. Any other type is
    /// returned as the same reference.
    /// </summary>
    public SO_Item ItemCopy(SO_Item item)
    {
        if(item is SO_ItemUsable)
            item = SO_ItemUsable.Copy((SO_ItemUsable) item, null);
        else if(item is SO_ItemBody)
            item = SO_ItemBody.Copy((SO_ItemBody) item, null);
        else if(item is SO_ItemHead)
            item = SO_ItemHead.Copy((SO_ItemHead) item, null);
        else if(item is SO_ItemWeapon)
            item = SO_ItemWeapon.Copy((SO_ItemWeapon) item, null);
        else if(item is SO_ItemShield)
            item = SO_ItemShield.Copy((SO_ItemShield) item, null);
        else if(item is SO_ItemTrash)
            item = SO_ItemTrash.Copy((SO_ItemTrash) item, null);
        
        return item;
    }


    /// <summary>
    /// Needs a free inventory slot but never adds the item. For non-equipment it shows a purple
    /// recipe popup and, for passive usables, applies the effect; for equipment it only plays the
    /// sound.
    /// </summary>
    public void AddRecipe(SO_Item item, AudioClip[] SFX_OnGet = null)
    {
        if (inventory.Count < ((int)invSize + inv_mod))
        {
            if (SFXController.Instance && SFX_OnGet != null && SFX_OnGet.Length > 0)
                SFXController.Instance.PlaySFX(SFX_OnGet, this.transform.position);

            if(!(item is SO_ItemEquip))
            {
                if(!String.IsNullOrEmpty(item.TitleEN))
                {
                    if (CameraController.Instance && CameraController.Instance.cam)
                        Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU), new Color(0.6f, 0.1f, 0.8f), 2.0f);
                }
                else
                {
                    if (CameraController.Instance && CameraController.Instance.cam)
                        Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(this.transform.position), LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + LanguageManager.Instance.GetTextValue("trash_" + item.Name), new Color(0.6f, 0.1f, 0.8f), 2.0f);
                }

                if (item is SO_ItemUsable && ((SO_ItemUsable) item).passive == true)
                {
                    AddEffect(((SO_ItemUsable)item).effect);
                }
            }
        }
    }

    /// <summary>
    /// Reverses EquipArtifact effect by effect. It must receive the same item that was equipped, or
    /// the running totals will not return to their earlier values.
    /// </summary>
    public void UnequipArtifact(SO_ItemTrash item)
    {
        if (item != null && item.Artifact && item.ArtEffects.Count > 0)
        {
            foreach(ItemEffectArtifact effect in item.ArtEffects)
            {
                switch(effect.effect)
                {
                    case ArtifactEffects._DisableTeleportTraps:
                        break;
                    case ArtifactEffects._MobsAlwaysPursuit:
                        break;
                    case ArtifactEffects.AddHP:
                        this.hpMod -= effect.value;
                        break;
                    case ArtifactEffects.AddMP:
                        this.mpMod -= effect.value;
                        break;
                    case ArtifactEffects.AddDamage:
                        this.damageMod_Value -= effect.value;
                        break;
                    case ArtifactEffects.AddSpeed_move:
                        this.art_moveSpeed -= effect.value;
                        break;
                    case ArtifactEffects.AddDropChance:
                        this.art_itemDropChanceMod -= effect.value;
                        break;
                    case ArtifactEffects.AddStat:

                        switch(effect.targetStat)
                        {
                            case CharacterStats.STR:
                                Att_Strength_Mod -= effect.value;
                                break;
                            case CharacterStats.AGL:
                                Att_Agility_Mod -= effect.value;
                                break;
                            case CharacterStats.END:
                                Att_Endurance_Mod -= effect.value;
                                break;
                            case CharacterStats.INT:
                                Att_Intelegence_Mod -= effect.value;
                                break;
                        }

                        break;
                    case ArtifactEffects.AddSpherePower:
                        art_spheresMod_hp -= effect.value;
                        art_spheresMod_mp -= effect.value;
                        break;
                    // art_armorSpeedAnti is an int, so the 0.01 check sets any value of 0 or below
                    // to 0.
                    case ArtifactEffects._IgnoreArmorSpeed:
                        art_armorSpeedAnti -= effect.value;
                        if(art_armorSpeedAnti < 0.01f)
                            art_armorSpeedAnti = 0;
                        break;
                    case ArtifactEffects._DamageMirror:
                        // Mirror values are stored as percents on the artifact, so 25 removes
                        // 0.25.
                        mirrorDamageMod -= effect.value/100f;
                        if(mirrorDamageMod < 0.01f)
                            mirrorDamageMod = 0f;
                        break;
                    // Losing the minimap artifact always shows the fog-of-war overlay again.
                    case ArtifactEffects._Minimap:
                        art_Minimap = false;
                        GameManager.Instance.rightBar.UpdMinimapLvl();
                        GameManager.Instance.rightBar.FOW_go.SetActive(true);
                        break;
                    case ArtifactEffects._ViewRange:
                        this.ViewMod -= effect.value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Adds each artifact effect to its running total. _DisableTeleportTraps and _MobsAlwaysPursuit
    /// change nothing here.
    /// </summary>
    public void EquipArtifact(SO_ItemTrash item)
    {
        if (item != null && item.Artifact && item.ArtEffects.Count > 0)
        {
            foreach(ItemEffectArtifact effect in item.ArtEffects)
            {
                switch(effect.effect)
                {
                    case ArtifactEffects._DisableTeleportTraps:
                        break;
                    case ArtifactEffects._MobsAlwaysPursuit:
                        break;
                    case ArtifactEffects.AddHP:
                        this.hpMod += effect.value;
                        break;
                    case ArtifactEffects.AddMP:
                        this.mpMod += effect.value;
                        break;
                    case ArtifactEffects.AddDamage:
                        this.damageMod_Value += effect.value;
                        break;
                    case ArtifactEffects.AddSpeed_move:
                        this.art_moveSpeed += effect.value;
                        break;
                    case ArtifactEffects.AddDropChance:
                        this.art_itemDropChanceMod += effect.value;
                        break;
                    case ArtifactEffects.AddStat:

                        switch(effect.targetStat)
                        {
                            case CharacterStats.STR:
                                Att_Strength_Mod += effect.value;
                                break;
                            case CharacterStats.AGL:
                                Att_Agility_Mod += effect.value;
                                break;
                            case CharacterStats.END:
                                Att_Endurance_Mod += effect.value;
                                break;
                            case CharacterStats.INT:
                                Att_Intelegence_Mod += effect.value;
                                break;
                        }

                        break;
                    case ArtifactEffects.AddSpherePower:
                        art_spheresMod_hp += effect.value;
                        art_spheresMod_mp += effect.value;
                        break;
                    case ArtifactEffects._IgnoreArmorSpeed:
                        art_armorSpeedAnti += effect.value;
                        break;
                    case ArtifactEffects._DamageMirror:
                        mirrorDamageMod += effect.value/100f;
                        break;
                    // With the artifact equipped, the fog overlay stays shown only while bld_map
                    // is 0.
                    case ArtifactEffects._Minimap:
                        art_Minimap = true;
                        GameManager.Instance.rightBar.UpdMinimapLvl();
                        GameManager.Instance.rightBar.FOW_go.SetActive(FileBasedPrefs.GetInt("bld_map", 0) == 0);
                        break;
                    case ArtifactEffects._ViewRange:
                        this.ViewMod += effect.value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the effects the item granted. A weapon effect is removed when a buff of the same
    /// buffType is active. Body, head and shield effects are kept when ArmorEffect_Contains reports
    /// them for that equipment type. Slot fields and sprites are left unchanged.
    /// </summary>
    public void UnequipItem(SO_ItemEquip item)
    {
        Debug.Log("Try unequip: " + item.Name);
        Debug.Log("Unequip type: " + item.GetType().Name);
        
        if(item is SO_ItemWeapon)
        {
            foreach(ItemEffectWeapon weaponBuff in ((SO_ItemWeapon) item).effects)
            {
                if (weaponBuff.effectBuff != null)
                {
                    // Stops at the first active buff of a matching type, so each weapon effect
                    // causes at most one removal.
                    foreach(Buff buff in this.buffsList)
                    {
                        if(weaponBuff.effectBuff.buffType == buff.buffType)
                        {
                           RemoveEffect(weaponBuff.effectBuff);
                           if(weaponBuff.useEffectToPets)
                               this.ctrl.RemoveEffect_Pets(weaponBuff.effectBuff);
                           break;
                        }
                    }
                }
            }
        }

        if(item is SO_ItemBody)
        {
            foreach(ItemEffectArmor buff in ((SO_ItemBody) item).effects)
            {
                if(buff.effectBuff != null)
                {
                    if(! ArmorEffect_Contains(buff, EquipmentTypes.Body))
                    {
                        this.RemoveEffect(buff.effectBuff);
                        if(buff.useEffectToPets)
                            this.ctrl.RemoveEffect_Pets(buff.effectBuff);
                    }
                }
            }
        }

        if(item is SO_ItemHead)
        {
            foreach(ItemEffectArmor buff in ((SO_ItemHead) item).effects)
            {
                if(buff.effectBuff != null)
                {
                    if(! ArmorEffect_Contains(buff, EquipmentTypes.Head))
                    {
                        this.RemoveEffect(buff.effectBuff);
                        if(buff.useEffectToPets)
                            this.ctrl.RemoveEffect_Pets(buff.effectBuff);
                    }
                }
            }
        }

        if(item is SO_ItemShield)
        {
            Debug.Log("Try to unequip shield; old shield effects is null: " + (((SO_ItemShield) item).effects == null).ToString()
                + ", effects count: " + ((SO_ItemShield) item)?.effects?.Count);

            if(((SO_ItemShield) item).effects != null && ((SO_ItemShield) item).effects.Count > 0)
            {
                foreach(ItemEffectArmor buff in ((SO_ItemShield) item).effects)
                {
                    if(buff.effectBuff != null)
                    {
                        if(! ArmorEffect_Contains(buff, EquipmentTypes.Shield))
                        {
                            this.RemoveEffect(buff.effectBuff);
                            if(buff.useEffectToPets)
                                this.ctrl.RemoveEffect_Pets(buff.effectBuff);
                        }
                    }
                }
            }

            Debug.Log("Try to unequip shield; old shield effectsWeapon is null: " + (((SO_ItemShield) item).effectsWeapon == null).ToString()
                + ", effectsWeapon count: " + ((SO_ItemShield) item)?.effectsWeapon?.Count);

            // A shield's weapon effects are removed only when WeaponEffect_Contains reports false
            // for the Shield slot and BuffsContains reports the buff. Both branches break, so at
            // most one is removed per call.
            if (((SO_ItemShield)item).effectsWeapon != null && ((SO_ItemShield)item).effectsWeapon.Count > 0)
            {
                foreach(ItemEffectWeapon weaponBuff in ((SO_ItemShield) item).effectsWeapon)
                {
                    if (weaponBuff.effectBuff != null)
                    {
                        Debug.Log("Check effect: " + weaponBuff.name);
                        Debug.Log("other weapon has this effect: " + this.WeaponEffect_Contains(weaponBuff.effectBuff, EquipmentSlots.Shield));
                        Debug.Log("character buffs list has this effect: " + this.BuffsContains(weaponBuff.effectBuff, false));

                        if (! this.WeaponEffect_Contains(weaponBuff.effectBuff, EquipmentSlots.Shield)
                            && this.BuffsContains(weaponBuff.effectBuff, false))
                        {
                            Debug.Log("On unequip item: try to remove " + weaponBuff.effectBuff.name);
                            RemoveEffect(weaponBuff.effectBuff);
                            
                            if(weaponBuff.useEffectToPets)
                            {
                                this.ctrl.RemoveEffect_Pets(weaponBuff.effectBuff);
                                break;
                            }
                            else
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the slot sprite and applies the item's effects. It does not assign Head, Body, Weapon
    /// or Shield; callers such as LoadItems do that first. A shield's effectsWeapon list is not
    /// applied here.
    /// </summary>
    public void EquipItem(SO_ItemEquip item)
    {
        if (item != null)
        {
            if (item.EquipSprite != null)
                switch (item.EquipSlot)
                {
                    case EquipmentSlots.Head:

                        this.HeadSprite.sprite = item.EquipSprite;
                        break;

                    case EquipmentSlots.Weapon:
                    case EquipmentSlots.Bow:
                    case EquipmentSlots.Staff:

                        // Reference check: the off-hand weapon instance does not replace the
                        // main-hand sprite.
                        if (item != ShieldWeapon)
                            this.LeftHandSprite.sprite = item.EquipSprite;
                        break;

                    case EquipmentSlots.Shield:
                    case EquipmentSlots.Arrows:
                    case EquipmentSlots.Book:

                        // The off-hand sprite is mirrored while a ShieldWeapon is set.
                        this.RightHandSprite.flipX = this.ShieldWeapon != null;
                        this.RightHandSprite.sprite = item.EquipSprite;
                        break;

                    case EquipmentSlots.Body:
                        this.BodySprite.sprite = item.EquipSprite;
                        break;
                }


            // Every non-null weapon effect is added, and passed to pets when flagged, with no
            // check for an effect already present.
            if (item is SO_ItemWeapon)
            {
                foreach(ItemEffectWeapon weaponBuff in ((SO_ItemWeapon) item).effects)
                {
                    if (weaponBuff.effectBuff != null)
                    {
                        AddEffect(weaponBuff.effectBuff, true);
                        if(weaponBuff.useEffectToPets)
                            this.ctrl.AddEffect_Pets(weaponBuff.effectBuff);
                    }
                }
            }

            if (item is SO_ItemBody)
            {
                foreach(ItemEffectArmor itemBuff in ((SO_ItemBody) item).effects)
                {
                    if (itemBuff.effectBuff != null)
                    {
                        if(! ArmorEffect_Contains(itemBuff, EquipmentTypes.Body))
                        {
                            AddEffect(itemBuff.effectBuff, true);
                            if(itemBuff.useEffectToPets)
                                this.ctrl.AddEffect_Pets(itemBuff.effectBuff);
                        }
                    }
                }
            }

            if (item is SO_ItemHead)
            {
                foreach(ItemEffectArmor itemBuff in ((SO_ItemHead) item).effects)
                {
                    if (itemBuff.effectBuff != null)
                    {
                        if(! ArmorEffect_Contains(itemBuff, EquipmentTypes.Head))
                        {
                            AddEffect(itemBuff.effectBuff, true);
                            if(itemBuff.useEffectToPets)
                                this.ctrl.AddEffect_Pets(itemBuff.effectBuff);
                        }
                    }
                }
            }

            if (item is SO_ItemShield)
            {
                if(((SO_ItemShield) item).effects != null && ((SO_ItemShield) item).effects.Count > 0)
                {
                    foreach(ItemEffectArmor itemBuff in ((SO_ItemShield) item).effects)
                    {
                        if (itemBuff.effectBuff != null)
                        {
                            if(! ArmorEffect_Contains(itemBuff, EquipmentTypes.Shield))
                            {
                                AddEffect(itemBuff.effectBuff, true);
                                if(itemBuff.useEffectToPets)
                                    this.ctrl.AddEffect_Pets(itemBuff.effectBuff);
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Restores default sprites for empty slots and for items without an EquipSprite. The hands
    /// sprite is always reset.
    /// </summary>
    public void EquipCheckDefaults()
    {
        if (this.Head == null || this.Head.EquipSprite == null)
            this.HeadSprite.sprite = HeadDefault;

        if (this.Body == null || this.Body.EquipSprite == null)
            this.BodySprite.sprite = BodyDefault;

        HandsSprite.sprite = HandsDefault;

        if (this.Weapon == null || this.Weapon.EquipSprite == null)
            this.LeftHandSprite.sprite = LeftHandDefault;

        if (this.Shield == null || this.Shield.EquipSprite == null)
            this.RightHandSprite.sprite = RightHandDefault;
    }

    /// <summary>
    /// Acts on the first entry with the same Name. A usable stack above 1 just loses one.
    /// Otherwise, quick slots holding the same name and count are cleared and the entry is removed.
    /// PIM must already be set, as AddItem does.
    /// </summary>
    public void RemoveItem(SO_Item item)
    {
        if (this.inventory != null && this.inventory.Count > 0 && item != null)
        {
            for (int i = 0; i < this.inventory.Count; i++)
            {
                if (item.Name == this.inventory[i].Name)
                {
                    if (item is SO_ItemUsable && this.inventory[i] is SO_ItemUsable && ((SO_ItemUsable)this.inventory[i]).count > 1)
                    {
                        ((SO_ItemUsable)this.inventory[i]).count--;
                    }
                    else
                    {
                        for(int k = 0; k < usables.Length; k++)
                        {
                            if(usables[k] != null)
                            if(usables[k].Name == item.Name && usables[k].count == ((SO_ItemUsable)this.inventory[i]).count)
                                usables[k] = null;
                        }

                        this.inventory.RemoveAt(i);
                    }

                    PIM.UpdateSlots();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Runs only for the controlled character. The ContrastStretch effect is kept on while
    /// debuffDamage is positive and vid_efPoisn is on, and off otherwise. While zombieStench is
    /// active, nearby mobs that are not undead, mutant or mechanism receive the stench debuff.
    /// </summary>
    void FixedUpdate()
    {
        if (!this.ctrl.controlled)
            return;

        // Disabled as soon as it is found, so it stays off until poison is detected.
        if(contrStretch == null && CameraController.Instance)
        {
            this.contrStretch = CameraController.Instance.GetComponent<ContrastStretch>();
            contrStretch.enabled = false;
        }

        if(contrStretch == null)
            return;

        if(SettingsManager.Instance.vid_efPoisn.isOn)
        {
            if(this.debuffDamage <= 0 && contrStretch.enabled)
                contrStretch.enabled = false;
            else if(this.debuffDamage > 0 && !contrStretch.enabled)
                contrStretch.enabled = true;
        }
        else
        {
            if(contrStretch.enabled)
                contrStretch.enabled = false;
        }


        if (this.zombieStench)
        {
            if(zombieStenchDebuff == null)
                zombieStenchDebuff = Resources.Load<Debuff>("ZombieStenchDebuff");

            // Uses a radius of 3. Mobs already carrying the debuff are skipped, so it is not added
            // again on every physics step.
            foreach(Mob mob in this.NearestMobs(3))
            {
                if (mob != null)
                {
                    if (mob.mobClass != Mob.MobClassess.undead 
                        && mob.mobClass != Mob.MobClassess.mutant
                        && mob.mobClass != Mob.MobClassess.mechanism
                        && !mob.BuffsContains(zombieStenchDebuff))
                    {
                        mob.AddEffect(zombieStenchDebuff);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects mobs within distance from each AI controller's spawn list, plus the controller's
    /// own creature when it is a Mob. Squared distances are compared, avoiding a square root.
    /// Returns an empty list when GameManager.Instance is missing.
    /// </summary>
    public List<Mob> NearestMobs(float distance)
    {
        
        List<Mob> mobsList = new List<Mob>();

        if (GameManager.Instance)
        {
            foreach(AIController ai in GameManager.Instance.mobsAI)
            {
                if (ai.spawnList.Count > 0)
                {
                    foreach(GameObject mob in ai.spawnList)
                    {
                        if(mob != null)
                            if (mob.GetComponent<Mob>())
                                if ((mob.transform.position - this.transform.position).sqrMagnitude < distance * distance)
                                {
                                    mobsList.Add(mob.GetComponent<Mob>());
                                }
                    }
                }
                if(ai != null)
                {
                    if (ai._creature is Mob)
                        if ((ai.transform.position - this.transform.position).sqrMagnitude < distance * distance)
                            mobsList.Add((Mob) ai._creature);
                }
            }
        }

        return mobsList;
    }

    /// <summary>
    /// Releases control only when the given controller is the one currently controlled. It then
    /// removes the Control buff through the base overload that takes a buff type.
    /// </summary>
    public void CheckControlled(AIController c)
    {
        if (this.ctrl.controlledMob != null)
        {
            if (this.ctrl.controlledMob == c)
            {
                this.ctrl.controlledMob = null;
                base.RemoveEffect(BuffTypes.Control);
            }
        }
    }

    /// <summary>
    /// RPC that changes this character's faction and passes it on to pets when the PlayerController
    /// has any.
    /// </summary>
    [PunRPC]
    public void ChangeFaction(c.Factions faction)
    {
        this.faction = faction;
        
        if(((PlayerController)ctrl).HasPets())
            ((PlayerController)ctrl).ChangePetsFaction(faction);
    }

    /// <summary>
    /// Reloads the dungeon only offline or when fewer than 2 players are counted in rooms;
    /// otherwise nothing happens here. StopAllCoroutines also halts any XP transfer in progress.
    /// </summary>
    [PunRPC]
    public override void Death()
    {
        if (!PhotonNetwork.IsConnected || PhotonNetwork.CountOfPlayersInRooms < 2)
        {
            Immortal = false;
            this.ctrl.ArchSpecial(false);
            this.ctrl.WizSpecial(false);
            StopAllCoroutines();
            GameManager.Instance.ReloadDungeon();
        }
    }

    /// <summary>
    /// Turns a Buff's type into a flag or modifier before handing the effect to the base. Non-Buff
    /// effects and unlisted types go straight to the base. Percent types are divided by 100:
    /// ItemEff_DamagePersent 15 adds 0.15 to damageMod, which Damage applies as 1.15x.
    /// ItemEff_DefencePersent adds its raw value to damageResist.
    /// </summary>
    public void UseEffect(IEffect effect, bool pop = true)
    {
        // The popup manager is looked up only when a popup is requested.
        if(!this.Popup && pop)
            this.Popup = GameManager.Instance.GetComponent<PopupTextManager>();

        if (effect is Buff)
        {
            switch(((Buff) effect).buffType)
            {
                case BuffTypes.WeaponEff_IgnoreShield:
                    
                    this.eff_ignoreShield = true;
                    break;
                    
                case BuffTypes.WeaponEff_Devouring:
                    
                    this.eff_devouring = true;
                    break;

                case BuffTypes.WeaponEff_Murderer:
                    
                    this.eff_murderer = true;
                    break;

                case BuffTypes.WeaponEff_Range:

                    // Range is given as a percent, so 20 adds 0.2 to rangeMod.
                    this.rangeMod += (effect.value/100f);
                    break;

                case BuffTypes.WeaponEff_AddDamageValue:
                case BuffTypes.ItemEff_DamageMod:

                    this.damageMod_Value += effect.value;
                    break;

                case BuffTypes.WeaponEff_Paralysis:

                    this.eff_paralysis = true;
                    break;

                case BuffTypes.WeaponEff_Bum:
                    this.eff_bum = true;
                    break;

                // Duel adds its value straight to armorMod, which ArmorDefence sums.
                case BuffTypes.WeaponEff_Duel:
                    this.armorMod += effect.value;
                    break;

                case BuffTypes.ItemEff_SpeedMod_OutOfBattle:

                    this.eff_speedOutOfBattle = true;
                    break;

                case BuffTypes.ItemEff_SpeedMod_InBattle:

                    this.eff_speedInBattle = true;
                    break;

                case BuffTypes.ItemEff_DefencePersent:
                    
                    this.damageResist += effect.value;
                    break;
                case BuffTypes.ItemEff_DamagePersent:

                    this.damageMod += (effect.value/100f);
                    break;

                case BuffTypes.ItemEff_ArrowsDefence:

                    this.eff_arrow_protection = true;
                    break;

                case BuffTypes.ItemEff_ArrowsMirror:

                    this.eff_arrow_mirror = true;
                    break;

                case BuffTypes.ItemEff_Bloodsucker:

                    this.eff_bloodsucker = true;
                    break;

                // Custom skill buffs install the SO_Skill carried in _customSO, and its stat, on
                // the controller, then refresh the skill icons.
                case BuffTypes.CustomSkill_Spd:
                    if(((Buff) effect)._customSO is SO_Skill)
                    {
                        this.ctrl.customSkill_Spd = (SO_Skill) ((Buff) effect)._customSO;
                        this.ctrl.customSkill_Spd_stat = ((Buff) effect).targetStat;
                    }

                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;

                case BuffTypes.CustomSkill_Str:
                    if(((Buff) effect)._customSO is SO_Skill)
                    {
                        this.ctrl.customSkill_Str = (SO_Skill) ((Buff) effect)._customSO;
                        this.ctrl.customSkill_Str_stat = ((Buff) effect).targetStat;
                    }

                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;

                case BuffTypes.CustomSkill_Spec:
                    {
                        Debug.Log("Try change custom spec skill");
                        Debug.Log("_customSO is SO_Skill: " + (((Buff) effect)._customSO is SO_Skill).ToString());

                        if(((Buff) effect)._customSO is SO_Skill)
                        {
                            this.ctrl.customSkill_Spec = (SO_Skill) ((Buff) effect)._customSO;
                            this.ctrl.customSkill_Spec_stat = ((Buff) effect).targetStat;
                        }

                        // If stealth is on, AlphaOff is called when the special skill is replaced.
                        if(this.ctrl.stealth)
                            this.ctrl.AlphaOff();

                        // Falls back to the object tagged GameController when
                        // PlayerInputManager.Instance is not set.
                        if(PlayerInputManager.Instance)
                            PlayerInputManager.Instance.UpdateSkillsIcons();
                        else
                            GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerInputManager>().UpdateSkillsIcons();
                    }
                    break;
            }
        }
        
        base.UseEffect(effect, pop);
    }

    /// <summary>
    /// Undoes UseEffect per buff type before the base removal. Flags are cleared outright,
    /// modifiers subtract the same value, rangeMod below 0.1 is snapped to 0, and custom skill
    /// slots are emptied with their stat set to _null.
    /// </summary>
    public override void RemoveEffect(IEffect effect)
    {
        if (effect is Buff)
        {
            switch(((Buff) effect).buffType)
            {
                case BuffTypes.WeaponEff_IgnoreShield:

                    this.eff_ignoreShield = false;
                    break;

                case BuffTypes.WeaponEff_Devouring:

                    this.eff_devouring = false;
                    break;

                case BuffTypes.WeaponEff_Murderer:

                    this.eff_murderer = false;
                    break;

                case BuffTypes.WeaponEff_Range:

                    this.rangeMod -= (effect.value/100f);
                    if(this.rangeMod < 0.1f)
                        this.rangeMod = 0;
                    break;

                case BuffTypes.WeaponEff_Paralysis:

                    this.eff_paralysis = false;
                    break;

                case BuffTypes.WeaponEff_Bum:

                    this.eff_bum = false;
                    break;

                case BuffTypes.WeaponEff_Duel:
                    // Mirrors UseEffect's armorMod increase with the same value.
                    this.armorMod -= effect.value;
                    break;

                case BuffTypes.WeaponEff_AddDamageValue:
                case BuffTypes.ItemEff_DamageMod:

                    this.damageMod_Value -= effect.value;
                    break;

                case BuffTypes.ItemEff_SpeedMod_OutOfBattle:

                    this.eff_speedOutOfBattle = false;
                    break;

                case BuffTypes.ItemEff_SpeedMod_InBattle:

                    this.eff_speedInBattle = false;
                    break;

                case BuffTypes.ItemEff_DefencePersent:
                    
                    this.damageResist -= effect.value;
                    break;

                case BuffTypes.ItemEff_DamagePersent:

                    this.damageMod -= (effect.value/100f);
                    break;

                case BuffTypes.ItemEff_ArrowsDefence:

                    this.eff_arrow_protection = false;
                    break;

                case BuffTypes.ItemEff_ArrowsMirror:

                    this.eff_arrow_mirror = false;
                    break;

                case BuffTypes.ItemEff_Bloodsucker:

                    this.eff_bloodsucker = false;
                    break;

                case BuffTypes.CustomSkill_Spd:
                    this.ctrl.customSkill_Spd = null;
                    this.ctrl.customSkill_Spd_stat = CharacterStats._null;
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    
                    break;

                case BuffTypes.CustomSkill_Str:
                    this.ctrl.customSkill_Str = null;
                    this.ctrl.customSkill_Str_stat = CharacterStats._null;
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    
                    break;

                case BuffTypes.CustomSkill_Spec:

                    this.ctrl.customSkill_Spec = null;
                    this.ctrl.customSkill_Spec_stat = CharacterStats._null;

                    if(this.ctrl.stealth)
                        this.ctrl.AlphaOff();

                    PlayerInputManager.Instance.UpdateSkillsIcons();

                    break;
            }
        }

        base.RemoveEffect(effect);
    }
}
