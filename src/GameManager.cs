/*
 * Controls one dungeon floor. Awake resolves the location and loads saved settings, Start connects
 * sibling components and the use button, and Update and FixedUpdate tick every registered mob from
 * the shared mobsAI list. Mobs join through AddMob and leave through CheckMobsOnFloor, which
 * counts kills down to the floor-cleared reward. The use button serves one pending target at a
 * time: a dropped item, a usable object, or the door. Every screen other than GAME freezes time
 * through Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Game state of a dungeon scene (on the GameController object): players, mobs, money, the use
// button and the screens. Gold picked up on a floor stays in moneyMod until SavePrefs banks it.
public class GameManager : MonoBehaviour
{
    // PlayerPrefs "input" holds these values: 2 is the gamepad, 3 keyboard and mouse.
    public enum InputTypes { PHONE = 0, ARROWS = 1, GAMEPAD = 2, PC = 3, TOUCH_TWO_STICKS = 4 }

    // GAME must stay 0: PlayerInputManager reads input only while (int)screenState == 0.
    public enum ScreenStates { GAME, INVENTORY, MAP, DEATHSCREEN, INPUT_SETTINGS }

    /// <summary>
    /// Set in Awake, so the latest manager to wake replaces any earlier one. Static helpers such as
    /// GetItemTitleAndColor read the inventory colours through it.
    /// </summary>
    public static GameManager Instance;

    public Locations location;
    public bool BossArena;
    public int curDungLvl;
    public int curBossLvl;
    public bool isConnected;
    public InputTypes inputType;
    public ScreenStates screenState;
    public bool autoTarget;
    public int veterans;
    public bool petsCanTeleport = true;
    public Vector2 mouseWorldPosition;

    public List<Character> playerList = new List<Character>();
    public List<AIController> mobsAI = new List<AIController>();
    public List<GameObject> mobsGo = new List<GameObject>();
    public List<GameObject> mobsGoAlt = new List<GameObject>();
    /// <summary>
    /// Kept in step with mobsGo: AddMob and CheckMobsOnFloor change both together.
    /// </summary>
    public int mobsCount;
    public bool floorWasCleared;
    public List<Transform> dropCoins = new List<Transform>();
    public int activeLoot;
    public List<GameObject> bloodsGo = new List<GameObject>();

    public int curMoney;
    public int moneyMod;
    public bool showGems;
    public bool showInvNew;

    public WorldGrid WG;
    public PlayerInputManager PIM;
    public QuestManager QM;
    public UI_RightTopBar rightBar;
    public PetUI_container PetUI;
    public Door doorObj;

    [Header("UI")]
    public InventoryUI Inventory;
    public GameObject StatsScreen;
    public GameObject DeathScreen;
    public ChestContainer Chest;
    public GameObject ShopScreen;
    public Transform ShopContainer;
    public BuyButton ShopCardPrefab;
    public Button UseButton;
    public GameObject HealButton;
    public GameObject PortalButton;
    public GameObject DirArrowPrefab;
    public GameObject GoldAndGems;
    public Text MoneyText;
    public Text GemsText;
    public GameObject MessagePanel;
    public Text MessageText;

    [Header("Audio")]
    public AudioClip ShowLevelClearedSound;
    public AudioClip ShowQuestNameSound;
    public AudioClip UseStairsSFX;

    private Character mine;
    /// <summary>
    /// At most one of curIUO and curDrop is set at a time, because each setter clears the other.
    /// </summary>
    private UsableObject curIUO;
    private ItemDrop curDrop;
    private GameObject dirArrow;
    private Coroutine messageRoutine;

    private void Awake()
    {
        Instance = this;

        // The scene name tells the location (detours keep the planned floor in "loc"). A boss
        // arena is a location named ...Boss; the side rooms (_shop, _ambush, _treasury) are arenas
        // too, so they leave a pending floor save to the way back and roll no further detour.
        if (!TryLocation(SceneManager.GetActiveScene().name, out location))
            TryLocation(FileBasedPrefs.GetString("loc", ""), out location);
        BossArena = location.ToString().EndsWith("Boss") || location.ToString().StartsWith("_");
        curDungLvl = PlayerPrefs.GetInt("curDeep", 1);
        // Only arenas read a level, from the save key named after the location; ordinary floors
        // use 0.
        curBossLvl = BossArena ? FileBasedPrefs.GetInt(location.ToString(), 0) : 0;
        isConnected = PhotonNetwork.IsConnected;
        // Defaults to PC (3) when no input type is saved.
        inputType = (InputTypes)PlayerPrefs.GetInt("input", (int)InputTypes.PC);
        // Auto-targeting is on only when the stored value is exactly 1.
        autoTarget = PlayerPrefs.GetInt("autoTarget", 0) == 1;
        veterans = FileBasedPrefs.GetInt("bld_veterans", 0);
        curMoney = FileBasedPrefs.GetInt("money", 0);

        // Arriving in a dungeon ends a death reload, so the next world map visit is a normal one.
        PlayerPrefs.SetInt("reloadDung", 0);
    }

    private void Start()
    {
        // WG and PIM come from this same object. QM may be missing from the scene, so its uses are
        // guarded.
        WG = GetComponent<WorldGrid>();
        PIM = GetComponent<PlayerInputManager>();
        QM = FindObjectOfType<QuestManager>();
        rightBar = FindObjectOfType<UI_RightTopBar>();
        // Clicking the button and pressing the A binding both end in UseIUO.
        UseButton.onClick.AddListener(UseIUO);
        UpdateMoneyTexts();
        if (QM)
            QM.SendCondition(QuestTypes.MOVE_TO_FLOOR, location.ToString(), curDungLvl);
    }

    private void Update()
    {
        // The A key works only in GAME state, with time running and the button showing, so a
        // hidden button ignores it.
        if (screenState == ScreenStates.GAME && Time.timeScale > 0 && UseButton.gameObject.activeInHierarchy && KeyBinding.GetButtonDown_A())
            UseIUO();

        // The inventory key toggles only between GAME and INVENTORY; other screens ignore it.
        if ((screenState == ScreenStates.GAME || screenState == ScreenStates.INVENTORY) && KeyBinding.Instance && KeyBinding.Instance.playerActions.Inventory.WasPressed)
            ChangeState(screenState == ScreenStates.GAME ? ScreenStates.INVENTORY : ScreenStates.GAME);

        // Registered mobs are ticked here; peaceful ones are ticked by their spawners.
        mobsAI.RemoveAll(ai => ai == null);
        // Walks backwards and re-checks the bound, so the loop survives a tick that shrinks
        // mobsAI, for example through CheckMobsOnFloor.
        for (int i = mobsAI.Count - 1; i >= 0; i--)
        {
            if (i < mobsAI.Count && mobsAI[i] && mobsAI[i].isActiveAndEnabled)
            {
                mobsAI[i]._creature.UpdateTick();
                mobsAI[i].UpdateTick();
            }
        }
    }

    private void FixedUpdate()
    {
        // Runs the same backward, bound-checked walk for the physics tick. Null entries are not
        // purged here, so the truthiness check skips destroyed mobs.
        for (int i = mobsAI.Count - 1; i >= 0; i--)
            if (i < mobsAI.Count && mobsAI[i] && mobsAI[i].isActiveAndEnabled)
                mobsAI[i].FixedUpdateTick();
    }

    private static bool TryLocation(string name, out Locations loc)
    {
        // "floor_catacombsBoss" -> catacombsBoss, "_ambush2" -> _ambush, "_tutorial_light" ->
        // tutorial: the longest location name the scene name starts with.
        name = name.Replace("floor_", "").TrimStart('_');
        loc = default;
        int best = 0;
        foreach (Locations l in Enum.GetValues(typeof(Locations)))
        {
            string n = l.ToString().TrimStart('_');
            if (name.StartsWith(n) && n.Length > best)
            {
                loc = l;
                best = n.Length;
            }
        }
        // Returns false when nothing matched; loc then holds default(Locations), the value 0.
        return best > 0;
    }

    #region Players

    /// <summary>
    /// Cached. On a miss it rescans the scene and takes the player whose PlayerController is
    /// controlled, so it returns null if no player is controlled.
    /// </summary>
    public Character Player_Mine()
    {
        if (!mine)
        {
            RefreshPlayers();
            mine = playerList.Find(p => p.GetComponent<PlayerController>().controlled);
        }
        return mine;
    }

    /// <summary>
    /// Adding the same player twice is ignored. The first player added also fills the mine cache if
    /// it is empty.
    /// </summary>
    public void Player_Add(Character player)
    {
        if (!playerList.Contains(player))
            playerList.Add(player);
        if (!mine)
            mine = player;
    }

    /// <summary>
    /// Compares squared distances, so no square roots are needed. Destroyed or inactive players are
    /// skipped, and the method returns null if none qualify.
    /// </summary>
    public Character Player_Nearest(Vector3 position)
    {
        if (playerList.Count == 0)
            RefreshPlayers();

        Character nearest = null;
        float best = float.MaxValue;
        foreach (Character p in playerList)
        {
            if (p && p.gameObject.activeInHierarchy && (p.transform.position - position).sqrMagnitude < best)
            {
                best = (p.transform.position - position).sqrMagnitude;
                nearest = p;
            }
        }
        return nearest;
    }

    private void RefreshPlayers()
    {
        // The player object outlives the scene, so a new floor's manager finds it in the scene.
        playerList.RemoveAll(p => p == null);
        foreach (PlayerController pc in FindObjectsOfType<PlayerController>())
            if (!playerList.Contains(pc.GetComponent<Character>()))
                playerList.Add(pc.GetComponent<Character>());
    }

    /// <summary>
    /// A player counts as in battle while any active registered mob targets that player's
    /// transform.
    /// </summary>
    public bool InBattle(Character player)
    {
        foreach (AIController ai in mobsAI)
            if (ai && ai.isActiveAndEnabled && ai._target == player.transform)
                return true;
        return false;
    }

    /// <summary>
    /// Language 0 gives English and any other value gives Russian. Index 5 and any index outside
    /// the listed cases both give Necromancer.
    /// </summary>
    public static string charClass(int index)
    {
        bool en = FileBasedPrefs.GetInt("lang", 0) == 0;
        switch ((CharacterClasses)index)
        {
            case CharacterClasses.WARRIOR: return en ? "Warrior" : "Воин";
            case CharacterClasses.ARCHER: return en ? "Archer" : "Лучник";
            case CharacterClasses.WIZARD: return en ? "Wizard" : "Маг";
            case CharacterClasses.HUNTER: return en ? "Hunter" : "Охотник";
            case CharacterClasses.BERSERKER: return en ? "Berserker" : "Берсерк";
            default: return en ? "Necromancer" : "Некромант";
        }
    }

    public void CheckPetsUiRightButton()
    {
        rightBar.HasPets(Player_Mine().GetComponent<PlayerController>().HasPets());
    }

    #endregion

    #region Mobs

    // count puts the mob on the floor's kill count (mobsGo, mobsCount) unless it is flagged
    // uncheckInGM; otherwise it only goes to mobsGoAlt. Every registered mob is ticked here.
    public void AddMob(AIController mob, bool count = false)
    {
        // A mob that is already registered is ignored, so calling twice cannot count it twice.
        if (mobsAI.Contains(mob))
            return;
        mobsAI.Add(mob);
        if (count && mob._creature is Mob && !((Mob)mob._creature).uncheckInGM)
        {
            mobsGo.Add(mob.gameObject);
            mobsCount++;
        }
        else
            mobsGoAlt.Add(mob.gameObject);
    }

    /// <summary>
    /// Called when a mob leaves. Only mobs on the kill count go on to quest reports and the clear
    /// check; the rest just leave the lists.
    /// </summary>
    public void CheckMobsOnFloor(GameObject mob)
    {
        mobsAI.Remove(mob.GetComponent<AIController>());
        mobsGoAlt.Remove(mob);
        // Remove returns false for mobs that were never counted or were already handled, so a
        // repeated call cannot lower the count twice.
        if (!mobsGo.Remove(mob))
            return;
        mobsCount--;

        Mob m = mob.GetComponent<Mob>();
        if (QM && m)
        {
            QM.SendCondition(QuestTypes.KILLING_MONSTERS, m.creatureID);
            QM.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, m.mobClass.ToString());
        }

        // floorWasCleared lets the clear reward fire only once for this manager.
        if (mobsCount <= 0 && !floorWasCleared)
        {
            mobsCount = 0;
            floorWasCleared = true;
            ((PlayerController)Player_Mine().ctrl).ClearedFloorsIncrement();
            // Cleared floors are tallied twice: on the player controller and in the saved
            // clearFloors total.
            FileBasedPrefs.SetInt("clearFloors", FileBasedPrefs.GetInt("clearFloors", 0) + 1);
            HealButton.SetActive(true);
            CreateDirArrow();
            ShowMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Floor cleared" : "Этаж зачищен", ShowLevelClearedSound);
        }
    }

    /// <summary>
    /// Creates at most one arrow, and only while the dirArrow setting (default 1) is on.
    /// </summary>
    public void CreateDirArrow()
    {
        if (!dirArrow && PlayerPrefs.GetInt("dirArrow", 1) == 1)
            dirArrow = Instantiate(DirArrowPrefab);
    }

    /// <summary>
    /// Refills health and stamina to their maximums, then hides the button so the heal can be used
    /// once per clear.
    /// </summary>
    public void HealMe()
    {
        Player_Mine().HP_cur = Player_Mine().HP_max;
        Player_Mine().ST_cur = Player_Mine().ST_max;
        HealButton.SetActive(false);
    }

    public void UpdateBloodList()
    {
        bloodsGo.RemoveAll(b => b == null);
    }

    #endregion

    #region Loot

    // Releases the drops a mob pre-spawned hidden: they pop out where it died.
    public void CreateLoot(List<GameObject> loot, Mob mob)
    {
        // Skips destroyed or null entries. The list is emptied afterwards, so the same drops
        // cannot be released twice.
        foreach (GameObject go in loot)
        {
            if (!go)
                continue;
            go.transform.position = mob.transform.position;
            go.SetActive(true);
            // Each drop gets a random Init argument between 0.5 and 1.5; Container uses a fixed
            // 1.5.
            go.GetComponent<ItemDrop>().Init(UnityEngine.Random.Range(0.5f, 1.5f));
        }
        loot.Clear();
    }

    public static bool ListContainsItem<T>(List<T> list, T item) where T : SO_Item
    {
        // Lists hold copies, so items match by name.
        foreach (T i in list)
            if (i != null && i.Name == item.Name)
                return true;
        return false;
    }

    // With copy set the list is replaced by a copy first, so a list shared with a prefab is left
    // untouched.
    public static void RemoveItemFromList(ref List<SO_Item> list, SO_Item item, bool copy)
    {
        if (copy)
            list = new List<SO_Item>(list);
        // List.Remove uses the item's equality, not its name as ListContainsItem does. It removes
        // only the first match and leaves the list unchanged if the item is absent.
        list.Remove(item);
    }

    /// <summary>
    /// Chooses colour by kind. Equipment uses its quality, and qualities without a case stay white.
    /// Artifacts and usables use the inventory's colours, and everything else stays white.
    /// </summary>
    public static string GetItemTitleAndColor(SO_Item item, out Color color)
    {
        color = Color.white;
        if (item is SO_ItemEquip)
        {
            switch (((SO_ItemEquip)item).Quality)
            {
                case Qualities.UNCOMMON2: color = SO_ItemEquip.rare1_color; break;
                case Qualities.RARE3: color = SO_ItemEquip.rare2_color; break;
                case Qualities.EPIC4: color = SO_ItemEquip.rare3_color; break;
                case Qualities.LEGENDARY5: color = SO_ItemEquip.rare4_color; break;
            }
        }
        else if (item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact)
            color = Instance.Inventory.colorArtifacts;
        else if (item is SO_ItemUsable)
            color = ((SO_ItemUsable)item).passive ? Instance.Inventory.colorPassives : Instance.Inventory.colorUsables;

        // A non-empty TitleEN means the item carries its own titles. Otherwise the localization
        // key is item_ for equipment or trash_ for any other kind, followed by the item's name.
        if (!string.IsNullOrEmpty(item.TitleEN))
            return FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU;
        return LanguageManager.Instance.GetTextValue((item is SO_ItemEquip ? "item_" : "trash_") + item.Name);
    }

    // With auto pick-up off, a drop the player stands on takes the use button.
    public void UO_GetItem(ItemDrop drop)
    {
        curIUO = null;
        curDrop = drop;
        UseButton.gameObject.SetActive(true);
    }

    public void UO_DisableObject(ItemDrop drop)
    {
        if (curDrop == drop)
            DisableIUO();
    }

    private void PickUp(ItemDrop drop)
    {
        // A full inventory leaves both the drop and the button in place.
        if (Inventory.IsInventoryFull())
            return;
        Player_Mine().AddItem(drop.item);
        // Items the player dropped do not count toward find-item quests.
        if (!drop.isPlayerDrop && QM)
            QM.SendCondition(QuestTypes.FIND_ITEM, drop.item.Name);
        // Online, the drop is disabled on every client through the DisableMe RPC; offline, it is
        // disabled locally.
        if (isConnected && drop.GetComponent<PhotonView>())
            drop.GetComponent<PhotonView>().RPC("DisableMe", RpcTarget.All);
        else
            drop.DisableMe();
        DisableIUO();
    }

    #endregion

    #region Use button

    /// <summary>
    /// Replaces any pending drop. The button shows the object's icon if it has one and keeps its
    /// previous sprite otherwise.
    /// </summary>
    public void SetIUO(UsableObject obj)
    {
        curDrop = null;
        curIUO = obj;
        if (obj.Icon)
            UseButton.image.sprite = obj.Icon;
        UseButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the button only if the leaving object is the current one, so a claim made later by
    /// another object survives.
    /// </summary>
    public void CheckIUO(UsableObject obj)
    {
        if (curIUO == obj)
            DisableIUO();
    }

    public void DisableIUO()
    {
        curIUO = null;
        curDrop = null;
        // The button stays visible while a door is assigned, because UseIUO falls back to the
        // door.
        UseButton.gameObject.SetActive(doorObj);
    }

    /// <summary>
    /// Shows the button whenever a door is set, and hides it only when no drop or object is pending
    /// either.
    /// </summary>
    public void CheckDoors()
    {
        if (doorObj)
            UseButton.gameObject.SetActive(true);
        else if (!curIUO && !curDrop)
            UseButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Priority order: pending drop first, then usable object, then door.
    /// </summary>
    private void UseIUO()
    {
        if (curDrop)
            PickUp(curDrop);
        else if (curIUO)
        {
            // Kept in a local because OnUse may itself change curIUO. The button is cleared only
            // if the same object is still current afterwards.
            UsableObject used = curIUO;
            used.OnUse();
            if (used.disableButtonOnUse && curIUO == used)
                DisableIUO();
        }
        else if (doorObj)
            doorObj.UseDoor();
    }

    #endregion

    #region Money

    public void AddMoney(int value, bool notEvent = false)
    {
        // Negative values spend gold. The popup adds a "+" sign only to positive amounts.
        moneyMod += value;
        // Callers that show their own "+gold" popup pass notEvent.
        if (!notEvent && CameraController.Instance && Player_Mine())
            GetComponent<PopupTextManager>().CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(Player_Mine().transform.position), (value > 0 ? "+" : "") + value, Color.yellow);
        UpdateMoneyTexts();
    }

    /// <summary>
    /// Gems go straight to the save, unlike gold, which waits in moneyMod.
    /// </summary>
    public void AddCrystall(int value)
    {
        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + value);
        UpdateMoneyTexts();
    }

    public void ShowGoldAndGems(bool show = true)
    {
        showGems = show;
        GoldAndGems.SetActive(show);
        UpdateMoneyTexts();
    }

    private void UpdateMoneyTexts()
    {
        // Shown gold is the banked amount plus this floor's gold; for example, 120 banked and 30
        // picked up shows 150.
        MoneyText.text = (curMoney + moneyMod).ToString();
        GemsText.text = FileBasedPrefs.GetInt("gems", 0).ToString();
    }

    // Banks the floor's gold and writes the carried items the way Character.LoadItems reads them
    // back: equipped gear above 100, usables and artifacts as count + 1, passives as 2.
    public void SavePrefs()
    {
        // Banking zeroes moneyMod, so a second call does not add the same gold again.
        curMoney += moneyMod;
        moneyMod = 0;
        FileBasedPrefs.SetInt("money", curMoney);

        Character player = Player_Mine();
        if (player)
        {
            // Only head, body, weapon and shield are written here, each as 101.
            foreach (SO_ItemEquip item in new SO_ItemEquip[] { player.Head, player.Body, player.Weapon, player.Shield })
                if (item != null)
                    FileBasedPrefs.SetInt(item.Name, 101);

            Dictionary<string, int> counts = new Dictionary<string, int>();
            // The three artifact slots are appended so equipped artifacts are saved too. An empty
            // slot is null and falls through to n = 0.
            List<SO_Item> carried = new List<SO_Item>(player.inventory) { player.Art1, player.Art2, player.Art3 };
            foreach (SO_Item item in carried)
            {
                // Usables add their stack count, while passives and artifacts add 1; anything else
                // adds 0 and is skipped. Counts add up across duplicates: two potion stacks of 3
                // and 2 give 5, which is stored as 6.
                int n = item is SO_ItemUsable ? (((SO_ItemUsable)item).passive ? 1 : ((SO_ItemUsable)item).count)
                    : item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact ? 1 : 0;
                if (n > 0)
                    counts[item.Name] = (counts.TryGetValue(item.Name, out int c) ? c : 0) + n;
            }
            foreach (KeyValuePair<string, int> kv in counts)
                FileBasedPrefs.SetInt(kv.Key, kv.Value + 1);
        }

        // Writes the save once, after every key has been set.
        FileBasedPrefs.ManualySave();
    }

    #endregion

    #region Screens

    public void ChangeState(ScreenStates state)
    {
        screenState = state;
        // GAME runs time at 1 and every other screen freezes it at 0.
        Time.timeScale = state == ScreenStates.GAME ? 1 : 0;
        StatsScreen.SetActive(state == ScreenStates.INVENTORY);
        Inventory.gameObject.SetActive(state == ScreenStates.INVENTORY);
        DeathScreen.SetActive(state == ScreenStates.DEATHSCREEN);
        // Opening the inventory clears the new-item flag, both in memory and in PlayerPrefs.
        if (state == ScreenStates.INVENTORY)
        {
            showInvNew = false;
            PlayerPrefs.SetInt("NewItem", 0);
            Inventory.DisplayInventory(Player_Mine().inventory);
        }
    }

    public void ShowChestScreen()
    {
        Chest.gameObject.SetActive(true);
        Chest.Initialize(Player_Mine());
        // Pauses time; this method does not resume it.
        Time.timeScale = 0;
    }

    // Opens the inventory over the chest: picking an item puts it into the chest.
    public void DisplayChestInventory()
    {
        Inventory.gameObject.SetActive(true);
        Inventory.DisplayInventory(Player_Mine().inventory);
    }

    // The trader's screen: one card per carried item, a click sells it for its price.
    public void DisplaySell()
    {
        ShopScreen.SetActive(true);
        ShowGoldAndGems();
        Time.timeScale = 0;
        // Old cards are destroyed before the rebuild, so each call shows the inventory as it is
        // now.
        foreach (Transform card in ShopContainer)
            Destroy(card.gameObject);
        foreach (SO_Item item in Player_Mine().inventory)
        {
            BuyButton card = Instantiate(ShopCardPrefab, ShopContainer);
            card.Title.text = GetItemTitleAndColor(item, out Color color);
            card.Title.color = color;
            card.Price.text = item.Price.ToString();
            card.Icon.sprite = item.Icon;
            // Each lambda captures its own loop item, so each card sells the item it displays.
            card.GetComponent<Button>().onClick.AddListener(() => Sell(item));
        }
    }

    /// <summary>
    /// Pays the price without the popup, removes the item, then rebuilds the cards from the smaller
    /// inventory.
    /// </summary>
    private void Sell(SO_Item item)
    {
        AddMoney(item.Price, true);
        Player_Mine().RemoveItem(item);
        DisplaySell();
    }

    public void SelectHiringPet(Creature pet)
    {
        int price = ((Mob)pet).mobPrice;
        // Affordability counts banked gold plus floor gold, and the cost comes off moneyMod. For
        // example, 100 banked, 20 floor gold and a price of 110 leaves moneyMod at -90.
        if (curMoney + moneyMod < price)
        {
            ShowMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Not enough gold" : "Недостаточно золота");
            return;
        }
        AddMoney(-price, true);
        MercenaryController.SetAsMercenary(pet);
        DisableIUO();
    }

    public void ShowMessage(string text, AudioClip sound = null)
    {
        MessageText.text = text;
        MessagePanel.SetActive(true);
        if (sound && SFXController.Instance)
            SFXController.Instance.PlaySFX(sound);
        // A new message restarts the 3-second hide timer, so the panel stays up for the latest
        // text.
        if (messageRoutine != null)
            StopCoroutine(messageRoutine);
        messageRoutine = StartCoroutine(HideMessage());
    }

    private IEnumerator HideMessage()
    {
        // Waits in real time, so the message still hides while time is paused at 0.
        yield return new WaitForSecondsRealtime(3f);
        MessagePanel.SetActive(false);
    }

    // The scene's help box shows the text; its close button (Help.HelpClose) hides it and resumes time.
    public void HelpShow(string key)
    {
        Help.Instance.HelpShow(key);
    }

    public void HelpShowCustom(string text)
    {
        Help.Instance.TextBox.SetActive(true);
        Help.Instance.text.text = text;
        // Only offline does the help box pause the game; online, time keeps running.
        if (!isConnected)
            Time.timeScale = 0;
    }

    // After death: the run restarts from the world map (WorldManager.Awake sees "reloadDung"),
    // without the gold and items gathered since the last SavePrefs.
    public void ReloadDungeon()
    {
        ChangeState(ScreenStates.DEATHSCREEN);
        PlayerPrefs.SetInt("reloadDung", 1);
        // The player object persists across scenes, so it is destroyed here before the world scene
        // loads.
        Destroy(Player_Mine().gameObject);
        FileBasedPrefs.ManualySave();
        Fading.LoadScene("world", false, true, false);
    }

    #endregion
}
