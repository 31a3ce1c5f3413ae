/*
 * Describes one squad route between two towers: its direction, built from the source and target
 * IDs, whether it is one-way, its length, and its node points.
 */
using MyNetwork;
using MyNetwork.BattleMessage;
using UnityEngine;

namespace Battle.InitializeData
{
    public class SquadPathData
    {
        public PathDirection pathDirection;
        public bool isOneWayPath;
        public float pathLength;
        public Vector3[] nodes;

        public SquadPathData(byte source, byte target, bool isOneWay, float length, Vector3[] nodesArray)
        {
            this.pathDirection = new PathDirection(source, target);
            this.isOneWayPath = isOneWay;
            this.pathLength = length;
            this.nodes = nodesArray;
        }
    }
}
