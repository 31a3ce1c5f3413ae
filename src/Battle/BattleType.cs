/// <summary>
/// CAPTURE, PROTECT and TDEFENCE take 0 to 2, while RANDOM is set apart at 100.
/// </summary>
public enum BattleType
{
    CAPTURE,
    PROTECT,
    TDEFENCE,
    RANDOM = 100
}
