// Stand-in for Unity's Physics2D (engine not rebuilt): overlap and ray queries over the active, enabled circle and box colliders,
// and the contact messages of each fixed step (trigger enter/stay/exit, collision enter); a dynamic body's circle is kept out of
// the solid colliders that have no body.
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

        // The pairs that touched at the last step, in the order they began; true for a trigger pair.
        static List<(Collider2D a, Collider2D b, bool trigger)> touching = new List<(Collider2D, Collider2D, bool)>();

        // After the bodies move: a pair touches when the shapes overlap, one side has a simulated body (not the
        // same one), and either one of them is a trigger or, for a solid pair, one of the bodies is dynamic.
        internal static void Contacts()
        {
            var shapes = new List<(Collider2D col, Rigidbody2D body, Vector2 center, float reach)>();
            foreach (Collider2D col in Colliders(AllLayers))
            {
                Rigidbody2D body = col.Body;
                if (body == null || body.simulated)
                    shapes.Add((col, body, col.Center, col.Reach));
            }
            var now = new List<(Collider2D a, Collider2D b, bool trigger)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                if (shapes[i].body == null)
                    continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    if (j <= i && shapes[j].body != null)
                        continue;
                    var (a, b) = j < i ? (shapes[j], shapes[i]) : (shapes[i], shapes[j]);
                    if (a.body == b.body)
                        continue;
                    bool trigger = a.col.isTrigger || b.col.isTrigger;
                    if (!trigger && a.body?.bodyType != RigidbodyType2D.Dynamic && b.body?.bodyType != RigidbodyType2D.Dynamic)
                        continue;
                    if ((a.center - b.center).magnitude < a.reach + b.reach && a.col.Overlaps(b.col))
                        now.Add((a.col, b.col, trigger));
                }
            }
            var before = touching;
            touching = now;
            var was = new HashSet<(Collider2D, Collider2D)>(before.ConvertAll(p => (p.a, p.b)));
            var still = new HashSet<(Collider2D, Collider2D)>(now.ConvertAll(p => (p.a, p.b)));
            foreach (var pair in now)
            {
                bool stays = was.Contains((pair.a, pair.b));
                if (pair.trigger)
                    Tell(pair.a, pair.b, stays ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                else if (!stays)
                    Tell(pair.a, pair.b, "OnCollisionEnter2D");
            }
            foreach (var pair in before)
                if (pair.trigger && !still.Contains((pair.a, pair.b)))
                    Tell(pair.a, pair.b, "OnTriggerExit2D");
        }

        internal static void ClearContacts() => touching.Clear();

        // Each side hears of the other on its collider's object and on its body's object.
        static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (self.go == null || self.go.destroyed)
                    continue;
                object arg = message == "OnCollisionEnter2D" ? new Collision2D(other) : (object)other;
                self.go.SendMessage(message, arg);
                Rigidbody2D body = self.Body;
                if (body != null && body.go != self.go)
                    body.go.SendMessage(message, arg);
            }
        }

        // The solid colliders with no body (walls, props), which the solver keeps dynamic bodies out of.
        internal static List<Collider2D> Statics()
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Colliders(AllLayers))
                if (!c.isTrigger && c.Body == null)
                    found.Add(c);
            return found;
        }

        // As the solver does: a dynamic body's solid circle is moved back out of the static colliders along the shortest way.
        internal static void PushOut(Rigidbody2D rb, List<Collider2D> statics)
        {
            foreach (CircleCollider2D c in rb.GetComponents<CircleCollider2D>())
            {
                if (!c.live || c.isTrigger)
                    continue;
                foreach (Collider2D s in statics)
                {
                    if ((s.Center - c.Center).magnitude >= s.Reach + c.WorldRadius)
                        continue;
                    Vector2 p = c.Center, dir;
                    float depth;
                    if (s is BoxCollider2D b)
                    {
                        Vector2 l = p - b.Center, h = b.Half;
                        float lx = Collider2D.Dot(l, b.AxisX), ly = Collider2D.Dot(l, b.AxisY);
                        if (Math.Abs(lx) < h.x && Math.Abs(ly) < h.y)
                        {
                            bool xSide = h.x - Math.Abs(lx) < h.y - Math.Abs(ly);
                            dir = xSide ? b.AxisX * Math.Sign(lx) : b.AxisY * Math.Sign(ly);
                            depth = (xSide ? h.x - Math.Abs(lx) : h.y - Math.Abs(ly)) + c.WorldRadius;
                        }
                        else
                        {
                            Vector2 away = p - (b.Center + b.AxisX * Math.Clamp(lx, -h.x, h.x) + b.AxisY * Math.Clamp(ly, -h.y, h.y));
                            dir = away.normalized;
                            depth = c.WorldRadius - away.magnitude;
                        }
                    }
                    else
                    {
                        Vector2 away = p - s.Center;
                        dir = away.magnitude > 0f ? away.normalized : Vector2.up;
                        depth = c.WorldRadius + ((CircleCollider2D)s).WorldRadius - away.magnitude;
                    }
                    if (depth > 0f)
                        rb.transform.position += (Vector3)(dir * depth);
                }
            }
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
