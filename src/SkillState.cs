/// <summary>
/// Six skill states numbered 0 to 5, with LOCK as the default.
/// </summary>
public enum SkillState
{
    LOCK,
    UNLOCK,
    IN_PROGRESS,
    MAX,
    BONUSES,
    MAX_BRANCH_BONUSES
}
