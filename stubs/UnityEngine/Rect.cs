// Stand-in for the Unity engine (UnityEngine.Rect): an axis-aligned rectangle with Unity's formulas.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's rectangle with its edge rules: setting xMin or yMin keeps the far edge, and Contains
    /// counts the min edges in and the max edges out.
    /// </summary>
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }

        public float xMin
        {
            get { return _x; }
            set { float max = xMax; _x = value; _width = max - _x; }
        }

        public float yMin
        {
            get { return _y; }
            set { float max = yMax; _y = value; _height = max - _y; }
        }

        public float xMax
        {
            get { return _x + _width; }
            set { _width = value - _x; }
        }

        public float yMax
        {
            get { return _y + _height; }
            set { _height = value - _y; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return Contains(new Vector2(point.x, point.y));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }
}
