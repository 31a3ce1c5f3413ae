// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent): runtime listeners plus the persistent (inspector-wired) ones that prefab and scene files list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        // [Serializable]: Instantiate copies it by value, re-pointing a target inside the cloned hierarchy.
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
        }

        private readonly List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        // An inspector wiring: on Invoke, calls the target's public method by name, with the argument if one is given.
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            PersistentCall call = new PersistentCall();
            call.target = target;
            call.methodName = methodName;
            call.argument = argument;
            _persistentCalls.Add(call);
        }

        // eventArgs: the arguments the event was invoked with, passed to a persistent method that takes them.
        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in _persistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                // Overloads are chosen by parameter count alone, the first public instance method
                // with the wanted count winning and a zero-parameter one as the fallback; Unity
                // binds a persistent call by method name and argument type.
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName, call.argument != null ? 1 : eventArgs.Length);
                if (method == null)
                {
                    throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                }
                ParameterInfo[] parameters = method.GetParameters();
                object[] args;
                if (parameters.Length == 0)
                {
                    args = new object[0];
                }
                else if (call.argument != null)
                {
                    args = new object[] { ConvertArgument(call.argument, parameters[0].ParameterType) };
                }
                else
                {
                    args = eventArgs;
                }
                method.Invoke(call.target, args);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int preferredParameterCount)
        {
            MethodInfo found = null;
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != name)
                {
                    continue;
                }
                int count = method.GetParameters().Length;
                if (count == preferredParameterCount)
                {
                    return method;
                }
                if (count == 0 && found == null)
                {
                    found = method;
                }
            }
            return found;
        }

        private static object ConvertArgument(object argument, Type type)
        {
            if (type.IsInstanceOfType(argument))
            {
                return argument;
            }
            if (type.IsEnum)
            {
                if (argument is string)
                {
                    return Enum.Parse(type, (string)argument);
                }
                return Enum.ToObject(type, Convert.ToInt64(argument, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _calls.Add(call);
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in _calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in _calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
