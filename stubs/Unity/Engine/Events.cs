// Stand-in for the Unity engine (UnityEngine.Events): actions and events, with persistent calls bound from asset bundles.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        /// <summary>Calls bound from a bundle: a public parameterless method on the first component of target having it.</summary>
        internal readonly List<(GameObject target, string method)> persistentCalls = new List<(GameObject, string)>();

        internal void InvokePersistent()
        {
            foreach ((GameObject target, string method) in persistentCalls.ToArray())
            {
                if (target == null)
                {
                    continue;
                }
                MethodInfo found = null;
                Component receiver = null;
                foreach (Component c in target.components)
                {
                    found = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                    if (found != null)
                    {
                        receiver = c;
                        break;
                    }
                }
                if (found == null)
                {
                    Debug.LogWarning($"UnityEvent: no component on '{target.name}' has a public method {method}()");
                    continue;
                }
                found.Invoke(receiver, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    /// <summary>Invoke runs the persistent calls, then a snapshot of the listeners; an exception is logged and ends that Invoke.</summary>
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l.Equals(call));

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            try
            {
                InvokePersistent();
                foreach (UnityAction call in listeners.ToArray())
                {
                    call();
                }
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }

    /// <summary>Invoke runs the persistent calls, then a snapshot of the listeners; an exception is logged and ends that Invoke.</summary>
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => listeners.RemoveAll(l => l.Equals(call));

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            try
            {
                InvokePersistent();
                foreach (UnityAction<T0> call in listeners.ToArray())
                {
                    call(arg0);
                }
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }
}
