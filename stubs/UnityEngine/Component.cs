// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, RequireComponent): lookups, enabled flag, the magic methods' lifecycle, coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject._transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return _gameObject.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        // Setting it fires OnEnable / OnDisable on a woken MonoBehaviour of an active object.
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                MonoBehaviour behaviour = this as MonoBehaviour;
                if (!(behaviour is null))
                {
                    behaviour.RefreshState();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _enabledState;
        private bool _shutDown;

        // Brings the magic-method state in line with the flags: Awake once the object is active, then OnEnable/OnDisable.
        internal void RefreshState()
        {
            if (_destroyed || _shutDown || EngineLoop._suspendLifecycle > 0 || !_gameObject._inScene)
            {
                return;
            }
            if (!_awoken && _gameObject.activeInHierarchy)
            {
                _awoken = true;
                EngineLoop.CallMessage(this, "Awake");
                if (_destroyed || _shutDown)
                {
                    return;
                }
            }
            bool active = _gameObject.activeInHierarchy;
            bool want = _awoken && _enabled && active;
            if (want && !_enabledState)
            {
                _enabledState = true;
                EngineLoop.CallMessage(this, "OnEnable");
            }
            else if (!want && _enabledState)
            {
                _enabledState = false;
                EngineLoop.CallMessage(this, "OnDisable");
            }
            if (!active)
            {
                Coroutines.StopAll(this);
            }
        }

        // Before the component goes: OnDisable if enabled, OnDestroy if it ever woke, its coroutines stop.
        internal void Shutdown()
        {
            if (_shutDown)
            {
                return;
            }
            _shutDown = true;
            if (_enabledState)
            {
                _enabledState = false;
                EngineLoop.CallMessage(this, "OnDisable");
            }
            if (_awoken)
            {
                EngineLoop.CallMessage(this, "OnDestroy");
            }
            Coroutines.StopAll(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        // The method is found by name (private ones too); StopCoroutine(name) stops only coroutines started this way.
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && typeof(IEnumerator).IsAssignableFrom(method.ReturnType) && method.GetParameters().Length == (value == null ? 0 : 1))
                    {
                        IEnumerator routine = (IEnumerator)method.Invoke(this, value == null ? new object[0] : new object[] { value });
                        return Coroutines.Start(this, routine, methodName);
                    }
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
