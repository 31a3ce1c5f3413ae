/*
 * Holds one tower-to-tower path for the level editor: its direction, the node points along it, and
 * its total length.
 */
using Battle.InitializeData;
using UnityEngine;

public class TowerPath
{
    public PathDirection direction;
    public Vector3[] nodes;
    public float pathLength;

    public TowerPath(PathDirection direction, Vector3[] nodesArray, float length)
    {
        this.direction = direction;
        this.nodes = nodesArray;
        this.pathLength = length;
    }
}
