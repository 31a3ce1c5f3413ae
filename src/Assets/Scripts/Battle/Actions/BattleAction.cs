/*
 * Defines the abstract timed battle action that every action type derives from. It also defines a
 * tower-transform start action holding the tower ID, transform time, target values and remaining
 * power.
 */
using System;
using UnityEngine;

public abstract class BattleAction
{
    public bool CancelAction;

    public BattleAction(float actionTime)
    {
        ActionTime = actionTime;
    }

    /// <summary>
    /// Only the constructor or derived classes can set ActionTime, because the setter is protected.
    /// </summary>
    public float ActionTime { get; protected set; }
}

namespace Battle.Action
{
    public class BeginTransformTower : BattleAction
    {
        public byte towerID;
        public float transformTime;
        public TargetTransformValues targetTransformValues;

        public float remainingPower;

        public BeginTransformTower(float actionTime, byte towerID, float transformTime, 
            TargetTransformValues transformValues, float remainingPower)
            : base(actionTime)
        {
            this.towerID = towerID;
            this.transformTime = transformTime;
            this.targetTransformValues = transformValues;
            this.remainingPower = remainingPower;
        }
    }
}
