// Stand-in for Unity's UnityEngine.Component and Behaviour: the parts of a GameObject, with
// shortcuts to the GameObject's transform, name and GetComponent family; Behaviour adds enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        /// <summary>Removes this component from its GameObject at once (Transforms stay).</summary>
        internal void DestroyNow()
        {
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour mb) mb.CallDestroyCallbacks();
            go.components.Remove(this);
            destroyed = true;
            GameObject.activeStamp++;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                GameObject.activeStamp++;
                if (this is MonoBehaviour mb) mb.RefreshState();
            }
        }
    }
}
