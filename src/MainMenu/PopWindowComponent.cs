/*
 * Base for main-menu pop-up windows: each one subscribes to the model's pop-window change event
 * and, on every change, shows itself only when the new kind equals its own kind and hides
 * otherwise.
 */
using UnityEngine;

namespace MainMenu
{
    public abstract class PopWindowComponent : MonoBehaviour
    {
        public bool IsVisible { get; private set; }

        public void SetActive(bool value)
        {
            this.IsVisible = value;
            this.gameObject.SetActive(value);
        }

        public abstract PopWindowKind GetWindowKind();

        private void OnChangeWindow(PopWindowKind kind)
        {
            // Activation is set before the hooks run, so OnShow runs with the object already
            // active. OnHide runs on every non-matching change, even if the window was already
            // hidden.
            this.SetActive(kind == GetWindowKind());
            if (kind == GetWindowKind())
            {
                OnShow();
            }
            else
            {
                OnHide();
            }
        }

        protected virtual void OnShow()
        {

        }

        protected virtual void OnHide()
        {

        }

        protected virtual void Awake()
        {
            // Subclasses overriding Awake or OnDestroy must call base, or the handler is never
            // attached or stays attached after destruction.
            MainMenuModel.Instance.OnChangePopWindow += OnChangeWindow;
        }

        protected virtual void OnDestroy()
        {
            MainMenuModel.Instance.OnChangePopWindow -= OnChangeWindow;
        }
    }
}
