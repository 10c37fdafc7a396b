// Stand-in for A* Pathfinding's AIBase/AIPath: no graph; the agent moves its transform straight toward its destination at maxSpeed, turning toward it at rotationSpeed while enableRotation is on.
using UnityEngine;

namespace Pathfinding
{
    public abstract class VersionedMonoBehaviour : MonoBehaviour
    {
    }

    public enum CloseToDestinationMode
    {
        Stop,
        ContinueToExactDestination
    }

    public interface IAstarAI
    {
        Vector3 velocity { get; }
    }

    public abstract class AIBase : VersionedMonoBehaviour
    {
        public bool canMove = true;
        public bool enableRotation = true;
        public float maxSpeed = 1;
        public float radius = 0.5f;
        public Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
    }

    public class AIPath : AIBase, IAstarAI
    {
        public float endReachedDistance = 0.2f;
        public float rotationSpeed = 360;
        public float slowdownDistance = 0.6f;
        public CloseToDestinationMode whenCloseToDestination = CloseToDestinationMode.Stop;

        public Vector3 velocity { get; private set; }

        bool HasDestination => !float.IsInfinity(destination.x) && !float.IsInfinity(destination.y);
        Vector2 Offset => (Vector2)destination - (Vector2)transform.position;
        public bool reachedDestination => HasDestination && Offset.magnitude <= endReachedDistance;

        void Update()
        {
            velocity = Vector3.zero;
            if (!canMove || !HasDestination || (reachedDestination && whenCloseToDestination == CloseToDestinationMode.Stop))
                return;
            Vector2 offset = Offset;
            // Keeps full maxSpeed right up to the target and ignores slowdownDistance; AIPath
            // slows down within that distance.
            float step = System.Math.Min(maxSpeed * Time.deltaTime, offset.magnitude);
            if (step <= 0)
                return;
            velocity = offset.normalized * maxSpeed;
            transform.position += (Vector3)(offset.normalized * step);
            if (enableRotation)
            {
                // Turns about z toward the travel direction, transform.right leading.
                Vector3 right = transform.right;
                float turn = Vector2.SignedAngle(new Vector2(right.x, right.y), offset);
                float maxTurn = rotationSpeed * Time.deltaTime;
                transform.rotation = Quaternion.Euler(0f, 0f, System.Math.Clamp(turn, -maxTurn, maxTurn)) * transform.rotation;
            }
        }
    }
}
