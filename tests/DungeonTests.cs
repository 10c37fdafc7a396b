using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The dungeon jobs: floors generated and restored (J9, J41), prebuilt rooms (J10), stairs and
// side rooms (J11, J12), gates (J13), usable objects (J14, J15), traps (J16) and spawners (J17).
public class DungeonTests : GameTest
{
    public DungeonTests()
    {
        Prefabs.Register();
        Menus.Register();
        Dungeon.Register();
    }

    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    static void Load(string scene, int frames = 10)
    {
        SceneManager.LoadScene(scene);
        Frames(frames);
    }

    // Runs frames until the scene is loaded and has run a few frames (fades and the loading screen
    // take some).
    static void RunUntil(string scene)
    {
        for (int i = 0; i < 2000 && SceneManager.GetActiveScene().name != "_loadingScreen"; i++)
            Frames(1);
        for (int i = 0; i < 2000 && SceneManager.GetActiveScene().name != scene; i++)
            Frames(1);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Frames(5);
    }

    // As the engine does when the player walks into the object's trigger, then the use button.
    static void Use(Component usable)
    {
        usable.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.True(GameManager.Instance.UseButton.gameObject.activeSelf);
        GameManager.Instance.UseButton.onClick.Invoke();
    }

    static T Usable<T>(Vector3 position) where T : IUO
    {
        GameObject go = Kit.Obj(typeof(T).Name);
        go.transform.position = position;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        go.AddComponent<UsableObject>();
        return go.AddComponent<T>();
    }

    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GenerationManager Gen => GenerationManager.Instance;
    static Character Player => GameManager.Instance.Player_Mine();
    static Vector2Int Cell(Transform t) => new Vector2Int(Mathf.RoundToInt(t.position.x), Mathf.RoundToInt(t.position.y));

    // Floor cells reached from the start over the walkable grid, 4 sides.
    static HashSet<Vector2Int> Reachable(bool[,] map, Vector2Int start)
    {
        var seen = new HashSet<Vector2Int> { start };
        var todo = new Queue<Vector2Int>(seen);
        while (todo.Count > 0)
        {
            Vector2Int p = todo.Dequeue();
            foreach ((int dx, int dy) in new[] { (0, 1), (0, -1), (1, 0), (-1, 0) })
            {
                var n = new Vector2Int(p.x + dx, p.y + dy);
                if (n.x >= 0 && n.y >= 0 && n.x < map.GetLength(0) && n.y < map.GetLength(1) && map[n.x, n.y] && seen.Add(n))
                    todo.Enqueue(n);
            }
        }
        return seen;
    }

