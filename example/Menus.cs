// The menu scenes (mainMenu, _loadingScreen, world, base, characters), the persistent CAMERA prefab and the Save asset.
using System.Collections.Generic;
using System.Reflection;
using LapinerTools.Steam.UI;
using LapinerTools.uMyGUI;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Menus builds the five menu scenes in code and also registers the CAMERA prefab and the Save
/// asset. Each scene builder creates its root with Kit.Obj, so the root is inactive; it then adds
/// components, assigns their fields, adds child widgets and wires click listeners. Kit.Live on the
/// root comes last. Every reference a builder assigns is either made inside that builder or read
/// from a static field in Prefabs.
/// </summary>
public static class Menus
{
    // What MainMenuManager instantiates on the first menu visit; tests that skip the menu instantiate it too.
    public static GameObject CameraPrefab;

    public static void Register()
    {
        // The camera is built with EngineHost.Prefab directly, not with Kit.Prefab, so it is not
        // registered with Resources by name. Other code reaches it through CameraPrefab, and
        // MainMenu stores it in MainMenuManager.CAMERA.
        CameraPrefab = EngineHost.Prefab("CAMERA");
        CameraPrefab.tag = "MainCamera";
        CameraPrefab.AddComponent<Camera>();
        CameraPrefab.AddComponent<UnityStandardAssets.ImageEffects.ContrastStretch>();
        // The cursor is the TargetCursor prefab that Prefabs.Register builds. If Prefabs.Register
        // has not run yet, this reads null.
        CameraPrefab.AddComponent<CameraController>().cursorPrefab = Prefabs.TargetCursor;
        CameraPrefab.AddComponent<MusicController>();
        CameraPrefab.AddComponent<SFXController>();
        CameraPrefab.AddComponent<KeyBinding>();
        // Serialized sees only the components that exist when it runs. A component added to the
        // camera after this line would keep null strings, arrays and lists.
        Prefabs.Serialized(CameraPrefab);

        // A fresh SavingData instance is registered under the name "Save" so it can be looked up
        // by that name.
        Resources.Register("Save", ScriptableObject.CreateInstance<SavingData>());

        // Each scene builder is passed as a delegate and is not called here. Its objects are
        // created only when that delegate is invoked.
        EngineHost.RegisterScene("mainMenu", MainMenu);
        EngineHost.RegisterScene("_loadingScreen", LoadingScreen);
        EngineHost.RegisterScene("world", World);
        EngineHost.RegisterScene("base", Base);
        EngineHost.RegisterScene("characters", Characters);
    }

    // Every scene holds an event system and the fading overlay.
    public static void Common(float fadeDuration = 2f)
    {
        // The event system needs no fields set, so it goes live right away.
        Kit.Live(Kit.Obj("EventSystem")).AddComponent<EventSystem>();
        // The Fading object stays inactive until its PhotonView, its Fading component, the image
        // and the duration are all in place.
        GameObject go = Kit.Obj("Fading");
        go.AddComponent<PhotonView>();
        Fading fading = go.AddComponent<Fading>();
        fading.fadeImage = Kit.Ui<Image>("FadeImage", go.transform);
        // Every builder in this file calls Common with no argument, so every fade here uses the
        // default duration of 2.
        fading.duration = fadeDuration;
        Kit.Live(go);
    }

    static Text Txt(string name, Transform parent) => Kit.Ui<Text>(name, parent);

    /// <summary>
    /// Kit.Ui never deactivates its object, so a panel is active as soon as it exists. An animated
    /// panel gets Kit.PanelClips. That controller's "OnDisable" clip has one keyframe that sets the
    /// object inactive at 0.15.
    /// </summary>
    static GameObject Panel(string name, Transform parent, bool animated = false)
    {
        GameObject go = Kit.Ui<RectTransform>(name, parent).gameObject;
        if (animated) go.AddComponent<Animator>().runtimeAnimatorController = Kit.PanelClips;
        return go;
    }

    /// <summary>
    /// Each button gets a child "Text" label. The label is not returned, and the caller keeps only
    /// the Button.
    /// </summary>
    static Button Btn(string name, Transform parent, System.Action onClick)
    {
        Button b = Kit.Button(name, parent, onClick);
        Txt("Text", b.transform);
        return b;
    }

