// Stand-in for Unity's Collision2D (engine not rebuilt): what a collision message carries; the host builds it from the other collider.
namespace UnityEngine
{
    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
