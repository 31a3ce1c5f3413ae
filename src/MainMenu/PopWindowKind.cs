/*
 * Declares PopWindowKind in MainMenu: NONE is 0, then SKILL_TREE, INVENTORY and FRIENDS take 1 to
 * 3.
 */
using UnityEngine;

namespace MainMenu
{
    public enum PopWindowKind
    {
        NONE,
        SKILL_TREE,
        INVENTORY,
        FRIENDS
    }
}
