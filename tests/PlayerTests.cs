/*
 * Exercises the player character inside a built dungeon: movement and rolling, melee and archer
 * attacks, damage formulas, buffs and debuffs, XP and levelling, the stats screen and switching
 * class. Most tests call Enter, which runs its prefs callback first, because the character reads
 * those prefs when the dungeon is built. Enter then builds an empty lair with a fixed random seed.
 * Spawn adds skeletons with their AI disabled, so they stay put as targets. Input is driven by
 * setting keys and mouse state, and timing is measured in frames advanced with Frames. The J21 and
 * J22 tests instead load the full catacombs floor with its generated mobs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using MapTypes = Constants.MapTypes;

public class PlayerTests : GameTest
{
    // An empty lair on a catacombs floor with the player (prefs given first) standing in its hall.
    internal static Character Enter(Action prefs = null)
    {
        // Prefs must be written before BuildGameController, which creates the character that reads
        // them.
        prefs?.Invoke();
        FileBasedPrefs.SetString("loc", "floor_catacombs");
        // The fixed seed makes the lair's layout and the player's start the same on every run.
        UnityEngine.Random.InitState(1);
        Host.RegisterAll();
        // With maxMobsDefault 0 the generator places no mobs, so only mobs a test spawns are
        // present.
        Dungeon.BuildGameController(MapTypes._LAIR, g => g.maxMobsDefault = 0);
        Frames(3);
        return GameManager.Instance.Player_Mine();
    }

    // A skeleton standing still (its AI off) beside the player.
    internal static Mob Spawn(Character near, Vector3 offset)
    {
        // Spawned at an offset from the player, in world units.
        Mob mob = UnityEngine.Object.Instantiate(Prefabs.Mobs[0], near.transform.position + offset, Quaternion.identity).GetComponent<Mob>();
        // With the AI off the mob neither moves nor attacks, so damage numbers and positions
        // depend only on the test.
        mob.GetComponent<AIController>().enabled = false;
        // One frame runs the new mob's startup before the test uses it.
        Frames(1);
        return mob;
    }

    // Points the mouse at a world spot, again each frame while the camera drifts toward the mouse.
    internal static void Face(Vector3 world)
    {
        // The camera follows the mouse, so the screen point of the same world spot shifts.
        // Re-aiming for ten frames lets it settle.
        for (int i = 0; i < 10; i++)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
            Frames(1);
        }
    }

    [Fact]
    public void Move_KeysMoveThePlayerAndTheMouseTurnsIt()
    {
        Character p = Enter();
        Vector3 start = p.transform.position;
        Input.SetKey(KeyCode.D, true);
        Frames(25);
        Input.SetKey(KeyCode.D, false);
        Vector3 d = p.transform.position - start;
        // Holding D for 25 frames should move the player more than 0.8 to the right while y drifts
        // less than 0.2.
        Assert.True(d.x > 0.8f && Mathf.Abs(d.y) < 0.2f);
        // Shift (the HUD's sprint panel) runs faster.
        start = p.transform.position;
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.D, true);
        Frames(25);
        Input.SetKey(KeyCode.D, false);
        Input.SetKey(KeyCode.LeftShift, false);
        // Sprinting must cover at least 10% more distance than the plain walk measured above.
        Assert.True(p.transform.position.x - start.x > d.x * 1.1f);
        Face(p.transform.position + Vector3.up * 3);
        // The mouse is three units above the player, so transform.right, the facing direction
        // here, should point almost straight up.
        Assert.True(p.transform.right.y > 0.9f);
    }

    [Fact]
    public void Roll_NeedsVeteransCostsFourStaminaAndEndsWithMovementBack()
    {
        Character p = Enter();
        PlayerController pc = (PlayerController)p.ctrl;
        // Holding W gives the roll a direction.
        Input.SetKey(KeyCode.W, true);
        Frames(2);
        float st = p.ST_cur;
        // Veterans is still 0, so Space does nothing and movement stays enabled.
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Input.SetKey(KeyCode.Space, false);
        Frames(1);
        Assert.True(pc.canMove);
        // One veterans level unlocks the roll.
        GameManager.Instance.veterans = 1;
        st = p.ST_cur;
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Assert.False(pc.canMove);
        // The roll takes away about 4 stamina and blocks movement.
        Assert.InRange(st - p.ST_cur, 3.9f, 4f);
        Assert.True(pc.anim.GetBool("roll"));
        // The roll clip gives movement back when it ends.
        Input.SetKey(KeyCode.Space, false);
        Frames(25);
        Assert.True(pc.canMove);
    }

    [Fact]
    public void SpeedAttack_WarriorHitsTheMobInFront()
    {
        Character p = Enter();
        // Spawned 0.6 to the player's right, within reach of the sword.
        Mob mob = Spawn(p, new Vector3(0.6f, 0));
        Face(mob.transform.position);
        float hp = mob.HP_cur;
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Assert.True(p.ctrl.anim.GetBool("Attack"));
        // The clip's AttackEvent lands a moment later.
        Frames(8);
        Assert.True(mob.HP_cur < hp);
        // The blow pushes the mob back; it comes to rest.
        Frames(100);
        Vector3 at = mob.transform.position;
        Frames(50);
        // After 100 frames for the knock-back, the mob must move less than 0.01 over the next 50.
        Assert.True((mob.transform.position - at).magnitude < 0.01f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SwitchTargets_LocksTheNearestMobAndReleasesIt()
    {
        Character p = Enter();
        // The far mob is 2 away and the near one about 1.12 (the square root of 1 + 0.25), so F
        // should lock the near one.
        Mob far = Spawn(p, new Vector3(-2f, 0));
        Mob near = Spawn(p, new Vector3(1f, 0.5f));
        Input.SetKey(KeyCode.F, true);
        Frames(1);
        Input.SetKey(KeyCode.F, false);
        Frames(1);
        PlayerController pc = (PlayerController)p.ctrl;
        Assert.Same(near, pc.playerTarget);
        Assert.True(pc.lockTarget);
        // Released, the player turns back to the mouse and the ray-picked target lapses after 32 frames.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(p.transform.position + Vector3.up * -3));
        Input.SetKey(KeyCode.F, true);
        Frames(1);
        Input.SetKey(KeyCode.F, false);
        Frames(1);
        Assert.False(pc.lockTarget);
        // 40 frames exceed the 32 after which the target picked by the ray is dropped.
        Frames(40);
        Assert.Null(pc.playerTarget);
    }

    [Fact]
    public void SetDamage_RearHitArmourAndCritMultiply()
    {
        Character p = Enter(() => FileBasedPrefs.SetInt("bld_critDmg", 10));
        Mob mob = Spawn(p, Vector3.right);
        // With identity rotation the mob faces +x, and the player stands on its -x side, so the
        // hit counts as from behind.
        mob.transform.rotation = Quaternion.identity;
        mob.Armor = 50;
        float hp = mob.HP_cur;
        // From behind x1.5, armour 50 x0.9, a sure crit x(1.5 + 10 * 0.015).
        mob.SetDamage(10f, 100f, false, p.ctrl);
        // 10 x 1.5 = 15, x 0.9 = 13.5, x 1.65 = 22.275, compared to three decimals.
        Assert.Equal(10f * 1.5f * 0.9f * 1.65f, hp - mob.HP_cur, 3);
    }

    // A hero whose base max HP passes a byte (300) starts with all of it, scaled by the hospital
    // (+3% a level), offline and in an online game alike.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MaxHp_AboveAByteIsKeptAndScaledByTheHospital(bool online)
    {
        if (online)
        {
            // Connecting before the build makes the game count as online, which is checked below.
            Photon.Pun.PhotonNetwork.ConnectUsingSettings();
            Frames(1);
        }
        // Hospital level 10 at +3% a level: 300 x 1.3 = 390.
        FileBasedPrefs.SetInt("bld_hsptl", 10);
        FileBasedPrefs.SetString("loc", "floor_catacombs");
        Host.RegisterAll();
        // The prefab's base max HP is set before the player is created from it.
        Prefabs.Characters[0].GetComponent<Character>().HP_max = 300f;
        Dungeon.BuildGameController(MapTypes._LAIR, g => g.maxMobsDefault = 0);
        Frames(3);
        Character p = GameManager.Instance.Player_Mine();
        Assert.Equal(online, GameManager.Instance.isConnected);
        Assert.Equal(390f, p.HP_max, 2);
    }

    /// <summary>
    /// A damage buff of percent for time seconds; timeReal starts equal to time.
    /// </summary>
    static Buff DamageBuff(float percent, float time)
    {
        Buff b = ScriptableObject.CreateInstance<Buff>();
        b.buffType = BuffTypes.damageMod;
        b.value = percent;
        b.time = b.timeReal = time;
        return b;
    }

    [Fact]
    public void Effects_BuffRaisesDamageUntilItExpiresAndPoisonTicks()
    {
        Character p = Enter();
        float dmg = p.Damage;
        p.AddEffect(DamageBuff(50f, 0.5f));
        // A 50% buff gives x1.5 damage.
        Assert.Equal(dmg * 1.5f, p.Damage, 3);
        Frames(30);
        // After 30 frames the 0.5 s buff has run out, damage is back to base, and the buff is
        // removed from buffsList.
        Assert.Equal(dmg, p.Damage, 3);
        Assert.Empty(p.buffsList);

        Debuff poison = ScriptableObject.CreateInstance<Debuff>();
        poison.debuffType = DebuffTypes.Poison;
        poison.value = 2f;
        poison.time = poison.timeReal = 2.5f;
        float hp = p.HP_cur;
        p.AddEffect(poison);
        Frames(60);
        // After 60 frames the poison, 2 a tick, should have taken between 3.5 and 4.5 HP, that is
        // two ticks.
        Assert.InRange(hp - p.HP_cur, 3.5f, 4.5f);
        Frames(150);
        // 150 more frames outlast the 2.5 s poison.
        Assert.False(p.HasDebuffDamage);
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// Builds any effect type: kind sets its type, and the IEffect constraint gives access to
    /// value, time and timeReal.
    /// </summary>
    static T Effect<T>(Action<T> kind, float value, float time) where T : ScriptableObject, IEffect
    {
        T e = ScriptableObject.CreateInstance<T>();
        kind(e);
        e.value = value;
        e.time = e.timeReal = time;
        return e;
    }

    [Fact]
    public void Effects_LifeAuraLeavesRegenAsItWas_AndAnAntidoteFreesAStunnedPlayer()
    {
        // Endurance 5 gives the warrior a regen figure to compare against.
        Character p = Enter(() => FileBasedPrefs.SetInt("WARRIOR_endurance", 5));
        float reg = p.HP_reg;
        p.AddEffect(Effect<Buff>(b => b.buffType = BuffTypes.LifeAura, 1f, 0.5f));
        // The aura adds its value, 1, to HP regen, and its expiry returns regen exactly to the
        // earlier figure.
        Assert.Equal(reg + 1f, p.HP_reg, 3);
        Frames(40);
        Assert.Equal(reg, p.HP_reg, 3);

        // A 30 s stun followed at once by an antidote; moving more than 0.3 to the right
        // afterwards shows the stun no longer holds the player.
        p.AddEffect(Effect<Debuff>(d => d.debuffType = DebuffTypes.Stun, 1f, 30f));
        p.AddEffect(Effect<Buff>(b => b.buffType = BuffTypes.Antidot, 0f, 0f));
        Vector3 at = p.transform.position;
        Input.SetKey(KeyCode.D, true);
        Frames(20);
        Input.SetKey(KeyCode.D, false);
        Assert.True(p.transform.position.x - at.x > 0.3f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void Effects_AMurderersBlowStopsTheMobsRegenForThreeSeconds()
    {
        Character p = Enter();
        p.AddEffect(Effect<Buff>(b => b.buffType = BuffTypes.WeaponEff_Murderer, 0f, 0f));
        // A live skeleton, ticked by the floor as the generator's mobs are.
        Mob mob = UnityEngine.Object.Instantiate(Prefabs.Mobs[0], p.transform.position + new Vector3(0.6f, 0), Quaternion.identity).GetComponent<Mob>();
        // Registering the mob with the GameManager has the floor tick it like generated mobs; its
        // AI stays on here.
        GameManager.Instance.AddMob(mob.GetComponent<AIController>(), true);
        Frames(1);
        Face(mob.transform.position);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(8);
        Assert.True(mob.BuffsContainsType(DebuffTypes.CantRegen));
        // Three seconds on, the mark is gone and the mob heals again.
        Frames(200);
        Assert.False(mob.BuffsContainsType(DebuffTypes.CantRegen));
        Assert.True(mob.canRegen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void Effects_ArrowProtectionWeakensAMobsArrowFromMidRange()
    {
        Character p = Enter();
        Mob mob = Spawn(p, new Vector3(4f, 0));
        // Each shot waits 20 frames first. It then fires an arrow from 0.5 to the mob's left,
        // heading -x at the player 4 units away, and waits up to 120 frames for HP to change.
        float Shot()
        {
            Frames(20);
            float hp = p.HP_cur;
            ArrowController arrow = UnityEngine.Object.Instantiate(Prefabs.Arrow, mob.transform.position + new Vector3(-0.5f, 0), Quaternion.identity).GetComponent<ArrowController>();
            arrow.Init(new Vector2(-1f, 0), mob.faction, 10f, source: mob.ctrl);
            for (int i = 0; i < 120 && p.HP_cur == hp; i++)
                Frames(1);
            return hp - p.HP_cur;
        }
        float plain = Shot();
        Assert.True(plain > 0f);
        p.AddEffect(Effect<Buff>(b => b.buffType = BuffTypes.ItemEff_ArrowsDefence, 0f, 0f));
        // The arrow-defence effect should cut the same shot's damage to 80%.
        Assert.Equal(plain * 0.8f, Shot(), 3);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void Death_OfThePlayerReloadsTheDungeonFromTheWorldMap()
    {
        Character p = Enter();
        p.HP_cur = 5f;
        // 50 damage against 5 HP kills the player, which opens the death screen at once and sets
        // the reloadDung flag.
        p.SetDamage(50f, 0f);
        Assert.Equal(GameManager.ScreenStates.DEATHSCREEN, GameManager.Instance.screenState);
        Assert.Equal(1, PlayerPrefs.GetInt("reloadDung"));
        int frames = 0;
        // Waits up to 300 frames for the return to the world scene.
        while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "world" && frames++ < 300)
            Frames(1);
        Assert.Equal("world", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Xp_AKillPaysItsPriceAndPassingXpMaxLevelsUp()
    {
        Character p = Enter();
        Mob mob = Spawn(p, Vector3.right);
        // 1000 damage kills the skeleton; 35 frames let the death and its XP payout run.
        mob.SetDamage(1000f, 0f, false, p.ctrl);
        Frames(35);
        Assert.False(mob.alive);
        Assert.Equal(mob.XP_price, p.xp_cur, 1);
        int lvl = p.lvl;
        // Adding a full xp_max passes the threshold for exactly one level.
        p.AddXP((int)p.xp_max);
        Frames(35);
        Assert.Equal(lvl + 1, p.lvl);
        // The unspent points, shown through p.lvl, are saved to curPoints0; LvlUp is set to 1.
        Assert.Equal(p.lvl, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal(1, FileBasedPrefs.GetInt("LvlUp"));
    }

    // A catacombs floor as the generator makes it, mobs and all; the player at the start.
    static Character FloorWithMobs()
    {
        // Fixed seed, so the generated floor, its mobs and the start point repeat.
        UnityEngine.Random.InitState(1);
        Host.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("floor_catacombs");
        // Ten frames let the floor generate and the player spawn.
        Frames(10);
        return GameManager.Instance.Player_Mine();
    }

    /// <summary>
    /// Returns the closest living mob of another faction by squared distance, or null when none is
    /// left.
    /// </summary>
    static Mob NearestMob(Character p) => UnityEngine.Object.FindObjectsOfType<Mob>().Where(m => m.alive && m.faction != p.faction)
        .OrderBy(m => (m.transform.position - p.transform.position).sqrMagnitude).FirstOrDefault();

    [Fact]
    public void J21_StandingAmongTheFloorsMobs_ThePlayerIsHurtAndDies()
    {
        Character p = FloorWithMobs();
        // Takes the player next to the nearest mob, which, unlike spawned ones, has its AI on.
        WalkAround(p.transform, NearestMob(p).transform.position);
        float hp = p.HP_cur;
        Frames(100);
        Assert.True(p.HP_cur < hp);
        // Allows up to 3000 frames for the floor's mobs to kill the player.
        for (int i = 0; i < 3000 && p.alive; i++)
            Frames(1);
        Assert.False(p.alive);
        Assert.Equal(GameManager.ScreenStates.DEATHSCREEN, GameManager.Instance.screenState);
    }

    [Fact]
    public void J22_TheWarriorKillsTheFloorsMobsOneByOne_AndGainsALevel()
    {
        Character p = FloorWithMobs();
        int lvl = p.lvl;
        // Goes mob by mob until one level is gained, the player dies, no mobs remain, or 300 s of
        // game time pass.
        for (Mob mob = NearestMob(p); mob && p.lvl == lvl && p.alive && Time.time < 300f; mob = NearestMob(p))
        {
            // Up to 100 swings per mob, closing in first whenever it stands more than 0.7 away.
            for (int i = 0; i < 100 && mob.alive && p.alive; i++)
            {
                if ((mob.transform.position - p.transform.position).magnitude > 0.7f)
                    WalkAround(p.transform, mob.transform.position);
                Face(mob.transform.position);
                Input.SetMouseButton(0, true);
                Frames(1);
                Input.SetMouseButton(0, false);
            }
        }
        Assert.True(p.alive);
        Assert.Equal(lvl + 1, p.lvl);
        Assert.Empty(EngineHost.Errors);
    }

    static CharacterStatsManager OpenStats()
    {
        // Switching to INVENTORY shows the stats screen that holds the manager.
        GameManager.Instance.ChangeState(GameManager.ScreenStates.INVENTORY);
        return GameManager.Instance.StatsScreen.GetComponent<CharacterStatsManager>();
    }

    static void Click(string button) => GameObject.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

    [Fact]
    public void StatsScreen_SpendsPointsAppliesAndDiscards()
    {
        Character p = Enter(() => FileBasedPrefs.SetInt("curPoints0", 5));
        CharacterStatsManager stats = OpenStats();
        Click("stats_StrButton");
        Click("stats_StrButton");
        // Strength costs 1 and then 2 points, so 5 - 3 = 2 points are left. While the screen is
        // open, p.lvl holds the unspent points.
        Assert.Equal(2, p._attStrength);
        Assert.Equal(2, p.lvl);
        SkillContainer skill = stats.GetComponentsInChildren<SkillContainer>()[0];
        int skillLvl = skill.skill.lvl;
        skill.Upgrade.onClick.Invoke();
        Assert.Equal(skillLvl + 1, skill.skill.lvl);
        // A skill level costs floor(level x 1.5) points; at level 1 that is 1, leaving 1.
        Assert.Equal(2 - Mathf.FloorToInt(skillLvl * 1.5f), p.lvl);
        // Apply writes the strength, the remaining points and the skill level to the prefs.
        Click("ButtonApply");
        Assert.Equal(2, FileBasedPrefs.GetInt("WARRIOR_strength"));
        Assert.Equal(p.lvl, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal(skillLvl + 1, FileBasedPrefs.GetInt("skill_" + skill.skill.nameID));

        Click("stats_EndButton");
        Assert.Equal(1, p._attEndurance);
        // Reset undoes the endurance point that was not applied.
        Click("ButtonReset");
        Assert.Equal(0, p._attEndurance);
        Click("stats_EndButton");
        // Leaving the screen without Apply also drops the new endurance point and restores the
        // saved points.
        GameManager.Instance.ChangeState(GameManager.ScreenStates.GAME);
        Assert.Equal(0, p._attEndurance);
        Assert.Equal(FileBasedPrefs.GetInt("curPoints0"), p.lvl);
    }

    [Fact]
    public void StartClass_ArcherReplacesThePlayerKeepingLevelXpAndInventory()
    {
        Host.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("_tutorial_light");
        Frames(5);
        Character p = GameManager.Instance.Player_Mine();
        // Level, XP and an item are set on the warrior first, so the switch has something to carry
        // over.
        p.lvl = 3;
        p.xp_cur = 40f;
        p.AddItem(Prefabs.Bone);
        // The class buttons stand in the picker, which the tutorial's stairs show.
        Assert.Null(GameObject.Find("Archer"));
        PassiveSkillsUI.Instance.ShowUI();
        // The class button can be clicked only after ShowUI has shown the picker; 60 frames let
        // the new character replace the old one.
        GameObject.Find("Archer").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Frames(60);
        Character a = GameManager.Instance.Player_Mine();
        // The switch records class 1 and the archer building level.
        Assert.Equal(1, FileBasedPrefs.GetInt("curChar"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_arch"));
        Assert.Equal(CharacterClasses.ARCHER, a.charClass);
        Assert.Equal(3, a.lvl);
        Assert.Equal(40f, a.xp_cur);
        Assert.Contains(a.inventory, i => i.Name == "Bone");
        // Time is back to normal speed after the switch.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ArcherArrow_FliesToTheMobAndHurtsItOnContact()
    {
        // curChar 1 starts the lair as the archer.
        Character p = Enter(() => FileBasedPrefs.SetInt("curChar", 1));
        Mob mob = Spawn(p, new Vector3(2f, 0));
        Face(mob.transform.position);
        float hp = mob.HP_cur;
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(8);
        ArrowController arrow = UnityEngine.Object.FindObjectOfType<ArrowController>();
        Assert.NotNull(arrow);
        Vector3 from = arrow.transform.position;
        Frames(3);
        // Three frames later the arrow must be nearer the mob than before.
        Assert.True((arrow.transform.position - mob.transform.position).sqrMagnitude < (from - mob.transform.position).sqrMagnitude);
        for (int i = 0; i < 30 && mob.HP_cur == hp; i++)
            Frames(1);
        Assert.True(mob.HP_cur < hp);
        Assert.Empty(EngineHost.Errors);
    }

    // The archer's third speed skill looses 3 arrows: the middle one carries 3/4 of the shot
    // (1 + 0.03 a skill level), the side ones 0.7 of that.
    [Fact]
    public void ArcherMultiShot_TheMiddleArrowCarriesThreeQuartersOfTheShot()
    {
        Character p = Enter(() =>
        {
            FileBasedPrefs.SetInt("curChar", 1);
            FileBasedPrefs.SetInt("curSkill1_spd", 2);
            FileBasedPrefs.SetInt("skill_spdArchMulti", 1);
        });
        Face(p.transform.position + Vector3.right * 3);
        // Skill level 1 gives the 1.03 factor: shot = Damage x 1.03 + WeaponDamage.
        float shot = p.Damage * 1.03f + p.WeaponDamage;
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(8);
        // Sorted ascending, so dmg[2] is the middle arrow at 0.75 and dmg[0] is a side arrow at
        // 0.75 x 0.7 = 0.525 of the shot.
        float[] dmg = UnityEngine.Object.FindObjectsOfType<ArrowController>().Select(a => a.dmg).OrderBy(d => d).ToArray();
        Assert.Equal(3, dmg.Length);
        Assert.Equal(shot * 0.75f, dmg[2], 3);
        Assert.Equal(shot * 0.75f * 0.7f, dmg[0], 3);
    }

    // The warrior's thrown shield (third strength skill, at level 4 two targets) hits the mob it
    // is thrown at, hops on to the next one with a fifth less damage, and comes back to the hand.
    [Fact]
    public void WarriorShieldThrow_HopsToTheNextMobWithAFifthLessDamageAndComesBack()
    {
        Character p = Enter(() =>
        {
            FileBasedPrefs.SetInt("curSkill0_str", 2);
            FileBasedPrefs.SetInt("skill_strAtckRange", 4);
        });
        // The second mob sits 1.2 below the first, for the shield's hop.
        Mob first = Spawn(p, new Vector3(1.5f, 0.5f));
        Mob next = Spawn(p, new Vector3(1.5f, -0.7f));
        Face(first.transform.position);
        float hp1 = first.HP_cur, hp2 = next.HP_cur;
        // The right mouse button throws the shield.
        Input.SetMouseButton(1, true);
        Frames(1);
        Input.SetMouseButton(1, false);
        for (int i = 0; i < 60 && first.HP_cur == hp1; i++)
            Frames(1);
        float hit1 = hp1 - first.HP_cur;
        Assert.True(hit1 > 0f);
        // The shield hand is hidden while the shield is away.
        Assert.Equal(Color.clear, p.RightHandSprite.color);
        for (int i = 0; i < 60 && next.HP_cur == hp2; i++)
            Frames(1);
        // The hop deals 0.8 of the first hit.
        Assert.Equal(hit1 * 0.8f, hp2 - next.HP_cur, 3);
        for (int i = 0; i < 100 && p.RightHandSprite.color != Color.white; i++)
            Frames(1);
        // The hand sprite turns white again when the shield is back.
        Assert.Equal(Color.white, p.RightHandSprite.color);
        Frames(2);
        // After the return no ArrowController is left in the scene.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ArrowController>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AttributeUpgrade_StopsAtTheBuildingCapAndWhenPointsRunShort()
    {
        Character p = Enter(() => FileBasedPrefs.SetInt("curPoints0", 100));
        CharacterStatsManager stats = OpenStats();
        // Eleven calls, but the cap of 10 refuses the last one; the costs 1 + 2 + ... + 10 = 55
        // leave 100 - 55 = 45 points.
        for (int i = 0; i < 11; i++)
            stats.UpgradeAttribute(1);
        // bld_attributes 0 caps at 10; points 1 + 2 + ... + 10 are spent.
        Assert.Equal(10, p._attStrength);
        Assert.Equal(45, p.lvl);
        p.lvl = 2;
        // With 2 points, the first endurance level costs 1. The second would cost 2 and is
        // refused.
        stats.UpgradeAttribute(0);
        stats.UpgradeAttribute(0);
        Assert.Equal(1, p._attEndurance);
        Assert.Equal(1, p.lvl);
    }

    [Fact]
    public void Roll_WithLowStaminaIsSlowAndNotWhileStunnedOrStill()
    {
        Character p = Enter(() => FileBasedPrefs.SetInt("bld_veterans", 1));
        PlayerController pc = (PlayerController)p.ctrl;
        // Without a movement key held, Roll does nothing.
        pc.Roll();
        Assert.True(pc.canMove);
        Input.SetKey(KeyCode.W, true);
        Frames(2);
        // After Staing(0f), Roll is refused as well. Staing(1f) is applied before the low-stamina
        // case.
        pc.Staing(0f);
        pc.Roll();
        Assert.True(pc.canMove);
        pc.Staing(1f);
        p.ST_cur = 2f;
        // 2 stamina is below the roll's cost, so the slow roll plays, the normal roll does not,
        // and stamina drops to 0.
        pc.Roll();
        Assert.True(pc.anim.GetBool("rollSlow"));
        Assert.False(pc.anim.GetBool("roll"));
        Assert.Equal(0f, p.ST_cur);
    }

    [Fact]
    public void SpeedAttack_HeldKeyRepeatsOnlyAfterTheCooldownAndNotWhileStunned()
    {
        Character p = Enter();
        Animator anim = p.ctrl.anim;
        Input.SetMouseButton(0, true);
        Frames(1);
        // The held button triggers an attack in the first frame.
        Assert.True(anim.GetBool("Attack"));
        anim.ResetTrigger("Attack");
        Frames(5);
        // Five frames later it has not fired again; by six more frames it has.
        Assert.False(anim.GetBool("Attack"));
        Frames(6);
        Assert.True(anim.GetBool("Attack"));
        anim.ResetTrigger("Attack");
        // After Staing(0f) the held button fires no attack for 12 frames.
        p.ctrl.Staing(0f);
        Frames(12);
        Assert.False(anim.GetBool("Attack"));
    }

    [Fact]
    public void Buff_AddedAgainRefreshesInsteadOfStacking()
    {
        Character p = Enter();
        float dmg = p.Damage;
        p.AddEffect(DamageBuff(50f, 0.5f));
        Frames(20);
        // The second copy added 20 frames in refreshes the first: buffsList keeps one entry and
        // damage stays x1.5, not higher.
        p.AddEffect(DamageBuff(50f, 0.5f));
        Assert.Single(p.buffsList);
        Assert.Equal(dmg * 1.5f, p.Damage, 3);
        Frames(15);
        // 15 frames later, 35 after the first copy, the buff still holds; it has lapsed another 15
        // frames on.
        Assert.Equal(dmg * 1.5f, p.Damage, 3);
        Frames(15);
        Assert.Equal(dmg, p.Damage, 3);
    }

    [Fact]
    public void SetDamage_HitsWithinTheDampingWindowAreReduced()
    {
        Character p = Enter();
        Mob mob = Spawn(p, Vector3.right);
        // Gives the spawned mob the player as its target before the two hits on it.
        mob.GetComponent<AIController>()._target = p.transform;
        float hp = p.HP_cur;
        p.SetDamage(10f, 0f);
        p.SetDamage(10f, 0f);
        // A second hit within the window is reduced: the player takes 10 + 2.5 = 12.5 and the mob
        // 10 + 5 = 15.
        Assert.Equal(12.5f, hp - p.HP_cur, 3);
        hp = mob.HP_cur;
        mob.SetDamage(10f, 0f);
        mob.SetDamage(10f, 0f);
        Assert.Equal(15f, hp - mob.HP_cur, 3);
        Frames(10);
        hp = p.HP_cur;
        p.SetDamage(10f, 0f);
        // After 10 frames the window has passed, and a hit deals the full 10 again.
        Assert.Equal(10f, hp - p.HP_cur, 1);
    }
}
