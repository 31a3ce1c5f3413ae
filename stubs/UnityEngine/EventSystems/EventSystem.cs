// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): the scene's event system; the last enabled one is current.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        // The stand-in draws no UI, so the pointer is never over a UI object.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
