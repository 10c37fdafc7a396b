/*
 * Spawns one shadowPrefab instance for each occupied cell of the tilemap during Awake, parenting
 * every instance to this object.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Tilemap))]
public class GenerateShadowsUnderTilemap : MonoBehaviour
{

    public GameObject shadowPrefab;

    Tilemap tilemap;

    public void Awake()
    {
        tilemap = GetComponent<Tilemap>();

        foreach (Vector3Int position in tilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPlace = new Vector3Int(position.x, position.y, position.z);
            Vector3 place = tilemap.CellToWorld(localPlace);
            // Cells without a tile are skipped, so an empty tilemap spawns nothing.
            if (tilemap.HasTile(localPlace))
            {
                //Tile at "place"
                Instantiate(shadowPrefab, place - transform.position, Quaternion.identity, transform);
            }
        }
    }
}
