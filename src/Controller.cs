/*
 * Drives a creature's movement, targeting and the attacks and skills of the warrior, archer,
 * wizard, hunter, berserker and necromancer classes, for player characters and for the AI mobs and
 * bosses that derive from it. Callers start actions through entry points such as Attack, Block,
 * ArchSpecial, HunterSpecial or WizSpecial, which mostly set per-attack modifier fields and
 * animation triggers. The hit methods (AttackEvent, ArchEvent, WizEvent, ExplosionEvent,
 * HunterAttack and others) later read those fields, find targets with Physics2D overlaps or
 * raycasts, and apply damage, effects and pushes. Skill levels are read from FileBasedPrefs on the
 * owning client and reach remote copies through a Photon RPC, and almost every formula scales with
 * them. Shared state includes staing (0 freezes movement, rotation and new attacks), speed_mod,
 * stealth, the attack modifiers, and the lists of summons and pets that this object owns and
 * destroys with itself.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MoreMountains.NiceVibrations;
using Pathfinding;
using SmartLocalization;

/// <summary>
/// Base class shared by PlayerController, AIController and BossAI. This code tells them apart with
/// type checks such as "this is AIController" rather than with overrides, so a change to one branch
/// can affect only that kind of controller. Most members are public so that input, AI and other
/// creatures can reach them.
/// </summary>
public class Controller : MonoBehaviourPun
{
    /// <summary>
    /// staing multiplies movement velocity and rotation speed, and AttackRPC only starts an attack
    /// while it is above 0, so Staing(0f) or HUNTER_MultiArch freeze the creature completely.
    /// speed_mod (stealth and skill slowdowns) and speed_modSlowly are separate factors that both
    /// multiply velocity in Move. speed_move is scaled by 0.725 in Awake, so the default 8 becomes
    /// 5.8.
    /// </summary>
    public float staing = 1f, speed_mod = 1f, speed_modSlowly = 1f, speed_move = 8f, speed_rotate = 10f, attackRotateRange = 2f, animSpeed = 1f;
    protected Rigidbody2D rigid;
    /// <summary>
    /// Number of arrows ArchEvent fires in one shot. AttackRPC resets it to 1 on every attack, and
    /// only case 11 raises it, to 3, 5 or 7. ArchEvent has spawn patterns for 1, 3, 5 and 7 only.
    /// </summary>
    protected int multiArch = 1;
    /// <summary>
    /// Time.time before which AttackRPC refuses new attacks. It is set to Time.time plus the
    /// creature's attackCD after every accepted index, including strength attacks that were refused
    /// for lack of stamina.
    /// </summary>
    public float nextAttack = 0f;
    /// <summary>
    /// Necromancer summons created by Necr_SpawnPet. They are kept across scene loads, repositioned
    /// by SetSpawnedMobsPositions, pruned by UpdateSpawnedMobsList and destroyed in OnDestroy.
    /// </summary>
    protected List<GameObject> SpawnedMobs = new List<GameObject>();
    /// <summary>
    /// Other companions, handled alongside SpawnedMobs by the heal, effect, retarget, reposition
    /// and cleanup helpers, and exposed through GetPets.
    /// </summary>
    protected List<GameObject> Pets = new List<GameObject>();
    /// <summary>
    /// Alternates on each dead-explosion cast in WizEvent. True turns nearby blood pools poisonous,
    /// false clears the poison, and the first cast poisons.
    /// </summary>
    private bool wizPoison = true;
    /// <summary>
    /// Cached in OnEnable; AttackRPC returns early while it is still null.
    /// </summary>
    public Animator anim { get; private set; }

    /// <summary>
    /// Layer 25 as a mask. ObstacleToTarget adds it to obstaclesLayer when checkOnlyView is true,
    /// so these objects block line of sight for creatures but not the checks that pass false.
    /// </summary>
    public LayerMask destrObstaclesLayer = 1 << 25;

    /// <summary>
    /// Current Rigidbody2D velocity: its magnitude is the speed and it is zero while standing.
    /// rigid is only assigned in OnEnable.
    /// </summary>
    public Vector2 Direction
    {
        get
        {
            return rigid.velocity;
        }
    }

    public List<GameObject> GetPets
    {
        get { return Pets; }
    }

    /// <summary>
    /// True when this instance owns the creature: for every instance offline when a GameManager
    /// exists, and online only for the PhotonView owner (see Awake). UpdateTick, ArchEvent,
    /// HUNTER_MultiArch, ThrowKnives and WizEvent return at once on instances that are not
    /// controlled, so projectiles from those methods are spawned by one client per shot.
    /// </summary>
    public bool controlled { get; private set; }

    /// <summary>
    /// Stats component on the same object, cached in OnEnable. Nearly every formula reads Damage,
    /// ST_cur, attackSTPrice and faction from it.
    /// </summary>
    public Creature _creature;
    /// <summary>
    /// Creature currently locked and highlighted by a Player-tagged controller. SetTarget and
    /// UpdTarget switch the Mob highlight off on the old one before changing or clearing it.
    /// </summary>
    public Creature playerTarget;

    public int curSkillLvl_Spd, curSkillLvl_Str, curSkillLvl_Spec;
    /// <summary>
    /// When customSkill_Spec is set on a PlayerController, ArchSpecial uses its enumIndex as the
    /// archer special, and ChangeAlpha takes the stealth level from half of the attribute named by
    /// customSkill_Spec_stat instead of archSpec1.
    /// </summary>
    public SO_Skill customSkill_Spd, customSkill_Str, customSkill_Spec;
    public CharacterStats customSkill_Spd_stat, customSkill_Str_stat, customSkill_Spec_stat;

    [Header("Warrior")]
    public WarriorSkillsSpeed warriorSkill_Speed;
    public WarriorSkillsStrength warriorSkill_Strength;
    public WarriorSkillsSpecial warriorSkill_Special;
    /// <summary>
    /// Buffs that Block adds on press according to warriorSkill_Special: shield_Mirror for
    /// spec1_block, shield_PushOnDamage for spec2_getPain and shield_UndeadStun for
    /// spec3_hollowBlock.
    /// </summary>
    public Buff shield_Mirror, shield_DamageMod, shield_UndeadStun, shield_PushOnDamage;
    /// <summary>
    /// Template copied for the warrior spd3_Blood bleed in AttackEvent. Each copy gets its value
    /// set to a quarter of the attacker's Damage, and the template itself is not modified.
    /// </summary>
    public Debuff BloodDebuff;

    [Header("Archer")]
    public ArcherSkillsSpeed archerSkill_Speed;
    public ArcherSkillsStrength archerSkill_Strength;
    public ArcherSkillsSpecial archerSkill_Special;
    /// <summary>
    /// Projectile prefabs. arrowGoKnive serves both the hunter knives and the warrior shield throw,
    /// and arrowGoSlowly serves the hunter huntArchStun shot. When photonArrowSpawn is set they are
    /// spawned by prefab name through PhotonNetwork.Instantiate.
    /// </summary>
    public GameObject arrowGo, arrowGoKnive, arrowGoSlowly;
    public GameObject rollParticles;
    /// <summary>
    /// Base radius for ExplosionEvent. The archer blast uses explRadius × (1 + 0.05 × archSpec2),
    /// e.g. 1.5 × 1.5 = 2.25 at level 10. The warrior blast uses a fixed explRadius × 1.5.
    /// </summary>
    public float explRadius = 1.5f;

    [Header("Wizard")]
    public WizardSkillsSpeed wizardSkill_Speed;
    public WizardSkillsStrength wizardSkill_Strength;
    public WizardSkillsSpecial wizardSkill_Special;
    /// <summary>
    /// fireball, lightball and lightsword are fired as projectiles, and healParticles and fireExpl
    /// are short-lived effects. darkFlame and wizShield are existing objects switched with
    /// SetActive rather than spawned.
    /// </summary>
    public GameObject fireball, lightball, lightsword, darkFlame, healParticles, fireExpl, wizShield;
    public GameObject controlParticles;
    /// <summary>
    /// Mob currently under the wizard's control spell. A new successful cast releases it with
    /// ControllOff before taking the next one.
    /// </summary>
    public AIController controlledMob;
    public Sprite ctrl_icon;
    /// <summary>
    /// Buff shown on the caster while a mob is controlled. WizEvent writes the control duration, 8
    /// + wizStrAtck1 seconds, into its time and timeReal before adding it.
    /// </summary>
    public Buff ctrl_effect;

    [Header("Hunter")]
    public HunterSkillsSpeed hunterSkill_Speed;
    public HunterSkillsStrength hunterSkill_Strength;
    public HunterSkillsSpecial hunterSkill_Special;
    public GameObject hunterSignParticles;
    /// <summary>
    /// Template for the hunter mark. HunterSign applies a tuned copy of it, while the berserker
    /// bersAtckDefence hit in AttackEvent applies it as it is.
    /// </summary>
    public Debuff hunterSignDebuff;

    [Header("Berserker")]
    public BerserkerSkillsSpeed bersSkill_Speed;
    public BerserkerSkillsStrength bersSkill_Strength;
    public BerserkerSkillsSpecial bersSkill_Special;
    /// <summary>
    /// Buff templates for the berserker special. BersSpec builds a new Buff from one of them and
    /// lengthens and strengthens that copy by skill level.
    /// </summary>
    public Buff BersRage, BersCombatMad, BersVampHP;

    [Header("Necromancer")]
    public NecromSkillSpeed NecroSPD;
    public NecromSkillStrength NecroSTR;
    public NecromSkillSpecial NecroSPEC;
    /// <summary>
    /// Dark sphere prefabs chosen by the necrSpAtck1 tier: index 0 below level 10, 1 from 10 and 2
    /// from 20.
    /// </summary>
    public GameObject[] necroArrows;
    public GameObject necroFire, necroSoul;
    /// <summary>
    /// Rune prefabs for the three necromancer strength skills. Necr_CreateRune keeps only one rune
    /// alive at a time.
    /// </summary>
    public GameObject necroRune_Spawner, necroRune_Blood, necroRune_Ressurection;
    /// <summary>
    /// Debuff copied onto the necromancer when a rune is placed, with its time set to that rune's
    /// lifetime.
    /// </summary>
    public Debuff mp_seal;
    /// <summary>
    /// Summon prefabs by tier. Necr_SpawnPet indexes Skeletons and Zombies up to 3 and
    /// SkeletonArchers up to 2, so these arrays need at least 4, 3 and 4 entries. Each prefab needs
    /// Creature and AIController components.
    /// </summary>
    public GameObject[] Skeletons;
    public GameObject[] SkeletonArchers;
    public GameObject[] Zombies;

    [Header("Other")]
    public bool stealth;
    /// <summary>
    /// Walls that block both sight and movement. ObstacleToTarget, both rolls and the
    /// spawn-position searches test against it.
    /// </summary>
    public LayerMask obstaclesLayer;
    public GameObject ExplClouds;
    public GameObject RollClouds;
    /// <summary>
    /// AttackDebuff is the melee poison or debuff applied by AI mobs with the matching behaviours.
    /// SlowlyDebuff is the berserker bersAtckStun slow, whose chance slowlyChance is set in
    /// AttackRPC case 36.
    /// </summary>
    public Debuff AttackDebuff, SlowlyDebuff;
    /// <summary>
    /// Chances in the 0 to 1 range, filled by AttackRPC cases 36 and 37 and rolled once per target
    /// in AttackEvent. For example, bersSpAtck1 = 10 with enough stamina gives 0.15 + 0.3 = 0.45.
    /// </summary>
    protected float slowlyChance, defenceDebuffChance;
    protected bool roll;
    /// <summary>
    /// Per-attack modifiers that AttackRPC resets to 1 before each attack and the chosen case then
    /// adjusts. The hit methods read them afterwards, so they always describe the most recently
    /// started attack.
    /// </summary>
    protected float attackDamageMod = 1f, attackStunningMod = 1f, rangeMod = 1f, attackDistanceMod = 1f;
    /// <summary>
    /// Passed to arrows as their stealth multiplier. AttackRPC case 13 sets it to 2 and ArchEvent
    /// adds archStrAtck2 / 2 to it. It is not part of the reset block in AttackRPC, so a value set
    /// by one shot stays in effect for the following ones.
    /// </summary>
    private float stealthDamageMod = 1f;
    /// <summary>
    /// Number of targets an arrow passes through. It is reset to 1 each attack; case 14 sets it to
    /// 2, and the pierce skill in ArchEvent adds (int)(archStrAtck3 / 2).
    /// </summary>
    private int arrowThroughs = 1;
    protected float attackSpeedMod = 1f;
    /// <summary>
    /// Move sets this back to true on every call, except that a warrior holding block with
    /// spec2_getPain turns it off, which makes Rotate ignore input.
    /// </summary>
    private bool canRotate = true;

    /// <summary>
    /// Global switch. When true, every projectile spawn in this class goes through
    /// PhotonNetwork.Instantiate by prefab name; otherwise a local Instantiate is used.
    /// </summary>
    public static bool photonArrowSpawn;

    /// <summary>
    /// Skill levels per class and per slot. They are read from FileBasedPrefs by LoadPrefs for the
    /// local player, or unpacked by LoadPlayerPrefs_RPC on remote copies. They default to 1 and
    /// feed the linear formulas throughout the class, e.g. a damage factor of 1 + 0.03 ×
    /// warSpAtck1.
    /// </summary>
    [SerializeField] private float warSpAtck1 = 1f, warSpAtck2 = 1f, warSpAtck3 = 1f, warStrAtck1 = 1f, warStrAtck2 = 1f, warStrAtck3 = 1f, warSpec3 = 1f;
    [SerializeField] private float archSpAtck1 = 1f, archSpAtck2 = 1f, archSpAtck3 = 1f, archStrAtck1 = 1f, archStrAtck2 = 1f, archStrAtck3 = 1f, archSpec1 = 1f, archSpec2 = 1f, archSpec3 = 1f;
    [SerializeField] private float wizSpAtck1 = 1f, wizSpAtck2 = 1f, wizSpAtck3 = 1f, wizStrAtck1 = 1f, wizStrAtck2 = 1f, wizStrAtck3 = 1f, wizSpec1 = 1f, wizSpec2 = 1f;
    [SerializeField] private float huntSpAtck1 = 1f, huntSpAtck2 = 1f, huntSpAtck3 = 1f, huntStrAtck1 = 1f, huntStrAtck2 = 1f, huntStrAtck3 = 1f, huntSpec1 = 1f, huntSpec2 = 1f, huntSpec3 = 1f;
    [SerializeField] private float bersSpAtck1 = 1f, bersSpAtck2 = 1f, bersSpAtck3 = 1f, bersStrAtck1 = 1f, bersStrAtck2 = 1f, bersStrAtck3 = 1f, bersSpec1 = 1f, bersSpec2 = 1f, bersSpec3 = 1f;
    [SerializeField] private float necrSpAtck1 = 1f, necrSpAtck2 = 1f, necrSpAtck3 = 1f, necrStrAtck1 = 1f, necrStrAtck2 = 1f, necrStrAtck3 = 1f, necrSpec1 = 1f, necrSpec2 = 1f, necrSpec3 = 1f;

    /// <summary>
    /// Decides ownership before anything else runs. Online, only the PhotonView owner is
    /// controlled; offline, every instance is; without a GameManager, none is.
    /// </summary>
    protected void Awake()
    {
        if (GameManager.Instance)
        {
            controlled = !GameManager.Instance.isConnected || (photonView && photonView.IsMine);
        }
        else
        {
            controlled = false;
        }

        // Only the local player's own character loads its saved skill levels. Copies of other
        // players wait for LoadPlayerPrefs_RPC.
        if (this is PlayerController)
        {
            if (controlled)
            {
                LoadPrefs();
                // The owner sends its own skill levels to the copies of its character.
                if (GameManager.Instance.isConnected)
                    photonView.RPC("LoadPlayerPrefs_RPC", RpcTarget.AllBuffered, GetPlayerPrefsForRPC());
            }
        }

        // Applied once per Awake, so the inspector value 8 becomes 5.8; Move uses this scaled
        // value.
        speed_move *= 0.725f;
    }

    /// <summary>
    /// Hands ownership over or takes it back. The owner-only methods check controlled on every
    /// call, so the change takes effect immediately.
    /// </summary>
    public void ChangeControlled(bool value)
    {
        controlled = value;
    }

    /// <summary>
    /// Caches components each time the object is enabled, which happens after Awake. rigid, anim,
    /// _creature and myTransform are assigned only here, so the methods that use them need the
    /// object to have been enabled once.
    /// </summary>
    public void OnEnable()
    {
        rigid = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        _creature = GetComponent<Creature>();
        anim.SetFloat("speed", animSpeed);
        myTransform = transform;
        anim.SetFloat("speedAttack", 1f);
    }

    /// <summary>
    /// Packs 51 saved skill levels as "n:n:…:" with a trailing colon, in exactly the order
    /// LoadPlayerPrefs_RPC reads them. Any key added, removed or moved here must be changed there
    /// too. Missing keys use the same defaults as LoadPrefs, 1 for the first skill of each branch
    /// and for skill_wizHeal.
    /// </summary>
    private string GetPlayerPrefsForRPC()
    {
        List<int> values = new List<int>();
        values.Add(FileBasedPrefs.GetInt("skill_spdAtck", 1));
        values.Add(FileBasedPrefs.GetInt("skill_spdAtckStun", 0));
        values.Add(FileBasedPrefs.GetInt("skill_spdAtckDmg", 0));
        values.Add(FileBasedPrefs.GetInt("skill_strAtck", 1));
        values.Add(FileBasedPrefs.GetInt("skill_strAtckRange", 0));
        values.Add(FileBasedPrefs.GetInt("skill_strAtck360", 0));
        values.Add(FileBasedPrefs.GetInt("blockWalkable", 0));
        values.Add(FileBasedPrefs.GetInt("skill_spdArch", 1));
        values.Add(FileBasedPrefs.GetInt("skill_spdArchSpeed", 0));
        values.Add(FileBasedPrefs.GetInt("skill_spdArchMulti", 0));
        values.Add(FileBasedPrefs.GetInt("skill_strArch", 1));
        values.Add(FileBasedPrefs.GetInt("skill_strAtckSniper", 0));
        values.Add(FileBasedPrefs.GetInt("skill_strArchThrough", 0));
        values.Add(FileBasedPrefs.GetInt("skill_spcArchHide", 1));
        values.Add(FileBasedPrefs.GetInt("skill_spcArchExpl", 0));
        values.Add(FileBasedPrefs.GetInt("skill_spcArchRoll", 0));
        values.Add(FileBasedPrefs.GetInt("skill_wizFireball", 1));
        values.Add(FileBasedPrefs.GetInt("skill_wizLightball", 0));
        values.Add(FileBasedPrefs.GetInt("skill_wizLightblade", 0));
        values.Add(FileBasedPrefs.GetInt("skill_wizControl", 1));
        values.Add(FileBasedPrefs.GetInt("skill_wizPoison", 0));
        values.Add(FileBasedPrefs.GetInt("skill_wizHeal", 1));
        values.Add(FileBasedPrefs.GetInt("skill_wizInferno", 0));
        values.Add(FileBasedPrefs.GetInt("skill_wizBlackFire", 0));
        values.Add(FileBasedPrefs.GetInt("skill_huntAtckSpd", 1));
        values.Add(FileBasedPrefs.GetInt("skill_huntAtckBlood", 0));
        values.Add(FileBasedPrefs.GetInt("skill_huntAtckRange", 0));
        values.Add(FileBasedPrefs.GetInt("skill_huntArchMain", 1));
        values.Add(FileBasedPrefs.GetInt("skill_huntArchMulti", 0));
        values.Add(FileBasedPrefs.GetInt("skill_huntArchStun", 0));
        values.Add(FileBasedPrefs.GetInt("skill_huntSpecStep", 1));
        values.Add(FileBasedPrefs.GetInt("skill_huntSpecThrow", 0));
        values.Add(FileBasedPrefs.GetInt("skill_huntSpecSign", 0));
        values.Add(FileBasedPrefs.GetInt("skill_bersAtckStun", 1));
        values.Add(FileBasedPrefs.GetInt("skill_bersAtckDefence", 0));
        values.Add(FileBasedPrefs.GetInt("skill_bersAtckBloodMP", 0));
        values.Add(FileBasedPrefs.GetInt("skill_bersStrRotate", 1));
        values.Add(FileBasedPrefs.GetInt("skill_bersStrRandom", 0));
        values.Add(FileBasedPrefs.GetInt("skill_bersStrRangeOnce", 0));
        values.Add(FileBasedPrefs.GetInt("skill_bersSpecAngry", 1));
        values.Add(FileBasedPrefs.GetInt("skill_bersSpecMad", 0));
        values.Add(FileBasedPrefs.GetInt("skill_bersSpecBloodHP", 0));
        values.Add(FileBasedPrefs.GetInt("skill_necrSpd_DarkSphere", 1));
        values.Add(FileBasedPrefs.GetInt("skill_necrSpd_Flame", 0));
        values.Add(FileBasedPrefs.GetInt("skill_necrSpd_Soul", 0));
        values.Add(FileBasedPrefs.GetInt("skill_necrStr_Spawner", 1));
        values.Add(FileBasedPrefs.GetInt("skill_necrStr_Blood", 0));
        values.Add(FileBasedPrefs.GetInt("skill_necrStr_Ress", 0));
        values.Add(FileBasedPrefs.GetInt("skill_necrSpec_Skeletons", 1));
        values.Add(FileBasedPrefs.GetInt("skill_necrSpec_Archers", 0));
        values.Add(FileBasedPrefs.GetInt("skill_necrSpec_Zombies", 0));

        StringBuilder sbValue = new StringBuilder();
        foreach (int v in values)
        {
            sbValue.Append(v.ToString());
            sbValue.Append(':');
        }

        return sbValue.ToString();
    }

    /// <summary>
    /// Runs on every copy, including the sender's own, and overwrites all 51 level fields
    /// regardless of class. Tokens that do not parse are skipped, such as the empty one after the
    /// trailing colon. If fewer than 51 numbers are parsed, every level stays as it was.
    /// </summary>
    [PunRPC]
    public void LoadPlayerPrefs_RPC(string value)
    {
        List<int> values = new List<int>();

        int lvl;
        foreach (string v in value.Split(':'))
        {
            if (int.TryParse(v, out lvl))
            {
                values.Add(lvl);
            }
        }

        if (values.Count < 51)
        {
            return;
        }

        // The order must match GetPlayerPrefsForRPC. The fifth value, skill_strAtckRange, goes to
        // warStrAtck3, and the sixth, skill_strAtck360, goes to warStrAtck2; LoadPrefs uses the
        // same mapping.
        int i = 0;
        warSpAtck1 = values[i++];
        warSpAtck2 = values[i++];
        warSpAtck3 = values[i++];
        warStrAtck1 = values[i++];
        warStrAtck3 = values[i++];
        warStrAtck2 = values[i++];
        warSpec3 = values[i++];
        archSpAtck1 = values[i++];
        archSpAtck2 = values[i++];
        archSpAtck3 = values[i++];
        archStrAtck1 = values[i++];
        archStrAtck2 = values[i++];
        archStrAtck3 = values[i++];
        archSpec1 = values[i++];
        archSpec2 = values[i++];
        archSpec3 = values[i++];
        wizSpAtck1 = values[i++];
        wizSpAtck2 = values[i++];
        wizSpAtck3 = values[i++];
        wizStrAtck1 = values[i++];
        wizStrAtck2 = values[i++];
        wizStrAtck3 = values[i++];
        wizSpec1 = values[i++];
        wizSpec2 = values[i++];
        huntSpAtck1 = values[i++];
        huntSpAtck2 = values[i++];
        huntSpAtck3 = values[i++];
        huntStrAtck1 = values[i++];
        huntStrAtck2 = values[i++];
        huntStrAtck3 = values[i++];
        huntSpec1 = values[i++];
        huntSpec2 = values[i++];
        huntSpec3 = values[i++];
        bersSpAtck1 = values[i++];
        bersSpAtck2 = values[i++];
        bersSpAtck3 = values[i++];
        bersStrAtck1 = values[i++];
        bersStrAtck2 = values[i++];
        bersStrAtck3 = values[i++];
        bersSpec1 = values[i++];
        bersSpec2 = values[i++];
        bersSpec3 = values[i++];
        necrSpAtck1 = values[i++];
        necrSpAtck2 = values[i++];
        necrSpAtck3 = values[i++];
        necrStrAtck1 = values[i++];
        necrStrAtck2 = values[i++];
        necrStrAtck3 = values[i++];
        necrSpec1 = values[i++];
        necrSpec2 = values[i++];
        necrSpec3 = values[i++];
    }

    /// <summary>
    /// Reads the saved levels of each class whose block tests this character's weapon type. bows
    /// loads the archer fields, stuffs loads the wizard and necromancer fields, and swordsF loads
    /// the warrior, hunter and berserker fields. Fields of other classes keep their inspector
    /// values.
    /// </summary>
    public void LoadPrefs()
    {
        WeaponTypes _weapon = GetComponent<Character>().weaponType;

        //Warrior
        if (_weapon == WeaponTypes.swordsF)
        {
            warSpAtck1 = FileBasedPrefs.GetInt("skill_spdAtck", 1);
            warSpAtck2 = FileBasedPrefs.GetInt("skill_spdAtckStun", 0);
            warSpAtck3 = FileBasedPrefs.GetInt("skill_spdAtckDmg", 0);
            warStrAtck1 = FileBasedPrefs.GetInt("skill_strAtck", 1);
            warStrAtck3 = FileBasedPrefs.GetInt("skill_strAtckRange", 0);
            warStrAtck2 = FileBasedPrefs.GetInt("skill_strAtck360", 0);
            warSpec3 = FileBasedPrefs.GetInt("blockWalkable", 0);
        }

        //Archer
        if (_weapon == WeaponTypes.bows)
        {
            archSpAtck1 = FileBasedPrefs.GetInt("skill_spdArch", 1);
            archSpAtck2 = FileBasedPrefs.GetInt("skill_spdArchSpeed", 0);
            archSpAtck3 = FileBasedPrefs.GetInt("skill_spdArchMulti", 0);
            archStrAtck1 = FileBasedPrefs.GetInt("skill_strArch", 1);
            archStrAtck2 = FileBasedPrefs.GetInt("skill_strAtckSniper", 0);
            archStrAtck3 = FileBasedPrefs.GetInt("skill_strArchThrough", 0);
            archSpec1 = FileBasedPrefs.GetInt("skill_spcArchHide", 1);
            archSpec2 = FileBasedPrefs.GetInt("skill_spcArchExpl", 0);
            archSpec3 = FileBasedPrefs.GetInt("skill_spcArchRoll", 0);
        }

        //Wizard
        if (_weapon == WeaponTypes.stuffs)
        {
            wizSpAtck1 = FileBasedPrefs.GetInt("skill_wizFireball", 1);
            wizSpAtck2 = FileBasedPrefs.GetInt("skill_wizLightball", 0);
            wizSpAtck3 = FileBasedPrefs.GetInt("skill_wizLightblade", 0);
            wizStrAtck1 = FileBasedPrefs.GetInt("skill_wizControl", 1);
            wizStrAtck2 = FileBasedPrefs.GetInt("skill_wizPoison", 0);
            wizStrAtck3 = FileBasedPrefs.GetInt("skill_wizHeal", 1);
            wizSpec1 = FileBasedPrefs.GetInt("skill_wizInferno", 0);
            wizSpec2 = FileBasedPrefs.GetInt("skill_wizBlackFire", 0);
        }

        //Hunter
        if (_weapon == WeaponTypes.swordsF)
        {
            huntSpAtck1 = FileBasedPrefs.GetInt("skill_huntAtckSpd", 1);
            huntSpAtck2 = FileBasedPrefs.GetInt("skill_huntAtckBlood", 0);
            huntSpAtck3 = FileBasedPrefs.GetInt("skill_huntAtckRange", 0);
            huntStrAtck1 = FileBasedPrefs.GetInt("skill_huntArchMain", 1);
            huntStrAtck2 = FileBasedPrefs.GetInt("skill_huntArchMulti", 0);
            huntStrAtck3 = FileBasedPrefs.GetInt("skill_huntArchStun", 0);
            huntSpec1 = FileBasedPrefs.GetInt("skill_huntSpecStep", 1);
            huntSpec2 = FileBasedPrefs.GetInt("skill_huntSpecThrow", 0);
            huntSpec3 = FileBasedPrefs.GetInt("skill_huntSpecSign", 0);
        }

        //Berserker
        if (_weapon == WeaponTypes.swordsF)
        {
            bersSpAtck1 = FileBasedPrefs.GetInt("skill_bersAtckStun", 1);
            bersSpAtck2 = FileBasedPrefs.GetInt("skill_bersAtckDefence", 0);
            bersSpAtck3 = FileBasedPrefs.GetInt("skill_bersAtckBloodMP", 0);
            bersStrAtck1 = FileBasedPrefs.GetInt("skill_bersStrRotate", 1);
            bersStrAtck2 = FileBasedPrefs.GetInt("skill_bersStrRandom", 0);
            bersStrAtck3 = FileBasedPrefs.GetInt("skill_bersStrRangeOnce", 0);
            bersSpec1 = FileBasedPrefs.GetInt("skill_bersSpecAngry", 1);
            bersSpec2 = FileBasedPrefs.GetInt("skill_bersSpecMad", 0);
            bersSpec3 = FileBasedPrefs.GetInt("skill_bersSpecBloodHP", 0);
        }

        //Necromancer
        if (_weapon == WeaponTypes.stuffs)
        {
            necrSpAtck1 = FileBasedPrefs.GetInt("skill_necrSpd_DarkSphere", 1);
            necrSpAtck2 = FileBasedPrefs.GetInt("skill_necrSpd_Flame", 0);
            necrSpAtck3 = FileBasedPrefs.GetInt("skill_necrSpd_Soul", 0);
            necrStrAtck1 = FileBasedPrefs.GetInt("skill_necrStr_Spawner", 1);
            necrStrAtck2 = FileBasedPrefs.GetInt("skill_necrStr_Blood", 0);
            necrStrAtck3 = FileBasedPrefs.GetInt("skill_necrStr_Ress", 0);
            necrSpec1 = FileBasedPrefs.GetInt("skill_necrSpec_Skeletons", 1);
            necrSpec2 = FileBasedPrefs.GetInt("skill_necrSpec_Archers", 0);
            necrSpec3 = FileBasedPrefs.GetInt("skill_necrSpec_Zombies", 0);
        }
    }

    /// <summary>
    /// Returns true when a raycast from this creature toward target hits a collider before reaching
    /// it, i.e. something blocks the straight line. With checkOnlyView true destructible obstacles
    /// count too; the container checks pass false, so only obstaclesLayer blocks them. Because the
    /// ray starts here, it tests whether the spot can be reached from this creature, not whether
    /// the spot itself is free.
    /// </summary>
    public bool ObstacleToTarget(Vector3 target, bool checkOnlyView = true)
    {
        bool ob = Physics2D.Raycast(myTransform.position, target - myTransform.position, Vector2.Distance(myTransform.position, target), checkOnlyView ? destrObstaclesLayer | obstaclesLayer : obstaclesLayer);

        if (debugController)
        {
            Debug.DrawLine(transform.position, target, ob ? Color.red : Color.green);
        }

        return ob;
    }

    private float specTimePress;
    private bool specTimeDestroyed, specPressed;

    /// <summary>
    /// Per-frame work, done on the owning client only: it times how long the necromancer special
    /// has been held (see NecrSpecial).
    /// </summary>
    public void UpdateTick()
    {
        if (!controlled)
        {
            return;
        }

        // After 0.75 s of holding, the weakest summon is sacrificed, once per press.
        // specTimeDestroyed blocks further kills until NecrSpecial resets it on release.
        if (specPressed)
        {
            specTimePress += Time.deltaTime;

            if (specTimePress > 0.75f && !specTimeDestroyed && SpawnedMobs.Count >= 1 && SpawnedMobs[0] != null)
            {
                // Picks the summon with the lowest current HP. Because the search starts at 999,
                // index 0 is kept if every summon has 999 HP or more. For example, HP values 40,
                // 12 and 30 select index 1.
                int minIndex = 0;
                if (SpawnedMobs.Count > 1)
                {
                    float minHp = 999f;
                    for (int i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < minHp)
                        {
                            minHp = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            minIndex = i;
                        }
                    }
                }

                // Deals damage equal to the summon's current HP with the last flag set, then
                // prunes destroyed or inactive entries from the list.
                SpawnedMobs[minIndex].GetComponent<Creature>().SetDamage(SpawnedMobs[minIndex].GetComponent<Creature>().HP_cur, 1f, false, null, false, false, null, null, true);
                UpdateSpawnedMobsList();

                specTimeDestroyed = true;
            }
        }
    }

    public void FixedUpdateTick()
    {

    }

    /// <summary>
    /// Empty virtual hook for subclasses.
    /// </summary>
    public virtual void OnDamage() { }

    /// <summary>
    /// Entry point for an attack request. Online it broadcasts AttackRPC so every copy runs the
    /// same triggers and modifiers; offline it calls AttackRPC directly. The index selects the
    /// attack: 0 to 5 warrior or AI melee, 9 to 14 archer, 18 to 23 wizard, 27 to 32 hunter, 36 to
    /// 41 berserker, 45 and 47 necromancer.
    /// </summary>
    public void Attack(int index)
    {
        if (GameManager.Instance.isConnected)
        {
            photonView.RPC("AttackRPC", RpcTarget.All, index);
        }
        else
        {
            AttackRPC(index);
        }
    }

    /// <summary>
    /// Starts an attack when staing is above 0 and the cooldown has passed. It resets the attack
    /// modifiers, lets the case for index adjust them and set an animation trigger, then restarts
    /// the cooldown. Damage is applied later by the hit methods that read these modifiers. An index
    /// with no case still starts the cooldown without attacking.
    /// </summary>
    [PunRPC]
    public void AttackRPC(int index)
    {
        if (anim == null)
        {
            return;
        }

        // Any attack request made while hidden ends stealth half a second later, even if the
        // checks below refuse the attack.
        if (stealth)
        {
            Invoke("AlphaOff", 0.5f);
        }

        if (staing > 0f && nextAttack < Time.time)
        {
            #region ATTACK MODIFS - DEF

            attackDamageMod = 1f;
            attackStunningMod = 1f;
            // rangeMod starts from the creature's own rangeMod bonus, e.g. 0.2 gives 1.2 before
            // any skill factor.
            rangeMod = 1f * (1f + _creature.rangeMod);
            multiArch = 1;
            attackSpeedMod = 1f;
            attackDistanceMod = 1f;
            arrowThroughs = 1;
            stunAttack = false;

            #endregion

            #region ATTACK MODIFS - ARCHER+

            switch (index)
            {
                case 0://Regular attacks
                    // The common pattern is 1 + k × level × stamina factor, where the factor drops
                    // to 0.65 when ST_cur does not exceed attackSTPrice. With warSpAtck1 = 10 this
                    // gives 1.3 normally and 1 + 0.3 × 0.65 = 1.195 when tired.
                    attackDamageMod = 1f + 0.03f * warSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // Non-boss, non-undead AI mobs without defaultAttackAnimation play the slow
                    // variant; players and all other creatures use the normal trigger.
                    if (this is AIController && !(this is BossAI) && !(this as AIController).defaultAttackAnimation && _creature.faction != Factions.Undead)
                    {
                        anim.SetTrigger("AttackSlow");
                    }
                    else
                    {
                        anim.SetTrigger("Attack");
                    }

                    break;
                case 1:
                    attackDamageMod = 1f + 0.03f * warSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !(this as AIController).defaultAttackAnimation && _creature.faction != Factions.Undead)
                    {
                        anim.SetTrigger("AttackSlow");
                    }
                    else
                    {
                        anim.SetTrigger("Attack");
                    }

                    break;
                case 2:
                    attackDamageMod = 1f + 0.03f * warSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !(this as AIController).defaultAttackAnimation && _creature.faction != Factions.Undead)
                    {
                        anim.SetTrigger("AttackSlow");
                    }
                    else
                    {
                        anim.SetTrigger("Attack");
                    }

                    break;
                case 3://STR ATTACKS
                    // Strength attacks need more than one attackSTPrice of stamina. On failure
                    // only the no-mana popup is shown, but the cooldown below still starts.
                    if (_creature.ST_cur > _creature.attackSTPrice)
                    {
                        anim.SetTrigger("AttackStr");
                        // 1.85 + 0.05 × level, e.g. 2.35 at level 10.
                        attackDamageMod = 1.85f + 0.05f * warStrAtck1;
                    }
                    else
                    {
                        NoMana();
                    }

                    break;
                case 4:
                    // AI mobs use index 4 as a wider, slower melee swing. Players instead trigger
                    // ArchExpl, which needs 1.4 × attackSTPrice here, and the warrior branch of
                    // ExplosionEvent then charges 2 × attackSTPrice.
                    if (this is AIController)
                    {
                        attackSpeedMod = 1.4f;
                        attackDamageMod = 1.5f + 0.05f * warStrAtck2;
                        // For example, warStrAtck2 = 5 with no creature bonus gives 1.15 + 0.15 =
                        // 1.3 times the attack radius.
                        rangeMod = (1.15f + 0.03f * warStrAtck2) * (1f + _creature.rangeMod);
                        anim.SetTrigger("AttackStr");
                    }
                    else if (_creature.ST_cur > _creature.attackSTPrice * 1.4f)
                    {
                        anim.SetTrigger("ArchExpl");
                    }
                    else
                    {
                        NoMana();
                    }

                    break;
                case 5:
                    if (this is AIController)
                    {
                        // Zero distance puts AttackEvent's circle only half a collider radius
                        // ahead, so the 360 swing hits all around. attackStunningMod of 0.6 − 0.01
                        // × level weakens the stun of each hit.
                        attackDistanceMod = 0f;
                        attackDamageMod = 1.6f + 0.05f * warStrAtck3;
                        rangeMod = (1.27f + 0.03f * warStrAtck3) * (1f + _creature.rangeMod);
                        attackStunningMod = 0.6f - 0.01f * warStrAtck3;


                        anim.SetTrigger("Attack360");
                    }
                    else if (shieldThrowTemp != null)
                    {
                        ShieldThrowReturns();
                    }
                    else if (_creature.ST_cur > _creature.attackSTPrice)
                    {
                        anim.SetTrigger("Arch");
                    }
                    else
                    {
                        NoMana();
                    }

                    break;
                case 9:
                    anim.SetTrigger("Arch");
                    break;
                case 10:
                    // Shooting speed grows by 0.05 per level while the raw level is below 15, and
                    // above that by 0.03 per level past 15. Level 10 with stamina gives 1.6, and
                    // level 20 gives 1.85 + 0.03 × 5 = 2.0. When tired, the level is scaled by
                    // 0.65 inside the formula: raw level 20 still takes the second branch and
                    // gives 1.85 + 0.03 × (13 − 15) = 1.79.
                    if (archSpAtck2 < 15)
                    {
                        attackSpeedMod = 1.1f + 0.05f * archSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    }
                    else
                    {
                        attackSpeedMod = 1.85f + 0.03f * ((archSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f)) - 15);
                    }

                    anim.SetTrigger("Arch");
                    break;
                case 11:
                    // Only players get the spread shot: 3 arrows below level 10, 5 below 20 and 7
                    // from 20 up, all with attackSpeedMod 0.75. AI mobs fire a single arrow.
                    if (this is PlayerController)
                        {
                        attackSpeedMod = 0.75f;
                        if (archSpAtck3 < 10)
                        {
                            multiArch = 3;
                        }
                        else if (archSpAtck3 < 20)
                        {
                            multiArch = 5;
                        }
                        else
                        {
                            multiArch = 7;
                        }
                        
                    }
                    anim.SetTrigger("Arch");
                    break;
                case 12:
                    // Strong archer shots need more than twice attackSTPrice here; ArchEvent then
                    // charges 2 × attackSTPrice for the charged shot.
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        attackSpeedMod = 1.15f;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 13:
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        // The sniper shot gains 0.05 per archStrAtck2 level only when fired from
                        // stealth.
                        if (stealth)
                        {
                            attackDamageMod += 0.05f * archStrAtck2;
                        }
                            
                        attackSpeedMod = 0.7f;
                        attackStunningMod = 1.3f;
                        // The reset block above does not touch this field, so this 2 also applies
                        // to later arrows.
                        stealthDamageMod = 2f;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 14:
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        attackDamageMod = 1f;
                        // Lets the arrow pass through one extra target; ArchEvent adds more
                        // through archStrAtck3.
                        arrowThroughs = 2;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    
                    break;
                case 18:
                    // Wizard indices only pick an animation. The spell itself is chosen later in
                    // WizEvent from wizardSkill_Speed, wizardSkill_Strength and
                    // wizardSkill_Special.
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 19:
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 20:
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 21:
                    anim.SetTrigger("WizStr");
                    break;
                case 22:
                    anim.SetTrigger("WizStr");
                    break;
                case 23:
                    anim.SetTrigger("WizStr");
                    break;
                case 27:
                    // Hunter forward stab: 0.05 per huntSpAtck1 level, e.g. a factor of 1.5 at
                    // level 10 with enough stamina.
                    attackDamageMod = 1f + 0.05f * huntSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("attackForward");
                    break;
                case 28:
                    attackDamageMod = 1f + 0.03f * huntSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("attackForward");
                    break;
                case 29:
                    attackDamageMod = 1f + 0.05f * huntSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // The range skill enlarges the hit circle by 0.03 per level on top of the
                    // creature's own range bonus, e.g. 1.45 at level 10.
                    rangeMod = (1.15f + 0.03f * huntSpAtck3) * (1f + _creature.rangeMod);
                    anim.SetTrigger("AttackStr");
                    break;
                case 30:
                    anim.SetTrigger("Arch");
                    break;
                case 31:
                    // The hunter strong shot needs 1.5 × attackSTPrice.
                    if (_creature.ST_cur > _creature.attackSTPrice * 1.5f)
                    {
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 32:
                    anim.SetTrigger("Arch");
                    break;
                case 36:
                    attackDamageMod = 1f + 0.05f * bersSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // For example, bersSpAtck1 = 10 with enough stamina gives damage × 1.5 and a
                    // 45% slow chance per target in AttackEvent.
                    slowlyChance = 0.15f + 0.03f * bersSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !(this as AIController).defaultAttackAnimation && _creature.faction != Factions.Undead)
                    {
                        anim.SetTrigger("AttackSlow");
                    }
                    else
                    {
                        anim.SetTrigger("Attack");
                    }
                    break;
                case 37:
                    attackDamageMod = 1f + 0.04f * bersSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // For example, level 5 gives a damage factor of 1.2 and a 0.3 chance per
                    // target to apply hunterSignDebuff.
                    defenceDebuffChance = 0.15f + 0.03f * bersSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !(this as AIController).defaultAttackAnimation && _creature.faction != Factions.Undead)
                    {
                        anim.SetTrigger("AttackSlow");
                    }
                    else
                    {
                        anim.SetTrigger("Attack");
                    }
                    break;
                case 38:
                    attackDamageMod = 1f + 0.06f * bersSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !(this as AIController).defaultAttackAnimation && _creature.faction != Factions.Undead)
                    {
                        anim.SetTrigger("AttackSlow");
                    }
                    else
                    {
                        anim.SetTrigger("Attack");
                    }
                    break;
                case 39:
                    // The spin starts immediately instead of through an animation trigger. It ends
                    // when BersRotateAttackLoop(false) is called or when stamina runs out.
                    BersRotateAttackLoop(true);
                    break;
                case 40:
                    anim.SetTrigger("DarkOn");
                    break;
                case 41:
                    attackSpeedMod = 0.8f;
                    // A slower, wider single swing, e.g. bersStrAtck3 = 10 gives 1.75 damage and
                    // 1.28 times the range.
                    attackDamageMod = 1.25f + 0.05f * bersStrAtck3;
                    rangeMod = (1.08f + 0.02f * bersStrAtck3) * (1f + _creature.rangeMod);
                    anim.SetTrigger("AttackStr");
                    break;
                case 45:
                    // Both necromancer indices scale by necrSpAtck1: 0.02 per level for 45 and
                    // 0.03 per level for 47.
                    attackDamageMod = 1f + 0.02f * necrSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 47:
                    attackDamageMod = 1f + 0.03f * necrSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("WizAtckSpd");
                    break;
            }
            #endregion

            // The cooldown restarts for every index that reaches this point, including refused
            // strength attacks.
            nextAttack = Time.time + _creature.attackCD;
        }
    }

    public void PlayBowSFX()
    {
        SFXController.Instance.PlaySFX(_creature.BowSound, myTransform.position);
    }

    /// <summary>
    /// Sets the Block animator flag. AttackEvent uses that flag to cut damage to 1/8, and Move uses
    /// it to slow or pin the warrior. For warriors, a press also adds the shield buff matching
    /// warriorSkill_Special, and any press or release recalls a thrown shield.
    /// </summary>
    public void Block(bool press)
    {
        anim.SetBool("Block", press);

        if (_creature is Character && (_creature as Character).charClass == CharacterClasses.WARRIOR)
        {
            switch (warriorSkill_Special)
            {
                case WarriorSkillsSpecial.spec1_block:
                    if (press) { _creature.AddEffect(shield_Mirror, true); }
                    break;
                case WarriorSkillsSpecial.spec2_getPain:
                    if (press) { _creature.AddEffect(shield_PushOnDamage, true); }
                    break;
                case WarriorSkillsSpecial.spec3_hollowBlock:
                    if (press) { _creature.AddEffect(shield_UndeadStun, true); }
                    break;
            }

            if (shieldThrowTemp)
            {
                ShieldThrowReturns();
            }
        }
        
    }

    /// <summary>
    /// Maps the archer special button to an animation on press; the stealth choice also sets
    /// speed_mod to 0.2. A call with press false changes nothing.
    /// </summary>
    public void ArchSpecial(bool press)
    {
        ArcherSkillsSpecial special;
        if (this is PlayerController && (this as PlayerController).customSkill_Spec)
        {
            // A custom special's enumIndex is cast straight to ArcherSkillsSpecial, so its
            // numbering must match that enum.
            special = (ArcherSkillsSpecial)(this as PlayerController).customSkill_Spec.enumIndex;
        }
        else
        {
            special = archerSkill_Special;
        }

        switch (special)
        {
            case ArcherSkillsSpecial.stealth:
                if (press)
                {
                    speed_mod = 0.2f;
                    anim.SetTrigger("DarkOn");
                }
                break;
            case ArcherSkillsSpecial.roll:
                if (press)
                {
                    anim.SetTrigger("BackRoll");
                }
                break;
            case ArcherSkillsSpecial.explosion:
                if (press)
                {
                    anim.SetTrigger("ArchExpl");
                }
                break;
        }

    }

    /// <summary>
    /// Clears stealth after 0.15 s but, unlike AlphaOff, leaves sprite alpha and speed_mod as they
    /// are.
    /// </summary>
    private IEnumerator StealthTimeOut()
    {
        yield return new WaitForSeconds(0.15f);
        stealth = false;
    }

    /// <summary>
    /// Area blast for two kinds of caster, and it needs at least attackSTPrice of stamina. The
    /// archer branch, which non-Character creatures also take, and the warrior branch differ in
    /// cost, radius, damage and stun chance.
    /// </summary>
    public void ExplosionEvent(int index)
    {
        if (_creature.ST_cur < _creature.attackSTPrice)
        {
            NoMana();
            return;
        }

        if (!(_creature is Character) || ((Character)_creature).charClass == CharacterClasses.ARCHER)
        {
            float expsDecrease = 1f;
            // Only index 0 spends 2 × attackSTPrice and spawns the cloud, and it lowers each
            // target's stun strength to 0.35 through stunningMod. Other indices hit with
            // stunningMod 1 and cost nothing here.
            if (index == 0)
            {
                _creature.ST_cur -= _creature.attackSTPrice * 2f;
                Instantiate(ExplClouds, myTransform.position, Quaternion.identity);
                expsDecrease = (0.35f);
            }

            Collider2D[] tempColl = Physics2D.OverlapCircleAll(myTransform.position, explRadius * (1f + 0.05f * archSpec2));
            foreach (Collider2D col in tempColl)
            {
                if (col.GetComponent<Creature>())
                {
                    Creature creature = col.GetComponent<Creature>();
                    if (creature.faction != _creature.faction)
                    {
                        creature.stunningMod = expsDecrease;
                        // Flat damage of 0.5 + 0.05 per archSpec2 level, e.g. 1.0 at level 10.
                        creature.SetDamage(0.5f + (archSpec2 * 0.05f), 1f, false, this, true);
                        // The stun chance is archSpec2 / 40, e.g. 25% at level 10 and certain from
                        // level 40. Boss mobs are never stunned here.
                        if (UnityEngine.Random.value < (archSpec2 / 40))
                        {
                            if (!(creature is Mob) || (creature as Mob).mobPriority != Mob.MobPriority.boss)
                            {
                                creature.AddEffect(_creature.stuning);
                            }
                        }
                        creature.ctrl.PushMeFromPoint(myTransform.position, 0.8f);
                    }
                }
            }
        }
        else if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
        {
            SFXController.Instance.PlaySFX(_creature.BowSound, myTransform.position);
            _creature.ST_cur -= _creature.attackSTPrice * 2f;
            Destroy(Instantiate(ExplClouds, myTransform.position, Quaternion.identity), 1f);

            // This is a fraction of each target's HP_max. FloorToInt(level / 50) is an int divided
            // by the int 2, so below level 100 that term is 0 and the fraction is 0.01, i.e. 1% of
            // max HP; at level 100 it is 1.01.
            float damageMod = 0.01f + Mathf.FloorToInt(warStrAtck2 / 50) / 2;

            // The radius is fixed at explRadius × 1.5 (2.25 with the default 1.5). Only
            // lockAsTarget enemies in sight are hit, each with a stun chance of 0.2 + 0.01 ×
            // level.
            Collider2D[] tempColl = Physics2D.OverlapCircleAll(myTransform.position, explRadius * 1.5f);
            foreach (Collider2D col in tempColl)
            {
                if (col.GetComponent<Creature>() && !ObstacleToTarget(col.transform.position))
                {
                    Creature creature = col.GetComponent<Creature>();
                    if (creature.faction != _creature.faction && creature.lockAsTarget)
                    {
                        creature.SetDamage(creature.HP_max * damageMod, 1f, false, this, true);
                        if (UnityEngine.Random.value < 0.2f + warStrAtck2 * 0.01f)
                        {
                            if (!(creature is Mob) || (creature as Mob).mobPriority != Mob.MobPriority.boss)
                            {
                                creature.AddEffect(_creature.stuning);
                            }
                        }

                        creature.ctrl.PushMe(70f);
                    }
                }
                else if (col.GetComponent<Container>() && !ObstacleToTarget(col.transform.position, false) && col.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    col.GetComponent<Container>().SetDamage(0.5f, false, false);
                }
                else if (col.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(col.transform.position))
                {
                    col.GetComponent<ActivateOnAttack>().SetDamage(_creature);
                }
            }
        }
    }

    /// <summary>
    /// Special-button handler for two classes. A berserker with no custom special, or with one
    /// whose defaultClass is berserker, dashes through BersMoveToTargetAttack; every other caller
    /// toggles stealth. The method casts this to PlayerController, so only player controllers
    /// should call it.
    /// </summary>
    public void ChangeAlpha()
    {
        if ((_creature as Character).charClass == CharacterClasses.BERSERKER)
        {
            if (((PlayerController)this).customSkill_Spec == null || ((PlayerController)this).customSkill_Spec.defaultClass == CharacterClasses.BERSERKER)
            {
                BersMoveToTargetAttack();
                return;
            }            
        }
        
        if (!stealth)
        {
            // The stealth level is archSpec1, or half of the chosen attribute when a custom
            // special is equipped, e.g. Agility 20 gives 10.
            float stealthMod = archSpec1;
            if (((PlayerController)this).customSkill_Spec != null)
            {
                switch (((PlayerController)this).customSkill_Spec_stat)
                {
                    case CharacterStats.END:
                        stealthMod = (_creature as Character).Att_Endurance / 2;
                        break;
                    case CharacterStats.AGL:
                        stealthMod = (_creature as Character).Att_Agility / 2;
                        break;
                    case CharacterStats.STR:
                        stealthMod = (_creature as Character).Att_Strength / 2;
                        break;
                    case CharacterStats.INT:
                        stealthMod = (_creature as Character).Att_Intelegence / 2;
                        break;
                }
            }

            // A lit torch is removed before hiding.
            if (_creature.BuffsContainsType(BuffTypes.GetWeapon_Torch))
            {
                _creature.RemoveEffect(BuffTypes.GetWeapon_Torch);
            }

            foreach (SpriteRenderer sprR in transform.GetComponentsInChildren<SpriteRenderer>())
            {
                // Every child sprite except the shield effect and the light fades to 30% alpha.
                if (sprR.gameObject.name != "ShieldEffect" && sprR.name != "Light")
                {
                    sprR.color = new Color(1f, 1f, 1f, 0.3f);
                }
            }

            // For example, level 10 gives 0.65 of normal speed while hidden.
            speed_mod = 0.35f + 0.03f * stealthMod;
            foreach (GameObject mob in GameManager.Instance.mobsGo)
            {
                // Each mob that has a target and no clear line to this creature loses that target
                // with a chance of 0.23 + 0.02 × level (43% at level 10), then stops and resumes
                // walking after 1 s. Mobs with a clear line keep their target.
                if (Random.value < (0.23f + (stealthMod * 0.02f)) && mob.GetComponent<AIController>()._target != null && ObstacleToTarget(mob.transform.position))
                {
                    mob.GetComponent<AIController>()._target = null;
                    mob.GetComponent<AIController>().rigid.velocity = Vector2.zero;
                    mob.GetComponent<AIController>().Invoke("Walk", 1f);
                }
                    
            }
        }
        else
        {
            foreach (SpriteRenderer sprR in transform.GetComponentsInChildren<SpriteRenderer>())
            {
                if (sprR.gameObject.name != "ShieldEffect" && sprR.name != "Light")
                {
                    sprR.color = new Color(1f, 1f, 1f, 1f);
                }
            }

            speed_mod = 1f;
            
        }

        // Flipped last, so the branch above acted on the state from before the toggle.
        stealth = !stealth;
    }

    /// <summary>
    /// Forced exit from stealth, used after attacks and when running. It restores full alpha on
    /// every child sprite except the light, the shield effect included, and resets speed_mod only
    /// if stealth was on.
    /// </summary>
    public void AlphaOff()
    {
        foreach (SpriteRenderer sprR in transform.GetComponentsInChildren<SpriteRenderer>())
        {
            if (sprR.name != "Light")
            {
                sprR.color = new Color(1f, 1f, 1f, 1f);
            }
        }

        if (stealth)
        {
            speed_mod = 1f;
            stealth = false;
        }

    }

    /// <summary>
    /// Applies a melee hit using the modifiers from the last AttackRPC. Online, only the master
    /// client runs it, so the hit is dealt once. A mod above 1 marks a charged hit: it enlarges the
    /// circle, sets the crit flag and costs 1.4 × attackSTPrice; otherwise the swing costs 2
    /// stamina.
    /// </summary>
    public void AttackEvent(float mod = 1f)
    {
        if (GameManager.Instance.isConnected && !PhotonNetwork.IsMasterClient)
        {
            return;
        }

        // The circle centre is half the collider radius plus attackDistance × attackDistanceMod in
        // front, and its radius is attackRange × rangeMod × mod, searched on the targets layers.
        // For example, radius 0.5, attackDistance 0.6, attackRange 0.8, rangeMod 1.3 and mod 1
        // give a centre 0.85 ahead and a radius of 1.04.
        Collider2D[] cols = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right * (_creature.coll ? _creature.coll.radius / 2f : GetComponent<CircleCollider2D>().radius / 2f) + myTransform.right * _creature.attackDistance * attackDistanceMod, ((_creature.attackRange * rangeMod) * mod), targets);

        bool crit = mod > 1f;

        // Attacking while blocking multiplies the field itself by 0.125, before the snapshot below
        // is taken.
        if (anim.GetBool("Block"))
        {
            attackDamageMod *= 0.125f;
        }

        // Snapshot restored before each target, so per-target bonuses and penalties do not pile up
        // across the targets of one swing.
        float tempDamage = attackDamageMod;

        if (SFXController.Instance)
        {
            if (_creature.HitSound.Length > 0)
            {
                SFXController.Instance.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], SFXController.Instance.transform.position);
            }
            else if (_creature.HitSound.Length > 0)
            {
                SFXController.Instance.PlaySFX(_creature.HitSound[0], SFXController.Instance.transform.position);
            }
        }

        // Stamina is spent whether or not anything is hit.
        if (mod > 1f)
            _creature.ST_cur -= _creature.attackSTPrice * 1.4f;
        else
            _creature.ST_cur -= 2;

        if (cols.Length > 0)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].GetComponent<Creature>())
                {
                    attackDamageMod = tempDamage;
                    Creature ai = cols[i].GetComponent<Creature>();
                    // Immortal creatures, allies and targets behind obstacles are skipped.
                    if (!ai.Immortal && ai.faction != _creature.faction && !ObstacleToTarget(ai.transform.position))
                    {
                        // Hands this attack's stun strength to the target before it is damaged.
                        ai.stunningMod = attackStunningMod;
                        if (this is AIController)
                        {
                            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                            {
                                ai.AddPoison(AttackDebuff);
                            }
                            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF))
                            {
                                // 5% chance per hit.
                                if (Random.value < 0.05f)
                                {
                                    ai.AddEffect(AttackDebuff);
                                }
                            }
                            if (((AIController)this).additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.STUN_CHANCE))
                            {
                                // 6.5% chance per hit to apply a new 2-second stun debuff created
                                // on the spot.
                                if (Random.value < 0.065f)
                                {
                                    var tempDebuff = ScriptableObject.CreateInstance<Debuff>();
                                    tempDebuff.debuffType = DebuffTypes.Stun;
                                    tempDebuff.time = 2f;
                                    ai.AddEffect(tempDebuff);
                                }
                            }
                            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE) && _creature.HP_cur < _creature.HP_max)
                            {
                                // Heals only while hurt. Undead heal a quarter of their Damage, or
                                // an eighth against a boss; others heal half. For example, Damage
                                // 12 heals 3, 1.5 or 6 HP.
                                var vamp_value = 0f;
                                if (_creature.faction == Factions.Undead)
                                {
                                    if (ai.ctrl is BossAI)
                                    {
                                        vamp_value = _creature.Damage / 8;
                                    }
                                    else
                                    {
                                        vamp_value = _creature.Damage / 4;
                                    }
                                }
                                else
                                {
                                    vamp_value = _creature.Damage / 2;
                                }
                                _creature.HP_cur += vamp_value;
                                _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + vamp_value.ToString("F1"), Color.green, 1f);
                            }

                            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE_MP) && _creature.ST_cur < _creature.ST_max)
                            {
                                // Moves half of Damage in stamina from the target to the attacker
                                // while the attacker is below its ST_max.
                                _creature.ST_cur += _creature.Damage / 2;
                                _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage / 2), Color.blue, 1f);
                                ai.ST_cur -= _creature.Damage / 2;
                            }

                            // Bosses deal 2.25 × damage to mobs, and mobs deal 0.7 × damage to
                            // bosses.
                            if (this is BossAI && ai is Mob)
                            {
                                attackDamageMod *= 2.25f;
                            }
                            else if (ai.ctrl is BossAI)
                            {
                                attackDamageMod *= 0.7f;
                            }

                        }

                        // Player skill effects apply only to normal swings (mod exactly 1) from
                        // Characters.
                        if (mod == 1f && _creature is Character)
                        {
                            // Below 1.5 stamina the swing does 60% damage.
                            if (_creature.ST_cur < 1.5f)
                            {
                                attackDamageMod *= 0.6f;
                            }
                            if ((_creature as Character).charClass == CharacterClasses.BERSERKER)
                            {                            
                                if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckStun)
                                {
                                    if (Random.value <= slowlyChance)
                                    {
                                        ai.AddEffect(SlowlyDebuff);
                                    }
                                }
                                else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckDefence)
                                {
                                    if (Random.value <= defenceDebuffChance)
                                    {
                                        ai.AddEffect(hunterSignDebuff);
                                    }
                                }
                                else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckBloodMP)
                                {
                                    // If the hit is expected to kill (damage at least target HP −
                                    // 1), stamina is refunded: ceil((Damage + WeaponDamage) × mod
                                    // × (0.05 + 0.02 × level)). For example, 10 + 5 with mod 1 at
                                    // level 5 gives 15 × 0.15 = 2.25, so 3 is refunded.
                                    if ((_creature.Damage + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * attackDamageMod >= ai.HP_cur - 1)
                                    {
                                        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + (Mathf.CeilToInt((_creature.Damage * attackDamageMod + ((Character)_creature).WeaponDamage) * (0.05f + 0.02f * bersSpAtck3))).ToString("F1"), Color.blue, 1f);
                                        _creature.ST_cur += Mathf.CeilToInt((_creature.Damage + ((Character)_creature).WeaponDamage) * attackDamageMod * (0.05f + 0.02f * bersSpAtck3));
                                    }

                                }
                            }
                            else if ((_creature as Character).charClass == CharacterClasses.WARRIOR)
                            {
                                // Warrior speed skills add flat bonuses to the factor: +0.25
                                // against humanoid mobs and +0.1 against undead or demon mobs.
                                if (warriorSkill_Speed == WarriorSkillsSpeed.spd1_Humans && ai is Mob && (ai as Mob).mobClass == Mob.MobClassess.humanoid)
                                { 
                                    attackDamageMod += 0.25f;
                                }
                                else if (warriorSkill_Speed == WarriorSkillsSpeed.spd2_Undead && ai is Mob && ((ai as Mob).mobClass == Mob.MobClassess.undead || (ai as Mob).mobClass == Mob.MobClassess.demon))
                                {
                                    attackDamageMod += 0.1f;
                                }
                                else if (warriorSkill_Speed == WarriorSkillsSpeed.spd3_Blood)
                                {
                                    // Bleed chance is 0.15 + 0.01 × level, e.g. 25% at level 10.
                                    if (UnityEngine.Random.value < 0.15f + 0.01f * warSpAtck3)
                                    {
                                        var tempEffect = ScriptableObject.CreateInstance<Debuff>();
                                        tempEffect.CopyEffect(BloodDebuff);
                                        tempEffect.value = _creature.Damage * 0.25f;
                                        ai.AddEffect(tempEffect);
                                    }
                                }
                            }
                        }

                        // With a shield weapon, both effect lists are merged into a new list, so
                        // neither item's own list is changed. Without one, the weapon's list is
                        // passed as it is.
                        List<ItemEffectWeapon> weaponEffects = null;
                        if (_creature is Character && (_creature as Character).Weapon)
                        {
                            if ((_creature as Character).ShieldWeapon)
                            {
                                weaponEffects = new List<ItemEffectWeapon>((_creature as Character).Weapon.effects.Count + (_creature as Character).ShieldWeapon.effects.Count);
                                weaponEffects.AddRange((_creature as Character).Weapon.effects);
                                weaponEffects.AddRange((_creature as Character).ShieldWeapon.effects);
                            }
                            else
                            {
                                weaponEffects = (_creature as Character).Weapon.effects;
                            }
                        }

                        // Hunter huntAtckRange: against targets at or below 30% HP, the crit
                        // argument rises by 20 + level and the target is not pushed.
                        if ((_creature is Character) && ((Character)_creature).charClass == CharacterClasses.HUNTER && hunterSkill_Speed == HunterSkillsSpeed.huntAtckRange && ai.HP_cur <= ai.HP_max * 0.3f)
                        {
                            ai.SetDamage((_creature.Damage + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * attackDamageMod, ((Character)_creature).CriticalChance + 20f + huntSpAtck3, false, this, crit, false, null, weaponEffects);
                        }
                        else
                        {
                            // Players add WeaponDamage to Damage, and other attackers use Damage
                            // alone. Non-Character attackers get crit chance 5 if they are
                            // non-normal mobs and 1 otherwise.
                            ai.SetDamage((_creature.Damage + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * attackDamageMod, (_creature is Character) ? ((Character)_creature).CriticalChance : (_creature is Mob && (_creature as Mob).mobPriority != Mob.MobPriority.normal ? 5 : 1), false, this, crit, false, null, weaponEffects);
                            ai.ctrl.PushMeFromPoint(myTransform.position, 0.85f * mod);
                        }
                        // Adds the creature's stun effect when stunAttack is set, never to boss
                        // mobs.
                        if (stunAttack && (!(ai is Mob) || (ai as Mob).mobPriority != Mob.MobPriority.boss))
                        {
                            ai.AddEffect(_creature.stuning);
                        }

                    }
                }
                else if (cols[i].GetComponent<Container>() && !ObstacleToTarget(cols[i].transform.position, false))
                {
                    // Containers break outright only when the weapon or the shield weapon carries
                    // destroyContainers. Damage particles spawn halfway between the attacker and
                    // the container.
                    if (_creature is Character && ((Character)_creature).Weapon)
                    {
                        bool destroy = Creature.WeaponEffects_Contains(((Character)_creature).Weapon.effects, WeaponEffects.destroyContainers) || (((Character)_creature).ShieldWeapon && Creature.WeaponEffects_Contains(((Character)_creature).ShieldWeapon.effects, WeaponEffects.destroyContainers));
                        if (cols[i].GetComponent<Container>().DamageParticles)
                        {
                            Destroy(Instantiate(cols[i].GetComponent<Container>().DamageParticles, (transform.position + cols[i].transform.position) / 2, Quaternion.identity), 1f);
                        }
                        cols[i].GetComponent<Container>().SetDamage(1f, (this is AIController), destroy);
                    }
                    else
                    {
                        if (cols[i].GetComponent<Container>().DamageParticles)
                        {
                            Destroy(Instantiate(cols[i].GetComponent<Container>().DamageParticles, (transform.position + cols[i].transform.position) / 2, Quaternion.identity), 1f);
                        }
                        cols[i].GetComponent<Container>().SetDamage(1f, (this is AIController), false);
                    }
                }
                else if (cols[i].GetComponent<ActivateOnAttack>() && !ObstacleToTarget(cols[i].transform.position))
                {
                    cols[i].GetComponent<ActivateOnAttack>().SetDamage(_creature);
                }
            }
        }

        ArchSpecial(false);
    }

    /// <summary>
    /// Fires one arrowGo straight at the AI's current target regardless of facing, starting 0.25
    /// units toward it. It does nothing for players or when there is no target. Trap projectiles
    /// without an ArrowController only receive a direction.
    /// </summary>
    public void ArchToAnyDirectionEvent()
    {
        Transform target = this is AIController ? (this as AIController)._target : null;

        if (target != null)
        {
            Vector3 dir = (target.position - transform.position).normalized;

            GameObject arrow = photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, transform.position + dir * 0.25f, Quaternion.identity, 0) : Instantiate(arrowGo, transform.position + dir * 0.25f, Quaternion.identity);
            if (arrow.GetComponent<ArrowController>())
            {
                arrow.GetComponentInChildren<ArrowController>().Init(dir, _creature.faction, _creature.Damage,
                    attackStunningMod, arrowThroughs, 1f, stealthDamageMod, 0f, 1, SFXController.Instance, false, this);
            }
            else
            {
                arrow.GetComponentInChildren<ArrowForTrap>().InitDontRotate(dir);
            }
        }
    }

    /// <summary>
    /// Spawns arrows for the last ranged attack, on the owning client only. A mod above 1 is the
    /// charged shot costing 2 × attackSTPrice; otherwise it is a normal shot costing 2 stamina.
    /// Damage is worked out per class, reduced for spread volleys, and then one of the spawn
    /// patterns below fires.
    /// </summary>
    public void ArchEvent(float mod = 1f)
    {
        if (!controlled)
        {
            return;
        }

        float damage = 0f;
        bool crit = mod > 1f;

        if (mod > 1f)
        {
            _creature.ST_cur -= _creature.attackSTPrice * 2f;

            if (this is PlayerController)
            {
                if ((_creature as Character).charClass == CharacterClasses.ARCHER)
                {
                    // Each archer strength skill adds its own per-level bonus to mod. Sniper also
                    // raises stealthDamageMod by half its level, and pierce adds (int)(level / 2)
                    // extra throughs.
                    if (archerSkill_Strength == ArcherSkillsStrength.arrowStrike)
                    {
                        mod += 0.05f * archStrAtck1;
                    }
                    else if (archerSkill_Strength == ArcherSkillsStrength.stealthArchAttack)
                    {
                        mod += 0.03f * archStrAtck2;
                        this.stealthDamageMod += archStrAtck2 / 2f;
                    }
                    else
                    {
                        mod += 0.03f * archStrAtck3;
                        arrowThroughs += (int)(archStrAtck3 / 2);
                    }

                    // Charged archer damage is (Damage + WeaponDamage) × (mod + 0.4). For example,
                    // mod 1.5 with arrowStrike level 10 becomes 2.0, giving a factor of 2.4.
                    damage = (_creature.Damage + 
                        ((Character)_creature).WeaponDamage) * (mod + 0.4f);
                }
                else if ((_creature as Character).charClass == CharacterClasses.HUNTER)//Multy arch at once
                {
                    if (hunterSkill_Strength == HunterSkillsStrength.huntArchMulti)
                    {
                        // huntArchMulti fires a timed volley of 2 + floor(level / 8) arrows
                        // instead (e.g. 4 at level 16) and skips the rest of this method.
                        StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8)));
                        return;
                    }
                    else
                    {
                        // Charged hunter damage is 60% of Damage plus the Shield's Armor value.
                        damage = _creature.Damage  * 0.6f + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0f);
                    }
                    
                }
                else if ((_creature as Character).Weapon?.weaponType == WeaponTypes.bows)
                {
                    // Other classes holding a bow fire one plain arrow at 0.75 × Damage ×
                    // attackDamageMod and stop here.
                    GameObject arrow = photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, myTransform.position + myTransform.right / 8f, Quaternion.identity, 0) : Instantiate(arrowGo, myTransform.position + myTransform.right / 8f, Quaternion.identity);
                    arrow.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (_creature as Character).Damage * attackDamageMod * 0.75f,
                        attackStunningMod, arrowThroughs, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, crit, this,
                        (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    return;
                }
            }
            else//control mob
            {
                // Non-player shooters deal 80% of Damage on a charged shot, and AI with
                // MULTIARCH_HUNTER uses the hunter volley instead.
                damage = _creature.Damage * 0.8f;
                if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.MULTIARCH_HUNTER))
                {
                    StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8)));
                    return;
                }
                    
            }
        }
        else
        {
            // A shot fired with less than 1.5 stamina keeps only 40% of mod.
            if (_creature.ST_cur < 1.5f)
            {
                mod *= 0.4f;
            }
            _creature.ST_cur -= 2;
            if (this is PlayerController)
            {
                if ((_creature as Character).charClass == CharacterClasses.ARCHER)
                {
                    if (archerSkill_Speed == ArcherSkillsSpeed.regularArcherAttack)
                    {
                        // For example, regular arrows at level 10 with stamina give mod 1 + 0.5 =
                        // 1.5, so damage is Damage × 1.5 + WeaponDamage.
                        mod += 0.05f * archSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    }
                    else if (archerSkill_Speed == ArcherSkillsSpeed.speedArchNoStunAttack)
                    {
                        mod += 0.03f * archSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    }
                    else
                    {
                        mod += 0.03f * archSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    }

                    damage = _creature.Damage * mod + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f);
                }
                else if ((_creature as Character).charClass == CharacterClasses.HUNTER)//Multy arch at once
                {
                    damage = _creature.Damage + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0f);
                }
                else if ((_creature as Character).Shield?.type == SO_ItemShield.Types.CrossBow)
                {
                    // Crossbow shields shoot at 0.5 + 0.01 × the level of the warrior or berserker
                    // strength skill in use, e.g. 0.7 × Damage at level 20.
                    int mulltiAttack = 0;
                    if ((_creature as Character).charClass == CharacterClasses.WARRIOR)
                    {
                        if (warriorSkill_Strength == WarriorSkillsStrength.str1_Blood)
                        {
                            mulltiAttack += (int)warStrAtck1;
                        }
                        else if (warriorSkill_Strength == WarriorSkillsStrength.str2_ShieldBum)
                        {
                            mulltiAttack += (int)warStrAtck2;
                        }
                        else if (warriorSkill_Strength == WarriorSkillsStrength.str3_ShieldThrow)
                        {
                            mulltiAttack += (int)warStrAtck3;
                        }
                    }
                    else if ((_creature as Character).charClass == CharacterClasses.BERSERKER)
                    {
                        if (bersSkill_Strength == BerserkerSkillsStrength.bersStrRotate)
                        {
                            mulltiAttack += (int)bersStrAtck1;
                        }
                        else if (bersSkill_Strength == BerserkerSkillsStrength.bersStrRandom)
                        {
                            mulltiAttack += (int)bersStrAtck2;
                        }
                        else if (bersSkill_Strength == BerserkerSkillsStrength.bersStrRangeOnce)
                        {
                            mulltiAttack += (int)bersStrAtck3;
                        }
                    }
                    damage = _creature.Damage * (0.5f + 0.01f * mulltiAttack);
                }
            }
            else
            {
                damage = _creature.Damage * mod + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f);
            }

        }

        // Spread volleys split the damage. The centre arrow keeps 1 − count / 12 of it (0.75 for
        // 3, about 0.58 for 5, about 0.42 for 7), and the side arrows take a further fraction of
        // that. All volley arrows use fixed stun 1, one through and no crit.
        if (multiArch > 1)
        {
            damage *= 1 - multiArch/12f;
        }

        // Spawn point one eighth of a unit in front, shared by all the patterns below.
        Vector2 spawnPos = myTransform.position + myTransform.right / 8;

        if (multiArch == 1)
        {
            if (this is PlayerController && (_creature as Character).charClass == CharacterClasses.HUNTER)
            {
                if (hunterSkill_Strength == HunterSkillsStrength.huntArchStun)
                {
                    // huntArchStun: damage × (1 + 0.025 × level), e.g. 1.25 at level 10, fired
                    // with the slowing arrow prefab.
                    damage *= 1 + 0.025f * huntStrAtck3;
                    ArrowController cont = (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoSlowly.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoSlowly, spawnPos, Quaternion.identity)).GetComponent<ArrowController>();
                    cont.Init(myTransform.right, _creature.faction, damage * attackDamageMod,
                        attackStunningMod, arrowThroughs, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, crit, this);
                    Debuff sourceDebuff = cont.debuff;
                    // The arrow gets its own copy of the debuff before tuning, so the prefab's
                    // shared Debuff keeps its values. Each level raises the apply chance by 1 and
                    // lowers the debuff value by 0.01.
                    cont.debuff = ScriptableObject.CreateInstance<Debuff>();
                    cont.debuff.CopyEffect(sourceDebuff);
                    cont.debuffChance += huntStrAtck3;
                    cont.debuff.value -= huntStrAtck3 * 0.01f;
                    return;
                }
                else if (hunterSkill_Strength == HunterSkillsStrength.huntArchRegular)
                {
                    // huntArchRegular: 0.03 per level, e.g. × 1.3 at level 10.
                    damage *= 1 + 0.03f * huntStrAtck1;
                    (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage * attackDamageMod,
                        attackStunningMod, arrowThroughs, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, crit, this,
                        (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    return;
                }
            }

            if (this is PlayerController && (_creature as Character).charClass == CharacterClasses.WARRIOR)
            {
                // A warrior with a _Def shield or no shield throws the shield instead, dealing
                // Damage plus Armor × (0.1 + 0.02 × level); e.g. Armor 20 at level 10 adds 6. The
                // shield pierces 1 + floor(level / 4) targets, and the hand sprite stays hidden
                // until ShieldThrowGet destroys the projectile.
                if ((_creature as Character).Shield?.type == SO_ItemShield.Types._Def || !((Character)_creature).Shield)
                {
                    damage = _creature.Damage + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor * (0.1f + 0.02f * warStrAtck3) : 0f);
                    shieldThrowTemp = (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>();
                    shieldThrowTemp.debuffChance = 10 + 1 * warStrAtck3;
                    ((Character)_creature).RightHandSprite.color = Color.clear ;
                    shieldThrowTemp.Init(myTransform.right, _creature.faction, damage * attackDamageMod,
                        attackStunningMod, 1 + Mathf.FloorToInt(warStrAtck3 / 4), (_creature is Character) ? (_creature as Character).CriticalChance : 1f, 1f, 2f, 1 + Mathf.FloorToInt(warStrAtck3 / 4), SFXController.Instance, crit, this);
                    ArchSpecial(false);
                    return;
                }
            }

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage * attackDamageMod,
                attackStunningMod, arrowThroughs, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, crit, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
        }
        else if (multiArch == 3)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
            
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3, _creature.faction, damage * 0.7f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3, _creature.faction, damage * 0.7f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
        }
        else if (multiArch == 7)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(transform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 5, _creature.faction, damage * 0.35f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 5, _creature.faction, damage * 0.35f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3.5f, _creature.faction, damage * 0.5f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3.5f, _creature.faction, damage * 0.5f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 2, _creature.faction, damage * 0.7f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 2, _creature.faction, damage * 0.7f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
        }
        else if (multiArch == 5)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(transform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
            
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 4, _creature.faction, damage * 0.5f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 4, _creature.faction, damage * 0.5f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 2, _creature.faction, damage * 0.7f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGo, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 2, _creature.faction, damage * 0.7f,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this,
                (_creature as Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
        }

        ArchSpecial(false);
    }

    /// <summary>
    /// Re-initialises the thrown shield with a zero direction and zero damage while passing this
    /// controller; AttackRPC case 5 and Block use it to call the shield back. It does nothing when
    /// no shield is out.
    /// </summary>
    public void ShieldThrowReturns()
    {
        if (shieldThrowTemp)
        {
            shieldThrowTemp.Init(Vector2.zero, Factions.Human, 0f, 0f, 0, 0f, 0f, 0f, 0, null, false, this);
        }
        
    }

    /// <summary>
    /// Completes the recall: it shows the hand sprite again, destroys the projectile and clears
    /// shieldThrowTemp, so the next case 5 throws a new shield.
    /// </summary>
    public void ShieldThrowGet()
    {
        if (shieldThrowTemp)
        {
            ((Character)_creature).RightHandSprite.color = Color.white;
            Destroy(shieldThrowTemp.gameObject);
            shieldThrowTemp = null;
        }
    }

    /// <summary>
    /// Fires count arrows 0.14 s apart in the direction faced when the volley began. Damage is
    /// Damage (plus Shield Armor for players) × (1 + 0.02 × huntStrAtck2) and halves after each
    /// arrow, e.g. 20 at level 10 gives 24, 12, 6. Each arrow has a 50% chance of its crit flag.
    /// </summary>
    private IEnumerator HUNTER_MultiArch(int count)
    {
        if (!controlled)
        {
            yield break;
        }

        float damage = _creature.Damage;
        if (this is PlayerController)
        {
            damage += ((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0f;
        }

        damage *= 1 + 0.02f * huntStrAtck2;
        var right = myTransform.right;
        while (count > 0)
        {
            ArrowController cont = (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, myTransform.position + myTransform.right / 8f, Quaternion.identity, 0) : Instantiate(arrowGo, myTransform.position + myTransform.right / 8f, Quaternion.identity)).GetComponent<ArrowController>();

            cont.Init(right, _creature.faction, damage, 1f, 1, 1, 1f, 0f, 1, SFXController.Instance, UnityEngine.Random.value < 0.5f, this);
            damage /= 2;
            // staing 0 freezes movement and rotation and blocks new attacks while the volley
            // lasts; it is set back to 1 after the last arrow.
            staing = 0f;
            count--;
            yield return new WaitForSeconds(0.14f);
        }

        staing = 1f;
    }

    //----------------
    //   ARCHER
    //----------------

    public void BackRollEvent(float speed)
    {
        if (speed == 0f)//behind from unavailable animation
        {
            return;
        }

        // Hunters roll forward through FrontRollEvent, and the other classes roll backward here;
        // speed is the roll length.
        if ((_creature as Character).charClass == CharacterClasses.HUNTER)
        {
            FrontRollEvent(speed);
        }
        else
        {
            if (_creature.ST_cur >= _creature.attackSTPrice)
            {
                // Roll length grows 6% per archSpec3 level (× 1.6 at level 10), and each roll
                // costs one attackSTPrice.
                speed *= 1f + 0.06f * archSpec3;
                _creature.ST_cur -= _creature.attackSTPrice;

                Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2f);

                RaycastHit2D hit;
                // If a wall lies within the roll, the length is cut to the distance to a point
                // half a unit in front of the hit, so the roll stops half a unit short of the
                // wall.
                if (hit = Physics2D.Raycast(myTransform.position, -myTransform.right, speed, obstaclesLayer))
                {
                    speed = Vector2.Distance(myTransform.position, ((Vector2)hit.point + ((Vector2)myTransform.right / 2)));
                }

                // Translate works in local space by default, so -right moves straight backward
                // from the facing.
                myTransform.Translate(-Vector2.right * speed);
                Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);
            }
            else
            {
                NoMana();
            }
        }
    }


    //-------------
    //   HUNTER
    //-------------
    
    public void HunterAttack()
    {
        if (_creature.HitSound.Length > 0)
        {
            SFXController.Instance.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], SFXController.Instance.transform.position);
        }
        else if (_creature.HitSound.Length > 0)
        {
            SFXController.Instance.PlaySFX(_creature.HitSound[0], SFXController.Instance.transform.position);
        }

        _creature.ST_cur -= 2;
        
        // Hunter thrust: a ray of attackDistance × 2.3 along the facing hits every target on the
        // line, not only the first. Each call costs 2 stamina whether or not it hits.
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, transform.right, _creature.attackDistance * 2.3f, targets))
        {
            if (hit.transform.GetComponent<Creature>() && !ObstacleToTarget(hit.transform.position))
            {
                Creature ai = hit.transform.GetComponent<Creature>();
                if (ai.faction != _creature.faction)
                {
                    ai.stunningMod = attackStunningMod;
                    if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    {
                        ai.AddPoison(AttackDebuff);
                    }
                    if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE) && _creature.HP_cur < _creature.HP_max)
                    {
                        // AI with VAMPIRE heal half of Damage for each target hit while hurt.
                        _creature.HP_cur += _creature.Damage / 2;
                        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage / 2), Color.green, 1f);
                    }

                    float damage = _creature.Damage * attackDamageMod + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f);

                    float randVal = UnityEngine.Random.value;

                    // huntAtckBlood: when the blow is expected to kill, a 0.7 + 0.01 × level
                    // chance heals the hunter by (0.2 + 0.01 × level) of the target's max HP. For
                    // example, at level 10 against a 50 HP foe there is an 80% chance to heal 15
                    // HP.
                    if ((_creature is Character) && ((Character)_creature).charClass == CharacterClasses.HUNTER && hunterSkill_Speed == HunterSkillsSpeed.huntAtckBlood && damage >= ai.HP_cur)
                    {
                        if (randVal < 0.7f + 0.01f * huntSpAtck2)
                        {
                            _creature.HP_cur += ai.HP_max * (0.2f + 0.01f * huntSpAtck2);
                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(ai.HP_max * (0.2f + 0.01f * huntSpAtck2)), Color.green, 1f);
                        }
                    }

                    if (stunAttack)
                    {
                        if (!(ai is Mob) || (ai as Mob).mobPriority != Mob.MobPriority.boss)
                        {
                            ai.AddEffect(_creature.stuning);
                        }
                    }
                    
                    ai.SetDamage(damage, (_creature is Character) ? ((Character)_creature).CriticalChance : 1f, false, this, false, false, null, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

                    ai.ctrl.PushMeFromPoint(myTransform.position, 0.75f);
                }
            }
            else if (hit.transform.GetComponent<Container>() && !ObstacleToTarget(hit.transform.position, false))
            {
                if (_creature is Character && (_creature as Character).Weapon)
                {
                    if (hit.transform.GetComponent<Container>().DamageParticles)
                    {
                        Destroy(Instantiate(hit.transform.GetComponent<Container>().DamageParticles, hit.point, Quaternion.identity), 1f);
                    }
                    hit.transform.GetComponent<Container>().SetDamage(1f, (this is AIController), Creature.WeaponEffects_Contains((_creature as Character).Weapon.effects, WeaponEffects.destroyContainers));
                }
                else
                {
                    if (hit.transform.GetComponent<Container>().DamageParticles)
                    {
                        Destroy(Instantiate(hit.transform.GetComponent<Container>().DamageParticles, hit.point, Quaternion.identity), 1f);
                    }
                    hit.transform.GetComponent<Container>().SetDamage(1f, (this is AIController), false);
                }
            }
            else if (hit.transform.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(hit.transform.position))
            {
                hit.transform.GetComponent<ActivateOnAttack>().SetDamage(_creature);
            }
        }
    }

    /// <summary>
    /// Maps the hunter special to its animation trigger on press. The matching work is in
    /// BackRollEvent/FrontRollEvent, ThrowKnives and HunterSign.
    /// </summary>
    public void HunterSpecial(bool press)
    {
        if (press)
        {
            if (hunterSkill_Special == HunterSkillsSpecial.huntSpecStep)//roll
            {
                anim.SetTrigger("BackRoll");
            }
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecThrow)//knives
            {
                anim.SetTrigger("knives360");
            }
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecSign)
            {
                anim.SetTrigger("hunterSpec");
            }
        }
       
    }

    /// <summary>
    /// Shared handler for the hunterSpec trigger: berserkers apply BersSpec, necromancers place a
    /// rune, and hunters mark nearby enemies.
    /// </summary>
    public void HunterSign()
    {
        if ((_creature as Character).charClass == CharacterClasses.BERSERKER)
        {
            BersSpec();
            return;
        }
        else if ((_creature as Character).charClass == CharacterClasses.NECROM)
        {
            Necr_StrAttack_RUNES();
            return;
        }

        // Radius is 3 × (1 + 0.1 × level), e.g. 4.5 at level 5, and the debuff copy gets +0.03
        // value per level.
        Collider2D[] tempColl = Physics2D.OverlapCircleAll(transform.position, 3f * (1f + huntSpec3 * 0.1f));
        var tempDebuff = ScriptableObject.CreateInstance<Debuff>();
        tempDebuff.CopyEffect(hunterSignDebuff);
        tempDebuff.value += (huntSpec3 * 0.03f);
        foreach (Collider2D col in tempColl)
        {
            // Each marked enemy costs 2 stamina. Marking stops once stamina reaches 0, so enemies
            // later in the overlap order may stay unmarked.
            if (_creature.ST_cur <= 0f)
            {
                return;
            }

            // Enemies that already carry this debuff or are out of sight are skipped and cost
            // nothing.
            if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction && !col.GetComponent<Creature>().BuffsContains(tempDebuff) && !ObstacleToTarget(col.transform.position))
            {
                _creature.ST_cur -= 2;
                col.GetComponent<Creature>().AddEffect(tempDebuff);
                GameObject particles = Instantiate(hunterSignParticles, col.transform);
                particles.transform.localScale = Vector3.one;
                particles.transform.localPosition = Vector2.zero;
                // The particles are parented to the target and removed when the debuff time ends.
                Destroy(particles, tempDebuff.time);
            }
        }
        return;
    }

    /// <summary>
    /// Hunter forward dash that ends with a small area hit. Its length grows 6% per huntSpec1 level
    /// and, when a target is set, is clamped between 0.5 and the distance to that target.
    /// </summary>
    public void FrontRollEvent(float speed)
    {
        if (speed == 0f)//behind from unavailable animation
        {
            return;
        }

        if (_creature.ST_cur >= _creature.attackSTPrice)
        {
            speed *= 1f + 0.06f * huntSpec1;
            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2f);
            Debug.DrawRay(myTransform.position, myTransform.right * speed, Color.blue, 0.5f);

            if (target != null)
            {
                speed = Mathf.Clamp(speed, 0.5f, Vector2.Distance(myTransform.position, target.position));
            }


            // A wall within the dash cancels both the movement and its stamina cost, but the area
            // hit below still happens at the current spot.
            if (Physics2D.Raycast(myTransform.position, myTransform.right, speed, obstaclesLayer))
            {
                Debug.DrawRay(myTransform.position, myTransform.right * speed, Color.red, 0.3f);
                speed = 0f;
            }
            else
            {
                _creature.ST_cur -= _creature.attackSTPrice;
            }

            transform.position = myTransform.position + myTransform.right * speed;

            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);

            // Radius is 1 + 0.05 × level, and enemies take flat damage of 0.5 + 0.1 × level (1.5
            // at level 10). Barrels only take damage within 1 unit.
            Collider2D[] tempColl = Physics2D.OverlapCircleAll(myTransform.position, 1f + 0.05f * huntSpec1);
            foreach(Collider2D col in tempColl)
            {
                if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction)
                {
                    col.GetComponent<Creature>().SetDamage(0.5f + 0.1f * huntSpec1, 1f, false, this);
                }
                else if (col.GetComponent<Container>() && (col.transform.position - myTransform.position).sqrMagnitude < 1f && col.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    //damage to barrel
                    col.GetComponent<Container>().SetDamage(1f, false, false);
                }
                else if (col.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(col.transform.position))
                {
                    col.GetComponent<ActivateOnAttack>().SetDamage(_creature);
                }
            }
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Hunter 360 throw, run on the owning client only. It first hits enemies within 1.2 units,
    /// then spawns knives in a pattern that grows with huntSpec2. Both parts deal Damage × (0.5 +
    /// 0.05 × level), and the throw costs one attackSTPrice.
    /// </summary>
    public void ThrowKnives()
    {
        if (!controlled)
        {
            return;
        }

        _creature.ST_cur -= _creature.attackSTPrice;

        float damage = _creature.Damage * (0.5f + 0.05f * huntSpec2);

        Collider2D[] tempColl = Physics2D.OverlapCircleAll(myTransform.position, 1.2f);
        foreach (Collider2D col in tempColl)
        {
            if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction)
            {
                col.GetComponent<Creature>().SetDamage(damage, 1f, false, this);
            }
        }

        // range only selects the pattern: levels below 5 throw 3 knives forward, 5 to 9 add 2
        // backward (5 knives), 10 to 14 throw 7, 15 to 19 throw 9, and 20 and up throw 11 covering
        // every side.
        float range = 3f + huntSpec2 * 0.4f;

        Vector2 spawnPos = myTransform.position;

        if (range < 5)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            return;
        }
        else if (range < 7)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up * 1/2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up * 1/2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            return;
        }
        else if (range < 9)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up * 1.5f, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up * 1.5f, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            return;
        }
        else if (range < 11)
        {
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);

            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
            return;
        }
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right + myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right - myTransform.up, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up * 1.5f, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up * 1.5f, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
        (photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, spawnPos, Quaternion.identity, 0) : Instantiate(arrowGoKnive, spawnPos, Quaternion.identity)).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up * 1 / 2, _creature.faction, damage,
                1f, 1, 1, 1f, 0f, 1, SFXController.Instance, false, this);
    }

    //------------------
    //   BERSERKER
    //------------------

    public void BersRotateAttackLoop(bool press)
    {
        // Starts or stops the berserker spin. Starting needs more than 4 stamina, stops stamina
        // regeneration and slows movement to 0.35 + 0.02 × level. Stopping restores regeneration
        // to 4 and speed to 1.
        if (press)
        {
            if (_creature.ST_cur <= 4f)
            {
                NoMana();
                return;
            }

            _creature.ST_reg = 0f;
            anim.SetBool("bersRotateLoop", true);
            speed_mod = 0.35f + 0.02f * bersStrAtck1;
            rotateAttackCor = BersRotateAttackCoroutine();
            StartCoroutine(rotateAttackCor);
        }
        else
        {
            if (rotateAttackCor != null)
            {
                _creature.ST_reg = 4f;
                anim.SetBool("bersRotateLoop", false);
                speed_mod = 1f;
                StopCoroutine(rotateAttackCor);
            }
        }
    }

    /// <summary>
    /// Handle of the running spin, used to stop it on release.
    /// </summary>
    private IEnumerator rotateAttackCor;

    /// <summary>
    /// Every 0.3 s it hits everything within 1 unit: enemies are pushed and take Damage ×
    /// attackDamageMod × (0.3 + 0.05 × level). Each tick costs 3 × (1 − 0.02 × level) stamina, e.g.
    /// 2.4 at level 10, about 8 per second. At 0 or below the spin ends with the same resets as a
    /// release.
    /// </summary>
    private IEnumerator BersRotateAttackCoroutine()
    {
        while (true)
        {
            foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 1f))
            {
                if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction)
                {
                    col.GetComponent<Controller>().PushMeFromPoint(myTransform.position, 1.5f);
                    col.GetComponent<Creature>().SetDamage(_creature.Damage * attackDamageMod * (0.3f + 0.05f * bersStrAtck1), 1f, this is AIController, this, false, false, null, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                }
                else if (col.GetComponent<Container>() && col.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    col.GetComponent<Container>().SetDamage(1f, this is AIController, false);
                }
                else if (col.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(col.transform.position))
                {
                    col.GetComponent<ActivateOnAttack>().SetDamage(_creature);
                }
            }

            _creature.ST_cur -= 3f * (1 - 0.02f * bersStrAtck1);
            if (_creature.ST_cur <= 0f)
            {
                anim.SetBool("bersRotateLoop", false);
                _creature.ST_reg = 4f;
                speed_mod = 1f;
                NoMana();
                rotateAttackCor = null;
                break;
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Trail shown during the berserker dash and hidden 0.2 s after it lands.
    /// </summary>
    public GameObject BersMoveToTargetTrail;
    /// <summary>
    /// The running dash, if any; starting a new dash stops the old one first.
    /// </summary>
    private IEnumerator bersMoveToTargetCoroutine;

    /// <summary>
    /// Picks a random visible enemy Creature on the targets layers within 4 × (1 + 0.05 ×
    /// bersStrAtck2) (5 units at level 5) and dashes to it. It needs 7 stamina, which the dash
    /// spends when it lands. With no valid enemy nothing happens and nothing is spent.
    /// </summary>
    private void BersMoveToTargetAttack()
    {
        if (_creature.ST_cur < 7f)
        {
            NoMana();
            return;
        }

        if (bersMoveToTargetCoroutine != null)
        {
            StopCoroutine(bersMoveToTargetCoroutine); 
        }

        var enemies_to_check = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, (4f * (1+ 0.05f * bersStrAtck2)),targets));
        if (enemies_to_check.Count > 0)
        {
            // Filters backward, so RemoveAt does not shift entries that have not yet been checked.
            for (int i = enemies_to_check.Count - 1; i >= 0; i--)
            {
                if (enemies_to_check[i] == null || !enemies_to_check[i].GetComponent<Creature>() || enemies_to_check[i].GetComponent<Creature>().faction == _creature.faction || ObstacleToTarget(enemies_to_check[i].transform.position))
                {
                    enemies_to_check.RemoveAt(i);
                }
            }
        }

        if(enemies_to_check.Count == 0)
        {
            return;
        }

        int index = UnityEngine.Random.Range(0,enemies_to_check.Count);        

        bersMoveToTargetCoroutine = BersMoveToTargetCoroutine(enemies_to_check[index].transform);
        StartCoroutine(bersMoveToTargetCoroutine);
    }

    /// <summary>
    /// Moves at 35 units per second until within about 0.22 units (squared 0.05) of the target,
    /// with the collider off so nothing stops it, then deals damage. The ray for passers-by starts
    /// at the start point, follows the facing at the start and spans the start distance. Those hit
    /// take 0.5 + 0.03 × level of the strike, while the target takes 1 + 0.05 × level with the crit
    /// flag set.
    /// </summary>
    private IEnumerator BersMoveToTargetCoroutine(Transform target)
    {
        GameManager.Instance.UseButton.gameObject.SetActive(false);
        BersMoveToTargetTrail.SetActive(true);
        Vector3 startPosition = transform.position;
        Vector3 direction = transform.right;
        float distance = Vector2.Distance(target.position, transform.position);
        Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1f);
        GetComponent<Collider2D>().enabled = false;

        while ((target.position - transform.position).sqrMagnitude > 0.05f)
        {
            transform.position = Vector2.MoveTowards(transform.position, target.position, Time.deltaTime * 35);
            yield return new WaitForEndOfFrame();
        }
        GetComponent<Collider2D>().enabled = true;
        Debug.DrawRay(startPosition, direction, Color.red, 1f);

        foreach (RaycastHit2D hit in Physics2D.RaycastAll(startPosition, direction, distance, targets))
        {
            if (hit.transform != transform && hit.transform != target && hit.transform.GetComponent<Creature>() && hit.transform.GetComponent<Creature>().faction != _creature.faction)
            {
                hit.transform.GetComponent<Creature>().SetDamage((_creature.Damage * attackDamageMod + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * (0.5f + 0.03f * bersStrAtck2), 1f, this is AIController, this);
            }
        }

        target.GetComponent<Creature>().SetDamage((_creature.Damage * attackDamageMod + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * (1f + 0.05f * bersStrAtck2), 1f, this is AIController, this, true, false, null, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

        Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1f);
        _creature.ST_cur -= 7f;

        bersMoveToTargetCoroutine = null;

        yield return new WaitForSeconds(0.2f);

        BersMoveToTargetTrail.SetActive(false);
    }

    public void CheckBerserkerSpecials(float hp_max)
    {
        _creature.CheckBerserkerSpecials(hp_max);
    }

    /// <summary>
    /// Heals (0.05 + 0.01 × level) of hpMax, rounded up, and doubles it on a crit whose chance is
    /// 0.08 + 0.02 × level. For example, hpMax 200 at level 5 heals 20 HP, with an 18% chance of
    /// 40.
    /// </summary>
    public void BersSpecAddHP(float hpMax)
    {
        int val = Mathf.CeilToInt(hpMax * (0.05f + bersSpec3 * 0.01f));
        bool crit = UnityEngine.Random.value < 0.08f + bersSpec3 * 0.02f;
        _creature.HP_cur += crit ? 2 * val : val;
        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + (crit ? 2 * val : val).ToString(), Color.green, 1f);
    }

    /// <summary>
    /// Uses the hunterSpec trigger shared with the hunter; HunterSign sends berserkers on to
    /// BersSpec.
    /// </summary>
    public void BersSpecFunction(bool press)
    {
        if (press)
        {
            anim.SetTrigger("hunterSpec");
        }
        
    }

    /// <summary>
    /// Applies one of three self-buffs built from the templates with the Buff copy constructor, so
    /// the templates stay unchanged. It needs more than 10 stamina but spends none here. For
    /// example, bersSpecAngry at level 10 adds 0.1 to value and 2 s to time.
    /// </summary>
    private void BersSpec()
    {
        if (_creature.ST_cur > 10)
        {
            Buff buff;
            switch (bersSkill_Special)
            {                
                case BerserkerSkillsSpecial.bersSpecAngry:
                    buff = new Buff(BersRage);
                    buff.value += bersSpec1 * 0.01f;
                    buff.time += bersSpec1 * 0.2f;
                    buff.timeReal = buff.time;
                    _creature.AddEffect(buff, true);
                    break;
                case BerserkerSkillsSpecial.bersSpecMad:
                    buff = new Buff(BersCombatMad);
                    buff.value += bersSpec2 * 0.02f;
                    buff.time += bersSpec2 * 0.2f;
                    buff.timeReal = buff.time;
                    _creature.AddEffect(buff, true);
                    break;
                case BerserkerSkillsSpecial.bersSpecBloodHP:
                    buff = new Buff(BersVampHP);
                    buff.time += bersSpec3 * 0.3f;
                    buff.timeReal = buff.time;
                    _creature.AddEffect(buff, true);
                    break;
            }
        }
        else
        {
            NoMana();
        }
    }


    //-------------
    //   WIZARD
    //-------------

    public void WizEvent(int index)
    {
        // Casts the wizard or necromancer spell for index 0, 1 or 2, on the owning client only. AI
        // mobs instead run their magic or run-attack behaviour and return.
        if (!controlled)
        {
            return;
        }

        // A shield lowers every stamina cost below by attackSTPrice × DamageDefence and adds the
        // same amount to heals. For example, price 5 with DamageDefence 0.2 gives shieldMod 1, so
        // the control spell costs (5 − 1) × 3 = 12.
        float shieldMod = 0f;
        if (_creature is Character && (Character)_creature && ((Character)_creature).Shield != null)
        {
            shieldMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
        }

        if (this is AIController)//Mob is use attack animation
        {
            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_DEBUFF) || ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_BUFF))
            {
                ((AIController)this).MagicEvent();
                Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2f);
                SFXController.Instance.PlaySFX(_creature.WizHealSound, SFXController.Instance.transform.position);
            }
            else if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.RUN_ATTACK))
            {
                ((AIController)this).RunAttackEvent();
            }
            return;
        }

        float hp_dmg = 1f;

        // A cast with less than 1.5 stamina still works, but at 40% damage.
        if (_creature.ST_cur < 1.5f)
        {
            hp_dmg = 0.4f;
        }

        if (_creature is Character && (_creature as Character).charClass == CharacterClasses.NECROM)
        {
            if (index == 0)
            {
                if (NecroSPD == NecromSkillSpeed.necrSpdDarkSphere)
                {
                    // Prefab tier by level: 0 below 10, 1 from 10, 2 from 20.
                    int arrowIndex = 0;
                    if (necrSpAtck1 >= 20)
                    {
                        arrowIndex = 2;
                    }
                    else if (necrSpAtck1 >= 10)
                    {
                        arrowIndex = 1;
                    }

                    var darkSphere = (photonArrowSpawn ? PhotonNetwork.Instantiate(necroArrows[arrowIndex].name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(necroArrows[arrowIndex], myTransform.position + myTransform.right / 2, Quaternion.identity));
                    darkSphere.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.02f * necrSpAtck1) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * hp_dmg, attackStunningMod, 1, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    // Apply chance is 3 + 0.5 × level, e.g. 13 at level 20.
                    darkSphere.GetComponent<ArrowController>().debuffChance = 3f + 0.5f * necrSpAtck1;
                }
                else if (NecroSPD == NecromSkillSpeed.necrSpdSoul)
                {
                    (photonArrowSpawn ? PhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity)).GetComponentInChildren<ArrowController>().Init(myTransform.right, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * hp_dmg, attackStunningMod, 1, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 1.4f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    if (necrSpAtck3 == 25) // проверка 3 перка (чтобы был тройной выстрел)
                    {
                        (photonArrowSpawn ? PhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity)).GetComponentInChildren<ArrowController>().Init(myTransform.right + myTransform.up * 0.15f, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.03f*necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * 0.4f * hp_dmg, attackStunningMod, 1, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 1f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                        (photonArrowSpawn ? PhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity)).GetComponentInChildren<ArrowController>().Init(myTransform.right - myTransform.up * 0.15f, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * 0.4f * hp_dmg, attackStunningMod, 1, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 1f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    }
                    else if (necrSpAtck3 >= 12) // проверка 2 перка (добивка душой)
                    {
                        (photonArrowSpawn ? PhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity)).GetComponentInChildren<ArrowController>().Init(myTransform.right + myTransform.up * UnityEngine.Random.Range(-0.1f, 0.1f) * 3, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * 0.65f * hp_dmg, attackStunningMod, 1, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 1.3f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    }
                }
                // Each necromancer speed cast costs 2 stamina whichever projectile was chosen, and
                // is not gated on current stamina.
                _creature.ST_cur -= 2;
            }

            if (index == 2)
            {
                // Needs 16 stamina; Necr_SpawnPet then spends 14.
                if (_creature.ST_cur >= 16)
                {
                    Necr_SpawnPet();
                }
                else
                {
                    NoMana();
                }
                
            }
        }
        else
        {

            if (index == 0)
            {
                // Needs more than 1 stamina and costs 2.
                if (_creature.ST_cur > 1)
                {
                    _creature.ST_cur -= 2;

                    // Non-wizards and wizards without a speed upgrade throw the fireball, dealing
                    // (Damage × mod × (1 + 0.05 × wizSpAtck1) + WeaponDamage) × hp_dmg.
                    if (!(_creature is Character) || (_creature as Character).charClass != CharacterClasses.WIZARD || wizardSkill_Speed == WizardSkillsSpeed.speedWizNoAditional)
                    {
                        (photonArrowSpawn ? PhotonNetwork.Instantiate(fireball.name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(fireball, myTransform.position + myTransform.right / 2, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck1) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * hp_dmg, attackStunningMod, 1, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 1.5f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    }
                    else if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightball)
                    {
                        (photonArrowSpawn ? PhotonNetwork.Instantiate(lightball.name, myTransform.position + myTransform.right / 2, Quaternion.identity, 0) : Instantiate(lightball, myTransform.position + myTransform.right / 2, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck2) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * hp_dmg, attackStunningMod, 2 + Mathf.FloorToInt(wizSpAtck2 / 2), (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 2f, 2 + Mathf.FloorToInt(wizSpAtck2 / 2), SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    }
                    else if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightblade)
                    {
                        (photonArrowSpawn ? PhotonNetwork.Instantiate(lightsword.name, myTransform.position + myTransform.right / 4, Quaternion.identity, 0) : Instantiate(lightsword, myTransform.position + myTransform.right / 4, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (_creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0f)) * hp_dmg, attackStunningMod, 10, (_creature is Character) ? (_creature as Character).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, false, this, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                    }
                }
                else
                {
                    NoMana();
                }

            }
        
            if (index == 1)
            {
                // The copy-attack shield is a free toggle with no stamina check.
                if (wizardSkill_Strength == WizardSkillsStrength.strengthWizCopyAttack)
                {
                    wizShield.SetActive(!wizShield.activeInHierarchy);
                    SFXController.Instance.PlaySFX(_creature.WizShieldSound, SFXController.Instance.transform.position);
                }
                else if (_creature.ST_cur > ((_creature.attackSTPrice - shieldMod) * 3))
                {
                    if (wizardSkill_Strength == WizardSkillsStrength.strengthWizControl) //mob control
                    {
                        // Candidates are AI-controlled enemies within 4 units that are
                        // normal-priority mobs in sight and pass the level test: own level + 2 ×
                        // skill level ≥ theirs, or a roll of 3% + 1% per level. The highest-level
                        // candidate wins, and ties go to the nearest.
                        Transform enemy = null;
                        float dist = 99f;
                        foreach (var mob in Physics2D.OverlapCircleAll(myTransform.position, 4f))
                        {
                            if (mob.GetComponent<AIController>() && mob.GetComponent<Creature>().faction != _creature.faction)
                            {
                                if ((_creature.lvl + wizStrAtck1 * 2 >= mob.GetComponent<Creature>().lvl) || UnityEngine.Random.value < 0.03f + wizStrAtck1 * 0.01f)
                                {
                                    if ((mob.GetComponent<Mob>()?.mobPriority == Mob.MobPriority.normal) && !ObstacleToTarget(mob.transform.position))
                                    {
                                        // The current pick is kept if it has a higher level, or
                                        // the same level and is nearer; otherwise the new mob
                                        // replaces it. For example, given a level 3 mob at 2 units
                                        // and a level 5 at 3.5 units, the level 5 one is chosen.
                                        if (enemy != null && enemy.GetComponent<Creature>().lvl >= mob.GetComponent<Creature>().lvl)
                                        {
                                            if (enemy.GetComponent<Creature>().lvl != mob.GetComponent<Creature>().lvl)
                                            {
                                                continue;
                                            }

                                            if ((myTransform.position - mob.transform.position).sqrMagnitude >= dist)
                                            {
                                                continue;
                                            }
                                        }

                                        dist = (myTransform.position - mob.transform.position).sqrMagnitude;
                                        enemy = mob.transform;
                                    }
                                }

                            }
                        }

                        if (enemy != null)
                        {
                            // Stamina is only spent when a mob was found; a failed cast shows the
                            // fail text at no cost.
                            _creature.ST_cur -= ((_creature.attackSTPrice - shieldMod) * 3);
                            GameObject touch = Instantiate(controlParticles, enemy.position, Quaternion.identity);
                            touch.transform.SetParent(enemy);

                            SFXController.Instance.PlaySFX(_creature.WizCntrlSound, SFXController.Instance.transform.position);

                            if (controlledMob != null)
                            {
                                controlledMob.ControllOff();
                            }

                            controlledMob = enemy.GetComponent<AIController>();
                            // Control lasts 8 + level seconds, the same time written into
                            // ctrl_effect below.
                            controlledMob.Control(touch.transform, 8 + wizStrAtck1, gameObject.transform);

                            GameManager.Instance.PetUI.AddCompanion(controlledMob._creature, ctrl_icon);

                            ctrl_effect.time = 8 + wizStrAtck1;
                            ctrl_effect.timeReal = 8 + wizStrAtck1;
                            _creature.AddEffect(ctrl_effect, true);
                        }
                        else
                        {
                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), LanguageManager.Instance.GetTextValue("ui_fail"), Color.red, 1f);
                        }
                    }
                    else if (wizardSkill_Strength == WizardSkillsStrength.strengthWizDeadExplosion) //impact on corpses
                    {
                        _creature.ST_cur -= ((_creature.attackSTPrice - shieldMod) * 3);
                        // Toggles every active blood pool with a PoisonTrigger near the caster.
                        // dist is compared with the squared distance, so the radius is its square
                        // root; at level 2, dist is 16, a radius of 4 units.
                        GameObject[] bloods = GameManager.Instance.bloodsGo.ToArray();
                        float dist = 12f + wizStrAtck2 * 2f;
                        foreach (GameObject blood in bloods)
                        {
                            if (blood && blood.activeInHierarchy)
                            {
                                if ((blood.transform.position - myTransform.position).sqrMagnitude < dist && blood.GetComponent<PoisonTrigger>())
                                {
                                    float rd = Random.Range(0f, 0.5f);
                                    float rd1 = Random.Range(0f, 0.2f);
                                    // Green-tinted pools poison and red-tinted ones do not; the
                                    // mode alternates on each cast.
                                    if (wizPoison)
                                    {
                                        blood.GetComponent<SpriteRenderer>().color = new Color(rd1, 1f - rd, rd1, Random.Range(0.75f, 1f));
                                        blood.GetComponent<PoisonTrigger>().UsePoisoning = true;
                                    }
                                    else
                                    {
                                        blood.GetComponent<SpriteRenderer>().color = new Color(1f - rd1, 0.3f - rd1, 0.3f - rd1, Random.Range(0.6f, 1f));
                                        blood.GetComponent<PoisonTrigger>().UsePoisoning = false;
                                    }
                                }
                            }
                        }

                        wizPoison = !wizPoison;
                    }
                }
                else
                {
                    NoMana();
                }
            }

            if (index == 2)
            {
                if (wizardSkill_Special == WizardSkillsSpecial.heal)
                {
                    // Heal costs (price − shieldMod) × 4 and restores price + shieldMod +
                    // wizStrAtck3; nothing is spent at full HP. For example, price 5, shieldMod 1
                    // and level 3 cost 16 and heal 9.
                    if (_creature.ST_cur >= (_creature.attackSTPrice - shieldMod) * 4)
                    {
                        if (_creature.HP_cur < _creature.HP_max)
                        {
                            Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2f);
                            SFXController.Instance.PlaySFX(_creature.WizHealSound, SFXController.Instance.transform.position);
                            _creature.ST_cur -= ((_creature.attackSTPrice - shieldMod) * 4);
                            _creature.HP_cur += (_creature.attackSTPrice + shieldMod) + wizStrAtck3;
                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + (int)((_creature.attackSTPrice + shieldMod) + wizStrAtck3) + "HP", Color.green, 1f);
                        }
                    }
                    else
                    {
                        NoMana();
                    }
                    
                }
                else if (wizardSkill_Special == WizardSkillsSpecial.inferno)
                {
                    // Inferno costs (price − shieldMod) × 2 and hits every visible enemy within 3
                    // + 0.05 × level for attackDamage × (1 + 0.1 × level), e.g. × 2 at level 10.
                    if (_creature.ST_cur > ((_creature.attackSTPrice - shieldMod) * 2))
                    {
                        _creature.ST_cur -= ((_creature.attackSTPrice - shieldMod) * 2);

                        GameObject fireExp = Instantiate(fireExpl, myTransform.position, Quaternion.identity);
                        fireExp.transform.SetParent(myTransform);
                        Destroy(fireExp, 1f);

                        Collider2D[] tempColl = Physics2D.OverlapCircleAll(myTransform.position, 3f + 0.05f * wizSpec1);
                        foreach (Collider2D col in tempColl)
                        {
                            if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction && !ObstacleToTarget(col.transform.position))
                            {
                                col.GetComponent<Creature>().SetDamage(_creature.attackDamage * (1f + 0.1f * wizSpec1), 1f, false, this, false, false, null, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);
                            }
                            else if (col.GetComponent<Container>() && !ObstacleToTarget(col.transform.position, false) && col.GetComponent<Container>().canBeDestroyedByTrap)
                            {
                                col.GetComponent<Container>().SetDamage(_creature.attackDamage, false, false);
                            }
                            else if (col.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(col.transform.position))
                            {
                                col.GetComponent<ActivateOnAttack>().SetDamage(_creature);
                            }
                        }
                        CameraController.Instance.Stop();
                        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                        CameraController.Instance.Shake(0.2f, 0.35f);
                        if (_creature.ExplosionSound)
                        {
                            SFXController.Instance.PlaySFX(_creature.ExplosionSound, SFXController.Instance.transform.position);
                        }

                    }
                    else
                    {
                        NoMana();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hold-and-release handler for the wizard special. While staing is 0 (a heal or inferno cast
    /// in progress), new presses are ignored. invincibility keeps a flame burning in front while
    /// held; heal and inferno only start the cast animation and freeze the wizard with Staing(0).
    /// </summary>
    public void WizSpecial(bool press)
    {
        float shieldMod = 0f;
        if (_creature is Character && (Character)_creature && ((Character)_creature).Shield != null)
        {
            shieldMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
        }

        if (staing == 0f && (press))
        {
            return;
        }
        if (wizardSkill_Special == WizardSkillsSpecial.invincibility)
        {
            // Holding needs 3.5 stamina. The press spends 1.5, and FireTimedDamage then draws more
            // on each tick while regeneration is off.
            darkFlame.SetActive(press && _creature.ST_cur >= 3.5f);
            anim.SetBool("WizSpecial", press && _creature.ST_cur >= 3.5f);
            if (press && _creature.ST_cur >= 3.5f)
            {
                _creature.ST_cur -= 1.5f;
                speed_mod = 0.1f;
                _creature.ST_reg = 0f;
                _wizFireCoroutine = FireTimedDamage(0.35f);
                StartCoroutine(_wizFireCoroutine);
            }
            else if (!press)
            {
                speed_mod = 1f;
                _creature.ST_reg = 4f;
                if (_wizFireCoroutine != null)
                {
                    StopCoroutine(_wizFireCoroutine);
                }
            }
            else if (_creature.ST_cur < 3.5f)
            {
                NoMana();
            }
        }
        else
        {
            if (press && wizardSkill_Special == WizardSkillsSpecial.heal)
            {
                anim.SetTrigger("WizHeal");
                // Staing(0) stops Move, Rotate and new attacks until staing is set back above 0.
                Staing(0f);
            }
            else if (press && wizardSkill_Special == WizardSkillsSpecial.inferno)
            {
                if (_creature.ST_cur > ((_creature.attackSTPrice - shieldMod) * 2))
                {
                    anim.SetTrigger("WizHeal");
                    Staing(0f);
                }
                else
                {
                    NoMana();
                }
            }
        }
    }

    /// <summary>
    /// Feedback for refused actions. Only players see the localised no-mana popup; for other
    /// controllers this does nothing.
    /// </summary>
    protected void NoMana()
    {
        if (this is PlayerController)
        {
            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("ui_noMP"), Color.cyan, 1.5f);
        }
    }

    /// <summary>
    /// The running flame coroutine, stopped when the special is released.
    /// </summary>
    private IEnumerator _wizFireCoroutine;

    /// <summary>
    /// Every cooldown seconds, while stamina exceeds (price − shield bonus) / 3, it spends that
    /// amount and hits everything in sight within 2 units of a point 2 units ahead. Enemies take
    /// Damage × (0.5 + 0.1 × wizSpec2) and are pushed. When stamina runs out, it releases the
    /// special itself, which also stops this coroutine.
    /// </summary>
    private IEnumerator FireTimedDamage(float cooldown)
    {
        float stMod = 0f;
        if (_creature is Character && (Character)_creature && ((Character)_creature).Shield != null)
        {
            stMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
        }

        while (cooldown > 0f)
        {
            if (_creature.ST_cur > ((_creature.attackSTPrice - stMod) / 3) && _creature.HP_cur > 0)
            {
                _creature.ST_cur -= ((_creature.attackSTPrice - stMod) / 3);

                Collider2D[] tempColl = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right * 2f, 2f);
                SFXController.Instance.PlaySFX(_creature.FireCoroutineSound[Random.Range(0, _creature.FireCoroutineSound.Length)], myTransform.position);
                foreach (Collider2D col in tempColl)
                {
                    if (!ObstacleToTarget(col.transform.position))
                    {
                        if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction)
                        {
                            col.GetComponent<Creature>().SetDamage(_creature.Damage * (0.5f + 0.1f * wizSpec2), 1f, false, this);
                            col.GetComponent<Controller>().PushMeFromPoint(myTransform.position, 0.8f);
                        }
                        else if (col.GetComponent<Container>() && col.GetComponent<Container>().canBeDestroyedByTrap)
                        {
                            col.GetComponent<Container>().SetDamage(0.75f, false, false);
                        }
                        else if (col.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(col.transform.position))
                        {
                            col.GetComponent<ActivateOnAttack>().SetDamage(_creature);
                        }
                        
                    }
                }
                yield return new WaitForSeconds(cooldown);
            }
            else
            {
                NoMana();
                WizSpecial(false);
                // cooldown doubles as the loop flag, so setting it to zero ends the loop.
                cooldown = 0f;
            }
        }
    }

    /// <summary>
    /// Acts only when press differs from the current state, so repeated press or release calls are
    /// ignored. Starting needs 1 stamina, costs 2, slows movement to 0.4 and stops regeneration.
    /// Stopping restores both and ends the drain coroutine.
    /// </summary>
    public void Necr_AttackSpd_Health(bool press)
    {
        if (necrBreathActive != press)
        {
            necroFire.SetActive(press && _creature.ST_cur >= 1f);
            anim.SetBool("WizSpecial", press && _creature.ST_cur >= 1f);
            if (press && _creature.ST_cur >= 1f)
            {
                _creature.ST_cur -= 2f;
                speed_mod = 0.4f;
                _creature.ST_reg = 0f;
                _necroHealCoroutine = StartCoroutine(NecroHealCoroutine(0.35f));
            }
            else
            {
                speed_mod = 1f;
                _creature.ST_reg = 4f;
                if (_necroHealCoroutine != null)
                {
                    StopCoroutine(_necroHealCoroutine);
                    _necroHealCoroutine = null;
                }
            }

            necrBreathActive = press;
        }

    }

    /// <summary>
    /// Drain coroutine handle, cleared when the breath is stopped.
    /// </summary>
    private Coroutine _necroHealCoroutine;
    /// <summary>
    /// Whether the breath is on; Necr_AttackSpd_Health compares press against it.
    /// </summary>
    private bool necrBreathActive;

    /// <summary>
    /// Life drain along a 4-unit ray, costing 1 stamina per tick. While the caster is hurt, each
    /// enemy hit takes (Damage + half WeaponDamage for players) × attackDamageMod × (1 + 0.03 ×
    /// necrSpAtck2) × healMod, and the caster heals that damage × (0.06 + 0.01 × level) × healMod.
    /// At full HP the enemy takes 70% damage and nothing is healed.
    /// </summary>
    private IEnumerator NecroHealCoroutine(float cooldown)
    {
        float healMod = 0.4f;

        if ((_creature as Character) && (Character)_creature && ((Character)_creature).Weapon)
        {
            // Weapon SpeedAttack shortens the tick, e.g. 0.35 − (0.35 / 3) × 0.3 = 0.315 s.
            cooldown -= (cooldown/3) * ((Character)_creature).Weapon.SpeedAttack;
        }

        while (cooldown > 0f && necroFire.activeInHierarchy)
        {
            if (_creature.HP_cur > 0)
            {
                _creature.ST_cur -= 1f;
                RaycastHit2D[] hits = Physics2D.RaycastAll(myTransform.position, myTransform.right, 4f, targets);
                foreach (RaycastHit2D hit in hits)
                {
                    if (!ObstacleToTarget(hit.transform.position))
                    {
                        if (hit.transform.GetComponent<Creature>() && hit.transform.GetComponent<Creature>().faction != _creature.faction)
                        {
                            float attackDmg = (_creature.Damage + ((this is PlayerController) ? ((Character)_creature).WeaponDamage * 0.5f : 0f)) * attackDamageMod * (1 + 0.03f * necrSpAtck2);

                            if (_creature.HP_cur < _creature.HP_max)
                            {
                                hit.transform.GetComponent<Creature>().SetDamage(attackDmg * healMod, 1f, false, this, false, false, null, (_creature is Character && (_creature as Character).Weapon) ? (_creature as Character).Weapon.effects : null);

                                attackDmg *= 0.06f + 0.01f * necrSpAtck2;
                                _creature.AddHP(attackDmg * healMod);
                            }
                            else
                            {
                                hit.transform.GetComponent<Creature>().SetDamage(attackDmg * 0.7f * healMod, 1f, false, this);
                            }

                            // healMod ramps per enemy hit: +0.15 until it reaches 1, then +0.08
                            // until 1.4, then +0.03. The sequence runs 0.4, 0.55, 0.7, 0.85, 1.0,
                            // 1.08, 1.16 and so on.
                            if (healMod < 1f)
                            {
                                healMod += 0.15f;
                            }
                            else if (healMod < 1.4f)
                            {
                                healMod += 0.08f;
                            }
                            else
                            {
                                healMod += 0.03f;
                            }
                        }
                        else if (hit.transform.GetComponent<Container>())
                        {
                            //damage to barrel
                            hit.transform.GetComponent<Container>().SetDamage(1f, false, false);
                        }
                        else if (hit.transform.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(hit.transform.position))
                        {
                            hit.transform.GetComponent<ActivateOnAttack>().SetDamage(_creature);
                        }
                    }
                }
                if (SFXController.Instance && _creature.FireCoroutineSound.Length > 0)
                {
                    SFXController.Instance.PlaySFX(_creature.FireCoroutineSound[Random.Range(0, _creature.FireCoroutineSound.Length)], myTransform.position);
                }
                yield return new WaitForSeconds(cooldown);
            }

            // Ends when stamina falls below 1 or the caster dies; the call below then resets the
            // state as if the button were released.
            if (_creature.ST_cur < 1f || _creature.HP_cur <= 0f)
            {
                NoMana();
                cooldown = 0f;
            }

        }
        Necr_AttackSpd_Health(false);
    }

    /// <summary>
    /// Records the hold for UpdateTick. On release, a press that did not sacrifice a summon
    /// triggers the cast animation, and both hold values are reset for the next press.
    /// </summary>
    public void NecrSpecial(bool press)
    {
        specPressed = press;
        if (!press)
        {
            if (!specTimeDestroyed)
            {
                anim.SetTrigger("WizHeal");
            }

            specTimePress = 0f;
            specTimeDestroyed = false;
        }
    }

    /// <summary>
    /// Summons one minion of the active necromancer special. The skill level sets the summon cap
    /// and the prefab tier, and a MaxPets buff on the shield raises the cap. If the cap is already
    /// reached, the summon with the least HP is killed first. The new summon takes the skill level
    /// as its lvl and the caster's faction, follows the caster, survives scene loads and costs 14
    /// stamina.
    /// </summary>
    public void Necr_SpawnPet()
    {
        int cnt = 1;
        int index = 0;
        UpdateSpawnedMobsList();

        if (NecroSPEC == NecromSkillSpecial.necrSkeletonBosic)
        {
            // Skeleton cap: 1, then 2 from level 2, 3 from 4, 4 from 10, 5 from 18 and 6 from 25.
            if (necrSpec1 >= 25)
            {
                cnt = 6;
            }
            else if (necrSpec1 >= 18)
            {
                cnt = 5;
            }
            else if (necrSpec1 >= 10)
            {
                cnt = 4;
            }
            else if (necrSpec1 >= 4)
            {
                cnt = 3;
            }
            else if (necrSpec1 >= 2)
            {
                cnt = 2;
            }

            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null)
            {
                if (((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
                {
                    cnt += (int)((Character)_creature).Shield.newPetsBuff.value;
                }
            }

            // When the count is at or above the cap, the lowest-HP summon is killed. For example,
            // with cap 3 and summons at HP 20, 8 and 15, the 8 HP one dies.
            if (SpawnedMobs.Count > (cnt - 1))
            {
                int indexForRemove = 0;
                if (SpawnedMobs.Count > 1)
                {
                    float tempHP = 999f;
                    for (int i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < tempHP)
                        {
                            tempHP = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            indexForRemove = i;
                        }
                    }
                }

                SpawnedMobs[indexForRemove].GetComponent<Creature>().SetDamage(SpawnedMobs[indexForRemove].GetComponent<Creature>().HP_cur, 1f, false, null, false, false, null, null, true);
            }

            // Tier 0 below level 6, 1 from 6, 2 from 15. At 25, top tier 3 is used only while no
            // tier-3 skeleton exists, so a second one is not added while one lives.
            if (necrSpec1 >= 25)
            {
                if (SpawnedMobs.Count == 0 || (SpawnedMobs.Count > 0 && !ListContainsMob(SpawnedMobs, Skeletons[3].GetComponent<Mob>())))
                {
                    index = 3;
                }
                else
                {
                    index = 2;
                }
            }
            else if (necrSpec1 >= 15)
            {
                index = 2;
            }
            else if (necrSpec1 >= 6)
            {
                index = 1;
            }
        }
        else if (NecroSPEC == NecromSkillSpecial.necrSkeletonArcher)
        {
            // Archer cap: 1, then 2 from level 5, 3 from 12, 4 from 20 and 5 from 25. Tier 1 comes
            // from level 16, and tier 2 at 25 while no tier-2 archer exists.
            if (necrSpec2 >= 25)
            {
                cnt = 5;
            }
            else if (necrSpec2 >= 20)
            {
                cnt = 4;
            }
            else if (necrSpec2 >= 12)
            {
                cnt = 3;
            }
            else if (necrSpec2 >= 5)
            {
                cnt = 2;
            }

            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null)
            {
                if (((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
                {
                    cnt += (int)((Character)_creature).Shield.newPetsBuff.value;
                }
            }

            if (SpawnedMobs.Count > (cnt - 1))
            {
                int indexForRemove = 0;
                if (SpawnedMobs.Count > 1)
                {
                    float tempHP = 999f;
                    for (int i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < tempHP)
                        {
                            tempHP = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            indexForRemove = i;
                        }
                    }
                }

                SpawnedMobs[indexForRemove].GetComponent<Creature>().SetDamage(SpawnedMobs[indexForRemove].GetComponent<Creature>().HP_cur, 1f, false, null, false, false, null, null, true);
            }

            if (necrSpec2 >= 25)
            {
                if (SpawnedMobs.Count == 0 || (SpawnedMobs.Count > 0 && !ListContainsMob(SpawnedMobs, SkeletonArchers[2].GetComponent<Mob>())))
                {
                    index = 2;
                }
                else
                {
                    index = 1;
                }
            }
            else if (necrSpec2 >= 16)
            {
                index = 1;
            }
        }
        else if (NecroSPEC == NecromSkillSpecial.necrSkeletonZombie)
        {
            // Zombie cap: 1, then 2 from level 12 and 3 from 20. Tier 1 comes from level 4, 2 from
            // 16, and 3 at 25 while no tier-3 zombie exists.
            if (necrSpec3 >= 20)
            {
                cnt = 3;
            }
            else if (necrSpec3 >= 12)
            {
                cnt = 2;
            }

            if ((_creature as Character).Shield && (_creature as Character).Shield.newPetsBuff != null)
            {
                if ((_creature as Character).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
                {
                    cnt += (int)(_creature as Character).Shield.newPetsBuff.value;
                }
            }

            if (SpawnedMobs.Count > (cnt - 1))
            {
                int indexForRemove = 0;
                if (SpawnedMobs.Count > 1)
                {
                    float tempHP = 999f;
                    for (int i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < tempHP)
                        {
                            tempHP = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            indexForRemove = i;
                        }

                    }
                }

                SpawnedMobs[indexForRemove].GetComponent<Creature>().SetDamage(SpawnedMobs[indexForRemove].GetComponent<Creature>().HP_cur, 1f, false, null, false, false, null, null, true);
            }

            if (necrSpec3 >= 25)
            {
                if (SpawnedMobs.Count == 0 || (SpawnedMobs.Count > 0 && !ListContainsMob(SpawnedMobs, Zombies[3].GetComponent<Mob>())))
                {
                    index = 3;
                }
                else
                {
                    index = 2;
                }
            }
            else if (necrSpec3 >= 16)
            {
                index = 2;
            }
            else if (necrSpec3 >= 4)
            {
                index = 1;
            }

        }

        // Starts half a unit ahead and random-walks by up to 0.3 per axis until the line from the
        // caster is clear. After 26 blocked tries it falls back to the caster's own position.
        Vector2 spawnPos = transform.position + transform.right * 0.5f;
        int attempt = 0;

        do
        {
            spawnPos += new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));

            if(attempt > 25)
            {
                spawnPos = transform.position;
                break;
            }

            attempt++;
        }
        while (ObstacleToTarget(spawnPos));

        Creature creature = Instantiate(NecroSPEC == NecromSkillSpecial.necrSkeletonBosic ? Skeletons[index] : (NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? SkeletonArchers[index] : Zombies[index]), spawnPos, transform.rotation).GetComponent<Creature>();
        creature.lvl = (int)(NecroSPEC == NecromSkillSpecial.necrSkeletonBosic ? necrSpec1 : (NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? necrSpec2 : necrSpec3));
        creature.faction = _creature.faction;
        // Shield pet buffs other than MaxPets: Lvl_mod is added before Init, and any other type is
        // added after Init with its value set to a tenth of the new summon's HP_max.
        if ((this is PlayerController) && (_creature as Character).Shield && (_creature as Character).Shield.newPetsBuff != null && (_creature as Character).Shield.newPetsBuff.buffType != BuffTypes.MaxPets)
        {
            if ((_creature as Character).Shield.newPetsBuff.buffType == BuffTypes.Lvl_mod)
            {
                creature.AddEffect((_creature as Character).Shield.newPetsBuff);
                creature.Init();
            }
            else
            {
                creature.Init();
                Buff tempBuff = (_creature as Character).Shield.newPetsBuff;
                tempBuff.value = creature.HP_max / 10;
                creature.AddEffect(tempBuff);
            }
        }
        else
        {
            creature.Init();
        }

        creature.GetComponent<AIController>().followTarget = transform;
        creature.GetComponent<AIController>().firstTarget = true;
        creature.GetComponent<AIController>().OverlapTargets(false);
        SpawnedMobs.Add(creature.gameObject);

        GameManager.Instance.PetUI.AddCompanion(creature, creature.icon);
        // Also refreshes the list and pet UI of the local player's controller.
        GameManager.Instance.Player_Mine().ctrl.UpdateSpawnedMobsList();

        // Summons are kept across scene loads. SetSpawnedMobsPositions moves them back beside the
        // owner, and OnDestroy removes them with it.
        DontDestroyOnLoad(creature.gameObject);

        _creature.ST_cur -= 14f;
        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
        CameraController.Instance.Shake(0.1f, 0.15f);
        SFXController.Instance.PlaySFX(creature.DeathSound);
        Destroy(Instantiate(creature.bloodParticle, creature.transform.position, creature.transform.rotation), 1f);
    }

    /// <summary>
    /// Places every summon and pet near the owner, starting one unit ahead and random-walking by up
    /// to 0.5 per axis until in sight, or at the owner after 26 tries. It then reinitialises each
    /// with InitPetAfterLoad and, when addToUI is true, lists it in the pet UI. PetUI is looked up
    /// first if it is missing.
    /// </summary>
    public void SetSpawnedMobsPositions(bool addToUI = true)
    {
        if (GameManager.Instance && GameManager.Instance.PetUI == null)
        {
            GameManager.Instance.PetUI = GameManager.Instance.GetComponentInChildren<PetUI_container>();
        }

        UpdateSpawnedMobsList();

        if (SpawnedMobs.Count > 0)
        {
            for (int i = SpawnedMobs.Count - 1; i >= 0; --i)
            {
                Vector2 spawnPos = transform.position + transform.right;

                int attempt = 0;
                do
                {
                    spawnPos += new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));

                    if (attempt > 25)
                    {
                        spawnPos = transform.position;
                        break;
                    }

                    attempt++;
                }
                while (ObstacleToTarget(spawnPos));

                SpawnedMobs[i].transform.position = spawnPos;
                SpawnedMobs[i].GetComponent<AIController>().InitPetAfterLoad();

                if (GameManager.Instance && addToUI)
                {
                    GameManager.Instance.PetUI.AddCompanion(SpawnedMobs[i].GetComponent<Creature>(), SpawnedMobs[i].GetComponent<Creature>().icon);
                }
            }
        }

        if (Pets.Count > 0)
        {
            for (int i = Pets.Count - 1; i >= 0; --i)
            {
                Debug.Log("Try set position (" + Pets[i].gameObject.name + ")");
                Vector2 spawnPos = transform.position + transform.right;
                Debug.Log("default pos: " + spawnPos);

                int attempt = 0;
                do
                {
                    spawnPos += new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));

                    if (attempt > 25)
                    {
                        Debug.Log("fails too much");
                        spawnPos = transform.position;
                        break;
                    }

                    attempt++;
                }
                while (ObstacleToTarget(spawnPos));

                Debug.Log("result pos: " + spawnPos);
                Pets[i].transform.position = spawnPos;
                Pets[i].GetComponent<AIController>().InitPetAfterLoad();

                if (GameManager.Instance && addToUI)
                {
                    GameManager.Instance.PetUI.AddCompanion(Pets[i].GetComponent<Creature>(), Pets[i].GetComponent<Creature>().icon);
                }
            }
        }
    }

    /// <summary>
    /// Returns true if any entry's Creature has the same creatureID as mob; entries without a
    /// Creature are ignored.
    /// </summary>
    public static bool ListContainsMob(List<GameObject> list, Mob mob)
    {
        foreach (GameObject go in list)
        {
            if (go.GetComponent<Creature>() && go.GetComponent<Creature>().creatureID == mob.creatureID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes destroyed or inactive entries from both lists, destroying the inactive ones, then
    /// refreshes the pet UI. The loops run backward so RemoveAt does not skip entries, and Unity's
    /// == treats destroyed objects as null. Any exception inside is caught and discarded, so
    /// callers never see one.
    /// </summary>
    public void UpdateSpawnedMobsList()
    {
        try
        {
            if (SpawnedMobs.Count > 0)
            {
                for (int i = SpawnedMobs.Count - 1; i >= 0; --i)
                {
                    if (SpawnedMobs[i] == null || !SpawnedMobs[i].activeInHierarchy)
                    {
                        if (SpawnedMobs[i])
                        {
                            Destroy(SpawnedMobs[i].gameObject);
                        }
                        SpawnedMobs.RemoveAt(i);
                    }
                }
            }

            if (Pets.Count > 0)
            {
                for (int i = Pets.Count - 1; i >= 0; --i)
                {
                    if (Pets[i] == null || !Pets[i].activeInHierarchy)
                    {
                        if (Pets[i])
                        {
                            Destroy(Pets[i].gameObject);
                        }
                        Pets.RemoveAt(i);
                    }
                }
            }

            if (GameManager.Instance)
            {
                GameManager.Instance.PetUI.CheckComp();
                GameManager.Instance.CheckPetsUiRightButton();
            }
        }
        catch { }
    }

    /// <summary>
    /// Brings every summon and pet with a Creature to full HP by adding its missing amount.
    /// </summary>
    public void HealPets()
    {
        foreach (GameObject pet in SpawnedMobs)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddHP(pet.GetComponent<Creature>().HP_max - pet.GetComponent<Creature>().HP_cur);
            }
        }

        foreach (GameObject pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddHP(pet.GetComponent<Creature>().HP_max - pet.GetComponent<Creature>().HP_cur);
            }
        }
    }

    /// <summary>
    /// Adds the same HP value to every summon and pet with a Creature.
    /// </summary>
    public void HealPets(float value)
    {
        foreach (GameObject pet in SpawnedMobs)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddHP(value);
            }
        }

        foreach (GameObject pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddHP(value);
            }
        }
    }

    /// <summary>
    /// Applies the same effect instance to every summon and pet with a Creature.
    /// </summary>
    public void AddEffect_Pets(IEffect effect)
    {
        foreach (GameObject pet in SpawnedMobs)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddEffect(effect);
            }
        }

        foreach (GameObject pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddEffect(effect);
            }
        }
    }

    public void RemoveEffect_Pets(IEffect effect)
    {
        foreach (GameObject pet in SpawnedMobs)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().RemoveEffect(effect);
            }
        }

        foreach (GameObject pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().RemoveEffect(effect);
            }
        }
    }

    /// <summary>
    /// Makes every summon and pet search for targets again.
    /// </summary>
    public void Pets_OverlapTargets()
    {
        foreach (GameObject pet in SpawnedMobs)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<AIController>().OverlapTargets(false);
            }
        }

        foreach (GameObject pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<AIController>().OverlapTargets(false);
            }
        }
    }

    /// <summary>
    /// Only one rune exists at a time; creating a new one destroys the old.
    /// </summary>
    private GameObject NecrCurrentRune;
    /// <summary>
    /// Needs 12 stamina, which Necr_CreateRune spends.
    /// </summary>
    public void Necr_StrAttack_RUNES()
    {
        if (_creature.ST_cur >= 12)
        {
            Necr_CreateRune();
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Places the rune for the active strength skill near the caster, using the same random walk as
    /// summons, and sets its lifetime and effect by level. The caster is sealed with a copy of
    /// mp_seal for exactly that lifetime; for example, a spawner rune at level 10 lasts 4.5 + 5 =
    /// 9.5 s.
    /// </summary>
    public void Necr_CreateRune()
    {
        if (NecrCurrentRune != null)
        {
            Destroy(NecrCurrentRune);
        }

        Vector2 spawnPos = transform.position + transform.right;

        int attempt = 0;

        do
        {
            spawnPos += new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));

            if (attempt > 25)
            {
                spawnPos = transform.position;
                break;
            }

            attempt++;
        }
        while (ObstacleToTarget(spawnPos));

        _creature.ST_cur -= 12f;
        Debuff buff = ScriptableObject.CreateInstance<Debuff>();
        buff.CopyEffect(mp_seal);

        if (NecroSTR == NecromSkillStrength.necrStrSpaun)
        {
            NecrCurrentRune = Instantiate(necroRune_Spawner, spawnPos, Quaternion.identity);
            Destroy(NecrCurrentRune, 4.5f + necrStrAtck1 * 0.5f);

            buff.time = 4.5f + necrStrAtck1 * 0.5f;
        }
        else if (NecroSTR == NecromSkillStrength.necrStrBlood)
        {
            NecrCurrentRune = Instantiate(necroRune_Blood, spawnPos, Quaternion.identity);
            Destroy(NecrCurrentRune, 8f + necrStrAtck2 * 0.5f);
            NecrCurrentRune.GetComponent<DeBuffZone>().Init();
            // Blood rune effect is 1 + 0.01 × level, e.g. 1.1 at level 10.
            NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 1.0f + 0.01f * necrStrAtck2;

            buff.time = 8f + necrStrAtck2 * 0.5f;
        }
        else if (NecroSTR == NecromSkillStrength.necrStrRessurection)
        {
            NecrCurrentRune = Instantiate(necroRune_Ressurection, spawnPos, Quaternion.identity);
            Destroy(NecrCurrentRune, 7f + necrStrAtck3 * 0.5f);
            NecrCurrentRune.GetComponent<DeBuffZone>().Init();
            // Resurrection rune effect is 0.4 + 0.02 × level, e.g. 0.6 at level 10.
            NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 0.4f + 0.02f * necrStrAtck3;

            buff.time = 7f + necrStrAtck3 * 0.5f;
        }
        buff.timeReal = buff.time;
        _creature.AddEffect(buff, true);
        SFXController.Instance.PlaySFX(_creature.WizShieldSound);
    }
    //---------------
    //---------------

    private float stepNext = 0f;
    /// <summary>
    /// Seconds between footstep sounds: 0.45 while walking and 0.2 while running.
    /// </summary>
    private float stepTime = 0.45f;
    /// <summary>
    /// Run multiplier in Move, ramping between 1 and 1.35.
    /// </summary>
    protected float runSpeed = 1f;

    /// <summary>
    /// Cached transform, assigned in OnEnable.
    /// </summary>
    protected Transform myTransform;
    private Collider2D[] colls;
    private float minRange;
    /// <summary>
    /// Nearest enemy chosen by SetTarget. RotateToTarget faces it, and FrontRollEvent limits the
    /// dash length to it.
    /// </summary>
    private Transform target;
    private Vector3 direction;
    /// <summary>
    /// The thrown shield projectile while it is out, null otherwise.
    /// </summary>
    private ArrowController shieldThrowTemp;
    /// <summary>
    /// canMove is cleared during pushes, and Move, RotateToTarget and Rotate do nothing while it is
    /// false. run is true while the run panel is held in Move.
    /// </summary>
    public bool canMove = true, run;
    /// <summary>
    /// debugController turns on the debug lines in ObstacleToTarget and the speed logs in Move.
    /// stunAttack makes melee and hunter hits stun non-boss targets; AttackRPC clears it on each
    /// attack.
    /// </summary>
    private bool debugController, stunAttack;
    /// <summary>
    /// When set, physical contact pushes enemies and damages containers; see OnCollisionEnter2D.
    /// </summary>
    public bool damageOnColliderEnter;

    /// <summary>
    /// Sets the Rigidbody2D velocity from the input direction. Speed is speed_move raised by a
    /// percent bonus mod, multiplied by staing, speed_mod, speed_modSlowly and runSpeed, then by 20
    /// × fixedDeltaTime. It also plays footsteps and drives the Move animator flag.
    /// </summary>
    protected void Move(Vector3 direction)
    {
        if (!canMove)
        {
            anim.SetBool("Move", false);
            return;
        }

        canRotate = true;
        float mod = 0f;
        // Blocking warriors move at 0.2 of the input (spec1), 0.1 without turning (spec2), or 0.5
        // + warSpec3 / 30 (spec3). A blocking mob gets mod −0.7, i.e. 0.7% slower.
        if (anim.GetBool("Block"))
        {
            if (_creature is Mob)
            {
                mod = -0.7f;
            }
            else if (warriorSkill_Special == WarriorSkillsSpecial.spec1_block)
            {
                direction *= 0.2f;
            }
            else if (warriorSkill_Special == WarriorSkillsSpecial.spec2_getPain)
            {
                canRotate = false;
                direction *= 0.1f;
            }
            else if (warriorSkill_Special == WarriorSkillsSpecial.spec3_hollowBlock)
            {
                direction *= (0.5f + warSpec3 / 30);
            }
        }
        else
        {
            if (!(_creature is Mob) || (_creature as Mob).mobPriority != Mob.MobPriority.boss)
            {
                // Restores the normal animation speed when not blocking, except for boss mobs.
                if (anim.GetFloat("speed") != animSpeed)
                {
                    anim.SetFloat("speed", animSpeed);
                }
            }
        }

        // Clamps diagonal or analog input to length 1 without boosting small input.
        if (direction.magnitude > 1f)
        {
            direction.Normalize();
        }

        if (_creature is Character)
        {
            if (debugController) Debug.Log("mod [def]: " + mod);

            if (((Character)_creature).Body)
            {
                // The Character percent bonus is Body.Speed reduced by art_armorSpeedAnti percent,
                // plus art_moveSpeed, plus 15 from a matching in- or out-of-battle effect, plus
                // Agility × 0.7 for hunters and archers or × 0.5 for others. For example,
                // Body.Speed 10 with 50 anti and an archer's Agility of 20 give 5 + 14 = 19%.
                mod = ((Character)_creature).Body.Speed;
                if (debugController) Debug.Log("mod [body]: " + mod);
                if (((Character)_creature).art_armorSpeedAnti > 0)
                {
                    mod -= mod * (((Character)_creature).art_armorSpeedAnti / 100f);
                }
            }
            if (debugController) Debug.Log("mod [after SpeedAnti]: " + mod);

            if (((Character)_creature).art_moveSpeed > 0)
            {
                mod += ((Character)_creature).art_moveSpeed;
            }
            if (debugController) Debug.Log("mod [after moveSpeed]: " + mod);

            if ((((Character)_creature).eff_speedOutOfBattle && !GameManager.Instance.InBattle((Character)_creature) || (((Character)_creature).eff_speedInBattle && GameManager.Instance.InBattle((Character)_creature))))
            {
                mod += 15f;
            }
            if (debugController) Debug.Log("mod [after In/OutBattle]: " + mod);

            mod += ((Character)_creature).charClass == CharacterClasses.HUNTER || ((Character)_creature).charClass == CharacterClasses.ARCHER ? ((Character)_creature).Att_Agility * 0.7f : ((Character)_creature).Att_Agility * 0.5f;
            if (debugController) Debug.Log("mod [after Agility]: " + mod);

            // The cast to PlayerController sits inside the try, so a Character that is not a
            // player logs the exception and keeps its current run values.
            try
            {
                if (((PlayerController)this).RP.panelPress && direction != Vector3.zero)
                {
                    if (stealth)
                    {
                        AlphaOff();
                    }
                    // Running raises runSpeed by 0.4 per second up to 1.35 (about 0.9 s), and
                    // releasing lowers it by 1.4 per second. Running also ends stealth.
                    runSpeed = Mathf.Clamp(runSpeed + Time.deltaTime * 0.4f, 1f, 1.35f);
                    run = true;
                    animSpeed = 1.32f;
                    stepTime = 0.2f;
                    anim.SetFloat("speed", animSpeed);
                }
                else
                {
                    runSpeed = Mathf.Clamp(runSpeed - Time.deltaTime * 1.4f, 1f, 1.35f);
                    run = false;
                    animSpeed = 1f;
                    stepTime = 0.45f;
                    anim.SetFloat("speed", animSpeed);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }

            if (debugController)
            {
                Debug.Log("mod [VALUE]: " + mod);
            }

            if (debugController)
            {
                Debug.Log("mod [RESULT]: " + ((speed_move * mod / 100)));
            }

            if (debugController)
            {
                Debug.Log("mod [RESULT SPEED]: " + ((speed_move + speed_move * mod / 100) * speed_mod * speed_modSlowly * runSpeed));
            }
        }

        // For example, speed_move 5.8, mod 19, all other factors 1 and a fixed step of 0.02 s give
        // 5.8 × 1.19 × 20 × 0.02 ≈ 2.76 units per second for unit input.
        rigid.velocity = (direction * 20 * staing * (speed_move + speed_move * mod / 100) * speed_mod * speed_modSlowly * runSpeed * Time.fixedDeltaTime);
        if (rigid.velocity != Vector2.zero && Time.time > stepNext)
        {
            if (_creature.StepsSound.Length > 0)
            {
                try
                {
                    SFXController.Instance.PlaySFX(_creature.StepsSound[Random.Range(0, _creature.StepsSound.Length)], myTransform.position);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                }
                
            }
            stepNext = Time.time + stepTime;
        }

        // Flags movement only above a squared speed of 0.001, and not while frozen by staing 0.
        anim.SetBool("Move", (int)(GetComponent<Rigidbody2D>().velocity.sqrMagnitude * 1000) > 0f && staing != 0f);
    }

    private Vector4 key = Vector4.zero;
    private Vector2 source = Vector2.zero;

    /// <summary>
    /// Knockback for dynamic bodies only, broadcast online so every copy plays it.
    /// </summary>
    public void PushMe(float str)
    {
        if(rigid.bodyType == RigidbodyType2D.Dynamic)
        {
            if (GameManager.Instance.isConnected)
            {
                photonView.RPC("PushMeRPC", RpcTarget.All, str);
            }
            else
            {
                PushMeRPC(str);
            }
        }     
    }

    [PunRPC]
    public void PushMeRPC(float str)
    {
        // Stops a running push so the new one replaces it instead of both writing the velocity.
        if ((_pctemp != null))
        {
            StopCoroutine(_pctemp);
        }
        _pctemp = PushCoroutine(str);
        StartCoroutine(_pctemp);
    }

    /// <summary>
    /// Holds the velocity at a fixed 5 units per second opposite the facing for 0.12 s, re-applied
    /// every frame.
    /// </summary>
    private System.Collections.IEnumerator PushCoroutine(float str)
    {
        // canMove is off during the push, so Move returns early and does not overwrite the push
        // velocity.
        canMove = false;
        float time = 0f;
        while (time < 0.12f)
        {
            rigid.velocity = (Vector2)(5 * -transform.right);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        canMove = true;
    }

    /// <summary>
    /// Knockback away from point. It is skipped for non-dynamic bodies, inactive or dead creatures
    /// and bosses.
    /// </summary>
    public void PushMeFromPoint(Vector2 point, float str)
    {
        if (rigid.bodyType == RigidbodyType2D.Dynamic && gameObject.activeInHierarchy && _creature.HP_cur > 0f && !(this is BossAI))
        {
            if (GameManager.Instance.isConnected)
            {
                photonView.RPC("PushMeFromPointRPC", RpcTarget.All, point, str);
            }
            else
            {
                PushMeFromPointRPC(point, str);
            }
        }

    }

    [PunRPC]
    public void PushMeFromPointRPC(Vector2 point, float str)
    {

        if ((_pctemp != null))
        {
            StopCoroutine(_pctemp);
        }
        _pctemp = PushPointCoroutine(point, str);
        StartCoroutine(_pctemp);
    }

    private IEnumerator _pctemp;

    /// <summary>
    /// Velocity is str × the offset from point, so farther targets fly faster: 2 units away with
    /// str 0.8 gives 1.6 units per second, re-applied each frame for 0.12 s.
    /// </summary>
    private System.Collections.IEnumerator PushPointCoroutine(Vector2 point, float str)
    {
        canMove = false;
        float time = 0f;
        while (time < 0.12f)
        {
            rigid.velocity = str * ((Vector2)transform.position - point);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        canMove = true;
    }

    /// <summary>
    /// Snaps the rotation to face target. With autoTarget on, a player first re-picks the nearest
    /// target on every call. It does nothing while paused or being pushed.
    /// </summary>
    protected void RotateToTarget(bool rotate = true)
    {
        if (Time.timeScale == 0f || !canMove)
        {
            return;
        }

        if (this is PlayerController && GameManager.Instance.autoTarget)
        {
            SetTarget(Vector2.zero);
        }

        if (rotate && target)
        {
            direction = (target.position - myTransform.position).normalized;
            myTransform.rotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, Vector3.forward);
        }
    }

    /// <summary>
    /// Target button. If a player already has a locked target, it unlocks it and clears the
    /// highlight; otherwise it searches around offset.
    /// </summary>
    public void UpdTarget(Vector2 offset)
    {
        if (playerTarget && this is PlayerController && (this as PlayerController).lockTarget)
        {
            if (playerTarget is Mob)
            {
                (playerTarget as Mob).UpdateTargetProperties(false, false);
            }

            if (this is PlayerController)
            {
                (this as PlayerController).lockTarget = false;
            }

            playerTarget = null;
        }
        else
        {
            SetTarget(offset);
        }
    }

    /// <summary>
    /// Chooses as target the nearest lockAsTarget enemy in sight within attackRotateRange × 1.3 of
    /// the offset point (2.6 by default). Player-tagged controllers also store it as playerTarget,
    /// move the Mob highlight to it and set lockTarget; with no candidate they clear playerTarget.
    /// </summary>
    public void SetTarget(Vector2 offset)
    {
        colls = Physics2D.OverlapCircleAll(myTransform.position + (Vector3)offset, attackRotateRange * 1.3f, targets);
        // 99 is compared against squared distances, about 9.9 units, which is beyond the default
        // search radius, so any candidate in the circle can win.
        minRange = 99f;
        target = null;
        foreach (Collider2D col in colls)
        {
            if (col.GetComponent<Creature>() && col.GetComponent<Creature>().lockAsTarget && col.GetComponent<Creature>().faction != _creature.faction)
            {
                if ((myTransform.position + (Vector3)offset - col.transform.position).sqrMagnitude < minRange && !ObstacleToTarget(col.transform.position))
                {
                    minRange = (myTransform.position + (Vector3)offset - col.transform.position).sqrMagnitude;
                    target = col.transform;
                }
            }
        }

        if (playerTarget && playerTarget is Mob)
        {
            (playerTarget as Mob).UpdateTargetProperties(false, false);
        }

        if (target != null)
        {
            if (gameObject.tag == "Player")
            {
                playerTarget = target.GetComponent<Creature>();
                
                if (playerTarget is Mob)
                {
                    (playerTarget as Mob).UpdateTargetProperties(true, _creature.torch);
                }
            }
        }
        else
        {
            if (gameObject.tag == "Player")
            {
                playerTarget = null;
            }
        }

        if (this is PlayerController)
        {
            ((PlayerController)this).lockTarget = playerTarget != null;
        }
    }

    /// <summary>
    /// Turns smoothly toward direction with a Slerp that covers staing × speed_rotate × 0.05 of the
    /// remaining angle per call (0.5 with defaults). AI whose _ai has enableRotation is left to
    /// that component, and zero input, paused time, pushes and staing 0 leave the rotation
    /// unchanged.
    /// </summary>
    public void Rotate(Vector2 direction, bool nonDirection = false)
    {
        if (direction != Vector2.zero && canRotate)
        {
            float speed = staing * speed_rotate * 0.05f;

            if (this is AIController && ((AIController)this)._ai != null && ((AIController)this)._ai.enableRotation)
            {
                return;
            }
            if (Time.timeScale == 0f || !canMove || speed == 0f)
            {
                return;
            }

            if (direction.magnitude > 1f)
            {
                direction = direction.normalized;
            }

            float stick = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(stick, Vector3.forward), speed);
        }
    }

    public void Staing(float mod)
    {
        staing = mod;
    }

    /// <summary>
    /// Layers searched for hittable objects by melee, hunter and berserker attacks, by targeting
    /// and by the drain ray.
    /// </summary>
    public LayerMask targets;

    /// <summary>
    /// Destroys all remaining summons and pets together with their owner, since summons are
    /// otherwise kept across scene loads.
    /// </summary>
    private void OnDestroy()
    {
        UpdateSpawnedMobsList();

        if (SpawnedMobs != null && SpawnedMobs.Count > 0)
        {
            for (int i = SpawnedMobs.Count - 1; i >= 0; --i)
            {
                Destroy(SpawnedMobs[i]);
            }
        }

        if (Pets != null && Pets.Count > 0)
        {
            for (int i = Pets.Count - 1; i >= 0; --i)
            {
                Destroy(Pets[i]);
            }
        }
    }

    /// <summary>
    /// With damageOnColliderEnter on, touching an enemy pushes it, touching a visible breakable
    /// container damages it, and hitting a Wall- or Boss-tagged object fires the Reset trigger.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (damageOnColliderEnter)
        {
            if (collision.gameObject.GetComponent<Creature>() && collision.gameObject.GetComponent<Creature>().faction != _creature.faction)
            {
                collision.gameObject.GetComponent<Creature>().ctrl.PushMeFromPoint(myTransform.position, 0.5f);
            }
            else if (collision.gameObject.GetComponent<Container>() && !collision.gameObject.GetComponent<Container>().hide && collision.gameObject.GetComponent<Container>().canBeDestroyedByTrap)
            {
                collision.gameObject.GetComponent<Container>().SetDamage(1f, false, false);
            }
            

            if (collision.gameObject.tag == "Wall" ||
                collision.gameObject.tag == "Boss")
                anim.SetTrigger("Reset");
        }
    }
}
