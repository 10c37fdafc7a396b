/*
 * Drives the menu flow across the host's scenes by pressing named buttons and reading PlayerPrefs
 * and FileBasedPrefs back. It covers the main menu's first-start setup and old-save repair, a new
 * game's language and input choice, the tutorial buttons, the resume prompt with and without the
 * Ultimate flag, restoring a backup, the world map's locations, fees and floor buttons, and the
 * reload after the player dies. Open registers the host's scenes and lets one frame pass.
 * RunUntilScene waits for a named scene and returns whichever scene is active, so a load that
 * never happens fails as a wrong name. Resume tests save a floor, call Relaunch and only then open
 * the menu.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The menu flow through the host's scenes: first start and save repairs (J1), a new game (J2), the
// resume prompt (J3), a restored backup (J4), the world map's fee and floors (J6, J7), death (J8).
public class MenuFlowTests : GameTest
{
    /// <summary>
    /// Unlike the item tests, errors are only asserted empty and not printed.
    /// </summary>
    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    /// <summary>
    /// GameObject.Find returns only active objects, so the named button must be showing when it is
    /// clicked.
    /// </summary>
    static void Click(string name) => GameObject.Find(name).GetComponent<Button>().onClick.Invoke();

    static string RunUntilScene(string name)
    {
        // Waits at most 600 frames and stops as soon as the active scene has the wanted name.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != name; i++)
            Frames(1);
        return SceneManager.GetActiveScene().name;
    }

    static void Open(string scene)
    {
        Host.RegisterAll();
        SceneManager.LoadScene(scene);
        Frames(1);
    }

    [Fact]
    public void MainMenu_FirstStart_SetsUp_KeepsUltimateOff_AndRepairsAnOldSaveOnlyOnce()
    {
        // An old save: a dog in slot 0 and a lynx in slot 1 with their stats under the old keys, a GhostBoss past the cap, a base.
        foreach (var (key, value) in new[] { ("dog0", 1), ("dog_hp", 3), ("dog_dmg", 2), ("dog_spd", 3), ("lynx1", 1), ("lynx_hp", 4), ("lynx_dmg", 5), ("lynx_spd", 1),
            ("golem_hp", 9), ("golem_dmg", 8), ("GhostBoss", 20), ("bld_base", 1) })
            FileBasedPrefs.SetInt(key, value);
        PlayerPrefs.SetInt("curDeep", 9);
        Open("mainMenu");
        // First start writes Ultimate 0 and needSync 0 and resets curDeep from 9 to 1.
        Assert.Equal((0, 0, 1), (FileBasedPrefs.GetInt("Ultimate", -1), PlayerPrefs.GetInt("needSync", -1), PlayerPrefs.GetInt("curDeep")));
        Assert.Equal(Screen.currentResolution.width, PlayerPrefs.GetInt("defRes_X"));
        Assert.Single(Object.FindObjectsOfType<MusicController>());
        // Old unslotted pet keys move to slot-suffixed keys; the points match the old speed levels
        // refunded at the level-reached cost: 1 + 2 + 3 = 6 for the dog, 1 for the lynx.
        Assert.Equal((3, 2, 6), (FileBasedPrefs.GetInt("dog0_hp"), FileBasedPrefs.GetInt("dog0_dmg"), FileBasedPrefs.GetInt("curPoints0")));
        Assert.Equal((4, 5, 1), (FileBasedPrefs.GetInt("lynx1_hp"), FileBasedPrefs.GetInt("lynx1_dmg"), FileBasedPrefs.GetInt("curPoints1")));
        // GhostBoss is lowered from 20 to 5.
        Assert.Equal((5, 2), (FileBasedPrefs.GetInt("GhostBoss"), FileBasedPrefs.GetInt("bld_veterans")));
        // With a base built, the menu goes on to the base scene without a click.
        Assert.Equal("base", RunUntilScene("base"));

        // A second visit: the camera is kept, not made again, and the repairs do not run again.
        FileBasedPrefs.SetInt("GhostBoss", 20);
        FileBasedPrefs.SetInt("bld_veterans", 0);
        SceneManager.LoadScene("mainMenu");
        Frames(1);
        Assert.Single(Object.FindObjectsOfType<MusicController>());
        Assert.Equal((20, 0, 6), (FileBasedPrefs.GetInt("GhostBoss"), FileBasedPrefs.GetInt("bld_veterans"), FileBasedPrefs.GetInt("curPoints0")));
        NoErrors();
    }

    [Fact]
    public void NewGame_LanguageThenGamepad_WritesTheNewSave_AndLoadsTheTutorial()
    {
        Open("mainMenu");
        MainMenuManager mm = Object.FindObjectOfType<MainMenuManager>();
        // The language panel comes first; the input choice stays hidden until a language is
        // picked.
        Assert.True(mm.LangChange.GetBool("Show"));
        Assert.False(mm.CheckInput.activeSelf);
        Click("ButtonEnglish");
        // English is stored as lang 0, and Autosave is switched on.
        Assert.Equal((0, 1, true), (FileBasedPrefs.GetInt("lang", -1), FileBasedPrefs.GetInt("Autosave"), mm.CheckInput.activeSelf));
        Assert.Equal("Choose your input", GameObject.Find("InputTitle").GetComponent<Text>().text);
        Click("ButtonGamepad");
        // Gamepad is input 2, with auto-target and the direction arrow on.
        Assert.Equal((2, 1, 1), (PlayerPrefs.GetInt("input"), PlayerPrefs.GetInt("autoTarget"), PlayerPrefs.GetInt("dirArrow")));
        // The new save's starting values: buildings, the catacombs opened, 50 gems, invite -1 and
        // the tutorial check set.
        Assert.Equal(new[] { 1, 1, 1, 50, -1, 1 }, new[] { "bld_war", "bld_base", "catacombs", "gems", "invite", "tutorialCheck" }.Select(k => FileBasedPrefs.GetInt(k)));
        Assert.Equal(System.DateTime.Now.Year - 1, PlayerPrefs.GetInt("year"));
        Assert.Equal("_tutorial_light", RunUntilScene("_tutorial_light"));
        NoErrors();
    }

    [Theory]
    [InlineData("ButtonStartTutorial", "_tutorial_light")]
    [InlineData("ButtonSkipTutorial", "base")]
    public void TutorialButtons_StartOrSkipTheTutorial(string button, string scene)
    {
        // Endless is set first; starting the tutorial clears it, while skipping to the base leaves
        // it at 1.
        PlayerPrefs.SetInt("Endless", 1);
        Open("mainMenu");
        Click(button);
        Assert.Equal(scene, RunUntilScene(scene));
        Assert.Equal((1, scene == "base" ? 1 : 0), (FileBasedPrefs.GetInt("tutorialCheck"), PlayerPrefs.GetInt("Endless")));
        NoErrors();
    }

    [Fact]
    public void ResumePrompt_StaysClosedWithoutUltimate_TheRunIsResetAndTheBaseLoads()
    {
        FileBasedPrefs.SetInt("bld_base", 1);
        FileBasedPrefs.SetInt("NeedLoading", 1);
        FileBasedPrefs.SetString("loc", "floor_crypt");
        PlayerPrefs.SetInt("curDeep", 7);
        Open("mainMenu");
        // Without Ultimate, a pending floor does not bring up the prompt, and curDeep falls from 7
        // to 1 before the base loads.
        Assert.False(GameObject.Find("MainMenu").GetComponent<MainMenuManager>().LoadDungWarn.activeSelf);
        Assert.Equal((0, 1), (FileBasedPrefs.GetInt("Ultimate", -1), PlayerPrefs.GetInt("curDeep")));
        Assert.Equal("base", RunUntilScene("base"));
        NoErrors();
    }

    // The edition is the menu's own flag, which Start writes to the prefs.
    static MainMenuManager OpenUltimateMenu()
    {
        Host.RegisterAll();
        SceneManager.LoadScene("mainMenu");
        MainMenuManager mm = Object.FindObjectOfType<MainMenuManager>();
        // The flag is set before any frame passes, so Start already sees it.
        mm.ULTIMATE = true;
        Frames(1);
        return mm;
    }

    [Fact]
    public void ResumePrompt_InUltimate_DeclinedGoesToTheBase_AndIsNotAskedAgain()
    {
        FileBasedPrefs.SetInt("bld_base", 1);
        FileBasedPrefs.SetInt("NeedLoading", 1);
        FileBasedPrefs.SetString("loc", "floor_crypt");
        Assert.True(OpenUltimateMenu().LoadDungWarn.activeSelf);
        Click("ButtonDungCancel");
        Assert.Equal("base", RunUntilScene("base"));
        // Declining clears NeedLoading, so the next menu visit does not ask again.
        Assert.Equal(0, FileBasedPrefs.GetInt("NeedLoading", 0));

        Assert.False(OpenUltimateMenu().LoadDungWarn.activeSelf);
        Assert.Equal("base", RunUntilScene("base"));
        NoErrors();
    }

    [Fact]
    public void ResumePrompt_InUltimate_ConfirmedAfterARelaunch_RestoresTheFloorAndTheLivingPlayer()
    {
        Random.InitState(1);
        Open("floor_catacombs");
        Frames(10);
        Vector3 at = GameManager.Instance.Player_Mine().transform.position;
        // The floor is saved with the player's position recorded just before.
        Object.FindObjectOfType<DungeonSaving>().SaveFloor(false);
        FileBasedPrefs.SetInt("bld_base", 1);
        FileBasedPrefs.SetInt("NeedLoading", 1);
        FileBasedPrefs.SetString("loc", "floor_catacombs");
        Relaunch();
        Assert.True(OpenUltimateMenu().LoadDungWarn.activeSelf);
        Click("ButtonDungConfirm");
        Assert.Equal("floor_catacombs", RunUntilScene("floor_catacombs"));
        Frames(30);
        Character player = GameManager.Instance.Player_Mine();
        // After confirming, the floor returns with the player at the saved position, alive and at
        // full HP.
        Assert.Equal(at, player.transform.position);
        Assert.True(player.alive);
        Assert.Equal(player.HP_max, player.HP_cur);
        NoErrors();
    }

    [Fact]
    public void ResumePrompt_InUltimate_IntoABossLair_ItsWayBackLeadsToTheSavedFloor()
    {
        // With the boss lair opened, the floor's move-to-location object leads into the lair on
        // seed 7.
        FileBasedPrefs.SetInt("catacombsBoss", 1);
        Random.InitState(7);
        Open("floor_catacombs");
        Frames(10);
        Transform player = GameManager.Instance.Player_Mine().transform;
        StepOnto(player, Object.FindObjectOfType<UO_Move_to_Location>().transform.position);
        GameManager.Instance.UseButton.onClick.Invoke();
        Assert.Equal("floor_catacombsBoss", RunUntilScene("floor_catacombsBoss"));
        FileBasedPrefs.SetInt("bld_base", 1);
        Relaunch();
        Assert.True(OpenUltimateMenu().LoadDungWarn.activeSelf);
        Click("ButtonDungConfirm");
        Assert.Equal("floor_catacombsBoss", RunUntilScene("floor_catacombsBoss"));
        Frames(30);
        player = GameManager.Instance.Player_Mine().transform;
        // The restored lair's own exit leads back to the saved catacombs floor.
        StepOnto(player, Object.FindObjectOfType<UO_Move_to_Location>().transform.position);
        GameManager.Instance.UseButton.onClick.Invoke();
        Assert.Equal("floor_catacombs", RunUntilScene("floor_catacombs"));
        Frames(30);
        NoErrors();
    }

    [Fact]
    public void LoadWarning_RestoresTheBackedUpSave_AndReloadsTheMenu()
    {
        var backup = new SavingDataClass();
        backup.fileBasedPrefs.Add(new SavingDataClass.Entry { key = "money", type = "int", value = "1234" });
        backup.fileBasedPrefs.Add(new SavingDataClass.Entry { key = "playerName", type = "string", value = "Old Hero" });
        backup.playerPrefs.Add(new SavingDataClass.Entry { key = "music", type = "float", value = "0.25" });
        // The backup holds two file prefs and one player pref, written as JSON at the backup path.
        File.WriteAllText(SavingData.BackupPath, JsonUtility.ToJson(backup));
        Open("mainMenu");
        MainMenuManager first = Object.FindObjectOfType<MainMenuManager>();
        Click("ButtonLoad");
        Assert.True(first.LoadWarning.activeSelf);
        Click("ButtonLoadConfirm");
        // Confirming disables every button in the warning and writes the backup's values at once,
        // before the reload.
        Assert.All(first.LoadWarning.GetComponentsInChildren<Button>(), b => Assert.False(b.interactable));
        Assert.Equal((1234, "Old Hero", 0.25f), (FileBasedPrefs.GetInt("money"), FileBasedPrefs.GetString("playerName", ""), PlayerPrefs.GetFloat("music")));
        Frames(60);
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // shows the old menu was replaced.
        Assert.True(first == null);
        Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<MainMenuManager>());
        NoErrors();
    }

    [Fact]
    public void WorldMap_ShowsTheOpenedLocations_AFeeOf500OrMoreAsksFirst_ThenChargesItAndEntersThePalace()
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        FileBasedPrefs.SetInt("altarOfLight", 1);
        FileBasedPrefs.SetInt("money", 4000);
        Open("world");
        // The prison was not opened, so no button exists for it.
        Assert.Null(GameObject.Find("Location_prison"));
        Click("Location_altarOfLight");
        Click("ButtonNext");
        WorldManager wm = Object.FindObjectOfType<WorldManager>();
        Assert.Equal("Altar of Light", wm.locationTitle.text);
        Assert.StartsWith("-35% ", wm.locationPrice.text);
        // Starting the altar asks first, and no money is taken before Continue is pressed.
        Assert.True(wm.WarningGo.activeSelf);
        Assert.Equal(4000, FileBasedPrefs.GetInt("money"));
        Click("ButtonContinue");
        // Worked: 4000 - 2600 = 1400 charged; CurLocation stores the location's index.
        Assert.Equal((2600, wm.locationIndex), (FileBasedPrefs.GetInt("money"), FileBasedPrefs.GetInt("CurLocation", -1)));
        Assert.Equal(("floor_altarOfLight", "floor_altarOfLight"), (FileBasedPrefs.GetString("locationStringBckp", ""), FileBasedPrefs.GetString("loc", "")));
        Assert.Equal("floor_altarOfLight", RunUntilScene("floor_altarOfLight"));
        Frames(5);
        Assert.Equal(Locations.altarOfLight, GameManager.Instance.location);
        Assert.NotNull(GameManager.Instance.Player_Mine());
        NoErrors();
    }

    // A gamepad's selection scrolls the map to the location (as the location button's select event calls
    // GamepadSelectLocation), then the scroll ends: the player's own scrolling is kept, also after a location
    // whose place lies past the bar's end.
    [Fact]
    public void WorldMap_AGamepadSelectionScrollsToTheLocation_ThenLeavesTheBarToThePlayer()
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        Open("world");
        WorldManager wm = Object.FindObjectOfType<WorldManager>();
        foreach ((float place, float reached) in new[] { (4f, 0.4f), (12f, 1f) })
        {
            // Each round starts from the top of the bar; place 4 scrolls to 0.4, place 12 stops at
            // 1.
            wm.VerticalMap.value = 0f;
            wm.GamepadSelectLocation(place);
            Frames(150);
            Assert.Equal(reached, wm.VerticalMap.value, 0.01f);
            // A value set by hand after the scroll must survive five more frames.
            wm.VerticalMap.value = 0.7f;
            Frames(5);
            Assert.Equal(0.7f, wm.VerticalMap.value);
        }
        NoErrors();
    }

    [Fact]
    public void WorldMap_DeepFloorButtonsStayLockedWithoutUltimate_EvenWithAHighEndlessRecord()
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        // An endless record of 60 unlocks nothing without Ultimate: each deep-floor button is
        // greyed and ends with the upsell line.
        FileBasedPrefs.SetInt("cryptEndless", 60);
        Open("world");
        Click("Location_cryptEndless");
        string upsell = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
        foreach (string name in new[] { "Floor5", "Floor10", "Floor25", "Floor50" })
        {
            Button b = GameObject.Find(name).GetComponent<Button>();
            Assert.False(b.interactable);
            Assert.StartsWith("<color=Grey>", b.GetComponentInChildren<Text>().text);
            Assert.EndsWith("\n" + upsell, b.GetComponentInChildren<Text>().text);
        }
        NoErrors();
    }

    // Ultimate restarts from the floor its run began at (charged by ButContinue); otherwise floor 1, charged again.
    [Theory]
    [InlineData(0, 0, 1)]
    [InlineData(1, 3, 3)]
    public void PlayersDeath_ReloadsTheDungeonThroughTheWorldMap_ChargingTheFeeAgain(int ultimate, int oldCurDeep, int deep)
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        FileBasedPrefs.SetInt("money", 1000);
        FileBasedPrefs.SetInt("CurLocation", 0);
        FileBasedPrefs.SetInt("Ultimate", ultimate);
        PlayerPrefs.SetInt("oldCurDeep", oldCurDeep);
        Open("floor_catacombs");
        for (int i = 0; i < 300 && GameManager.Instance.Player_Mine() == null; i++)
            Frames(1);
        // curDeep and newDungeon are set after the floor has started, as a run in progress would
        // have them.
        PlayerPrefs.SetInt("curDeep", 4);
        PlayerPrefs.SetInt("newDungeon", 1);
        // Hits until it dies: the player's last-chance rolls may spare it a few times.
        Character player = GameManager.Instance.Player_Mine();
        // Up to 30 hits of a million damage that ignore defence, stopping once the player object
        // is gone.
        for (int i = 0; i < 30 && player; i++)
        {
            player.SetDamage(1e6f, ignoreDefence: true);
            Frames(10);
        }
        Assert.Equal(1, PlayerPrefs.GetInt("reloadDung"));
        Assert.Equal("world", RunUntilScene("world"));
        Assert.Equal(0, PlayerPrefs.GetInt("newDungeon", -1));
        Assert.Equal("floor_catacombs", RunUntilScene("floor_catacombs"));
        Frames(1);
        // Worked: without Ultimate the reload starts at floor 1; with it, at oldCurDeep 3. Either
        // way the fee is charged again: 1000 - 150 = 850.
        Assert.Equal((0, deep, deep, 850), (PlayerPrefs.GetInt("reloadDung"), PlayerPrefs.GetInt("curDeep"), GameManager.Instance.curDungLvl, FileBasedPrefs.GetInt("money")));
        NoErrors();
    }

    [Fact]
    public void EndlessEntries_AreNeverCharged_NeitherFromTheMapNorOnADeathReload()
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        FileBasedPrefs.SetInt("cryptEndless", 1);
        FileBasedPrefs.SetInt("money", 5000);
        Open("world");
        Click("Location_cryptEndless");
        Click("ButtonNext");
        Assert.False(Object.FindObjectOfType<WorldManager>().WarningGo.activeSelf);
        // An endless entry shows no warning, keeps all 5000, sets Endless and stores CurLocation
        // 1.
        Assert.Equal((5000, 1, 1), (FileBasedPrefs.GetInt("money"), PlayerPrefs.GetInt("Endless"), FileBasedPrefs.GetInt("CurLocation")));
        Assert.Equal("floor_crypt", RunUntilScene("floor_crypt"));

        // A death reload with Endless cleared: the world map sets Endless back to 1, still without
        // charging.
        PlayerPrefs.SetInt("reloadDung", 1);
        PlayerPrefs.SetInt("Endless", 0);
        SceneManager.LoadScene("world");
        Assert.Equal((5000, 1), (FileBasedPrefs.GetInt("money"), PlayerPrefs.GetInt("Endless")));
        Assert.Equal("floor_crypt", RunUntilScene("floor_crypt"));
        NoErrors();
    }

    [Fact]
    public void StartButton_ASecondPressWhileTheFloorLoadsChargesNothing()
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        FileBasedPrefs.SetInt("money", 1000);
        Open("world");
        Button next = GameObject.Find("ButtonNext").GetComponent<Button>();
        var press = new UnityEngine.EventSystems.PointerEventData(null);
        // Two presses one frame apart charge the 150 fee once: 1000 becomes 850.
        next.OnPointerClick(press);
        Frames(1);
        next.OnPointerClick(press);
        Assert.Equal(850, FileBasedPrefs.GetInt("money"));
        Assert.Equal("floor_catacombs", RunUntilScene("floor_catacombs"));
        NoErrors();
    }
}