    // Unity fills [SerializeField] private fields from the scene data.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    // The daily quests are drawn from the mobs, classes, trash items and locations a new save meets first.
    static void Quests()
    {
        // World and Base both call Quests, so each of those scenes gets its own QuestManager
        // object.
        GameObject go = Kit.Obj("Quests");
        QuestManager qm = go.AddComponent<QuestManager>();
        qm.mobsNames = new List<Mob>();
        // mobsNames holds the Mob component of each mob prefab, in Prefabs.Mobs order: Skeleton,
        // Rat, BanditArcher.
        foreach (GameObject mob in Prefabs.Mobs)
            qm.mobsNames.Add(mob.GetComponent<Mob>());
        qm.mobClasses = new List<Mob.MobClassess> { Mob.MobClassess.undead, Mob.MobClassess.animal, Mob.MobClassess.humanoid };
        // Each quest item is a separate prefab with an Item component. Its Name copies the
        // matching asset's Name, so Item "Bone" and SO_ItemTrash "Bone" share one string. The
        // prices 40 and 50 match what Prefabs.Item gave the Bone and HpPotion assets.
        Item bone = EngineHost.Prefab("BoneItem").AddComponent<Item>();
        bone.Name = Prefabs.Bone.Name;
        bone.Price = 40;
        Item potion = EngineHost.Prefab("HpPotionItem").AddComponent<Item>();
        potion.Name = Prefabs.HpPotion.Name;
        potion.Price = 50;
        qm.itemsArray = new List<Item> { bone, potion };
        qm.locationsArray = new List<Locations> { Locations.catacombs, Locations.crypt };
        Kit.Live(go);
    }

    static void MainMenu()
    {
        Common();
        GameObject go = Kit.Obj("MainMenu");
        MainMenuManager mm = go.AddComponent<MainMenuManager>();
        // The main menu receives the prefab asset itself, not an instance of it.
        mm.CAMERA = CameraPrefab;

        // The LangChange panel is animated, and its Animator becomes mm.LangChange. The English
        // button passes 0 to LangButton and the Russian button passes 1. The English button's
        // GameObject is stored as def_Lang.
        GameObject lang = Panel("LangChange", go.transform, true);
        mm.LangChange = lang.GetComponent<Animator>();
        mm.def_Lang = Btn("ButtonEnglish", lang.transform, () => mm.LangButton(0)).gameObject;
        Btn("ButtonRussian", lang.transform, () => mm.LangButton(1));

        mm.CheckInput = Panel("CheckInput", go.transform, true);
        SimpleTextLanguage title = Txt("InputTitle", mm.CheckInput.transform).gameObject.AddComponent<SimpleTextLanguage>();
        title.txt_EN = "Choose your input";
        title.txt_RU = "Выберите управление";
        // The PC button passes 0 to ChoseInputButton and the Gamepad button passes 1. The PC
        // button's GameObject is stored as def_input.
        mm.def_input = Btn("ButtonPC", mm.CheckInput.transform, () => mm.ChoseInputButton(0)).gameObject;
        Btn("ButtonGamepad", mm.CheckInput.transform, () => mm.ChoseInputButton(1));

        // The load button shows LoadWarning. Inside that panel, confirm calls LoadComplete and
        // cancel calls ShowLoadWarning(false).
        Btn("ButtonLoad", go.transform, () => mm.ShowLoadWarning(true));
        Btn("ButtonStartTutorial", go.transform, mm.ButtonStartTutorial);
        Btn("ButtonSkipTutorial", go.transform, mm.ButtonSkipTutorial);
        mm.LoadWarning = Panel("LoadWarning", go.transform);
        Btn("ButtonLoadConfirm", mm.LoadWarning.transform, mm.LoadComplete);
        Btn("ButtonLoadCancel", mm.LoadWarning.transform, () => mm.ShowLoadWarning(false));

        // The LoadDungWarn panel has its own confirm and cancel buttons, wired directly to
        // MainMenuManager methods.
        mm.LoadDungWarn = Panel("LoadDungWarn", go.transform);
        Btn("ButtonDungConfirm", mm.LoadDungWarn.transform, mm.LoadDungConfirm);
        Btn("ButtonDungCancel", mm.LoadDungWarn.transform, mm.LoadDungCancel);

        // The seasons' decorations, the October XP event and the November sale banners: each keeps to its dates.
        foreach (var (name, startMonth, startDay, endMonth, endDay) in new[] { ("Halloween", 10, 15, 11, 5), ("NewYear", 12, 20, 1, 10) })
        {
            // The tuple fills the four date fields by position. Halloween gets 10/15 to 11/5.
            // NewYear gets 12/20 to 1/10, so its end month is lower than its start month.
            SeasonsObject season = Panel(name, go.transform).AddComponent<SeasonsObject>();
            (season.startMonth, season.startDay, season.endMonth, season.endDay) = (startMonth, startDay, endMonth, endDay);
        }
        // Unlike the SeasonsObject panels, these two components get no dates from this builder.
        Panel("XPBonus", go.transform).AddComponent<TempXP_Bonus>();
        Panel("Discount", go.transform).AddComponent<Temp_Nov2017_discount>();
        // Activation happens only after every child panel and listener is in place.
        Kit.Live(go);
    }

