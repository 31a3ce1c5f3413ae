/*
 * Battle action that records a player using a rune of a given type and level in a socket of a
 * tower. The constructor does not set createdRunes or towerEffect, so they stay null until
 * assigned.
 */
using Battle.Runes;
using System;

namespace Battle.Action
{
    public class UseRuneAction : BattleAction
    {
        public byte playerID;
        public byte towerID;
        public byte runeSocketID;
        public RuneType runeType;
        public int level;


        public Rune[] createdRunes;
        public TowerEffect towerEffect;

        public UseRuneAction(float actionTime, byte playerID, byte id, byte runeSocketID, RuneType type, int lvl) :
            base(actionTime)
        {
            this.playerID = playerID;
            this.towerID = id;
            this.runeSocketID = runeSocketID;
            this.runeType = type;
            this.level = lvl;
        }
    }
}
