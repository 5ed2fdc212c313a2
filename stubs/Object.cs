// Stand-in for Unity's UnityEngine.Object: names, Destroy (end of frame or after a delay),
// DestroyImmediate, Instantiate (deep copy of a hierarchy), FindObject(s)OfType, and the
// "destroyed object equals null" comparison.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        static int nextId;
        readonly int id = ++nextId;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }

        // ---- Destroy ----
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            pendingDestroys.Add((obj, Time.timeD + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.destroyed = true;
        }

        /// <summary>End of frame: carries out the destroys that are due.</summary>
        internal static void RunPendingDestroys()
        {
            var due = new List<Object>();
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].due <= Time.timeD + 1e-6)
                {
                    due.Add(pendingDestroys[i].obj);
                    pendingDestroys.RemoveAt(i--);
                }
            }
            foreach (Object o in due) DestroyImmediate(o);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components on active objects are searched, so asking for GameObject finds
            // nothing here. Unity's search also returns GameObjects.
            foreach (GameObject go in GameObject.all)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in GameObject.all)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t) list.Add(t);
            return list.ToArray();
        }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneObject(original, parent, true); }
        public static Object Instantiate(Object original) { return CloneObject(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, true); }

        static Object CloneObject(Object original, Transform parent, bool keepLocal)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects and Components can be cloned here, and any other Object, such as a
            // Sprite, fails the cast. Unity's Instantiate copies such objects as well.
            GameObject srcRoot = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(srcRoot, map);
            copy.name = srcRoot.name + "(Clone)";
            Transform st = srcRoot.transform, ct = copy.transform;
            if (keepLocal)
            {
                ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
                ct.AttachTo(parent);
            }
            else
            {
                ct.localPosition = st.position; ct.localRotation = st.rotation; ct.localScale = st.localScale;
            }
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, (Component)pair.Value, map);
            copy.RefreshActive();
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.activeSelfFlag = src.activeSelfFlag;
            GameObject.activeStamp++;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            Transform st = src.transform, ct = go.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            if (st is RectTransform srt) ((RectTransform)ct).sizeDelta = srt.sizeDelta;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform.AttachTo(ct);
            }
            return go;
        }

        // ---- Serialized fields ----
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialize: public fields of game classes, and every field of
        /// the engine's own component classes (below Component/Behaviour/MonoBehaviour), each of a
        /// type Unity serializes.</summary>
#pragma warning disable SYSLIB0050 // the [Serializable] / [NonSerialized] flags are what Unity reads too
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    // Private fields of game classes are left out even when marked
                    // [SerializeField]. Unity would serialize and copy them.
                    if (!engine && !f.IsPublic || !IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            found = list.ToArray();
            serializedFields[type] = found;
            return found;
        }

        static bool IsSerializable(Type t)
        {
            // Arrays of arrays and lists of lists pass this check by recursion, though Unity
            // serializes neither.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Unity itself does not serialize fields declared as object, while here their values
            // are copied.
            if (t == typeof(object)) return true; // the game keeps strings and Objects in such fields
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.Assembly != typeof(object).Assembly && (t.Attributes & TypeAttributes.Serializable) != 0
                && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && !t.IsAbstract;
        }

#pragma warning restore SYSLIB0050

        /// <summary>As Unity's loading does: null List, array or string fields become empty ones.</summary>
        internal static void FillSerializedFields(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
                if (f.GetValue(c) == null && (f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(c, EmptyValue(f.FieldType));
        }

        static object EmptyValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            return Activator.CreateInstance(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
        }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (v == null)
            {
                if (t == typeof(string) || t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return EmptyValue(t);
                return null;
            }
            if (v is string || v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
                return na;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object e in l) nl.Add(CopyValue(e, et, map));
                return nl;
            }
            if (!IsSerializableClass(v.GetType())) return v;
            // The copy takes the value's runtime type. Unity's default serialization uses the
            // field's declared type, so there a subclass instance would come back as the base
            // type.
            object copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
