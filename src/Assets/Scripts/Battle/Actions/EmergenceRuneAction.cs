/*
 * Timed battle action that pairs an emergency rune with the squad with the given ID, storing both
 * values as given.
 */
using Battle.Runes;
using System;

namespace Battle.Action
{
    public class EmergenceRuneAction : BattleAction
    {
        public int squadID;
        public EmergencyRune emergencyRune;

        public EmergenceRuneAction(float actionTime, int squadID, EmergencyRune rune)
            : base(actionTime)
        {
            this.squadID = squadID;
            this.emergencyRune = rune;
        }
    }
}