    static void AssertFloorPlayable()
    {
        Floor floor = Gen.GEN.floor;
        bool[,] map = GameManager.Instance.WG.passageMap;
        Assert.Equal(floor.GetWidth(), map.GetLength(0));
        Vector2Int start = Cell(Player.transform);
        Assert.True(map[start.x, start.y]);
        int cells = 0;
        foreach (bool b in map)
            if (b) cells++;
        Assert.Equal(cells, Reachable(map, start).Count);
        GameObject stairs = GameObject.FindGameObjectWithTag("Stairs");
        Vector2Int s = Cell(stairs.transform);
        Assert.Equal(c.TileTypes.floor, floor.GetTile(s.x, s.y));
        Assert.Equal(cells, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.sprite && r.sprite.name == "Floor"));
        // Walls close the floor all round (diagonals too), and each wall cell has its wall tile.
        int walls = 0;
        for (int x = 0; x < floor.GetWidth(); x++)
            for (int y = 0; y < floor.GetHeight(); y++)
            {
                if (floor.GetTile(x, y) == c.TileTypes.wall)
                    walls++;
                if (floor.GetTile(x, y) == c.TileTypes.floor)
                    for (int dx = -1; dx <= 1; dx++)
                        for (int dy = -1; dy <= 1; dy++)
                            Assert.NotEqual(c.TileTypes.bg, floor.GetTile(x + dx, y + dy));
            }
        Assert.Equal(walls, GameObject.FindGameObjectsWithTag("Wall").Length);
    }

    [Fact]
    public void J9_CatacombsFloor_RoomsJoinedPlayerMobsAndStairsOnFloorCells()
    {
        Load("floor_catacombs");
        AssertFloorPlayable();
        var mobs = GameManager.Instance.mobsGo;
        Assert.InRange(mobs.Count, 1, Gen.maxMobsDefault);
        NoErrors();
    }

    [Fact]
    public void J9_CaveFloor_EitherCaveKindIsPlayable()
    {
        foreach (int seed in new[] { 1, 2, 3, 4 })
        {
            Random.InitState(seed);
            Load("floor_tomb");
            AssertFloorPlayable();
        }
        NoErrors();
    }

    [Fact]
    public void J41_SavedFloorIsRestoredByTheGeneratorAndTheSaveRemoved()
    {
        Load("floor_catacombs");
        bool[,] cells = Gen.GEN.floor.GetBoolMap();
        Vector2Int stairs = Cell(Gen.GEN.stairsOnThisFloor.transform);
        Player.transform.position = new Vector3(stairs.x, stairs.y);
        int mobs = GameManager.Instance.mobsCount;
        Prefabs.Helmet.CreateDrop(new Vector3(stairs.x, stairs.y)).GetComponent<ItemDrop>().Init(0f);
        UO_Altar altar = Object.Instantiate(Prefabs.Altar, new Vector3(stairs.x, stairs.y), Quaternion.identity).GetComponent<UO_Altar>();
        Frames(10);
        Use(altar);
        Object.FindObjectOfType<DungeonSaving>().SaveFloor(true);
        FileBasedPrefs.SetInt("NeedLoading", 1);
        Assert.True(DungeonSaving.HaveSave());

        Load("floor_catacombs");
        Assert.Equal(cells, Gen.GEN.floor.GetBoolMap());
        Assert.Equal(stairs, Cell(Player.transform));
        Assert.Equal(stairs, Cell(Gen.GEN.stairsOnThisFloor.transform));
        Assert.Equal(mobs, GameManager.Instance.mobsCount);
        Assert.Equal(mobs, GameManager.Instance.mobsGo.Count);
        ItemDrop drop = Assert.Single(Object.FindObjectsOfType<ItemDrop>());
        Assert.Equal(stairs, Cell(drop.transform));
        Assert.Equal("Helmet", drop.item.Name);
        Assert.True(Assert.Single(Object.FindObjectsOfType<UO_Altar>()).used);
        Assert.False(DungeonSaving.HaveSave());
        Assert.Equal(0, FileBasedPrefs.GetInt("NeedLoading", 0));
        AssertFloorPlayable();
        NoErrors();
    }

    [Fact]
    public void J10_SideRoomIsDressedForTheStoredLocation_AndADestroyedCellIsMarked()
    {
        GameObject prisonWall = Kit.Prefab("PrisonWall"), catacombsWall = Kit.Prefab("CatacombsWall");
        EngineHost.RegisterScene("_ambush", () => Dungeon.BuildGameController(Constants.MapTypes._AMBUSH, g =>
        {
            (g.useCustomCP, g.customCharacterPosition) = (true, new Vector2(7, 5.5f));
            RandomTile tile = new GameObject("RandomTile").AddComponent<RandomTile>();
            tile.transform.position = new Vector3(3, 3);
            tile.tileType = c.TileTypes.wall;
            (tile.prisonWall, tile.catacombsWall) = (prisonWall, catacombsWall);
            RandomMob mob = new GameObject("RandomMob").AddComponent<RandomMob>();
            mob.transform.position = new Vector3(9, 6);
            mob.prisonMobs = new List<GameObject> { Prefabs.Mobs[1] };
            mob.catacombsMobs = new List<GameObject> { Prefabs.Mobs[0] };
        }));
        FileBasedPrefs.SetString("loc", "floor_prison");
        Load("_ambush");
        Assert.Null(Object.FindObjectOfType<RandomTile>());
        Assert.Null(Object.FindObjectOfType<RandomMob>());
        Assert.Equal(new Vector3(3, 3), GameObject.Find("PrisonWall(Clone)").transform.position);
        Assert.Null(GameObject.Find("CatacombsWall(Clone)"));
        GameObject rat = Assert.Single(GameManager.Instance.mobsGo);
        Assert.Equal("Rat", rat.GetComponent<Mob>().creatureID);
        Assert.Equal(new Vector2Int(7, 6), Cell(Player.transform));

        Load("floor_catacombs");
        Floor floor = Gen.GEN.floor;
        Vector2Int wall = Enumerable.Range(0, floor.GetWidth()).SelectMany(x => Enumerable.Range(0, floor.GetHeight()).Select(y => new Vector2Int(x, y)))
            .First(p => floor.GetTile(p.x, p.y) == c.TileTypes.wall);
        GameObject breakable = Kit.Live(Kit.Obj("BreakableWall"));
        breakable.transform.position = new Vector3(wall.x, wall.y);
        breakable.AddComponent<ChangeFloorMap>().OnDestroyType = c.TileTypes.floor;
        Object.Destroy(breakable);
        Frames(1);
        Assert.Equal(c.TileTypes.floor, floor.GetTile(wall.x, wall.y));
        NoErrors();
    }

    [Fact]
    public void J11_StairsLeadDownTheFloors_ThenToTheBoss_AndTheBossStairsUnlockThePrison()
    {
        PlayerPrefs.SetInt("curDeep", 1);
        Load("floor_catacombs");
        Random.InitState(0);
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        Assert.Equal(2, PlayerPrefs.GetInt("curDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        Assert.Equal(2, GameManager.Instance.curDungLvl);
        AssertFloorPlayable();

        PlayerPrefs.SetInt("curDeep", 5);
        Load("floor_catacombs");
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        RunUntil("floor_catacombsBoss");
        Assert.True(GameManager.Instance.BossArena);
        Assert.Equal(1, PlayerPrefs.GetInt("curDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("catacombsBoss", 0));

        GameObject exit = Gen.GEN.stairsOnThisFloor;
        exit.SetActive(true);
        Frames(1);
        Random.InitState(0);
        Use(exit.GetComponent<UsableObject>());
        RunUntil("floor_prison");
        Assert.Equal(1, FileBasedPrefs.GetInt("prison", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("catacombsEndless", 0));
        Assert.Equal(2, FileBasedPrefs.GetInt("realDeep", 0));
        Assert.Equal(Locations.prison, GameManager.Instance.location);
        NoErrors();
    }

    [Fact]
    public void J12_ADetourToTheTraderReturnsThroughItsStairsToThePreviousFloor()
    {
        Load("floor_catacombs");
        Random.InitState(14);
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("prevLocation"));
        RunUntil("_shop");
        Assert.Equal(Locations._shop, GameManager.Instance.location);
        Assert.Equal(new Vector2Int(7, 6), Cell(Player.transform));
        Assert.NotNull(Object.FindObjectOfType<UO_Shop>());

        Random.InitState(0);
        Use(GameObject.FindGameObjectWithTag("Stairs").GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        Assert.False(PlayerPrefs.HasKey("prevLocation"));
        Assert.Equal(2, PlayerPrefs.GetInt("curDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        AssertFloorPlayable();
        NoErrors();
    }

    [Fact]
    public void J13_AGateOutSavesTheFloor_AndTheGateBackRestoresIt()
    {
        // A room without a generator (one would restore the saved floor there).
        EngineHost.RegisterScene("gate_room", () =>
        {
            GameObject fading = Kit.Obj("Fading");
            Fading fade = fading.AddComponent<Fading>();
            (fade.fadeImage, fade.duration) = (Kit.Ui<Image>("Fade", fading.transform), 1f);
            Kit.Live(fading);
            GameObject gc = Kit.Obj("GameController");
            GameManager gm = gc.AddComponent<GameManager>();
            (gm.UseButton, gm.MoneyText, gm.GemsText) = (Kit.Button("Use", gc.transform, null), Kit.Ui<Text>("Money", gc.transform), Kit.Ui<Text>("Gems", gc.transform));
            Kit.Live(gc);
            Kit.Live(Usable<UO_Move_to_Location>(Vector3.zero).gameObject).GetComponent<UO_Move_to_Location>()._returnToDungeon = true;
        });
        Load("floor_catacombs");
        bool[,] cells = Gen.GEN.floor.GetBoolMap();
        Vector2Int at = Cell(Player.transform);
        int mobs = GameManager.Instance.mobsCount;
        UO_Move_to_Location gate = Usable<UO_Move_to_Location>(Player.transform.position);
        gate.targetSceneID = "gate_room";
        Kit.Live(gate.gameObject);
        Frames(1);
        Random.InitState(0);
        Use(gate);
        Assert.True(DungeonSaving.HaveSave());
        RunUntil("gate_room");
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("prevLocation"));
        Assert.Equal(1, PlayerPrefs.GetInt("helloFromGates", 0));

        Random.InitState(0);
        Use(Object.FindObjectOfType<UO_Move_to_Location>());
        RunUntil("floor_catacombs");
        Assert.Equal(cells, Gen.GEN.floor.GetBoolMap());
        Assert.Equal(at, Cell(Player.transform));
        Assert.Equal(mobs, GameManager.Instance.mobsGo.Count);
        Assert.False(DungeonSaving.HaveSave());
        Assert.Equal(0, PlayerPrefs.GetInt("helloFromGates", 1));
        NoErrors();
    }

    [Fact]
    public void J14_TheUseButtonTogglesADoor_RefusesALockedOne_AndALeverCyclesItsObjects()
    {
        Load("_shop");
        Vector3 at = Player.transform.position;
        UO_Door door = Usable<UO_Door>(at);
        (door.Opened, door.Closed) = (Child(door, "Opened"), Child(door, "Closed"));
        UO_Door locked = Usable<UO_Door>(at);
        (locked.Opened, locked.Closed, locked.needKey) = (Child(locked, "Opened"), Child(locked, "Closed"), true);
        UO_Switch lever = Usable<UO_Switch>(at);
        (lever.LeverAct, lever.LeverDeact) = (Child(lever, "Act"), Child(lever, "Deact"));
        lever.objects = new[] { Child(lever, "A"), Child(lever, "B") };
        foreach (IUO iuo in new IUO[] { door, locked, lever })
            Kit.Live(iuo.gameObject);
        Frames(1);

        Use(door);
        Assert.True(door.Opened.activeSelf);
        Assert.False(door.Closed.activeSelf);
        Assert.False(GameManager.Instance.UseButton.gameObject.activeSelf);
        Use(door);
        Assert.False(door.Opened.activeSelf);
        Assert.True(door.Closed.activeSelf);

        locked.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.False(GameManager.Instance.UseButton.gameObject.activeSelf);

        Assert.DoesNotContain(lever.objects, o => o.activeSelf);
        Use(lever);
        Assert.Equal(new[] { true, false }, lever.objects.Select(o => o.activeSelf));
        Assert.True(lever.LeverDeact.activeSelf);
        Use(lever);
        Assert.Equal(new[] { false, true }, lever.objects.Select(o => o.activeSelf));
        Assert.True(lever.LeverAct.activeSelf);
        NoErrors();
    }

    [Fact]
    public void J15_TheAltarBuffsItsUserUntilItsCooldown_AndTheSummoningAltarGivesPets()
    {
        Load("_shop");
        Vector3 at = Player.transform.position;
        UO_Altar altar = Object.Instantiate(Prefabs.Altar, at, Quaternion.identity).GetComponent<UO_Altar>();
        altar.timeUseOffset = 1f;
        Frames(1);
        Use(altar);
        Assert.True(Player.BuffsContains(Prefabs.DamageBuff));
        altar.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.False(GameManager.Instance.UseButton.gameObject.activeSelf);
        Frames(60);
        Use(altar);

        PlayerPrefs.SetInt("curDeep", 2);
        UO_AltarSpawnCreature summon = Usable<UO_AltarSpawnCreature>(at);
        summon.creatures = new[]
        {
            new RandomCreature { creatures = new[] { Prefabs.Pets[0].GetComponent<Mob>() }, minFloor = 0, time = 10f },
            new RandomCreature { creatures = new[] { Prefabs.Mobs[0].GetComponent<Mob>() }, minFloor = 2, time = 10f },
        };
        summon.creatureFaction = c.Factions.PLAYER;
        summon.buff = ((PlayerController)Player.ctrl).BersRage;
        Kit.Live(summon.gameObject);
        Frames(1);
        at = Player.transform.position;
        Use(summon);
        Mob dog = Object.FindObjectsOfType<Mob>().Single(m => m.creatureID == "dog");
        Assert.True(Vector2.Distance(dog.transform.position, at) <= 2.5f);
        Assert.True(((PlayerController)Player.ctrl).HasPets());
        Assert.Equal(LayerMask.NameToLayer("Pets"), dog.gameObject.layer);
        Assert.Equal(0, dog.mobPrice);
        Assert.Contains(Player.buffsList, e => e is Buff b && b.buffType == BuffTypes.Rage && b.time == 10f);
        NoErrors();
    }

    [Fact]
    public void J16_SpikesHurtACreatureByItsShareOfHp_AndApplyTheirDebuff()
    {
        Load("_shop");
        GameObject trap = Kit.Obj("Spikes");
        trap.transform.position = Player.transform.position;
        TrapSpikesTrigger spikes = trap.AddComponent<TrapSpikesTrigger>();
        (spikes.damage, spikes.debuff) = (5f, Prefabs.Stun);
        Kit.Live(trap);
        Frames(1);
        float hp = Player.HP_cur;
        trap.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.Equal(hp - (Player.HP_max * 0.08f + 5f * 0.9f), Player.HP_cur, 3);
        Assert.True(Player.BuffsContainsType(DebuffTypes.Stun));
        NoErrors();
    }

    [Fact]
    public void J17_SpawnersAddMobsNearThePlayerUpToTheirLimit_ByLocationFallingBackToPrison()
    {
        Load("_shop");
        Vector3 at = Player.transform.position + new Vector3(2, 0);
        GameObject go = Kit.Obj("Spawner");
        go.transform.position = at;
        Spawner spawner = go.AddComponent<Spawner>();
        (spawner.mobs, spawner.timer, spawner.spawnChance, spawner.range) = (new[] { Prefabs.Mobs[1] }, 0.1f, 1f, 1f);
        (spawner.maxCreatures_OneTime, spawner.obstacles) = (2, 1 << Prefabs.WallLayer);
        Kit.Live(go);
        GameObject go2 = Kit.Obj("SpawnerByLocation");
        go2.transform.position = at;
        SpawnerByLocation byLocation = go2.AddComponent<SpawnerByLocation>();
        GameObject[] skeleton = { Prefabs.Mobs[0] };
        (byLocation.mobsCatacombs, byLocation.mobsCrypt, byLocation.mobsGarden, byLocation.mobsHill, byLocation.mobsBorderlands) = (skeleton, skeleton, skeleton, skeleton, skeleton);
        byLocation.mobsPrison = new[] { Prefabs.Mobs[2] };
        (byLocation.timer, byLocation.spawnChance, byLocation.range, byLocation.chanceToGenerateFromOtherLocation) = (0.1f, 1f, 1f, 0f);
        (byLocation.maxCreatures_All, byLocation.obstacles) = (1, 1 << Prefabs.WallLayer);
        Kit.Live(go2);
        Frames(100);

        List<Mob> mobs = GameManager.Instance.mobsGo.Select(m => m.GetComponent<Mob>()).ToList();
        Assert.Equal(new[] { "BanditArcher", "Rat", "Rat" }, mobs.Select(m => m.creatureID).OrderBy(n => n));
        Assert.All(mobs, m => Assert.True(Vector2.Distance(m.transform.position, at) <= 1.5f));
        Assert.Equal(c.Factions.Monster, mobs.First(m => m.creatureID == "BanditArcher").faction);
        NoErrors();
    }

    [Fact]
    public void J41_ObjectsRemovedBeforeAGateStayRemovedWhenTheRoomReloads()
    {
        EngineHost.RegisterScene("vault", () =>
        {
            GameObject tsm = Kit.Obj("TSM");
            tsm.AddComponent<TempSavingManager>().objects.Add(new TempSavingManager.TempSavingObject { key = "chest", go = new GameObject("Chest") });
            Kit.Live(tsm);
        });
        Load("vault");
        Object.Destroy(GameObject.Find("Chest"));
        Frames(1);
        PlayerPrefs.SetInt("helloFromGates", 1);
        Object.FindObjectOfType<TempSavingManager>().OnDestroyFunction();
        Assert.Equal(-1, PlayerPrefs.GetInt("tso_chest", 0));

        Load("vault");
        Assert.False(Object.FindObjectOfType<TempSavingManager>().objects[0].go.activeSelf);
        Assert.Equal("chest:", PlayerPrefs.GetString("tso__LIST"));
        PlayerPrefs.SetInt("helloFromGates", 0);
        Load("vault");
        Assert.True(GameObject.Find("Chest").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("tso_chest", -1));
        NoErrors();
    }

    // Rooms of the generated floor (the generator keeps them to itself).
    static List<Generation.Room> Rooms() =>
        (List<Generation.Room>)typeof(Generation).GetField("rooms", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Gen.GEN);

    [Fact]
    public void Mobs_StayWithinTheFloorCapScaledOnAwake_AndTheRoomCap_AndOutOfTheStartRoom()
    {
        EngineHost.RegisterScene("floor_crypt", () => Dungeon.BuildGameController(Constants.MapTypes.CRYPT, g =>
            (g.maxMobsDefault, g.maxMobsAtRoom, g.roomsCount) = (5, 2, 8)));
        for (int seed = 0; seed < 4; seed++)
        {
            Random.InitState(seed);
            Load("floor_crypt");
            Assert.Equal(7, Gen.maxMobsDefault);
            List<Vector3> mobs = GameManager.Instance.mobsGo.Select(m => m.transform.position).ToList();
            Assert.InRange(mobs.Count, 1, 7);
            Assert.Equal(mobs.Count, GameManager.Instance.mobsCount);
            foreach (Generation.Room room in Rooms())
            {
                int inside = mobs.Count(p => p.x >= room.x && p.x < room.x + room.width && p.y >= room.y && p.y < room.y + room.height);
                bool start = Player.transform.position.x >= room.x && Player.transform.position.x < room.x + room.width
                    && Player.transform.position.y >= room.y && Player.transform.position.y < room.y + room.height;
                Assert.InRange(inside, 0, start ? 0 : 2);
            }
        }
        NoErrors();
    }

    [Fact]
    public void Stairs_OnFloorFiveOfAnEndlessRun_GoOnDownInsteadOfToTheBoss()
    {
        PlayerPrefs.SetInt("Endless", 1);
        PlayerPrefs.SetInt("curDeep", 5);
        Load("floor_catacombs");
        Random.InitState(0);
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        Assert.Equal(6, GameManager.Instance.curDungLvl);
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        Assert.Equal(0, FileBasedPrefs.GetInt("catacombsBoss", 0));
        NoErrors();
    }
}