    static void LoadingScreen()
    {
        Common();
        GameObject go = Kit.Obj("Loading");
        LoadingManager lm = go.AddComponent<LoadingManager>();
        lm.ProgressBar = Kit.Ui<Image>("ProgressBar", go.transform);
        lm.loadingText = Txt("LoadingText", go.transform);
        lm.loadingTextProgress = Txt("LoadingProgress", go.transform);
        // The tips are five keys, tip_0 through tip_4, and the screen's Text is stored separately
        // as TipsArrayText.
        lm.TipsArrayString = new[] { "tip_0", "tip_1", "tip_2", "tip_3", "tip_4" };
        lm.TipsArrayText = Txt("Tip", go.transform);
        Kit.Live(go);
    }

    // The world map: every location with a scene, tabs, rooms, leaderboard and help.
    static void World()
    {
        Common();
        GameObject popups = Kit.Obj("Popups");
        popups.AddComponent<uMyGUI_PopupManager>();
        GameObject board = Panel("steam_leaderboard", popups.transform);
        // The leaderboard popup's userData is the score entry node on its own UserEntry child
        // panel.
        board.AddComponent<SteamLeaderboardsPopup>().userData = Panel("UserEntry", board.transform).AddComponent<SteamLeaderboardsScoreEntryNode>();
        Panel("Board", board.transform).AddComponent<SteamLeaderboardsUI>();
        board.SetActive(false);
        Panel("loading", popups.transform).SetActive(false);
        Kit.Live(popups);

        GameObject help = Kit.Obj("Help");
        Help h = help.AddComponent<Help>();
        // The help text box is an animated panel that also carries a PRUI_Controller, and the help
        // Text sits inside it.
        h.TextBox = Panel("TextBox", help.transform, true);
        h.TextBox.AddComponent<PRUI_Controller>();
        h.text = Txt("HelpText", h.TextBox.transform);
        Kit.Live(help);

        Quests();

        GameObject go = Kit.Obj("World");
        WorldManager wm = go.AddComponent<WorldManager>();
        // All location buttons share this one LocationRecord prefab, which carries a Text, as
        // their textObj.
        GameObject textObj = EngineHost.Prefab("LocationRecord");
        textObj.AddComponent<Text>();
        // Opened by FBP <location>, an endless entry by <location>Endless (the keys the stairs set); a boss
        // arena shows its kill counter. A leaderboard's location stands at the index SteamLeaderboards opens it by.
        (Locations loc, int price, bool endless, string bossCounter)[] locs =
        {
            (Locations.catacombs, 15, false, null), (Locations.crypt, 20, true, null), (Locations.catacombs, 15, true, null),
            (Locations.catacombsBoss, 0, false, "GhostBoss"), (Locations.prison, 20, false, null), (Locations.prison, 20, true, null),
            (Locations.prisonBoss, 0, false, "prisonBoss"), (Locations.tomb, 25, false, null), (Locations.waterDung, 25, true, null),
            (Locations.waterDungBoss, 0, false, "waterDungBoss"), (Locations.ruins, 30, false, null), (Locations.ruins, 30, true, null),
            (Locations.altarOfLight, 35, false, null)
        };
        // Both arrays have locs.Length entries, which is 13. Index i in locationsList, index i in
        // worldButtons and the index passed to ButtonLocation all refer to the same row.
        wm.locationsList = new LocationsClass[locs.Length];
        wm.worldButtons = new Image[locs.Length];
        for (int i = 0; i < locs.Length; i++)
        {
            // A C# for loop shares one i across all iterations. Without this copy, every click
            // would see i's final value, 13, which is past the end of both arrays.
            int index = i;
            // Endless rows get the suffix, so the name for (crypt, endless) is
            // "Location_cryptEndless". Catacombs, prison and ruins each appear once plain and once
            // endless, so every button name is different.
            Button b = Btn("Location_" + locs[i].loc + (locs[i].endless ? "Endless" : ""), go.transform, () => wm.ButtonLocation(index));
            LocationsClass lc = b.gameObject.AddComponent<LocationsClass>();
            lc.location = locs[i].loc;
            lc.pricePercents = locs[i].price;
            lc.Endless = locs[i].endless;
            // Only the three rows with a counter string become boss arenas. The other rows get ""
            // instead of null.
            lc.BossArena = locs[i].bossCounter != null;
            lc.bossCustomString = locs[i].bossCounter ?? "";
            // Each icon sprite is named after its location, for example "icon_catacombs".
            lc.icon = Kit.Sprite("icon_" + locs[i].loc);
            lc.iconImage = Kit.Ui<Image>("Icon", b.transform);
            lc.textRoot = b.transform;
            lc.textObj = textObj;
            wm.locationsList[i] = lc;
            // The Image stored here is the one Kit.Button added to the button's object.
            wm.worldButtons[i] = b.GetComponent<Image>();
        }

        wm.WarningGo = Panel("Warning", go.transform);
        Txt("WarningText", wm.WarningGo.transform);
        Btn("ButtonContinue", wm.WarningGo.transform, wm.ButContinue);
        Btn("ButtonCancel", wm.WarningGo.transform, wm.ButBackWarning);
        wm.TutorialWarning = Panel("TutorialWarning", go.transform);
        Btn("ButtonStartTutorial", wm.TutorialWarning.transform, wm.ButtonStartTutorial);
        Btn("ButtonSkipTutorial", wm.TutorialWarning.transform, wm.ButtonSkipTutorial);
        // The tutorial button opens TutorialWarning. The start and skip buttons inside that panel
        // call WorldManager.
        wm.TutButton = Btn("ButtonTutorial", go.transform, wm.ButtonShowTutWarning).gameObject;
        wm.locationsCounter = Txt("LocationsCounter", go.transform);
        wm.Icon = Kit.Ui<Image>("LocationIcon", go.transform);
        wm.locationTitle = Txt("LocationTitle", go.transform);
        wm.locationDesc = Txt("LocationDesc", go.transform);
        wm.locationPrice = Txt("LocationPrice", go.transform);
        wm.Icon2 = Kit.Ui<Image>("LocationIcon2", go.transform);
        wm.locationTitle2 = Txt("LocationTitle2", go.transform);
        wm.maxCoins = Txt("Coins", go.transform);
        wm.maxGems = Txt("Gems", go.transform);
        wm.VerticalMap = Kit.Ui<Scrollbar>("MapScroll", go.transform);
        wm.ClickSFX = Kit.Clip("click");
        wm.but_rating = Btn("ButtonRating", go.transform, wm.ShowLocationRating).gameObject;
        wm.leadsGO = Panel("Leaderboard", go.transform);
        Btn("ButtonBack", go.transform, wm.ButBack);

        // WorldMap_Tabs sits on the same still-inactive root as WorldManager. Its "next" button
        // starts the game through wm.
        WorldMap_Tabs tabs = go.AddComponent<WorldMap_Tabs>();
        tabs.LocationScreen = Panel("LocationScreen", go.transform);
        tabs.QuestsScreen = Panel("QuestsScreen", go.transform);
        tabs.EndlessDescription = Panel("EndlessDescription", go.transform);
        tabs.but_next = Btn("ButtonNext", go.transform, wm.ButStartGame).gameObject;
        // Each floor button passes its own depth as a literal (5, 10, 25 or 50), so no loop copy
        // is needed.
        tabs.but5 = Btn("Floor5", go.transform, () => wm.ButtonStartDeep(5));
        tabs.but10 = Btn("Floor10", go.transform, () => wm.ButtonStartDeep(10));
        tabs.but25 = Btn("Floor25", go.transform, () => wm.ButtonStartDeep(25));
        tabs.but50 = Btn("Floor50", go.transform, () => wm.ButtonStartDeep(50));
        tabs.buttons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            // This uses the same loop-variable copy as the location buttons, so Tab1 passes 1 to
            // SelectTab.
            tabs.buttons[i] = Btn("Tab" + i, go.transform, () => tabs.SelectTab(index));
        }
        // Chained assignment sets both the button colour and the text colour: grey when normal and
        // white when pressed.
        tabs.but_normal = tabs.text_normal = Color.grey;
        tabs.but_pressed = tabs.text_pressed = Color.white;

