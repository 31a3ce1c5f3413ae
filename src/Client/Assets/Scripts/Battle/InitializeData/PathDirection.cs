/*
 * Identifies a path by its source and target tower IDs. It serializes those IDs as two bytes in
 * that order and compares instances by the IDs rather than by reference.
 */
using MyNetwork;
using MyNetwork.BattleMessage;
using UnityEngine;

namespace Battle.InitializeData
{
    public class PathDirection : ISerializeToByteArray
    {
        public readonly byte sourceTowerID;
        public readonly byte targetTowerID;

        public PathDirection(byte source, byte target)
        {
            sourceTowerID = source;
            targetTowerID = target;
        }

        public byte[] toByteArray()
        {
            return new byte[] { sourceTowerID, targetTowerID };
        }

        /// <summary>
        /// Two directions are equal only when both IDs match, so A→B and B→A differ. Any other
        /// value, including null, falls through to a reference comparison, which is false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is PathDirection)
            {
                PathDirection direction = obj as PathDirection;
                return sourceTowerID == direction.sourceTowerID && targetTowerID == direction.targetTowerID;
            }

            return this == obj;
        }
    }
}
