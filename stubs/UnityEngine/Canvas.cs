// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup): a UI root and a group alpha; they hold what is set.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
