/// <summary>
/// Grid of tile types for one dungeon floor, indexed [x, y]. Out-of-range reads return bg and
/// out-of-range writes do nothing, so neighbour checks need no bounds tests. A floor/not-floor mask
/// can be exported with GetBoolMap or imported with SetBoolMap. Importing rebuilds the grid to the
/// mask's size and runs NormalizeMap, which walls in the floor and sets every other cell to bg.
/// </summary>
public class Floor
{
    private TileTypes[,] tiles;

    public Floor(int width, int height)
    {
        tiles = new TileTypes[width, height];
    }

    public int GetWidth()
    {
        return tiles.GetLength(0);
    }

    public int GetHeight()
    {
        return tiles.GetLength(1);
    }

    public TileTypes GetTile(int x, int y)
    {
        // Cells outside the grid read as bg, so at the border they never count as floor.
        return Inside(x, y) ? tiles[x, y] : TileTypes.bg;
    }

    public void SetTile(int x, int y, TileTypes type)
    {
        if (Inside(x, y))
            tiles[x, y] = type;
    }

    public bool Inside(int x, int y)
    {
        return x >= 0 && y >= 0 && x < GetWidth() && y < GetHeight();
    }

    // Floor on the edge becomes wall, every cell touching floor (8 sides) becomes wall, walls away from floor become bg.
    public void NormalizeMap()
    {
        // Edge floor is turned to wall first, so the second pass treats it like any other
        // non-floor cell. It stays wall only if a floor cell touches it.
        for (int x = 0; x < GetWidth(); x++)
            for (int y = 0; y < GetHeight(); y++)
                if (tiles[x, y] == TileTypes.floor && (x == 0 || y == 0 || x == GetWidth() - 1 || y == GetHeight() - 1))
                    tiles[x, y] = TileTypes.wall;

        // Only floor is counted here and floor cells are never changed, so rewriting in place
        // gives the same result in any scan order.
        for (int x = 0; x < GetWidth(); x++)
            for (int y = 0; y < GetHeight(); y++)
                if (tiles[x, y] != TileTypes.floor)
                    tiles[x, y] = CountAround(x, y, TileTypes.floor) > 0 ? TileTypes.wall : TileTypes.bg;
    }

    /// <summary>
    /// Counts the 8 neighbours of the given type. For example, corner (0,0) has 3 neighbours inside
    /// the grid; the other 5 read as bg.
    /// </summary>
    public int CountAround(int x, int y, TileTypes type)
    {
        int count = 0;
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
                if ((dx != 0 || dy != 0) && GetTile(x + dx, y + dy) == type)
                    count++;
        return count;
    }

    public bool[,] GetBoolMap()
    {
        var map = new bool[GetWidth(), GetHeight()];
        for (int x = 0; x < GetWidth(); x++)
            for (int y = 0; y < GetHeight(); y++)
                map[x, y] = tiles[x, y] == TileTypes.floor;
        return map;
    }

    public void SetBoolMap(bool[,] map)
    {
        tiles = new TileTypes[map.GetLength(0), map.GetLength(1)];
        for (int x = 0; x < GetWidth(); x++)
            for (int y = 0; y < GetHeight(); y++)
                tiles[x, y] = map[x, y] ? TileTypes.floor : TileTypes.bg;
        NormalizeMap();
    }
}
