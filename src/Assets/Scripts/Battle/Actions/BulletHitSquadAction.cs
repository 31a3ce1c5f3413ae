/*
 * Timed battle action that records a bullet hitting the squad with the given ID, plus a remaining
 * power value.
 */
using Battle;
using UnityEngine;
using System;

namespace Battle.Action
{
    public class BulletHitSquadAction : BattleAction
    {
        public int squadID;
        public float remainingPower;

        public BulletHitSquadAction(float actionTime, int squadID, float remainingPower)
            :base(actionTime)
        {
            this.squadID = squadID;
            this.remainingPower = remainingPower;
        }
    }
}
