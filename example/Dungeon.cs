// The host's part for the dungeon scenes: the GameController object with its managers, the HUD and
// screens, the generator, and the floor_*, boss, _shop, _ambush and _treasury1 scene builders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MapTypes = Constants.MapTypes;

public static class Dungeon
{
    /// <summary>
    /// Each registration pairs a scene name with a closure, so a builder runs only when that scene
    /// is built. Floors, boss lairs and side rooms each go through their own builder.
    /// floor_altarOfLight builds a PALACE map. _ambush and _ambush2 build the same ambush room. The
    /// boss scenes pick their boss only through the type argument.
    /// </summary>
    public static void Register()
    {
        // In BuildGenerator, CATACOMBS, CRYPT, PRISON and RUINs fall through to the default
        // GenerateCatacombs. TOMB and WATERDUNG get GenerateCave.
        EngineHost.RegisterScene("floor_catacombs", () => BuildFloor(MapTypes.CATACOMBS));
        EngineHost.RegisterScene("floor_crypt", () => BuildFloor(MapTypes.CRYPT));
        EngineHost.RegisterScene("floor_prison", () => BuildFloor(MapTypes.PRISON));
        EngineHost.RegisterScene("floor_tomb", () => BuildFloor(MapTypes.TOMB));
        EngineHost.RegisterScene("floor_waterDung", () => BuildFloor(MapTypes.WATERDUNG));
        EngineHost.RegisterScene("floor_ruins", () => BuildFloor(MapTypes.RUINs));
        EngineHost.RegisterScene("floor_altarOfLight", () => BuildFloor(MapTypes.PALACE));
        EngineHost.RegisterScene("floor_catacombsBoss", () => BuildBossArena<BossAI_Ghost>());
        EngineHost.RegisterScene("floor_prisonBoss", () => BuildBossArena<BossAI_M_Butcher>());
        EngineHost.RegisterScene("floor_waterDungBoss", () => BuildBossArena<BossAI_M_PumpkinHead>());
        EngineHost.RegisterScene("_shop", () => BuildSideRoom(MapTypes._SHOP));
        EngineHost.RegisterScene("_ambush", () => BuildSideRoom(MapTypes._AMBUSH));
        EngineHost.RegisterScene("_ambush2", () => BuildSideRoom(MapTypes._AMBUSH));
        EngineHost.RegisterScene("_treasury1", () => BuildSideRoom(MapTypes._TREASURY));
    }

    /// <summary>
    /// The whole scene is built with no generator setup, so the BuildGenerator defaults hold. The
    /// gate is placed only after that, so it lands on the player's position as the build left it.
    /// For example, a location value of catacombsBoss's base gives "catacombsBoss", and the gate
    /// targets "floor_catacombsBoss", which Register maps to the Ghost arena. The gate is added
    /// only if Locations defines that name.
    /// </summary>
    static void BuildFloor(MapTypes type)
    {
        BuildGameController(type);
        // Once a location's boss has been reached, each of its floors holds a gate to the boss's lair
        // where the player starts (the restored floor puts the player back at it).
        string boss = GameManager.Instance.location + "Boss";
        // Unity's bool conversion makes this false when Player_Mine returns no live character, and
        // then no gate is placed.
        Character player = GameManager.Instance.Player_Mine();
        if (player && Enum.IsDefined(typeof(Locations), boss))
            Gate(player.transform.position, "floor_" + boss, boss, 1, false);
    }

    /// <summary>
    /// Instantiates the gate prefab at the position and fills the travel fields of its
    /// UO_Move_to_Location component. These are the target scene, the condition key with its
    /// required value, and whether it leads back to the dungeon.
    /// </summary>
    static UO_Move_to_Location Gate(Vector3 position, string target, string conditionKey, int conditionValue, bool back)
    {
        UO_Move_to_Location gate = UnityEngine.Object.Instantiate(Prefabs.Gate, position, Quaternion.identity).GetComponent<UO_Move_to_Location>();
        gate.targetSceneID = target;
        gate.condition_str = conditionKey;
        gate.condition_int = conditionValue;
        gate._returnToDungeon = back;
        return gate;
    }

