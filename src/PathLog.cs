/// <summary>
/// Five log levels numbered 0 to 4, beginning with None.
/// </summary>
public enum PathLog
{
    None,
    Normal,
    Heavy,
    InGame,
    OnlyErrors
}
