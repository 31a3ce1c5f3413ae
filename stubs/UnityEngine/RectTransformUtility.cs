// Stand-in for the Unity engine (UnityEngine.RectTransformUtility): maps a screen point into a RectTransform's local space.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // cam null: an overlay canvas, whose world space is screen pixels; else the camera's (orthographic) mapping.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
