/*
 * Base MonoBehaviour for main menu submenus. SetActive mirrors the state into isSelfActive and the
 * game object, and Show and Hide both go through it.
 */
using UnityEngine;

namespace MainMenu
{
    public abstract class SubmenuComponent : MonoBehaviour
    {
        public bool isSelfActive { get; private set; }
        public virtual void SetActive(bool value)
        {
            this.isSelfActive = value;
            gameObject.SetActive(value);
        }
        public virtual void Show() { SetActive(true); }
        public virtual void Hide() { SetActive(false); }

        public abstract MainMenuKind GetMenuKind();
    }
}
