/*
 * Replaces a placeholder tile with the background, wall or floor prefab of the current location.
 * Init resolves a floor name from next, then the saved "loc" key, then the "prevLocation" player
 * pref, and maps it to a location. Replace instantiates the prefab chosen by location and tileType
 * with the placeholder's parent, position and rotation, then destroys the placeholder. Names that
 * are still unknown are retried from "prevLocation" and finally settle on crypt.
 */
using UnityEngine;

public class RandomTile : MonoBehaviour {
    /// <summary>
    /// Местоположение спавнера
    /// </summary>
	private c.MapTypes location;

    /// <summary>
    /// Selects which of the three prefabs per location Replace creates.
    /// </summary>
    public TileTypes tileType;

    [Header("Catacombs")]
    public GameObject catacombsBg;
    public GameObject catacombsWall;
    public GameObject catacombsFloor;

    [Header("Crypt")]
    public GameObject cryptBg;
    public GameObject cryptWall;
    public GameObject cryptFloor;

    [Header("Prison")]
    public GameObject prisonBg;
    public GameObject prisonWall;
    public GameObject prisonFloor;

    [Header("Tomb")]
    public GameObject tombBg;
    public GameObject tombWall;
    public GameObject tombFloor;

    [Header("Tomb")]
    public GameObject waterDungBg;
    public GameObject waterDungWall;
    public GameObject waterDungFloor;

    [Header("Ruins")]
    public GameObject ruinsBg;
    public GameObject ruinsWall;
    public GameObject ruinsFloor;

    public void Init()
    {
        // An empty next falls back to the file-based save, then to PlayerPrefs. Both may still
        // leave it empty, and the default case handles that.
        if (string.IsNullOrEmpty(next))
        {
            next = FileBasedPrefs.GetString("loc");
        }

        if (string.IsNullOrEmpty(next))
        {
            next = PlayerPrefs.GetString("prevLocation");
        }

        switch (next)
        {
            case "floor_catacombs":
            case "floor_catacombsBoss":
                location = c.MapTypes.CATACOMBS;
                break;
            case "floor_crypt":
                location = c.MapTypes.CRYPT;
                break;

            case "floor_prison":
            case "floor_prisonBoss":
                location = c.MapTypes.PRISON;
                break;

            case "floor_tomb":
                location = c.MapTypes.TOMB;
                break;

            case "floor_waterDung":
            case "floor_waterDungBoss":
                location = c.MapTypes.WATERDUNG;
                break;

            case "floor_ruins":
                location = c.MapTypes.RUINs;
                break;

            // An unknown or empty name is retried with prevLocation, and fails counts the passes.
            // If prevLocation is also unknown, the first two passes recurse (fails becomes 1, then
            // 2) and the third (fails becomes 3) settles on CRYPT. The return stops this pass from
            // calling Replace again after the recursive call has already done so.
            default:
                next = PlayerPrefs.GetString("prevLocation");
                fails++;
                if (fails < 3)
                {
                    Init();
                    return;
                }

                location = c.MapTypes.CRYPT;
                break;
        }
        Replace();
    }
    [HideInInspector]
    public string next;
    /// <summary>
    /// Survives the recursive Init calls and is never reset, so it caps the retries for this
    /// object's lifetime.
    /// </summary>
    private int fails = 0;

    /// <summary>
    /// Uses whatever location holds, so Init normally runs first. If tileType matches no inner
    /// case, nothing is created, but the placeholder is still destroyed.
    /// </summary>
    public void Replace()
    {
        switch (location)
        {
            case c.MapTypes.CATACOMBS:
                switch (tileType)
                {
                    case TileTypes.bg:
                        // Passing transform.parent keeps the new tile in the placeholder's
                        // hierarchy. Position and rotation are world values, so the tile lands
                        // exactly where the placeholder was.
                        Instantiate(catacombsBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(catacombsWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(catacombsFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.CRYPT:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(cryptBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(cryptWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(cryptFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.PRISON:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(prisonBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(prisonWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(prisonFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.TOMB:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(tombBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(tombWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(tombFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.WATERDUNG:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(waterDungBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(waterDungWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(waterDungFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.RUINs:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(ruinsBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(ruinsWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(ruinsFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
        }
        // Destroy takes effect at the end of the frame, after the replacement already exists.
        Destroy(gameObject);
    }
}
