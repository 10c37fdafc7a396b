/*
 * Tests for room dressing, scene loading with detours, key binding, the settings screen, language
 * switching, leaderboards and small UI helpers, each built on GameTest. Each test builds a scene,
 * either from Kit objects or from scenes registered with EngineHost, and steps it with Frames. It
 * then asserts on components, on FileBasedPrefs and PlayerPrefs, and on static Instance
 * singletons. Relaunch separates a save from its read-back, so a passing value proves it was
 * persisted and not just held in memory. Most tests finish with NoErrors, so any engine error
 * logged during their frames fails them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using LapinerTools.Steam.UI;
using LapinerTools.uMyGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

// Room dressing (J10), scene change (J5), key binding (J42) and settings UI (J44) on the dungeon's
// settings screen, language (J43), leaderboards without Steam (J47) and the small UI helpers (J50).
public class MenusAndUiTests : GameTest
{
    /// <summary>
    /// Checks the errors EngineHost gathered over every frame the test ran, not only the last one,
    /// so a test that expects one engine error asserts its count itself instead.
    /// </summary>
    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    /// <summary>
    /// Each direction list holds exactly one sprite named after that list, so the renderer's sprite
    /// name afterwards tells which list the manager chose.
    /// </summary>
    static Sprite[] One(string name) => new[] { Kit.Sprite(name) };

    /// <summary>
    /// Fields are filled before Kit.Live so the tile's own startup already sees all ten sprite
    /// lists.
    /// </summary>
    static SpriteOverride EdgeTile(float x, float y)
    {
        GameObject go = Kit.Obj("edge");
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<SpriteRenderer>();
        SpriteOverride so = go.AddComponent<SpriteOverride>();
        (so.defaults, so.TopLeftSprites, so.TopSprites, so.TopRightSprites, so.LeftSprites) = (One("defaults"), One("TopLeft"), One("Top"), One("TopRight"), One("Left"));
        (so.RightSprites, so.DownLeftSprites, so.DownSprites, so.DownRightSprites, so.SingleSprites) = (One("Right"), One("DownLeft"), One("Down"), One("DownRight"), One("Single"));
        Kit.Live(go);
        return so;
    }

    [Fact]
    public void SpriteOverride_TilesRegisteredBeforeTheManagerPickEdgeSpritesByNeighbours()
    {
        // The manager sits on the GameController; tiles awake first and find it through GameManager.
        GameObject gc = Kit.Live(Kit.Obj("GameController"));
        gc.AddComponent<GameManager>();
        // Unity defers Awake of components on an inactive object, so the manager added next stays
        // dormant while the tiles below are created and register.
        gc.SetActive(false);
        gc.AddComponent<SpriteOverrideManager>();
        // Keyed by whole cell; the +0.1 and −0.1 offsets below check that tiles are placed by
        // rounded position, e.g. (1.1, 0.9) counts as (1, 1).
        var grid = new Dictionary<(int, int), SpriteOverride>();
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 3; y++)
                grid[(x, y)] = EdgeTile(x + 0.1f, y - 0.1f);
        // With no neighbour anywhere near (10, 10), this tile should get the Single sprite.
        SpriteOverride lone = EdgeTile(10, 10);
        // Rounds to (10, 10), the same spot as the lone tile, so it is the duplicate.
        EdgeTile(10.1f, 9.9f);
        gc.SetActive(true);
        // The bare GameManager only lends its manager to the tiles; the manager's Start dresses them.
        gc.GetComponent<GameManager>().enabled = false;
        // One frame lets the manager's Start run and assign the sprites.
        Frames(1);
        string Sprite(SpriteOverride so) => so.GetComponent<SpriteRenderer>().sprite.name;
        // "Up" is y - 1: the row with a neighbour beneath and none above is the top.
        Assert.Equal(new[] { "TopLeft", "Top", "TopRight", "Left", "defaults", "Right", "DownLeft", "Down", "DownRight" },
            new[] { (0, 2), (1, 2), (2, 2), (0, 1), (1, 1), (2, 1), (0, 0), (1, 0), (2, 0) }.Select(c => Sprite(grid[c])));
        // A duplicate at the same rounded spot is ignored and left undressed.
        Assert.Equal("Single", Sprite(lone));
        // Nine grid tiles plus the lone one; the duplicate never entered the dictionary.
        Assert.Equal(10, SpriteOverrideManager.Instance.dictionary.Count);
        NoErrors();
    }

    [Fact]
    public void RandomObject_ReplacesItselfWithItsPickUnderTheSameParent()
    {
        GameObject room = Kit.Live(Kit.Obj("room"));
        GameObject barrel = Kit.Prefab("barrel");
        GameObject go = Kit.Obj("random", room.transform);
        go.transform.position = new Vector3(3, 4, 0);
        // A zero-weight entry must never be chosen, which leaves the barrel as the only possible
        // pick.
        go.AddComponent<RandomObject>().objects = new[]
        {
            new WeightedRandom_GameObject(Kit.Prefab("never"), 0),
            new WeightedRandom_GameObject(barrel, 10)
        };
        Kit.Live(go);
        Frames(1);
        // A single child means the placeholder is gone and only its pick remains under the room.
        Assert.Equal(1, room.transform.childCount);
        Transform placed = room.transform.GetChild(0);
        // StartsWith because Instantiate names copies with a suffix after the prefab's name.
        Assert.StartsWith("barrel", placed.name);
        Assert.Equal(new Vector3(3, 4, 0), placed.position);
        NoErrors();
    }

    [Fact]
    public void WeightedPick_FollowsWeights_AndChildrenOfAGroupEachCarryItsWeight()
    {
        GameObject plain = Kit.Prefab("plain");
        GameObject group = Kit.Prefab("group");
        GameObject a = new GameObject("a");
        GameObject b = new GameObject("b");
        a.transform.SetParent(group.transform);
        b.transform.SetParent(group.transform);
        var entries = new[]
        {
            new WeightedRandom_GameObject(group, 10) { weightOfChilds = true },
            new WeightedRandom_GameObject(plain, 20)
        };
        // A fixed seed keeps the 4000 draws, and so the counts, the same on every run.
        UnityEngine.Random.InitState(7);
        var counts = new Dictionary<string, int> { ["plain"] = 0, ["a"] = 0, ["b"] = 0 };
        for (int i = 0; i < 4000; i++)
            counts[WeightedRandom_GameObject.GetRandomItem(entries).item.name]++;

        // Total 40: plain 20, a 10, b 10.
        Assert.InRange(counts["plain"], 1850, 2150);
        Assert.InRange(counts["a"], 900, 1100);
        Assert.InRange(counts["b"], 900, 1100);
    }

    [Fact]
    public void RandomSprite_PicksAMatchingPair_AndRerollsOnEnable()
    {
        GameObject go = Kit.Obj("decor");
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        go.AddComponent<SpriteMask>();
        SpriteRenderer alt = Kit.Live(Kit.Obj("alt")).AddComponent<SpriteRenderer>();
        RandomSprite rs = go.AddComponent<RandomSprite>();
        // The two lists are built in matching order, so s3 pairs with alt3.
        rs.spriteList = Enumerable.Range(0, 5).Select(i => Kit.Sprite("s" + i)).ToArray();
        rs.altSpriteList = Enumerable.Range(0, 5).Select(i => Kit.Sprite("alt" + i)).ToArray();
        rs.alternative = alt;
        rs.changeMask = true;
        rs.randomOnEnable = true;
        Kit.Live(go);
        var seen = new HashSet<string>();
        for (int i = 0; i < 30; i++)
        {
            // Strips the leading "s" to get the index and expects the alternative renderer to hold
            // the sprite at that same index.
            Assert.Equal("alt" + sr.sprite.name.Substring(1), alt.sprite.name);
            // changeMask makes the SpriteMask share the exact sprite of the main renderer.
            Assert.Same(sr.sprite, go.GetComponent<SpriteMask>().sprite);
            seen.Add(sr.sprite.name);
            // Deactivating and reactivating fires OnEnable, which rerolls because randomOnEnable
            // is set.
            go.SetActive(false);
            go.SetActive(true);
        }
        // More than one distinct sprite over 30 rerolls shows the pick really changes on enable.
        Assert.True(seen.Count > 1);
        NoErrors();
    }

    [Fact]
    public void Banners_OnTheMainMenuStayOnlyInsideTheirDates_TheSeasonsAlsoAcrossNewYear()
    {
        // Registers the game's real scenes, so the main menu here is the shipped one.
        Host.RegisterAll();
        SceneManager.LoadScene("mainMenu");
        Frames(1);
        DateTime now = DateTime.Now;
        Transform menu = GameObject.Find("MainMenu").transform;
        // Halloween from 15 October to 5 November, the New Year from 20 December to 10 January.
        Assert.Equal(now.Month == 10 && now.Day >= 15 || now.Month == 11 && now.Day <= 5, menu.Find("Halloween") != null);
        Assert.Equal(now.Month == 12 && now.Day >= 20 || now.Month == 1 && now.Day <= 10, menu.Find("NewYear") != null);
        // Transform.Find also returns inactive children, so the banners above are expected removed
        // outside their windows, while XPBonus stays present and is only switched inactive.
        Assert.Equal(now.Month == 10 || now.Month == 11 && now.Day == 1, menu.Find("XPBonus").gameObject.activeSelf);
        Assert.Equal(now.Year == 2019 && now.Month == 11 && now.Day <= 6, menu.Find("Discount").gameObject.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// Every listed cell gets the same Tile asset, and the object is left inactive so callers can
    /// add components before it wakes.
    /// </summary>
    static Tilemap TilemapWith(params (int x, int y)[] cells)
    {
        GameObject go = Kit.Obj("tilemap");
        Tilemap tm = go.AddComponent<Tilemap>();
        Tile floor = ScriptableObject.CreateInstance<Tile>();
        foreach (var (x, y) in cells)
            tm.SetTile(new Vector3Int(x, y, 0), floor);
        return tm;
    }

    [Fact]
    public void GenerateShadowsUnderTilemap_PutsOneShadowUnderEachTile()
    {
        // Three separate tiles, none adjacent.
        Tilemap tm = TilemapWith((0, 0), (2, 0), (1, 3));
        tm.gameObject.AddComponent<GenerateShadowsUnderTilemap>().shadowPrefab = Kit.Prefab("shadow");
        Kit.Live(tm.gameObject);
        var places = Enumerable.Range(0, tm.transform.childCount).Select(i => tm.transform.GetChild(i).position).ToList();
        // One child per painted cell, none for the empty ones.
        Assert.Equal(3, places.Count);
        // Shadows are expected at the cells' own coordinates.
        Assert.Contains(new Vector3(2, 0, 0), places);
        Assert.Contains(new Vector3(1, 3, 0), places);
        NoErrors();
    }

    [Fact]
    public void GenerateContextTilemap_DressesByLoc_ThenPrevLocation_ElseCrypt()
    {
        // Builds a fresh tilemap with three candidate tiles for each case, so no dressing carries
        // over from the previous case.
        Tilemap Dressed()
        {
            Tilemap tm = TilemapWith((0, 0), (1, 2));
            GenerateContextTilemap g = tm.gameObject.AddComponent<GenerateContextTilemap>();
            g.tile_Crypt = ScriptableObject.CreateInstance<Tile>();
            g.tile_Prison = ScriptableObject.CreateInstance<Tile>();
            g.tile_Hill = ScriptableObject.CreateInstance<Tile>();
            Kit.Live(tm.gameObject);
            Frames(1);
            // (1, 1) was never painted and must stay empty: only existing tiles are replaced.
            Assert.Null(tm.GetTile(new Vector3Int(1, 1, 0)));
            // Every painted cell gets the same context tile.
            Assert.Same(tm.GetTile(new Vector3Int(0, 0, 0)), tm.GetTile(new Vector3Int(1, 2, 0)));
            return tm;
        }
        // "loc" lives in FileBasedPrefs; a prison boss floor still picks the prison tile.
        FileBasedPrefs.SetString("loc", "floor_prisonBoss");
        Tilemap boss = Dressed();
        Assert.Same(boss.GetComponent<GenerateContextTilemap>().tile_Prison, boss.GetTile(new Vector3Int(0, 0, 0)));
        // With "loc" empty the choice falls back to "prevLocation", which lives in PlayerPrefs, a
        // different store; a tomb floor maps to the hill tile.
        FileBasedPrefs.SetString("loc", "");
        PlayerPrefs.SetString("prevLocation", "floor_tomb");
        Tilemap tomb = Dressed();
        Assert.Same(tomb.GetComponent<GenerateContextTilemap>().tile_Hill, tomb.GetTile(new Vector3Int(0, 0, 0)));
        // With neither key set, the crypt tile is the fallback.
        PlayerPrefs.DeleteKey("prevLocation");
        Tilemap none = Dressed();
        Assert.Same(none.GetComponent<GenerateContextTilemap>().tile_Crypt, none.GetTile(new Vector3Int(0, 0, 0)));
        NoErrors();
    }

    /// <summary>
    /// Scenes in these tests each create this object so Fading.Instance exists; duration 5 sets how
    /// long the fade takes.
    /// </summary>
    static void FadingObject()
    {
        GameObject go = Kit.Obj("Fading");
        Fading f = go.AddComponent<Fading>();
        f.fadeImage = Kit.Ui<Image>("fade", go.transform);
        f.duration = 5;
        Kit.Live(go);
    }

    /// <summary>
    /// Gives LoadingManager its bar, texts and two tip keys; the test below checks the shown tip
    /// text.
    /// </summary>
    static void LoadingScreen()
    {
        FadingObject();
        GameObject go = Kit.Obj("LoadingManager");
        LoadingManager lm = go.AddComponent<LoadingManager>();
        (lm.ProgressBar, lm.loadingText, lm.loadingTextProgress) = (Kit.Ui<Image>("bar", go.transform), Kit.Ui<Text>("loading", go.transform), Kit.Ui<Text>("progress", go.transform));
        (lm.TipsArrayText, lm.TipsArrayString) = (Kit.Ui<Text>("tip", go.transform), new[] { "tip_0", "tip_1" });
        Kit.Live(go);
    }

    /// <summary>
    /// Steps one frame at a time for at most 400 frames and returns whatever scene is active, so a
    /// stuck load fails the assert with that scene's name instead of hanging.
    /// </summary>
    static string RunUntilScene(params string[] names)
    {
        for (int i = 0; i < 400 && !names.Contains(SceneManager.GetActiveScene().name); i++)
            Frames(1);
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void FadingLoadScene_GoesThroughTheLoadingScreenToTheStoredScene()
    {
        EngineHost.RegisterScene("mainMenu", FadingObject);
        EngineHost.RegisterScene("_loadingScreen", LoadingScreen);
        EngineHost.RegisterScene("world", () => { FadingObject(); new GameObject("marker"); });
        SceneManager.LoadScene("mainMenu");
        Frames(2);
        // The call stores the target under "loc" at once, before any frame runs.
        Fading.LoadScene("world");
        Assert.Equal("world", FileBasedPrefs.GetString("loc", ""));
        Assert.Equal("_loadingScreen", RunUntilScene("_loadingScreen"));
        // The loading screen reads its destination from "sceneName".
        Assert.Equal("world", FileBasedPrefs.GetString("sceneName", ""));
        Frames(1);
        // The tip keys are shown with a "Tip:" prefix rather than raw.
        Assert.StartsWith("Tip:", GameObject.Find("tip").GetComponent<Text>().text);
        Assert.Equal("world", RunUntilScene("world"));
        Frames(2);
        Assert.NotNull(GameObject.Find("marker"));
        // Arriving must leave time running at normal speed.
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void LoadingScreen_ASceneNotInTheBuildFallsBackToTheBackupLocation()
    {
        EngineHost.RegisterScene("_loadingScreen", LoadingScreen);
        EngineHost.RegisterScene("world", () => new GameObject("marker"));
        // This scene was never registered, so the engine refuses to load it.
        FileBasedPrefs.SetString("sceneName", "floor_nowhere");
        // The backup location is where the loading screen goes when the requested scene fails.
        FileBasedPrefs.SetString("locationStringBckp", "world");
        SceneManager.LoadScene("_loadingScreen");
        Assert.Equal("world", RunUntilScene("world"));
        // The engine's refusal of the unknown scene.
        Assert.Single(EngineHost.Errors);
    }

    // The share of LoadScene calls that took a detour (a detour keeps PP "prevLocation").
    static double DetourShare(string target, int traderLevel, int calls = 300)
    {
        // The trader building's level raises the trader detour chance.
        FileBasedPrefs.SetInt("bld_trader", traderLevel);
        // A fixed seed makes the detour share repeatable.
        UnityEngine.Random.InitState(11);
        int detours = 0;
        for (int i = 0; i < calls; i++)
        {
            // As the scene's fade-in leaves it: each call is the first of its scene.
            Fading.Instance.fadeImage.color = Color.clear;
            Fading.LoadScene(target);
            if (PlayerPrefs.HasKey("prevLocation"))
                detours++;
        }
        // For example, 40 detours in 300 calls gives 0.133.
        return detours / (double)calls;
    }

    /// <summary>
    /// A minimal floor: Fading plus a GameManager with the use button and money and gems texts.
    /// </summary>
    static void DungeonFloor()
    {
        FadingObject();
        GameObject gc = Kit.Obj("GameController");
        GameManager gm = gc.AddComponent<GameManager>();
        (gm.UseButton, gm.MoneyText, gm.GemsText) = (Kit.Button("use", gc.transform, null), Kit.Ui<Text>("money", gc.transform), Kit.Ui<Text>("gems", gc.transform));
        Kit.Live(gc);
    }

    [Fact]
    public void FadingDetours_RiseWithTheTrader_AndNeverHappenInBossArenasOrToTheWorld()
    {
        EngineHost.RegisterScene("floor_crypt", DungeonFloor);
        EngineHost.RegisterScene("floor_catacombsBoss", DungeonFloor);
        SceneManager.LoadScene("floor_crypt");
        // Thirty frames let the floor finish starting and fading in before detours are sampled.
        Frames(30);

        // 5% trader, then 6% ambush, then 3% treasury: about 13.4%; trader level 5 (20%): about 27%.
        Assert.InRange(DetourShare("floor_crypt", 0), 0.08, 0.19);
        Assert.InRange(DetourShare("floor_crypt", 5), 0.21, 0.33);
        // Loading the world never takes a detour, even at the highest trader chance tested.
        Assert.Equal(0, DetourShare("world", 5, 50));
        SceneManager.LoadScene("floor_catacombsBoss");
        // Loading a boss floor marks its GameManager as a boss arena, which is expected to
        // suppress detours for any target.
        Assert.True(GameManager.Instance.BossArena);
        Assert.Equal(0, DetourShare("floor_crypt", 5, 50));

        // A detour goes to one of the detour scenes through the loading screen.
        EngineHost.RegisterScene("_loadingScreen", LoadingScreen);
        SceneManager.LoadScene("floor_crypt");
        Frames(30);
        FileBasedPrefs.SetInt("bld_trader", 5);
        UnityEngine.Random.InitState(1);
        // Repeats loads until one detours; the fade image is cleared each time so every call
        // counts as a fresh first call.
        do
        {
            Fading.Instance.fadeImage.color = Color.clear;
            Fading.LoadScene("floor_prison");
        }
        while (!PlayerPrefs.HasKey("prevLocation"));
        RunUntilScene("_loadingScreen");
        // The loading screen's destination is one of the detour scenes, not the requested floor.
        Assert.Contains(FileBasedPrefs.GetString("sceneName", ""), new[] { "_shop", "_ambush", "_ambush2", "_treasury1" });
        // "loc" keeps the floor that was asked for.
        Assert.Equal("floor_prison", FileBasedPrefs.GetString("loc", ""));
        NoErrors();
    }

    /// <summary>
    /// Invokes the Button's onClick directly, without pointer events; a missing object makes
    /// GameObject.Find return null and the call throw.
    /// </summary>
    static void Click(string button) => GameObject.Find(button).GetComponent<Button>().onClick.Invoke();

    // A floor of the host's with the player, its settings screen opened by its button.
    static void OpenSettings()
    {
        PlayerTests.Enter();
        Click("ButtonSettings");
        Frames(1);
    }

    /// <summary>
    /// Rows are read by the action's enum value as a child index, so the container's children must
    /// follow AllButtons order.
    /// </summary>
    static KeyContainer Row(AllButtons action) =>
        UnityEngine.Object.FindObjectOfType<KeyBinding_UI>().ContainerTransform.GetChild((int)action).GetComponent<KeyContainer>();

    [Fact]
    public void KeyBinding_AReboundKeyIsSavedAndReadBackAfterARelaunch()
    {
        OpenSettings();
        KeyContainer confirm = Row(AllButtons.Confirm);
        Assert.Equal("Use / Confirm", confirm.title.text);
        // but1 is the row's first binding slot; clicking it starts listening for a key.
        confirm.but1.onClick.Invoke();
        // Four frames let listening begin before the key press arrives.
        Frames(4);
        Press(KeyCode.Q);
        Frames(2);
        Assert.Equal("Q", confirm.but1.GetComponentInChildren<Text>().text);
        Click("ButtonSaveKeys");
        // Relaunch drops in-memory state, so reading Q back below proves the rebinding came from
        // the save.
        Relaunch();
        PlayerTests.Enter();
        Input.SetKey(KeyCode.Q, true);
        Frames(1);
        Assert.True(KeyBinding.GetButtonDown((int)AllButtons.Confirm));
        // The rebinding replaced the default E rather than being added beside it.
        Assert.DoesNotContain(new KeyBindingSource(Key.E), KeyBinding.Instance.playerActions.Confirm.Bindings);
        NoErrors();
    }

    // An older save holds rebound keys and not the key of the one-time reset: the reset's defaults are
    // what the next launches read.
    [Fact]
    public void KeyBinding_TheOneTimeResetOfAnOldSavesBindings_IsKeptAtTheNextLaunch()
    {
        OpenSettings();
        Row(AllButtons.Confirm).but1.onClick.Invoke();
        Frames(4);
        Press(KeyCode.Q);
        Click("ButtonSaveKeys");
        // Removing this marker makes the save look older, so the next launch runs the one-time
        // reset.
        FileBasedPrefs.DeleteKey("resetKeys_1.23.1b");
        // Two launches: the first performs the reset, and the second shows its defaults were
        // stored rather than the old Q rebinding being read again.
        for (int launch = 0; launch < 2; launch++)
        {
            Relaunch();
            PlayerTests.Enter();
            Assert.Equal(new[] { "E", "Action1" }, KeyBinding.Instance.playerActions.Confirm.Bindings.Select(b => b.Name));
        }
        NoErrors();
    }

    [Fact]
    public void KeyBinding_AKeyTakenFromAnotherActionLeavesIt_EscCancels_ResetRestoresDefaults()
    {
        OpenSettings();
        PlayerActions actions = KeyBinding.Instance.playerActions;
        var space = new KeyBindingSource(Key.Space);
        Row(AllButtons.Confirm).but1.onClick.Invoke();
        Frames(4);
        // Space is one of Roll's defaults, as the reset below shows; binding it to Confirm must
        // take it away from Roll.
        Press(KeyCode.Space);
        Assert.Contains(space, actions.Confirm.Bindings);
        Assert.DoesNotContain(space, actions.Roll.Bindings);

        // Esc stops listening and binds nothing.
        Row(AllButtons.Run).but3.onClick.Invoke();
        Frames(4);
        Press(KeyCode.Escape);
        Frames(2);
        Assert.False(actions.Run.IsListeningForBinding);
        Assert.DoesNotContain(new KeyBindingSource(Key.Escape), actions.Run.Bindings);
        // The slot's label is left empty after the cancel.
        Assert.Equal("", Row(AllButtons.Run).but3.GetComponentInChildren<Text>().text);
        Click("ButtonResetKeys");
        // The reset gives Space back to Roll and Confirm its E and gamepad defaults, and refreshes
        // the row labels.
        Assert.Contains(space, actions.Roll.Bindings);
        Assert.Equal(new[] { "E", "Action1" }, actions.Confirm.Bindings.Select(b => b.Name));
        Assert.Equal("E", Row(AllButtons.Confirm).but1.GetComponentInChildren<Text>().text);
        NoErrors();
    }

    [Fact]
    public void LangButton_SwitchesKeyNamedTextsAndSimpleTexts_ToRussian()
    {
        GameObject settings = Kit.Obj("Settings");
        settings.AddComponent<SettingsManager>();
        // The Text's object name serves as its translation key.
        Text keyed = Kit.Ui<Text>("ui_loading", settings.transform);
        Kit.Live(settings);
        GameObject label = Kit.Obj("label");
        SimpleTextLanguage simple = label.AddComponent<SimpleTextLanguage>();
        (simple.txt_EN, simple.txt_RU) = ("Play", "Играть");
        Kit.Live(label);
        // Before any switch the English text is shown.
        Assert.Equal("Play", label.GetComponent<Text>().text);
        GameObject menu = Kit.Obj("Menu");
        MainMenuManager mm = menu.AddComponent<MainMenuManager>();
        // MainMenuManager needs both animators, def_input and an EventSystem for LangButton to
        // run.
        mm.LangChange = menu.AddComponent<Animator>();
        mm.CheckInput = Kit.Obj("CheckInput");
        mm.CheckInput.AddComponent<Animator>();
        mm.def_input = Kit.Live(Kit.Obj("def_input"));
        Kit.Live(Kit.Obj("EventSystem")).AddComponent<EventSystem>();
        Kit.Live(menu);
        // Index 1 selects the second language.
        mm.LangButton(1);
        Assert.Equal(("Загрузка", "Играть"), (keyed.text, label.GetComponent<Text>().text));
        // The choice is saved under "lang", and the input-check panel is shown.
        Assert.Equal((1, true), (FileBasedPrefs.GetInt("lang"), mm.CheckInput.activeSelf));
        NoErrors();
    }

    [Fact]
    public void SoundManager_SlidersReachMusicAndSfx_PreviewOnlyOnRelease_AndShowTheSavedVolumeAfterARelaunch()
    {
        OpenSettings();
        SoundManager sm = UnityEngine.Object.FindObjectOfType<SoundManager>();
        SFXController sc = SFXController.Instance;
        // Frames let the sound controllers start before the sliders move.
        Frames(5);
        // Clearing lastClip makes any later preview sound visible.
        sc.lastClip = null;
        // A held mouse button stands for an ongoing slider drag.
        Input.SetMouseButton(0, true);
        (sm.soundSlider.value, sm.musicSlider.value) = (0.3f, 0.8f);
        Frames(5);
        // The music slider feeds MusicController, the sound slider SFXController, and music volume
        // is saved under PlayerPrefs "music".
        Assert.Equal((0.8f, 0.3f, 0.8f), (MusicController.Instance.volume, sc.volume, PlayerPrefs.GetFloat("music")));
        // No preview sound plays while the button is held.
        Assert.Null(sc.lastClip);
        Input.SetMouseButton(0, false);
        sm.soundSlider.value = 0.4f;
        Frames(5);
        // After release a change plays the slider's own preview clip.
        Assert.Same(sm.sound, sc.lastClip);

        // The reopened screen shows the saved volumes, and the next nudge keeps the music's.
        Relaunch();
        OpenSettings();
        sm = UnityEngine.Object.FindObjectOfType<SoundManager>();
        Assert.Equal((0.4f, 0.8f), (sm.soundSlider.value, sm.musicSlider.value));
        sm.soundSlider.value = 0.5f;
        // Moving the sound slider must not touch the music volume.
        Assert.Equal(0.8f, MusicController.Instance.volume);
        NoErrors();
    }

    [Fact]
    public void UIMove_DragIsClampedAndSaved_RestoredScaledOnEnable_ResetGoesBackToDefault()
    {
        OpenSettings();
        UI_move ui = GameObject.Find("MovableAttackButton").GetComponent<UI_move>();
        RectTransform rt = ui.GetComponent<RectTransform>();
        Assert.Equal(new Vector3(1100, 150, 0), rt.position);
        ui.OnDrag(new PointerEventData(null) { position = new Vector2(50, 900) });
        // The drop point is clamped: x 50 rises to 100 and y 900 drops to 700.
        Assert.Equal(new Vector3(100, 700, 0), rt.position);
        Assert.Equal((100f, 700f), (PlayerPrefs.GetFloat("butt_attack_x"), PlayerPrefs.GetFloat("butt_attack_y")));

        // Saved in 1280x800 space and scaled by the chosen resolution.
        PlayerPrefs.SetInt("set_resX", 2560);
        PlayerPrefs.SetInt("set_resY", 1600);
        Click("ButtonCloseSettings");
        Click("ButtonSettings");
        // The saved (100, 700) returns with x doubled to 200, while y stays 700.
        Assert.Equal(new Vector3(200, 700, 0), rt.position);
        Click("ButtonResetLayout");
        // Reset writes the default position back into the saved keys.
        Assert.Equal((1100f, 150f), (PlayerPrefs.GetFloat("butt_attack_x"), PlayerPrefs.GetFloat("butt_attack_y")));
        NoErrors();
    }

    // A window smaller than the monitor: the dragged button comes back where it was left.
    [Fact]
    public void UIMove_ADragAtAChosenResolution_IsRestoredAtTheSameSpot()
    {
        // Half the reference size, so a save-and-restore round trip goes through scaling both
        // ways.
        PlayerPrefs.SetInt("set_resX", 640);
        PlayerPrefs.SetInt("set_resY", 400);
        OpenSettings();
        RectTransform rt = GameObject.Find("MovableAttackButton").GetComponent<RectTransform>();
        rt.GetComponent<UI_move>().OnDrag(new PointerEventData(null) { position = new Vector2(300, 200) });
        Click("ButtonCloseSettings");
        Click("ButtonSettings");
        // Scaling down to save and back up on restore must land on the same spot.
        Assert.Equal(new Vector3(300, 200, 0), rt.position);
        NoErrors();
    }

    [Fact]
    public void SettingsScreen_PausesInInputSettings_ShowsTheHintsOfTheInput_AndItsToggleSavesAutoTarget()
    {
        OpenSettings();
        // Opening settings switches the screen state and pauses time.
        Assert.Equal((GameManager.ScreenStates.INPUT_SETTINGS, 0f), (GameManager.Instance.screenState, Time.timeScale));
        Image pad = GameObject.Find("GamepadHint").GetComponent<Image>();
        Text keys = GameObject.Find("KeyboardHint").GetComponent<Text>();
        // With no input choice saved, the keyboard hint shows and the gamepad hint is hidden.
        Assert.Equal((false, true), (pad.enabled, keys.enabled));
        SettingsManager.Instance.main_autoTarget.OnPointerClick(new PointerEventData(null));
        // A click on the toggle both saves autoTarget and sets it on GameManager.
        Assert.Equal((1, true), (PlayerPrefs.GetInt("autoTarget"), GameManager.Instance.autoTarget));
        Click("ButtonCloseSettings");
        Assert.Equal((GameManager.ScreenStates.GAME, 1f), (GameManager.Instance.screenState, Time.timeScale));
        // Set while settings are closed, so the hints below show the setting is read when the
        // screen opens.
        PlayerPrefs.SetInt("input", 2);
        Click("ButtonSettings");
        Assert.Equal((true, false), (pad.enabled, keys.enabled));
        NoErrors();
    }

    [Fact]
    public void ControlTips_ShowTheTipsOfTheInputInUse_AndNoneInTheTutorial()
    {
        // Input 2 selects the gamepad tips.
        PlayerPrefs.SetInt("input", 2);
        GameObject settings = Kit.Obj("Settings");
        SettingsManager set = settings.AddComponent<SettingsManager>();
        set.inp_showTips = Kit.Ui<Toggle>("inp_showTips", settings.transform);
        Kit.Live(settings);
        GameObject pc = Kit.Live(Kit.Obj("tipPC")), pad = Kit.Live(Kit.Obj("tipPad"));
        ControlTips tips = Kit.Live(Kit.Obj("tips")).AddComponent<ControlTips>();
        (tips.tipsPC, tips.tipsGamepad) = (new[] { pc }, new[] { pad });
        EngineHost.RegisterScene("floor_crypt", () => Kit.Live(Kit.Obj("GameController")).AddComponent<GameManager>());
        EngineHost.RegisterScene("_tutorial_light", () => Kit.Live(Kit.Obj("GameController")).AddComponent<GameManager>());
        // DontDestroyOnLoad keeps these objects through both scene loads below.
        foreach (GameObject go in new[] { settings, pc, pad, tips.gameObject })
            UnityEngine.Object.DontDestroyOnLoad(go);
        SceneManager.LoadScene("floor_crypt");
        // Called by hand after each load so the tips follow the scene now active.
        tips.UpdateWithSettings();
        Assert.Equal((false, true), (pc.activeSelf, pad.activeSelf));
        SceneManager.LoadScene("_tutorial_light");
        tips.UpdateWithSettings();
        // In the tutorial even the gamepad tip is hidden.
        Assert.False(pad.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Leaderboard_TheRatingButtonOfAnEndlessEntryOpensItsBoard_WithNoScoresWhenSteamIsAbsent()
    {
        // These flags unlock the two endless entries on the world map.
        FileBasedPrefs.SetInt("catacombsEndless", 1);
        FileBasedPrefs.SetInt("prisonEndless", 1);
        Host.RegisterAll();
        SceneManager.LoadScene("world");
        Frames(2);
        // Reached through transform.Find because the board may be inactive, and GameObject.Find
        // skips inactive objects.
        GameObject board = UnityEngine.Object.FindObjectOfType<uMyGUI_PopupManager>().transform.Find("steam_leaderboard").gameObject;
        foreach (string entry in new[] { "Location_catacombsEndless", "Location_prisonEndless" })
        {
            // Hidden before each entry so each entry's button has to open it itself.
            board.SetActive(false);
            GameObject.Find(entry).GetComponent<Button>().onClick.Invoke();
            GameObject.Find("ButtonRating").GetComponent<Button>().onClick.Invoke();
            Frames(3);
            Assert.True(board.activeSelf, entry);
        }
        // No player rows were loaded.
        Assert.Equal(0, SteamLeaderboards.playerNumber);
        NoErrors();
    }

    // A click on the object, as the event system sends it to each of its pointer-click handlers.
    static void PointerClick(Component target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        // EventSystem.current is passed so handlers see the same event system as a real click.
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current) { button = button });
    }

    [Fact]
    public void TipOnSelect_TheHudsAndInventorysSlotsShowTheirTipInTheSavedLanguage_AndAClickTogglesIt()
    {
        PlayerTests.Enter();
        TipsManager tm = TipsManager.Instance;
        // Selecting a HUD quick slot shows its tip.
        EventSystem.current.SetSelectedGameObject(PlayerInputManager.Instance.usSlots[0].gameObject);
        Assert.Equal((true, "Quick slot"), (tm.tipBG.gameObject.activeSelf, tm.tip.text));
        // Tab opens the inventory, where equipSlots[0] is the head slot.
        Press(KeyCode.Tab);
        Image head = GameManager.Instance.Inventory.equipSlots[0];
        EventSystem.current.SetSelectedGameObject(head.gameObject);
        Assert.Equal((true, "Head"), (tm.tipBG.gameObject.activeSelf, tm.tip.text));
        // Clearing the selection hides the tip.
        EventSystem.current.SetSelectedGameObject(null);
        Assert.False(tm.tipBG.gameObject.activeSelf);
        // The language is read when the tip is shown, so this change applies on the next click.
        FileBasedPrefs.SetInt("lang", 1);
        PointerClick(head);
        Assert.Equal((true, "Голова"), (tm.tipBG.gameObject.activeSelf, tm.tip.text));
        // A second click on the same slot hides the tip again.
        PointerClick(head);
        Assert.False(tm.tipBG.gameObject.activeSelf);
        // Closing the inventory takes its tip away.
        PointerClick(head);
        Press(KeyCode.Tab);
        Assert.False(tm.tipBG.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PRUIController_Hide_UnpausesAndSavesThePrefs()
    {
        GameObject go = Kit.Obj("panel");
        PRUI_Controller panel = go.AddComponent<PRUI_Controller>();
        panel.saveOnClose = true;
        Kit.Live(go);
        Frames(1);
        // Zero time scale stands for the pause the panel is closing.
        Time.timeScale = 0;
        FileBasedPrefs.SetInt("gems", 7);
        panel.Hide();
        Assert.Equal((1f, false), (Time.timeScale, panel.show));
        // Relaunch reloads prefs from storage, so the 7 shows that Hide saved them.
        Relaunch();
        Assert.Equal(7, FileBasedPrefs.GetInt("gems"));
        NoErrors();
    }

    [Fact]
    public void RightClick_OnAnInventorySlotPutsItsItemOn_ALeftClickOnlyPicksIt()
    {
        // The first helmet goes on by itself, the spare one into the inventory.
        Character p = PlayerTests.Enter();
        p.AddItem(Prefabs.Helmet);
        p.AddItem(Prefabs.Helmet);
        Press(KeyCode.Tab);
        // Single asserts exactly one helmet is left in the inventory; the other went on the head.
        SO_Item spare = p.inventory.Single(i => i.Name == "Helmet");
        // Inventory slots match inventory indices.
        Image slot = GameManager.Instance.Inventory.slots[p.inventory.IndexOf(spare)];
        PointerClick(slot);
        // A left click only selects; the helmet stays in the inventory.
        Assert.NotSame(spare, p.Head);
        PointerClick(slot, PointerEventData.InputButton.Right);
        // A right click equips it and takes it out of the inventory.
        Assert.Same(spare, p.Head);
        Assert.DoesNotContain(spare, p.inventory);
        NoErrors();
    }

    [Fact]
    public void InEditorConsole_ShowsTheNewestLoggedLinesOnTop_AndItsButtonsSlideItBetweenSizes()
    {
        PlayerTests.Enter();
        InEditor_Console console = InEditor_Console.Instance;
        for (int i = 0; i < 12; i++)
        {
            console.DebugLine("line " + i);
            // A frame after each line lets the console lay it out.
            Frames(1);
        }
        Transform lines = console.consoleContainer;
        // The container keeps only maxConsoleLines entries.
        Assert.Equal(console.maxConsoleLines, lines.childCount);
        Assert.Equal(new[] { "line 11", "line 10" }, Enumerable.Range(0, 2).Select(i => lines.GetChild(i).GetComponent<Text>().text));
        Click("ConsoleUp");
        Click("ConsoleUp");
        // Twenty frames let the slide finish before the position is read.
        Frames(20);
        // After two clicks the console sits at y 580 and its up button is hidden.
        Assert.Equal((580f, false), (console.consoleRect.anchoredPosition.y, console.btn_changeState_up.activeSelf));
        NoErrors();
    }

    [Fact]
    public void ItemEffectContainer_TheCharacterSheetListsTheAltarsBlessing_InTheSavedLanguage()
    {
        Host.RegisterAll();
        UO_Altar altar = null;
        // Seeds are tried one by one until a catacombs floor is generated with an altar; `!altar`
        // uses Unity's object-to-bool test.
        for (int seed = 1; seed < 40 && !altar; seed++)
        {
            UnityEngine.Random.InitState(seed);
            SceneManager.LoadScene("floor_catacombs");
            Frames(10);
            altar = UnityEngine.Object.FindObjectOfType<UO_Altar>();
        }
        StepOnto(GameManager.Instance.Player_Mine().transform, altar.transform.position);
        // E uses the altar once the player stands on it, granting its blessing.
        Press(KeyCode.E);
        FileBasedPrefs.SetInt("lang", 1);
        // Tab opens the character sheet after the language was switched, so its row is filled in
        // that language.
        Press(KeyCode.Tab);
        ItemEffectContainer row = GameManager.Instance.StatsScreen.GetComponentInChildren<ItemEffectContainer>();
        Assert.Equal(("Благословение", "Больше урона"), (row.Title.text, row.Description.text));
        NoErrors();
    }
}
