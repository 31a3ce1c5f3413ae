// Stand-in for the A* Pathfinding Project (Pathfinding.Path, OnPathDelegate): a found path as a list of points.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
    }
}
