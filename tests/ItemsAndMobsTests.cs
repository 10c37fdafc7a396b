/*
 * Drives the game frame by frame on the host's scenes and checks outcomes for mobs, bosses, loot,
 * inventory, chests, the trader, containers, pets and summons, reading saved values back through
 * FileBasedPrefs. Floor loads a catacombs floor that is registered with no generated mobs, so each
 * test places exactly the creatures it needs through Spawn. Spawn sets the level and any setup
 * before AddMob and before a frame passes, so the mob's first Init already sees them. Tests whose
 * drops or paths depend on chance seed UnityEngine.Random first. Every test ends with NoErrors,
 * which writes each engine error to the test output before asserting that there were none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

// Mobs, bosses, loot, inventory, chest, shop, containers, pets and summons (J25-J32, J38-J40),
// played on a dungeon floor built by the host kits.
public class ItemsAndMobsTests : GameTest
{
    readonly ITestOutputHelper output;
    public ItemsAndMobsTests(ITestOutputHelper o) { output = o; }

    /// <summary>
    /// Read anew on each use, so after a scene reload it returns the new floor's player rather than
    /// one from a destroyed scene.
    /// </summary>
    static Character Player => GameManager.Instance.Player_Mine();

    void NoErrors()
    {
        // Errors are printed before the assertion, so a failing run shows their text and not only
        // a count.
        foreach (string e in EngineHost.Errors) output.WriteLine(e);
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// The global:: prefix is needed because this static method is itself named Host and hides the
    /// type of that name inside the class.
    /// </summary>
    static void Host() => global::Host.RegisterAll();

    // A click on a button, or on a slot's button.
    static void Click(Component button) => button.GetComponent<Button>().onClick.Invoke();

    // A catacombs floor with the player and no mobs of its own.
    static GameManager Floor(string scene = "floor_catacombs", bool host = true)
    {
        // Callers pass false only when the kits are still registered from an earlier load in the
        // same test.
        if (host)
            Host();
        // Only the plain catacombs scene is re-registered here, with maxMobsDefault at zero; any
        // other scene name loads as Host registered it, which is how the boss tests get their
        // boss.
        EngineHost.RegisterScene("floor_catacombs", () => Dungeon.BuildGameController(Constants.MapTypes.CATACOMBS, g => g.maxMobsDefault = 0));
        SceneManager.LoadScene(scene);
        // Three frames let the new floor's objects start before the caller reads
        // GameManager.Instance.
        Frames(3);
        return GameManager.Instance;
    }

    // A mob placed on the floor as the generator does: level set before its Start runs Init.
    static Mob Spawn(GameObject prefab, Vector3 offset, int lvl, Action<Mob> setup = null)
    {
        // The offset is relative to the player, so callers that hold an absolute cell subtract the
        // player's position first.
        Mob mob = UnityEngine.Object.Instantiate(prefab, Player.transform.position + offset, Quaternion.identity).GetComponent<Mob>();
        mob.lvl = lvl;
        // Setup runs while the mob has not yet started, so changes such as an upper or added
        // behaviours are in place before Init.
        setup?.Invoke(mob);
        GameManager.Instance.AddMob(mob.GetComponent<AIController>(), true);
        // One frame lets the mob's Start run Init, so its stats are final when the caller reads
        // them.
        Frames(1);
        return mob;
    }

    // Loot lying a step to the player's right.
    static ItemDrop DropAtPlayer(GameObject drop)
    {
        ItemDrop d = drop.GetComponent<ItemDrop>();
        d.transform.position = Player.transform.position + Vector3.right;
        d.Init(0f);
        // Five frames let the drop settle before the caller walks to it.
        Frames(5);
        return d;
    }

    // A rat two open cells from the player: the player's companion turns to it and strikes it.
    static void AssertARatNearbyIsStruck()
    {
        bool[,] open = GameManager.Instance.WG.passageMap;
        int x = Mathf.RoundToInt(Player.transform.position.x), y = Mathf.RoundToInt(Player.transform.position.y);
        // Takes the first axis direction in which both the neighbouring cell and the one beyond it
        // are open; First throws if the player is boxed in on all four sides.
        var (dx, dy) = new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.First(d => open[x + d.Item1, y + d.Item2] && open[x + 2 * d.Item1, y + 2 * d.Item2]);
        Mob rat = Spawn(Prefabs.Mobs[1], new Vector3(x + 2 * dx, y + 2 * dy) - Player.transform.position, 1);
        // Waits up to 600 frames and stops as soon as the rat has lost any HP.
        for (int i = 0; i < 600 && rat.HP_cur == rat.HP_max; i++)
            Frames(1);
        Assert.True(rat.HP_cur < rat.HP_max);
    }

    /// <summary>
    /// Pickup only walks the player over the drop; collecting it is left to the drop's own contact
    /// handling.
    /// </summary>
    static void Pickup(ItemDrop drop) => WalkAround(Player.transform, drop.transform.position);

    [Fact]
    public void J25_MobScalesByLevel_UpperAddsRealDeep_DeathReleasesLootAndClearsTheFloor()
    {
        GameManager gm = Floor();
        // Set before the spawns, because the big upper reads realDeep when the mob initialises.
        FileBasedPrefs.SetInt("realDeep", 4);
        Mob plain = Spawn(Prefabs.Mobs[0], new Vector3(20, 20), 5);
        Mob big = Spawn(Prefabs.Mobs[0], new Vector3(24, 20), 5, m => m.upper = Mob.MobUppers.big);

        // Level 5: HP x1.225, damage x1.2, XP x1.2.
        Assert.Equal(30f * 1.225f, plain.HP_max, 3);
        Assert.Equal(3f * 1.2f, plain.attackDamage, 3);
        Assert.Equal(24, plain.XP_price);
        // Big: HP x1.2 and damage x1.15, then + realDeep HP and realDeep/3 damage, price and XP x1.5.
        Assert.Equal(Mob.MobPriority.upper, big.mobPriority);
        // Worked: (36 + 4) x 1.225 = 49 HP, and HP_cur starts at that full value.
        Assert.Equal((30f * 1.2f + 4) * 1.225f, big.HP_max, 3);
        // Worked: 3 x 1.15 = 3.45, plus 4/3 gives about 4.783, times 1.2 gives about 5.74.
        Assert.Equal((3f * 1.15f + 4 / 3f) * 1.2f, big.attackDamage, 3);
        Assert.Equal(big.HP_max, big.HP_cur);
        // Worked: the plain mob's 24 XP times 1.5 is 36.
        Assert.Equal(36, big.XP_price);
        Assert.True(big.transform.localScale.x > plain.transform.localScale.x);

        // The loot exists from spawn onward but stays inactive; death activates it rather than
        // creating it.
        List<GameObject> loot = plain.dropedGo.ToList();
        Assert.NotEmpty(loot);
        Assert.All(loot, d => Assert.False(d.activeSelf));
        plain.SetDamage(1000f);
        Assert.All(loot, d => Assert.True(d.activeSelf));
        Assert.False(plain.gameObject.activeSelf);
        // The floor is not cleared while the big mob is still alive.
        Assert.False(gm.floorWasCleared);
        // A poison mob's blows hurt and fill the player's poison meter.
        Mob poisoner = Spawn(Prefabs.Mobs[1], new Vector3(0.5f, 0f), 1, m => m.upper = Mob.MobUppers.poison_1);
        // The poisoner is half a cell away, so its blows land soon; the loop gives up after 300
        // frames.
        for (int i = 0; i < 300 && Player.PoisonCur == 0f; i++)
            Frames(1);
        Assert.True(Player.PoisonCur > 0f);
        Assert.True(Player.HP_cur < Player.HP_max);
        big.SetDamage(1000f);
        poisoner.SetDamage(1000f);
        // Only the death of the last of the three mobs marks the floor cleared and raises
        // clearFloors to 1.
        Assert.True(gm.floorWasCleared);
        Assert.Equal(1, FileBasedPrefs.GetInt("clearFloors", 0));
        // The heal button shown for a cleared floor restores the player.
        Click(gm.HealButton.transform);
        Assert.Equal(Player.HP_max, Player.HP_cur);
        Assert.False(gm.HealButton.activeSelf);
        Frames(3);
        NoErrors();
    }

    // An open cell about dist cells from the player along one axis, with open cells between.
    static Vector3 OpenCell(int dist)
    {
        bool[,] open = GameManager.Instance.WG.passageMap;
        int x = Mathf.RoundToInt(Player.transform.position.x), y = Mathf.RoundToInt(Player.transform.position.y);
        // Unlike the rat helper, every cell from 1 to dist must be open along the chosen axis;
        // First throws when no axis qualifies.
        var (dx, dy) = new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.First(d => Enumerable.Range(1, dist).All(k => open[x + k * d.Item1, y + k * d.Item2]));
        return new Vector3(x + dist * dx, y + dist * dy);
    }

    [Fact]
    public void J25_AMobsCoinsComeInTiersByItsPrice()
    {
        // Seed 2 is chosen so that the coin rolls for this mob produce at least one coin above
        // copper.
        UnityEngine.Random.InitState(2);
        Floor();
        // Price 40 x (1 + 0.06 x 5) = 52: each coin is silver or better with chance 52/115.
        Mob mob = Spawn(Prefabs.Mobs[0], new Vector3(20, 20), 5);
        Assert.Equal(52, mob.mobPrice);
        Assert.Contains(mob.dropedGo, d => d.name.StartsWith("Coin_") && !d.name.StartsWith("Coin_Copper"));
        NoErrors();
    }

    [Fact]
    public void J25_ABeamMobsRaySlowsTheOnePlayerItTouches()
    {
        UnityEngine.Random.InitState(1);
        Floor();
        // The mob stands two open cells away, inside the beam's reach of 3.
        Spawn(Prefabs.Mobs[0], OpenCell(2) - Player.transform.position, 1, m =>
        {
            AIController ai = m.GetComponent<AIController>();
            // Continuous fire needs an effect object under the mob, a reach and a debuff list;
            // here that list holds Slowly and nothing else.
            ai.behaviorsList.Add(AIController.BEHAVIORS.CONTINUS_FIRE_COROUTINE);
            ai.CA_effectGO = new GameObject("Beam");
            ai.CA_effectGO.transform.SetParent(m.transform, false);
            ai.CA_distance = 3f;
            ai.CA_Debuffs = new List<Debuff> { Prefabs.Slowly };
        });
        // Up to 600 frames for the beam to reach the player and apply Slowly.
        for (int i = 0; i < 600 && !Player.BuffsContains(Prefabs.Slowly); i++)
            Frames(1);
        Assert.True(Player.BuffsContains(Prefabs.Slowly));
        NoErrors();
    }

    [Fact]
    public void J25_AHomeKeepingMobTurnsBackToItsPost_AndAnEscaperWithNoStairsStaysPut()
    {
        UnityEngine.Random.InitState(1);
        GameManager gm = Floor();
        // Six open cells away, far enough that the guard is not drawn into a fight with the
        // player.
        Mob guard = Spawn(Prefabs.Mobs[0], OpenCell(6) - Player.transform.position, 1, m =>
            m.GetComponent<AIController>().behaviorsList.Add(AIController.BEHAVIORS.RETURN_HOME));
        // Turned 90 degrees off its home rotation, so a return must turn it back; after 60 frames
        // it must be within 10 degrees.
        guard.transform.rotation = Quaternion.Euler(0, 0, 90);
        Frames(60);
        Assert.True(Quaternion.Angle(guard.transform.rotation, Quaternion.identity) < 10f);

        // The floor has lost its stairs: a hurt mob that would flee to them stays where it is.
        UnityEngine.Object.Destroy(GameObject.FindGameObjectWithTag("Stairs"));
        gm.GetComponentInChildren<GenerationManager>().GEN.stairsOnThisFloor = null;
        Frames(1);
        Mob runner = Spawn(Prefabs.Mobs[1], new Vector3(20, 20), 1, m =>
            m.GetComponent<AIController>().behaviorsList.Add(AIController.BEHAVIORS.ESCAPE_HEALTH));
        // At 20% HP the escape behaviour is triggered; the mob must remain active instead of
        // leaving or failing with an error.
        runner.HP_cur = runner.HP_max * 0.2f;
        Frames(30);
        Assert.True(runner.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void J26_GhostFightStartsAfterTheIntro_DamageShowsOnThePanel_DeathOpensTheStairs()
    {
        Floor("floor_catacombsBoss");
        BossAI_Ghost ghost = UnityEngine.Object.FindObjectOfType<BossAI_Ghost>();
        GameObject stairs = ghost.enableOnDeath[0];
        Assert.False(ghost.FightStarted);
        // One hundred frames cover the intro before the fight starts.
        Frames(100);
        Assert.True(ghost.FightStarted);

        Creature boss = ghost.mob;
        boss.SetDamage(boss.HP_max / 2f, 1f, false, null, false, false, null, null, true);
        Frames(2);
        // Half the boss's HP is gone, so the bar should read about 0.5; the range allows 0.1
        // either side.
        Assert.InRange(ghost.hpBar.fillAmount, 0.4f, 0.6f);
        Assert.True(ghost.statsPanel.activeSelf);
        Assert.False(stairs.activeSelf);

        // Ten times max HP kills the boss; its death shows the stairs, hides the panel and raises
        // GhostBoss to 1.
        boss.SetDamage(boss.HP_max * 10f, 1f, false, null, false, false, null, null, true);
        Frames(2);
        Assert.True(stairs.activeSelf);
        Assert.False(ghost.statsPanel.activeSelf);
        Assert.Equal(1, FileBasedPrefs.GetInt("GhostBoss", 0));

        // The next fight is a level up, and its kill counts on.
        float hp = boss.HP_max;
        // The kits are still registered, so the reload skips Host.
        Floor("floor_catacombsBoss", false);
        ghost = UnityEngine.Object.FindObjectOfType<BossAI_Ghost>();
        Frames(100);
        // The second ghost is level 1 and has 1.5 times the first fight's HP.
        Assert.Equal((1, hp * 1.5f), (ghost.mob.lvl, ghost.mob.HP_max));
        ghost.mob.SetDamage(ghost.mob.HP_max * 10f, 1f, false, null, false, false, null, null, true);
        Frames(2);
        Assert.Equal(2, FileBasedPrefs.GetInt("GhostBoss", 0));
        NoErrors();
    }

    [Fact]
    public void J26_TheGhostFacesThePlayer_ItsVolleyFliesAtHim_AndItsExplosionHurtsHim()
    {
        UnityEngine.Random.InitState(7);
        Floor("floor_catacombsBoss");
        Frames(100);
        BossAI_Ghost ghost = UnityEngine.Object.FindObjectOfType<BossAI_Ghost>();
        Vector2 at = ghost.transform.position;
        // Walks to three units from the ghost along the current line between them, beyond the
        // reach of its blows.
        WalkAround(Player.transform, at + ((Vector2)Player.transform.position - at).normalized * 3);
        Vector2 ToPlayer() => (Player.transform.position - ghost.transform.position).normalized;
        // Beyond its blows' reach the ghost stands, turns to the player as he walks round it, and fires volleys at him.
        Frames(50);
        // Rotating the ghost-to-player offset by 60 degrees gives a point on the same circle, so
        // the player walks round the ghost.
        Vector2 side = Quaternion.Euler(0, 0, 60) * (Player.transform.position - ghost.transform.position);
        WalkTo(Player.transform, (Vector2)ghost.transform.position + side);
        Frames(10);
        // A dot product above 0.9 means the ghost's right axis is within about 26 degrees of the
        // direction to the player.
        Assert.True(Vector2.Dot(ghost.transform.right, ToPlayer()) > 0.9f);
        bool volley = false;
        float hp = Player.HP_cur;
        // Runs up to 1500 frames, until a fireExpl clone appears under the ghost.
        for (int i = 0; i < 1500 && !ghost.transform.Find("fireExpl(Clone)"); i++)
        {
            Frames(1);
            // Any arrow body whose velocity lies within about 18 degrees of the direction to the
            // player (dot above 0.95) counts as a volley at him.
            volley |= UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Any(b => b.GetComponent<ArrowController>() && Vector2.Dot(b.velocity.normalized, ToPlayer()) > 0.95f);
        }
        Assert.True(volley);
        Assert.True(Player.HP_cur < hp);
        // Its explosion hurts him.
        Assert.True(ghost.transform.Find("fireExpl(Clone)"));
        // HP is read again after the explosion appears, so the next check counts only the
        // explosion's damage over 25 frames.
        hp = Player.HP_cur;
        Frames(25);
        Assert.True(Player.HP_cur < hp);
        NoErrors();
    }

    [Fact]
    public void J27_PickingUpACoinAddsGold_AnItemGoesToTheInventory()
    {
        UnityEngine.Random.InitState(1);
        GameManager gm = Floor();
        // This coin prefab is worth 25 gold, which goes to moneyMod and is shown in MoneyText.
        ItemDrop coin = DropAtPlayer(UnityEngine.Object.Instantiate(Prefabs.Coins[2]));
        Pickup(coin);
        Assert.Equal(25, gm.moneyMod);
        Assert.Equal("25", gm.MoneyText.text);
        Assert.False(coin.gameObject.activeSelf);

        Quest quest = ScriptableObject.CreateInstance<Quest>();
        (quest.questID, quest.QType, quest.conditionString, quest.conditionValue) = ("findBones", QuestTypes.FIND_ITEM, "Bone", 3);
        UnityEngine.Object.FindObjectOfType<QuestList>().questsMain.Add(quest);
        ItemDrop bone = DropAtPlayer(Prefabs.Bone.CreateDrop(Vector3.zero));
        Pickup(bone);
        Assert.Equal(1, quest.CurrentValue);
        Assert.Equal(new[] { "Bone" }, Player.inventory.Select(i => i.Name));
        // The inventory holds a copy of the item, not the prefab asset.
        Assert.NotSame(Prefabs.Bone, Player.inventory[0]);
        Assert.False(bone.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void J28_EquipFromTheInventoryScreen_ChangesArmour_UnequipClearsTheWornMark()
    {
        GameManager gm = Floor();
        // With auto-equip off, AddItem leaves the armour in the inventory so that it can be
        // equipped by hand.
        SettingsManager.Instance.main_autoEquip.isOn = false;
        Player.AddItem(Prefabs.Armour);
        float bare = Player.ArmorDefence;
        PressTab();
        Assert.Equal(GameManager.ScreenStates.INVENTORY, gm.screenState);
        // Selecting a slot first and then pressing the Equip button is the order the screen needs.
        Click(gm.Inventory.slots[0]);
        Click(GameObject.Find("ButtonEquip").transform);
        Assert.Equal("Armour", Player.Body.Name);
        Assert.Empty(Player.inventory);
        // The Armour adds 6 to ArmorDefence; removing it brings the value back to bare.
        Assert.Equal(bare + 6, Player.ArmorDefence);
        Assert.Same(Player.Body.EquipSprite, Player.BodySprite.sprite);

        gm.SavePrefs();
        // After SavePrefs the worn armour is stored as 101; after unequipping it reads 100 with no
        // further SavePrefs call, so the unequip path writes the value itself.
        Assert.Equal(101, FileBasedPrefs.GetInt("Armour", 0));
        Click(gm.Inventory.equipSlots[1]);
        Click(GameObject.Find("ButtonEquip").transform);
        Assert.Null(Player.Body);
        Assert.Equal(bare, Player.ArmorDefence);
        Assert.Equal(new[] { "Armour" }, Player.inventory.Select(i => i.Name));
        Assert.Equal(100, FileBasedPrefs.GetInt("Armour", 0));
        Assert.Same(Player.BodyDefault, Player.BodySprite.sprite);
        // Closing the screen resets the sheet's unapplied upgrades and skill labels.
        PressTab();
        Assert.Equal(GameManager.ScreenStates.GAME, gm.screenState);
        Assert.False(gm.Inventory.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void J28_ACopiedWeaponIsAWeaponOnItsOwnObject_AtTheOriginalsPrice()
    {
        // With the shop at level 2, a copy priced with the shop's rise would not equal the axe's
        // 200.
        FileBasedPrefs.SetInt("bld_shop", 2);
        ItemWeapon axe = new GameObject("Axe").AddComponent<ItemWeapon>();
        axe.Price = 200;
        axe.Damage = 7f;
        ItemWeapon copy = ItemCopy.Copy(axe);
        Assert.NotNull(copy.gameObject);
        Assert.Equal(7f, copy.Damage);
        Assert.Equal(axe.Price, copy.Price);
        NoErrors();
    }

    /// <summary>
    /// The key is held for one frame and then released; two more frames let the screen change take
    /// effect.
    /// </summary>
    static void PressTab()
    {
        Input.SetKey(KeyCode.Tab, true);
        Frames(1);
        Input.SetKey(KeyCode.Tab, false);
        Frames(2);
    }

    [Fact]
    public void J29_Key1UsesTheQuickSlotPotion_HealsAndSpendsIt()
    {
        // The pockets building provides the quick slots; the two potions stack into usables[0]
        // with count 2.
        FileBasedPrefs.SetInt("bld_pockets", 2);
        GameManager gm = Floor();
        Player.AddItem(Prefabs.HpPotion);
        Player.AddItem(Prefabs.HpPotion);
        // The saved potion count is set on its own; one use lowers it by one, from 3 to 2,
        // separately from the slot count.
        FileBasedPrefs.SetInt("HpPotion", 3);
        SO_ItemUsable slot = Player.usables[0];
        Assert.Equal(2, slot.count);
        Player.HP_cur = 10f;

        Input.SetKey(KeyCode.Alpha1, true);
        Frames(1);
        Input.SetKey(KeyCode.Alpha1, false);
        Frames(10);
        Assert.True(Player.HP_cur > 10f);
        Assert.Equal(1, slot.count);
        Assert.Equal(2, FileBasedPrefs.GetInt("HpPotion", 0));

        // Clicking the quick slot removes it entirely: the potion goes neither to the slot nor to
        // the inventory.
        Click(gm.PIM.usSlots[0]);
        Assert.Null(Player.usables[0]);
        Assert.Empty(Player.inventory);
        NoErrors();
    }

    [Fact]
    public void J30_ChestStoresAnItem_GivesItBack_AndSellsASlotForGold()
    {
        Host();
        SceneManager.LoadScene("_shop");
        Frames(3);
        GameManager gm = GameManager.Instance;
        SettingsManager.Instance.main_autoEquip.isOn = false;
        Player.AddItem(Prefabs.Sword);
        // Walking onto the chest makes the Use button act on it.
        WalkTo(Player.transform, UnityEngine.Object.FindObjectOfType<UO_Chest>().transform.position);
        gm.UseButton.onClick.Invoke();
        ChestContainer chest = gm.Chest;
        Assert.True(chest.UI.activeInHierarchy);
        Assert.True(gm.GoldAndGems.activeSelf);

        // Clicking an empty chest slot opens the inventory to choose an item; choosing the sword
        // moves it into the chest and writes chest0.
        Click(chest.slots[0].GetItemButton);
        Assert.True(gm.Inventory.gameObject.activeSelf);
        Click(gm.Inventory.slots[0]);
        Assert.Empty(Player.inventory);
        Assert.Equal("Items/Sword:e:1:", FileBasedPrefs.GetString("chest0", ""));
        Assert.Equal("Sword", chest.slots[0].GetItem().Name);

        Click(chest.slots[0].GetItemButton);
        Assert.Equal(new[] { "Sword" }, Player.inventory.Select(i => i.Name));
        // The default "x" shows that chest0 is written as an empty string rather than deleted.
        Assert.Equal("", FileBasedPrefs.GetString("chest0", "x"));

        // 4999 is one short of the 5000 price of the next slot: the buy attempt shows the warning
        // with the gold button disabled.
        gm.curMoney = 4999;
        Click(chest.slots[5].GetItemButton);
        Assert.True(chest.warningGO.activeSelf);
        Assert.False(chest.BtnSlot_Gold.interactable);
        Click(GameObject.Find("WarningClose").transform);
        Frames(10);
        Assert.False(chest.warningGO.activeSelf);
        // At exactly 5000 the purchase goes through and spends everything; chestSlots rises from
        // its default of 5 to 6.
        gm.curMoney = 5000;
        Click(chest.slots[5].GetItemButton);
        Click(chest.BtnSlot_Gold);
        // curMoney and moneyMod together are the player's gold, so the sum is the true balance.
        Assert.Equal(0, gm.curMoney + gm.moneyMod);
        Assert.Equal(6, FileBasedPrefs.GetInt("chestSlots", 5));
        Frames(10);
        Assert.False(chest.warningGO.activeSelf);

        // Closing the chest hides it and lets time run again.
        Click(GameObject.Find("ChestClose").transform);
        Frames(10);
        Assert.False(chest.UI.activeSelf);
        // While the chest was open time was stopped; closing it restores a time scale of 1.
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void J30_ASlotEmptiedKeepingItsIndex_ClearsItsOwnSavedEntry()
    {
        GameManager gm = Floor();
        FileBasedPrefs.SetString("chest1", "Items/HpPotion:u:3");
        gm.ShowChestScreen();
        ChestItemSlot slot = gm.Chest.slots[1];
        Assert.Equal("HpPotion", slot.GetItem().Name);
        // Empties the slot while it keeps index 1; LoadItem(1) returning null shows that the saved
        // chest1 entry was cleared too.
        slot.Initialize(null, -1);
        Assert.Null(slot.LoadItem(1));
        NoErrors();
    }

    [Fact]
    public void J31_TheTraderFacesThePlayer_ListsTheCarriedItems_SellingOnePaysItsPrice_CloseResumes()
    {
        Host();
        SceneManager.LoadScene("_shop");
        Frames(3);
        GameManager gm = GameManager.Instance;
        SettingsManager.Instance.main_autoEquip.isOn = false;
        Player.AddItem(Prefabs.Bone);
        Player.AddItem(Prefabs.Idol);
        // The shop component's root is the trader, which turns itself toward the player.
        Transform trader = UnityEngine.Object.FindObjectOfType<UO_Shop>().transform.root;
        // Standing half a unit below the trader; 30 frames allow the trader to turn.
        WalkTo(Player.transform, trader.position + new Vector3(0, -0.5f, 0));
        Frames(30);
        // A dot above 0.9 means the trader faces within about 26 degrees of the player.
        Assert.True(Vector2.Dot(trader.right, (Player.transform.position - trader.position).normalized) > 0.9f);
        Press(KeyCode.E);
        BuyButton[] cards = gm.ShopContainer.GetComponentsInChildren<BuyButton>();
        // One card per carried item, in inventory order: Bone at 40, Idol at 400. The game is
        // paused while the shop is open.
        Assert.Equal(new[] { "40", "400" }, cards.Select(c => c.Price.text));
        Assert.Equal(0f, Time.timeScale);

        // Selling the Idol pays its 400 into moneyMod and leaves one card, the Bone's.
        cards[1].GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.Equal(400, gm.moneyMod);
        Assert.Equal(new[] { "Bone" }, Player.inventory.Select(i => i.Name));
        Assert.Single(gm.ShopContainer.GetComponentsInChildren<BuyButton>());
        gm.ShopScreen.transform.Find("ShopClose").GetComponent<Button>().onClick.Invoke();
        Frames(20);
        Assert.False(gm.ShopScreen.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void J32_TwoSwordHitsBreakABarrel_ItScattersCoinsWorthItsPriceAndItsLoot()
    {
        UnityEngine.Random.InitState(1);
        Floor();
        Container[] props = UnityEngine.Object.FindObjectsOfType<Container>();
        // Picks a barrel with no other container within two units, so that the swings can strike
        // only the barrel.
        Container barrel = props.First(b => b.name == "Barrel(Clone)" && props.All(o => o == b || Vector2.Distance(o.transform.position, b.transform.position) > 2f));
        Floor floor = GenerationManager.Instance.GEN.floor;
        // Finds a floor tile beside the barrel, so that the player stands on open ground 0.6 units
        // from it.
        Vector3 side = new[] { Vector3.right, Vector3.up, -Vector3.right, -Vector3.up }
            .First(d => floor.GetTile(Mathf.RoundToInt(barrel.transform.position.x + d.x), Mathf.RoundToInt(barrel.transform.position.y + d.y)) == c.TileTypes.floor);
        Player.transform.position = barrel.transform.position + side * 0.6f;
        // The camera catches up with the player before the mouse aims.
        Frames(60);
        PlayerTests.Face(barrel.transform.position);
        int before = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Length;
        // Each swing is the mouse held for three frames, then 30 frames for the blow to land; two
        // swings must break the barrel.
        for (int hit = 0; hit < 2; hit++)
        {
            Assert.True(barrel);
            Input.SetMouseButton(0, true);
            Frames(3);
            Input.SetMouseButton(0, false);
            Frames(30);
        }
        Assert.False(barrel);
        // Only drops that appeared after the swings are counted.
        ItemDrop[] drops = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Skip(before).ToArray();
        // Price 30: a gold coin (25) and a silver (5), then the heal orb; a coin that lands on the player is picked up.
        Assert.Equal(30, GameManager.Instance.moneyMod + drops.Where(d => d.effect == ItemDrop.DropEffect.ADD_GOLD).Sum(d => d.Value * d.PricePerUnit));
        Assert.Single(drops, d => d.effect == ItemDrop.DropEffect.ADD_HP);

        // A chest holds a gem besides its coins; picked up, it counts toward the gems.
        props.First(b => b.name == "LootChest(Clone)").SetDamage(1f, false, true);
        Frames(90);
        // Exactly one gem drop comes from the chest; picking it up raises the saved gems from 0 to
        // 1.
        Pickup(UnityEngine.Object.FindObjectsOfType<ItemDrop>().Single(d => d.effect == ItemDrop.DropEffect.ADD_CRYSTALL));
        Assert.Equal(1, FileBasedPrefs.GetInt("gems", 0));
        NoErrors();
    }

    [Fact]
    public void J38_PetPointsBoughtOnTheCharacterScreen_FollowThePetIntoTheDungeon()
    {
        // A dog in pet slot 0 with 4 points to spend; bld_animals unlocks the pet screen.
        FileBasedPrefs.SetString("pet0", "dog0");
        FileBasedPrefs.SetInt("curPoints0", 4);
        FileBasedPrefs.SetInt("bld_animals", 1);
        Host();
        SceneManager.LoadScene("characters");
        Frames(2);
        PetUI_controller ui = UnityEngine.Object.FindObjectOfType<PetUI_controller>();
        ui.CheckMyPet();
        // The last word of the HP line is the base value 40.0.
        Assert.Equal("40.0", ui.stats_value[0].text.Split(' ').Last());
        // Each level costs the level reached: 1 then 2.
        ui.upd_buttons[0].onClick.Invoke();
        ui.upd_buttons[0].onClick.Invoke();
        // Worked: two levels cost 1 + 2 = 3 of the 4 points, leaving 1; the next level would cost
        // 3, so the button is disabled.
        Assert.Equal(2, FileBasedPrefs.GetInt("dog0_hp", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("curPoints0", 0));
        Assert.Equal("+14%", ui.stats_percent[0].text);
        Assert.False(ui.upd_buttons[0].interactable);

        // The kits are still registered from the character screen, so the floor load skips Host.
        Floor(host: false);
        PlayerController pc = (PlayerController)Player.ctrl;
        Assert.True(pc.HasPet("dog"));
        Mob dog = UnityEngine.Object.FindObjectsOfType<Mob>().Single(m => m.creatureID == "dog");
        // Worked: 40 x 1.14 = 45.6 HP, so the bought levels carry into the dungeon.
        Assert.Equal(40f * 1.14f, dog.HP_max, 3);
        Assert.Same(Player.transform, dog.GetComponent<AIController>().followTarget);
        // The player's pet UI shows exactly one stats panel, for the dog.
        Assert.Single(GameManager.Instance.PetUI.GetComponentsInChildren<PetUI_stats>());
        AssertARatNearbyIsStruck();
        NoErrors();
    }

    [Fact]
    public void J38_AGoldFetchingPetFindsTheOneCoinNearAmongMoreThanTen()
    {
        UnityEngine.Random.InitState(1);
        GameManager gm = Floor();
        // The pet prefab spawns half a cell to the player's left and follows the player.
        Mob dog = Spawn(Prefabs.Pets[0], new Vector3(-0.5f, 0), 1, m =>
        {
            AIController ai = m.GetComponent<AIController>();
            ai.additional_behaviorsList.Add(AIController.ADDITIONAL_BEHAVIORS.GOLD_COLLECT);
            ai.followTarget = Player.transform;
            // Enabled anew, it takes the fetcher's tag as a prefab with the behaviour does.
            m.gameObject.SetActive(false);
            m.gameObject.SetActive(true);
        });
        // Ten coins lie far off; the eleventh lies three cells from the player.
        Vector3 near = OpenCell(3);
        // The far coins sit at offsets (30, 30) up to (30, 39), so only the eleventh is near.
        for (int i = 0; i < 11; i++)
        {
            ItemDrop coin = UnityEngine.Object.Instantiate(Prefabs.Coins[0]).GetComponent<ItemDrop>();
            coin.transform.position = i < 10 ? Player.transform.position + new Vector3(30, 30 + i) : near;
            coin.Init(0f);
            // The end of its drop_jump clip lays it on the floor.
            coin.Stop();
        }
        Frames(5);
        // All eleven coins are registered in dropCoins in spawn order, so index 10 is the near
        // one.
        Assert.Equal(11, gm.dropCoins.Count);
        Transform last = gm.dropCoins[10];
        for (int i = 0; i < 600 && last.gameObject.activeSelf; i++)
            Frames(1);
        Assert.False(last.gameObject.activeSelf);
        // The coin disappearing while the dog stands within one unit of its spot shows that the
        // dog collected it.
        Assert.True((dog.transform.position - near).magnitude < 1f);
        NoErrors();
    }

    [Fact]
    public void J39_TheTavernsMercenary_IsRefusedWithoutGold_ThenPaidAndItJoinsAsAPet()
    {
        // Past water dungeon, and four misses in a row: this time it stays.
        FileBasedPrefs.SetInt("waterDung", 1);
        // Four earlier misses are stored before the shop loads; when the mercenary stays, the
        // counter resets to 0.
        FileBasedPrefs.SetInt("mercenary_Mercenary", 4);
        Host();
        SceneManager.LoadScene("_shop");
        Frames(10);
        GameManager gm = GameManager.Instance;
        Mob merc = UnityEngine.Object.FindObjectOfType<MercenaryController>().GetComponent<Mob>();
        Assert.Equal(0, FileBasedPrefs.GetInt("mercenary_Mercenary", -1));
        Assert.Equal(1000, merc.mobPrice);
        UsableObject hire = merc.GetComponentInChildren<UsableObject>();

        // 999 is one short of the 1000 price: the hire is refused, a message is shown and the
        // mercenary does not join.
        gm.curMoney = 999;
        WalkTo(Player.transform, hire.transform.position);
        Assert.True(gm.UseButton.gameObject.activeSelf);
        gm.UseButton.onClick.Invoke();
        Assert.False(((PlayerController)Player.ctrl).HasPet("Mercenary"));
        Assert.True(gm.MessagePanel.activeSelf);

        gm.curMoney = 1200;
        // StepOnto brings the player back over the hire spot so the Use button again acts on it.
        StepOnto(Player.transform, hire.transform.position);
        gm.UseButton.onClick.Invoke();
        // Worked: 1200 - 1000 = 200 left.
        Assert.Equal(200, gm.curMoney + gm.moneyMod);
        Assert.True(((PlayerController)Player.ctrl).HasPet("Mercenary"));
        // Once hired, the mercenary moves to the Pets layer, its hire prompt is hidden and its
        // saving object becomes active.
        Assert.Equal(LayerMask.NameToLayer("Pets"), merc.gameObject.layer);
        Assert.False(hire.gameObject.activeSelf);
        Assert.True(merc.GetComponent<SavingObject>().active);
        AssertARatNearbyIsStruck();
        NoErrors();
    }

    [Fact]
    public void Mercenary_LeavesBeforeTheWaterDungeon_AndTheMissIsCounted()
    {
        Host();
        SceneManager.LoadScene("_shop");
        Frames(10);
        // Without waterDung set, the mercenary is absent and its miss counter rises from 0 to 1.
        Assert.Null(UnityEngine.Object.FindObjectOfType<MercenaryController>());
        Assert.Equal(1, FileBasedPrefs.GetInt("mercenary_Mercenary", 0));
        NoErrors();
    }

    [Fact]
    public void J40_NecromancerSummonsASkeletonThatFollowsOnThePlayersSide()
    {
        Floor();
        PlayerController pc = (PlayerController)Player.ctrl;
        float st = Player.ST_cur;
        // The summon costs 14 stamina at once; the skeleton is present after two frames.
        pc.Necr_SpawnPet();
        Assert.Equal(st - 14f, Player.ST_cur, 3);
        Frames(2);
        Assert.True(pc.HasPet("NecroSkeleton"));
        Mob skeleton = UnityEngine.Object.FindObjectsOfType<Mob>().Single(m => m.creatureID == "NecroSkeleton");
        Assert.Equal(Player.faction, skeleton.faction);
        Assert.Same(Player.transform, skeleton.GetComponent<AIController>().followTarget);
        Assert.Single(GameManager.Instance.PetUI.GetComponentsInChildren<PetUI_stats>());

        // A rat comes near: the skeleton turns to it and strikes.
        AssertARatNearbyIsStruck();
        NoErrors();
    }

    [Fact]
    public void Stacks_HoldThreePlusBldStacks_AndAFullInventoryTakesOnlyWhatStacks()
    {
        // One stack building level makes each stack hold 3 + 1 = 4.
        FileBasedPrefs.SetInt("bld_stacks", 1);
        UnityEngine.Random.InitState(1);
        Floor();
        for (int i = 0; i < 5; i++)
            Player.AddItem(Prefabs.HpPotion);
        // Worked: five potions give stacks of 4 and 1.
        Assert.Equal(new[] { 4, 1 }, Player.inventory.Cast<SO_ItemUsable>().Select(p => p.count));

        // Twelve bones are offered but the inventory holds 12 entries: two potion stacks plus only
        // 10 bones.
        for (int i = 0; i < 12; i++)
            Player.AddItem(Prefabs.Bone);
        Assert.Equal(12, Player.inventory.Count);
        Assert.True(GameManager.Instance.Inventory.IsInventoryFull());
        // A full inventory still accepts a potion that fits an existing stack: the second stack
        // grows from 1 to 2 and the count stays 12.
        Player.AddItem(Prefabs.HpPotion);
        Assert.Equal(2, ((SO_ItemUsable)Player.inventory[1]).count);
        Assert.Equal(10, Player.inventory.Count(i => i.Name == "Bone"));

        // A bone drop stays on the floor when there is no room.
        ItemDrop bone = DropAtPlayer(Prefabs.Bone.CreateDrop(Vector3.zero));
        Pickup(bone);
        // With no room for another bone, the drop stays active on the floor and the inventory
        // count does not change.
        Assert.True(bone.gameObject.activeSelf);
        Assert.Equal(12, Player.inventory.Count);
        NoErrors();
    }

    [Fact]
    public void Quality_ScalesOnlyTheCopy_EffectsStaySeparate_AndAChestEntryReloadsWithItsQuality()
    {
        Floor();
        ItemEffectWeapon fire = ScriptableObject.CreateInstance<ItemEffectWeapon>();
        // Changing the copy's effects and quality must leave the prefab's empty effects and 3
        // minimum damage untouched.
        SO_ItemWeapon copy = (SO_ItemWeapon)ItemDrop.ItemCopy(Prefabs.Sword);
        copy.effects.Add(fire);
        copy.ChangeQuality(Qualities.RARE3, false);
        Assert.Empty(Prefabs.Sword.effects);
        Assert.Equal(3f, Prefabs.Sword._damageMin);
        // RARE3 multiplies damage by 1.7: 3 becomes 5.1 and 5 becomes 8.5.
        Assert.Equal(3f * 1.7f, copy._damageMin, 3);
        Assert.Equal(5f * 1.7f, copy._damageMax, 3);

        // The third field of the entry is the quality: 3 reloads as RARE3 at 8.5 max damage with
        // no effects, and the prefab stays at 5.
        FileBasedPrefs.SetString("chest0", "Items/Sword:e:3:");
        SO_ItemWeapon loaded = (SO_ItemWeapon)GameManager.Instance.Chest.slots[0].LoadItem(0);
        Assert.Equal(Qualities.RARE3, loaded.Quality);
        Assert.Equal(5f * 1.7f, loaded._damageMax, 3);
        Assert.Empty(loaded.effects);
        Assert.Equal(5f, Prefabs.Sword._damageMax);
        NoErrors();
    }

    [Fact]
    public void ChestSlotPrices_RiseWithEachSlotBought_InGoldAndGems()
    {
        FileBasedPrefs.SetInt("chestSlots", 6);
        FileBasedPrefs.SetInt("gems", 100);
        GameManager gm = Floor();
        gm.curMoney = 9999;
        gm.ShowChestScreen();
        ChestContainer chest = gm.Chest;
        // With six slots owned, slot index 6 shows the buy button and index 7 is hidden.
        Assert.True(chest.slots[6].GetItemButton.gameObject.activeSelf);
        Assert.False(chest.slots[7].GetItemButton.gameObject.activeSelf);
        chest.slots[6].BuyNewCell();
        // The seventh slot costs 10,000 gold, twice the 5000 the sixth slot costs in the chest
        // test, or 100 gems.
        Assert.Equal("10,000", chest.PriceSlot_Gold.text);
        Assert.Equal("100", chest.PriceSlot_Gems.text);
        // 9999 gold is short of 10,000, so only the gem button can be used; buying spends exactly
        // the 100 gems and leaves the gold untouched.
        Assert.False(chest.BtnSlot_Gold.interactable);
        Assert.True(chest.BtnSlot_Gems.interactable);
        chest.BuySlot_Gems();
        Assert.Equal(0, FileBasedPrefs.GetInt("gems", -1));
        Assert.Equal(7, FileBasedPrefs.GetInt("chestSlots", 0));
        // After the purchase, slot index 7 takes over as the next buy button.
        Assert.True(chest.slots[7].GetItemButton.gameObject.activeSelf);
        Assert.Equal(9999, gm.curMoney + gm.moneyMod);
        NoErrors();
    }

    [Fact]
    public void ShopPrices_RiseFivePercentPerShopLevel_ButNotForUsables()
    {
        FileBasedPrefs.SetInt("bld_shop", 2);
        GameManager gm = Floor();
        SettingsManager.Instance.main_autoEquip.isOn = false;
        Player.AddItem(Prefabs.Sword);
        Player.AddItem(Prefabs.HpPotion);
        gm.DisplaySell();
        Frames(1);
        // At shop level 2 the sword is listed at 132 while the potion, a usable, keeps 50.
        Assert.Equal(new[] { "132", "50" }, gm.ShopContainer.GetComponentsInChildren<BuyButton>().Select(c => c.Price.text));
        NoErrors();
    }
}
