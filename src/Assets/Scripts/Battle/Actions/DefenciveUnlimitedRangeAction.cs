/*
 * Timed battle action that turns unlimited range on or off for the tower with the given ID.
 */
using System;

namespace Battle.Action
{
    public class DefenciveUnlimitedRangeAction : BattleAction
    {
        public byte towerID;
        public bool isUnlimitedRangeOn;

        public DefenciveUnlimitedRangeAction(float actionTime, byte towerID, bool isOn)
            : base(actionTime)
        {
            this.towerID = towerID;
            this.isUnlimitedRangeOn = isOn;
        }
    }
}
