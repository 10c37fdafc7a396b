using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

// Shared core of the dungeon generators: rooms placed at random on a cell grid (Floor), joined by
// L-shaped corridors, then built from the tile prefabs (cell x, y at world x, y) and populated with
// the player, the stairs, mobs and decorations. The map kinds derive from it.
public class Generation : MonoBehaviour
{
    [System.Serializable]
    public class Room
    {
        public int x, y, width, height;
        public bool canBeStart = true;
        public bool canBeStairs = true;
        public Vector2Int start = new Vector2Int(-1, -1);
        public Vector2Int stairs = new Vector2Int(-1, -1);

        public Room(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2Int Center
        {
            get { return new Vector2Int(x + width / 2, y + height / 2); }
        }

        public bool Overlaps(Room other, int gap)
        {
            return x - gap < other.x + other.width && other.x - gap < x + width
                && y - gap < other.y + other.height && other.y - gap < y + height;
        }

        // A local cell of the room, or its centre when the cell is unset (-1).
        public Vector2Int Cell(Vector2Int local)
        {
            return local.x < 0 || local.y < 0 ? Center : new Vector2Int(x + local.x, y + local.y);
        }
    }

    public static Generation Instance;

    // Rooms stay inside this margin; the map is (width + 2 * Margin) x (height + 2 * Margin) cells.
    protected const int Margin = 4;

    [Header("Tiles")]
    public GameObject floorTile;
    public GameObject wallTile;
    public GameObject bgTile;
    public List<GameObject> randomTile = new List<GameObject>();
    [Range(0, 1)]
    public float randomTileChance = 0.1f;

    [Header("Rooms")]
    public int minRoomSize = 4;
    public int maxRoomSize = 9;

    [Header("Objects")]
    public GameObject[] characters;
    public GameObject stairs;
    public LevelLists GenerateOnAnyFloor = new LevelLists { mobsList = new List<GameObject>() };
    public LevelLists[] GenerateOnFloor;
    public List<GameObject> decorations = new List<GameObject>();
    public List<GameObject> decorOnWalls = new List<GameObject>();
    public List<GameObject> destrObjects1 = new List<GameObject>();
    public List<GameObject> destrObjects2 = new List<GameObject>();
    public List<GameObject> destrObjects3 = new List<GameObject>();
    public List<GameObject> Altars = new List<GameObject>();

    [HideInInspector]
    public Floor floor;
    [HideInInspector]
    public int sizeX;
    [HideInInspector]
    public int sizeY;
    [HideInInspector]
    public GameObject stairsOnThisFloor;
    [HideInInspector]
    public bool WasGetBoolMap;

    protected List<Room> rooms = new List<Room>();
    protected HashSet<Vector2Int> occupied = new HashSet<Vector2Int>();
    private GenerationManager manager;
    private Transform tilesRoot;

    protected GenerationManager Manager
    {
        get
        {
            if (!manager)
                manager = GetComponent<GenerationManager>();
            if (!manager)
                manager = GenerationManager.Instance;
            return manager;
        }
    }

    public void Init()
    {
        Instance = this;
        sizeX = (int)Manager.width + Margin * 2;
        sizeY = (int)Manager.height + Margin * 2;
        if (floor == null)
            floor = new Floor(sizeX, sizeY);
    }

    // Mob level follows the depth: the deeper of the floor in this run (curDeep) and the floors
    // passed in total (realDeep), give or take one.
    public static int GetRandomMobLvl()
    {
        int deep = System.Math.Max(PlayerPrefs.GetInt("curDeep", 1), FileBasedPrefs.GetInt("realDeep", 0));
        return System.Math.Max(1, deep + Random.Range(-1, 2));
    }

    // The player object survives scene loads, so an existing one is moved; otherwise the prefab of
    // the current character (FBP curChar) is created.
    public void CreatreCharacter(Vector2 position)
    {
        Character mine = GameManager.Instance ? GameManager.Instance.Player_Mine() : null;
        GameObject player = mine ? mine.gameObject : GameObject.FindGameObjectWithTag("Player");
        if (!player)
        {
            player = Instantiate(characters[Mathf.Clamp(FileBasedPrefs.GetInt("curChar", 0), 0, characters.Length - 1)], position, Quaternion.identity);
            player.tag = "Player";
        }
        else
            player.transform.position = position;

        if (!mine && GameManager.Instance && player.GetComponent<Character>())
            GameManager.Instance.Player_Add(player.GetComponent<Character>());
    }

