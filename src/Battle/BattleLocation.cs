/// <summary>
/// Three values, numbered implicitly: LOCAL 0, REALTIME 1 and REPLAY 2.
/// </summary>
public enum BattleLocation
{
    LOCAL,
    REALTIME,
    REPLAY
}
