// Stand-in for the A* Pathfinding Project (Pathfinding.Path, OnPathDelegate): a found path as a list of points.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;
        public OnPathDelegate callback;

        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();

        public bool error;
        public string errorLog = string.Empty;

        public Path(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            startPoint = start;
            endPoint = end;
            this.callback = callback;
        }
    }
}
