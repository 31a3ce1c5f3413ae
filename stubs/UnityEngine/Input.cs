// Stand-in for the Unity engine (Input, KeyCode): mouse and keys as the host feeds them, one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        internal static Vector3 _mousePosition;
        internal static readonly bool[] _mouseHeld = new bool[3];
        internal static readonly bool[] _mouseDown = new bool[3];
        internal static readonly bool[] _mouseUp = new bool[3];
        internal static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return _mousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < 3 && _mouseHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && _mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && _mouseUp[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return _keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        // The edges of the previous frame end.
        internal static void ClearEdges()
        {
            for (int i = 0; i < 3; i++)
            {
                _mouseDown[i] = false;
                _mouseUp[i] = false;
            }
            _keysDown.Clear();
        }

        internal static void Reset()
        {
            ClearEdges();
            for (int i = 0; i < 3; i++)
            {
                _mouseHeld[i] = false;
            }
            _keysHeld.Clear();
            _mousePosition = Vector3.zero;
        }
    }
}
