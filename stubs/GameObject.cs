// Stand-in for Unity's UnityEngine.GameObject: the scene's objects, their components, active
// flags (activeSelf / activeInHierarchy with Awake, OnEnable and OnDisable), layer and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject of the scene, in creation order.</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        /// <summary>Bumped when any object's active state or place changes; activeInHierarchy is cached against it.</summary>
        internal static int activeStamp;
        int activeCacheStamp = -1;
        bool activeCache;

        /// <summary>
        /// Any int is kept as the layer in this stub, unlike Unity, which accepts only layers 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            all.Add(this);
            activeStamp++;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (activeCacheStamp != activeStamp)
                {
                    activeCache = !destroyed && activeSelfFlag && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
                    activeCacheStamp = activeStamp;
                }
                return activeCache;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            activeSelfFlag = value;
            activeStamp++;
            RefreshActive();
        }

        /// <summary>Calls Awake, OnEnable or OnDisable where this object's subtree changed state.</summary>
        internal void RefreshActive()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) mb.RefreshState();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.RefreshActive();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            activeStamp++;
            FillSerializedFields(c);
            if (c is MonoBehaviour mb) mb.RefreshState();
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t.gameObject = this;
            t.TakePlaceOf(old);
            old.destroyed = true;
            components[0] = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (activeInHierarchy)
            {
                T found = GetComponent<T>();
                if (found != null) return found;
            }
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in transform.children) child.gameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            transform.AttachTo(null);
            MarkDestroyed();
        }

        void MarkDestroyed()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) mb.CallDestroyCallbacks();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.MarkDestroyed();
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            activeStamp++;
            all.Remove(this);
        }
    }
}