    public void BuildFloor(Floor floor, bool loaded)
    {
        Instance = this;
        this.floor = floor;
        if (tilesRoot)
            Destroy(tilesRoot.gameObject);
        tilesRoot = new GameObject("Floor").transform;

        for (int x = 0; x < floor.GetWidth(); x++)
        {
            for (int y = 0; y < floor.GetHeight(); y++)
            {
                GameObject prefab;
                switch (floor.GetTile(x, y))
                {
                    case TileTypes.floor:
                        prefab = randomTile.Count > 0 && Random.value < randomTileChance ? randomTile[Random.Range(0, randomTile.Count)] : floorTile;
                        break;
                    case TileTypes.wall:
                        prefab = wallTile;
                        break;
                    default:
                        prefab = bgTile;
                        break;
                }
                if (prefab)
                    Instantiate(prefab, new Vector3(x, y), Quaternion.identity, tilesRoot);
            }
        }

        if (Manager && Manager.backGroundGO)
            Instantiate(Manager.backGroundGO, new Vector3(floor.GetWidth() / 2f, floor.GetHeight() / 2f), Quaternion.identity, tilesRoot);

        // Edge tiles registered themselves on Awake; now that all exist they can pick their sprites.
        if (SpriteOverrideManager.Instance)
            foreach (SpriteOverride tile in SpriteOverrideManager.Instance.dictionary.Values)
                if (tile)
                    tile.Initialize();

        WorldGrid grid = FindObjectOfType<WorldGrid>();
        if (grid)
            grid.InitGrid(floor.GetWidth(), floor.GetHeight());

        if (!loaded && PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient && GetComponentInParent<GenerateSync>())
            GetComponentInParent<GenerateSync>().SendFloor(floor.GetBoolMap());
    }

