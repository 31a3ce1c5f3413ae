/*
 * Tutorial steps in order; the values 0 to 7 run without gaps.
 */
namespace Tutorial
{
    public enum TutorialProgressStep
    {
        FIRST_STEPS = 0,
        FIRST_BATTLE,
        DEFENCIVE_TOWER,
        SECOND_BATTLE,
        ALTAR_TOWER,
        USE_RUNES,
        PROTECT_BATTLE = 6,
        COMPLITE = 7
    }
}
