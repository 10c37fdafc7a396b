/*
 * InitGrid allocates passageMap at the given size and fills it from the generator's floor tiles;
 * with no generator or floor, every cell stays false.
 */
using UnityEngine;

public class WorldGrid : MonoBehaviour
{
    public bool[,] passageMap;

    // true = walkable floor cell of the current Generation.floor
    public void InitGrid(int sizeX, int sizeY)
    {
        passageMap = new bool[sizeX, sizeY];
        if (!Generation.Instance || Generation.Instance.floor == null)
            return;

        for (int x = 0; x < sizeX; x++)
            for (int y = 0; y < sizeY; y++)
                passageMap[x, y] = Generation.Instance.floor.GetTile(x, y) == c.TileTypes.floor;
    }
}
