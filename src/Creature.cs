/*
 * Shared health, stamina and status logic for both player characters and mobs. It keeps HP,
 * stamina (ST) and the poison and petrification meters, and derives their maxima from Character
 * attributes and class. Every hit goes through SetDamage's ordered chain of multipliers, and the
 * result is applied in DamageReaction, locally or by Photon RPC to all clients, before death or a
 * short defence window follows. Effects live in buffsList: AddEffect copies an effect, UseEffect
 * applies its stat changes and appends it, and RemoveEffect reverses those changes and drops
 * entries of that type. Init must finish, because it sets initialed, before the externally driven
 * UpdateTick regenerates, ticks poison or counts down effects.
 */
#pragma warning disable 0618

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Photon.Pun;
using Photon.Realtime;
using SmartLocalization;
using MoreMountains.NiceVibrations;
using Random = UnityEngine.Random;

/// <summary>
/// MonoBehaviourPun supplies the photonView used to send the DamageReaction and Death RPCs.
/// </summary>
public class Creature : MonoBehaviourPun
{
    /// <summary>
    /// Set false while ImmortalPetCoroutine runs and set true again when it ends or when a pet is
    /// revived early in AddEffect.
    /// </summary>
    public bool lockAsTarget = true;
    /// <summary>
    /// Used to build localisation keys such as "mobName_" + creatureID when this creature kills a
    /// Character, and for the boss arena death line.
    /// </summary>
    public string creatureID;

    /// <summary>
    /// Base size of the poison meter. PoisonMaxFull adds resist buffs and Character terms on top of
    /// it.
    /// </summary>
    public float PoisonMax = 10f;
    /// <summary>
    /// Multiplies debuffDamage on every once-per-second poison or bleeding tick in UpdateTick.
    /// </summary>
    public float poisonDamageMod = 1f;

    public float PertificationMax = 8f;

    /// <summary>
    /// A summoned creature has lvl reset to normalLvl before stat bonuses are added, and a
    /// necro-resurrected copy inherits lvl.
    /// </summary>
    public int lvl, normalLvl;

    /// <summary>
    /// Debuff template passed to AddEffect for a broken block, the stoneForce armour effect and the
    /// undead stun. AddEffect copies it, so the asset itself is not counted down.
    /// </summary>
    public Debuff stuning;
    /// <summary>
    /// For non-boss creatures, Init replaces this prefab reference with an instance, so later
    /// SetActive calls toggle the spawned object.
    /// </summary>
    public GameObject stuningParticles;

    public Sprite icon;

    [SerializeField] protected float hpMax;
    /// <summary>
    /// Base hpMax plus buff hpMod plus Endurance for Characters, with Endurance counted 1.5x for
    /// warriors. Example: hpMax 100, hpMod 10, Endurance 20 gives 140 for a warrior and 130
    /// otherwise. The setter writes only the base, so `HP_max *= k` folds hpMod into hpMax.
    /// </summary>
    public float HP_max { get { return hpMax + hpMod + (this is Character ? (((Character)this).charClass == CharacterClasses.WARRIOR ? (((Character)this).Att_Endurance * 1.5f) : ((Character)this).Att_Endurance) : 0); }
        set { this.hpMax = value; } }

    protected float HP;
    /// <summary>
    /// Reads return the stored value. Writes are clamped, so damage can never store a negative HP
    /// and heals stop at HP_max.
    /// </summary>
    public float HP_cur
    {
        get
        {
            return HP;
        }
        // Lowering HP_max does not lower HP by itself. For that reason, code that shrinks hpMod
        // assigns HP_cur = HP_max again to re-clamp.
        set
        {
            HP = Mathf.Clamp(value, 0, HP_max);
        }
    }

    public float HP_persent => HP_cur / HP_max * 100f;

    /// <summary>
    /// Writes the field directly and skips the HP_cur clamp, so a loaded value is kept as it is.
    /// </summary>
    public void SetHP_afterLoad(float v) { this.HP = v; }


    [SerializeField] protected float stMax;
    /// <summary>
    /// Base stMax plus mpMod, plus the equipped Shield's Armor for wizards and necromancers, plus
    /// Intelligence (1.5x for those two classes). Example: stMax 50, a wizard with Shield Armor 5
    /// and Intelligence 10 gives 50+5+15 = 70. An archer with Intelligence 10 gives 60.
    /// </summary>
    public float ST_max { get { return stMax + mpMod + ((this is Character && ((((Character)this).charClass == CharacterClasses.WIZARD) || (((Character)this).charClass == CharacterClasses.NECROM)) && ((Character)this).Shield ? ((Character)this).Shield.Armor : 0f)) + (this is Character ? (((Character)this).charClass == CharacterClasses.WIZARD || ((Character)this).charClass == CharacterClasses.NECROM ? ((Character)this).Att_Intelegence * 1.5f :((Character)this).Att_Intelegence) : 0); }
        set { this.stMax = value; } }
    protected float ST;
    /// <summary>
    /// Stamina is clamped to [0, ST_max]. A negative regen multiplier in UpdateTick therefore
    /// drains it down to zero at most.
    /// </summary>
    public float ST_cur { get { return ST; } set { ST = Mathf.Clamp(value, 0, ST_max); } }
    private float pois;
    /// <summary>
    /// The poison meter fills in AddPoison and triggers the Poison debuff when it reaches
    /// PoisonMaxFull.
    /// </summary>
    public float PoisonCur { get { return pois; } set { pois = Mathf.Clamp(value, 0, PoisonMaxFull); } }

    /// <summary>
    /// PoisonMax + buff_poisonResist, plus for Characters realLvl/3 and Agility (1.5x for archers
    /// and hunters). Example: 10 + 0 + 9/3 + 4*1.5 = 19 for a level-9 archer with Agility 4.
    /// </summary>
    public float PoisonMaxFull { get { return (PoisonMax + buff_poisonResist) + (this is Character? ((((Character)this).realLvl/ 3f) + ((((Character)this).charClass == CharacterClasses.ARCHER || ((Character)this).charClass == CharacterClasses.HUNTER ? ((Character)this).Att_Agility * 1.5f : ((Character)this).Att_Agility))) : 0); } }

    private float pert;
    /// <summary>
    /// The petrification meter is filled by AddPetrification and drains by 1 per second in
    /// UpdateTick.
    /// </summary>
    public float PertificationCur { get { return pert; } set { pert = Mathf.Clamp(value, 0, PertificationMaxFull); } }

    /// <summary>
    /// PertificationMax + buff_stoneResist, plus for Characters realLvl/3 and Strength (1.5x for
    /// berserkers). Example: 8 + 6/3 + 4*1.5 = 16 for a level-6 berserker with Strength 4.
    /// </summary>
    public float PertificationMaxFull { get { return (PertificationMax + buff_stoneResist) + (this is Character? ((((Character)this).realLvl / 3f) + ((((Character)this).charClass == CharacterClasses.BERSERKER ? ((Character)this).Att_Strength * 1.5f : ((Character)this).Att_Strength))) : 0); } }

    public Faction faction;

    /// <summary>
    /// ctrl is only assigned in Init, so this property must not be read before Init has run.
    /// </summary>
    public Vector2 Direction => ctrl.Direction;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name after the rename.
    /// </summary>
    [FormerlySerializedAs("HP_reg")]
    public float hp_reg = 0;
    /// <summary>
    /// Per-second regen used by UpdateTick: hp_reg plus Endurance*0.02 for warriors or
    /// Endurance*0.01 for other Characters. Example: a warrior with Endurance 20 gains +0.4 HP per
    /// second.
    /// </summary>
    public float HP_reg { get { return hp_reg + (this is Character ? (((Character)this).charClass == CharacterClasses.WARRIOR ? ((Character)this).Att_Endurance * 0.02f : ((Character)this).Att_Endurance * 0.01f) : 0); } set { this.hp_reg = value; } }

    [FormerlySerializedAs("ST_reg")] public float st_reg = 3f;
    /// <summary>
    /// Per-second stamina regen: st_reg plus Intelligence*0.03 for wizards and necromancers or
    /// *0.02 for others. UpdateTick then multiplies it by stMod.
    /// </summary>
    public float ST_reg { get { return st_reg + (this is Character ? (((Character)this).charClass == CharacterClasses.WIZARD || ((Character)this).charClass == CharacterClasses.NECROM ? ((Character)this).Att_Intelegence * 0.03f : ((Character)this).Att_Intelegence * 0.02f) : 0); } set { this.st_reg = value; } }

    /// <summary>
    /// Outgoing damage: attackDamage scaled by the fractional damageMod, plus a flat bonus.
    /// Example: 3 * (1 + 0.2) + 0 = 3.6.
    /// </summary>
    public virtual float Damage => attackDamage * (1f + damageMod) + damageMod_Value;

    /// <summary>
    /// When true, Init fills HP and ST to their current maxima. When false, HP stays at whatever
    /// was set earlier, for example by SetHP_afterLoad.
    /// </summary>
    public bool FullHP = true;
    public bool checkPet = true;

    public int mobPrice = 0;

    public float attackDistance = 0.3f;
    public float attackRange = 0.6f;
    public float attackCD = 0.2f;
    public float attackDamage = 3f;

    /// <summary>
    /// Duration of ImmortalCoroutine for Characters. Other creatures get half of it.
    /// </summary>
    public float immortalCD = 0.2f;

    /// <summary>
    /// Fraction of damage a non-warrior keeps while blocking. The warrior branch uses BlockDefence
    /// instead.
    /// </summary>
    [Range(0f, 1f)]
    public float blockMod = 0.3f;

    public float attackSTPrice = 5f;
    public float stunningMod = 1f;

    /// <summary>
    /// While true, SetDamage returns before any processing, so no damage, effects, retargeting or
    /// feedback happen.
    /// </summary>
    public bool Immortal;

    public GameObject bloodParticle, bloodSlimeParticle;

    public GameObject bloodGo;

    /// <summary>
    /// Holds the per-creature copies created in AddEffect. UpdateBuffs counts them down, and the
    /// BuffsContains and BuffsGet helpers search them.
    /// </summary>
    public List<IEffect> buffsList = new List<IEffect>();

    /// <summary>
    /// Gates both AddHP and passive regen in UpdateTick. The CantRegen debuff clears it, and
    /// removing that debuff sets it again.
    /// </summary>
    public bool canRegen = true;

    public GameObject[] dead;

    public Controller ctrl;
    public PopupTextManager Popup;

    /// <summary>
    /// SetDamage, OnDie and UpdateTick all return early when false. OnDie sets it only after Death
    /// has run.
    /// </summary>
    public bool alive = true;

    public Material NormalMaterial, DamagedMaterial;

    [Header("Effects")]
    public Buff DefenceOnStart;

    /// <summary>
    /// When above zero, UpdateTick drains HP_max * value * 0.65 per second and passive regen is
    /// suspended. The _temp field holds the NecroRessurection value that a resurrected copy
    /// receives.
    /// </summary>
    public float hpDamagePerSecond;
    public float hpDamagePerSecond_temp;

    [Header("Audio")]
    public AudioClip[] StepsSound;
    public AudioClip[] HitSound;
    public AudioClip BowSound, ShieldHit;
    public AudioClip[] GetDamageSound;
    public AudioClip DeathSound;
    public AudioClip ExplosionSound;
    public AudioClip WizShieldSound, WizHealSound, WizCntrlSound;
    public AudioClip[] FireCoroutineSound;

    public AudioClip LevelUpSFX;

    /// <summary>
    /// Multiplier on stamina regen. It is recomputed every tick, but only for Characters, so other
    /// creatures keep 1.
    /// </summary>
    private float stMod = 1f;

    public SFLight _light;
    public SFLight _lightAlternative;

    public bool torch = false;

    public GameObject ShieldEffectPrefab;
    public PetEffect[] UI_stats_PetEffects;

    public CircleCollider2D coll;

    /// <summary>
    /// Skill levels read by LoadPrefs, defaulting to 0. They scale the block, shield and reflection
    /// formulas in SetDamage and UpdateTick.
    /// </summary>
    private int warSpec1, warSpec2, warSpec3, wizSpec3;

    /// <summary>
    /// UpdateTick does nothing until Init reaches its last line and sets this flag.
    /// </summary>
    public bool initialed = false;

    /// <summary>
    /// Shared cooldown timestamp for both last-chance rules applied to the player in SetDamage.
    /// </summary>
    private float nextAliveMiracle = 0;

    /// <summary>
    /// Earliest time SetDamage may randomly switch this AI's target to its latest attacker.
    /// </summary>
    private float nextTargetChange = 0;

    #region Effects vars
    /// <summary>
    /// Handle kept so a running defence-window coroutine can be stopped before a new one starts.
    /// </summary>
    private Coroutine DefenceAfterDamage;
    /// <summary>
    /// True for 0.15 s after a surviving hit. During that window incoming damage is scaled down at
    /// the top of SetDamage.
    /// </summary>
    private bool _defenceAfterDamage = false;

    /// <summary>
    /// Handle of ImmortalPetCoroutine, kept so a revive or StopPetsImmortal can cancel it.
    /// </summary>
    private Coroutine tempImPet;
    #endregion

    /// <summary>
    /// Init can also be called directly, as OnDeath_Root does for a resurrected creature before it
    /// is added as a pet.
    /// </summary>
    private void Start()
    {
        Init();
    }

    protected PlayerInputManager PIM;

