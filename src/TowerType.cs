/// <summary>
/// Four tower types: HOUSE 0, DEFENSIVE 1, ALTAR 2 and SPECIAL 3.
/// </summary>
public enum TowerType
{
    HOUSE, 
    DEFENSIVE, 
    ALTAR,
    SPECIAL
}
