// Stand-in for the Unity engine (UnityEngine.EventSystems.BaseEventData, PointerEventData): what a pointer event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public InputButton button;
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }
    }
}
