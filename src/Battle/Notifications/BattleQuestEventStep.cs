/*
 * Steps start at ADDED = 1, so COMPLITED is 5 and no step has the value 0.
 */
namespace Battle.Notifications
{
    public enum BattleQuestEventStep
    {
        ADDED = 1,
        CHANGED,
        CANCELED,
        FAILED,
        COMPLITED
    }
}