    // A lair whose hall holds the boss (a skeleton given the boss's AI); the stairs out show up
    // when it dies.
    static void BuildBossArena<T>() where T : BossAI
    {
        // The setup lambda runs after BuildGenerator's defaults, so it overrides maxMobsDefault 12
        // with 0 and the lair generates no regular mobs. The type argument _LAIR makes
        // BuildGenerator add GenerateLair. GetComponentInChildren finds the GenerationManager on
        // the "Generation" child of the returned GameController.
        GenerationManager gm = BuildGameController(MapTypes._LAIR, g =>
        {
            g.maxMobsDefault = 0;
            g.maxPosition = new Vector2(38, 38);
        }).GetComponentInChildren<GenerationManager>();
        // This line relies on generation having finished inside BuildGameController, since it
        // reads the stairs the generator placed. The stairs are hidden here, the boss spawns on
        // their spot, and enableOnDeath brings them back.
        GameObject stairs = gm.GEN.stairsOnThisFloor;
        stairs.SetActive(false);
        // The way back for a player who came through a floor's gate (a floor save is then pending).
        if (GameManager.Instance.Player_Mine())
            Gate(GameManager.Instance.Player_Mine().transform.position, "", "NeedLoading", 1, true);

        GameObject holder = Kit.Obj("Arena");
        // The boss is the first mob prefab, parented under the "Arena" holder so the whole arena
        // is one object.
        GameObject boss = UnityEngine.Object.Instantiate(Prefabs.Mobs[0], stairs.transform.position, Quaternion.identity, holder.transform);
        boss.tag = "Boss";
        boss.GetComponent<Mob>().mobPriority = Mob.MobPriority.boss;
        // Settings are read from the prefab's AIController, because the instance's copy is
        // destroyed on the next line. DestroyImmediate removes it at once, so the boss carries
        // only the T controller when it is added.
        AIController mobAI = Prefabs.Mobs[0].GetComponent<AIController>();
        UnityEngine.Object.DestroyImmediate(boss.GetComponent<AIController>());
        T ai = boss.AddComponent<T>();
        // new List copies the behaviour list, so changes to the boss's list leave the prefab's
        // list untouched. The other fields are plain assignments.
        ai.behaviorsList = new List<AIController.BEHAVIORS>(mobAI.behaviorsList);
        ai.targets = mobAI.targets;
        ai.obstaclesLayer = mobAI.obstaclesLayer;
        ai.arrowGo = mobAI.arrowGo;
        ai.speed_move = mobAI.speed_move;
        // The stairs are the only object enableOnDeath turns back on, which is how the way out
        // appears after the fight.
        ai.enableOnDeath = new[] { stairs };
        if (ai is BossAI_Ghost ghost)
        {
            // The ghost turns itself, not its pathfinder; its orb ring is of arrows, and its explosion and
            // ring come from the boss clips' events beside the skeleton's attack and volley clips.
            boss.GetComponent<Pathfinding.AIPath>().enableRotation = false;
            ghost.circleOrb = Prefabs.Arrow;
            ghost.counterKey = "GhostBoss";
            Animator animator = boss.GetComponent<Animator>();
            // The ghost keeps the skeleton's own clips and gains every boss clip from BossClips.
            // The other bosses have their controller replaced by the boss clips alone.
            animator.runtimeAnimatorController = new RuntimeAnimatorController
                { animationClips = animator.runtimeAnimatorController.animationClips.Concat(BossClips().animationClips).ToArray() };
        }
        // The Pumpkin Head summons from the second mob prefab and uses a single spike template.
        // Its four pumpkin spots sit 3 units diagonally from it. For a boss at (19, 19) they are
        // (22, 22), (16, 22), (22, 16) and (16, 16); the z of each Vector3 is dropped on
        // conversion.
        if (ai is BossAI_M_PumpkinHead pumpkin)
        {
            pumpkin.pumpkinPrefab = Prefabs.Mobs[1];
            pumpkin.particleLoop = Prefabs.Fx;
            pumpkin.Spikes = new[] { Spikes() };
            pumpkin.pumpksPositions = new Vector2[] { boss.transform.position + new Vector3(3, 3), boss.transform.position + new Vector3(-3, 3),
                boss.transform.position + new Vector3(3, -3), boss.transform.position + new Vector3(-3, -3) };
        }
        // Fill runs after the per-boss setup and skips fields already holding an object. So
        // circleOrb, pumpkinPrefab and the other values set above are kept, and only empty widget
        // fields get placeholders.
        Fill(ai, boss.transform);
        // Only the Butcher and the Pumpkin Head get the longer reach, the boss-only controller and
        // the hall trigger. The ghost fights without a start trigger.
        if (!(ai is BossAI_Ghost))
        {
            // A boss strikes farther than a skeleton; its attacks, summons and spikes come from its clips' events.
            boss.GetComponent<Mob>().attackRange = 1.5f;
            boss.GetComponent<Animator>().runtimeAnimatorController = BossClips();
            // Walking into the hall starts the fight: the Butcher's intro ends, the Pumpkin Head gets up.
            GameObject hall = Kit.Obj("HallTrigger", holder.transform);
            hall.transform.position = boss.transform.position;
            hall.AddComponent<CircleCollider2D>().radius = 5f;
            hall.GetComponent<CircleCollider2D>().isTrigger = true;
            TriggerEvent start = hall.AddComponent<TriggerEvent>();
            start.ScriptObj = ai;
            start.Event = ai is BossAI_M_Butcher ? "InitFinish" : "StartFight";
            Kit.Live(hall);
        }
        Kit.Live(Prefabs.Serialized(holder));
    }

    // Event name, time, float and int parameter of each boss state's events.
    static RuntimeAnimatorController BossClips()
    {
        // Clip makes one clip per state name, and every clip in a call gets the same event list.
        // The six blade states therefore share identical events. For example, axeAttack switches
        // the weapon state to 2 at 0.1, attacks with float 1 at 0.2, and resets the weapon state
        // to 0 at 0.4. Each call builds a fresh controller, so the bosses never share clip
        // objects.
        var clips = new List<AnimationClip>();
        void Clip(string[] states, params (string f, float t, float p, int i)[] events)
        {
            foreach (string state in states)
            {
                AnimationClip clip = new AnimationClip { name = state };
                foreach (var e in events)
                    clip.AddEvent(new AnimationEvent { functionName = e.f, time = e.t, floatParameter = e.p, intParameter = e.i });
                clips.Add(clip);
            }
        }
        Clip(new[] { "blade180", "blade180_short", "attackKick", "attack360", "attackLunge", "attackRun" },
            ("ChangeWeaponState", 0.1f, 0f, 1), ("AttackEvent", 0.2f, 1f, 0), ("ChangeWeaponState", 0.4f, 0f, 0));
        Clip(new[] { "axeAttack" }, ("ChangeWeaponState", 0.1f, 0f, 2), ("AttackEvent", 0.2f, 1f, 0), ("ChangeWeaponState", 0.4f, 0f, 0));
        Clip(new[] { "throwKnives" }, ("ArchEvent_3", 0.2f, 0f, 0));
        // These strikes also fire Staing at 0.5 with float 1, after the right hand is disabled at
        // 0.35.
        Clip(new[] { "atckStr", "atckStr2", "atckKick", "atckShake", "atck360" },
            ("EnableRightHand", 0.1f, 0f, 0), ("AttackEvent", 0.2f, 1f, 0), ("DisableRightHand", 0.35f, 0f, 0), ("Staing", 0.5f, 1f, 0));
        // The distance strikes hit later, at 0.3, with float 1.5 rather than 1, and use the Box
        // variant of the hand events.
        Clip(new[] { "atckDist", "atckDist2" }, ("EnableRightHand_Box", 0.1f, 0f, 0), ("AttackEvent", 0.3f, 1.5f, 0), ("DisableRightHand_Box", 0.45f, 0f, 0));
        Clip(new[] { "atckSpikes" }, ("GenerateSpikes", 0.3f, 0f, 0));
        Clip(new[] { "pumpkins" }, ("SpawnPumpkins", 0.3f, 0f, 0));
        Clip(new[] { "changePhase_Killer" }, ("EnableLeftKillerHand_Go", 0.2f, 0f, 0));
        Clip(new[] { "Expl" }, ("InstanceExpl", 0.1f, 0f, 0), ("ExplEffect", 0.4f, 0f, 0));
        Clip(new[] { "Skill" }, ("UseSkill", 0.2f, 0f, 0));
        return new RuntimeAnimatorController { animationClips = clips.ToArray() };
    }