    /// <summary>
    /// Returns at once if PIM is set. Only Characters assign PIM, so a Character initialises once,
    /// while other creatures redo every step on each call.
    /// </summary>
    public virtual void Init()
    {
        if (PIM)
            return;

        ctrl = GetComponent<Controller>();

        Popup = GameObject.FindGameObjectWithTag("GameController").GetComponent<PopupTextManager>();

        // Bosses keep their stuningParticles reference as it is. Every other creature spawns its
        // own instance under its first child.
        if(!(this is Mob) || ((Mob)this).mobPriority != Mob.MobPriority.boss)
        {
            if (stuningParticles != null)
            {
                // The instance sits 0.15 units above the first child's origin and starts hidden
                // until a stun activates it.
                stuningParticles = Instantiate(stuningParticles, transform.GetChild(0));

                stuningParticles.transform.localPosition = new Vector2(0, 0.15f);

                stuningParticles.SetActive(false);
            }
        }

        // Both setters clamp against the maxima as they stand now. Character attribute terms must
        // already hold their final values for the fill to reach the true maximum.
        if (FullHP)
        {
            HP_cur = HP_max;
            ST_cur = ST_max;
        }

        if (ctrl.wizShield != null)
            ctrl.wizShield.SetActive(false);

        // Guarantees a usable list even when serialization left it null.
        if (buffsList == null || buffsList.Count == 0)
            buffsList = new List<IEffect>();

        if (this is Character)
        {
            LoadPrefs();

            PIM = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerInputManager>();

            _light = GetComponentInChildren<SFLight>();
        }

        // The name lookup prevents a second ShieldEffect child when Init runs again on the same
        // object.
        if (ShieldEffectPrefab && !transform.Find("ShieldEffect"))
        {
            GameObject shieldEffInst = Instantiate(ShieldEffectPrefab, transform.GetChild(0));
            shieldEffInst.name = "ShieldEffect";
        }

        // Rebind resets the Animator first, so the speed parameters set next are not wiped out.
        GetComponent<Animator>().Rebind();
        GetComponent<Animator>().SetFloat("speed", ctrl.animSpeed);
        GetComponent<Animator>().SetFloat("speedAttack", 1);

        coll = GetComponent<CircleCollider2D>();

        // Keeps only the text before the first '(', so "Skeleton(Clone)" becomes "Skeleton".
        // OnDeath_Root later loads the resurrection prefab from Resources by this name.
        string n = gameObject.name;
        gameObject.name = n.Split(new [] { '(' })[0];

        initialed = true;
    }

    /// <summary>
    /// Each key defaults to 0 when absent, which leaves the skill bonuses in SetDamage at their
    /// base values.
    /// </summary>
    public void LoadPrefs()
    {
        warSpec1 = FileBasedPrefs.GetInt("skill_block", 0);
        warSpec2 = FileBasedPrefs.GetInt("skill_blockIron", 0);
        warSpec3 = FileBasedPrefs.GetInt("blockWalkable", 0);
        wizSpec3 = FileBasedPrefs.GetInt("skill_wizShield", 0);
    }

