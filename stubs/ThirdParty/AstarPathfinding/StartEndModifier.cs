// Stand-in for the A* Pathfinding Project (Pathfinding.StartEndModifier): where a path's first and last points go.
using UnityEngine;

namespace Pathfinding
{
    [System.Serializable]
    public class StartEndModifier
    {
        public enum Exactness
        {
            SnapToNode,
            Original,
            Interpolate,
            ClosestOnNode,
            NodeConnection
        }

        public Exactness exactStartPoint = Exactness.ClosestOnNode;
        public Exactness exactEndPoint = Exactness.ClosestOnNode;

        /// <summary>
        /// With no graph the path's end nodes are the requested points, so every exactness puts the path's
        /// first and last points at the original start and end points.
        /// </summary>
        public void Apply(Path p)
        {
            if (p.vectorPath.Count == 0)
            {
                return;
            }
            p.vectorPath[0] = p.startPoint;
            p.vectorPath[p.vectorPath.Count - 1] = p.endPoint;
        }
    }
}