    // Decorations always; destructible objects and altars only on a new floor (a restored floor
    // gets them back from its save).
    public void BuildDecorations(bool loaded)
    {
        var area = new Room(0, 0, floor.GetWidth(), floor.GetHeight());
        int cells = 0;
        for (int x = 0; x < area.width; x++)
            for (int y = 0; y < area.height; y++)
                if (floor.GetTile(x, y) == TileTypes.floor)
                    cells++;

        Scatter(decorations, area, cells / 20);
        if (!loaded)
        {
            for (int i = cells / 30; i > 0; i--)
            {
                float r = Random.value;
                Scatter(r < 0.6f ? destrObjects1 : r < 0.9f ? destrObjects2 : destrObjects3, area, 1);
            }
            if (Random.value < 0.5f)
                Scatter(Altars, area, 1);
        }

        if (decorOnWalls.Count == 0)
            return;
        // On the wall's face toward the floor cell below, where the player can reach what they drop.
        for (int x = 0; x < area.width; x++)
            for (int y = 1; y < area.height; y++)
                if (floor.GetTile(x, y) == TileTypes.wall && floor.GetTile(x, y - 1) == TileTypes.floor && Random.value < 0.1f)
                    Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Count)], new Vector3(x, y - 0.5f), Quaternion.identity);
    }

    // Shadow casters (SFSS) follow the shadows setting once the floor exists.
    public void UpdateSFSS()
    {
        bool shadows = !SettingsManager.Instance || SettingsManager.Instance.vid_shadows.isOn;
        foreach (SFPolygon polygon in FindObjectsOfType<SFPolygon>())
            polygon.enabled = shadows;
    }

    // Starts a new layout. A floor received from the master client (co-op) is built as it is and
    // false is returned.
    protected bool PrepareFloor()
    {
        Init();
        rooms.Clear();
        occupied.Clear();
        if (WasGetBoolMap)
        {
            BuildFloor(floor, true);
            Vector2Int cell = FreeCell(new Room(0, 0, floor.GetWidth(), floor.GetHeight()));
            CreatreCharacter(new Vector2(cell.x, cell.y));
            return false;
        }

        // With useSeed the floor is rebuilt from the seed kept until the stairs are taken.
        if (Manager.useSeed)
        {
            int seed;
            if (!int.TryParse(FileBasedPrefs.GetString("SeedJSON", ""), out seed))
            {
                seed = Random.Range(0, int.MaxValue);
                FileBasedPrefs.SetString("SeedJSON", seed.ToString());
            }
            Random.InitState(seed);
        }

        floor = new Floor(sizeX, sizeY);
        return true;
    }

    // Random position inside the margin, at least roomsOffset + 1 cells away from the other rooms.
    protected Room AddRoom(int width, int height)
    {
        if (width > (int)Manager.width || height > (int)Manager.height)
            return null;
        var room = new Room(Random.Range(Margin, Margin + (int)Manager.width - width + 1), Random.Range(Margin, Margin + (int)Manager.height - height + 1), width, height);
        foreach (Room other in rooms)
            if (room.Overlaps(other, Manager.roomsOffset + 1))
                return null;

        rooms.Add(room);
        CarveRect(room.x, room.y, width, height);
        return room;
    }

    protected void PlaceRooms(int count)
    {
        for (int fails = 0; rooms.Count < count && fails < Manager.failsMax;)
            if (AddRoom(Random.Range(minRoomSize, maxRoomSize + 1), Random.Range(minRoomSize, maxRoomSize + 1)) == null)
                fails++;
    }

    // Each room is joined to the nearest room placed before it, so all rooms are reachable.
    protected void ConnectRooms()
    {
        for (int i = 1; i < rooms.Count; i++)
        {
            Room nearest = rooms[0];
            for (int j = 1; j < i; j++)
                if (Distance(rooms[j].Center, rooms[i].Center) < Distance(nearest.Center, rooms[i].Center))
                    nearest = rooms[j];
            Connect(nearest, rooms[i]);
        }
    }

    // Corridor from a's centre along x, then along y into b.
    protected virtual void Connect(Room a, Room b)
    {
        Vector2Int from = a.Center, to = b.Center;
        CarveRect(System.Math.Min(from.x, to.x), from.y, Mathf.Abs(to.x - from.x) + 1, 1);
        CarveRect(to.x, System.Math.Min(from.y, to.y), 1, Mathf.Abs(to.y - from.y) + 1);
    }

    protected void CarveRect(int x, int y, int width, int height)
    {
        for (int i = x; i < x + width; i++)
            for (int j = y; j < y + height; j++)
                floor.SetTile(i, j, TileTypes.floor);
    }

    // Walls, tiles, the player in the start room, the stairs in the stairs room farthest from it,
    // mobs in the other rooms and decorations.
    protected void Populate()
    {
        floor.NormalizeMap();
        BuildFloor(floor, false);
        if (rooms.Count == 0)
            return;

        Room start = rooms.Find(r => r.canBeStart) ?? rooms[0];
        Room end = null;
        foreach (Room room in rooms)
            if (room != start && room.canBeStairs && (end == null || Distance(room.Center, start.Center) > Distance(end.Center, start.Center)))
                end = room;
        end = end ?? start;

        Vector2Int startCell = start.Cell(start.start);
        occupied.Add(startCell);
        CreatreCharacter(new Vector2(startCell.x, startCell.y));

        Vector2Int stairsCell = end.Cell(end.stairs);
        if (!occupied.Add(stairsCell))
            stairsCell = FreeCell(end);
        if (stairs && stairsCell.x >= 0)
        {
            stairsOnThisFloor = Instantiate(stairs, new Vector3(stairsCell.x, stairsCell.y), Quaternion.identity);
            stairsOnThisFloor.tag = "Stairs";
        }

        PlaceMobs(start);
        BuildDecorations(false);
    }

    // Up to maxMobsAtRoom mobs per room (never in the start room), maxMobsDefault in all, from the
    // any-floor list plus the list for the current floor.
    protected void PlaceMobs(Room start)
    {
        var prefabs = new List<GameObject>(GenerateOnAnyFloor.mobsList);
        if (GenerateOnFloor != null && GenerateOnFloor.Length > 0)
            prefabs.AddRange(GenerateOnFloor[Mathf.Clamp(PlayerPrefs.GetInt("curDeep", 1) - 1, 0, GenerateOnFloor.Length - 1)].mobsList);
        if (prefabs.Count == 0)
            return;

        int left = Manager.maxMobsDefault;
        foreach (Room room in rooms)
        {
            if (room == start)
                continue;
            for (int n = Random.Range(1, Manager.maxMobsAtRoom + 1); n > 0 && left > 0; n--, left--)
            {
                Vector2Int cell = FreeCell(room);
                if (cell.x < 0)
                    break;
                GameObject mob = Instantiate(prefabs[Random.Range(0, prefabs.Count)], new Vector3(cell.x, cell.y), Quaternion.Euler(0, 0, Random.Range(0, 360)));
                if (mob.GetComponent<Creature>())
                    mob.GetComponent<Creature>().lvl = GetRandomMobLvl();
                if (mob.GetComponent<AIController>() && GameManager.Instance)
                    GameManager.Instance.AddMob(mob.GetComponent<AIController>(), true);
            }
        }
    }

    // A random unused floor cell of the area, or (-1, -1).
    protected Vector2Int FreeCell(Room area)
    {
        for (int i = 0; i < 30; i++)
        {
            var cell = new Vector2Int(Random.Range(area.x, area.x + area.width), Random.Range(area.y, area.y + area.height));
            if (floor.GetTile(cell.x, cell.y) == TileTypes.floor && occupied.Add(cell))
                return cell;
        }
        return new Vector2Int(-1, -1);
    }

    private void Scatter(List<GameObject> prefabs, Room area, int count)
    {
        for (; count > 0 && prefabs.Count > 0; count--)
        {
            Vector2Int cell = FreeCell(area);
            if (cell.x < 0)
                return;
            Instantiate(prefabs[Random.Range(0, prefabs.Count)], new Vector3(cell.x, cell.y), Quaternion.identity);
        }
    }

    private static int Distance(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }
}
