/// <summary>
/// Five league values: NONE is 0, then WOOD through SAPPHIR take 1 to 4.
/// </summary>
public enum MultiplayerLeague
{
    NONE,
    WOOD,
    SILVER,
    GOLD,
    SAPPHIR
}
