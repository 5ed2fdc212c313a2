// Stand-in for Unity's UnityEngine.Transform and RectTransform: the parent/child hierarchy and
// local/world position, rotation and scale; RectTransform adds anchoredPosition (local x, y) and
// sizeDelta.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Bumped on every change of any transform; world values are cached against it.</summary>
        internal static int stamp;
        int cacheStamp = -1;
        Matrix4x4 toWorld, toLocal;
        Quaternion worldRot;

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            AttachTo(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            gameObject.RefreshActive();
        }

        /// <summary>Links into the new parent's children (last), changing no local values.</summary>
        internal void AttachTo(Transform p)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            Changed();
        }

        internal static void Changed() { stamp++; GameObject.activeStamp++; }

        /// <summary>True for this transform and any below the given one.</summary>
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT) if (t == p) return true;
            return false;
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        /// <summary>The child of that name; a path "a/b" walks down.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }

        // ---- local values ----
        public Vector3 localPosition { get { return lp; } set { lp = value; stamp++; } }
        public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); stamp++; } }
        public Vector3 localScale { get { return ls; } set { ls = value; stamp++; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        // ---- world values ----
        void Refresh()
        {
            if (cacheStamp == stamp) return;
            Matrix4x4 local = Matrix4x4.TRS(lp, lr, ls);
            if (parentT == null) { toWorld = local; worldRot = lr; }
            else
            {
                parentT.Refresh();
                toWorld = Matrix4x4.Mul(parentT.toWorld, local);
                worldRot = parentT.worldRot * lr;
            }
            toLocal = toWorld.InverseAffine();
            cacheStamp = stamp;
        }

        public Vector3 position
        {
            get { Refresh(); return new Vector3(toWorld.m03, toWorld.m13, toWorld.m23); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { Refresh(); return worldRot; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        internal Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        /// <summary>Moves along this transform's own axes (Space.Self).</summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }

        internal Vector3 TransformPoint(Vector3 p) { Refresh(); return toWorld.MultiplyPoint3x4(p); }
        internal Vector3 InverseTransformPoint(Vector3 p) { Refresh(); return toLocal.MultiplyPoint3x4(p); }
        internal Vector3 InverseTransformVector(Vector3 v) { Refresh(); return toLocal.MultiplyVector(v); }

        /// <summary>Takes over another transform's place: local values, parent slot and children.</summary>
        internal void TakePlaceOf(Transform old)
        {
            lp = old.lp; lr = old.lr; ls = old.ls;
            parentT = old.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
            foreach (Transform child in old.children) { child.parentT = this; children.Add(child); }
            old.children.Clear();
            Changed();
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            // Here it is always the local x and y. In Unity it is measured from the anchors'
            // reference point, so it matches local x and y only in some anchor setups.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The value is only stored, and no rect size, layout or anchoring follows from it. In
        /// Unity it sets the rect's size relative to its anchors.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
    }
}