    // The Pumpkin Head's spike trap: a trigger that hurts whatever stands on it.
    static GameObject Spikes()
    {
        // The spike trap is built as a prefab asset rather than a live object, so the Pumpkin Head
        // can hold it as a template in its Spikes array. It is a 0.4-radius trigger dealing 4
        // damage.
        GameObject spikes = EngineHost.Prefab("Spikes");
        spikes.AddComponent<CircleCollider2D>().radius = 0.4f;
        spikes.GetComponent<CircleCollider2D>().isTrigger = true;
        spikes.AddComponent<TrapSpikesTrigger>().damage = 4f;
        return spikes;
    }

    // Prebuilt 16x12 room: the tiles, the stairs back and the room's own content.
    static void BuildSideRoom(MapTypes type)
    {
        // The setup lambda runs before the generator wakes, so the ambush mobs and treasury chests
        // exist before generation. gm.transform.parent is the GameController, because
        // BuildGenerator parents "Generation" under it. Its TempSavingManager is the same one the
        // stairs get below.
        GameObject gc = BuildGameController(type, gm =>
        {
            // A side room is an arena: the camera keeps within its bounds.
            gm.maxPosition = new Vector2(14, 10);
            gm.useCustomCP = true;
            gm.customCharacterPosition = new Vector2(7, 5.5f);
            if (type == MapTypes._AMBUSH)
                for (int i = 0; i < 3; i++)
                    RandomMob(new Vector3(4 + 3 * i, 8));
            if (type == MapTypes._TREASURY)
                TreasuryChests(gm.transform.parent.GetComponent<TempSavingManager>());
        });
        Generation gen = gc.GetComponentInChildren<Generation>();
        // The loops set a 12 by 8 block of floor tiles (x 2..13, y 2..9), leaving a two-cell
        // border that NormalizeMap and BuildFloor turn into the room. This runs after
        // BuildGameController has returned, on the Generation the type chose, which is
        // GenerateCatacombs for every side room.
        var floor = new Floor(16, 12);
        for (int x = 2; x < 14; x++)
            for (int y = 2; y < 10; y++)
                floor.SetTile(x, y, c.TileTypes.floor);
        floor.NormalizeMap();
        gen.BuildFloor(floor, true);
        // The stairs are placed by hand at (12, 3), inside the floor area. The "Stairs" tag and
        // the TempSavingManager link are set here because this room skips the generator's own
        // stair placement.
        gen.stairsOnThisFloor = UnityEngine.Object.Instantiate(gen.stairs, new Vector3(12, 3), Quaternion.identity);
        gen.stairsOnThisFloor.tag = "Stairs";
        gen.stairsOnThisFloor.GetComponent<UO_Stairs>().TSM = gc.GetComponent<TempSavingManager>();

        if (type == MapTypes._SHOP)
        {
            // The trader stands at (7, 8), between the mercenary at x 4 and the stash at x 10 on
            // the same row. The Rigidbody2D has zero gravity, since the scene is top-down.
            GameObject npc = Kit.Obj("Trader");
            npc.transform.position = new Vector3(7, 8);
            new GameObject("Body").transform.SetParent(npc.transform);
            npc.AddComponent<Rigidbody2D>().gravityScale = 0f;
            npc.AddComponent<CircleCollider2D>().radius = 0.2f;
            npc.AddComponent<Animator>();
            npc.AddComponent<Pathfinding.AIPath>();
            // The trader stands: with no speed its pathfinder leaves the turning to it.
            AIController trader = npc.AddComponent<AIController>();
            (trader.behaviorsList, trader.speed_move) = (new List<AIController.BEHAVIORS>(), 0f);
            npc.AddComponent<NPC>().faction = c.Factions.Human;
            // SetParent with worldPositionStays false keeps the "Use" trigger at the trader's
            // local origin, so the shop opens right where the trader stands.
            GameObject use = new GameObject("Use");
            use.transform.SetParent(npc.transform, false);
            use.AddComponent<CircleCollider2D>().isTrigger = true;
            use.AddComponent<UsableObject>();
            use.AddComponent<UO_Shop>();
            Kit.Live(Prefabs.Serialized(npc));
            // The stash chest beside the trader.
            GameObject stash = Kit.Obj("Chest");
            stash.transform.position = new Vector3(10, 8);
            stash.AddComponent<CircleCollider2D>().isTrigger = true;
            stash.AddComponent<UsableObject>();
            stash.AddComponent<UO_Chest>();
            Kit.Live(Prefabs.Serialized(stash));
            // A sellsword waits in the tavern for hire.
            UnityEngine.Object.Instantiate(Prefabs.Mercenary, new Vector3(4, 8), Quaternion.identity);
        }
        else if (type == MapTypes._TREASURY)
        {
            // The treasury manager holds both doors, and its OpenDoorLeft and OpenDoorRight
            // methods are what the plates call. The doors at (3, 8) and (12, 8) sit just below the
            // chests at (3, 9) and (12, 9).
            GameObject lm = Kit.Obj("LevelManager");
            LM_TreasuryManager treasury = lm.AddComponent<LM_TreasuryManager>();
            treasury.doorLeft = Door(new Vector3(3, 8));
            treasury.doorRight = Door(new Vector3(12, 8));
            Kit.Live(lm);
            // A plate in each lower corner unlocks the door above it.
            Plate(new Vector3(2, 3), treasury, nameof(LM_TreasuryManager.OpenDoorLeft));
            Plate(new Vector3(9, 3), treasury, nameof(LM_TreasuryManager.OpenDoorRight));
        }
    }

    // The treasure behind each door; a chest broken before a detour or gate stays gone on the way back.
    static void TreasuryChests(TempSavingManager tsm)
    {
        // Each chest is paired with a fixed key in the TempSavingManager's list. The two keys
        // differ, so each chest is tracked on its own.
        foreach ((string key, float x) in new[] { ("treasuryChestLeft", 3f), ("treasuryChestRight", 12f) })
        {
            GameObject chest = UnityEngine.Object.Instantiate(Prefabs.LootChest, new Vector3(x, 9), Quaternion.identity);
            tsm.objects.Add(new TempSavingManager.TempSavingObject { key = key, go = chest });
        }
    }

    /// <summary>
    /// The plate is a 0.4-radius trigger. Its TriggerEvent calls the method named by message on
    /// target.
    /// </summary>
    static void Plate(Vector3 position, MonoBehaviour target, string message)
    {
        GameObject go = Kit.Obj("Plate");
        go.transform.position = position;
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        TriggerEvent plate = go.AddComponent<TriggerEvent>();
        plate.ScriptObj = target;
        plate.Event = message;
        Kit.Live(go);
    }

