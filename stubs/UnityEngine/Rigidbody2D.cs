// Stand-in for Unity's Rigidbody2D (engine not rebuilt): a body moved by its velocity in each fixed step, slowed by its linear drag
// (no gravity; Physics2D keeps its circle out of the static colliders), with its enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public float mass { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        /// <summary>
        /// Only stored: mass is not worked out from the collider area here, unlike Unity.
        /// </summary>
        public bool useAutoMass { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }

        /// <summary>
        /// Unlike Unity, mode has no Force default, and a Force changes velocity at once instead of
        /// at the next step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
                return;
            float m = mass > 0f ? mass : 1f;
            velocity += force / m * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider2D> statics = Physics2D.Statics();
            foreach (Component c in EngineHost.components.ToArray())
            {
                if (!(c is Rigidbody2D rb) || !c.live || c.destroyed || !rb.simulated || rb.bodyType == RigidbodyType2D.Static)
                    continue;
                if (rb.drag > 0f)
                    rb.velocity *= 1f / (1f + dt * rb.drag);
                Vector2 v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                    v.x = 0f;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                    v.y = 0f;
                if (v.x != 0f || v.y != 0f)
                    rb.transform.position += (Vector3)(v * dt);
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                    Physics2D.PushOut(rb, statics);
                if (rb.angularVelocity != 0f && (rb.constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
                    rb.transform.Rotate(new Vector3(0f, 0f, rb.angularVelocity * dt));
            }
        }
    }
}
