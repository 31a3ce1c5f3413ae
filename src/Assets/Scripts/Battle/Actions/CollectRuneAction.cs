/*
 * Timed battle action that records a player collecting a rune from a source of a given type.
 */
using Battle.Runes;
using System;

namespace Battle.Action
{
    public class CollectRuneAction : BattleAction
    {
        public byte playerID;
        public Rune rune;
        public RuneSourceType runeSource;
        public byte altarID;
        public CollectRuneAction(float actionTime, byte playerID, RuneSourceType sourceType, byte sourceID, Rune rune)
            :base(actionTime)
        {
            this.playerID = playerID;
            this.rune = rune;
            this.runeSource = sourceType;
            // The source ID is stored as altarID, whatever the source type is.
            this.altarID = sourceID;
        }
    }
}
