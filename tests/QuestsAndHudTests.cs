/*
 * Drives the game in-process by loading scenes, pressing simulated keys and mouse buttons and
 * invoking UI buttons, then checks the state that dialogue, the tutorial level, help signs, daily
 * and main quests, the map bar and the HUD leave behind. Each fact loads a scene, advances it with
 * Frames, and reads results from singletons such as DialogueSystem.Instance, GameManager.Instance
 * and Help.Instance, and from FileBasedPrefs or PlayerPrefs keys. Answer and Node build dialogue
 * graphs from ScriptableObjects, and TalkToTrader fits one onto the shop trader and opens it.
 * LoadRoom calls Host.RegisterAll before loading. OpenBaseQuests does not, so the facts that use
 * it call it first. Most facts end with NoErrors, which fails if EngineHost collected any error
 * during the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Records the events dialogue answers send to it.
public class DialogueListener : MonoBehaviour
{
    /// <summary>
    /// Filled in call order. TalkToTrader's first answer targets an object named "Gate" with the
    /// event "GateOpened", and the first dialogue fact expects exactly one entry after that answer
    /// is chosen.
    /// </summary>
    public List<string> heard = new List<string>();
    /// <summary>
    /// Nothing here calls this directly. The answer names the event only by the string
    /// "GateOpened", so this method must keep that exact name.
    /// </summary>
    void GateOpened() => heard.Add("GateOpened");
}

// Dialogue (J33), daily and main quests (J34, J35), the tutorial level (J36), help signs (J37),
// the map bar (J48) and the HUD (J49).
public class QuestsAndHudTests : GameTest
{
    /// <summary>
    /// Checked at the end of a fact so that an error logged during any earlier frame fails it, not
    /// just one raised by an assertion.
    /// </summary>
    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    /// <summary>
    /// Looked up on every access, so after a scene load it returns that scene's player. The death
    /// fact copies it into a local so the loop can watch that same object.
    /// </summary>
    static Character Player => GameManager.Instance.Player_Mine();

    // The shop room (player at 7,5.5) with nothing else running.
    static void LoadRoom()
    {
        // Registration comes before the load. The five frames let the scene's objects start before
        // the fact inspects them.
        Host.RegisterAll();
        SceneManager.LoadScene("_shop");
        Frames(5);
    }

    /// <summary>
    /// The empty-string and zero defaults leave the answer with no condition, no variable to set
    /// and no event target. For example, setVar "gateAsked" with setValue 1 makes FileBasedPrefs
    /// "gateAsked" read 1 once the answer is picked.
    /// </summary>
    static DialogueAnswerNode Answer(string en, DialogueNode next = null, string setVar = "", int setValue = 0, string ifVar = "", int ifValue = 0, string target = "", string evt = "")
    {
        DialogueAnswerNode a = ScriptableObject.CreateInstance<DialogueAnswerNode>();
        a.answerEN = en;
        // Both languages get the same text, so assertions on the shown text hold whichever
        // language is active.
        a.answerRU = en;
        a.nextNode = next;
        a.targetObjectName = target;
        a.targetObjectEvent = evt;
        // The condition the answer needs in order to be listed. With ifVar "hasGateKey" and
        // ifValue 1 and that key never set, the answer is left out of the list.
        a.condition = new SerializedVarialbe { variable = ifVar, value = ifValue };
        a.value = new SerializedVarialbe { variable = setVar, value = setValue };
        return a;
    }

    /// <summary>
    /// With no answers passed, params gives an empty list, which is how the greeting-only node is
    /// built.
    /// </summary>
    static DialogueNode Node(string en, params DialogueAnswerNode[] answers)
    {
        DialogueNode n = ScriptableObject.CreateInstance<DialogueNode>();
        n.dialogueEN = n.dialogueRU = en;
        n.answersList = answers.ToList();
        // Given a default SerializedVarialbe instead of being left unset.
        n.condition = new SerializedVarialbe();
        return n;
    }

    // The shop room's trader given a talk trigger and a three-answer dialogue; the player walks in and presses E.
    static (NPC trader, DialogueListener listener) TalkToTrader()
    {
        LoadRoom();
        // Named "Gate" to match the targetObjectName of the first answer, so the answer's event
        // reaches this listener.
        DialogueListener listener = new GameObject("Gate").AddComponent<DialogueListener>();
        // Takes the first NPC the scene returns. In the shop room this is the trader whose shop
        // part is switched off below.
        NPC trader = UnityEngine.Object.FindObjectOfType<NPC>();
        trader.creatureID = "Trader";
        trader.Dialogue = "Trader";
        DialogueNode bye = Node("Safe travels.", Answer("Bye."));
        trader.Nodes = new[] { Node("Want the gate open?",
            Answer("Open it.", bye, setVar: "gateAsked", setValue: 1, target: "Gate", evt: "GateOpened"),
            Answer("I have the key.", ifVar: "hasGateKey", ifValue: 1),
            Answer("Later.")) };
        // The talk trigger sits at the trader's own origin. Kit.Live is called only after all
        // three components are added.
        GameObject talk = Kit.Obj("Talk", trader.transform);
        talk.transform.localPosition = Vector3.zero;
        talk.AddComponent<CircleCollider2D>().isTrigger = true;
        talk.AddComponent<UO_Dialogue>();
        talk.AddComponent<UsableObject>();
        Kit.Live(talk);
        // This trader only talks.
        trader.GetComponentInChildren<UO_Shop>().gameObject.SetActive(false);
        // Stands the player half a unit below the trader, within reach of the talk trigger, before
        // E opens the dialogue.
        WalkTo(Player.transform, trader.transform.position + new Vector3(0, -0.5f, 0));
        Press(KeyCode.E);
        return (trader, listener);
    }

    [Fact]
    public void Dialogue_AnswerSetsFlagSendsEventAndMovesOn_WalkingAwayCloses()
    {
        var (trader, listener) = TalkToTrader();
        DialogueSystem ds = DialogueSystem.Instance;
        Assert.True(ds.show);
        Assert.Equal("Want the gate open?", ds.NPC_Text.text);
        // The keyed answer's condition fails: only two answers, numbered as the keys that press them.
        Assert.Equal(new[] { "1. Open it.", "2. Later." }, ds.AnswersContainer.GetComponentsInChildren<DialogueButton>().Select(b => b.answerText.text));

        // One key press applies all three effects of the answer: the saved variable, the event,
        // and the switch to the next node.
        Press(KeyCode.Alpha1);
        Assert.Equal(1, FileBasedPrefs.GetInt("gateAsked", 0));
        Assert.Equal(new[] { "GateOpened" }, listener.heard);
        Assert.Equal("Safe travels.", ds.NPC_Text.text);
        // The bye node still has an answer, so the dialogue stays open.
        Assert.True(ds.show);

        // Walking out of the talk trigger closes it.
        Input.SetKey(KeyCode.S, true);
        // Holds S for at most 100 frames and stops as soon as the dialogue closes. The key is
        // released before asserting so it does not stay held.
        for (int i = 0; i < 100 && ds.show; i++)
            Frames(1);
        Input.SetKey(KeyCode.S, false);
        Assert.False(ds.show);
        // The distance check shows that the dialogue closed because the player actually left the
        // trader.
        Assert.True((Player.transform.position - trader.transform.position).magnitude > 0.7f);
        NoErrors();
    }

    [Fact]
    public void Dialogue_AGreetingWithNoAnswers_LeavesItClosed()
    {
        var (trader, _) = TalkToTrader();
        DialogueSystem ds = DialogueSystem.Instance;
        // "Later." is the second listed answer and has no next node, so choosing it closes the
        // dialogue.
        Press(KeyCode.Alpha2);
        Assert.False(ds.show);
        // Replaces the graph with one node that has no answers, and that node must not open the
        // dialogue.
        trader.Nodes = new[] { Node("Welcome, traveller.") };
        StepOnto(Player.transform, Player.transform.position);
        Press(KeyCode.E);
        Assert.False(ds.show);
        // The camera's dialogue offset must stay off when no dialogue shows.
        Assert.False(Camera.main.GetComponent<CameraController>().dialogueOffset);
        NoErrors();
    }

    [Fact]
    public void DialogueNode_SavedUnderItsEnglishText_StaysInItsFolder()
    {
        // Kept so the finally block can restore the variable for the facts that run after this
        // one.
        string repo = Environment.GetEnvironmentVariable("GAME_REPO_DIR");
        // Points Save at the fact's data folder, which is why the DialoguesData folder is created
        // beneath it first.
        Environment.SetEnvironmentVariable("GAME_REPO_DIR", dataDir);
        try
        {
            string dir = Directory.CreateDirectory(Path.Combine(dataDir, "Assets", "Resources", "DialoguesData")).FullName;
            // The English text contains a slash. GetFiles without a search option looks only in
            // this folder, so a file placed in a subfolder named after the slash would leave this
            // count at zero.
            DialogueNode.Save(Node("Open it?/Later", Answer("Bye.")));
            Assert.Single(Directory.GetFiles(dir, "*.xml"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_REPO_DIR", repo);
        }
    }

    [Fact]
    public void Dialogue_OnAGamepadTheFirstAnswerIsHighlighted_AndConfirmTakesIt()
    {
        // Stored before TalkToTrader so the dialogue is built under input mode 2.
        PlayerPrefs.SetInt("input", 2);
        TalkToTrader();
        DialogueButton[] answers = DialogueSystem.Instance.AnswersContainer.GetComponentsInChildren<DialogueButton>();
        // Two answers are listed. The first starts white and the other grey, marking which one is
        // selected.
        Assert.Equal(new[] { Color.white, Color.grey }, answers.Select(b => b.GetComponent<Image>().color));
        // Here E takes the selected answer, so "Open it." runs and gateAsked becomes 1.
        Press(KeyCode.E);
        Assert.Equal(1, FileBasedPrefs.GetInt("gateAsked", 0));
        NoErrors();
    }

    // Steps into the mentor's range, presses E to talk and 1 to answer.
    static void TalkAndAnswer(NPC mentor)
    {
        // Half a unit left of the mentor. The assertion after E makes a failed walk show up here
        // instead of at a later state check.
        WalkTo(Player.transform, mentor.transform.position + new Vector3(-0.5f, 0, 0));
        Press(KeyCode.E);
        Assert.True(DialogueSystem.Instance.show);
        Press(KeyCode.Alpha1);
    }

    [Fact]
    public void Tutorial_StepsAdvanceFromTheGreetingToTheRats()
    {
        Host.RegisterAll();
        SceneManager.LoadScene("_tutorial_light");
        Frames(5);
        var lm = UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>();
        Assert.Equal(LocationManager_TutorialLight.States.Initialize, lm.state);
        // A move speed of zero keeps the player in place until the greeting is over.
        Assert.Equal(0, Player.ctrl.speed_move);

        // Three pages of the mentor's greeting, each closed with E; then the player may walk.
        for (int i = 0; i < 3; i++) { Press(KeyCode.E); Frames(12); }
        Assert.Equal(LocationManager_TutorialLight.States.MoveToMe, lm.state);
        TalkAndAnswer(lm.Mentor);
        Assert.Equal(LocationManager_TutorialLight.States.FightLightStrike, lm.state);

        // Up to the dummy, aim at it and quick-attack (LMB) until it has lost 9 HP.
        WalkTo(Player.transform, lm.Dummy.transform.position + new Vector3(0, -0.9f, 0));
        // At most 20 rounds, ending early once the state leaves FightLightStrike. Each round aims,
        // clicks for one frame, then waits 30 frames.
        for (int i = 0; i < 20 && lm.state == LocationManager_TutorialLight.States.FightLightStrike; i++)
        {
            // The aim is recomputed every round from the main camera's current view of the dummy.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(lm.Dummy.transform.position));
            Frames(2);
            Input.SetMouseButton(0, true);
            Frames(1);
            Input.SetMouseButton(0, false);
            Frames(30);
        }
        Assert.Equal(LocationManager_TutorialLight.States.ReturnAfterLightStrike, lm.state);
        // The state change must come with at least 9 HP lost from the dummy's maximum.
        Assert.True(lm.Dummy.HP_cur <= lm.Dummy.HP_max - 9);

        // Back to the mentor: he drops the axe, and the player walks onto it.
        TalkAndAnswer(lm.Mentor);
        Assert.Equal(LocationManager_TutorialLight.States.GiveAxe, lm.state);
        Assert.True(lm.AxeDrop.activeSelf);
        // Thirty frames pass after the drop appears before the player walks onto it.
        Frames(30);
        WalkTo(Player.transform, lm.AxeDrop.transform.position);
        Assert.Equal(LocationManager_TutorialLight.States.EquipAxeShowInventory, lm.state);

        // The inventory (Tab) opens with the axe in slot 0 selected; equipping it ends the lesson.
        Press(KeyCode.Tab);
        // Opening the inventory is itself a tutorial step.
        Assert.Equal(LocationManager_TutorialLight.States.EquipAxeEquip, lm.state);
        GameObject.Find("ButtonEquip").GetComponent<Button>().onClick.Invoke();
        Frames(2);
        Assert.Equal("Axe", Player.Weapon.Name);
        Assert.Equal(LocationManager_TutorialLight.States.KillMobs, lm.state);
        // Equipping ends the inventory screen as well as the lesson, returning to the GAME screen
        // state.
        Assert.Equal(GameManager.ScreenStates.GAME, GameManager.Instance.screenState);

        // The mentor sends the player at the rats; the door opens and their deaths end the step.
        Assert.True(DialogueSystem.Instance.show);
        Press(KeyCode.Alpha1);
        Assert.Equal(LocationManager_TutorialLight.States.KillThisRats, lm.state);
        Assert.True(lm.door.Opened.activeSelf);
        // Iterates over a copy, so the loop is not disturbed if a death changes lm.Rats.
        foreach (GameObject rat in lm.Rats.ToList())
            rat.GetComponent<Mob>().SetDamage(1000f);
        Frames(5);
        Assert.Equal(LocationManager_TutorialLight.States.KillRatsDONE, lm.state);
        // After the rats die, the mentor's dialogue has moved on to index 5.
        Assert.Equal(5, lm.Mentor.dialogueIndex);
    }

    static void CloseHelp()
    {
        // Ten frames follow the click so the box is gone and time has resumed before the next
        // step.
        GameObject.Find("HelpClose").GetComponent<Button>().onClick.Invoke();
        Frames(10);
    }

    [Fact]
    public void HelpSigns_ShowLocalizedTextPaused_TipsInOrder_TutorialPagesShownOnce()
    {
        // The tutorial's first sign, read after the mentor's greeting: the help box pauses the game until it is closed.
        Host.RegisterAll();
        SceneManager.LoadScene("_tutorial_light");
        Frames(5);
        // The same three E presses as in the tutorial fact get past the mentor's greeting.
        for (int i = 0; i < 3; i++) { Press(KeyCode.E); Frames(12); }
        WalkTo(Player.transform, GameObject.Find("SignMove").transform.position);
        Press(KeyCode.E);
        Help help = Help.Instance;
        Assert.True(help.TextBox.activeInHierarchy);
        Assert.Equal("Move with W, A, S, D or the left stick.", help.text.text);
        // Time stops while the help box is open, and it must return to 1 after closing.
        Assert.Equal(0f, Time.timeScale);
        CloseHelp();
        Assert.False(help.TextBox.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // The sign without an id shows the next tip in order; the other shows its own text.
        WalkTo(Player.transform, GameObject.Find("SignTips").transform.position);
        // Uses the on-screen use button instead of E, so both ways of reading a sign are
        // exercised.
        GameManager.Instance.UseButton.onClick.Invoke();
        Assert.Equal("Hold Shift to run.", help.text.text);
        // The tip index is kept in PlayerPrefs, not FileBasedPrefs, and moves from 0 to 1 after
        // the first tip.
        Assert.Equal(1, PlayerPrefs.GetInt("tutIndx", 0));
        CloseHelp();
        WalkTo(Player.transform, GameObject.Find("SignNote").transform.position);
        Press(KeyCode.E);
        Assert.Equal("The stairs down wait past the last door.", help.text.text);
        CloseHelp();

        // The one-time pop-up: the hint button shows it paused, taps turn its pages and close it; it never shows again.
        TutorialManager tm = UnityEngine.Object.FindObjectOfType<TutorialManager>();
        // The pop-up is the parent of the text object, and a Button on it turns the pages.
        GameObject popup = tm.tutorialTextObj.transform.parent.gameObject;
        Button hint = GameObject.Find("TutorialButton").GetComponent<Button>();
        hint.onClick.Invoke();
        Frames(1);
        Assert.True(popup.activeSelf);
        Assert.Equal("Left click for a fast attack.", tm.tutorialTextObj.text);
        Assert.Equal(0f, Time.timeScale);
        // Each click on the pop-up shows the next page. A click on the last page closes it.
        popup.GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.Equal("Right click for a strong attack.", tm.tutorialTextObj.text);
        popup.GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.False(popup.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Closing the pop-up records attack as 1, and with that set the hint button shows nothing
        // and leaves time running.
        Assert.Equal(1, FileBasedPrefs.GetInt("attack", 0));
        hint.onClick.Invoke();
        Frames(1);
        Assert.False(popup.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    // The base scene with its daily-quest panel opened by its button.
    static BaseManager OpenBaseQuests()
    {
        SceneManager.LoadScene("base");
        Frames(3);
        // One frame after the click lets the panel fill its rows.
        GameObject.Find("ButtonDailyQuests").GetComponent<Button>().onClick.Invoke();
        Frames(1);
        return BaseManager.Instance;
    }

    /// <summary>
    /// Passing true also collects rows on inactive objects, so hidden rows are counted too.
    /// </summary>
    static QuestBaseMenuButton[] Rows(BaseManager bm) => bm.questsListRoot.GetComponentsInChildren<QuestBaseMenuButton>(true);

    [Fact]
    public void DailyQuest_GeneratedAdvancedAndClaimedForGems()
    {
        Host.RegisterAll();
        BaseManager bm = OpenBaseQuests();
        // Today's quest ids are joined with '*'. RemoveEmptyEntries drops the empty pieces left by
        // a separator at either end, so three ids give a length of 3.
        string[] today = FileBasedPrefs.GetString("radiantToday", "").Split('*', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(3, today.Length);
        Assert.Equal(3, Rows(bm).Length);
        Quest q = UnityEngine.Object.FindObjectOfType<QuestManager>().GetRadiantQuestsList()[0];
        // The generated target falls between 3 and 26 and the reward between 5 and 50.
        Assert.InRange(q.conditionValue, 3, 26);
        Assert.InRange(q.rewardValue, 5, 50);
        Assert.False(Rows(bm)[0].getRewardButton.activeSelf);

        // In the dungeon the journal loads today's quests; reaching the target completes it once.
        SceneManager.LoadScene("_shop");
        Frames(5);
        int xp = (int)Player.xp_cur + Player.lvl * 1000;
        QuestManager qm = UnityEngine.Object.FindObjectOfType<QuestManager>();
        // Sends the full target count in one call, which marks the quest ready and counts one
        // completion for today.
        qm.SendCondition(q.QType, q.conditionString, q.conditionValue);
        Assert.True(UnityEngine.Object.FindObjectOfType<QuestList>().questsRadiant.First(r => r.questID == q.questID).IsReady);
        Assert.Equal(1, FileBasedPrefs.GetInt("todayCompleted", 0));
        Assert.True(GameManager.Instance.MessagePanel.activeSelf);

        // Back in the base the row offers the reward; the flying gems are credited as they land.
        bm = OpenBaseQuests();
        // The row is found by matching its description to the quest's DescriptionID.
        QuestBaseMenuButton row = Rows(bm).First(r => r.questDescription.text == q.DescriptionID());
        Assert.True(row.getRewardButton.activeSelf);
        row.getRewardButton.GetComponent<Button>().onClick.Invoke();
        // Sixty frames let the flying gems land, and the gem count is credited as they do.
        Frames(60);
        Assert.Equal(q.rewardValue, FileBasedPrefs.GetInt("gems", 0));
        Assert.Equal(q.rewardValue.ToString(), bm.gemsText.text);
        Assert.DoesNotContain(q.questID, FileBasedPrefs.GetString("radiantToday", "").Split('*'));
        // Claiming removes the quest's id from today's list and drops its row. For example, three
        // ids with one claimed leaves two rows.
        Assert.Equal(today.Count(id => id != q.questID), Rows(bm).Length);
        NoErrors();
    }

    static Quest MainQuest(string id)
    {
        // A quest with id, target name "Rat" and count 2. InitBaseDescr is called before the quest
        // is used.
        Quest q = Dungeon.MainQuest(id, "Rat", 2);
        q.InitBaseDescr();
        return q;
    }

    [Fact]
    public void MainQuest_AddedFollowedWithItsGoal_AndMarkedReadyWhenDone()
    {
        LoadRoom();
        QuestList ql = UnityEngine.Object.FindObjectOfType<QuestList>();
        QuestManagerUI ui = UnityEngine.Object.FindObjectOfType<QuestManagerUI>();
        // The scene's quest button sends the second main quest of the list.
        GameObject.Find("ButtonTakeQuest").GetComponent<Button>().onClick.Invoke();
        Quest q = Assert.Single(ql.questsMain);
        Assert.Equal("mainQuest_rats", q.questID);
        // Taking the quest stores 1 under its own id.
        Assert.Equal(1, FileBasedPrefs.GetInt("mainQuest_rats", 0));
        Assert.Equal("New quest: \"Rats in the cellar\"", GameManager.Instance.MessageText.text);
        // One frame lets the journal row for the new quest appear.
        Frames(1);

        // Its journal row is picked by a click; Follow puts it in the first followed line.
        QuestButton row = Assert.Single(ui.MainQuestsContainer.GetComponentsInChildren<QuestButton>());
        row.GetComponent<Button>().onClick.Invoke();
        Assert.Same(q, ui.selected);
        Assert.True(ui.FollowButton.activeSelf);
        Text follow = ui.FollowButton.GetComponentInChildren<Text>(true);
        Assert.Equal("Follow", follow.text);
        ui.FollowButton.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Unfollow", follow.text);
        // Following stores the quest id under questInList0, the first followed line.
        Assert.Equal("mainQuest_rats", FileBasedPrefs.GetString("questInList0", ""));
        Text line = GameObject.Find("Followed0").GetComponentInChildren<Text>(true);
        // The ready mark is the first child of the first child of Followed0.
        GameObject ready = GameObject.Find("Followed0").transform.GetChild(0).GetChild(0).gameObject;
        Assert.True(line.gameObject.activeInHierarchy);
        Assert.Equal("Kill 2 monster(s): \"Rat\" (0/2)", line.text);
        Assert.False(ready.activeSelf);

        // Two rats die on the floor: the followed line counts them and shows the ready mark.
        for (int i = 0; i < 2; i++)
        {
            // Each mob is placed three units right of the player and registered through AddMob
            // before it is killed, so its death counts toward the quest.
            GameObject rat = UnityEngine.Object.Instantiate(Prefabs.Mobs[1], Player.transform.position + new Vector3(3, 0, 0), Quaternion.identity);
            GameManager.Instance.AddMob(rat.GetComponent<AIController>(), true);
            Frames(2);
            rat.GetComponent<Mob>().SetDamage(1000f);
            Frames(5);
        }
        Assert.EndsWith("(2/2)", line.text);
        Assert.True(ready.activeSelf);
        NoErrors();
    }

    [Fact]
    public void MapBar_TabsZoomIconsAndTheMapTable()
    {
        FileBasedPrefs.SetInt("bld_map", 2);
        FileBasedPrefs.SetInt("maxRaids", 6);
        Host.RegisterAll();
        // Reseeds and reloads the floor for seeds 1 to 39, stopping at the first one whose
        // generated floor contains a map table.
        for (int seed = 1; seed < 40 && !UnityEngine.Object.FindObjectOfType<UO_TableMap>(); seed++)
        {
            UnityEngine.Random.InitState(seed);
            SceneManager.LoadScene("floor_catacombs");
            Frames(5);
        }
        UI_RightTopBar bar = UnityEngine.Object.FindObjectOfType<UI_RightTopBar>();
        Assert.True(bar.buttons[1].gameObject.activeSelf);
        Assert.True(bar.buttons[2].gameObject.activeSelf);
        bar.buttons[2].onClick.Invoke();
        Assert.Equal(UI_RightTopBar.States.quests, bar.cur_state);
        // The open tab is saved as RTB_state. A second click on the same tab closes it and saves
        // 0, and the -1 default shows that the key was written.
        Assert.Equal(2, FileBasedPrefs.GetInt("RTB_state", 0));
        Assert.True(bar.bars[2].activeSelf);
        Assert.False(bar.bars[1].activeSelf);
        bar.buttons[2].onClick.Invoke();
        Assert.Equal(0, FileBasedPrefs.GetInt("RTB_state", -1));

        // The minimap tab: its zoom buttons and the map drawn from the floor's cells.
        bar.buttons[1].onClick.Invoke();
        float fov = MinimapController.Instance.GetFOV();
        GameObject.Find("ZoomIn").GetComponent<Button>().onClick.Invoke();
        // Each ZoomIn click lowers the saved field of view by 1. For example, 10 becomes 9.
        Assert.Equal(fov - 1, FileBasedPrefs.GetFloat("currentFov", 0f));
        Frames(1);
        // The minimap's texture is checked after one frame.
        Assert.NotNull(bar.bars[1].GetComponentInChildren<RawImage>().texture);

        // Map level 2 marks the player and the enemies (red) but not the props.
        SpriteRenderer Icon(Component c) => c.GetComponentsInChildren<SpriteRenderer>().FirstOrDefault(r => r.sprite == Prefabs.MinimapIcon.GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(Icon(Player));
        Assert.NotEmpty(GameManager.Instance.mobsGo);
        Assert.All(GameManager.Instance.mobsGo, m => Assert.Equal(Color.red, Icon(m.transform).color));
        // At this map level, containers get no icon.
        Assert.All(UnityEngine.Object.FindObjectsOfType<Container>(), c => Assert.Null(Icon(c)));

        // The generator's map table clears the fog and opens the full map, zoomed out four steps;
        // dragging pans it, its button closes it.
        StepOnto(Player.transform, UnityEngine.Object.FindObjectOfType<UO_TableMap>().transform.position);
        Press(KeyCode.E);
        Assert.False(bar.FOW_go.activeSelf);
        Assert.True(bar.MapFullscreen.activeSelf);
        Assert.Equal(GameManager.ScreenStates.MAP, GameManager.Instance.screenState);
        // After one step in from ZoomIn, four steps out give fov - 1 + 4 = fov + 3.
        Assert.Equal(fov + 3, FileBasedPrefs.GetFloat("currentFov", 0f));
        Transform map = MinimapController.Instance.transform;
        Vector3 at = map.position;
        // Dragging up by 20 pixels moves the map's transform downward.
        bar.MapFullscreen.GetComponent<MinimapMove>().OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(0, 20) });
        Assert.True(map.position.y < at.y);
        GameObject.Find("MapClose").GetComponent<Button>().onClick.Invoke();
        Frames(10);
        Assert.False(bar.MapFullscreen.activeSelf);
        Assert.Equal(GameManager.ScreenStates.GAME, GameManager.Instance.screenState);
        NoErrors();
    }

    [Fact]
    public void MapBar_TheOpenMinimapKeepsDrawingWhenThePlayerDies()
    {
        FileBasedPrefs.SetInt("bld_map", 2);
        Host.RegisterAll();
        SceneManager.LoadScene("floor_catacombs");
        Frames(5);
        UnityEngine.Object.FindObjectOfType<UI_RightTopBar>().buttons[1].onClick.Invoke();
        Frames(1);
        // Hits until it dies (its last-chance rolls may spare it a few times); the fade to the world map follows.
        Character player = Player;
        // Repeats up to 30 times and stops once the player object has been destroyed, because a
        // destroyed Unity object reads as false.
        for (int i = 0; i < 30 && player; i++)
        {
            player.SetDamage(1e6f, ignoreDefence: true);
            Frames(10);
        }
        // The player controller is gone, yet a Minimap still exists and nothing has logged an
        // error.
        Assert.Null(UnityEngine.Object.FindObjectOfType<PlayerController>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Minimap>());
        NoErrors();
    }

    [Fact]
    public void Hud_BarsTargetPanelEffectIconsAndStairsArrowFollowThePlayer()
    {
        LoadRoom();
        PlayerInputManager pim = PlayerInputManager.Instance;
        Player.SetDamage(Player.HP_max / 2, 1, true);
        Frames(2);
        // The bar fill equals the current over the maximum HP, compared to 3 decimal places. The
        // text rounds both up, so 37.5 of 75 reads "38/75".
        Assert.Equal(Player.HP_cur / Player.HP_max, pim.HP_bar.fillAmount, 3);
        Assert.Equal(Mathf.CeilToInt(Player.HP_cur) + "/" + Mathf.CeilToInt(Player.HP_max), pim.HP_text.text);
        Assert.Equal(Player.ST_cur / Player.ST_max, pim.ST_bar.fillAmount, 3);

        // A targeted mob shows its name, class and HP.
        Mob rat = UnityEngine.Object.Instantiate(Prefabs.Mobs[1], Player.transform.position + new Vector3(4, 0, 0), Quaternion.identity).GetComponent<Mob>();
        Frames(1);
        // Setting a quarter of the maximum HP and targeting the mob directly should give a 0.25
        // fill after two frames.
        rat.HP_cur = rat.HP_max / 4;
        Player.ctrl.playerTarget = rat;
        Frames(2);
        Assert.True(pim.mobStatsText.transform.parent.gameObject.activeSelf);
        Assert.EndsWith("Lvl " + rat.lvl, pim.mobStatsText.text);
        Assert.Equal(0.25f, pim.mobHp1.fillAmount, 3);

        // A buff gets an icon that goes when it runs out.
        Player.AddEffect(Prefabs.DamageBuff);
        Frames(1);
        // Icons under the input manager and icons found anywhere are merged and made distinct, so
        // one icon found both ways counts once.
        Assert.Single(pim.GetComponentsInChildren<EffectIcon>().Concat(UnityEngine.Object.FindObjectsOfType<EffectIcon>()).Distinct());
        // Frames are counted as the buff's time divided by 0.02, plus 20. For example, a time of 5
        // gives 270 frames.
        Frames((int)(Prefabs.DamageBuff.time / 0.02f) + 20);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EffectIcon>());

        // The arrow to the stairs points from the player at them while they are out of view.
        GameManager.Instance.CreateDirArrow();
        Frames(2);
        UIArrowToTarget arrow = UnityEngine.Object.FindObjectOfType<UIArrowToTarget>();
        Vector3 d = GameObject.FindGameObjectWithTag("Stairs").transform.position - Player.transform.position;
        // Atan2 in degrees is shifted into 0 to 360 to match eulerAngles. A stairs direction of
        // (0, -1) gives -90, then 270. The two values are compared to one decimal place.
        Assert.Equal((Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg + 360f) % 360f, arrow.transform.rotation.eulerAngles.z, 1);
        NoErrors();
    }

    [Fact]
    public void DailyQuestRules_StreakScalesTarget_UltimateBonus_CompletionCountedOnce()
    {
        Host.RegisterAll();
        SceneManager.LoadScene("base");
        Frames(2);
        QuestManager qm = UnityEngine.Object.FindObjectOfType<QuestManager>();
        // Reseeding makes a given seed reproduce the same random draws, so rolls with one seed and
        // different day values can be compared. Deleting the quest's key keeps each roll from
        // finding the previous one saved.
        Quest Roll(int seed, int day)
        {
            UnityEngine.Random.InitState(seed);
            Quest q = qm.GenerateQuest(day);
            FileBasedPrefs.DeleteKey(q.questID);
            return q;
        }
        // A new save has met no mob and opened no endless floor: each try draws its type anew until one may be given.
        Assert.All(Enumerable.Range(1, 30).Select(sd => Roll(sd, 2).QType), t => Assert.Contains(t, new[] { QuestTypes.KILLING_MONSTERS_CLASS, QuestTypes.FIND_ITEM }));
        // A seed with a target of 6 to 8 keeps both bounds visible. For example, 7 gives max(3, 3)
        // = 3 at day 0 and min(21, 26) = 21 at day 9.
        int seed = Enumerable.Range(1, 200).First(sd => Roll(sd, 2).conditionValue is >= 6 and <= 8);
        Quest normal = Roll(seed, 2);
        Assert.Equal(Math.Max(normal.conditionValue / 2, 3), Roll(seed, 0).conditionValue);
        Assert.Equal(Math.Min(normal.conditionValue * 3, 26), Roll(seed, 9).conditionValue);
        FileBasedPrefs.SetInt("Ultimate", 1);
        // With Ultimate set, the reward is raised by 20% and rounded up, so 25 becomes 30. The key
        // is cleared again at once.
        Assert.Equal(Mathf.CeilToInt(normal.rewardValue * 1.2f), Roll(seed, 2).rewardValue);
        FileBasedPrefs.SetInt("Ultimate", 0);

        // Two dailies in the dungeon: finishing one twice counts once; the second finishes the day.
        LoadRoom();
        QuestList ql = UnityEngine.Object.FindObjectOfType<QuestList>();
        // Main quests are reused as dailies by setting daily, the type and the mob class.
        Quest a = MainQuest("1~animal"), b = MainQuest("1~undead");
        a.daily = b.daily = true;
        a.QType = b.QType = QuestTypes.KILLING_MONSTERS_CLASS;
        a.conditionString = "animal";
        b.conditionString = "undead";
        ql.AddQuest(a);
        ql.AddQuest(b);
        // Looked up again because LoadRoom replaced the scene.
        qm = UnityEngine.Object.FindObjectOfType<QuestManager>();
        float xp = Player.xp_cur;
        int lvl = Player.lvl;
        qm.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, "animal", 2);
        qm.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, "animal", 2);
        // The two repeat sends after the first completion do not count again: completions stay at
        // 1 and the saved value stays at 2.
        qm.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, "animal");
        Assert.Equal(1, FileBasedPrefs.GetInt("todayCompleted", 0));
        Assert.Equal(2, FileBasedPrefs.GetInt("1~animal_value", 0));
        Assert.Equal(0, FileBasedPrefs.GetInt("consecutive", 0));
        Assert.True(Player.xp_cur != xp || Player.lvl != lvl);
        qm.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, "undead", 2);
        Assert.Equal(2, FileBasedPrefs.GetInt("todayCompleted", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("consecutive", 0));
        // Finishing the second daily raises the streak to 1 and stores today's DayOfYear.
        Assert.Equal(DateTime.Now.DayOfYear, FileBasedPrefs.GetInt("radiantQuest_DAY_COMPLETED", 0));
        NoErrors();
    }

    [Fact]
    public void DailyQuest_OfAMobClass_IsDrawnForEveryClass_ThoughTheyOutnumberTheMobs()
    {
        Host.RegisterAll();
        SceneManager.LoadScene("base");
        Frames(2);
        QuestManager qm = UnityEngine.Object.FindObjectOfType<QuestManager>();
        qm.mobClasses = Enum.GetValues<Mob.MobClassess>().ToList();
        // Every class is offered and the chance is set to 0.05 before drawing, so the
        // class-killing draws can cover every class.
        qm.mobsName_mobClassesCHANCE = 0.05f;
        var drawn = new HashSet<string>();
        // Sixty seeded draws for day 2 collect the class of each class-killing quest.
        for (int seed = 1; seed <= 60; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Quest q = qm.GenerateQuest(2);
            FileBasedPrefs.DeleteKey(q.questID);
            if (q.QType == QuestTypes.KILLING_MONSTERS_CLASS)
                drawn.Add(q.conditionString);
        }
        Assert.Contains("mechanism", drawn);
        NoErrors();
    }
}
