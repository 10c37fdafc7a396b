using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

// Caves (tomb, water dungeon): Generate lays out rooms and tunnels, RandomGen wears them into a
// cave with a cellular automaton and builds it; GenerateCats builds the layout as it is.
public class GenerateCave : Generation
{
    [Range(0, 1)]
    public float erosionChance = 0.45f;
    public int smoothSteps = 4;
    public Tilemap tilemap;
    public RandomGenTile[] randomTiles;

    public void Generate()
    {
        if (!PrepareFloor())
            return;
        PlaceRooms(Manager.roomsCount);
        ConnectRooms();
    }

    // Cells only ever open up, so every room stays reachable.
    public void RandomGen()
    {
        if (WasGetBoolMap)
            return;

        Open(erosionChance, 1);
        for (int i = 0; i < smoothSteps; i++)
            Open(1f, 5);
        Populate();

        if (!tilemap || randomTiles == null)
            return;
        for (int x = 0; x < floor.GetWidth(); x++)
            for (int y = 0; y < floor.GetHeight(); y++)
                if (floor.GetTile(x, y) == TileTypes.floor)
                    foreach (RandomGenTile genTile in randomTiles)
                        if (Random.value < genTile.chance)
                        {
                            tilemap.SetTile(new Vector3Int(x, y, 0), genTile.tile);
                            break;
                        }
    }

    public void GenerateCats()
    {
        Generate();
        if (!WasGetBoolMap)
            Populate();
    }

    // One automaton step inside the margin: a closed cell beside an open one (not only diagonally,
    // which walls would close) with at least minOpen open neighbours opens with the given chance.
    private void Open(float chance, int minOpen)
    {
        var opened = new List<Vector2Int>();
        for (int x = Margin; x < sizeX - Margin; x++)
            for (int y = Margin; y < sizeY - Margin; y++)
                if (floor.GetTile(x, y) != TileTypes.floor && floor.CountAround(x, y, TileTypes.floor) >= minOpen && Beside(x, y) && Random.value < chance)
                    opened.Add(new Vector2Int(x, y));
        foreach (Vector2Int cell in opened)
            floor.SetTile(cell.x, cell.y, TileTypes.floor);
    }

    private bool Beside(int x, int y)
    {
        return floor.GetTile(x - 1, y) == TileTypes.floor || floor.GetTile(x + 1, y) == TileTypes.floor
            || floor.GetTile(x, y - 1) == TileTypes.floor || floor.GetTile(x, y + 1) == TileTypes.floor;
    }
}
