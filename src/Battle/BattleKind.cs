/// <summary>
/// Three values, numbered implicitly: TUTORIAL 0, COMPANING 1 and MULTIPLAYER 2.
/// </summary>
public enum BattleKind
{
    TUTORIAL,
    COMPANING,
    MULTIPLAYER
}
