// Stand-in for A* Pathfinding's Pathfinding.RVO namespace: src only names it in a using directive.
namespace Pathfinding.RVO
{
    internal static class RVONamespace
    {
    }
}
