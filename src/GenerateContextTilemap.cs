/*
 * Reskins a tilemap at scene start to match the current location. Start reads the stored location
 * key and maps it to a map type. Replace then swaps each occupied cell's tile for the tile
 * assigned to that type.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Tilemap))]
public class GenerateContextTilemap : MonoBehaviour
{
    /// <summary>
    /// Tile slots filled in the Inspector, one per area; Replace picks among them by map type.
    /// </summary>
    public TileBase tile_Catacombs, tile_Crypt, tile_Prison, tile_Garden, tile_Hill, tile_Borderlands;
    c.MapTypes location;
    string next;

    Tilemap tilemap;
    BoundsInt bounds;
    TileBase[] allTiles;

    void Start()
    {
        // Takes the FileBasedPrefs "loc" value first, and falls back to the PlayerPrefs
        // "prevLocation" value only when that is empty.
        if (string.IsNullOrEmpty(next))
            next = FileBasedPrefs.GetString("loc", "");
        if (string.IsNullOrEmpty(next))
            next = PlayerPrefs.GetString("prevLocation");

        tilemap = GetComponent<Tilemap>();

        // Get the tile array from the bounds of the tilemap
        bounds = tilemap.cellBounds;
        allTiles = tilemap.GetTilesBlock(bounds);
        Debug.Log("next: " + next);
        // Boss variants share their base floor's map type; any unmatched key, including an empty
        // one, falls to CRYPT.
        switch (next)
        {
            case "floor_catacombs":
                Replace(c.MapTypes.CATACOMBS);
                break;

            case "floor_catacombsBoss":
                Replace(c.MapTypes.CATACOMBS);
                break;

            case "floor_prison":
                Replace(c.MapTypes.PRISON);
                break;

            case "floor_prisonBoss":
                Replace(c.MapTypes.PRISON);
                break;

            case "floor_tomb":
                Replace(c.MapTypes.TOMB);
                break;

            case "floor_waterDung":
                Replace(c.MapTypes.WATERDUNG);
                break;

            case "floor_waterDungBoss":
                Replace(c.MapTypes.WATERDUNG);
                break;

            case "floor_ruins":
                Replace(c.MapTypes.RUINs);
                break;

            default:
                Replace(c.MapTypes.CRYPT);
                break;
        }
    }

    /// <summary>
    /// Walks every cell inside the tilemap's bounds and rewrites only cells that already hold a
    /// tile, so empty cells stay empty.
    /// </summary>
    public void Replace(c.MapTypes location)
    {
        foreach (Vector3Int position in tilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPlace = new Vector3Int(position.x, position.y, position.z);
            Vector3 place = tilemap.CellToWorld(localPlace);
            if (tilemap.HasTile(localPlace))
            {
                //Tile at "place"
                switch (location)
                {
                    case c.MapTypes._SHOP: break;
                    case c.MapTypes._AMBUSH: break;
                    case c.MapTypes.TUTORIAL: break;
                    case c.MapTypes.CATACOMBS: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Catacombs); break;
                    case c.MapTypes.PRISON: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Prison); break;
                    case c.MapTypes.CRYPT: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Crypt); break;
                    case c.MapTypes.TOMB: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Hill); break;
                    case c.MapTypes.WATERDUNG: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Garden); break;
                    case c.MapTypes.RUINs: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Borderlands); break;
                    case c.MapTypes.PALACE: tilemap.SetTile(Vector3Int.CeilToInt(place), tile_Borderlands); break;
                }
            }
        }
    }
}
