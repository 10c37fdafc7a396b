// Stand-in for Unity's 2D colliders (engine not rebuilt): Collider2D, CircleCollider2D, BoxCollider2D placed by their transform (position, z rotation, lossy scale); overlap tests for the contacts.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Collider2D exposes bounds, attachedRigidbody and OverlapPoint publicly; this stub
    /// has none of them.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector2 Center => transform.position + transform.rotation * Transform.Mul(offset, transform.lossyScale);
        internal Vector2 AxisX => ((Vector2)(transform.rotation * new Vector3(1f, 0f, 0f))).normalized;
        internal Vector2 AxisY => ((Vector2)(transform.rotation * Vector3.up)).normalized;

        internal static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        internal virtual float Distance(Vector2 p) => float.PositiveInfinity;

        // The radius around Center that holds the whole shape.
        internal virtual float Reach => 0f;

        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();

        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D c)
                return other.Distance(c.Center) < c.WorldRadius;
            if (other is CircleCollider2D)
                return other.Overlaps(this);
            if (!(this is BoxCollider2D a) || !(other is BoxCollider2D b))
                return false;
            // Separating axes of two boxes: their four edge directions.
            Vector2 d = b.Center - a.Center, ha = a.Half, hb = b.Half;
            foreach (Vector2 n in new[] { a.AxisX, a.AxisY, b.AxisX, b.AxisY })
            {
                float ra = ha.x * Math.Abs(Dot(a.AxisX, n)) + ha.y * Math.Abs(Dot(a.AxisY, n));
                float rb = hb.x * Math.Abs(Dot(b.AxisX, n)) + hb.y * Math.Abs(Dot(b.AxisY, n));
                if (Math.Abs(Dot(d, n)) >= ra + rb)
                    return false;
            }
            return true;
        }

        internal virtual bool Cast(Vector2 o, Vector2 d, out float t)
        {
            t = 0f;
            return false;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float Reach => WorldRadius;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override float Distance(Vector2 p) => Math.Max(0f, (p - Center).magnitude - WorldRadius);

        internal override bool Cast(Vector2 o, Vector2 d, out float t)
        {
            Vector2 c = Center, m = o - c;
            float r = WorldRadius, b = Dot(m, d), k = m.sqrMagnitude - r * r;
            t = 0f;
            if (k <= 0f)
                return true;
            float disc = b * b - k;
            if (disc < 0f || b > 0f)
                return false;
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override float Reach => Half.magnitude;

        internal Vector2 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }

        internal override float Distance(Vector2 p)
        {
            Vector2 h = Half, l = p - Center;
            float x = Math.Max(0f, Math.Abs(Dot(l, AxisX)) - h.x);
            float y = Math.Max(0f, Math.Abs(Dot(l, AxisY)) - h.y);
            return (float)Math.Sqrt(x * x + y * y);
        }

        internal override bool Cast(Vector2 o, Vector2 d, out float t)
        {
            Vector2 h = Half, rel = o - Center, ax = AxisX, ay = AxisY;
            float[] lo = { Dot(rel, ax), Dot(rel, ay) };
            float[] ld = { Dot(d, ax), Dot(d, ay) };
            float[] he = { h.x, h.y };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(ld[i]) < 1e-9f)
                {
                    if (Math.Abs(lo[i]) > he[i])
                        return false;
                    continue;
                }
                float t1 = (-he[i] - lo[i]) / ld[i], t2 = (he[i] - lo[i]) / ld[i];
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
            }
            if (tMax < tMin || tMax < 0f)
                return false;
            if (tMin < 0f)
                return true;
            t = tMin;
            return true;
        }
    }
}
