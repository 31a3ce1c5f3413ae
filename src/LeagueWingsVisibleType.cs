public enum LeagueWingsVisibleType
{
    NONE,
    LEFT,
    RIGHT,
    BOTH
}
