// Stand-in for the Unity engine (UnityEngine.Object): destroyed objects compare equal to null, Destroy at the end of the frame, Instantiate clones a whole hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o._destroyed;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            if (obj is null || obj._destroyed)
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            // Prefab assets are destroyed like scene objects here; Unity refuses to destroy an
            // asset unless allowDestroyingAssets is passed as true, and logs an error.
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!(go is null))
            {
                go.DestroyHierarchy();
                return;
            }
            Component component = obj as Component;
            if (!(component is null))
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the Transform component is not allowed (" + component.name + ")");
                    return;
                }
                component._gameObject.RemoveComponent(component);
                return;
            }
            obj._destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component)
            {
                go = ((Component)target)._gameObject;
            }
            if (!(go is null))
            {
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        // Objects of the loaded scenes on active game objects, in hierarchy order (assets are not searched).
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject root in EngineLoop._roots.ToArray())
            {
                foreach (GameObject go in root.HierarchyList(false))
                {
                    if (type.IsInstanceOfType(go))
                    {
                        found.Add(go);
                    }
                    foreach (Component component in go._components)
                    {
                        if (type.IsInstanceOfType(component))
                        {
                            found.Add(component);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            return Place(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Place(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Place(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Place(original, true, position, rotation);
        }

        // Clones, places the clone, then wakes it like Unity: Awake/OnEnable see the final place.
        private static Object Place(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original is null || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject;
            if (srcRoot is null && original is Component)
            {
                srcRoot = ((Component)original)._gameObject;
            }
            if (srcRoot is null)
            {
                // This is a shallow MemberwiseClone, so reference fields such as lists stay shared
                // with the original; Unity clones such an object through serialization, giving the
                // copy its own copies of serialized fields.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            EngineLoop._suspendLifecycle++;
            try
            {
                clone = CloneTree(srcRoot, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                clone.name = srcRoot.name + "(Clone)";
                if (setPose)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }
            }
            finally
            {
                EngineLoop._suspendLifecycle--;
            }
            EngineLoop.RefreshHierarchy(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(src.name);
            clone.tag = src.tag;
            clone.layer = src.layer;
            clone._activeSelf = src._activeSelf;
            map[src] = clone;
            foreach (Component component in src._components)
            {
                Transform srcTransform = component as Transform;
                if (!(srcTransform is null))
                {
                    if (srcTransform is RectTransform)
                    {
                        clone.AddComponent(typeof(RectTransform));
                    }
                    clone.transform.CopyLocalFrom(srcTransform);
                    map[srcTransform] = clone.transform;
                    continue;
                }
                Component copy = clone.AttachNew(component.GetType());
                Behaviour behaviour = component as Behaviour;
                if (!(behaviour is null))
                {
                    ((Behaviour)copy)._enabled = behaviour._enabled;
                }
                map[component] = copy;
            }
            foreach (Transform child in src.transform._children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static bool IsCoreType(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(Transform) || type == typeof(RectTransform);
        }

        // Field by field, through base classes (the engine's own bookkeeping excluded); references into the clone are re-pointed.
        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type type = src.GetType(); type != null && !IsCoreType(type) && type != typeof(object); type = type.BaseType)
            {
                // Every instance field is copied, including private fields without
                // [SerializeField] and [NonSerialized] ones; Unity copies only serialized fields
                // and leaves the others as the clone's constructor set them.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool keep;
                    object value = CopyValue(field.GetValue(src), map, out keep);
                    if (!keep)
                    {
                        field.SetValue(dst, value);
                    }
                }
            }
        }

        // keep = true: leave the value the constructor gave (delegates and collections Unity does not serialize).
        private static object CopyValue(object value, Dictionary<object, object> map, out bool keep)
        {
            keep = false;
            if (value == null || value is string)
            {
                return value;
            }
            object mapped;
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (value is Delegate)
            {
                keep = true;
                return null;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                if (source.Rank != 1 || typeof(Delegate).IsAssignableFrom(type.GetElementType()))
                {
                    keep = true;
                    return null;
                }
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    bool skip;
                    object element = CopyValue(source.GetValue(i), map, out skip);
                    array.SetValue(skip ? null : element, i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0]))
                {
                    keep = true;
                    return null;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    bool skip;
                    object element = CopyValue(item, map, out skip);
                    list.Add(skip ? null : element);
                }
                return list;
            }
            if (value is IEnumerable)
            {
                keep = true;
                return null;
            }
            if (IsSerializableClass(type))
            {
                // Shared references between [Serializable] class instances are kept shared in the
                // clone here; Unity's serialization gives each field its own separate copy unless
                // [SerializeReference] is used.
                if (map.TryGetValue(value, out mapped))
                {
                    return mapped;
                }
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool skip;
                        object fieldValue = CopyValue(field.GetValue(value), map, out skip);
                        field.SetValue(copy, skip ? NewDefault(field.GetValue(value)) : fieldValue);
                    }
                }
                return copy;
            }
            return value;
        }

        // A fresh empty instance of a kept collection (a clone of a serializable class has no constructor run).
        private static object NewDefault(object value)
        {
            if (value == null || value is Delegate)
            {
                return null;
            }
            if (value is Array)
            {
                return Array.CreateInstance(value.GetType().GetElementType(), 0);
            }
            return Activator.CreateInstance(value.GetType());
        }

        // Classes Unity serializes by value: [Serializable] ones of the game and engine (not the framework's own).
        internal static bool IsSerializableClass(Type type)
        {
            string assembly = type.Assembly.GetName().Name;
            if (assembly.StartsWith("System") || assembly.StartsWith("Microsoft") || assembly == "mscorlib" || assembly == "netstandard")
            {
                return false;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.IsDefined(typeof(SerializableAttribute), false))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
