/*
 * Builds or restores the current dungeon floor when the scene starts. Awake registers the static
 * Instance, reseeds Unity's Random, scales the mob cap and then calls GenerateFunction. That
 * method either reloads a saved floor through DungeonSaving or writes prefs and hands the chosen
 * mapType to a generator component on the same GameObject. Several paths end by placing the
 * character through CustomPosition and scheduling Generation.UpdateSFSS 0.1 seconds later by name
 * with Invoke.
 */
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using c = Constants;
using Object = UnityEngine.Object;

public class GenerationManager : MonoBehaviour
{
    /// <summary>
    /// Set to the latest instance in Awake; MOD_Generate reads its GEN through it.
    /// </summary>
    public static GenerationManager Instance;
    /// <summary>
    /// Awake resets it to false, and nothing in this class sets it to true.
    /// </summary>
    public bool WasGenerated
    {
        get;
        set;
    }

    //[Room Generation]
    [Header("Rooms")]
    [Range(2, 30)]
    public int roomsCount = 5;
    public int failsMax = 30;
    [Range(0, 6)]
    public int roomsOffset = 1;
    public int maxMobsDefault = 30; // максимальное кол-во мобов
    public int maxMobsAtRoom = 6;       // максимальное кол-во мобов за один цикл генерации комнаты

    public bool useCustomCP = false;
    public Vector2 customCharacterPosition;
    [Header("Map preferences")]
    public Constants.MapTypes mapType;
    public Constants.MapSizes width;
    public Constants.MapSizes height;
    public int offset;
    public bool DoubleResolution;
    public bool useSeed;

    [Header("Debug")]
    public bool drawGizmos;

    public Generation GEN;

    // [BackGroundGeneration]
    [Header("BackGroundGeneration")]
    public GameObject backGroundGO;

    public Vector2 minPosition;
    public Vector2 maxPosition;

    public LayerMask ObstaclesMask;

    [Header("Camera ambient")] public Color cameraAmbient;

