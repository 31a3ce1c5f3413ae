/*
 * Declares SkillTreeKind with ATTACK 0, RUNE 1 and DEFENCIVE 2.
 */
namespace SkillTree
{
    public enum SkillTreeKind
    {
        ATTACK,
        RUNE,
        DEFENCIVE
    }
}
