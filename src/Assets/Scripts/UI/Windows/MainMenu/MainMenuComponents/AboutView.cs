/*
 * Submenu component that identifies itself as the About main-menu entry.
 */
using UnityEngine;

namespace MainMenu
{
    public class AboutView : SubmenuComponent
    {
        public override MainMenuKind GetMenuKind()
        {
            return MainMenuKind.ABOUT;
        }
    }
}
