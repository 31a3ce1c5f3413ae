// Stand-in for the Unity engine (UnityEngine.GameObject): components, active flags, hierarchy searches, scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _dontDestroyOnLoad;
        private bool _destroying;

        /// <summary>
        /// Any string is accepted; Unity throws when a tag that is not defined in the tag manager
        /// is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored; Unity accepts only layers 0 to 31 and logs an error for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _inScene = EngineLoop._buildingAsset == 0;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (_inScene)
            {
                EngineLoop._roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent is null || _transform._parent._gameObject.activeInHierarchy); }
        }

        // A prefab asset's scene has a null name; objects kept by DontDestroyOnLoad live in the "DontDestroyOnLoad" scene.
        public Scene scene
        {
            get
            {
                if (!_inScene)
                {
                    return new Scene(null);
                }
                if (_transform.root._gameObject._dontDestroyOnLoad)
                {
                    return new Scene("DontDestroyOnLoad");
                }
                return SceneManager.GetActiveScene();
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            EngineLoop.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Honours [RequireComponent] (UI components bring a RectTransform); on an active object of the scene, Awake then OnEnable run at once.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return _transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) is null)
                    {
                        AddComponent(required);
                    }
                }
            }
            if ((componentType.Namespace == "UnityEngine.UI" || componentType == typeof(Canvas)) && !(_transform is RectTransform))
            {
                ReplaceTransform(new RectTransform());
            }
            Component component = AttachNew(componentType);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (!(behaviour is null))
            {
                behaviour.RefreshState();
            }
            return component;
        }

        internal Component AttachNew(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (_inScene && !(behaviour is null))
            {
                EngineLoop._behaviours.Add(behaviour);
            }
            return component;
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            replacement._parent = old._parent;
            replacement._children.AddRange(old._children);
            foreach (Transform child in old._children)
            {
                child._parent = replacement;
            }
            if (!(old._parent is null))
            {
                old._parent._children[old._parent._children.IndexOf(old)] = replacement;
            }
            replacement.CopyLocalFrom(old);
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old._destroyed = true;
        }

        internal void RemoveComponent(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (!(behaviour is null))
            {
                behaviour.Shutdown();
            }
            _components.Remove(component);
            component._destroyed = true;
        }

        // OnDisable then OnDestroy on every behaviour of the hierarchy, then the objects are gone.
        internal void DestroyHierarchy()
        {
            if (_destroying)
            {
                return;
            }
            List<GameObject> all = HierarchyList(true);
            foreach (GameObject go in all)
            {
                go._destroying = true;
            }
            foreach (GameObject go in all)
            {
                foreach (Component component in go._components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (!(behaviour is null))
                    {
                        behaviour.Shutdown();
                    }
                }
            }
            if (_transform._parent is null)
            {
                EngineLoop._roots.Remove(this);
            }
            else
            {
                _transform._parent._children.Remove(_transform);
            }
            foreach (GameObject go in all)
            {
                go._destroyed = true;
                foreach (Component component in go._components)
                {
                    component._destroyed = true;
                }
            }
        }

        // This object and its descendants in hierarchy order (only active ones unless includeInactive).
        internal List<GameObject> HierarchyList(bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            if (includeInactive || activeInHierarchy)
            {
                AddHierarchy(list, includeInactive);
            }
            return list;
        }

        private void AddHierarchy(List<GameObject> list, bool includeInactive)
        {
            list.Add(this);
            foreach (Transform child in _transform._children)
            {
                if (includeInactive || child._gameObject._activeSelf)
                {
                    child._gameObject.AddHierarchy(list, includeInactive);
                }
            }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    found.Add(component);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in HierarchyList(includeInactive))
            {
                Component component = go.GetComponent(type);
                if (!(component is null))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Cast<T>(GetComponentsInChildren(typeof(T), false));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject go in HierarchyList(includeInactive))
            {
                found.AddRange(go.GetComponents(type));
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T), false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentInParent(type, false);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = _transform; !(t is null); t = t._parent)
            {
                if (includeInactive || t._gameObject.activeInHierarchy)
                {
                    Component component = t._gameObject.GetComponent(type);
                    if (!(component is null))
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        internal static T[] Cast<T>(Component[] components)
        {
            T[] result = new T[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                result[i] = (T)(object)components[i];
            }
            return result;
        }

        // An active object of the scene by name, or by a slash path.
        public static GameObject Find(string name)
        {
            return EngineLoop.Find(name);
        }
    }
}
