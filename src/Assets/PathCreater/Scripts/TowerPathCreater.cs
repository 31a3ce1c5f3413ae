/*
 * Builds and stores the node list for the route from a source tower to a target tower. It starts
 * with a straight line and can replace it with paths found through the Seeker component.
 * Initialize links the towers once and sets default nodes; UpdatePathByPathfounderA starts an
 * asynchronous search whose callback OnFirstPathComplite either keeps the path or trims its ends
 * and requests a second, differently smoothed path between the inner nodes. OnSecondPathComplite
 * splices that path between the first path's end points, and pathLength is recomputed whenever a
 * callback settles the nodes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerPathCreater : CachedTransform
{
    public bool uniquePath;
    public Battle.Tower.MapEditor.BaseTowerInitializeComponent sourceTower;
    public Battle.Tower.MapEditor.BaseTowerInitializeComponent targetTower;
    
    /// <summary>
    /// SetDefaultNods sets it to TD_END_POINT_ID when there is only a source tower.
    /// </summary>
    public byte targetTowerID;
    [HideInInspector]
    public float pathLength = -1;

    [HideInInspector]
    public List<Vector3> nodes = new List<Vector3>() { Vector3.left, Vector3.right };

    /// <summary>
    /// Carries the caller's choice into the asynchronous first-path callback.
    /// </summary>
    private bool _useSecondPathFind;

    public bool updatePathByPathfounderA = true;

    public void Initialize(Battle.Tower.MapEditor.BaseTowerInitializeComponent source, Battle.Tower.MapEditor.BaseTowerInitializeComponent target) 
    {
        // A second call is ignored with a log message if either tower is already set.
        if (sourceTower != null || targetTower != null)
        {
            Debug.Log("path already initialized " + (sourceTower != null ? sourceTower.towerID.ToString() : "null") + " - " + (targetTower != null ? targetTower.towerID.ToString() : "null"));
            return;
        }
        this.sourceTower = source;
        this.targetTower = target;
        SetDefaultNods();
    }

    public void UpdatePathLength()
    {
        // Sums consecutive node distances; for nodes (0,0,0), (3,4,0) and (3,4,2) that is 5 + 2 =
        // 7, and a null or empty list gives 0.
        pathLength = 0;
        if (nodes == null || nodes.Count == 0)
            return;
        Vector3 lastV = nodes[0];
        for (int i = 1; i < nodes.Count; i++)
        {
            pathLength += Vector3.Distance(lastV, nodes[i]);
            lastV = nodes[i];
        }
    }

    /// <summary>
    /// Uses the two tower positions, or the source position plus a point one unit to its left when
    /// there is no target; with no source, the nodes are left unchanged.
    /// </summary>
    public void SetDefaultNods() 
    {
        if (sourceTower != null && targetTower != null)
            nodes = new List<Vector3>() { sourceTower.cachedTransform.position, targetTower.cachedTransform.position };
        else if (sourceTower != null)
        {
            targetTowerID = Battle.BattleConstants.TD_END_POINT_ID;
            nodes = new List<Vector3>() { sourceTower.cachedTransform.position, sourceTower.cachedTransform.position + Vector3.left };
        }
    }


    public void UpdatePathByPathfounderA(bool useSecondPathFind = true)
    {
        // Needs both towers and the updatePathByPathfounderA flag; it adds Seeker and
        // SimpleSmoothModifier if they are missing.
        if (!updatePathByPathfounderA ||  sourceTower == null || targetTower == null)
            return;
        _useSecondPathFind = useSecondPathFind;

        Seeker seeker = gameObject.GetComponent<Seeker>();
        if (seeker == null)
            seeker = gameObject.AddComponent<Seeker>();

        // Original exactness keeps the requested start and end positions as the path's end points.
        seeker.startEndModifier.exactStartPoint = Pathfinding.StartEndModifier.Exactness.Original;
        seeker.startEndModifier.exactEndPoint = Pathfinding.StartEndModifier.Exactness.Original;

        Pathfinding.SimpleSmoothModifier smooth = gameObject.GetComponent<Pathfinding.SimpleSmoothModifier>();
        if (smooth == null)
            smooth = gameObject.AddComponent<Pathfinding.SimpleSmoothModifier>();
  
        FindFirstAndEndNodes(smooth);
    }
    protected void FindFirstAndEndNodes(Pathfinding.SimpleSmoothModifier smooth)
    {
        Seeker seeker = gameObject.GetComponent<Seeker>();
        if (smooth != null)
        {
            smooth.smoothType = Pathfinding.SimpleSmoothModifier.SmoothType.Simple;
            smooth.iterations = 3;
            smooth.strength = 0.95f;
            smooth.maxSegmentLength = 0.1f;
        }
        seeker.StartPath(sourceTower.GetStartPathPosition(), 
                         targetTower.GetStartPathPosition(), 
                         OnFirstPathComplite, 2);
    }


    private void OnFirstPathComplite(Pathfinding.Path p)
    {
        // A null path leaves the nodes and pathLength unchanged.
        if (p != null)
        {
            nodes = p.vectorPath;
            if (!_useSecondPathFind)
            {
                UpdatePathLength();
                return;
            }
            // Example with 8 nodes: node 1 moves 60% of the way from node 0, the second-to-last
            // moves 40% toward the last, then both end nodes are dropped, leaving 6. A 5-node path
            // is not trimmed here but still gets a second search.
            if (nodes.Count > 5)
            {
                nodes[1] = Vector3.Lerp(nodes[0], nodes[1], 0.6f);
                nodes[nodes.Count - 2] = Vector3.Lerp(nodes[nodes.Count - 2], nodes[nodes.Count - 1], 0.4f);
                nodes.RemoveAt(0);
                nodes.RemoveAt(nodes.Count - 1);
            }
            if (nodes.Count > 4)
            {
                Seeker seeker = gameObject.GetComponent<Seeker>();
                Pathfinding.SimpleSmoothModifier smooth = gameObject.GetComponent<Pathfinding.SimpleSmoothModifier>();
                if (smooth != null)
                {
                    smooth.smoothType = Pathfinding.SimpleSmoothModifier.SmoothType.Simple;
                    smooth.iterations = 3;
                    smooth.strength = 0.6f;
                    smooth.maxSegmentLength = 0.12f;
                }
                // The second search runs between the inner nodes; its callback re-adds nodes[0]
                // and the last node around the result.
                seeker.StartPath(nodes[1], nodes[nodes.Count - 2], OnSecondPathComplite, 1);
            }
            else
            {
                // Paths with 4 or fewer nodes keep the first result.
                UpdatePathLength();
            }
        }
    }
    private void OnSecondPathComplite(Pathfinding.Path p)
    {
        if (p != null)
        {
            if (p.vectorPath != null)
            {
                List<Vector3> tmp = new List<Vector3>();
                tmp.Add(nodes[0]);
                tmp.AddRange(p.vectorPath);
                tmp.Add(nodes[nodes.Count - 1]);
                nodes = tmp;
                UpdatePathLength();
            }
        }
    }

    /// <summary>
    /// Reverses only the node order; pathLength stays valid because distances are symmetric, but
    /// sourceTower and targetTower are not swapped.
    /// </summary>
    public void Reverse()
    {
        nodes.Reverse();
    }
}
