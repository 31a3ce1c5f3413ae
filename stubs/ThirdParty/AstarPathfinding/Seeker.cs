// Stand-in for the A* Pathfinding Project (Seeker): computes paths with no graph, a straight line cut into nodes.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    /// <summary>Distance between the nodes of the straight line (the node size of a grid graph).</summary>
    public const float NODE_SPACING = 1f;

    public StartEndModifier startEndModifier = new StartEndModifier();
    public bool drawGizmos = true;

    /// <summary>
    /// Finds the path from start to end and hands it to the callback at once: the nodes on the line between them,
    /// then, if this object has one, the SimpleSmoothModifier.
    /// </summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, int graphMask)
    {
        Path path = new Path();

        float length = Vector3.Distance(start, end);
        int segments = Mathf.Max(1, Mathf.CeilToInt(length / NODE_SPACING));
        for (int i = 0; i <= segments; i++)
        {
            path.vectorPath.Add(Vector3.Lerp(start, end, (float)i / segments));
        }

        SimpleSmoothModifier smooth = GetComponent<SimpleSmoothModifier>();
        if (smooth != null && smooth.enabled)
        {
            smooth.Apply(path);
        }

        if (callback != null)
        {
            callback(path);
        }
        return path;
    }
}
