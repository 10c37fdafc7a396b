// Stand-in for Unity's GridLayout and UnityEngine.Tilemaps (engine not rebuilt): a real cell store on a grid of cell size 1; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public Vector3 CellToWorld(Vector3Int cellPosition)
        {
            Vector3 origin = transform.position;
            // Cell size 1 plus the transform's position only; Unity also applies the grid's cell
            // size, rotation and scale.
            return new Vector3(origin.x + cellPosition.x, origin.y + cellPosition.y, origin.z);
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
    }

    public sealed class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public BoundsInt cellBounds
        {
            get
            {
                // Fitted to the occupied cells on each read, so it shrinks as tiles go; Unity's
                // keeps its size until CompressBounds.
                if (tiles.Count == 0)
                    return new BoundsInt();
                int minX = int.MaxValue, minY = int.MaxValue, minZ = int.MaxValue;
                int maxX = int.MinValue, maxY = int.MinValue, maxZ = int.MinValue;
                foreach (Vector3Int p in tiles.Keys)
                {
                    minX = System.Math.Min(minX, p.x);
                    minY = System.Math.Min(minY, p.y);
                    minZ = System.Math.Min(minZ, p.z);
                    maxX = System.Math.Max(maxX, p.x);
                    maxY = System.Math.Max(maxY, p.y);
                    maxZ = System.Math.Max(maxZ, p.z);
                }
                return new BoundsInt(new Vector3Int(minX, minY, minZ), new Vector3Int(maxX - minX + 1, maxY - minY + 1, maxZ - minZ + 1));
            }
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
                tiles.Remove(position);
            else
                tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        public bool HasTile(Vector3Int position) => GetTile(position) != null;

        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            List<TileBase> block = new List<TileBase>();
            foreach (Vector3Int p in bounds.allPositionsWithin)
                block.Add(GetTile(p));
            return block.ToArray();
        }
    }
}
