/*
 * Declares MainMenuKind, with NONE at 0 as the default, followed by three menu entries.
 */
namespace MainMenu
{
    public enum MainMenuKind
    {
        NONE,
        MULTIPLAYER,
        CAMPAIGN,
        ABOUT
    }
}
