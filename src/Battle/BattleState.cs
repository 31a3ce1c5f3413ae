/*
 * Declares BattleState in namespace Battle, with LOADING at 0 through END at 3.
 */
namespace Battle
{
    public enum BattleState
    {
        LOADING,
        PAUSED,
        PLAY,
        END
    }
}
