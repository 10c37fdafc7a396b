// Stand-in for Unity's Physics2D (engine not rebuilt): overlap and ray queries over the active, enabled circle and box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int AllLayers = -1;

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Colliders(layerMask))
                if (c.Distance(point) <= radius)
                    found.Add(c);
            return found.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = AllLayers) => OverlapCircle(point, 0f, layerMask);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            if (d.sqrMagnitude == 0f)
                return hits.ToArray();
            foreach (Collider2D c in Colliders(layerMask))
                if (c.Cast(origin, d, out float t) && t <= distance)
                    hits.Add(new RaycastHit2D(c, origin + d * t, t));
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            List<Component> all = EngineHost.components;
            for (int i = 0; i < all.Count; i++)
                if (all[i] is Collider2D col && col.live && !col.destroyed && ((1 << col.go.layer) & layerMask) != 0)
                    yield return col;
        }
    }
}
