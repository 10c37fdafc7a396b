/*
 * Pairs a tile asset with a 0–1 chance value, editable in the inspector.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Serialization;
[System.Serializable]
public class RandomGenTile
{
    public TileBase tile;
    [Range(0, 1)]
    public float chance = 0.1f;
}
