// Stand-in for the Unity player's frame loop: the host API (frames, scene start, input, clicks, hierarchy dump) used by stubs/UnityPlayer and the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static string ScenesFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");
        public static float FixedStep = 1f / 30f;
        public static bool IsMobile;
        public static bool IsWebGL;
        public static bool IsPlaying = true;
        public static volatile bool QuitRequested;

        internal static readonly List<GameObject> _roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static int _buildingAsset;
        internal static int _suspendLifecycle;
        internal static string _pendingScene;

        private static readonly List<Object> _destroys = new List<Object>();
        private static readonly Queue<InputEvent> _input = new Queue<InputEvent>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static GameObject _mouseDownTarget;
        private static GameObject _hovered;
        private static GameObject _pointerOver;
        private static bool _mouseUsed;

        private class InputEvent
        {
            public bool isMouse;
            public string action;
            public int button;
            public Vector3 world;
            public KeyCode key;
        }

        // Destroys every object (DontDestroyOnLoad ones too) and clears time, input, pending loads and cached prefabs;
        // reloads PlayerPrefs from its file. The host's flags (IsMobile, IsWebGL, IsPlaying) stay as set.
        public static void Reset()
        {
            foreach (GameObject root in _roots.ToArray())
            {
                Object.DestroyNow(root);
            }
            _roots.Clear();
            _behaviours.Clear();
            Coroutines._running.Clear();
            _destroys.Clear();
            _input.Clear();
            _pendingScene = null;
            _buildingAsset = 0;
            _suspendLifecycle = 0;
            _mouseDownTarget = null;
            _hovered = null;
            _pointerOver = null;
            _mouseUsed = false;
            QuitRequested = false;
            SceneManager._activeSceneName = null;
            Camera.ResetEngineCamera();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
        }

        // Loads the first scene at once (as SceneManager.LoadScene does at the end of a frame), then runs one frame.
        public static void Start(string sceneName)
        {
            LoadScene(sceneName);
            RunFrames(1, FixedStep);
        }

        public static void RunFrames(int count, float step)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame(step);
            }
        }

        // One frame: input edges (and OnMouse* messages), Start for new behaviours, Update, coroutines, LateUpdate,
        // WaitForEndOfFrame, then the end-of-frame destroys and a pending scene load.
        private static void RunFrame(float step)
        {
            Time.Advance(step);
            Input.ClearEdges();
            ApplyInput();
            if (_mouseUsed)
            {
                UpdateHover();
            }
            for (int pass = 0; pass < 10; pass++)
            {
                bool started = false;
                foreach (MonoBehaviour behaviour in _behaviours.ToArray())
                {
                    if (!behaviour._started && behaviour._enabledState && !behaviour._destroyed)
                    {
                        behaviour._started = true;
                        started = true;
                        CallMessage(behaviour, "Start");
                    }
                }
                if (!started)
                {
                    break;
                }
            }
            // No FixedUpdate and no physics step run in this loop, unlike Unity's player loop.
            CallAll("Update");
            Coroutines.RunFrame();
            CallAll("LateUpdate");
            Coroutines.RunEndOfFrame();
            foreach (Object pending in _destroys.ToArray())
            {
                _destroys.Remove(pending);
                Object.DestroyNow(pending);
            }
            if (_pendingScene != null)
            {
                string sceneName = _pendingScene;
                _pendingScene = null;
                LoadScene(sceneName);
            }
            _behaviours.RemoveAll(delegate(MonoBehaviour behaviour) { return behaviour._destroyed; });
        }

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._started && behaviour._enabledState && !behaviour._destroyed)
                {
                    CallMessage(behaviour, method);
                }
            }
        }

        private static void LoadScene(string sceneName)
        {
            foreach (GameObject root in _roots.ToArray())
            {
                if (!root._dontDestroyOnLoad)
                {
                    Object.DestroyNow(root);
                }
            }
            SceneManager._activeSceneName = sceneName;
            string file = Path.Combine(ScenesFolder, sceneName + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no file " + file);
                return;
            }
            PrefabLoader.LoadScene(file);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            _destroys.Add(obj);
        }

        // Awake/OnEnable/OnDisable as the hierarchy's active flags now say (nothing while a scene or clone is being built).
        internal static void RefreshHierarchy(GameObject go)
        {
            if (_suspendLifecycle > 0 || !go._inScene || go._destroyed)
            {
                return;
            }
            foreach (GameObject member in go.HierarchyList(true))
            {
                foreach (Component component in member._components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (!(behaviour is null))
                    {
                        behaviour.RefreshState();
                    }
                }
            }
        }

        // A parameterless magic method found by name (private ones and base classes too); exceptions are logged as Unity does.
        // In edit mode (IsPlaying false) only [ExecuteInEditMode] behaviours get them, as in the Unity editor.
        internal static void CallMessage(MonoBehaviour behaviour, string method)
        {
            if (!IsPlaying && !behaviour.GetType().IsDefined(typeof(ExecuteInEditMode), false))
            {
                return;
            }
            MethodInfo info = FindMessage(behaviour.GetType(), method);
            if (info == null)
            {
                return;
            }
            try
            {
                object result = info.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                if (routine != null)
                {
                    // Any message that returns an IEnumerator starts a coroutine here, Update and
                    // LateUpdate included, while Unity runs only some messages, such as Start, as
                    // coroutines and rejects an Update that returns one.
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static MethodInfo FindMessage(Type type, string method)
        {
            Dictionary<string, MethodInfo> methods;
            if (!_messages.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                _messages[type] = methods;
            }
            MethodInfo found;
            if (methods.TryGetValue(method, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == method && candidate.GetParameters().Length == 0 && !candidate.IsGenericMethodDefinition)
                    {
                        found = candidate;
                        break;
                    }
                }
            }
            methods[method] = found;
            return found;
        }

        // An active object by slash path from a root, else the first active object (in hierarchy order) whose name,
        // followed by the rest of the path, matches. A part "<name>#<n>" is the n-th active object of that name among
        // its siblings (from 1).
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in _roots.ToArray())
            {
                if (root.activeInHierarchy && Matches(root, parts[0]))
                {
                    GameObject found = Descend(root, parts, 1);
                    if (!(found is null))
                    {
                        return found;
                    }
                }
            }
            foreach (GameObject root in _roots.ToArray())
            {
                foreach (GameObject go in root.HierarchyList(false))
                {
                    if (Matches(go, parts[0]))
                    {
                        GameObject found = Descend(go, parts, 1);
                        if (!(found is null))
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        private static GameObject Descend(GameObject go, string[] parts, int index)
        {
            if (index == parts.Length)
            {
                return go;
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child._gameObject._activeSelf && Matches(child._gameObject, parts[index]))
                {
                    GameObject found = Descend(child._gameObject, parts, index + 1);
                    if (!(found is null))
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static bool Matches(GameObject go, string part)
        {
            int hash = part.LastIndexOf('#');
            int number;
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out number))
            {
                return go.name == part.Substring(0, hash) && SiblingNumber(go) == number;
            }
            return go.name == part;
        }

        // The number (from 1) of an object among its active siblings of the same name.
        private static int SiblingNumber(GameObject go)
        {
            int number = 1;
            List<GameObject> siblings = go.transform._parent is null ? _roots : go.transform._parent._children.ConvertAll(t => t._gameObject);
            foreach (GameObject sibling in siblings)
            {
                if (ReferenceEquals(sibling, go))
                {
                    break;
                }
                if (sibling._activeSelf && sibling.name == go.name)
                {
                    number++;
                }
            }
            return number;
        }

        // A pointer click: the pointer enters the object (and leaves the one it was over), then pointer down, OnMouseDown,
        // pointer up, OnMouseUp/OnMouseUpAsButton, pointer click; the pointer stays over the object.
        // Each pointer event goes, as in Unity's event system, to the nearest object up the hierarchy that handles it.
        public static bool Click(string path, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            GameObject go = Find(path);
            if (go is null)
            {
                Debug.LogWarning("click: no active object " + path);
                return false;
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = button;
            data.position = Camera.main.WorldToScreenPoint(go.transform.position);
            if (!ReferenceEquals(go, _pointerOver))
            {
                if (!(_pointerOver is null) && !_pointerOver._destroyed)
                {
                    Execute<IPointerExitHandler>(_pointerOver, delegate(IPointerExitHandler handler) { handler.OnPointerExit(data); });
                }
                _pointerOver = go;
                Execute<IPointerEnterHandler>(go, delegate(IPointerEnterHandler handler) { handler.OnPointerEnter(data); });
            }
            // Unlike Unity's event system, no raycast picks the target: the object at the path
            // gets these events even when something covers it or it has no collider or Graphic.
            Execute<IPointerDownHandler>(go, delegate(IPointerDownHandler handler) { handler.OnPointerDown(data); });
            SendMouse(go, "OnMouseDown");
            Execute<IPointerUpHandler>(go, delegate(IPointerUpHandler handler) { handler.OnPointerUp(data); });
            SendMouse(go, "OnMouseUp");
            SendMouse(go, "OnMouseUpAsButton");
            Execute<IPointerClickHandler>(go, delegate(IPointerClickHandler handler) { handler.OnPointerClick(data); });
            return true;
        }

        private static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            for (Transform t = go.transform; !(t is null); t = t._parent)
            {
                bool handled = false;
                foreach (Component component in t._gameObject._components.ToArray())
                {
                    T handler = component as T;
                    Behaviour behaviour = component as Behaviour;
                    if (handler == null || (!(behaviour is null) && !behaviour.isActiveAndEnabled))
                    {
                        continue;
                    }
                    handled = true;
                    try
                    {
                        call(handler);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                if (handled)
                {
                    return;
                }
            }
        }

        private static void SendMouse(GameObject go, string method)
        {
            if (go is null || go._destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go._components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (!(behaviour is null))
                {
                    CallMessage(behaviour, method);
                }
            }
        }

        // Sets an InputField's text (its setter fires onValueChanged).
        public static bool Type(string path, string text)
        {
            GameObject go = Find(path);
            InputField field = go is null ? null : go.GetComponentInChildren<InputField>();
            if (field is null)
            {
                Debug.LogWarning("type: no active InputField at " + path);
                return false;
            }
            try
            {
                // Only the text changes; unlike typing in Unity, no onEndEdit follows.
                field.text = text;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        // The key is down for the next frame and released in the one after.
        public static void Key(KeyCode key)
        {
            _input.Enqueue(new InputEvent { key = key, action = "down" });
            _input.Enqueue(new InputEvent { key = key, action = "up" });
        }

        // action move|down|up; x, y a world point, turned into the screen point Input.mousePosition gives (one mouse event per frame).
        public static void Mouse(string action, int button, float x, float y)
        {
            if (action != "move" && action != "down" && action != "up")
            {
                throw new ArgumentException("mouse action must be move, down or up: " + action);
            }
            _input.Enqueue(new InputEvent { isMouse = true, action = action, button = button, world = new Vector3(x, y, 0f) });
            _mouseUsed = true;
        }

        private static void ApplyInput()
        {
            bool mouseDone = false;
            HashSet<KeyCode> keysDone = new HashSet<KeyCode>();
            while (_input.Count > 0)
            {
                InputEvent e = _input.Peek();
                if (e.isMouse)
                {
                    if (mouseDone)
                    {
                        return;
                    }
                    mouseDone = true;
                    _input.Dequeue();
                    Vector3 screen = Camera.main.WorldToScreenPoint(e.world);
                    Input._mousePosition = new Vector3(screen.x, screen.y, 0f);
                    if (e.button < 0 || e.button > 2 || e.action == "move")
                    {
                        continue;
                    }
                    bool down = e.action == "down";
                    Input._mouseHeld[e.button] = down;
                    if (down)
                    {
                        Input._mouseDown[e.button] = true;
                    }
                    else
                    {
                        Input._mouseUp[e.button] = true;
                    }
                    if (e.button == 0)
                    {
                        MouseButtonMessages(down);
                    }
                }
                else
                {
                    if (!keysDone.Add(e.key))
                    {
                        return;
                    }
                    _input.Dequeue();
                    if (e.action == "down")
                    {
                        Input._keysHeld.Add(e.key);
                        Input._keysDown.Add(e.key);
                    }
                    else
                    {
                        Input._keysHeld.Remove(e.key);
                    }
                }
            }
        }

        // The nearest collider under the pointer (smallest z), as Unity's OnMouse* messages pick it.
        private static GameObject PointerTarget()
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(Input._mousePosition);
            GameObject best = null;
            float bestZ = float.PositiveInfinity;
            // Only 2D colliders are hit here, ranked by transform z, while Unity's OnMouse*
            // picking also covers 3D colliders.
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(world, Vector2.zero))
            {
                float z = hit.collider.transform.position.z;
                if (z < bestZ)
                {
                    bestZ = z;
                    best = hit.collider.gameObject;
                }
            }
            return best;
        }

        private static void MouseButtonMessages(bool down)
        {
            if (down)
            {
                _mouseDownTarget = PointerTarget();
                SendMouse(_mouseDownTarget, "OnMouseDown");
                return;
            }
            GameObject pressed = _mouseDownTarget;
            _mouseDownTarget = null;
            if (pressed is null)
            {
                return;
            }
            SendMouse(pressed, "OnMouseUp");
            if (ReferenceEquals(PointerTarget(), pressed))
            {
                SendMouse(pressed, "OnMouseUpAsButton");
            }
        }

        // OnMouseEnter/OnMouseOver/OnMouseExit, once the host has moved the mouse.
        private static void UpdateHover()
        {
            GameObject target = PointerTarget();
            if (!ReferenceEquals(target, _hovered))
            {
                SendMouse(_hovered, "OnMouseExit");
                _hovered = target;
                SendMouse(target, "OnMouseEnter");
            }
            SendMouse(target, "OnMouseOver");
        }

        // The active hierarchy (or the subtree at path): each object with its world position and components; Text and
        // TextMesh texts, Button interactable flags, Image and SpriteRenderer colours; disabled behaviours are marked.
        public static string Dump(string path = null)
        {
            StringBuilder text = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in _roots.ToArray())
                {
                    if (root.activeInHierarchy)
                    {
                        DumpObject(root, 0, text);
                    }
                }
            }
            else
            {
                GameObject go = Find(path);
                if (go is null)
                {
                    return "no active object " + path + Environment.NewLine;
                }
                DumpObject(go, 0, text);
            }
            return text.ToString();
        }

        private static void DumpObject(GameObject go, int depth, StringBuilder text)
        {
            Vector3 p = go.transform.position;
            int number = SiblingNumber(go);
            text.Append(' ', depth * 2).Append(go.name).Append(number > 1 ? "#" + number : "").Append(" (").Append(Number(p.x)).Append(", ").Append(Number(p.y)).Append(", ").Append(Number(p.z)).Append(')');
            string separator = ": ";
            foreach (Component component in go._components)
            {
                if (component is Transform)
                {
                    continue;
                }
                text.Append(separator).Append(component.GetType().Name);
                separator = ", ";
                if (component is Text)
                {
                    text.Append(" \"").Append(Escape(((Text)component).text)).Append('"');
                }
                else if (component is TextMesh)
                {
                    text.Append(" \"").Append(Escape(((TextMesh)component).text)).Append('"');
                }
                else if (component is Button)
                {
                    text.Append(" interactable=").Append(((Button)component).interactable ? "true" : "false");
                }
                if (component is Image)
                {
                    text.Append(' ').Append(Hex(((Image)component).color));
                }
                else if (component is SpriteRenderer)
                {
                    text.Append(' ').Append(Hex(((SpriteRenderer)component).color));
                }
                Behaviour behaviour = component as Behaviour;
                if ((!(behaviour is null) && !behaviour.enabled) || (component is Renderer && !((Renderer)component).enabled))
                {
                    text.Append(" (disabled)");
                }
            }
            text.AppendLine();
            foreach (Transform child in go.transform._children)
            {
                if (child._gameObject._activeSelf)
                {
                    DumpObject(child._gameObject, depth + 1, text);
                }
            }
        }

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string Escape(string value)
        {
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n");
        }

        private static string Hex(Color color)
        {
            Color32 c = color;
            return "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }
}