        WorldMap_QuestList questList = tabs.QuestsScreen.AddComponent<WorldMap_QuestList>();
        questList.QuestList_Parent = Panel("QuestRows", tabs.QuestsScreen.transform).transform;
        // The quest row is a prefab asset. Its WorldMap_QuestItem has an icon, five default
        // sprites (q0 to q4), a title, a description and a reward Text. The row becomes the quest
        // list's QuestItem_Prefab, and rows go under the QuestRows panel.
        GameObject row = EngineHost.Prefab("QuestRow");
        WorldMap_QuestItem item = row.AddComponent<WorldMap_QuestItem>();
        item.icon = Kit.Ui<Image>("Icon", row.transform);
        item.defaultIcons = new[] { Kit.Sprite("q0"), Kit.Sprite("q1"), Kit.Sprite("q2"), Kit.Sprite("q3"), Kit.Sprite("q4") };
        item.title = Txt("Title", row.transform);
        item.description = Txt("Description", row.transform);
        item.reward = Txt("Reward", row.transform);
        questList.QuestItem_Prefab = row;

        // SteamLeaderboards and MultiplayerManager are added to the inactive root before Network
        // adds WorldNetworkManager to the same object.
        go.AddComponent<SteamLeaderboards>();
        go.AddComponent<MultiplayerManager>();
        Network(go, wm);
        // Activation waits until Network has wired the co-op widgets as well.
        Kit.Live(go);
    }

    // The co-op part of the world map: connect button, room list, room creation, the room screen and the warning box.
    static void Network(GameObject go, WorldManager wm)
    {
        WorldNetworkManager net = go.AddComponent<WorldNetworkManager>();
        // The connect button is stored on WorldManager, but its click calls WorldNetworkManager.
        wm.but_connect = Btn("ButtonConnect", go.transform, net.Btn_Connect).gameObject;
        net.bg = Panel("NetBackground", go.transform);
        net.roomsContainerScreen = Panel("Rooms", go.transform);
        // Set uses reflection for non-public fields. If a field name here does not exist,
        // Type.GetField returns null and SetValue throws a NullReferenceException while the scene
        // is being built.
        Set(net, "roomsContainerRoot", Panel("RoomRows", net.roomsContainerScreen.transform).transform);
        Btn("ButtonCreateRoom", net.roomsContainerScreen.transform, net.Btn_CreateRoom);
        Btn("ButtonRefresh", net.roomsContainerScreen.transform, net.GetRoomList);
        Dropdown regions = Kit.Ui<Dropdown>("Regions", net.roomsContainerScreen.transform);
        Set(net, "regionsDropdown", regions);
        // The listener drops the dropdown's new index and calls DD_ChangeRegion with no argument.
        regions.onValueChanged.AddListener(_ => net.DD_ChangeRegion());
        Set(net, "regionTitle", Txt("RegionTitle", net.roomsContainerScreen.transform));
        net._tryConnectGo = Panel("TryConnect", go.transform);

        // RoomRow is a prefab asset. Its join button is bound to this prefab's RoomContainer, and
        // the asset is handed to the network manager as roomObjPREFAB.
        GameObject room = EngineHost.Prefab("RoomRow");
        RoomContainer rc = room.AddComponent<RoomContainer>();
        rc.number = Txt("Number", room.transform);
        rc.title = Txt("Title", room.transform);
        rc.lvl = Txt("Lvl", room.transform);
        rc.places = Txt("Places", room.transform);
        rc.defFloor = Txt("Floor", room.transform);
        rc.charIcon = Kit.Ui<Image>("Class", room.transform);
        rc.join = Btn("ButtonJoin", room.transform, rc.JoinRoom);
        Set(net, "roomObjPREFAB", room);

        GameObject create = Panel("CreateRoom", go.transform);
        Set(net, "createRoomGO", create);
        InputField title = Kit.Ui<InputField>("RoomTitle", create.transform);
        Set(net, "crw_roomTitle", title);
        title.onValueChanged.AddListener(_ => net.InputFieldChanged_RoomTitle());
        Set(net, "crw_password", Kit.Ui<InputField>("Password", create.transform));
        Set(net, "crw_usePassword", Kit.Ui<Toggle>("UsePassword", create.transform));
        Set(net, "crw_showPassword", Kit.Ui<Toggle>("ShowPassword", create.transform));
        // The buttons are named Players2 to Players4 but pass indices 0 to 2, so Players3 passes
        // 1.
        Button[] counts = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            counts[i] = Btn("Players" + (i + 2), create.transform, () => net.Btn_CRW_ChosePlayersCount(index));
        }
        Set(net, "crw_playersCountBtns", counts);
        Set(net, "crw_createRoomButton", Btn("ButtonCreate", create.transform, net.Btn_CRW_CreateRoomConfirm));

        // The network warning is an animated panel with a PRUI_Controller. Its confirm button, its
        // message Text and its close Text are all set through reflection.
        GameObject warning = Panel("NetWarning", go.transform, true);
        warning.AddComponent<PRUI_Controller>();
        Set(net, "warningGo", warning);
        Set(net, "warningGoCloseButton", Btn("ButtonWarningConfirm", warning.transform, net.WarningConfirm).gameObject);
        Set(net, "warn_text", Txt("WarningText", warning.transform));
        Set(net, "warn_closeText", Txt("WarningClose", warning.transform));
        // text_progress is the Text inside a separate Progress panel, not inside the warning.
        Set(net, "text_progress", Txt("ProgressText", Panel("Progress", go.transform).transform));

        PhotonRoom pr = Panel("PhotonRoom", go.transform).AddComponent<PhotonRoom>();
        // The room screen is a child of the PhotonRoom panel. WorldNetworkManager stores it as
        // roomScreen, and PhotonRoom's slots and buttons go inside it.
        net.roomScreen = Panel("Room", pr.transform, true);
        net.roomScreen.AddComponent<PRUI_Controller>();
        pr.classIcons = new Sprite[6];
        for (int i = 0; i < 6; i++)
            pr.classIcons[i] = Kit.Sprite("class" + i);
        // There are four player slots. Their kick, lock and unlock buttons pass null, so
        // Kit.Button adds no click listener to them.
        pr._PlayerContainers = new PlayerContainer[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = Panel("Player" + i, net.roomScreen.transform);
            slot.AddComponent<Image>();
            PlayerContainer pc = slot.AddComponent<PlayerContainer>();
            pc.Title = Txt("Title", slot.transform);
            pc.lvl_Base = Txt("BaseLvl", slot.transform);
            pc.lvl = Txt("Lvl", slot.transform);
            pc.btn_kick = Btn("Kick", slot.transform, null);
            pc.btn_lock = Btn("Lock", slot.transform, null);
            pc.btn_unlock = Btn("Unlock", slot.transform, null);
            pc.charIcon = Kit.Ui<Image>("Class", slot.transform);
            pr._PlayerContainers[i] = pc;
        }
        // The five depth buttons pass indices 0 to 4 to SelectDeep, using a per-iteration copy.
        pr.deepButtons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            pr.deepButtons[i] = Btn("Deep" + i, net.roomScreen.transform, () => pr.SelectDeep(index));
        }
        pr.StartGameButton = Btn("ButtonStartRoom", net.roomScreen.transform, pr.StartGame);
        pr.ButtonLock_Color = Kit.Ui<Image>("LockColor", net.roomScreen.transform);
        Btn("ButtonLeaveRoom", net.roomScreen.transform, pr.Btn_LeftRoom);
    }

    // The base: money and gem counters and the daily quests panel.
    static void Base()
    {
        Common();
        // Base builds its own QuestManager, separate from the one in World.
        Quests();
        // The coin and gem counters are tagged "coins" and "gems" and are live at once. Only the
        // gems counter's RectTransform is kept, as bm.gemsCounter.
        Kit.Live(Kit.Obj("CoinsCounter", null, "coins")).AddComponent<Animator>();
        GameObject gems = Kit.Live(Kit.Obj("GemsCounter", null, "gems"));
        gems.AddComponent<Animator>();
        RectTransform gemsRect = gems.AddComponent<RectTransform>();

        GameObject popup = Kit.Obj("Popups");
        PopupTextManager ptm = popup.AddComponent<PopupTextManager>();
        // The popup manager uses its own transform as the canvas and gets Prefabs.PopupText as the
        // template.
        ptm.canvas = popup.transform;
        ptm.popupTextPrefab = Prefabs.PopupText;
        Kit.Live(popup);

        GameObject go = Kit.Obj("Base");
        BaseManager bm = go.AddComponent<BaseManager>();
        bm.moneyText = Txt("Money", go.transform);
        bm.gemsText = Txt("GemsText", go.transform);
        bm.coinsRoot = go.transform;
        bm.gemsCounter = gemsRect;
        bm.dailyQuestsPanel = Panel("DailyQuests", go.transform);
        bm.questsListRoot = Panel("QuestRows", bm.dailyQuestsPanel.transform).transform;
        // The daily quests panel starts inactive. The button below shows it by calling
        // ShowDailyQuestsWithoutChangeState(true).
        bm.dailyQuestsPanel.SetActive(false);
        Btn("ButtonDailyQuests", go.transform, () => bm.ShowDailyQuestsWithoutChangeState(true));

        // FloatGem is a prefab asset whose BaseCoinsUpper is set to gems, with one pickup clip and
        // one spawn clip. Only the quest row prefab refers to it.
        GameObject gem = EngineHost.Prefab("FloatGem");
        gem.AddComponent<RectTransform>();
        BaseCoinsUpper upper = gem.AddComponent<BaseCoinsUpper>();
        upper.type = MoneyType.gems;
        upper.goldSFX = Kit.Clip("gem");
        upper.goldSpawn = new[] { Kit.Clip("gemSpawn") };
        GameObject row = EngineHost.Prefab("DailyQuestRow");
        QuestBaseMenuButton qb = row.AddComponent<QuestBaseMenuButton>();
        qb.checkmark = Panel("Checkmark", row.transform);
        qb.questDescription = Txt("Description", row.transform);
        qb.getRewardButton = Btn("ButtonReward", row.transform, () => qb.GetReward()).gameObject;
        qb.rewardValue = Txt("Reward", row.transform);
        qb.rewardIcon = Kit.Ui<Image>("RewardIcon", row.transform);
        qb.FloatGemPREFAB = gem;
        // questButtonPrefab takes the QuestBaseMenuButton component, not the row's GameObject.
        bm.questButtonPrefab = qb;
        Kit.Live(go);
    }

    // The character screen: the chosen class slot, its free points and the pet panel.
    static void Characters()
    {
        Common();
        GameObject go = Kit.Obj("Characters");
        ChoseCharsManager cm = go.AddComponent<ChoseCharsManager>();
        cm.skillPointsText = Txt("SkillPoints", go.transform);

        PetUI_controller pet = go.AddComponent<PetUI_controller>();
        pet.icon = Kit.Ui<Image>("PetIcon", go.transform);
        pet.lvl = Txt("PetLvl", go.transform);
        pet.Title = Txt("PetTitle", go.transform);
        Transform stats = Panel("PetStats", go.transform).transform;
        // The six arrays each have three entries, one per pet stat. The loop fills index i of
        // every array from the same Stat i panel.
        pet.stats_value = new Text[3];
        pet.stats_percent = new Text[3];
        pet.stats_price = new Text[3];
        pet.stats_plus = new Text[3];
        pet.stats_slider = new Slider[3];
        pet.upd_buttons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            Transform stat = Panel("Stat" + i, stats).transform;
            pet.stats_value[i] = Txt("Value", stat);
            pet.stats_percent[i] = Txt("Percent", stat);
            pet.stats_price[i] = Txt("Price", stat);
            pet.stats_plus[i] = Txt("Plus", stat);
            pet.stats_slider[i] = Kit.Ui<Slider>("Slider", stat);
            // ButtonUpgrade2 calls pet.Upd(2) through the per-iteration copy of i.
            pet.upd_buttons[i] = Btn("ButtonUpgrade" + i, stat, () => pet.Upd(index));
        }
        Btn("ButtonPet", go.transform, pet.CheckMyPet);
        Btn("ButtonResetPet", go.transform, pet.ResetCurrentPet);
        // A copy of the PetsDB prefab is placed in the scene before the Characters root goes live.
        Object.Instantiate(Prefabs.PetsDBPrefab);
        Kit.Live(go);
    }
}