    /// <summary>
    /// Flips applyRootMotion twice, 0.5 s apart, which restores its original value, and then
    /// rebinds the Animator.
    /// </summary>
    IEnumerator AnimatorReset()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        GetComponent<Animator>().Rebind();
    }

    /// <summary>
    /// Re-enabling the object cancels every running coroutine on it: defence window, fire ticks,
    /// immortal revive and buff timers.
    /// </summary>
    private void OnEnable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Ignored while canRegen is false. Any value is applied through the clamped setter, and a
    /// green popup with one decimal (2.345 shows "2.3") appears when a camera exists.
    /// </summary>
    public void AddHP(float value)
    {
        if (!canRegen)
            return;

        HP_cur += value;

        if (CameraController.Instance && CameraController.Instance.cam && Popup)
            Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), value.ToString("F1"), Color.green);
    }

    /// <summary>
    /// Runs a raw hit through an ordered chain: early exits, defence window, direction and
    /// arrow-range factors, weapon effects, attacker perks, wizard shield, block, armor and resist,
    /// mods, crit, ambush, last chance, Character clamp, reactions, then apply and death. Because
    /// the factors multiply, their order matters. critical is a percent chance; the default 1 means
    /// 1%.
    /// </summary>
    public void SetDamage(float dmg, float critical = 1f, bool notPlayerDamage = false, UnityEngine.Object source = null, bool strAttack = false, bool ignoreShield = false, ArrowController arrowSource = null, List<ItemEffectWeapon> effects = null, bool ignoreDefence = false)
    {
        if (Immortal)
            return;

        if (!alive)
            return;

        if (HP_cur <= 0f)
            return;

        // Example: a Character hit 0.1 s after a previous hit for 10 takes 2.5. A mob takes 5.
        // ignoreDefence hits such as poison ticks skip this.
        if(!ignoreDefence && _defenceAfterDamage)
        {
            if (this is Character)
                dmg *= 0.25f;
            else
                dmg *= 0.5f;
        }

        float dirAngle = 0f;

        if(source != null && source is MonoBehaviour _source)
        {
            // Angle between the direction to the source and transform.right. Above 140 degrees
            // gives x1.5 and above 80 gives x1.25. Example: a source straight opposite
            // transform.right gives 180 degrees and x1.5. Sources that are not MonoBehaviours
            // leave the angle at 0.
            dirAngle =  Vector2.Angle(_source.transform.position - transform.position, transform.right);

            if (dirAngle > 140)
            {
                dmg *= 1.5f;
            }
            else if(dirAngle > 80)
            {
                dmg *= 1.25f;
            }

            // Distance is measured to the source object, not the arrow. Under 2 units (squared 4)
            // gives x1.15. Farther away, arrow protection gives x0.8, and beyond about 7.75 units
            // (squared 60) a further x0.6 applies.
            if(arrowSource)
            {
                if((transform.position - _source.transform.position).sqrMagnitude < 4f)
                {
                    dmg *= 1.15f;
                }
                else if (!ignoreDefence)
                {
                    if (this is Character && ((Character)this).eff_arrow_protection)
                        dmg *= 0.8f;

                    if ((transform.position - _source.transform.position).sqrMagnitude > 60)
                        dmg *= 0.6f;
                }
            }
        }

        // Effects run in list order on the damage so far. Fire ticks use 30% of it, and poison
        // feeds the meter with it. The undead, demon and boss factors of x1.3 depend on this
        // creature's class. Reaper may set damage to current HP and turn on ignoreShield for the
        // later block check.
        if (effects != null && effects.Count > 0)
        {
            foreach(var eff in effects)
            {
                switch(eff.effect)
                {
                    case WeaponEffects.damageFire:
                        WeaponEffect_FireDamage(dmg * 0.3f, 4f);
                        break;

                    case WeaponEffects.damagePoison:
                        WeaponEffect_PoisonDamage(dmg, eff.Icon);
                        break;

                    case WeaponEffects.damageMod_Undead:
                        WeaponEffect_UndeadDamage(ref dmg);
                        break;

                    case WeaponEffects.damageMod_Demons:
                        WeaponEffect_DemonDamage(ref dmg);
                        break;

                    case WeaponEffects.bossKilling:
                        WeaponEffect_BossDamage(ref dmg);
                        break;

                    case WeaponEffects.reaper:
                        WeaponEffect_Reaper(ref dmg, ref ignoreShield);
                        break;

                    case WeaponEffects.pain:
                        break;

                    case WeaponEffects.hunter:
                        break;
                }
            }
        }

        // With the murderer perk the attacker deals x1.3 and hurts itself by 1% of its own HP_max,
        // clamped to 0.5..5. Example: HP_max 200 costs 2.
        if (source is PlayerController)
        {
            if (((Character)((PlayerController)source)._creature).eff_murderer)
            {
                dmg *= 1.3f;
                ((PlayerController)source)._creature.SetDamage(Mathf.Clamp(((PlayerController)source)._creature.HP_max * 0.01f, 0.5f, 5f));
            }

            if (((Character)((PlayerController)source)._creature).eff_murderer)
            {
                // The victim then receives a 3-second CantRegen debuff. It is added without a
                // popup.
                var debuff = ScriptableObject.CreateInstance<Debuff>();
                debuff.debuffType = DebuffTypes.CantRegen;
                debuff.time = 3;

                AddEffect(debuff, false);
            }
        }

        // Wizard Shield Skills Damage minus
        if (!ignoreDefence && !ignoreShield && this is Character && ((Character)this).charClass == CharacterClasses.WIZARD && ctrl.wizShield.activeInHierarchy)
        {
            // An active wizard shield drains stamina by dmg*(1.2-0.02*level) and cuts dmg by 15% +
            // 10% per level. Example with level 2: a hit of 10 costs 11.6 stamina and leaves 6.5
            // damage. The shield switches off once stamina reaches 0.
            ST_cur -= dmg * (1.2f - (0.02f * wizSpec3));
            dmg -= dmg * (0.15f + (0.1f * wizSpec3));
            if (ST_cur <= 0)
                ctrl.wizShield.SetActive(false);
        }

        // Shields blocks
        if (!ignoreDefence && !ignoreShield)
        {
            // Every creature can block except bosses, and the Paladin boss is let through as well.
            // Short-circuiting means the Mob cast runs only for Mobs.
            if (!(this is Mob) || ctrl is BossAI_Paladin ||((Mob)this).mobPriority != Mob.MobPriority.boss)
            {
                if (ctrl.anim.GetBool("Block"))
                {
                    if (ShieldHit)
                    {
                        SFXController.Instance.PlaySFX(ShieldHit, SFXController.Instance.transform.position);
                    }

                    // The block always costs stamina equal to the damage, or 1.5x with spec1. If
                    // that empties stamina the block drops, but this hit is still reduced.
                    ST_cur -= dmg * (this.ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec1_block ? 1.5f : 1f);

                    if (ST_cur <= 0)
                        ctrl.Block(false);

                    if(this is Character && ((Character)this).charClass == CharacterClasses.WARRIOR)
                    {
                        // A warrior keeps the BlockDefence fraction of damage, lowered by 40% of
                        // itself against an ignore-shield attacker. Example: BlockDefence 0.5
                        // gives x0.5, or x0.3 against that perk. The spec factors below multiply
                        // on top of it.
                        dmg *= (((Character)this).BlockDefence) - (source is PlayerController && ((Character)((PlayerController)source)._creature).eff_ignoreShield ? (((Character)this).BlockDefence * 0.4f) : 0);

                        // spec1: with DamageMirror, 25% + 2% per level of the already-reduced
                        // damage goes back. For arrows it is a copied arrow flying along -dir. For
                        // controllers it is a direct non-crit hit. The warrior then keeps 15% - 1%
                        // per level; at level 5 that is a 35% reflection and 10% kept.
                        if(ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec1_block )
                        {
                            if(BuffsContainsType(BuffTypes.DamageMirror))
                            {
                                if(arrowSource)
                                {
                                    var inst = Instantiate(arrowSource.gameObject, transform.position, transform.rotation);
                                    inst.GetComponent<ArrowController>().Init(-arrowSource.dir, faction, dmg * (0.25f + (0.02f * warSpec1)), 1, 1, 1, 1, 0f, 1, source: ctrl);
                                }
                                else if(source is Controller)
                                {
                                    var _cr = (Controller)source;
                                    _cr._creature.SetDamage(dmg * (0.25f + (0.02f * warSpec1)), 0f, notPlayerDamage: false, source: ctrl);
                                }
                            }

                            dmg *= Mathf.Clamp(0.15f - (0.01f * warSpec1), 0, 1f);
                        }
                        else if(ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec2_getPain)
                        {
                            // spec2: while damageMod is below 0.25 + 0.02*level, each blocked hit
                            // adds a shield_DamageMod copy valued 3 above the current
                            // DamageModMulti entry, or 3 if there is none. AddEffect replaces the
                            // same-type entry, so the value climbs by 3 per hit. The warrior keeps
                            // 25% - 1% per level.
                            if (damageMod < (0.25f + 0.02f * warSpec2))
                            {
                                var damageMod_effect = new Buff(ctrl.shield_DamageMod)
                                {
                                    value = (BuffsContainsType(BuffTypes.DamageModMulti) ? BuffsGet(BuffTypes.DamageModMulti).value : 0) + 3
                                };

                                AddEffect(damageMod_effect);
                            }

                            if(source is Controller && BuffsContainsType(BuffTypes.PushOnEnemyAttack))
                            {
                                ((Controller)source).PushMe(50f);
                            }

                            dmg *= Mathf.Clamp(0.25f - (0.01f * warSpec2), 0, 1f);
                        }
                        else
                        {
                            // Default spec: an undead AI attacker against a holder of
                            // UndeadStunOnAttack has a 25% + 1% per level stun chance and takes an
                            // extra x0.1. The warrior keeps 35% - 1% per level. Example at level
                            // 5: 0.30, or 0.03 against undead.
                            if (BuffsContainsType(BuffTypes.UndeadStunOnAttack) && source is AIController && ((Mob)((AIController)source)._creature).mobClass == Mob.MobClassess.undead)
                            {
                                if (UnityEngine.Random.value < 0.25f + (0.01f * warSpec3))
                                {
                                    ((AIController)source)._creature.AddEffect(stuning);
                                }

                                dmg *= 0.1f;
                            }

                            dmg *= Mathf.Clamp(0.35f - (0.01f * warSpec3), 0, 1f);
                        }

                        // Arrow mirror fires a copy back with half of the damage as already
                        // reduced by the block.
                        if (arrowSource && this is Character && ((Character)this).eff_arrow_mirror)
                        {
                            var inst = Instantiate(arrowSource.gameObject, transform.position, transform.rotation);
                            inst.GetComponent<ArrowController>().Init(-arrowSource.dir, faction, dmg * 0.5f, 1, 1, 1, 1, 0f, 1, source: ctrl);
                        }

                        // The angle stays 0 for sources that are not MonoBehaviours, so those
                        // blocked hits on a warrior are always halved once more.
                        if (dirAngle < 60f)
                        {
                            dmg *= 0.5f;
                        }
                    }
                    else
                    {
                        // Example: the default blockMod 0.3 keeps 30% of the damage, or 18%
                        // against an attacker with the ignore-shield perk.
                        dmg *= (blockMod) - (source is PlayerController && ((Character)((PlayerController)source)._creature).eff_ignoreShield ? (blockMod * 0.4f) : 0);
                    }

                    // A strong attack can break the block: a Character only when its stamina is
                    // below 2, with an 8% chance, and any other creature with a 35% chance. The
                    // block drops, an AI shield waits 4 s, and a stun is applied.
                    if (strAttack && ((this is Character && ST_cur < 2f) || !(this is Character)))
                    {
                        if (Random.value < (this is Character ? 0.08f : 0.35f))
                        {
                            ctrl.Block(false);
                            if (ctrl is AIController)
                            {
                                ((AIController)ctrl).shieldCD = Time.time + 4f;
                            }

                            AddEffect(stuning);
                        }
                    }
                }
            }
        }

        // AI Target by attack
        if (ctrl is AIController)
        {
            // Switches target to the attacker when there is none, or with a 40% chance once
            // nextTargetChange has passed. Only a Controller source of another faction qualifies,
            // and the next switch then waits 4 s.
            var aictrl = ((AIController)ctrl);

            if (aictrl._target == null || (Random.value < 0.4f && Time.time > nextTargetChange))
            {
                if (source != null && source is Controller)
                {
                    if (((Controller)source).GetComponent<Creature>().faction != faction)
                    {
                        aictrl._target = ((Controller)source).transform;
                        nextTargetChange = Time.time + 4;
                    }
                }

            }
        }

        // Armor below 450 scales linearly by 1 - armor/500, and 450 or more gives a flat x0.1.
        // Example: armor 100 gives x0.8 and 449 gives about x0.102. Armor item effects follow and
        // may change damage or reflect some of it.
        if (!ignoreDefence && (this is Character || this is Mob))
        {
            float armor = 0f;
            if (this is Character)
                armor = ((Character)this).ArmorDefence;
            else if (this is Mob)
                armor = ((Mob)this).Armor;


            if (armor > 0f)
            {
                if (armor < 450)
                {
                    dmg *= (1f - armor / 500f);
                }
                else
                {
                    dmg *= 0.1f;
                }
            }

            ArmorEffect_CheckEffects(ref source, ref dmg);

            // damageResist is a percentage. Example: 20 gives x0.8.
            dmg *= 1f - damageResist / 100f;
        }
        else if (this is Mob && ((Mob)this).mobPriority > Mob.MobPriority.hero)
        {
            // Reached when defence is skipped: arrow hits on mobs above hero priority are still
            // scaled to 72%.
            if(arrowSource != null)
            {
                dmg *= 0.72f;
            }
        }

        // damage sources changes
        if (rageDamageMod && rageKilledCount < 15)
        {
            // The counter rises for each hit received while Rage is active. damageMod gains 0.01
            // per hit, capped at 15 hits (+0.15).
            rageKilledCount++;
            damageMod += 0.01f;
        }

        // defenceMod lowers incoming damage and debuffGetDamageMod raises it. Example: 0.2 and 0.2
        // give 0.8 * 1.2 = 0.96.
        dmg *= 1f - defenceMod;

        dmg *= 1f + debuffGetDamageMod;


        var crit = false;
        float critBonus = 0;

        if (source is PlayerController)
        {
            critBonus = FileBasedPrefs.GetInt("bld_critChance") * 0.5f;
        }

        // Crit roll: Random.Range(0,100) below critical. Player sources multiply by 1.5 +
        // bld_critDmg*0.015 (level 10 gives 1.65). Others use a flat 1.5.
        if (UnityEngine.Random.Range(0f, 100f) < critical)
        {
            crit = true;

            if (source is PlayerController)
                critBonus = FileBasedPrefs.GetInt("bld_critDmg") * 0.015f;
            else
                critBonus = 0f;

            dmg *= (1.5f + critBonus);
        }

        // An AI hit while idle, or still on its first target, alerts neighbours within 4 units on
        // its target layers. Each idle one with line of sight has a 30% chance to take the
        // attacker as target.
        if (ctrl is AIController)
        {
            if (!((AIController)ctrl).HasTarget() || ((AIController)ctrl).firstTarget)
            {
                if (source != null && source is Controller)
                {
                    var colls = Physics2D.OverlapCircleAll(transform.position, 4f, (int)((AIController)ctrl).targets);
                    if (colls.Length > 0)
                    {
                        for(int i = 0; i < colls.Length; i++)
                        {
                            if(Random.value < 0.3f && colls[i].GetComponent<AIController>() && !colls[i].GetComponent<AIController>().HasTarget() && !colls[i].GetComponent<AIController>().ObstacleToTarget(transform.position, true))
                            {
                                colls[i].GetComponent<AIController>()._target = ((Controller)source).transform;
                            }
                        }
                    }
                }

                // Ambush: if no target was set even after that, a non-crit hit from a
                // non-player-flagged source deals x1.35. The hit is marked crit, which enlarges
                // the popup and the shake.
                if (!((AIController)ctrl).HasTarget() && !notPlayerDamage && !crit)
                {
                    dmg *= 1.35f;
                    if (source != null && source is Controller)
                    {
                        ((AIController)ctrl)._target = ((Controller)source).transform;
                    }

                    crit = true;
                }
            }
        }

        // A fire-effect AI struck by an arrow fires a networked arrow back along -dir with half of
        // its own Damage. PhotonNetwork.Instantiate looks the prefab up by name in Resources.
        if (ctrl is AIController && ((AIController)ctrl).fireEffect && arrowSource != null)
        {
            if (ctrl.arrowGo != null)
            {
                var inst = PhotonNetwork.Instantiate(ctrl.arrowGo.gameObject.name, transform.position, transform.rotation);

                inst.GetComponent<ArrowController>().Init(-arrowSource.dir, faction, Damage / 2, 1f, 1, 1, 1, 0f, 1);
            }
        }

        if (ctrl is PlayerController || (source != null && source is PlayerController && !notPlayerDamage))
        {
            // Online, a player attacker's own client shakes its camera by RPC, harder on crits.
            // Offline, the local camera shakes for strong, melee or player-received hits, and
            // haptics fire unless the player is the attacker.
            if (GameManager.Instance.isConnected && source is PlayerController)
            {
                ((PlayerController)source).photonView.RPC("ShakeCameraInstance", ((PlayerController)source).photonView.Owner, 0.1f, crit ? 0.4f : 0.15f, false);
            }
            else
            {
                if(strAttack || arrowSource == null || ctrl is PlayerController)
                {
                    if(!(source is PlayerController))
                        MMVibrationManager.Haptic(HapticTypes.MediumImpact);

                    CameraController.Instance.Shake(0.12f, crit ? 0.25f : 0.1f);
                }

                // A hit on the local player while in stealth calls ChangeAlpha on its controller.
                if (GameManager.Instance.Player_Mine() == this && GameManager.Instance.Player_Mine().ctrl.stealth)
                {
                    GameManager.Instance.Player_Mine().ctrl.ChangeAlpha();
                }
            }
        }

        // FullDefence leaves 2% of the damage.
        if (maxDefence)
            dmg *= 0.02f;


        // Player last chance...
        if(ctrl is PlayerController)
        {
            // If the hit would kill a player above 10 HP, there is a 50% chance (70% for warriors)
            // of leaving 0.5 to 1.5 HP, and the cooldown is set for 20 s. Example: 30 HP against
            // 50 damage becomes about 29 damage.
            if(HP_cur > 10 && dmg > HP_cur && Time.time > nextAliveMiracle)
            {
                if(Random.value < 0.5f + (((Character)this).charClass == CharacterClasses.WARRIOR ? 0.2f : 0))
                {
                    dmg = HP_cur - Random.Range(0.5f, 1.5f);
                    nextAliveMiracle = Time.time + 20;
                }
            }

            // A hit that would leave 6 HP or less has a 10% chance of being cut to 30-60%. It
            // shares the same cooldown, so a save by the rule above blocks this one on the same
            // hit.
            if(HP_cur - dmg <= 6f && Time.time > nextAliveMiracle)
            {
                if(Random.value < 0.1)
                {
                    dmg *= Random.Range(0.3f, 0.6f);
                    nextAliveMiracle = Time.time + 30;
                }
            }
        }

        // Super Hits!
        if(this is Character && Random.value < 0.8f)
        {
            // For Characters, with an 80% chance, damage outside 1%..85% of HP_max is clamped into
            // that range and then scaled by 0.8..1.2. Example: HP_max 100 and 120 damage becomes
            // 85, then 68..102.
            if(dmg < HP_max * 0.01f || dmg > HP_max*0.85f)
            {
                if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.OTHER)
                    dmg = Mathf.Clamp(dmg, HP_max * 0.01f, HP_max * 0.85f);

                dmg *= Random.Range(0.8f, 1.2f);
            }
        }

        // A boss may fire its continuous attack (30%) and rarely plays the hurt animation (3.5%)
        // while not halted. Characters with an inactive necroFire object play it 35% of the time.
        if (this is Mob && ((Mob)this).mobPriority == Mob.MobPriority.boss)
        {
            if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.CONTINUS_FIRE_COROUTINE))
                if (((AIController)ctrl).continusAttack && Random.value < 0.3f)
                    ((AIController)ctrl).UseContinusAttack(0f, 0f);

            if(Random.value < 0.035f && ctrl.staing != 0 )
                ctrl.anim.SetTrigger("GetDamage");
        }
        else if(this is Character && ctrl.necroFire && !ctrl.necroFire.activeInHierarchy && Random.value < 0.35f)
        {
            ctrl.anim.SetTrigger("GetDamage");
        }
        else if(!(this is Character))
        {
            // Player melee on other creatures: a hit above 15% of HP_max plays the hurt animation
            // 85% of the time, and when that roll fails, 50%. Arrows play it 35% of the time.
            if(!arrowSource && source != null && source is PlayerController)
            {
                if (dmg > HP_max * 0.15f && Random.value < 0.85f)
                {
                    ctrl.anim.SetTrigger("GetDamage");
                }
                else if(Random.value < 0.5f)
                {
                    ctrl.anim.SetTrigger("GetDamage");
                }
            }
            else if(arrowSource && Random.value < 0.35f)
            {
                ctrl.anim.SetTrigger("GetDamage");
            }
        }

        // mirrorDamageMod reflects that fraction of the final damage to a melee AI attacker,
        // flagged notPlayerDamage.
        if (mirrorDamageMod > 0 && source is AIController && !arrowSource)
            ((AIController)source)._creature.SetDamage(dmg * mirrorDamageMod, 1, true);

        // PUN runs an RPC sent to RpcTarget.All on the sending client immediately, so the death
        // check below already sees the reduced HP in both modes.
        if (GameManager.Instance.isConnected)
            photonView.RPC("DamageReaction", RpcTarget.All, dmg, crit);
        else
            DamageReaction(dmg, crit);

        // && binds tighter than ||, so non-Characters die below 1 HP and Characters at 0 or less.
        // Example: a mob left at 0.7 HP counts as dead.
        if (!(this is Character) && HP_cur < 1f || this is Character && HP_cur <= 0f)
        {
            if (this is Character)
            {
                // Builds the localisation key shown as the cause of death. In a boss arena it
                // names the boss. A mini-boss or hero attacker gets "mobMiniBoss_", other AI
                // "mobName_" plus an upper prefix when it has one. A poison tick near death passes
                // a Debuff source and gets "debuff_poison".
                string killedLine = "";
                if (GameManager.Instance.BossArena && FindObjectOfType<BossAI>())
                {
                    killedLine = "mobName_" + FindObjectOfType<BossAI>()._creature.creatureID;
                }
                else
                {
                    if (source is AIController && (((Mob)((AIController)source)._creature).mobPriority == Mob.MobPriority.miniBoss || ((Mob)((AIController)source)._creature).mobPriority == Mob.MobPriority.hero))
                        killedLine = "mobMiniBoss_" + ((AIController)source)._creature.creatureID;
                    else
                    {
                        if (source is AIController)
                        {
                            if(((Mob)(((AIController)source)._creature)).upper != Mob.MobUppers.normal)
                            {
                                ((Character)this).DamageSourceUpper = "mobUpper_" + (((Mob)((AIController)source)._creature)._fem ? "fem_" : "") + (((Mob)(((AIController)source)._creature)).upper.ToString());
                            }

                            killedLine = "mobName_" + ((AIController)source)._creature.creatureID;
                        }
                        else if (source is Debuff)
                            killedLine = "debuff_poison";
                    }
                }

                ((Character)this).DamageSource = killedLine;
            }

            // Kill perks of a Character attacker. eff_bum makes this AI explode on death, using
            // the attacker's DieExplosion buff object. eff_devouring raises XP_price by 40% (25
            // becomes 35) and, when more than 4 drops exist, removes each drop with a 50% chance.
            // The attacker's kill count rises.
            if (source is Controller && ((Controller)source)._creature is Character)
            {
                if(((Character)((PlayerController)source)._creature).eff_bum)
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.EXPLORATION_ON_DIE_DAMAGE_FRIENDS);
                    ((AIController)ctrl).explorationGo = ((Character)((PlayerController)source)._creature).BuffsGet(BuffTypes.DieExplosion)?.OnUseGo;
                }

                if (this is Mob && ((Character)((PlayerController)source)._creature).eff_devouring)
                {
                    ((Mob)this).XP_price = (int)(((Mob)this).XP_price * 1.4f);
                    if (((Mob)this).dropedGo != null && ((Mob)this).dropedGo.Count > 4)
                    {
                        for (int i = ((Mob)this).dropedGo.Count -1; i >= 0; i--)
                        {
                            if (UnityEngine.Random.value < 0.5f)
                                ((Mob)this).dropedGo.RemoveAt(i);
                        }
                    }
                }

                ((Character)((Controller)source)._creature).killedMobs++;
            }

            // The attacker and strike data are passed on so OnDie can grant kill heals and
            // vampirism to the attacker.
            OnDie(source, strAttack, effects);
        }
        else
        {
            // A survivor starts the 0.15 s defence window unless one is already running, so hits
            // within the window do not extend it.
            if (!ignoreDefence && !_defenceAfterDamage)
            {
                if(DefenceAfterDamage != null)
                    StopCoroutine(DefenceAfterDamage);

                DefenceAfterDamage = StartCoroutine(DefenceAfterDamageCoroutine());
            }

            // Runs only when the creature survived the hit.
            ctrl.OnDamage();
        }
    }

    /// <summary>
    /// Applies a precomputed amount on every client. Bosses add to a damage-limit meter: amounts
    /// above 12 count as 6, others as half, times 1.5 on crit. Example: 8 with crit gives 6. A
    /// negative amount heals and shows a green popup, then returns without blood or sound.
    /// </summary>
    [PunRPC]
    public void DamageReaction(float dmg, bool crit)
    {
        HP_cur -= dmg;

        if (ctrl is BossAI)
        {
            float dmgToBoss;
            if (dmg > 12)
                dmgToBoss = 6f;
            else
                dmgToBoss = dmg * 0.5f;

            if (crit)
                dmgToBoss *= 1.5f;

            ((BossAI)ctrl).AddDamageLimitValue(dmgToBoss);
        }

        if (dmg >= 0f && CameraController.Instance && CameraController.Instance.cam)
        {
            Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "-" + dmg.ToString("F1"), Color.red, crit ? 1.5f : 1f);
        }
        else
        {
            if (CameraController.Instance && CameraController.Instance.cam)
            {
                Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "+" + Mathf.Abs(dmg).ToString("F1"), Color.green, crit ? 1.5f : 1f);
            }

            return;
        }

        GetDamage();
    }

    /// <summary>
    /// Holds the flag for 0.15 s. Stopping the coroutine midway leaves the flag as it was.
    /// </summary>
    IEnumerator DefenceAfterDamageCoroutine()
    {
        _defenceAfterDamage = true;

        yield return new WaitForSeconds(0.15f);

        _defenceAfterDamage = false;
    }

    /// <summary>
    /// Runs once per death because of the alive guard. AI with the IMMORTAL behaviour, and the
    /// player in an online room with more than one player counted in rooms, enter
    /// ImmortalPetCoroutine instead of dying.
    /// </summary>
    protected void OnDie(UnityEngine.Object source = null, bool str = false, List<ItemEffectWeapon> effects = null)
    {
        if (!alive)
            return;

        if ((ctrl is AIController && ((AIController)ctrl).additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL)) || (ctrl is PlayerController && GameManager.Instance.isConnected && PhotonNetwork.CountOfPlayersInRooms > 1) )
        {
            if (tempImPet != null)
                StopCoroutine(tempImPet);

            tempImPet = StartCoroutine(ImmortalPetCoroutine());
            return;
        }

        // Killer rewards. A strong attack with the Blood strength skill, and the vamp_hp weapon
        // effect, each heal the killer by 5% of this creature's HP_max. vamp_mp restores the same
        // amount as stamina. Example: HP_max 60 gives 3.
        if (source != null && source is Controller)
        {
            ((Controller)source).CheckBerserkerSpecials(HP_max);
            if (str && (((Controller)source).warriorSkill_Strength == WarriorSkillsStrength.str1_Blood))
                ((Controller)source)._creature.AddHP(HP_max * 0.05f);

            if (effects != null && WeaponEffects_Contains(effects, WeaponEffects.vamp_hp))
            {
                ((Controller)source)._creature.AddHP(HP_max * 0.05f);
            }

            if (effects != null && WeaponEffects_Contains(effects, WeaponEffects.vamp_mp))
            {
                if(source is PlayerController && CameraController.Instance && CameraController.Instance.cam)
                    ((Controller)source)._creature.Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "+" + (HP_max * 0.05f).ToString("F1"), Color.blue);

                ((Controller)source)._creature.ST_cur += HP_max * 0.05f;
            }
        }

        // A one-second burst appears only when its prefab exists. Blood is used when the setting
        // is on; otherwise the slime burst is used if present.
        if (bloodParticle && SettingsManager.Instance.main_blood.isOn)
            Destroy(Instantiate(bloodParticle, transform.position - transform.forward, Quaternion.identity), 1f);
        else if (bloodSlimeParticle)
            Destroy(Instantiate(bloodSlimeParticle, transform.position - transform.forward, Quaternion.identity), 1f);

        if (SFXController.Instance && DeathSound)
        {
            SFXController.Instance.PlaySFX(DeathSound, transform.position);
        }

        // Death is virtual and empty here. alive becomes false only after it runs, so overrides
        // still see alive as true.
        if (GameManager.Instance.isConnected)
            photonView.RPC("Death", RpcTarget.All);
        else
            Death();

        alive = false;
    }

    /// <summary>
    /// Cancels a pending pet revive without restoring the alive, target and stun state.
    /// </summary>
    protected void StopPetsImmortal()
    {
        if (tempImPet != null)
            StopCoroutine(tempImPet);
    }

    /// <summary>
    /// A temporary knockout. The creature is marked not alive and not targetable and is halted with
    /// stun visuals. A controlled one drops to 1 HP, loses control and is removed as a target. It
    /// regains HP_max/32 per second over 16 s, which is half of HP_max (HP_max 80 gives 40), and is
    /// then restored.
    /// </summary>
    IEnumerator ImmortalPetCoroutine()
    {
        alive = false;
        lockAsTarget = false;
        stuningParticles.SetActive(true);

        ctrl.Staing(0f);

        if (ctrl.controlled)
        {
            HP_cur = 1f;

            ctrl.ChangeControlled(false);

            if (GameManager.Instance && GameManager.Instance.mobsAI != null && GameManager.Instance.mobsAI.Count > 0)
            {
                for (int i = 0; i < GameManager.Instance.mobsAI.Count; i++)
                {
                    if (GameManager.Instance.mobsAI[i]?._target == this.transform)
                    {
                        GameManager.Instance.mobsAI[i]._target = null;
                        GameManager.Instance.mobsAI[i].OverlapTargets(false);
                    }
                }
            }

            if (GameManager.Instance.BossArena)
            {
                BossAI boss = FindObjectOfType<BossAI>();
                if (boss != null)
                {
                    if (boss._target == this.transform)
                    {
                        boss._target = null;
                    }

                    boss.OverlapTargets(false);
                }
            }

            // The loop sums fixedDeltaTime once per physics step, so it runs 16 s of fixed steps.
            // The stun animation and the halt are reapplied on every step.
            for (float i = 0; i < 16f; i += Time.fixedDeltaTime)
            {
                HP_cur += HP_max * Time.fixedDeltaTime / 32f;

                ctrl.anim.SetBool("stun", true);
                ctrl.Staing(0f);

                yield return new WaitForFixedUpdate();
            }

            ctrl.ChangeControlled(true);
        }
        else
        {
            // Creatures that are not controlled just wait out the 16 s before being restored.
            yield return new WaitForSeconds(16f);
        }
        
        stuningParticles.SetActive(false);
        alive = true;
        lockAsTarget = true;
        ctrl.anim.SetBool("stun", false);

        ctrl.Staing(1f);
    }

    /// <summary>
    /// Hit feedback for a positive damage amount: blood, the damage screen for Characters (PIM is
    /// fetched lazily), and a random hurt sound. A single-clip array skips the random pick.
    /// </summary>
    private void GetDamage()
    {
        CreateBlood();

        if (this is Character)
        {
            if (PIM == null)
                PIM = GameManager.Instance.GetComponent<PlayerInputManager>();
           
            PIM.GetDamageScreen();
        }

        if (SFXController.Instance)
        {
            if (GetDamageSound.Length == 1)
                SFXController.Instance.PlaySFX(GetDamageSound[0], transform.position);
            else if (GetDamageSound.Length > 1)
                SFXController.Instance.PlaySFX(GetDamageSound[UnityEngine.Random.Range(0, GetDamageSound.Length)], transform.position);
        }
    }

    /// <summary>
    /// A 30% chance of a one-second burst, followed by floor decals. Undead never leave decals.
    /// Others need the blood setting unless they are mutants.
    /// </summary>
    public void CreateBlood()
    {
        if(Random.value < 0.3)
        {
            if (bloodParticle && SettingsManager.Instance.main_blood.isOn)
                Destroy(Instantiate(bloodParticle, transform.position - transform.forward, Quaternion.identity), 1f);
            else if (bloodSlimeParticle)
                Destroy(Instantiate(bloodSlimeParticle, transform.position - transform.forward, Quaternion.identity), 1f);
        }

        if (bloodGo != null)
        {
            if ((!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.undead) && (SettingsManager.Instance.main_blood.isOn || (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.mutant)))
            {
                // Random.Range with ints excludes the upper bound, so 1 to 3 decals appear. At
                // death the count doubles and the spread grows 1.5x.
                int count = UnityEngine.Random.Range(1, 4);

                float mod = 1f;
                if (HP_cur <= 0)
                {
                    count *= 2;
                    mod = 1.5f;
                }

                for (int i = 0; i < count; i++)
                {
                    GameObject go = Instantiate(bloodGo, (Vector2)transform.position + (new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f)) * mod), Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
                    float green = UnityEngine.Random.Range(0.0f, 0.5f);
                    float temno = UnityEngine.Random.Range(0.0f, 0.2f);
                    Color sc = go.GetComponent<SpriteRenderer>().color;
                    // Mutant decals are green-tinted with alpha 0.75..1 and poison on contact.
                    // Others darken the prefab color by up to 0.2 per channel.
                    if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.mutant)
                    {
                        go.GetComponent<SpriteRenderer>().color = new Color(temno, 1 - green, temno, UnityEngine.Random.Range(0.75f, 1f));
                        go.GetComponent<PoisonTrigger>().UsePoisoning = true;
                    }
                    else
                        go.GetComponent<SpriteRenderer>().color = new Color(sc.r - temno, sc.g - temno, sc.b - temno, UnityEngine.Random.Range(0.6f, 1f));

                    // The more decals already tracked, the shorter each new one lives: under 35
                    // they last 35-80 s, under 50 they last 15-25 s, otherwise 6-18 s.
                    if (GameManager.Instance.bloodsGo.Count < 35)
                        Destroy(go, UnityEngine.Random.Range(35f, 80f));
                    else if (GameManager.Instance.bloodsGo.Count < 50)
                        Destroy(go, UnityEngine.Random.Range(15f, 25f));
                    else
                        Destroy(go, UnityEngine.Random.Range(6f, 18f));

                    GameManager.Instance.UpdateBloodList();
                    GameManager.Instance.bloodsGo.Add(go);
                }
            }
        }
    }

    /// <summary>
    /// Extension point invoked by OnDie locally or through the RPC.
    /// </summary>
    [PunRPC]
    public virtual void Death()
    {

    }

    /// <summary>
    /// Post-death consequences. An explosion hits creatures within 1.5 units that have a clear
    /// line: other factions take twice this Damage, the same faction takes 1, and containers are
    /// damaged. Resurrection or life drain may follow.
    /// </summary>
    public void OnDeath_Root()
    {
        if (explOnDie)
        {
            if (BuffsContainsType(BuffTypes.DieExplosion) && BuffsGet(BuffTypes.DieExplosion).OnUseGo)
            {
                var exDeath = Instantiate(BuffsGet(BuffTypes.DieExplosion).OnUseGo, transform.position, transform.rotation);
                Destroy(exDeath, 1.5f);
            }

            var colls = Physics2D.OverlapCircleAll(transform.position, 1.5f);
            foreach (var c in colls)
            {
                if (c.GetComponent<Creature>() && !ctrl.ObstacleToTarget(c.transform.position, true))
                {
                    if (c.GetComponent<Creature>().faction != this.faction)
                        c.GetComponent<Creature>().SetDamage(this.Damage * 2);
                    else if (c.GetComponent<Creature>().faction == this.faction)
                        c.GetComponent<Creature>().SetDamage(1f);
                }
                else if(c.GetComponent<Container>() && !ctrl.ObstacleToTarget(c.transform.position, true))
                {
                    c.GetComponent<Container>().SetDamage();
                }
            }
        }

        // Loads the prefab named after this object, which is why Init strips "(Clone)". The copy
        // is given the Human faction, no rewards and the same level, is initialised, tinted black
        // and becomes a pet. Its drain is HP_max*value*0.65 per second, so 0.05 loses about 3.25%
        // per second.
        if (necroRessurection)
        {
            var go = Resources.Load(gameObject.name) as GameObject;
            var res = Instantiate(go, transform.position, transform.rotation);
            var mob = res.GetComponent<Mob>();
            if (mob)
            {
                mob.faction = Faction.Human;
                mob.mobPrice = 0;
                mob.XP_price = 0;
                mob.lvl = lvl;
                mob.Init();
                mob.hpDamagePerSecond = hpDamagePerSecond_temp;
                mob.uncheckInGM = true;

                mob.GetComponentInChildren<SpriteRenderer>().color = Color.black;

                ((PlayerController)GameManager.Instance.Player_Mine().ctrl).AddPet(mob.gameObject, true);
            }
        }
        else if (necroLife)
        {
            // The heal is split by the count of all colliders found, not only the healed ones.
            // Example: HP_max 40, res 10 and 5 colliders give each enemy creature 10.
            var colls = Physics2D.OverlapCircleAll(transform.position, 4f);
            if (colls.Length > 0)
            {
                foreach (Collider2D col in colls)
                {
                    if (col.gameObject.GetComponent<Creature>() && (col.gameObject.GetComponent<Creature>().faction != faction) && !ctrl.ObstacleToTarget(col.transform.position, true))
                    {
                        col.GetComponent<Creature>().AddHP((HP_max + necrBloodHpRes) / colls.Length);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-frame update driven from outside. Order: regen (only without drain), hollow-block heal,
    /// drain, death check, poison tick, meter decay, stamina, empty-stamina shutdown, and finally
    /// effect timers.
    /// </summary>
    public void UpdateTick()
    {
        if (!GameManager.Instance || !initialed || !alive)
            return;

        if (!Popup)
            Popup = GameManager.Instance.GetComponent<PopupTextManager>();

        // Example: HP_reg 0.4 and hpReg_mod 0.1 restore 0.5 HP per second while below max.
        if (HP_cur < HP_max && hpDamagePerSecond == 0f && canRegen)
            HP_cur += Time.deltaTime * (HP_reg + hpReg_mod);

        // The hollow-block spec heals 0.5 + 0.1 per level each second while a Character blocks.
        if(ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec3_hollowBlock && this is Character && ctrl.anim.GetBool("Block"))
        {
            HP_cur += (0.5f + 0.1f * warSpec3) * Time.deltaTime;
        }

        if(hpDamagePerSecond > 0f)
        {
            HP_cur -= (HP_max * hpDamagePerSecond * 0.65f) * Time.deltaTime;
        }

        // Drain can kill. OnDie receives no source, so no kill rewards are given.
        if (HP_cur <= 0)
            OnDie();

        // Poison or bleeding ticks once per second and bypasses shield and defence. Mutant mobs
        // take negative damage, which heals them. When HP is at most twice the tick, a Debuff
        // source is passed so a Character's cause of death reads as poison. While not poisoned,
        // the meter drains by 1 per second.
        if(debuffDamage > 0f)
        {
            if(Time.time > nextPoison)
            {
                SetDamage(((this is Character || (this is Mob && ((Mob)this).mobClass != Mob.MobClassess.mutant)) ? debuffDamage * poisonDamageMod : (-debuffDamage * poisonDamageMod)), notPlayerDamage: !(ctrl is PlayerController),
                    source: HP_cur <= debuffDamage * poisonDamageMod * 2 ? ScriptableObject.CreateInstance<Debuff>() : null, ignoreShield: true, ignoreDefence: true);
                nextPoison = Time.time + 1f;
            }
        }
        else
            PoisonCur -= Time.deltaTime;

        // The petrification meter drains by 1 per second and the setter clamps it at 0.
        if (PertificationCur > 0f)
            PertificationCur -= Time.deltaTime;

        // Blocking regenerates at 30%, an active wizard shield drains at 30%, stealth or running
        // drains at 50%, and otherwise regen runs at 1 + stReg_mod. Example: ST_reg 3 while
        // running gives -1.5 per second.
        if (this is Character)
            stMod = ctrl.anim.GetBool("Block") ? 0.3f : (ctrl.wizShield.activeInHierarchy ? -0.3f : ctrl.stealth || ctrl.run ? -0.5f : 1f + this.stReg_mod);

        ST_cur += Time.deltaTime * ST_reg * stMod;
        ST_cur = Mathf.Clamp(ST_cur, 0f, ST_max);

        // Empty stamina turns off the wizard shield, calls ChangeAlpha while in stealth, and sets
        // two flags on the controller's RP.
        if(ST_cur <= 0f && this is Character)
        {
            if (ctrl.wizShield)
                ctrl.wizShield.SetActive(false);

            if (ctrl.stealth)
                ctrl.ChangeAlpha();

            ((PlayerController)ctrl).RP.panelPress = false;
            ((PlayerController)ctrl).RP.disableOnNoMana = true;
        }

        UpdateBuffs();
    }

    /// <summary>
    /// Effects whose time is 0 never expire. On the first expiry the scan removes it, restarts from
    /// the top because the list changed, refreshes the UI and stops, so expirations can cascade
    /// within one call.
    /// </summary>
    void UpdateBuffs()
    {
        if(buffsList.Count > 0)
        {
            for(int i = 0; i < buffsList.Count; i++)
            {
                if(buffsList[i].time != 0f)
                {
                    if(buffsList[i].timeReal > 0f)
                    {
                        buffsList[i].timeReal -= Time.deltaTime;
                    }
                    else
                    {
                        RemoveEffect(buffsList[i]);

                        UpdateBuffs();

                        if (PIM == null)
                            PIM = GameManager.Instance.PIM;
                        PIM.UpdateBuffsList();

                        return;
                    }
                }
            }
        }
    }

    #region PoisonRegion
    /// <summary>
    /// True while any poison or bleeding total is active. AddPoison fills the meter only while this
    /// is false.
    /// </summary>
    public bool HasDebuffDamage => debuffDamage > 0f;

    private float nextPoison;
    #endregion

    // MODS
    protected float hpReg_mod = 0f;
    protected float stReg_mod = 0f;
    protected float hpMod = 0f;
    protected float mpMod = 0f;
    /// <summary>
    /// Fractional damage bonus: 0.2 means +20% in Damage. Buff values given in percent are divided
    /// by 100 before being added.
    /// </summary>
    protected float damageMod = 0f;
    /// <summary>
    /// Flat damage added after the damageMod scaling in Damage.
    /// </summary>
    protected float damageMod_Value = 0f;
    protected float xpMod = 0f;
    /// <summary>
    /// Sum of the active poison and bleeding values, applied as one tick per second.
    /// </summary>
    protected float debuffDamage = 0f;
    /// <summary>
    /// Fraction of extra incoming damage, raised by HunterSign and BattleMad.
    /// </summary>
    protected float debuffGetDamageMod = 0f;
    /// <summary>
    /// Fraction of incoming damage removed. Rage raises it and the zombie stench debuff lowers it.
    /// </summary>
    protected float defenceMod = 0f;
    protected float necrBloodHpRes = 0f;
    /// <summary>
    /// Raised by the XP_And_Armor_Temp and ArmorDefence_Mod buffs and reset to 0 when either of
    /// them ends.
    /// </summary>
    protected float armorMod = 0f;

    /// <summary>
    /// Percentage of damage resisted after armor.
    /// </summary>
    protected float damageResist = 0f;

    public float getGoldModEffect = 0;

    public float rangeMod = 0;

    /// <summary>
    /// Fraction of final melee damage reflected to an AI attacker.
    /// </summary>
    public float mirrorDamageMod = 0;

    #region Effects_VARS

    public float buff_itemsPriceMod = 0;

    public float buff_poisonResist = 0;

    public float buff_stoneResist = 0;

    /// <summary>
    /// Set by FullDefence, which scales incoming damage to 2%.
    /// </summary>
    protected bool maxDefence = false;

    protected bool rageDamageMod = false;
    protected bool combatMadness = false;
    protected bool battleHPonKill = false;
    protected bool necroLife = false;
    protected bool necroRessurection = false;
    protected bool explOnDie = false;
    protected bool zombieStench = false;

    /// <summary>
    /// Counters for the per-hit Rage bonus and the per-call battle madness bonus, each capped at
    /// 15.
    /// </summary>
    private int rageKilledCount = 0, combatMadKilledCount = 0;

    #endregion

    /// <summary>
    /// With battle madness active, each call adds 0.03 to damageMod, at most 15 times (+0.45). With
    /// Rapture of Battle active, it asks the controller to add HP based on the given maximum.
    /// </summary>
    public void CheckBerserkerSpecials(float hp_Max)
    {
        if (combatMadness && combatMadKilledCount < 15)
        {
            combatMadKilledCount++;
            damageMod += 0.03f;
        }

        if (battleHPonKill)
            ctrl.BersSpecAddHP(hp_Max);

    }

    /// <summary>
    /// Adjusted by the ItemEff_AddGoldPrice buff in both directions.
    /// </summary>
    public int coinsPrice;
    public bool GetGoldNow = false;

    public bool shield_AddDamage;
    public bool shield_heal;

    /// <summary>
    /// Instant types act at once and are never listed. Any other effect first evicts non-passive
    /// entries of its type. It is then copied into a fresh ScriptableObject so the countdown never
    /// writes into the shared asset, any matching leftover is removed, and the copy is applied
    /// through UseEffect. Null input is ignored.
    /// </summary>
    public void AddEffect(IEffect effect, bool pop = true)
    {
        if (effect == null)
            return;

        if (buffsList == null || buffsList.Count == 0)
            buffsList = new List<IEffect>();

        bool isBuff = effect is Buff;

        // Heals by value through the clamped setter and shows a popup at the world position.
        if (isBuff && ((Buff)effect).buffType == BuffTypes.HP_add)
        {
            this.HP_cur += effect.value;

            Popup.CreatePopupText_WorldPosition(this.transform.position, "+" + effect.value.ToString("F1"), Color.green);
        }
        else if (isBuff && ((Buff)effect).buffType == BuffTypes.MP_add)
        {
            this.ST_cur += effect.value;
            Popup.CreatePopupText_WorldPosition(this.transform.position, "+" + effect.value.ToString("F1"), Color.blue);
        }
        else if (isBuff && ((Buff)effect).buffType == BuffTypes.HealMe)
        {
            // Characters heal by the gap to HP_max with current HP truncated (HP_max 100 at 40.7
            // HP adds 60), which is blocked while canRegen is false, and their pets are healed
            // too. Others are set straight to max. Stamina fills and poison is cleared.
            if (this is Character)
            {
                ((Character)this).AddHP(HP_max - (int)HP_cur);
                ctrl.HealPets();
            }
            else
                HP_cur = HP_max;

            ST_cur = ST_max;

            RemoveEffect(DebuffTypes.Poison);
        }
        else if (isBuff && ((Buff)effect).buffType == BuffTypes.Antidot)
        {
            // Each type-based removal resets that debuff's stat and drops one list entry.
            RemoveEffect(DebuffTypes.HunterSign);
            RemoveEffect(DebuffTypes.Slowly);
            RemoveEffect(DebuffTypes.Poison);
            RemoveEffect(DebuffTypes.Stun);
            RemoveEffect(DebuffTypes.Bleeding);
        }
        else if (isBuff && ((Buff)effect).buffType == BuffTypes.ThrowKnife)
        {
            // Costs 1 stamina. Thrown damage is the value plus the chosen attribute divided by
            // 1.5. Example: 5 + Strength 9/1.5 = 11. The projectile spawns 0.3 units ahead along
            // transform.right.
            ST_cur -= 1;

            ctrl.anim.SetTrigger("GetDamage");

            var dmg = effect.value;

            if (this is Character)
            {
                switch (((Buff)effect).targetStat)
                {
                    case CharacterStats.STR:
                        dmg += ((Character)this).Att_Strength / 1.5f;
                        break;
                    case CharacterStats.AGL:
                        dmg += ((Character)this).Att_Agility / 1.5f;
                        break;
                    case CharacterStats.END:
                        dmg += ((Character)this).Att_Endurance / 1.5f;
                        break;
                    case CharacterStats.INT:
                        dmg += ((Character)this).Att_Intelegence / 1.5f;
                        break;
                }
            }

            Instantiate(effect.OnUseGo, transform.position + transform.right * 0.3f, Quaternion.identity).GetComponent<ArrowController>().Init(transform.right, faction, dmg, 1, 1, 1, 1, 0f, 1, SFXController.Instance, source: ctrl);
        }
        else if (isBuff && ((Buff)effect).buffType == BuffTypes.XP_valuePersent)
        {
            // Grants a percentage of xp_max, truncated. Example: 10% of 250 is 25.
            ctrl.anim.SetTrigger("GetDamage");

            if (this is Character)
            {
                ((Character)this).AddXP((int)(((Character)this).xp_max * (((Buff)effect).value / 100f)));
            }
        }
        else if (isBuff && ((Buff)effect).buffType == BuffTypes.Usable_ResAndHealPets)
        {
            // Pets are snapshotted before healing and reloading. Pets that appear only after the
            // reload were revived and are set to the effect's value.
            if (this is Character)
            {
                List<GameObject> lastPets = new List<GameObject>();
                foreach (var p in ((PlayerController)ctrl).GetPets)
                    lastPets.Add(p);

                ((PlayerController)ctrl).HealPets(effect.value);
                ((PlayerController)ctrl).LoadPets();

                foreach (var p in ((PlayerController)ctrl).GetPets)
                {
                    if (!lastPets.Contains(p))
                    {
                        p.GetComponent<Creature>().HP_cur = effect.value;
                    }
                }

                // Any pet still in its knockout coroutine is revived at once: control, visuals,
                // alive and target flags are restored and its HP is set to the value.
                foreach (var p in ((PlayerController)ctrl).GetPets)
                {
                    if (p.GetComponent<Creature>().tempImPet != null)
                    {
                        p.GetComponent<Creature>().StopCoroutine(p.GetComponent<Creature>().tempImPet);
                        p.GetComponent<Creature>().ctrl.ChangeControlled(true);
                        p.GetComponent<Creature>().stuningParticles.SetActive(false);
                        p.GetComponent<Creature>().alive = true;
                        p.GetComponent<Creature>().lockAsTarget = true;

                        p.GetComponent<Creature>().ctrl.anim.SetBool("stun", false);
                        p.GetComponent<Creature>().ctrl.Staing(1f);
                        p.GetComponent<Creature>().HP_cur = effect.value;
                    }
                }
            }
        }
        else if (!isBuff && ((Debuff)effect).debuffType == DebuffTypes.JustDamage_Fire)
        {
            // Deals 2% of HP_max plus the value. 70% of the time it is a plain hit; otherwise it
            // carries a fire effect adding four half-second ticks of 30%. Example: HP_max 50 and
            // value 3 give 4, plus ticks of 1.2.
            if (UnityEngine.Random.value < 0.7f)
            {
                SetDamage(HP_max * 0.02f + effect.value, 1f, notPlayerDamage: true);
            }
            else
            {
                List<ItemEffectWeapon> weaponEffects = new List<ItemEffectWeapon>();
                weaponEffects.Add(new ItemEffectWeapon());
                weaponEffects[0].effect = WeaponEffects.damageFire;

                SetDamage(HP_max * 0.02f + effect.value, 1f, notPlayerDamage: true, effects: weaponEffects);
            }
        }
        else
        {
            // Evicts same-type entries first, leaving passive buffs, so the copy replaces a
            // running timed effect instead of stacking beside it.
            NormalizeEffects(effect);

            IEffect _efffect;

            // Copies the type, presentation text, linked debuff, stat target and custom object
            // onto a new Buff instance.
            if (effect is Buff)
            {
                _efffect = ScriptableObject.CreateInstance<Buff>();
                ((Buff)_efffect).buffType = ((Buff)effect).buffType;
                _efffect.OnUseGo = ((Buff)effect).OnUseGo;
                ((Buff)_efffect).Custom_TitleRU = ((Buff)effect).Custom_TitleRU;
                ((Buff)_efffect).Custom_TitleEN = ((Buff)effect).Custom_TitleEN;
                ((Buff)_efffect).Custom_DescrRU = ((Buff)effect).Custom_DescrRU;
                ((Buff)_efffect).Custom_DescrEN = ((Buff)effect).Custom_DescrEN;

                ((Buff)_efffect)._debuffEffect = ((Buff)effect)._debuffEffect;

                ((Buff)_efffect).targetStat = ((Buff)effect).targetStat;
                ((Buff)_efffect)._customSO = ((Buff)effect)._customSO;
            }
            else
            {
                // When an incoming stun wins a 30% roll and any armour piece has stoneForce, the
                // stun is dropped before being copied.
                if (((Debuff)effect).debuffType == DebuffTypes.Stun && Random.value < 0.3)
                {
                    if (ArmorEffect_Contains(ArmorEffect.stoneForce, EquipmentTypes._none))
                        return;
                }

                _efffect = ScriptableObject.CreateInstance<Debuff>();
                ((Debuff)_efffect).debuffType = ((Debuff)effect).debuffType;
                _efffect.OnUseGo = ((Debuff)effect).OnUseGo;
                ((Debuff)_efffect).Custom_TitleRU = ((Debuff)effect).Custom_TitleRU;
                ((Debuff)_efffect).Custom_TitleEN = ((Debuff)effect).Custom_TitleEN;
                ((Debuff)_efffect).Custom_DescrRU = ((Debuff)effect).Custom_DescrRU;
                ((Debuff)_efffect).Custom_DescrEN = ((Debuff)effect).Custom_DescrEN;
            }

            // The timing and strength fields are common to both kinds. timeReal is overwritten
            // again in UseEffect.
            _efffect.icon = effect.icon;
            _efffect.time = effect.time;
            _efffect.timeReal = effect.timeReal;
            _efffect.value = effect.value;

            // Any entry that eviction left but BuffsContains still matches, such as a passive buff
            // with the same Passive flag, is removed before the copy is applied.
            if (buffsList.Count > 0 && BuffsContains(_efffect))
            {
                if (this is Character)
                    ((Character)this).RemoveEffect(_efffect);
                else
                    RemoveEffect(_efffect);

                if (this is Character)
                    PIM.UpdateBuffsList();
            }

            if (this is Character)
                ((Character)this).UseEffect(_efffect, pop);
            else
                UseEffect(_efffect, pop);
        }
    }

    /// <summary>
    /// Returns the effect of the first passive usable inventory item of the given buff type, or
    /// null for non-Characters, an empty inventory or no match.
    /// </summary>
    public Buff InventoryGetBuffs(BuffTypes type)
    {
        if (this is Character && ((Character)this).inventory != null && ((Character)this).inventory.Count > 0)
        {
            foreach (SO_Item item in ((Character)this).inventory)
            {
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive && ((SO_ItemUsable)item).effect.buffType == type)
                {
                    return ((SO_ItemUsable)item).effect;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Buffs match by type and, unless checkPassive is false, by the Passive flag too. Debuffs
    /// match by type only. Every comparison is logged.
    /// </summary>
    public bool BuffsContains(IEffect effect, bool checkPassive = true)
    {
        if (buffsList.Count > 0)
        {
            foreach (var e in buffsList)
            {
                if (effect is Buff)
                    Debug.Log("effect: " + ((Buff)effect).buffType + ", is Passive: " + ((Buff)effect).Passive);

                if (e is Buff)
                    Debug.Log("eff in buffsList: " + ((Buff)e).buffType + ", is Passive: " + ((Buff)e).Passive);

                if (effect is Buff && e is Buff && ((Buff)effect).buffType == ((Buff)e).buffType)
                {
                    if (!checkPassive || ((Buff)effect).Passive == ((Buff)e).Passive)
                        return true;
                }
                else if (effect is Debuff && e is Debuff && ((Debuff)effect).debuffType == ((Debuff)e).debuffType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// First-match lookup by buff type; an empty list gives false.
    /// </summary>
    public bool BuffsContainsType(BuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var e in buffsList)
            {
                if (e is Buff && type == ((Buff)e).buffType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same lookup for debuff types.
    /// </summary>
    public bool BuffsContainsType(DebuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var e in buffsList)
            {
                if (e is Debuff && type == ((Debuff)e).debuffType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first listed entry of the same kind and type as the given effect, or null.
    /// </summary>
    public IEffect BuffsGet(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            foreach (var e in buffsList)
            {
                if (effect is Buff && e is Buff && ((Buff)effect).buffType == ((Buff)e).buffType)
                {
                    return e;
                }
                else if (effect is Debuff && e is Debuff && ((Debuff)effect).debuffType == ((Debuff)e).debuffType)
                {
                    return e;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first buff of the type, or null. Callers such as SetDamage use its value or
    /// object.
    /// </summary>
    public IEffect BuffsGet(BuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var e in buffsList)
            {
                if (e is Buff && type == ((Buff)e).buffType)
                {
                    return e;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first debuff of the type, or null.
    /// </summary>
    public IEffect BuffsGet(DebuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var e in buffsList)
            {
                if (e is Debuff && type == ((Debuff)e).debuffType)
                {
                    return e;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Walks backwards because RemoveEffect deletes entries. Passive buffs survive, while debuffs
    /// of the type are removed regardless.
    /// </summary>
    private void NormalizeEffects(IEffect effect)
    {
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (effect is Buff)
            {
                if (buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType && !((Buff)buffsList[i]).Passive)
                    RemoveEffect(buffsList[i]);
            }
            else if (effect is Debuff)
            {
                if (buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType)
                    RemoveEffect(buffsList[i]);
            }
        }
    }

    /// <summary>
    /// Applies the effect, waits its time in seconds and removes it. This is a timer independent of
    /// the UpdateBuffs countdown.
    /// </summary>
    public IEnumerator BuffCoroutine(IEffect effect)
    {
        if (this is Character)
            ((Character)this).UseEffect(effect);
        else
            UseEffect(effect);

        yield return new WaitForSeconds(effect.time);

        RemoveEffect(effect);
    }

    /// <summary>
    /// Handle of the running fire-tick coroutine, so a new fire effect can replace it.
    /// </summary>
    private IEnumerator tempFireCoroutine;

    /// <summary>
    /// Applies the stat change for the effect's type, resets its countdown, appends it to buffsList
    /// and refreshes the Character UI. Buff popups show only at normal time scale. AddEffect
    /// reaches here with its own copy.
    /// </summary>
    public void UseEffect(IEffect effect, bool pop = true)
    {
        if (!Popup & pop)
            Popup = GameManager.Instance.GetComponent<PopupTextManager>();

        if (effect is Buff)
        {
            if (Popup && pop && Time.timeScale == 1)
            {
                Popup.CreatePopupText_WorldPosition(transform.position, LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Buff)effect).buffType.ToString()), Color.cyan, 1.2f);
            }

            switch (((Buff)effect).buffType)
            {
                case BuffTypes.HP_reg:
                    hpReg_mod += effect.value;
                    break;
                case BuffTypes.ST_reg:
                    stReg_mod += effect.value;
                    break;
                // A temporary HP_mod raises both max and current HP. The item variant below raises
                // only the max.
                case BuffTypes.HP_mod:
                    hpMod += effect.value;
                    HP_cur += effect.value;
                    if (HP_cur > HP_max)
                        HP_cur = HP_max;
                    break;
                case BuffTypes.ItemEff_HPmod:
                    hpMod += effect.value;
                    if (HP_cur > HP_max)
                        HP_cur = HP_max;
                    break;
                case BuffTypes.ST_mod:
                    mpMod += effect.value;
                    ST_cur += effect.value;
                    break;
                case BuffTypes.ItemEff_STmod:
                    mpMod += effect.value;
                    break;
                // The value is a percent: 20 adds 0.2 to damageMod.
                case BuffTypes.damageMod:
                    damageMod += effect.value / 100f;
                    break;
                case BuffTypes.XP_mod:
                    xpMod += effect.value;
                    break;
                // The XP part is a percent, and armorMod gains a flat 30 regardless of the value.
                case BuffTypes.XP_And_Armor_Temp:
                    xpMod += effect.value / 100f;
                    armorMod += 30;
                    break;
                // This type raises damageMod by value/100, and its removal subtracts the same
                // amount.
                case BuffTypes.XP_Mod_Temp:
                    damageMod += effect.value / 100f;
                    break;
                case BuffTypes.Gold_mod:
                    getGoldModEffect += effect.value;
                    break;
                case BuffTypes.Gold_GetMe:
                    GetGoldNow = true;
                    break;

                case BuffTypes.FullDefence:
                    maxDefence = true;
                    break;

                // Example: value 0.05 raises defenceMod and damageMod by 0.15 each and cuts ST_max
                // by 15. The visual lives for the effect's time. Ending Rage sets both mods to 0
                // rather than subtracting.
                case BuffTypes.Rage:
                    rageDamageMod = true;
                    defenceMod += 0.1f + effect.value;
                    damageMod += 0.1f + effect.value;

                    if (effect.OnUseGo)
                    {
                        GameObject inst = Instantiate(effect.OnUseGo, transform);
                        Destroy(inst, effect.time);
                    }

                    mpMod -= 15;

                    break;

                // Incoming damage rises 20%, damage rises 0.2 + value and ST_max drops by 15.
                // Removal resets damageMod and debuffGetDamageMod to 0.
                case BuffTypes.BattleMad:
                    combatMadness = true;
                    debuffGetDamageMod += 0.2f;
                    damageMod += 0.2f + effect.value;

                    mpMod -= 15f;

                    break;

                // Enables the kill heal used by CheckBerserkerSpecials at the cost of 20 ST_max.
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = true;

                    mpMod -= 20f;

                    break;

                case BuffTypes.DieExplosion:
                    explOnDie = true;
                    break;

                // When the AI already has the poison attack, this returns before the effect is
                // listed, so no duplicate entry appears.
                case BuffTypes.PoisonDamage:

                    if (ctrl is AIController)
                    {
                        if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                            ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                        else
                            return;
                    }

                    break;

                // Adds a flat 5 levels; the value is not used.
                case BuffTypes.Lvl_mod:
                    lvl += 5;
                    break;

                case BuffTypes.AddInvSlots:
                    if (this is Character)
                    {
                        ((Character)this).inv_mod += (int)effect.value;
                    }

                    break;

                // Berserker

                case BuffTypes.GetWeapon_Torch:
                    // Leaves stealth visibly, clears the right-hand children, hides the hand
                    // sprite, spawns the torch object there and switches off the active light.
                    if (this is Character)
                    {
                        if (ctrl.stealth)
                            ctrl.AlphaOff();
                        
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                        }

                        ((Character)this).RightHandSprite.color = Color.clear;
                        Instantiate(effect.OnUseGo, ((Character)this).RightHandSprite.transform);

                        if (_lightAlternative)
                        {
                            _lightAlternative.enabled = false;
                        }
                        else
                        {
                            _light.enabled = false;
                        }

                        torch = true;
                    }

                    break;

                // Swaps in a new alternative light under the first child, destroying any previous
                // one. Removal destroys it and re-enables the main light.
                case BuffTypes.Light:
                    _light.enabled = false;

                    if (_lightAlternative)
                        Destroy(_lightAlternative.gameObject);

                    _lightAlternative = Instantiate(effect.OnUseGo, transform.GetChild(0)).GetComponent<SFLight>();

                    break;

                // The visual lasts the effect's time, and armorMod rises by the value until the
                // buff is removed and it is reset to 0.
                case BuffTypes.ArmorDefence_Mod:
                    var eff= Instantiate(effect.OnUseGo, transform);
                    Destroy(eff, effect.time);

                    armorMod += effect.value;
                    break;

                case BuffTypes.DamageModMulti:
                    damageMod += effect.value / 100f;
                    break;

                // These three only show a one-second visual. Their behaviour comes from the
                // BuffsContainsType checks in SetDamage's block branch.
                case BuffTypes.DamageMirror:
                case BuffTypes.UndeadStunOnAttack:
                case BuffTypes.PushOnEnemyAttack:

                    var e = Instantiate(effect.OnUseGo, transform);
                    Destroy(e, 1f);

                    break;
                // Changes the serialized base hp_reg directly, so HP_reg rises by the value until
                // removal subtracts it.
                case BuffTypes.LifeAura:
                    hp_reg += effect.value;

                    break;

                // Trades 10 HP_max for 10 ST_max and +0.1 damage, re-clamping HP after the max
                // shrinks.
                case BuffTypes.Blood:
                    damageMod += 0.1f;
                    mpMod += 10f;
                    hpMod -= 10f;

                    if (HP_cur > HP_max)
                        HP_cur = HP_max;

                    break;
                case BuffTypes.Usable_SummonCreatureByStat:
                    if (this is Character)
                    {
                        // Tries up to 12 random points within 0.6 units for a spot with a clear
                        // line. If none is found, the summoner's own position is used.
                        Vector2 pos = transform.position;
                        int limit = 0;
                        do
                        {
                            pos = (Vector2)transform.position + (UnityEngine.Random.insideUnitCircle * 0.6f);
                            limit++;

                            if (limit > 12)
                            {
                                pos = transform.position;
                                break;
                            }
                        } while (ctrl.ObstacleToTarget(pos, true));

                        // Spawned across the network by prefab name. Its save component is
                        // removed, so the summon is not stored.
                        var _go = PhotonNetwork.Instantiate(effect.OnUseGo.name, pos, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
                        if (_go.GetComponent<SavingObject>())
                            Destroy(_go.GetComponent<SavingObject>());

                        _go.GetComponent<Mob>().InitializeSpawnedMob(effect.time);
                        _go.GetComponent<Mob>().autoSetLvl = false;
                        _go.GetComponent<Mob>().useLevelBonuses = false;
                        // Level becomes normalLvl plus 1.5x the chosen stat, floored. Example:
                        // normalLvl 3 and Strength 5 give 10.
                        _go.GetComponent<Mob>().lvl = _go.GetComponent<Mob>().normalLvl;

                        switch (((Buff)effect).targetStat)
                        {
                            case CharacterStats.STR:
                                _go.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Strength * 1.5f);
                                break;
                            case CharacterStats.AGL:
                                _go.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Agility * 1.5f);
                                break;
                            case CharacterStats.END:
                                _go.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Endurance * 1.5f);
                                break;
                            case CharacterStats.INT:
                                _go.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Intelegence * 1.5f);
                                break;
                        }

                        // Example at level 10: HP_max x1.45, attackDamage x1.4 and Armor +10.
                        // Rewards are zeroed.
                        _go.GetComponent<Mob>().HP_max *= 1f + (0.045f * _go.GetComponent<Mob>().lvl);
                        _go.GetComponent<Mob>().attackDamage *= 1f + (0.04f * _go.GetComponent<Mob>().lvl);

                        _go.GetComponent<Mob>().mobPrice = 0;
                        _go.GetComponent<Mob>().XP_price = 0;

                        _go.GetComponent<Mob>().Armor += _go.GetComponent<Mob>().lvl;

                        // IMMORTAL sends the summon's deaths to the knockout coroutine. Removing
                        // the buff strips it again so the summon can be killed.
                        if (!_go.GetComponent<AIController>().additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
                            _go.GetComponent<AIController>().additional_behaviorsList.Add(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);

                        _go.GetComponent<AIController>().isSummoned = true;
                        _go.GetComponent<Mob>().faction = faction;

                        _go.GetComponent<Mob>().dropItems = new List<SO_Item>();
                        _go.GetComponent<Mob>().dropHeals = new List<ItemDrop>();
                        _go.GetComponent<Mob>().dropTrash = new List<SO_Item>();
                        _go.GetComponent<Mob>().dropedGo = new List<GameObject>();

                        // Human-faction summons become pets on the "Pets" layer.
                        if (faction == Faction.Human)
                        {
                            ((PlayerController)ctrl).AddPet(_go, false);
                            _go.layer = LayerMask.NameToLayer("Pets");
                        }
                    }
                    break;

                case BuffTypes.ItemEff_AddItemsPrice:
                    buff_itemsPriceMod += effect.value;
                    break;

                case BuffTypes.ItemEff_XPmod:
                    xpMod += effect.value / 100f;
                    break;

                case BuffTypes.ItemEff_AddGoldPrice:
                    coinsPrice += (int)effect.value;
                    break;

                case BuffTypes.ItemEff_Stench:
                    zombieStench = true;
                    break;

                case BuffTypes.PoisonDefence:
                    buff_poisonResist += effect.value;
                    break;

                case BuffTypes.StoneDefence:
                    buff_stoneResist += effect.value;
                    break;
            }
        }
        else
        {
            // The debuff popup sits half a unit above the creature's screen position, in a reddish
            // color.
            if(pop && CameraController.Instance && CameraController.Instance.cam)
            {
                Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position) + (Vector3.up / 2), LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Debuff)effect).debuffType.ToString()), new Color(1f, 0.1f, 0.4f), 1.2f);
            }

            switch (((Debuff)effect).debuffType)
            {
                // Poison values add up. Example: two poisons of 2 and 3 tick 5 per second.
                case DebuffTypes.Poison:
                    Debug.Log("ADD POISON: " + effect.value);

                    debuffDamage += effect.value;
                    break;

                // Sets the speed multiplier outright. Removal restores 1.
                case DebuffTypes.Slowly:
                    ctrl.speed_modSlowly = effect.value;
                    break;

                // Zeroes velocity, halts the controller, and turns on the stun animation and
                // particles.
                case DebuffTypes.Stun:
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;

                    ctrl.Staing(0f);

                    ctrl.anim.SetBool("stun", true);

                    if (stuningParticles) stuningParticles.SetActive(true);

                    break;

                // Sets hpReg_mod to minus HP_reg as it stands now, which cancels regen, and raises
                // incoming damage by the value.
                case DebuffTypes.HunterSign:
                    hpReg_mod = -HP_reg;
                    debuffGetDamageMod += effect.value;

                    break;

                // Slows to 15% speed and swaps every child sprite to DamagedMaterial.
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 0.15f;

                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    {
                        foreach (SpriteRenderer SR in GetComponentsInChildren<SpriteRenderer>())
                        {
                            SR.material = DamagedMaterial;
                        }
                    }

                    break;

                // Necromancer

                case DebuffTypes.NecroLife:
                    // Enables the on-death life drain in OnDeath_Root, adding the value to the
                    // healed pool.
                    necroLife = true;
                    necrBloodHpRes = effect.value;

                    break;

                case DebuffTypes.NecroRessurection:

                    // Only non-mobs and mobs of at most normal priority can be marked for
                    // resurrection.
                    if (!(this is Mob) || ((Mob)this).mobPriority <= Mob.MobPriority.normal)
                    {
                        necroRessurection = true;
                        hpDamagePerSecond_temp = effect.value;
                    }

                    break;

                // Seals 12 points of ST_max until removed.
                case DebuffTypes.MP_Seal:
                    mpMod -= 12;
                    break;

                case DebuffTypes.Bleeding:
                    // Deals 5% of HP_max at once through the full damage chain, then adds its
                    // value to the per-second tick.
                    SetDamage(HP_max * 0.05f);

                    debuffDamage += effect.value;
                    break;

                // Blocks both AddHP and passive regen until removed.
                case DebuffTypes.CantRegen:
                    canRegen = false;
                    break;

                case DebuffTypes.ZombieStenchDebuff:
                    // Example: value 20 lowers speed by 0.2 and defenceMod by 0.2, so incoming
                    // damage is x1.2. The visual lasts 6 s.
                    ctrl.speed_modSlowly -= effect.value / 100f;
                    defenceMod -= effect.value / 100f;

                    var inst = Instantiate(effect.OnUseGo, transform);
                    Destroy(inst, 6f);
                    break;
            }
        }

        // Every application restarts the countdown from the full time before the effect is listed.
        effect.timeReal = effect.time;

        buffsList.Add(effect);

        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }

    /// <summary>
    /// Reverses the stat change of the given effect's type, flooring some mods at 0 and re-clamping
    /// current HP or ST after a maximum shrinks. All entries of that type are then dropped.
    /// Example: removing HP_mod 20 at 120/120 HP leaves 100/100.
    /// </summary>
    public virtual void RemoveEffect(IEffect effect)
    {
        if (effect is Buff)
        {
            switch (((Buff)effect).buffType)
            {
                // Regen bonuses never go below zero on removal.
                case BuffTypes.HP_reg:
                    hpReg_mod -= effect.value;
                    if (hpReg_mod < 0)
                        hpReg_mod = 0f;
                    break;
                case BuffTypes.ST_reg:
                    stReg_mod -= effect.value;
                    if (stReg_mod < 0)
                        stReg_mod = 0f;
                    break;
                case BuffTypes.HP_mod:
                case BuffTypes.ItemEff_HPmod:
                    hpMod -= effect.value;
                    if (HP_cur > HP_max)
                        HP_cur = HP_max;
                    break;
                case BuffTypes.ST_mod:
                case BuffTypes.ItemEff_STmod:
                    mpMod -= effect.value;
                    if (ST_cur > ST_max)
                        ST_cur = ST_max;
                    break;
                // damageMod is floored at 0 after subtracting the percent value.
                case BuffTypes.damageMod:
                case BuffTypes.DamageModMulti:
                    damageMod -= effect.value / 100f;
                    if (damageMod < 0)
                        damageMod = 0f;
                    break;
                case BuffTypes.XP_mod:
                    xpMod -= effect.value;
                    break;
                // armorMod is reset to 0 rather than reduced.
                case BuffTypes.XP_And_Armor_Temp:
                    xpMod -= effect.value / 100f;
                    armorMod = 0;
                    break;
                case BuffTypes.XP_Mod_Temp:
                    damageMod -= effect.value / 100f;
                    break;

                case BuffTypes.Gold_mod:
                    getGoldModEffect -= effect.value;
                    break;

                case BuffTypes.Gold_GetMe:
                    GetGoldNow = false;
                    break;

                case BuffTypes.FullDefence:
                    maxDefence = false;
                    break;

                case BuffTypes.Control:
                    ctrl.Pets_OverlapTargets();
                    break;

                // Clears Rage and its hit counter. defenceMod and damageMod are zeroed, dropping
                // bonuses from other sources too, and ST_max gets its 15 back.
                case BuffTypes.Rage:
                    rageDamageMod = false;
                    defenceMod = 0;
                    damageMod = 0;

                    rageKilledCount = 0;

                    mpMod += 15;
                    break;

                // Clears battle madness and its counter, zeroes damageMod and debuffGetDamageMod,
                // and gives ST_max its 15 back.
                case BuffTypes.BattleMad:
                    combatMadness = false;
                    damageMod = 0;
                    debuffGetDamageMod = 0;

                    combatMadKilledCount = 0;


                    mpMod += 15;

                    break;

                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = false;
                    mpMod += 20;

                    break;

                case BuffTypes.DieExplosion:
                    explOnDie = false;
                    break;

                case BuffTypes.PoisonDamage:

                    // Strips the poison attack added when the buff was applied.
                    if (ctrl is AIController && ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    {
                        ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                    }

                    break;

                // Berserker

                case BuffTypes.GetWeapon_Torch:
                    // Restores the hand sprite, removes the torch and re-enables the light that
                    // was turned off.
                    if (this is Character)
                    {
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                        }

                        ((Character)this).RightHandSprite.color = Color.white;

                        if (_lightAlternative)
                        {
                            _lightAlternative.enabled = true;
                        }
                        else
                        {
                            _light.enabled = true;
                        }

                        torch = false;
                    }

                    break;

                case BuffTypes.Light:
                    _light.enabled = true;

                    if (_lightAlternative)
                        Destroy(_lightAlternative.gameObject);

                    break;

                case BuffTypes.ArmorDefence_Mod:
                    armorMod = 0;
                    break;

                case BuffTypes.LifeAura:
                    hp_reg -= effect.value;

                    break;

                case BuffTypes.Blood:
                    damageMod -= 0.1f;
                    mpMod -= 10f;
                    hpMod += 10f;

                    if (HP_cur > HP_max)
                        HP_cur = HP_max;

                    break;
                case BuffTypes.Usable_SummonCreatureByStat:

                    // Only active pets marked isSummoned are removed. Non-summoned pets stay.
                    if (this is Character)
                    {
                        foreach (var g in ((PlayerController)ctrl).GetPets)
                        {
                            if (g != null && g.activeInHierarchy && g.GetComponent<AIController>() && g.GetComponent<AIController>().isSummoned)
                            {
                                Debug.Log("Try kill pet: " + g.gameObject);

                                g.GetComponent<Mob>().StopAllCoroutines();
                                if (g.GetComponent<AIController>().additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
                                    g.GetComponent<AIController>().additional_behaviorsList.Remove(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);
                                g.GetComponent<Creature>().alive = true;
                                g.GetComponent<Creature>().Immortal = false;
                                // The pet is first made killable: IMMORTAL is stripped, alive
                                // forced true and Immortal cleared. It then takes twice its base
                                // hpMax with every defence skipped, so the normal death path runs.
                                // OnDie is called only if it somehow survived, and the object is
                                // destroyed either way.
                                g.GetComponent<Creature>().SetDamage(g.GetComponent<Creature>().hpMax * 2f, 0f, true, ignoreShield: true, ignoreDefence: true);
                                if (g.GetComponent<Creature>().alive)
                                {
                                    g.GetComponent<Creature>().OnDie();
                                }

                                if (g != null)
                                {
                                    Debug.Log("Pet is alive? " + g.gameObject);
                                    Debug.Log("Pet is alive: " + g.GetComponent<Creature>().alive);

                                    Destroy(g.gameObject);
                                }
                            }
                        }
                    }

                    break;

                case BuffTypes.ItemEff_AddItemsPrice:
                    buff_itemsPriceMod -= effect.value;
                    break;

                case BuffTypes.ItemEff_XPmod:
                    xpMod -= effect.value / 100f;
                    break;

                case BuffTypes.ItemEff_AddGoldPrice:
                    coinsPrice -= (int)effect.value;
                    break;

                case BuffTypes.ItemEff_Stench:
                    zombieStench = false;
                    break;

                case BuffTypes.PoisonDefence:
                    buff_poisonResist -= effect.value;
                    break;

                case BuffTypes.StoneDefence:
                    buff_stoneResist -= effect.value;
                    break;
            }
        }
        else
        {
            // Undoes debuff stat changes. Poison and bleeding subtract their value from the shared
            // tick total, floored at 0.
            switch (((Debuff)effect).debuffType)
            {
                case DebuffTypes.Poison:
                case DebuffTypes.Bleeding:
                    debuffDamage -= effect.value;
                    if (debuffDamage < 0)
                        debuffDamage = 0;
                    break;

                case DebuffTypes.Slowly:
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 1;

                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    {
                        foreach (SpriteRenderer SR in GetComponentsInChildren<SpriteRenderer>())
                        {
                            SR.material = NormalMaterial;
                        }
                    }

                    break;

                // Releases the halt and hides the stun visuals.
                case DebuffTypes.Stun:
                    ctrl.Staing(1f);
                    if (stuningParticles) stuningParticles.SetActive(false);

                    ctrl.anim.SetBool("stun", false);

                    break;

                // Regen and incoming-damage bonuses are zeroed, not reduced by the value.
                case DebuffTypes.HunterSign:
                    hpReg_mod = 0;
                    debuffGetDamageMod = 0;
                    break;

                // Necromancer

                case DebuffTypes.NecroLife:
                    necroLife = false;
                    necrBloodHpRes = 0;
                    break;

                case DebuffTypes.NecroRessurection:
                    necroRessurection = false;
                    hpDamagePerSecond_temp = 0;
                    break;

                case DebuffTypes.MP_Seal:
                    mpMod += 12;
                    break;

                case DebuffTypes.CantRegen:
                    canRegen = true;
                    break;

                // Returns the speed and defence the debuff took.
                case DebuffTypes.ZombieStenchDebuff:
                    ctrl.speed_modSlowly += effect.value / 100f;
                    defenceMod += effect.value / 100f;
                    break;
            }
        }

        // Drops every entry of the same type, even duplicates. The UI refresh follows.
        RemoveEffectType(effect);

        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();

            PIM.UpdateBarsSize();
        }
    }

    /// <summary>
    /// Walks backwards so that removing entries does not shift the indices still to be visited.
    /// </summary>
    private void RemoveEffectType(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            for (int i = buffsList.Count - 1; i >= 0; i--)
            {
                if (buffsList[i] is Buff && effect is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType)
                {
                    buffsList.RemoveAt(i);
                }
                else if (buffsList[i] is Debuff && effect is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType)
                {
                    buffsList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Reset by type, without an instance. Poison and bleeding zero the whole tick total, and the
    /// zombie stench resets speed to 1 and defenceMod to 0. Only the last matching entry is
    /// removed. PIM must be set for Characters.
    /// </summary>
    public void RemoveEffect(DebuffTypes debuffType)
    {
        switch (debuffType)
        {
            case DebuffTypes.Poison:
            case DebuffTypes.Bleeding:
                debuffDamage = 0;
                break;

            case DebuffTypes.Slowly:
            case DebuffTypes.Pertification:
                ctrl.speed_modSlowly = 1;

                if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                {
                    foreach (SpriteRenderer SR in GetComponentsInChildren<SpriteRenderer>())
                    {
                        SR.material = NormalMaterial;
                    }
                }

                break;

            case DebuffTypes.Stun:
                ctrl.Staing(1f);
                if (stuningParticles) stuningParticles.SetActive(false);

                ctrl.anim.SetBool("stun", false);

                break;

            case DebuffTypes.HunterSign:
                hpReg_mod = 0;
                debuffGetDamageMod = 0;
                break;

            // Necromancer

            case DebuffTypes.NecroLife:
                necroLife = false;
                necrBloodHpRes = 0;
                break;

            case DebuffTypes.NecroRessurection:
                necroRessurection = false;
                hpDamagePerSecond_temp = 0;
                break;

            case DebuffTypes.MP_Seal:
                mpMod += 12;
                break;

            case DebuffTypes.CantRegen:
                canRegen = true;
                break;

            case DebuffTypes.ZombieStenchDebuff:
                ctrl.speed_modSlowly = 1;
                defenceMod = 0;
                break;
        }

        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == debuffType)
            {
                buffsList.RemoveAt(i);
                break;
            }
        }

        if (this is Character)
            PIM.UpdateBuffsList();
    }

    /// <summary>
    /// Buff reset by type: accumulators are zeroed rather than reduced, and only the last matching
    /// entry is removed.
    /// </summary>
    public void RemoveEffect(BuffTypes buffType)
    {
        Debug.Log("Removing effect by type..");

        switch (buffType)
        {
            case BuffTypes.HP_reg:
                hpReg_mod = 0;
                break;
            case BuffTypes.ST_reg:
                stReg_mod = 0;
                break;
            case BuffTypes.HP_mod:
            case BuffTypes.ItemEff_HPmod:
                hpMod = 0;
                if (HP_cur > HP_max)
                    HP_cur = HP_max;
                break;
            case BuffTypes.ST_mod:
            case BuffTypes.ItemEff_STmod:
                mpMod = 0;
                if (ST_cur > ST_max)
                    ST_cur = ST_max;
                break;
            case BuffTypes.damageMod:
                damageMod = 0;
                break;

            case BuffTypes.FullDefence:
                maxDefence = false;
                break;
             
            case BuffTypes.XP_mod:
            case BuffTypes.XP_Mod_Temp:
                xpMod = 0;
                break;

            case BuffTypes.XP_And_Armor_Temp:
                xpMod = 0;
                armorMod = 0;
                break;

            case BuffTypes.Gold_mod:
                getGoldModEffect = 0;
                break;

            case BuffTypes.Gold_GetMe:
                GetGoldNow = false;
                break;

            case BuffTypes.DieExplosion:
                explOnDie = false;
                break;

            case BuffTypes.PoisonDamage:

                if (ctrl is AIController && ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                {
                    ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                }

                break;

            // Berserker

            case BuffTypes.GetWeapon_Torch:
                if (this is Character)
                {
                    if (((Character)this).RightHandSprite.transform.childCount > 0)
                    {
                        for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                    }

                    ((Character)this).RightHandSprite.color = Color.white;

                    if (_lightAlternative)
                    {
                        _lightAlternative.enabled = true;
                    }
                    else
                    {
                        _light.enabled = true;
                    }

                    torch = false;
                }

                break;

            case BuffTypes.Light:
                _light.enabled = true;

                if (_lightAlternative)
                    Destroy(_lightAlternative.gameObject);

                break;

            case BuffTypes.ArmorDefence_Mod:
                armorMod = 0;
                break;
        }

        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == buffType)
            {
                buffsList.RemoveAt(i);
                break;
            }
        }

        if (this is Character)
            PIM.UpdateBuffsList();
    }

    /// <summary>
    /// Elementals are immune. The meter fills only while no poison is ticking, gaining value/time
    /// per call. Example: value 6 and time 3 add 2, so five calls fill a meter of 10.
    /// </summary>
    public void AddPoison(Debuff poison)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.elemental)
            return;

        if (debuffDamage == 0)
        {
            PoisonCur += poison.value / poison.time;

            float _poisMax = PoisonMaxFull;
            // A full meter applies the poison and resets to 0. Everything except a mutant gets the
            // "poisoned" popup, larger for Characters.
            if (PoisonCur >= _poisMax)
            {
                AddEffect(poison);
                PoisonCur = 0;

                if(!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.mutant)
                {
                    if (CameraController.Instance && CameraController.Instance.cam)
                        Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("PoisonedCaps"), Color.red, (this is Character) ? 2 : 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// Elementals are immune, and the meter does not fill while already petrified.
    /// </summary>
    public void AddPetrification(Debuff effect)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.elemental)
            return;

        if (!BuffsContains(effect))
        {
            PertificationCur += effect.value;

            float _pertMax = PertificationMaxFull;
            // A full meter applies the debuff and deals a third of current HP. Shield is skipped,
            // defence is not. Example: 60 HP gives 20 before armor. The meter then resets.
            if (PertificationCur >= _pertMax)
            {
                AddEffect(effect);
                SetDamage(HP_cur * 0.33334f, notPlayerDamage: true, ignoreShield: true);
                PertificationCur = 0;

                if (CameraController.Instance && CameraController.Instance.cam)
                    Popup.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("PertificationCaps"), Color.red, (this is Character) ? 2 : 1.0f);
            }
        }
    }

    /// <summary>
    /// Lasts immortalCD for Characters and half of it for others (0.2 becomes 0.1). It does nothing
    /// if already immortal.
    /// </summary>
    public IEnumerator ImmortalCoroutine()
    {
        if (!Immortal)
        {
            Immortal = true;
            yield return new WaitForSeconds(this.immortalCD / (this is Character ? 1 : 2));
            Immortal = false;
        }
    }

    /// <summary>
    /// Runs the Body, Head and Shield effect lists in order, each able to change damage. Source is
    /// exposed as a Controller and written back only when it was a Controller.
    /// </summary>
    public void ArmorEffect_CheckEffects(ref UnityEngine.Object source, ref float damage)
    {
        if (this is Character)
        {
            Controller _source = null;
            if (source is Controller)
                _source = ((Controller)source);

            if (((Character)this).Body && ((Character)this).Body.effects != null)
                ArmorEffect_CheckEffects(((Character)this).Body.effects, ref _source, ref damage);

            if (((Character)this).Head && ((Character)this).Head.effects != null)
                ArmorEffect_CheckEffects(((Character)this).Head.effects, ref _source, ref damage);

            if (((Character)this).Shield && ((Character)this).Shield.effects != null)
                ArmorEffect_CheckEffects(((Character)this).Shield.effects, ref _source, ref damage);

            if (source is Controller)
                source = _source;
        }
    }

    /// <summary>
    /// Effects run in list order on the damage so far. The class defences of x0.8 stack: two
    /// undead-defence pieces give 0.64.
    /// </summary>
    public void ArmorEffect_CheckEffects(List<ItemEffectArmor> effects, ref Controller source, ref float damage)
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                switch (effects[i].effect)
                {
                    // Reflects 15% of the current damage to the attacker, flagged notPlayerDamage.
                    case ArmorEffect.mirror:
                        if (source)
                            source._creature.SetDamage(damage * 0.15f, notPlayerDamage: true);

                        break;
                    // 5% chance to stun the attacker.
                    case ArmorEffect.stoneForce:
                        if (source && UnityEngine.Random.value < 0.05f)
                            source._creature.AddEffect(stuning);

                        break;
                    // Any positive hit restores 0.5 to 2 stamina.
                    case ArmorEffect.asceticism:
                        if (damage > 0)
                            ST_cur += UnityEngine.Random.Range(0.5f, 2f);

                        break;

                    case ArmorEffect.defence_undead:
                        if (source && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.undead)
                            damage *= 0.8f;

                        break;

                    case ArmorEffect.defence_demons:
                        if (source && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.demon)
                            damage *= 0.8f;

                        break;

                    case ArmorEffect.defence_animals:

                        if (source && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.animal)
                            damage *= 0.8f;

                        break;

                    case ArmorEffect.defence_humanoid:
                        if (source && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.humanoid)
                            damage *= 0.8f;

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Searches Body, Head and Shield, skipping the slot named by type. _none skips nothing.
    /// Non-Characters always get false.
    /// </summary>
    public bool ArmorEffect_Contains(ItemEffectArmor effect, EquipmentTypes type = EquipmentTypes._none)
    {
        if (this is Character)
        {
            if (type != EquipmentTypes.Body && ((Character)this).Body && ((Character)this).Body.effects != null && ArmorEffect_Contains(((Character)this).Body.effects, effect))
            {
                Debug.Log("ArmorContains : BODY");
                return true;
            }

            if (type != EquipmentTypes.Head && ((Character)this).Head && ((Character)this).Head.effects != null && ArmorEffect_Contains(((Character)this).Head.effects, effect))
            {
                Debug.Log("ArmorContains : HEAD");
                return true;
            }

            if (type != EquipmentTypes.Shield && ((Character)this).Shield && ((Character)this).Shield.effects != null && ArmorEffect_Contains(((Character)this).Shield.effects, effect))
            {
                Debug.Log("ArmorContains : SHIELD");
                return true;
            }

        }

        return false;
    }

    /// <summary>
    /// Same slot search for a bare effect kind.
    /// </summary>
    public bool ArmorEffect_Contains(ArmorEffect effect, EquipmentTypes type = EquipmentTypes._none)
    {
        if (this is Character)
        {
            if (type != EquipmentTypes.Body && ((Character)this).Body && ((Character)this).Body.effects != null && ArmorEffect_Contains(((Character)this).Body.effects, effect))
            {
                Debug.Log("ArmorContains : BODY");
                return true;
            }

            if (type != EquipmentTypes.Head && ((Character)this).Head && ((Character)this).Head.effects != null && ArmorEffect_Contains(((Character)this).Head.effects, effect))
            {
                Debug.Log("ArmorContains : HEAD");
                return true;
            }

            if (type != EquipmentTypes.Shield && ((Character)this).Shield && ((Character)this).Shield.effects != null && ArmorEffect_Contains(((Character)this).Shield.effects, effect))
            {
                Debug.Log("ArmorContains : SHIELD");
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Searches only the main Weapon's effect list. The slot argument is not read.
    /// </summary>
    public bool WeaponEffect_Contains(WeaponEffects effect, EquipmentSlots slot)
    {
        if (this is Character)
        {
            if (((Character)this).Weapon && ((Character)this).Weapon.effects != null && WeaponEffects_Contains(((Character)this).Weapon.effects, effect))
            {
                Debug.Log("WEAPON EFFECT : " + effect.ToString() + " is contains");
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For the Shield slot it searches the main Weapon's buff effects. For the Weapon slot it
    /// searches ShieldWeapon or, when that is not equipped, the Shield's weapon effects. Matching
    /// is by buff type.
    /// </summary>
    public bool WeaponEffect_Contains(Buff effect, EquipmentSlots slot)
    {
        if (this is Character)
        {
            if (slot == EquipmentSlots.Shield && ((Character)this).Weapon && ((Character)this).Weapon.effects != null)
            {
                foreach (var eft in ((Character)this).Weapon.effects)
                {
                    if (eft.effectBuff != null && eft.effectBuff.buffType == effect.buffType)
                        return true;
                }
            }
            else if (slot == EquipmentSlots.Weapon && ((Character)this).ShieldWeapon && ((Character)this).ShieldWeapon.effects != null)
            {
                foreach (var eft in ((Character)this).ShieldWeapon.effects)
                {
                    if (eft.effectBuff != null && eft.effectBuff.buffType == effect.buffType)
                        return true;
                }
            }
            else if (slot == EquipmentSlots.Weapon && ((Character)this).Shield && ((Character)this).Shield.effectsWeapon != null)
            {
                foreach (var eft in ((Character)this).Shield.effectsWeapon)
                {
                    if (eft.effectBuff != null && eft.effectBuff.buffType == effect.buffType)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Kinds must match. For _addEffect the attached buff must also be the same reference.
    /// </summary>
    public bool ArmorEffect_Contains(List<ItemEffectArmor> effects, ItemEffectArmor ef)
    {
        if (effects != null && effects.Count > 0)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                Debug.Log($"{i} effect: {ef.ToString()}, target: {effects[i].ToString()}");

                if (effects[i].effect == ef.effect)
                {
                    if (ef.effect != ArmorEffect._addEffect || (ef.effect == ArmorEffect._addEffect && effects[i].effectBuff == ef.effectBuff))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Matching by kind alone. Asking for _addEffect logs a warning first.
    /// </summary>
    public bool ArmorEffect_Contains(List<ItemEffectArmor> effects, ArmorEffect ef)
    {
        if (ef == ArmorEffect._addEffect)
            Debug.LogWarning("HOW CAN I GET ADD EFFECT BUFF on armor???");

        if (effects != null && effects.Count > 0)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                Debug.Log($"{i} effect: {ef.ToString()}, target: {effects[i].ToString()}");

                if (effects[i].effect == ef)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A null list gives false.
    /// </summary>
    public static bool WeaponEffects_Contains(List<ItemEffectWeapon> effects, WeaponEffects eff)
    {
        if(effects != null)
        {
            for(int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effect == eff)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// _none means no slot is excluded in the ArmorEffect_Contains searches.
    /// </summary>
    public enum EquipmentTypes { _none, Body, Head, Shield, Weapon }

    /// <summary>
    /// A new fire effect cancels the remaining ticks of the previous one instead of stacking.
    /// </summary>
    void WeaponEffect_FireDamage(float damage, float count)
    {
        if (tempFireCoroutine != null)
            StopCoroutine(tempFireCoroutine);

        tempFireCoroutine = WE_FireCoroutine(damage, count);
        StartCoroutine(tempFireCoroutine);
    }

    /// <summary>
    /// One tick every 0.5 s. Example: damage 3 and count 4 deal 3 four times over 2 s. The
    /// Transform source is not a MonoBehaviour, so the direction bonuses never apply.
    /// </summary>
    IEnumerator WE_FireCoroutine(float damage, float count)
    {
        while (count > 0)
        {
            yield return new WaitForSeconds(0.5f);

            SetDamage(damage, notPlayerDamage: true, source: transform);

            count--;
        }

        tempFireCoroutine = null;
    }

    /// <summary>
    /// Builds a 3-second poison worth the hit damage. Through AddPoison it adds damage/3 to the
    /// meter.
    /// </summary>
    void WeaponEffect_PoisonDamage(float damage, Sprite icon)
    {
        Debuff d = ScriptableObject.CreateInstance<Debuff>();
        d.debuffType = DebuffTypes.Poison;
        d.time = 3f;
        d.timeReal = 3;
        d.value = damage;

        AddPoison(d);
    }

    /// <summary>
    /// x1.3 only when this creature is an undead mob.
    /// </summary>
    void WeaponEffect_UndeadDamage(ref float damage)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.undead)
            damage *= 1.3f;
    }

    /// <summary>
    /// x1.3 only when this creature is a demon mob.
    /// </summary>
    void WeaponEffect_DemonDamage(ref float damage)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.demon)
            damage *= 1.3f;
    }

    /// <summary>
    /// x1.3 only when this creature is a boss.
    /// </summary>
    void WeaponEffect_BossDamage(ref float damage)
    {
        if (this is Mob && ((Mob)this).mobPriority == Mob.MobPriority.boss)
            damage *= 1.3f;
    }

    /// <summary>
    /// At or below 15% of HP_max there is a 30% chance to set damage to current HP and skip
    /// shields. Later stages in SetDamage can still scale it.
    /// </summary>
    void WeaponEffect_Reaper(ref float damage, ref bool ignoreShields)
    {
        if (HP_cur <= HP_max * 0.15f && UnityEngine.Random.value < 0.3f)
        {
            damage = HP_cur;
            ignoreShields = true;
        }
    }
}
