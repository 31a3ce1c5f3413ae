// Stand-in for the Unity engine (Camera, Ray): an orthographic camera whose screen/world mapping is real; Render draws nothing.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }
    }

    public class Camera : Behaviour
    {
        private static Camera _engineCamera;

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        // The scene's enabled camera tagged MainCamera; with none, one the engine keeps (at 0, 0, -10, not in any scene).
        public static Camera main
        {
            get
            {
                foreach (Object found in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                // Unlike Unity, whose Camera.main is null when no enabled MainCamera exists, this
                // stub makes a camera once and keeps it until ResetEngineCamera.
                if (_engineCamera is null)
                {
                    EngineLoop._buildingAsset++;
                    try
                    {
                        GameObject go = new GameObject("Main Camera");
                        go.tag = "MainCamera";
                        go.transform.position = new Vector3(0f, 0f, -10f);
                        _engineCamera = go.AddComponent<Camera>();
                    }
                    finally
                    {
                        EngineLoop._buildingAsset--;
                    }
                }
                return _engineCamera;
            }
        }

        internal static void ResetEngineCamera()
        {
            _engineCamera = null;
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // screen.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The camera's rotation and the orthographic flag are ignored here, while Unity maps
            // along the camera's own axes and also handles perspective.
            Vector3 camera = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                camera.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                camera.y + (position.y / Screen.height * 2f - 1f) * halfHeight,
                camera.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                ((position.x - camera.x) / halfWidth + 1f) / 2f * Screen.width,
                ((position.y - camera.y) / halfHeight + 1f) / 2f * Screen.height,
                position.z - camera.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always points along world forward, whatever the camera's rotation.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Vector3.forward);
        }

        /// <summary>
        /// Draws nothing, unlike Unity.
        /// </summary>
        public void Render()
        {
        }
    }
}
