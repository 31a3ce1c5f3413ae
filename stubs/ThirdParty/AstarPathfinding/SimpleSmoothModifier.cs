// Stand-in for the A* Pathfinding Project (Pathfinding.SimpleSmoothModifier): the asset's "Simple" smoothing.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Unlike the asset, where this modifier derives from MonoModifier and hooks into the Seeker
    /// itself, here it is a plain MonoBehaviour that runs only when the stub Seeker's StartPath
    /// finds it and calls Apply.
    /// </summary>
    public class SimpleSmoothModifier : MonoBehaviour
    {
        public enum SmoothType
        {
            Simple
        }

        public SmoothType smoothType = SmoothType.Simple;
        public int iterations = 2;
        public float strength = 0.5f;
        public float maxSegmentLength = 2f;

        /// <summary>Cuts the path into segments of maxSegmentLength, then pulls each inner point toward its neighbours' midpoint.</summary>
        public void Apply(Path p)
        {
            if (p.vectorPath.Count < 2)
            {
                return;
            }
            p.vectorPath = SmoothSimple(p.vectorPath);
        }

        private List<Vector3> SmoothSimple(List<Vector3> path)
        {
            float segmentLength = Mathf.Max(maxSegmentLength, 0.005f);
            List<Vector3> subdivided = new List<Vector3>();
            float distanceAlong = 0f;
            for (int i = 0; i < path.Count - 1; i++)
            {
                Vector3 start = path[i];
                Vector3 end = path[i + 1];
                float length = Vector3.Distance(start, end);
                while (distanceAlong < length)
                {
                    subdivided.Add(Vector3.Lerp(start, end, distanceAlong / length));
                    distanceAlong += segmentLength;
                }
                distanceAlong -= length;
            }
            subdivided.Add(path[path.Count - 1]);

            if (strength > 0f)
            {
                for (int it = 0; it < iterations; it++)
                {
                    Vector3 previous = subdivided[0];
                    for (int i = 1; i < subdivided.Count - 1; i++)
                    {
                        Vector3 current = subdivided[i];
                        subdivided[i] = Vector3.Lerp(current, (previous + subdivided[i + 1]) / 2f, strength);
                        previous = current;
                    }
                }
            }
            return subdivided;
        }
    }
}
