/*
 * Runs the game's dungeon code inside the engine host and checks what it builds: generated floors
 * and their save and restore, a floor received over the network, the dressing of prebuilt rooms,
 * stairs and gates between scenes, usable objects, traps and spawners. Tests seed Unity's Random,
 * load a scene with Load or wait for one with RunUntil, then act as the player through Use and the
 * base class's StepOnto and walking helpers. AssertFloorPlayable is the shared check on a
 * generated floor, and Generated retries seeds until the generator places a wanted component.
 * PlayerPrefs and FileBasedPrefs carry state from one load to the next, so tests set keys before a
 * load and read them after it.
 */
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
    /// <summary>
    /// Runs after the base constructor has reset the engine, so each test registers the prefabs,
    /// menus and dungeon scenes anew before it loads anything.
    /// </summary>
    public DungeonTests()
    {
        Prefabs.Register();
        Menus.Register();
        Dungeon.Register();
    }

    /// <summary>
    /// Fails if the host logged any error during the test. Most tests end with it, so an exception
    /// thrown inside a frame can't pass unnoticed behind assertions that held.
    /// </summary>
    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    /// <summary>
    /// The frames that follow LoadScene let the new scene's objects run their start-up before the
    /// caller inspects the scene. Ten frames is the default.
    /// </summary>
    static void Load(string scene, int frames = 10)
    {
        SceneManager.LoadScene(scene);
        Frames(frames);
    }

    // Runs frames until the scene is loaded and has run a few frames (fades and the loading screen
    // take some).
    static void RunUntil(string scene)
    {
        // This loop waits for the loading screen first, so the check on the target name can't pass
        // on the scene still showing before the switch. That matters when stairs lead from a scene
        // back to one of the same name. Each loop stops after 2000 frames at most.
        for (int i = 0; i < 2000 && SceneManager.GetActiveScene().name != "_loadingScreen"; i++)
            Frames(1);
        for (int i = 0; i < 2000 && SceneManager.GetActiveScene().name != scene; i++)
            Frames(1);
        // Fails here if the target scene was never reached within the frame cap.
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Frames(5);
    }

    // Walks onto the object, stepping off the floor first so its trigger is entered anew, then the use button.
    static void Use(Component usable)
    {
        // The player is moved to the object through StepOnto, and the use button must show once it
        // stands there. If it doesn't, the object did not offer itself for use and the test fails
        // before clicking.
        StepOnto(Player.transform, usable.transform.position);
        Assert.True(GameManager.Instance.UseButton.gameObject.activeSelf);
        // Invoking onClick runs the button's listeners as a click would.
        GameManager.Instance.UseButton.onClick.Invoke();
    }

    // Loads the catacombs floor with seeds 1, 2, ... until its generator has placed a T (one that matches).
    static T Generated<T>(System.Func<T, bool> which = null) where T : Component
    {
        // Every seed from 1 to 39 reloads the whole floor. Because each attempt uses a fixed seed,
        // the same floor comes back on every run. If none of the 39 floors holds a match, the test
        // fails with the message below.
        for (int seed = 1; seed < 40; seed++)
        {
            Random.InitState(seed);
            Load("floor_catacombs");
            // With no filter given, any T counts as a match.
            if (Object.FindObjectsOfType<T>().FirstOrDefault(which ?? (_ => true)) is T found)
                return found;
        }
        throw new Xunit.Sdk.XunitException("no " + typeof(T).Name + " generated");
    }

    static GenerationManager Gen => GenerationManager.Instance;
    static Character Player => GameManager.Instance.Player_Mine();
    /// <summary>
    /// Rounds each coordinate to the nearest integer. The player placed at (7, 5.5) in the ambush
    /// room counts as cell (7, 6), which is the cell the tests expect.
    /// </summary>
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
        // The passage map's first dimension must be the floor's width, since cells are read as [x,
        // y].
        Assert.Equal(floor.GetWidth(), map.GetLength(0));
        Vector2Int start = Cell(Player.transform);
        // The player must start on a walkable cell.
        Assert.True(map[start.x, start.y]);
        int cells = 0;
        foreach (bool b in map)
            if (b) cells++;
        // The walkable count must equal the number of cells reached from the player, so the floor
        // is a single connected region with no cut-off room.
        Assert.Equal(cells, Reachable(map, start).Count);
        GameObject stairs = GameObject.FindGameObjectWithTag("Stairs");
        Vector2Int s = Cell(stairs.transform);
        // The stairs are checked against the floor's tiles rather than the passage map.
        Assert.Equal(c.TileTypes.floor, floor.GetTile(s.x, s.y));
        // Exactly one sprite named Floor per walkable cell, so the laid tiles and the passage map
        // agree.
        Assert.Equal(cells, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.sprite && r.sprite.name == "Floor"));
        // Walls close the floor all round (diagonals too), and each wall cell has its wall tile.
        int walls = 0;
        for (int x = 0; x < floor.GetWidth(); x++)
            for (int y = 0; y < floor.GetHeight(); y++)
            {
                if (floor.GetTile(x, y) == c.TileTypes.wall)
                    walls++;
                // Every cell of the 3 by 3 block around each floor cell must be something other
                // than background, so no floor cell touches the void, not even at a corner.
                if (floor.GetTile(x, y) == c.TileTypes.floor)
                    for (int dx = -1; dx <= 1; dx++)
                        for (int dy = -1; dy <= 1; dy++)
                            Assert.NotEqual(c.TileTypes.bg, floor.GetTile(x + dx, y + dy));
            }
        // One object tagged Wall per wall tile.
        Assert.Equal(walls, GameObject.FindGameObjectsWithTag("Wall").Length);
    }

    [Fact]
    public void J9_CatacombsFloor_RoomsJoinedPlayerMobsAndStairsOnFloorCells()
    {
        Load("floor_catacombs");
        AssertFloorPlayable();
        var mobs = GameManager.Instance.mobsGo;
        // The spawned mob count must lie between 1 and the generator's cap.
        Assert.InRange(mobs.Count, 1, Gen.maxMobsDefault);
        // Breakables, decorations and wall torches (on the face of a wall over a floor cell); no gate before the boss is reached.
        Assert.NotEmpty(Object.FindObjectsOfType<Container>());
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.sprite && r.sprite.name == "Bones");
        // A torch sits on a tile boundary. The tile half a unit above it must be wall and the tile
        // half a unit below it must be floor. For a torch at y = 4.5 that reads tile y 5, then
        // tile y 4.
        Assert.All(Object.FindObjectsOfType<UO_Torch>(), t => Assert.Equal((c.TileTypes.wall, c.TileTypes.floor),
            (Gen.GEN.floor.GetTile((int)t.transform.position.x, (int)(t.transform.position.y + 0.5f)), Gen.GEN.floor.GetTile((int)t.transform.position.x, (int)(t.transform.position.y - 0.5f)))));
        Assert.Null(Object.FindObjectOfType<UO_Move_to_Location>());
        NoErrors();
    }

    [Fact]
    public void J9_CaveFloor_EitherCaveKindIsPlayable()
    {
        // Several seeds are used, so more than one generated tomb layout must pass the same
        // playability check.
        foreach (int seed in new[] { 1, 2, 3, 4 })
        {
            Random.InitState(seed);
            Load("floor_tomb");
            AssertFloorPlayable();
        }
        NoErrors();
    }

    [Fact]
    public void J9_AFloorSentByTheMasterClient_IsTakenAtItsOwnSize()
    {
        Load("floor_catacombs");
        // The floor generated by this first load is the one that will be sent.
        bool[,] map = Gen.GEN.floor.GetBoolMap();
        // The floor as SendFloor writes it: each cell followed by a comma, each row by a colon.
        string sent = string.Concat(Enumerable.Range(0, map.GetLength(0))
            .Select(y => string.Concat(Enumerable.Range(0, map.GetLength(1)).Select(x => map[y, x] ? "1," : "0,")) + ":"));
        // A second load gives a freshly generated floor for the received one to replace.
        Load("floor_catacombs");
        // The event is handed straight to GenerateSync.OnEvent, just as one arriving from the
        // network would be.
        GameManager.Instance.GetComponent<GenerateSync>().OnEvent(new ExitGames.Client.Photon.EventData { Code = (byte)PR_RaiseEvents.event_sendFloor, CustomData = sent });
        // WasGetBoolMap shows the generator took the received map rather than keeping its own.
        Assert.True(Gen.GEN.WasGetBoolMap);
        Assert.Equal(map, Gen.GEN.floor.GetBoolMap());
        NoErrors();
    }

    [Fact]
    public void J9_ThePalacesManualRoomsArePickedByTheirWeights()
    {
        PalaceRoom Room(string name)
        {
            PalaceRoom room = new GameObject(name).AddComponent<PalaceRoom>();
            // Every test room gets the same door value, so only the weights set below tell Hall
            // and Vault apart.
            room.DoorNorth = 2;
            return room;
        }
        var rooms = new[]
        {
            new ManualRoomChances { ManualRoom = Room("Hall"), value = 5 },
            new ManualRoomChances { ManualRoom = Room("Vault"), value = 3 }
        };
        Random.InitState(3);
        // The weights are 5 and 3, so about 3/8 of 4000 draws, or 1500, should be Vault. The
        // asserted range allows 150 either way. Draws are compared by the returned object's name.
        int vaults = Enumerable.Range(0, 4000).Count(_ => ManualRoomChances.GetRandomItem(rooms).name == "Vault");
        // 3 of 8.
        Assert.InRange(vaults, 1350, 1650);
    }

    [Fact]
    public void J41_SavedFloorIsRestoredByTheGeneratorAndTheSaveRemoved()
    {
        UO_Altar altar = Generated<UO_Altar>();
        bool[,] cells = Gen.GEN.floor.GetBoolMap();
        Vector2Int at = Cell(altar.transform), stairs = Cell(Gen.GEN.stairsOnThisFloor.transform);
        int mobs = GameManager.Instance.mobsCount, props = Object.FindObjectsOfType<Container>().Length;
        // Using the altar marks it used and leaves the player standing on its cell, which is the
        // position the save records.
        Use(altar);
        // A Helmet drop lying on the altar's cell checks that items on the floor are saved too.
        Prefabs.Helmet.CreateDrop(altar.transform.position).GetComponent<ItemDrop>().Init(0f);
        Frames(10);
        // Destroyed objects and new drops need the frames above to settle before the save is
        // taken.
        Object.FindObjectOfType<DungeonSaving>().SaveFloor(true);
        // NeedLoading set to 1 makes the next load of the floor restore the save instead of
        // generating a new floor.
        FileBasedPrefs.SetInt("NeedLoading", 1);
        Assert.True(DungeonSaving.HaveSave());

        // The restored floor must match the saved one in layout, player cell, stairs, mob counts,
        // container count, the single drop and the altar's used state.
        Load("floor_catacombs");
        Assert.Equal(cells, Gen.GEN.floor.GetBoolMap());
        Assert.Equal(at, Cell(Player.transform));
        Assert.Equal(stairs, Cell(Gen.GEN.stairsOnThisFloor.transform));
        Assert.Equal(mobs, GameManager.Instance.mobsCount);
        Assert.Equal(mobs, GameManager.Instance.mobsGo.Count);
        Assert.Equal(props, Object.FindObjectsOfType<Container>().Length);
        ItemDrop drop = Assert.Single(Object.FindObjectsOfType<ItemDrop>());
        Assert.Equal(at, Cell(drop.transform));
        Assert.Equal("Helmet", drop.item.Name);
        Assert.True(Assert.Single(Object.FindObjectsOfType<UO_Altar>()).used);
        // Restoring consumes the save and clears the NeedLoading flag.
        Assert.False(DungeonSaving.HaveSave());
        Assert.Equal(0, FileBasedPrefs.GetInt("NeedLoading", 0));
        AssertFloorPlayable();
        NoErrors();
    }

    [Fact]
    public void J41_AFloorSavedWithNoStairsLeft_GetsItsMobsBack()
    {
        Load("floor_catacombs");
        int mobs = GameManager.Instance.mobsCount;
        // Destroy takes effect at the end of the frame, so one frame runs before the save.
        Object.Destroy(Gen.GEN.stairsOnThisFloor);
        Frames(1);
        Object.FindObjectOfType<DungeonSaving>().SaveFloor(true);
        FileBasedPrefs.SetInt("NeedLoading", 1);

        Load("floor_catacombs");
        // The missing stairs stay missing after the restore, but the mobs still come back in full.
        Assert.Null(GameObject.FindGameObjectWithTag("Stairs"));
        Assert.Equal(mobs, GameManager.Instance.mobsCount);
        Assert.Equal(mobs, GameManager.Instance.mobsGo.Count);
        NoErrors();
    }

    [Fact]
    public void J10_SideRoomIsDressedForTheStoredLocation_AndADestroyedCellIsMarked()
    {
        GameObject prisonWall = Kit.Prefab("PrisonWall"), catacombsWall = Kit.Prefab("CatacombsWall");
        // The ambush room is built with one RandomTile and one RandomMob, each holding a prison
        // choice and a catacombs choice. The stored location decides which choice is used.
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
        // With floor_prison stored as the location, the prison choices are expected.
        FileBasedPrefs.SetString("loc", "floor_prison");
        Load("_ambush");
        // Both placeholders are removed once they have been replaced.
        Assert.Null(Object.FindObjectOfType<RandomTile>());
        Assert.Null(Object.FindObjectOfType<RandomMob>());
        Assert.Equal(new Vector3(3, 3), GameObject.Find("PrisonWall(Clone)").transform.position);
        Assert.Null(GameObject.Find("CatacombsWall(Clone)"));
        // The single mob comes from the prison list, and the test expects it to be the Rat.
        GameObject rat = Assert.Single(GameManager.Instance.mobsGo);
        Assert.Equal("Rat", rat.GetComponent<Mob>().creatureID);
        Assert.Equal(new Vector2Int(7, 6), Cell(Player.transform));
        // The host's own ambush room holds the prison's mobs.
        Load("_ambush2");
        Assert.Equal(3, GameManager.Instance.mobsGo.Count);
        Assert.All(GameManager.Instance.mobsGo, m => Assert.Equal("BanditArcher", m.GetComponent<Mob>().creatureID));
        // Come from the water dungeon's boss floor, it holds the water dungeon's mobs.
        FileBasedPrefs.SetString("loc", "floor_waterDungBoss");
        Load("_ambush2");
        Assert.Equal(3, GameManager.Instance.mobsGo.Count);
        Assert.All(GameManager.Instance.mobsGo, m => Assert.Equal("Rat", m.GetComponent<Mob>().creatureID));

        Load("floor_catacombs");
        Floor floor = Gen.GEN.floor;
        // Scans columns from x = 0 upward and takes the first wall tile found.
        Vector2Int wall = Enumerable.Range(0, floor.GetWidth()).SelectMany(x => Enumerable.Range(0, floor.GetHeight()).Select(y => new Vector2Int(x, y)))
            .First(p => floor.GetTile(p.x, p.y) == c.TileTypes.wall);
        GameObject breakable = Kit.Live(Kit.Obj("BreakableWall"));
        breakable.transform.position = new Vector3(wall.x, wall.y);
        // ChangeFloorMap is set to write a floor tile into the map when its object is destroyed.
        breakable.AddComponent<ChangeFloorMap>().OnDestroyType = c.TileTypes.floor;
        Object.Destroy(breakable);
        // The tile changes only once Destroy has taken effect at the end of the frame.
        Frames(1);
        Assert.Equal(c.TileTypes.floor, floor.GetTile(wall.x, wall.y));
        NoErrors();
    }

    [Fact]
    public void J10_EdgeTilesLaidInARoom_PickTheirSpritesOnceAllHaveWoken_AtRandomAmongTheirSides()
    {
        Sprite a = Kit.Sprite("EdgeA"), b = Kit.Sprite("EdgeB"), own = Kit.Sprite("Own");
        // Each tile starts with its own sprite, and every side list holds only a. Only the single
        // list differs between tiles.
        SpriteOverride Tile(Vector3 at, Sprite[] single)
        {
            GameObject go = new GameObject("Edge");
            go.transform.position = at;
            go.AddComponent<SpriteRenderer>().sprite = own;
            SpriteOverride tile = go.AddComponent<SpriteOverride>();
            tile.defaults = tile.TopLeftSprites = tile.TopSprites = tile.TopRightSprites = tile.LeftSprites = tile.RightSprites
                = tile.DownLeftSprites = tile.DownSprites = tile.DownRightSprites = new[] { a };
            tile.SingleSprites = single;
            return tile;
        }
        var tiles = new List<SpriteOverride>();
        // The room's lone edge tiles lie in the scene beside the GameController; one has no sprites of its own kind.
        EngineHost.RegisterScene("_ambush", () =>
        {
            Dungeon.BuildGameController(Constants.MapTypes._AMBUSH, g => (g.useCustomCP, g.customCharacterPosition) = (true, new Vector2(7, 5.5f)));
            // The tiles are two units apart, so none touches another and each one picks from its
            // single list.
            for (int x = 0; x < 8; x++)
                tiles.Add(Tile(new Vector3(2 * x, 2), new[] { a, b }));
            // This ninth tile has an empty single list, so it has nothing to pick.
            tiles.Add(Tile(new Vector3(2, 6), new Sprite[0]));
        });
        // The seed fixes the random picks, so the assertion that b appears holds on every run.
        Random.InitState(5);
        Load("_ambush");
        List<Sprite> picked = tiles.Take(8).Select(t => t.GetComponent<SpriteRenderer>().sprite).ToList();
        Assert.All(picked, p => Assert.Contains(p, new[] { a, b }));
        // At least one b proves the pick is random among the single sprites, not always the first
        // one.
        Assert.Contains(b, picked);
        // The tile with nothing to pick keeps the sprite it was created with.
        Assert.Equal(own, tiles[8].GetComponent<SpriteRenderer>().sprite);
        NoErrors();
    }

    [Fact]
    public void J11_StairsLeadDownTheFloors_ThenToTheBoss_AndTheBossStairsUnlockThePrison()
    {
        PlayerPrefs.SetInt("curDeep", 1);
        Load("floor_catacombs");
        // The seed is set after the load, so the roll made when the stairs are used is fixed. Seed
        // 14 instead sends the player to the trader's room in the tests below.
        Random.InitState(0);
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        // The descent raises curDeep and the dungeon level to 2 and records realDeep as 1.
        Assert.Equal(2, PlayerPrefs.GetInt("curDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        Assert.Equal(2, GameManager.Instance.curDungLvl);
        AssertFloorPlayable();

        // From floor 5 the same stairs lead to the boss floor.
        PlayerPrefs.SetInt("curDeep", 5);
        Load("floor_catacombs");
        Random.InitState(0);
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        RunUntil("floor_catacombsBoss");
        Assert.True(GameManager.Instance.BossArena);
        // Reaching the boss resets curDeep to 1 and sets the catacombsBoss flag.
        Assert.Equal(1, PlayerPrefs.GetInt("curDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("catacombsBoss", 0));
        Assert.Null(Object.FindObjectOfType<UO_Move_to_Location>());

        GameObject exit = Gen.GEN.stairsOnThisFloor;
        // The test switches the boss floor's stairs on itself, then lets a frame pass before using
        // them.
        exit.SetActive(true);
        Frames(1);
        Random.InitState(0);
        Use(exit.GetComponent<UsableObject>());
        RunUntil("floor_prison");
        // Leaving the boss floor unlocks the prison and the endless catacombs and raises realDeep
        // to 2.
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
        // prevLocation is written as the stairs are used, before the scene changes.
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("prevLocation"));
        RunUntil("_shop");
        Assert.Equal(Locations._shop, GameManager.Instance.location);
        Assert.Equal(new Vector2Int(7, 6), Cell(Player.transform));
        Assert.NotNull(Object.FindObjectOfType<UO_Shop>());

        Random.InitState(0);
        Use(GameObject.FindGameObjectWithTag("Stairs").GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        // Coming back through the trader's stairs clears prevLocation and lands one floor deeper.
        Assert.False(PlayerPrefs.HasKey("prevLocation"));
        Assert.Equal(2, PlayerPrefs.GetInt("curDeep", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        AssertFloorPlayable();

        // The treasury's doors are locked until the plate below each is walked on.
        Load("_treasury1");
        LM_TreasuryManager treasury = Object.FindObjectOfType<LM_TreasuryManager>();
        // The left door starts closed.
        Assert.False(treasury.doorLeft.Opened.activeSelf);
        StepOnto(Player.transform, treasury.doorLeft.transform.position);
        // Standing at the locked door shows no use button.
        Assert.False(GameManager.Instance.UseButton.gameObject.activeSelf);
        // Stepping onto the trigger whose event is OpenDoorLeft unlocks only the left door.
        StepOnto(Player.transform, Object.FindObjectsOfType<TriggerEvent>().Single(t => t.Event == "OpenDoorLeft").transform.position);
        Assert.False(treasury.doorLeft.needKey);
        Assert.True(treasury.doorRight.needKey);
        // The left door can be used only now that it no longer needs a key.
        Use(treasury.doorLeft);
        Assert.True(treasury.doorLeft.Opened.activeSelf);
        Assert.False(treasury.doorLeft.Closed.activeSelf);
        NoErrors();
    }

    [Fact]
    public void J13_TheGateToTheLairSavesTheFloor_AndTheWayBackRestoresIt()
    {
        // With the catacombs boss already beaten, the floor holds a gate.
        FileBasedPrefs.SetInt("catacombsBoss", 1);
        Load("floor_catacombs");
        bool[,] cells = Gen.GEN.floor.GetBoolMap();
        Vector2Int at = Cell(Player.transform);
        int mobs = GameManager.Instance.mobsCount;
        UO_Move_to_Location gate = Object.FindObjectOfType<UO_Move_to_Location>();
        Random.InitState(0);
        Use(gate);
        // The floor is saved as soon as the gate is used, before the scene changes.
        Assert.True(DungeonSaving.HaveSave());
        RunUntil("floor_catacombsBoss");
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("prevLocation"));
        Assert.Equal(1, PlayerPrefs.GetInt("helloFromGates", 0));

        // The lair's own gate leads back to the saved floor.
        Use(Object.FindObjectOfType<UO_Move_to_Location>());
        RunUntil("floor_catacombs");
        // The way back restores the saved floor, consumes the save and clears helloFromGates.
        Assert.Equal(cells, Gen.GEN.floor.GetBoolMap());
        Assert.Equal(at, Cell(Player.transform));
        Assert.Equal(mobs, GameManager.Instance.mobsGo.Count);
        Assert.False(DungeonSaving.HaveSave());
        Assert.Equal(0, PlayerPrefs.GetInt("helloFromGates", 1));
        NoErrors();
    }

    [Fact]
    public void J13_AGateThatRollsASideRoom_KeepsTheFloorSave_AndTheRoomsStairsBringTheFloorBack()
    {
        FileBasedPrefs.SetInt("catacombsBoss", 1);
        Load("floor_catacombs");
        bool[,] cells = Gen.GEN.floor.GetBoolMap();
        UO_Move_to_Location gate = Object.FindObjectOfType<UO_Move_to_Location>();
        // Using the gate leaves the player standing on it, so the gate's cell is where the
        // restored player should appear.
        Vector2Int at = Cell(gate.transform);
        // Seed 14 makes the gate roll the trader's room instead of the lair.
        Random.InitState(14);
        Use(gate);
        RunUntil("_shop");
        // The trader's room is built as itself, the player in it, and the floor's save waits.
        Assert.Equal(new Vector2Int(7, 6), Cell(Player.transform));
        Assert.True(DungeonSaving.HaveSave());

        Use(GameObject.FindGameObjectWithTag("Stairs").GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        Assert.Equal(cells, Gen.GEN.floor.GetBoolMap());
        Assert.Equal(at, Cell(Player.transform));
        NoErrors();
    }

    [Fact]
    public void J14_ALitTorchComesDownAsADrop_PickedUpAndRelitFromTheInventory()
    {
        // Only a torch that is lit at load time will do.
        UO_Torch torch = Generated<UO_Torch>(t => t.activeTorch.activeSelf);
        // The spot half a unit below the torch is on the floor side of its wall. The torch is then
        // used with the E key rather than the use button.
        WalkAround(Player.transform, torch.transform.position + new Vector3(0, -0.5f));
        Press(KeyCode.E);
        Assert.False(torch.activeTorch.activeSelf);
        // Exactly one drop holding the torch item must appear.
        ItemDrop drop = Object.FindObjectsOfType<ItemDrop>().Single(d => d.item == Prefabs.TorchItem);
        WalkTo(Player.transform, drop.transform.position);
        Assert.Contains(Player.inventory, i => i.Name == "Torch");

        // Carried, the torch is put back and lit.
        Use(torch);
        Assert.True(torch.activeTorch.activeSelf);
        Assert.DoesNotContain(Player.inventory, i => i.Name == "Torch");
        NoErrors();
    }

    [Fact]
    public void J15_TheAltarBuffsItsUserUntilItsCooldown_AndTheSummoningAltarGivesPets()
    {
        UO_Altar altar = Generated<UO_Altar>();
        // A short timeUseOffset keeps the wait before the altar can be used again within the test.
        altar.timeUseOffset = 1f;
        Use(altar);
        Assert.True(Player.BuffsContains(Prefabs.DamageBuff));
        StepOnto(Player.transform, altar.transform.position);
        // Right after use, the altar offers no use button.
        Assert.False(GameManager.Instance.UseButton.gameObject.activeSelf);
        Frames(60);
        // After 60 frames the shortened wait has passed, and Use requires the button to show
        // again.
        Use(altar);

        // Floor 2: only the first group (from floor 0) qualifies: two risen skeletons for 30 s.
        PlayerPrefs.SetInt("curDeep", 2);
        UO_AltarSpawnCreature summon = Generated<UO_AltarSpawnCreature>();
        Use(summon);
        List<Mob> risen = Object.FindObjectsOfType<Mob>().Where(m => m.creatureID == "NecroSkeleton").ToList();
        Assert.Equal(2, risen.Count);
        Assert.All(risen, m => Assert.True(Vector2.Distance(m.transform.position, summon.transform.position) <= 1.6f));
        Assert.All(risen, m => Assert.Equal(LayerMask.NameToLayer("Pets"), m.gameObject.layer));
        // The risen skeletons join the player's pets and are worth nothing.
        Assert.All(risen, m => Assert.Equal(0, m.mobPrice));
        Assert.True(((PlayerController)Player.ctrl).HasPets());
        Assert.Contains(Player.buffsList, e => e is Buff b && b.buffType == BuffTypes.damageMod && b.time == 30f);
        NoErrors();
    }

    [Fact]
    public void J16_SpikesHurtACreatureByItsShareOfHp_AndApplyTheirDebuff()
    {
        TrapSpikesTrigger spikes = Generated<TrapSpikesTrigger>();
        float hp = Player.HP_cur;
        StepOnto(Player.transform, spikes.transform.position);
        // The expected loss is 8% of max HP plus 3.6, compared to three decimals. With HP_max 100,
        // HP_cur falls from 100 to 88.4.
        Assert.Equal(hp - (Player.HP_max * 0.08f + 4f * 0.9f), Player.HP_cur, 3);
        Assert.True(Player.BuffsContainsType(DebuffTypes.Slowly));
        NoErrors();
    }

    [Fact]
    public void J16_ATrapSpawnedLateInTheRun_TogglesByItsDurations()
    {
        Load("floor_catacombs");
        // 250 frames pass before the trap exists, so it starts late in the run.
        Frames(250);
        GameObject trap = new GameObject("Trap");
        GameObject blades = new GameObject("Blades");
        blades.transform.SetParent(trap.transform);
        // The component is added at run time, so it begins working from the current moment.
        TrapEnableDisable toggle = trap.AddComponent<TrapEnableDisable>();
        (toggle.timeEnabled, toggle.timeDisabled, toggle.ActivatedGo) = (1f, 1f, blades);
        int flips = 0;
        bool on = blades.activeSelf;
        // 0.8 s: one flip as it starts, then it holds for its second.
        for (int i = 0; i < 40; i++)
        {
            Frames(1);
            if (blades.activeSelf != on)
                (flips, on) = (flips + 1, blades.activeSelf);
        }
        Assert.Equal(1, flips);
        NoErrors();
    }

    [Fact]
    public void J17_TheSpawnerAddsMobsOfItsLocationBesideIt_TwoAtATime()
    {
        SpawnerByLocation spawner = Generated<SpawnerByLocation>();
        // The player is moved 10 units to the side of the spawner.
        Player.transform.position = spawner.transform.position + new Vector3(10, 0);
        int before = GameManager.Instance.mobsGo.Count;
        // Each spawn waits out the timer; at two alive the spawner waits for one to go.
        for (int i = 0; i < 3; i++)
        {
            // Setting next to 0 ends the spawner's wait, so each loop gives it one chance to
            // spawn.
            spawner.next = 0f;
            Frames(25);
        }
        // The new mobs are the entries after the count taken before the loop.
        List<Mob> spawned = GameManager.Instance.mobsGo.Skip(before).Select(m => m.GetComponent<Mob>()).ToList();
        // Three chances yield only two mobs, because of the limit of two alive at once.
        Assert.Equal(2, spawned.Count);
        Assert.All(spawned, m => Assert.True(Vector2.Distance(m.transform.position, spawner.transform.position) <= 2.2f));
        Assert.All(spawned, m => Assert.Equal(c.Factions.Monster, m.faction));
        NoErrors();
    }

    [Fact]
    public void J17_ASpawnerWithABody_PutsItsMobsOutsideIt()
    {
        SpawnerByLocation spawner = Generated<SpawnerByLocation>();
        spawner.gameObject.AddComponent<CircleCollider2D>().radius = 0.6f;
        spawner.GetComponent<CircleCollider2D>().isTrigger = true;
        (spawner.maxCreatures_OneTime, spawner.maxCreatures_All, spawner.spawnChance) = (0, 0, 1f);
        Player.transform.position = spawner.transform.position + new Vector3(10, 0);
        int before = GameManager.Instance.mobsGo.Count;
        var at = new List<float>();
        for (int i = 0; i < 15; i++)
        {
            spawner.next = 0f;
            Frames(1);
            // Only mobs beyond those already measured are added, so each distance is taken once,
            // on the frame the mob appears.
            at.AddRange(GameManager.Instance.mobsGo.Skip(before + at.Count).Select(m => Vector2.Distance(m.transform.position, spawner.transform.position)));
        }
        Assert.Equal(15, at.Count);
        // Outside its edge plus 0.15, where the spot was checked (or on the spawner itself when no spot was found).
        Assert.All(at, d => Assert.True(d < 0.001f || d >= 0.75f - 0.001f, "mob at " + d));
        NoErrors();
    }

    [Fact]
    public void J41_ATreasuryChestBrokenAfterAGateStaysGoneWhenTheRoomReloads()
    {
        // Come through a gate (helloFromGates), the stairs out record what is gone for the way back.
        PlayerPrefs.SetInt("helloFromGates", 1);
        PlayerPrefs.SetString("prevLocation", "floor_catacombs");
        Load("_treasury1");
        // The container left of x = 7 is the left chest.
        Object.FindObjectsOfType<Container>().Single(c => c.transform.position.x < 7).SetDamage(1f, false, true);
        Frames(1);
        // Taking the stairs after a gate arrival records each chest's state under a tso_ key: -1
        // for the broken left chest and 0 for the intact right one.
        Use(GameObject.FindGameObjectWithTag("Stairs").GetComponent<UsableObject>());
        Assert.Equal(-1, PlayerPrefs.GetInt("tso_treasuryChestLeft", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("tso_treasuryChestRight", -1));

        PlayerPrefs.SetInt("helloFromGates", 1);
        Load("_treasury1");
        // Back through the gate, only the right chest is built, and tso__LIST names both chests.
        Assert.Single(Object.FindObjectsOfType<Container>());
        Assert.Equal("treasuryChestLeft:treasuryChestRight:", PlayerPrefs.GetString("tso__LIST"));
        PlayerPrefs.SetInt("helloFromGates", 0);
        // Arriving without the gate flag rebuilds both chests and resets the left chest's key to
        // 0.
        Load("_treasury1");
        Assert.Equal(2, Object.FindObjectsOfType<Container>().Length);
        Assert.Equal(0, PlayerPrefs.GetInt("tso_treasuryChestLeft", -1));
        NoErrors();
    }

    // Rooms of the generated floor (the generator keeps them to itself).
    static List<Generation.Room> Rooms() =>
        (List<Generation.Room>)typeof(Generation).GetField("rooms", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Gen.GEN);

    [Fact]
    public void Mobs_StayWithinTheFloorCapScaledOnAwake_AndTheRoomCap_AndOutOfTheStartRoom()
    {
        // The crypt floor is registered with a cap of 5 mobs, at most 2 per room and 8 rooms.
        EngineHost.RegisterScene("floor_crypt", () => Dungeon.BuildGameController(Constants.MapTypes.CRYPT, g =>
            (g.maxMobsDefault, g.maxMobsAtRoom, g.roomsCount) = (5, 2, 8)));
        for (int seed = 0; seed < 4; seed++)
        {
            Random.InitState(seed);
            Load("floor_crypt");
            // The cap set to 5 reads back as 7 once the floor has loaded.
            Assert.Equal(7, Gen.maxMobsDefault);
            List<Vector3> mobs = GameManager.Instance.mobsGo.Select(m => m.transform.position).ToList();
            Assert.InRange(mobs.Count, 1, 7);
            Assert.Equal(mobs.Count, GameManager.Instance.mobsCount);
            foreach (Generation.Room room in Rooms())
            {
                // A room covers x from room.x up to room.x + width and y likewise, with the upper
                // bound excluded.
                int inside = mobs.Count(p => p.x >= room.x && p.x < room.x + room.width && p.y >= room.y && p.y < room.y + room.height);
                bool start = Player.transform.position.x >= room.x && Player.transform.position.x < room.x + room.width
                    && Player.transform.position.y >= room.y && Player.transform.position.y < room.y + room.height;
                // The room holding the player may contain no mobs, and any other room at most the
                // room cap of 2.
                Assert.InRange(inside, 0, start ? 0 : 2);
            }
        }
        NoErrors();
    }

    [Fact]
    public void Stairs_OnFloorFiveOfAnEndlessRun_GoOnDownInsteadOfToTheBoss()
    {
        // In an endless run, floor 5's stairs go down to floor 6 rather than to the boss.
        PlayerPrefs.SetInt("Endless", 1);
        PlayerPrefs.SetInt("curDeep", 5);
        Load("floor_catacombs");
        Random.InitState(0);
        Use(Gen.GEN.stairsOnThisFloor.GetComponent<UsableObject>());
        RunUntil("floor_catacombs");
        Assert.Equal(6, GameManager.Instance.curDungLvl);
        Assert.Equal(1, FileBasedPrefs.GetInt("realDeep", 0));
        // The boss flag stays unset.
        Assert.Equal(0, FileBasedPrefs.GetInt("catacombsBoss", 0));
        NoErrors();
    }
}
