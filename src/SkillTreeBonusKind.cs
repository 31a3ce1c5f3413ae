/// <summary>
/// One member with value 0, followed by a trailing comma, which C# allows.
/// </summary>
public enum SkillTreeBonusKind
{
    INCREACE_RANGE_DEFENCE_TOWER,
}
