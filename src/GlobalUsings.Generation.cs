global using TileTypes = c.TileTypes;
