// Stand-in for Unity's Vector2Int, Vector3Int and BoundsInt (engine not rebuilt): integer cells and boxes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
        public bool Equals(Vector2Int other) => this == other;
        public override bool Equals(object other) => other is Vector2Int v && this == v;
        /// <summary>
        /// HashCode.Combine is seeded per process, so these hashes change from run to run, unlike
        /// Unity's fixed formula; Vector3Int below does the same.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3Int : IEquatable<Vector3Int>
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3Int CeilToInt(Vector3 v) => new Vector3Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z));

        public static bool operator ==(Vector3Int a, Vector3Int b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3Int a, Vector3Int b) => !(a == b);
        public bool Equals(Vector3Int other) => this == other;
        public override bool Equals(object other) => other is Vector3Int v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct BoundsInt
    {
        public Vector3Int position;
        public Vector3Int size;

        public BoundsInt(Vector3Int position, Vector3Int size)
        {
            this.position = position;
            this.size = size;
        }

        public Vector3Int min => position;
        public Vector3Int max => new Vector3Int(position.x + size.x, position.y + size.y, position.z + size.z);

        public PositionEnumerator allPositionsWithin => new PositionEnumerator(min, max);

        // Walks x fastest, then y, then z, over [min, max).
        public struct PositionEnumerator : IEnumerator<Vector3Int>
        {
            readonly Vector3Int min;
            readonly Vector3Int max;
            Vector3Int current;

            public PositionEnumerator(Vector3Int min, Vector3Int max)
            {
                this.min = min;
                this.max = max;
                current = new Vector3Int(min.x - 1, min.y, min.z);
            }

            public Vector3Int Current => current;
            object IEnumerator.Current => current;

            public PositionEnumerator GetEnumerator() => this;

            public bool MoveNext()
            {
                if (max.x <= min.x || max.y <= min.y || max.z <= min.z || current.z >= max.z)
                    return false;
                current.x++;
                if (current.x >= max.x)
                {
                    current.x = min.x;
                    current.y++;
                    if (current.y >= max.y)
                    {
                        current.y = min.y;
                        current.z++;
                    }
                }
                return current.z < max.z;
            }

            public void Reset() => current = new Vector3Int(min.x - 1, min.y, min.z);

            public void Dispose()
            {
            }
        }
    }
}