    /// <summary>
    /// needKey makes the door demand a key before opening. The door's look is held in two empty
    /// children, and only "Closed" starts active, so the door begins shut.
    /// </summary>
    static UO_Door Door(Vector3 position)
    {
        GameObject go = Kit.Obj("Door");
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<UsableObject>();
        UO_Door door = go.AddComponent<UO_Door>();
        door.needKey = true;
        door.Opened = new GameObject("Opened");
        door.Closed = new GameObject("Closed");
        door.Opened.transform.SetParent(go.transform);
        door.Closed.transform.SetParent(go.transform);
        door.Opened.SetActive(false);
        Kit.Live(go);
        return door;
    }

    /// <summary>
    /// RandomMob fills one list per location. Catacombs and crypt share one list instance, and
    /// tomb, water dungeon and ruins share another. Editing one shared list changes every location
    /// that holds it.
    /// </summary>
    static void RandomMob(Vector3 position)
    {
        GameObject go = new GameObject("RandomMob");
        go.transform.position = position;
        RandomMob r = go.AddComponent<RandomMob>();
        // Each location's own mobs, as its spawners hold them.
        r.catacombsMobs = r.cryptMobs = new List<GameObject> { Prefabs.Mobs[0] };
        r.prisonMobs = new List<GameObject> { Prefabs.Mobs[2] };
        r.tombMobs = r.waterDungMobs = r.ruinsMobs = new List<GameObject> { Prefabs.Mobs[1] };
    }

