// The _tutorial_light scene: the dungeon base plus the tutorial's mentor, dummy, rats, doors, masks and dialogue.
using System.Collections.Generic;
using System.Reflection;
using Pathfinding;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public static class TutorialScene
{
    /// <summary>
    /// The player's start; the Mentor stands 3 units to its right at (25.5, 15) and the axe drop 2
    /// units right, at (24.5, 15).
    /// </summary>
    public static readonly Vector2 Spawn = new Vector2(22.5f, 15f);

    public static void Register()
    {
        // Build is registered under the scene name Program waits for.
        EngineHost.RegisterScene("_tutorial_light", Build);
    }

    static void Build()
    {
        // The callback receives the generator settings and sets a custom character position,
        // Spawn.
        Dungeon.BuildGameController(Constants.MapTypes.TUTORIAL, g =>
        {
            g.useCustomCP = true;
            g.customCharacterPosition = Spawn;
        });
        // Its transform is the root under which Child hangs the tutorial's own objects; the whole
        // object goes through Serialized and Live only as Build's last step.
        LocationManager_TutorialLight lm = Kit.Obj("LocationManager").AddComponent<LocationManager_TutorialLight>();
        Transform root = lm.transform;

        lm.messageSound = Kit.Clip("message");
        Transform ui = Kit.Live(Kit.Obj("TutorialUI")).transform;
        // Each of the 15 names is both the panel's name and a public field of
        // LocationManager_TutorialLight, set by reflection; a name with no such field makes
        // GetField return null and SetValue throw, so renaming a field breaks Build.
        foreach (string mask in new[] { "Stick", "AtckSpd", "AtckStr", "AtckSpec", "AtckSpd2", "AtckStr2", "AtckSpec2", "StatsAndInv", "StickMask",
            "SkillsMask", "StatsAndInvMask", "RightUpMask", "knobMask", "RightPanelHand", "BossStats" })
            typeof(LocationManager_TutorialLight).GetField(mask).SetValue(lm, Panel(mask, ui));
        // BossStats was filled by the reflection loop, so these lines must stay after it; the boss
        // HP array holds a single image.
        lm.BossStatesHPs = new[] { Kit.Ui<Image>("BossHP", lm.BossStats.transform) };
        lm.BossStatesName = Kit.Ui<Text>("BossName", lm.BossStats.transform);
        lm.QuestText = Kit.Ui<Text>("QuestText", ui);
        lm.StatsHeader = Kit.Ui<Image>("StatsHeader", ui).rectTransform;
        // DISABLE_ME and knobObjects get plain panels: one default-hints panel and three knobs.
        lm.DISABLE_ME = new[] { Panel("DefaultHints", ui) };
        lm.knobObjects = new[] { Panel("Knob0", ui), Panel("Knob1", ui), Panel("Knob2", ui) };

        TutorialNew tutorial = Child("Tutorial", root).AddComponent<TutorialNew>();
        tutorial.gameObject.AddComponent<Animation>();
        tutorial.tutorialText = Kit.Ui<Text>("TutorialText", tutorial.transform);
        tutorial.tutorialTextLeft = Kit.Ui<Text>("TutorialTextLeft", tutorial.transform);
        tutorial.Hand = Kit.Ui<Image>("Hand", tutorial.transform).transform;
        tutorial.tutMessageText = Kit.Ui<Text>("TutorialMessage", tutorial.transform);
        tutorial.tutMessageText.gameObject.AddComponent<Animator>();

        lm.arrow = Child("ArrowToTarget", root).AddComponent<UIArrowToTarget>();
        new GameObject("Arrow").AddComponent<SpriteRenderer>().transform.SetParent(lm.arrow.transform);

        // The shared picker gets its panel, holding the row of the three class buttons the tutorial's stairs show.
        PassiveSkillsUI passive = PassiveSkillsUI.Instance;
        // Content holds one panel, hidden at first; the shared group is moved into it so the class
        // buttons hide and show with it.
        passive.Content = new[] { Panel("StartClasses", passive.transform) };
        passive.Content[0].SetActive(false);
        passive.group.transform.SetParent(passive.Content[0].transform);
        // The index passed to SelectStartClass follows the button order: 0 Warrior, 1 Wizard, 2
        // Archer.
        Kit.Button("Warrior", passive.group.transform, () => passive.SelectStartClass(0));
        Kit.Button("Wizard", passive.group.transform, () => passive.SelectStartClass(1));
        Kit.Button("Archer", passive.group.transform, () => passive.SelectStartClass(2));

        // 100 max HP on layer 9; the dummy below uses layer 8 and 1000 HP.
        NPC mentor = Creature<NPC>("Mentor", new Vector2(25.5f, 15f), 100f, 9);
        mentor.Dialogue = "Mentor";
        mentor.faction = c.Factions.Player;
        mentor.RangeObj = Kit.Live(Kit.Obj("Range", mentor.transform));
        mentor.RangeObj.AddComponent<CircleCollider2D>().isTrigger = true;
        mentor.RangeObj.AddComponent<RangeTrigger>();
        mentor.WeaponRightHandSprite = Kit.Live(Kit.Obj("Weapon", mentor.transform));
        // The talk trigger around him (his body collider is the first one, which the fight turns off).
        CircleCollider2D talk = mentor.gameObject.AddComponent<CircleCollider2D>();
        talk.isTrigger = true;
        // Radius 0.8, wider than the 0.3 body circle that Creature adds.
        talk.radius = 0.8f;
        mentor.gameObject.AddComponent<UsableObject>().SFX_OnUse = Kit.Clip("talk");
        mentor.gameObject.AddComponent<UO_Dialogue>();
        // Answers that carry an event target the manager by this name, taken from the object made
        // above.
        mentor.Nodes = MentorNodes(lm.name);
        lm.Mentor = Live(mentor);

        lm.Dummy = Creature<Creature>("Dummy", new Vector2(24f, 17.5f), 1000f, 8);
        // A static body keeps the dummy from being moved when hit.
        lm.Dummy.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        Live(lm.Dummy);

        // Five doors along the route, x from 30 to 68; the stairs at 72.5 lie past the last one.
        lm.door = Door("Door1", new Vector2(30f, 15f));
        lm.door2 = Door("Door2", new Vector2(36f, 30f));
        lm.door3 = Door("Door3", new Vector2(50f, 38f));
        lm.door4 = Door("Door4", new Vector2(60f, 25f));
        lm.door5 = Door("Door5", new Vector2(68f, 25f));

        // Instantiate copies the sword asset, so renaming and registering the axe leave
        // Prefabs.Sword as it is.
        SO_ItemWeapon axe = Object.Instantiate(Prefabs.Sword);
        axe.name = axe.Name = "Axe";
        axe.TitleEN = "Axe";
        axe.TitleRU = "Топор";
        axe.savingObjectPath = "Items/Axe";
        Resources.Register(axe.savingObjectPath, axe);
        lm.AxeItem = axe;
        lm.AxeDrop = Drop(axe, new Vector2(24.5f, 15f));
        // The axe drop waits inactive at (24.5, 15).
        lm.AxeDrop.SetActive(false);

        lm.chestWithShield = Kit.Obj("ChestWithShield").AddComponent<Container>();
        lm.chestWithShield.transform.position = new Vector2(40f, 36f);
        lm.chestWithShield.gameObject.layer = Prefabs.ObjectLayer;
        lm.chestWithShield.gameObject.AddComponent<BoxCollider2D>();
        // The shield drop is made under the TutorialDrops object, registered under its name
        // ShieldDrop, and is the chest's only loot.
        GameObject shield = Object.Instantiate(Prefabs.ItemDrop, Kit.Prefab("TutorialDrops").transform);
        shield.name = "ShieldDrop";
        shield.GetComponent<ItemDrop>().item = Prefabs.Shield;
        shield.GetComponent<ItemDrop>().effect = ItemDrop.DropEffect.ITEM_EQUIP;
        Resources.Register(shield.name, shield);
        lm.chestWithShield.loot = new[] { shield };
        Live(lm.chestWithShield);

        // Mobs places rats one unit apart along x: three at x 34 to 36, y 18; four at x 40 to 43,
        // y 32.
        lm.Rats = Mobs(3, new Vector2(34f, 18f), null);
        lm.Rats2 = Mobs(4, new Vector2(40f, 32f), null);

        lm.DisableBoss = Kit.Live(Kit.Obj("DisableBoss"));
        lm.EnableBoss = Kit.Obj("EnableBoss");
        // Three mobs at x 62 to 64 under EnableBoss, which is not made live here; the first of
        // them is the boss, with 60 max HP.
        lm.BossSquad = Mobs(3, new Vector2(62f, 25f), lm.EnableBoss.transform);
        lm.Boss = lm.BossSquad[0].GetComponent<Mob>();
        lm.Boss.HP_max = 60f;
        Spawner spawner = Kit.Obj("RatSpawner", lm.EnableBoss.transform).AddComponent<Spawner>();
        // The spawner sits at x 64, where the third squad member starts.
        spawner.transform.position = new Vector2(64f, 25f);
        // Same prefab, Prefabs.Mobs[1], as the rats and the squad.
        spawner.mobs = new[] { Prefabs.Mobs[1] };
        spawner.timer = 3f;
        spawner.range = 1f;
        spawner.spawnChance = 1f;
        spawner.maxCreatures_OneTime = 2;
        // A layer mask with only the wall layer's bit set: were WallLayer 10, the mask would be 1
        // << 10 = 1024.
        spawner.obstacles = 1 << Prefabs.WallLayer;
        lm.Spawners = spawner.gameObject;
        // EnableBoss goes through Serialized only after the squad and the spawner are placed under
        // it.
        Prefabs.Serialized(lm.EnableBoss);

        Object.Instantiate(Prefabs.Stairs, new Vector2(72.5f, 25f), Quaternion.identity);
        // SignMove and MentorHelpTable carry tutorial IDs; the two signs left of the start get an
        // empty ID.
        Sign("SignMove", new Vector2(21f, 13.5f), "tuts_move0");
        lm.MentorHelpTable = Sign("MentorHelpTable", new Vector2(37.5f, 38.5f), "tuts_attack1");
        // Left of the start: a sign of tips (no id), read in order, and a sign with its own text.
        Sign("SignTips", new Vector2(19f, 15f), "").GetComponent<UO_TableTutorial>().randomTutorials = new[] { "tuts_move1", "tuts_attack0" };
        UO_TableTutorial note = Sign("SignNote", new Vector2(19f, 17f), "").GetComponent<UO_TableTutorial>();
        note.customTxt_EN = "The stairs down wait past the last door.";
        note.customTxt_RU = "Лестница вниз ждет за последней дверью.";
        TutorialPopup(ui);

        // Last step: the manager's object, with the Child objects under it, goes through
        // Serialized and Live together.
        Kit.Live(Prefabs.Serialized(lm.gameObject));
    }


    /// <summary>
    /// Passes the component's GameObject through Serialized and Live, then returns the same
    /// component so callers can keep it, as Door and the mentor assignment do.
    /// </summary>
    static T Live<T>(T c) where T : Component
    {
        Kit.Live(Prefabs.Serialized(c.gameObject));
        return c;
    }

    static GameObject Panel(string name, Transform parent) => Kit.Ui<Image>(name, parent).gameObject;

    // Under the inactive LocationManager root, so TutorialNew and the manager wake together and find each other.
    static GameObject Child(string name, Transform root) => Kit.Live(Kit.Obj(name, root));

    // A creature that stands still: no pathing speed, no range trigger, so its AI makes no moves.
    static T Creature<T>(string name, Vector2 position, float hp, int layer) where T : Creature
    {
        // Only the Body child is made live here; the caller makes the creature itself live.
        GameObject go = Kit.Obj(name);
        go.transform.position = position;
        go.layer = layer;
        Kit.Live(Kit.Obj("Body", go.transform));
        go.AddComponent<PhotonView>();
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.3f;
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        go.AddComponent<AIPath>();
        // speed_move 0 is set on the controller before the creature component is added.
        go.AddComponent<AIController>().speed_move = 0f;
        T creature = go.AddComponent<T>();
        // creatureID is the object name, such as "Mentor" or "Dummy".
        creature.creatureID = name;
        creature.HP_max = hp;
        return creature;
    }

    static UO_Door Door(string name, Vector2 position)
    {
        GameObject go = Kit.Obj(name);
        go.transform.position = position;
        // The door's own box is a trigger; the solid box is on the Closed child on the wall layer,
        // the one child made live.
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<UsableObject>();
        UO_Door door = go.AddComponent<UO_Door>();
        door.Opened = Kit.Obj("Opened", go.transform);
        door.Closed = Kit.Live(Kit.Obj("Closed", go.transform));
        door.Closed.layer = Prefabs.WallLayer;
        door.Closed.AddComponent<BoxCollider2D>();
        return Live(door);
    }

    static GameObject Drop(SO_Item item, Vector2 position)
    {
        GameObject go = Object.Instantiate(Prefabs.ItemDrop, position, Quaternion.identity);
        go.GetComponent<ItemDrop>().item = item;
        go.GetComponent<ItemDrop>().effect = ItemDrop.DropEffect.ITEM_EQUIP;
        return go;
    }

    static List<GameObject> Mobs(int count, Vector2 position, Transform parent)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < count; i++)
            list.Add(Object.Instantiate(Prefabs.Mobs[1], position + new Vector2(i, 0f), Quaternion.identity, parent));
        return list;
    }

    static GameObject Sign(string name, Vector2 position, string tutorialID)
    {
        GameObject go = Kit.Obj(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<UsableObject>();
        go.AddComponent<UO_TableTutorial>().tutorialID = tutorialID;
        return Live(go.transform).gameObject;
    }

    // The one-time pop-up: its Animator's clips show it, turn its page and hide it; the hint button shows it, a tap on it goes on.
    static void TutorialPopup(Transform ui)
    {
        GameObject go = Kit.Obj("TutorialManager", ui);
        TutorialManager tm = go.AddComponent<TutorialManager>();
        // The popup button starts inactive; tapping it calls TutorialTap.
        Button popup = Kit.Button("Popup", go.transform, tm.TutorialTap);
        popup.gameObject.SetActive(false);
        tm.tutorialTextObj = Kit.Ui<Text>("Text", popup.transform);
        // One tutorial, ID "attack", with two pages of text.
        tm.tuts = new[] { new Tutorial { tutID = "attack", tutTexts = new[] { "Левая кнопка мыши - быстрая атака.", "Правая кнопка мыши - сильная атака." } } };
        tm.show = true;
        AnimationClip show = new AnimationClip { name = "Show" }, update = new AnimationClip { name = "Update" }, hide = new AnimationClip { name = "Hide" };
        // Show and Hide set the Popup child's m_IsActive with one key at time 0, Show to 1 and
        // Hide to 0; Update only raises ChangeText at time 0.
        show.SetCurve("Popup", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, 1f)));
        update.AddEvent(new AnimationEvent { functionName = "ChangeText", time = 0f });
        hide.SetCurve("Popup", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, 0f)));
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { show, update, hide } };
        // The ID passed here matches the tutID set above.
        Kit.Button("TutorialButton", ui, () => tm.ShowTutorial("attack"));
        Kit.Live(go);
    }

    // The mentor's talks by dialogueIndex; answers send their event to the LocationManager object.
    static DialogueNode[] MentorNodes(string manager)
    {
        // The action is both the event name and the switch for the target: no action leaves
        // targetObjectName empty, any action names the manager.
        DialogueAnswerNode Answer(string en, string ru, string action = null, DialogueNode next = null)
        {
            DialogueAnswerNode a = ScriptableObject.CreateInstance<DialogueAnswerNode>();
            a.answerEN = en;
            a.answerRU = ru;
            a.nextNode = next;
            a.targetObjectName = action == null ? "" : manager;
            a.targetObjectEvent = action;
            a.condition = new SerializedVarialbe();
            a.value = new SerializedVarialbe();
            return a;
        }
        DialogueNode Node(string en, string ru, params DialogueAnswerNode[] answers)
        {
            // The answers are copied into a new List in the order given.
            DialogueNode n = ScriptableObject.CreateInstance<DialogueNode>();
            n.dialogueEN = en;
            n.dialogueRU = ru;
            n.answersList = new List<DialogueAnswerNode>(answers);
            n.condition = new SerializedVarialbe();
            return n;
        }
        // One answer instance shared by three nodes, with no event and no next node.
        DialogueAnswerNode ok = Answer("Got it.", "Понял.");
        // Ten top-level nodes, indices 0 to 9; two answers lead to nested nodes outside the array,
        // reached only through their nextNode.
        return new[]
        {
            Node("So you can walk. Now show me a quick strike on that dummy.", "Ходить умеешь. Теперь быстрый удар по манекену.",
                Answer("Watch this.", "Смотри.", "ChangeStateToAttackSpeed")),
            Node("The dummy is waiting.", "Манекен ждет.", ok),
            Node("Not bad. Here, take this axe.", "Неплохо. Держи топор.", Answer("Thanks.", "Спасибо.", "MentorDropAxe")),
            Node("Now you look like a fighter. Rats got into the next room: clear them out.", "Вот теперь похож на бойца. В соседней комнате крысы: перебей их.",
                Answer("On my way.", "Иду.", "KillRats")),
            Node("The rats are still there.", "Крысы еще там.", ok),
            Node("Well done. There are more behind the next door, and a shield in the chest there.", "Молодец. За следующей дверью их больше, а в сундуке щит.",
                Answer("Open it.", "Открывай.", "MentorOpenDoorRats_2",
                    Node("I'll wait for you further on.", "Жду тебя дальше.", Answer("Go.", "Иди.", "TeleportMentor_1")))),
            Node("Kill them all.", "Перебей всех.", ok),
            Node("Quiet... Something big is coming.", "Тихо... Сюда идет что-то большое.", Answer("Let it come.", "Пусть идет.", "ShowBoss")),
            Node("There it is! Fight!", "Вот он! В бой!", Answer("Fight!", "В бой!", "StartBattle")),
            Node("You made it. The way down is open.", "Справился. Путь вниз открыт.",
                Answer("Let's go.", "Пошли.", "YouCanRUN",
                    Node("To the stairs, and move faster!", "К лестнице, и поживее!", Answer("Running.", "Бегу.", "EndBattle")))),
        };
    }
}
