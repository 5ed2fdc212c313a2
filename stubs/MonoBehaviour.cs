// Stand-in for Unity's UnityEngine.MonoBehaviour: the game's scripts. Their messages (Awake,
// OnEnable, OnDisable, Start, Update, LateUpdate, OnGUI, OnDestroy) are found by name through
// reflection, private ones too, and called by GameObject and Frames as Unity calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;

        /// <summary>Awake once the object is active; OnEnable / OnDisable as active and enabled change.</summary>
        internal void RefreshState()
        {
            if (destroyed) return;
            bool active = go.activeInHierarchy;
            if (active && !awoken) { awoken = true; Call("Awake"); }
            bool on = !destroyed && enabledFlag && go.activeInHierarchy;
            if (on && !onEnableCalled) { onEnableCalled = true; Call("OnEnable"); }
            else if (!on && onEnableCalled) { onEnableCalled = false; Call("OnDisable"); }
        }

        internal void CallDestroyCallbacks()
        {
            if (destroyed) return;
            if (onEnableCalled) { onEnableCalled = false; Call("OnDisable"); }
            if (awoken) Call("OnDestroy");
        }

        internal bool isActiveAndEnabledNow { get { return !destroyed && enabledFlag && go.activeInHierarchy; } }

        /// <summary>Start once, before the first Update, for an active and enabled behaviour.</summary>
        internal void StartIfDue()
        {
            if (started || !isActiveAndEnabledNow) return;
            started = true;
            Call("Start");
        }

        internal void Call(string message)
        {
            MethodInfo m = Find(GetType(), message);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string message)
        {
            if (cache.TryGetValue((type, message), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            cache[(type, message)] = m;
            return m;
        }
    }
}