    // The whole dungeon scene around the generator: settings, camera, HUD and the GameController
    // (GameManager & co, the right top bar, the generator), woken in that order. setup runs on the
    // generator before it wakes and generates.
    public static GameObject BuildGameController(MapTypes type, Action<GenerationManager> setup = null)
    {
        // BuildShared must run first. StatsScreen looks up the Help object it creates, and without
        // it that screen's help reference would be null.
        BuildShared();
        // The HUD RectTransform is the parent of every widget below, and of the popup texts
        // through popups.canvas.
        Transform hud = Kit.Obj("HUD").AddComponent<RectTransform>();

        // All managers share the single GameController object. The generator, the right top bar
        // and the pet UI become its children further down.
        GameObject gc = Kit.Obj("GameController", null, "GameController");
        GameManager gm = gc.AddComponent<GameManager>();
        PlayerInputManager pim = gc.AddComponent<PlayerInputManager>();
        PopupTextManager popups = gc.AddComponent<PopupTextManager>();
        gc.AddComponent<DungeonSaving>();
        gc.AddComponent<SpriteOverrideManager>();
        gc.AddComponent<GenerateSync>();
        gc.AddComponent<WorldGrid>();
        gc.AddComponent<TempSavingManager>();

        popups.popupTextPrefab = Prefabs.PopupText;
        popups.canvas = hud;

        // The sprint panel and the on-screen stick it reads (a touch HUD's; the host's part sets its axes).
        Kit.Ui<RightPanel>("RightPanel", hud);
        Kit.Ui<UltimateJoystick>("Movement", hud).joystickName = "Movement";
        gm.UseButton = Kit.Button("UseButton", hud, null);
        gm.Inventory = Panel<InventoryUI>("Inventory", hud);
        // The bag gets (int)InventorySize.giant slots named Slot0, Slot1 and so on. The 8 equip
        // slots match the eight entries of the gear list below, index for index.
        gm.Inventory.slots = Widgets<Image>("Slot", (int)InventorySize.giant, gm.Inventory.transform);
        gm.Inventory.equipSlots = Widgets<Image>("EquipSlot", 8, gm.Inventory.transform);
        Fill(gm.Inventory, gm.Inventory.transform);
        // Pressing a slot picks it (worn gear counts down from -2); the Equip button puts the pick on or takes it off.
        InventoryUI inventory = gm.Inventory;
        OnPress(inventory.slots, i => inventory.OnSlotDown(i));
        // Equip slot k picks slot -k - 2. For example, k = 0 picks -2 and k = 3 picks -5, keeping
        // worn gear apart from the bag's indices 0 and up.
        OnPress(inventory.equipSlots, k => inventory.OnSlotDown(-k - 2));
        // A right click on an inventory slot picks its item and puts it on.
        for (int i = 0; i < inventory.slots.Length; i++)
        {
            // Each loop copies i into its own local, so every listener keeps its own slot index
            // instead of the loop's final value.
            int index = i;
            RightClick rc = inventory.slots[i].gameObject.AddComponent<RightClick>();
            (rc.leftClick, rc.middleClick, rc.rightClick) = (new UnityEvent(), new UnityEvent(), new UnityEvent());
            rc.rightClick.AddListener(() => inventory.OnSlotDown(index));
            rc.rightClick.AddListener(inventory.EquipThisItemButton);
        }
        // The worn gear's slots name their place in a tip, shown on select, hover or a tap.
        (string en, string ru)[] gear = { ("Head", "Голова"), ("Body", "Тело"), ("Shield", "Щит"), ("Second weapon", "Второе оружие"),
            ("Weapon", "Оружие"), ("Artifact", "Артефакт"), ("Artifact", "Артефакт"), ("Artifact", "Артефакт") };
        for (int k = 0; k < gear.Length; k++)
            Tip(inventory.equipSlots[k].gameObject, gear[k].en, gear[k].ru, true);
        Kit.Button("ButtonEquip", inventory.transform, inventory.EquipThisItemButton);
        gm.StatsScreen = StatsScreen(hud);
        gm.Chest = ChestScreen(hud);
        // The sale cards sit in a child that each sale refills, beside the screen's close button.
        PRUI_Controller shop = Panel<PRUI_Controller>("ShopScreen", hud);
        gm.ShopScreen = shop.gameObject;
        gm.ShopContainer = Kit.Ui<RectTransform>("Cards", shop.transform);
        Kit.Button("ShopClose", shop.transform, shop.Hide);
        // The card prefab is an asset from Widget, and a Button is added to it after Widget's
        // Fill.
        gm.ShopCardPrefab = Widget<BuyButton>("ShopCard");
        gm.ShopCardPrefab.gameObject.AddComponent<Button>();
        gm.DirArrowPrefab = Widget<UIArrowToTarget>("DirArrow").gameObject;
        new GameObject("Arrow").AddComponent<SpriteRenderer>().transform.SetParent(gm.DirArrowPrefab.transform);
        gm.ShowLevelClearedSound = Kit.Clip("LevelCleared");
        gm.ShowQuestNameSound = Kit.Clip("QuestName");
        gm.UseStairsSFX = Kit.Clip("UseStairs");
        gm.HealButton = Kit.Button("HealButton", hud, gm.HealMe).gameObject;
        // Fill runs after the explicit assignments, so those are kept and only the still-empty
        // widget fields get placeholders under the HUD. The loop below must follow Fill, because
        // Fill creates the objects among these that were not assigned above.
        Fill(gm, hud);
        foreach (GameObject go in new[] { gm.UseButton.gameObject, gm.DeathScreen, gm.MessagePanel, gm.HealButton, gm.PortalButton, gm.GoldAndGems })
            go.SetActive(false);

        // Five quick slots, each with its index captured. Every slot carries Key, Icon, Count and
        // Frame children.
        pim.usSlots = new Button[5];
        for (int i = 0; i < pim.usSlots.Length; i++)
        {
            int index = i;
            pim.usSlots[i] = Kit.Button("UsSlot" + i, hud, () => pim.UseSlotButton(index));
            Kit.Ui<Text>("Key", pim.usSlots[i].transform);
            Kit.Ui<Image>("Icon", pim.usSlots[i].transform);
            Kit.Ui<Text>("Count", pim.usSlots[i].transform);
            Kit.Ui<Image>("Frame", pim.usSlots[i].transform);
            Tip(pim.usSlots[i].gameObject, "Quick slot", "Быстрый слот", false);
        }
        // Reflection sets these public fields by name, so a renamed field makes GetField return
        // null and this line throw. Each image sits inside a background named after it;
        // SpeedAttack, for example, lives under SpeedAttackBg.
        foreach (string name in new[] { "SpeedAttack", "StrengthAttack", "SpecialAttack", "SpeedAttackMin", "StrengthAttackMin", "SpecialAttackMin" })
            typeof(PlayerInputManager).GetField(name).SetValue(pim, Kit.Ui<Image>(name, Kit.Ui<Image>(name + "Bg", hud).transform));
        // All six classes get the same nine-icon array instance (Skill0 to Skill8) and the same
        // point background sprite.
        Sprite[] icons = new Sprite[9];
        for (int i = 0; i < icons.Length; i++)
            icons[i] = Kit.Sprite("Skill" + i);
        pim.warriorSkills = pim.archerSkills = pim.wizardSkills = pim.hunterSkills = pim.bersSkills = pim.necrSkills = icons;
        pim.pointBgWar = pim.pointBgArch = pim.pointBgWiz = pim.pointBgHunt = pim.pointBgBers = pim.pointBgNecr = Kit.Sprite("PointBg");
        pim.mobNameColor = new Color[6];
        pim.Buff = Prefabs.EffectIcon;
        // The bars image is Fill's parent for the input manager's widgets. mobStatsText is moved
        // afterwards into the target panel, so this must come after Fill creates it.
        Fill(pim, Kit.Ui<Image>("Bars", hud).transform);
        pim.mobStatsText.transform.SetParent(Kit.Ui<Image>("TargetPanel", hud).transform);

        GameObject bar = new GameObject("UI_RightTopBar");
        bar.transform.SetParent(gc.transform);
        UI_RightTopBar rtb = bar.AddComponent<UI_RightTopBar>();
        // The minimap is a prefab asset that carries its own camera child. The right top bar keeps
        // it as MinimapPrefab.
        GameObject minimap = EngineHost.Prefab("Minimap");
        minimap.AddComponent<MinimapController>();
        minimap.AddComponent<FollowForCharacter>();
        new GameObject("MinimapCamera").AddComponent<Camera>().transform.SetParent(minimap.transform);
        rtb.MinimapPrefab = minimap;
        rtb.buttons = new Button[4];
        // Each tab button passes its captured index to ChangeTab, so tab i matches bars[i]. The
        // minimap tab is bars[1].
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            rtb.buttons[i] = Kit.Button("Tab" + i, bar.transform, () => rtb.ChangeTab(index));
        }
        rtb.bars = new GameObject[4];
        for (int i = 0; i < 4; i++)
            rtb.bars[i] = Kit.Ui<Image>("Bar" + i, bar.transform).gameObject;
        // The minimap tab: its zoom buttons and the texture map drawn from the walkable cells.
        Kit.Button("ZoomIn", rtb.bars[1].transform, () => rtb.MinimapZoom(true));
        Kit.Button("ZoomOut", rtb.bars[1].transform, () => rtb.MinimapZoom(false));
        Minimap texture = Kit.Ui<RawImage>("MinimapTexture", rtb.bars[1].transform).gameObject.AddComponent<Minimap>();
        (texture.BG_color, texture.Floor_color, texture.Wall_color) = (Color.black, Color.grey, Color.white);
        // The full map: dragged to pan, closed by its button.
        rtb.MapFullscreen = Panel<PRUI_Controller>("MapFullscreen", hud).gameObject;
        rtb.MapFullscreen.AddComponent<MinimapMove>().translateSpeed = 0.05f;
        Kit.Button("MapClose", rtb.MapFullscreen.transform, () => rtb.ShowMapScreen(false));
        rtb.FOW_go = new GameObject("FOW");
        rtb.FOW_go.AddComponent<SpriteRenderer>().sharedMaterial = Prefabs.FogOfWar;

        PetUI_container pets = Kit.Ui<PetUI_container>("PetUI", gc.transform);
        pets.PetUI_prefab = Widget<PetUI_stats>("PetUI_stats").gameObject;
        pets.container = pets.transform;
        gm.PetUI = pets;

