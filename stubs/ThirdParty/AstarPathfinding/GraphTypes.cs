// Stand-in for the A* Pathfinding Project (graph types named by the asset's interfaces in the game's src/Pathfinding): names only, no graphs here.
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphNode
    {
    }

    public abstract class NavGraph
    {
    }

    public class GraphUpdateObject
    {
    }

    public struct Int3
    {
        public int x;
        public int y;
        public int z;
    }

    public struct GraphHitInfo
    {
        public Vector3 point;
    }

    public struct Progress
    {
        public float progress;
        public string description;
    }
}

public class AstarPath : MonoBehaviour
{
}
