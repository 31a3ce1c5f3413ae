/// <summary>
/// Five layer values numbered implicitly from 0 to 4, running from DEFAULT to UI.
/// </summary>
public enum SortingLayer
{
    DEFAULT,
    UNDER_TOWERS,
    SORTED_OBJECTS,
    OVER_TOWERS,
    UI
}