        // BuildGenerator creates the Generation child under the GameController, and setup then
        // adjusts it before either object goes live.
        GenerationManager generator = BuildGenerator(type, gc.transform);
        setup?.Invoke(generator);
        Kit.Live(Prefabs.Serialized(hud.gameObject));
        Kit.Live(Prefabs.Serialized(gc));
        // The quest objects are built after the GameController and stand apart from it as a
        // separate object.
        Quests();
        return gc;
    }

    // Picked-up items report to the quests (GameManager.QM), which update the followed-quest lines of the journal.
    // Two main quests: the scene's quest button sends the second (index 0 is never above questMainIndex); a click on a journal row selects it.
    static void Quests()
    {
        GameObject go = Kit.Obj("Quests");
        // The list holds two kill quests: 5 Skeletons at index 0 and 2 Rats at index 1. The take
        // button sends index 1.
        go.AddComponent<QuestList>().questsMainList = new List<Quest> { MainQuest("mainQuest_skeletons", "Skeleton", 5), MainQuest("mainQuest_rats", "Rat", 2) };
        QuestManager qm = go.AddComponent<QuestManager>();
        Kit.Button("ButtonTakeQuest", go.transform, () => qm.SendMainQuest(1));
        QuestManagerUI ui = go.AddComponent<QuestManagerUI>();
        ui.MainQuestsContainer = Kit.Ui<Image>("MainQuests", go.transform).transform;
        ui.RadiantQuestsContainer = Kit.Ui<Image>("RadiantQuests", go.transform).transform;
        ui.QuestButton_Prefab = Kit.Prefab("QuestButton");
        ui.QuestButton_Prefab.AddComponent<QuestButton>().Title = Kit.Ui<Text>("Title", ui.QuestButton_Prefab.transform);
        ui.QuestButton_Prefab.GetComponent<QuestButton>().Description = Kit.Ui<Text>("Description", ui.QuestButton_Prefab.transform);
        ui.QuestButton_Prefab.GetComponent<QuestButton>().Icon = Kit.Ui<Image>("Icon", ui.QuestButton_Prefab.transform);
        // Every journal row built from this prefab selects its own quest when clicked.
        ui.QuestButton_Prefab.AddComponent<Button>().onClick.AddListener(ui.QuestButton_Prefab.GetComponent<QuestButton>().SelectQuestButton);
        ui.QuestTitle = Kit.Ui<Text>("QuestTitle", go.transform);
        ui.QuestGoal = Kit.Ui<Text>("QuestGoal", go.transform);
        ui.QuestReward = Kit.Ui<Text>("QuestReward", go.transform);
        ui.QuestDescription = Kit.Ui<Text>("QuestDescription", go.transform);
        ui.FollowButton = Kit.Button("FollowButton", go.transform, ui.ButtonFollowThisQuest).gameObject;
        Kit.Ui<Text>("Text", ui.FollowButton.transform);
        // Three followed-quest lines, each a Text with a Check image holding a Ready image. They
        // go into the private questTexts field by reflection, so that field's name must match
        // exactly.
        Text[] lines = new Text[3];
        for (int i = 0; i < lines.Length; i++)
        {
            Transform line = Kit.Ui<Image>("Followed" + i, go.transform).transform;
            Kit.Ui<Image>("Ready", Kit.Ui<Image>("Check", line).transform);
            lines[i] = Kit.Ui<Text>("Text", line);
        }
        typeof(QuestManagerUI).GetField("questTexts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, lines);
        Kit.Live(Prefabs.Serialized(go));
    }

    public static Quest MainQuest(string id, string mob, int count)
    {
        // The quest is a runtime ScriptableObject instance, not a saved asset. Every main quest
        // made here counts kills of mob up to count and rewards 10 gems.
        Quest q = ScriptableObject.CreateInstance<Quest>();
        q.questID = id;
        q.QType = QuestTypes.KILLING_MONSTERS;
        q.conditionString = mob;
        q.conditionValue = count;
        q.rewardStr = "gems";
        q.rewardValue = 10;
        return q;
    }

    // The generator object: GenerationManager with the Generation kind its map type dispatches to,
    // filled with the tiles, stairs, characters and mobs from Prefabs.
    public static GenerationManager BuildGenerator(MapTypes type, Transform parent)
    {
        // These defaults are a tiny map with 6 rooms, up to 12 mobs and 3 per room. The boss arena
        // and side rooms change them through setup, which runs after this method returns.
        GameObject go = new GameObject("Generation");
        go.transform.SetParent(parent);
        GenerationManager gm = go.AddComponent<GenerationManager>();
        gm.mapType = type;
        gm.width = gm.height = Constants.MapSizes.tiny;
        gm.roomsCount = 6;
        gm.maxMobsDefault = 12;
        gm.maxMobsAtRoom = 3;

        Generation gen;
        // TOMB and WATERDUNG get caves, PALACE gets the palace generator with its room templates,
        // and _LAIR gets the lair. Every other type, side rooms included, gets the catacombs
        // generator.
        switch (type)
        {
            case MapTypes.TOMB:
            case MapTypes.WATERDUNG:
                gen = go.AddComponent<GenerateCave>();
                break;
            case MapTypes.PALACE:
                GeneratePalace palace = go.AddComponent<GeneratePalace>();
                palace.roomsCreator = PalaceRooms();
                gen = palace;
                break;
            case MapTypes._LAIR:
                gen = go.AddComponent<GenerateLair>();
                break;
            default:
                gen = go.AddComponent<GenerateCatacombs>();
                break;
        }
        // Every generator kind gets the same tiles, stairs, characters, all mob prefabs,
        // decorations, destructibles and altars. Only the layout differs between kinds.
        gen.floorTile = Prefabs.FloorTile;
        gen.wallTile = Prefabs.WallTile;
        gen.stairs = Prefabs.Stairs;
        gen.characters = Prefabs.Characters;
        gen.GenerateOnAnyFloor.mobsList.AddRange(Prefabs.Mobs);
        gen.decorations.AddRange(new[] { Prefabs.Bones, Prefabs.SpikeTrap, Prefabs.Spawner, Prefabs.MapTable });
        gen.decorOnWalls.Add(Prefabs.Torch);
        gen.destrObjects1.Add(Prefabs.Barrel);
        gen.destrObjects2.Add(Prefabs.LootChest);
        gen.destrObjects3.Add(Prefabs.AmbushBarrel);
        gen.Altars.AddRange(new[] { Prefabs.Altar, Prefabs.SummoningAltar });
        return gm;
    }

    static PalaceRoomsCreator PalaceRooms()
    {
        // Two room-group prefabs are made. Each gets one template room child: 6 by 4 in the small
        // group and 7 by 7 in the middle group.
        PalaceRoomsCreator creator = new GameObject("PalaceRooms").AddComponent<PalaceRoomsCreator>();
        creator.SmallRooms_6x4 = EngineHost.Prefab("SmallRooms").transform;
        creator.MiddleRooms7x7 = EngineHost.Prefab("MiddleRooms").transform;
        foreach (Transform group in new[] { creator.SmallRooms_6x4, creator.MiddleRooms7x7 })
        {
            PalaceRoom room = new GameObject("Room").AddComponent<PalaceRoom>();
            room.transform.SetParent(group);
            room.sizeX = group == creator.SmallRooms_6x4 ? 6 : 7;
            room.sizeY = group == creator.SmallRooms_6x4 ? 4 : 7;
            room.StartPosition = room.StairsPosition = new Vector2Int(-1, -1);
        }
        return creator;
    }

    // What every dungeon scene holds besides the GameController: the menu's CAMERA when none came
    // along (a scene loaded directly), key bindings, event system, settings, fading, dialogue, help, tips and the
    // passive-skill picker.
    static void BuildShared()
    {
        // The camera comes from the menu's prefab, so Menus.Register runs first when that prefab
        // is not there yet. If a camera already exists, none is added.
        if (!CameraController.Instance)
        {
            if (!Menus.CameraPrefab)
                Menus.Register();
            UnityEngine.Object.Instantiate(Menus.CameraPrefab);
        }
        // KeyBinding is created only when no instance exists, so rebuilding a scene does not add a
        // second one.
        if (!KeyBinding.Instance)
            new GameObject("KeyBinding").AddComponent<KeyBinding>();
        Menus.Common(1f);

        GameObject settings = Kit.Obj("SettingsManager");
        // SettingsManager's widget fields are filled before SettingsScreen.Build, and only then
        // does the settings object go live.
        Fill(settings.AddComponent<SettingsManager>(), settings.transform);
        SettingsScreen.Build(settings);
        Kit.Live(settings);

        GameObject dialogue = Kit.Obj("DialogueSystem");
        dialogue.AddComponent<Animator>();
        DialogueSystem ds = dialogue.AddComponent<DialogueSystem>();
        // The answer button is a prefab asset, and an Image is added to it after Widget's Fill.
        ds.AnswerButtonPrefab = Widget<DialogueButton>("AnswerButton").gameObject;
        ds.AnswerButtonPrefab.AddComponent<Image>();
        Fill(ds, dialogue.transform);
        Kit.Live(dialogue);

        // The help box: its text box closes by its panel animation, from its close button.
        GameObject help = Kit.Obj("Help");
        Help h = help.AddComponent<Help>();
        // Fill creates TextBox and text, so it must run before the next lines touch them. text is
        // then moved under TextBox so that it closes together with the panel.
        Fill(h, help.transform);
        h.TextBox.AddComponent<Animator>().runtimeAnimatorController = Kit.PanelClips;
        h.TextBox.AddComponent<PRUI_Controller>();
        h.text.transform.SetParent(h.TextBox.transform);
        Kit.Button("HelpClose", h.TextBox.transform, h.HelpClose);
        Kit.Live(help);

        GameObject tips = Kit.Obj("TipsManager");
        TipsManager tm = tips.AddComponent<TipsManager>();
        // The tip prefab is an asset with a Text child. Tips are parented under the TipsManager
        // object through canvasTransform.
        tm.tipPrefab = Widget<Image>("Tip").gameObject;
        Kit.Ui<Text>("Text", tm.tipPrefab.transform);
        tm.canvasTransform = tips.transform;
        Kit.Live(tips);

        // The on-screen debug console: the newest lines on top, its buttons step its size.
        GameObject console = Kit.Obj("Console");
        InEditor_Console ic = console.AddComponent<InEditor_Console>();
        // The console keeps up to 10 lines, built from the ConsoleLine prefab inside the "Lines"
        // container of ConsoleRect.
        ic.maxConsoleLines = 10;
        ic.consoleRect = UiObject("ConsoleRect", console.transform).GetComponent<RectTransform>();
        ic.consoleContainer = UiObject("Lines", ic.consoleRect).transform;
        ic.consoleLinePrefab = Widget<Text>("ConsoleLine").gameObject;
        ic.btn_changeState_up = Kit.Button("ConsoleUp", ic.consoleRect, () => ic.ChangeConsoleSize(true)).gameObject;
        ic.btn_changeState_down = Kit.Button("ConsoleDown", ic.consoleRect, () => ic.ChangeConsoleSize(false)).gameObject;
        Kit.Live(console);

        GameObject passive = Kit.Obj("PassiveSkillsUI");
        passive.AddComponent<Animator>();
        PassiveSkillsUI ps = passive.AddComponent<PassiveSkillsUI>();
        // The four arrays start empty rather than null. Fill does not fill arrays, so they stay
        // empty.
        ps.Content = new GameObject[0];
        ps.SkillsTitles = new Text[0];
        ps.SkillsIcons = new Image[0];
        ps.SkillsDescription = new Text[0];
        Fill(ps, passive.transform);
        Kit.Live(passive);
    }

    static GameObject StatsScreen(Transform hud)
    {
        // The stats screen is a closed panel. Its private fields are set by reflection with exact
        // names, and a missing name makes GetField return null and SetValue throw.
        CharacterStatsManager stats = Panel<CharacterStatsManager>("StatsScreen", hud);
        Help help = UnityEngine.Object.FindObjectOfType<Help>();
        typeof(CharacterStatsManager).GetField("help", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, help);
        // Each of the three skill boxes gets the Help found above, its own filled widgets, and
        // Upgrade and help listeners. The box is then stored in the private field of the same
        // name.
        foreach (string name in new[] { "skill_1", "skill_2", "skill_3" })
        {
            SkillContainer skill = Kit.Ui<SkillContainer>(name, stats.transform);
            skill.help = help;
            Fill(skill, skill.transform);
            skill.Upgrade.onClick.AddListener(skill.UpgradeSkill);
            skill.HelpButton.onClick.AddListener(skill.ShowHelp);
            Kit.Ui<Image>("Frame", skill.Upgrade.transform);
            Kit.Ui<Text>("Plus", skill.Upgrade.transform);
            typeof(CharacterStatsManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, skill);
        }
        typeof(CharacterStatsManager).GetField("EffectPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, Widget<ItemEffectContainer>("EffectRow").gameObject);
        // Each attribute row: the value text on a slider, and the "+" button whose second child shows the sign.
        string[] attributes = { "End", "Str", "Agl", "Int" };
        foreach (string a in attributes)
        {
            Slider row = Kit.Ui<Slider>("stats_" + a, stats.transform);
            typeof(CharacterStatsManager).GetField("stats_" + a + "Value", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, Kit.Ui<Text>("Value", row.transform));
            // IndexOf maps End, Str, Agl and Int to 0, 1, 2 and 3. That index is what the "+"
            // button passes to UpgradeAttribute.
            int index = Array.IndexOf(attributes, a);
            Button plus = Kit.Button("stats_" + a + "Button", stats.transform, () => stats.UpgradeAttribute(index));
            Kit.Ui<Image>("Frame", plus.transform);
            Kit.Ui<Text>("Plus", plus.transform);
            typeof(CharacterStatsManager).GetField("stats_" + a + "Button", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, plus);
        }
        foreach (var (name, click) in new (string, Action)[] { ("ButtonApply", stats.ApplyUpgrades), ("ButtonReset", stats.ResetUpgrades) })
            typeof(CharacterStatsManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, Kit.Button(name, stats.transform, click).gameObject);
        // Fill runs last, so it only adds fields not set above. The txt_PointsValue lookup relies
        // on Fill naming each widget after its field.
        Fill(stats, stats.transform);
        stats.transform.Find("txt_PointsValue").gameObject.AddComponent<Animator>();
        return stats.gameObject;
    }

    static ChestContainer ChestScreen(Transform hud)
    {
        // The chest screen is a closed panel with its own PRUI_Controller, and UI points back to
        // its own object.
        ChestContainer chest = Panel<ChestContainer>("Chest", hud);
        chest.gameObject.AddComponent<PRUI_Controller>();
        chest.UI = chest.gameObject;
        chest.slots = new ChestItemSlot[10];
        // Ten slots, each with three effect images, a lock sprite and a take-or-put button.
        // CountBG exists only after the slot's Fill, so the Count text is added after it.
        for (int i = 0; i < chest.slots.Length; i++)
        {
            chest.slots[i] = Kit.Ui<ChestItemSlot>("ChestSlot" + i, chest.transform);
            chest.slots[i].effectsList = Widgets<Image>("Effect", 3, chest.slots[i].transform);
            chest.slots[i].LockSprite = Kit.Sprite("Lock");
            // A text button: its label sits on the button object itself.
            chest.slots[i].GetItemButton = Kit.Ui<Text>("GetItemButton", chest.slots[i].transform).gameObject.AddComponent<Button>();
            chest.slots[i].GetItemButton.onClick.AddListener(chest.slots[i].Btn_PutOrGetItem);
            Fill(chest.slots[i], chest.slots[i].transform);
            Kit.Ui<Text>("Count", chest.slots[i].CountBG.transform);
        }
        // The warning panel for buying a slot is nested in the chest screen. It has gold and gem
        // buttons and its own close button.
        chest.warningGO = Panel<PRUI_Controller>("Warning", chest.transform).gameObject;
        chest.BtnSlot_Gold = Kit.Button("BuySlotGold", chest.warningGO.transform, chest.BuySlot_Gold);
        chest.BtnSlot_Gems = Kit.Button("BuySlotGems", chest.warningGO.transform, chest.BuySlot_Gems);
        PRUI_Controller warning = chest.warningGO.GetComponent<PRUI_Controller>(), screen = chest.GetComponent<PRUI_Controller>();
        Kit.Button("WarningClose", chest.warningGO.transform, warning.Hide);
        Kit.Button("ChestClose", chest.transform, screen.Hide);
        Fill(chest, chest.transform);
        return chest;
    }

    // A tip in both languages on the widget; byClick lets a click or a tap show it too.
    static void Tip(GameObject go, string en, string ru, bool byClick)
    {
        TipOnSelect tip = go.AddComponent<TipOnSelect>();
        (tip.text_EN, tip.text_RU, tip.canBeShowedByClick) = (en, ru, byClick);
    }

    // A closed screen: an inactive panel with an Animator (its PRUI_Controller plays on it).
    static T Panel<T>(string name, Transform parent) where T : Component
    {
        T screen = Kit.Ui<T>(name, parent);
        if (!screen.GetComponent<Animator>())
            screen.gameObject.AddComponent<Animator>();
        screen.GetComponent<Animator>().runtimeAnimatorController = Kit.PanelClips;
        screen.gameObject.SetActive(false);
        return screen;
    }

    // A UI prefab: an asset object with the component and its widgets.
    static T Widget<T>(string name) where T : Component
    {
        // The widget is built on an asset object from EngineHost.Prefab, not in the scene, so it
        // serves as a template for copies.
        GameObject go = EngineHost.Prefab(name);
        go.AddComponent<RectTransform>();
        T widget = go.AddComponent<T>();
        Fill(widget, go.transform);
        return widget;
    }

    static GameObject UiObject(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    // As a scene's pointer event on each slot: pressing one calls press with its index.
    static void OnPress(Image[] slots, Action<int> press)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            int index = i;
            slots[i].gameObject.AddComponent<Button>().onClick.AddListener(() => press(index));
        }
    }

    /// <summary>
    /// Objects are named name plus index: with count 3 and name "Effect" they are Effect0, Effect1
    /// and Effect2 under parent.
    /// </summary>
    static T[] Widgets<T>(string name, int count, Transform parent) where T : Component
    {
        T[] widgets = new T[count];
        for (int i = 0; i < count; i++)
            widgets[i] = Kit.Ui<T>(name + i, parent);
        return widgets;
    }

    // Gives each empty widget field of the component (Text, Image, Button, Slider, Toggle, a layout
    // group, a panel object or transform) a widget of its own under parent, named after the field.
    static void Fill(Component target, Transform parent)
    {
        // The walk goes from the runtime type up to, but not including, MonoBehaviour.
        // DeclaredOnly reads each level's fields once. target must derive from MonoBehaviour for
        // the walk to stop there.
        for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // A field is skipped if it is private without SerializeField, or if it already
                // holds a live Unity object. Arrays and other types pass this check but match none
                // of the cases below, so they are left alone.
                if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(target) as UnityEngine.Object)
                    continue;
                Type ft = f.FieldType;
                // Each matching field gets a new UI object named after the field, carrying a
                // component of exactly the field's type.
                if (ft == typeof(Text) || ft == typeof(Image) || ft == typeof(Button) || ft == typeof(Slider) || ft == typeof(Toggle) || ft == typeof(HorizontalLayoutGroup)
                    || ft == typeof(CircleCollider2D) || ft == typeof(BoxCollider2D))
                    f.SetValue(target, UiObject(f.Name, parent).AddComponent(ft));
                else if (ft == typeof(Collider2D))
                    f.SetValue(target, UiObject(f.Name, parent).AddComponent<CircleCollider2D>());
                else if (ft == typeof(GameObject))
                    f.SetValue(target, Kit.Ui<Image>(f.Name, parent).gameObject);
                else if (ft == typeof(Transform) || ft == typeof(RectTransform))
                    f.SetValue(target, UiObject(f.Name, parent).transform);
            }
        }
    }
}
