/*
 * Declares BattleMemberKind in namespace Battle: REAL_PLAYER 0, BOT 1 and ABSTRACT_FORCE 2.
 */
namespace Battle
{
    public enum BattleMemberKind
    {
        REAL_PLAYER,
        BOT,
        ABSTRACT_FORCE
    }
}