    private void Awake()
    {
        Instance = this;
        WasGenerated = false;

        Random.InitState(Random.Range(0, 999999));
        // The cast truncates, so the default 30 becomes 42; the scaling applies once per Awake to
        // the inspector value.
        maxMobsDefault = (int) (maxMobsDefault * 1.4f);

        GEN = GetComponent<Generation>();

        GenerateFunction();
    }
    public void GenerateFunction()
    {
        var gm = Object.FindObjectOfType<GameManager>();
        
        Debug.Log("Default generation (Has Save: " + DungeonSaving.HaveSave() + ", Need Loading: " + (FileBasedPrefs.GetInt("NeedLoading", 0) == 1) + ")");
        Debug.Log("Have Static Saves : " + DungeonSaving.HaveStaticSave() + ", Have Def Saves: " + DungeonSaving.HaveSave());
        
        // Loading is considered only with an ordinary save outside a boss arena, or with a static
        // save in the shop location. Even then the NeedLoading flag must be 1, or control falls
        // through to fresh generation below.
        if ((!gm.BossArena && DungeonSaving.HaveSave()) ||
            (DungeonSaving.HaveStaticSave() && gm.location == Locations._shop))
        {
            if (FileBasedPrefs.GetInt("NeedLoading", 0) == 1)
            {
                var ds = Object.FindObjectOfType<DungeonSaving>();
                ds.LoadFloor();

                GEN.Init();

                // Turning on useCustomCP makes CustomPosition spawn the character at the saved
                // position and move the camera there.
                useCustomCP = true;
                customCharacterPosition = ds.dung.position;
                CustomPosition();

                // local obj
                try {
                    // Any exception from LoadObjects is discarded so the rest of the restore still
                    // runs.
                    ds.LoadObjects();
                }
                catch { }

                if (GameObject.FindGameObjectWithTag("Stairs")) // если есть лестница 
                    GEN.stairsOnThisFloor = GameObject.FindGameObjectWithTag("Stairs").gameObject; // грузим ее

                // By the outer condition, a boss arena only gets here with a static save in the
                // shop. Its RandomTile and RandomMob objects are re-rolled with the stored "loc"
                // string before the static saves are removed, and any exception in that pass is
                // discarded.
                if (GameManager.Instance.BossArena && DungeonSaving.HaveStaticSave())
                {
                    var r_loc = FileBasedPrefs.GetString("loc", "");
                    
                    try
                    {
                        var tiles = FindObjectsOfType<RandomTile>();
                        for (int i = 0; i < tiles.Length; i++)
                        {
                            tiles[i].next = r_loc;
                            tiles[i].Init();
                        }

                        var mobs = FindObjectsOfType<RandomMob>();
                        if (mobs.Length != 0)
                        {
                            foreach (RandomMob mob in mobs)
                            {
                                mob.next = r_loc;
                                mob.Init();
                            }
                        }
                    }
                    catch { }
                    DungeonSaving.RemoveStaticSaves();
                }
                else
                    DungeonSaving.RemoveSaves();

                // This runs after the removals above, so it sees only the saves that remain;
                // NeedLoading is cleared only once no ordinary save is left.
                if (!GameManager.Instance.BossArena || !DungeonSaving.HaveStaticSave())
                {
                    if (!DungeonSaving.HaveSave())
                        FileBasedPrefs.SetInt("NeedLoading", 0);
                }

                // The return skips the fresh-generation switch below.
                GetComponent<Generation>().Invoke("UpdateSFSS", 0.1f);
                return;
            }
        }

        // Prefs are written out before a new floor is built.
        FileBasedPrefs.ManualySave();
        switch (mapType)
        {
            case Constants.MapTypes.CATACOMBS:
            case Constants.MapTypes.PRISON:
            case Constants.MapTypes.CRYPT:
            case Constants.MapTypes.RUINs:
                GEN.Init();
                GetComponent<GenerateCatacombs>().Generate();
                break;

            // Tomb and water maps pick one of two cave layouts with equal chance.
            case Constants.MapTypes.TOMB:
            case Constants.MapTypes.WATERDUNG:
                GEN.Init();

                // random cave (cats or def cave)
                if (Random.value < 0.5f)
                {
                    GetComponent<GenerateCave>().Generate();
                    GetComponent<GenerateCave>().RandomGen();
                }
                else
                    GetComponent<GenerateCave>().GenerateCats();

                // Generate
                GetComponent<Generation>().Invoke("UpdateSFSS", 0.1f);
                break;

            case Constants.MapTypes.PALACE:
                GEN.Init();
                GetComponent<GeneratePalace>().Generate();

                GetComponent<Generation>().Invoke("UpdateSFSS", 0.1f);
                break;
            case Constants.MapTypes._LAIR:
                GEN.Init();
                GetComponent<GenerateLair>().Generate();

                GetComponent<Generation>().Invoke("UpdateSFSS", 0.1f);
                break;

            // Fixed-layout maps skip GEN.Init. Every RandomTile and RandomMob already in the scene
            // is resolved with the stored "loc" string: tiles before the character is created at
            // (7, 5.5), and mobs after it.
            case Constants.MapTypes._SHOP:
            case Constants.MapTypes._AMBUSH:
            case Constants.MapTypes._TREASURY:
            case Constants.MapTypes._MINIBOSS:
                var r_loc = FileBasedPrefs.GetString("loc", "");

                var tiles = FindObjectsOfType<RandomTile>();
                for (int i = 0; i < tiles.Length; i++)
                {
                    tiles[i].next = r_loc;
                    tiles[i].Init();
                }

                GetComponent<GenerateCatacombs>().CreatreCharacter(new Vector2(7, 5.5f));

                var mobs = FindObjectsOfType<RandomMob>();
                if (mobs.Length != 0)
                {
                    foreach (RandomMob mob in mobs)
                    {
                        mob.next = r_loc;
                        mob.Init();
                    }
                }
                CustomPosition();
                GetComponent<Generation>().Invoke("UpdateSFSS", 0.1f);
                break;

            // Custom maps are left as they are, and no character is placed here.
            case Constants.MapTypes.CUSTOM_MAP:
                break;
            // Any other map type only places the character.
            default:
                CustomPosition();
                break;
        }
    }

    /// <summary>
    /// Creates the character at customCharacterPosition when useCustomCP is on, else at the origin.
    /// The camera moves only in the first case, and only if a CameraController exists.
    /// </summary>
    private void CustomPosition()
    {
        GetComponent<Generation>().CreatreCharacter(useCustomCP ? customCharacterPosition : Vector2.zero);

        if (useCustomCP && FindObjectOfType<CameraController>())
        {
            FindObjectOfType<CameraController>().transform.position = customCharacterPosition;
        }
    }
}
