// Stand-in for Unity's physics queries: Ray, RaycastHit, Collider, BoxCollider and
// Physics.Raycast / RaycastAll through the active, enabled BoxColliders of the scene (the default
// layer mask: all layers but Ignore Raycast). As in Unity a ray does not hit a collider its
// origin is inside.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get { return o; } set { o = value; } }
        public Vector3 direction { get { return d; } set { d = value.normalized; } }
        internal Vector3 GetPoint(float distance) { return o + d * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        internal bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }

        /// <summary>Distance along the ray to this collider's surface, or null when missed or
        /// when the origin is inside.</summary>
        internal virtual float? Cast(Ray ray, float maxDistance) { return null; }
    }

    public class BoxCollider : Collider
    {
        Vector3 c = Vector3.zero, s = Vector3.one;
        /// <summary>Centre and size in the collider's local space.</summary>
        public Vector3 center { get { return c; } set { c = value; } }
        public Vector3 size { get { return s; } set { s = value; } }

        internal override float? Cast(Ray ray, float maxDistance)
        {
            // In local space the box is axis aligned; distances along the ray stay world distances.
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformVector(ray.direction);
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            if (!Slab(o.x, d.x, c.x, s.x, ref tmin, ref tmax) || !Slab(o.y, d.y, c.y, s.y, ref tmin, ref tmax) || !Slab(o.z, d.z, c.z, s.z, ref tmin, ref tmax)) return null;
            if (tmin > tmax || tmin < 0 || tmin > maxDistance) return null;
            return (float)tmin;
        }

        /// <summary>Narrows [tmin, tmax] to where the ray is within the box on one axis.</summary>
        static bool Slab(double o, double d, double centre, double size, ref double tmin, ref double tmax)
        {
            double lo = centre - Math.Abs(size) / 2, hi = centre + Math.Abs(size) / 2;
            if (Math.Abs(d) < 1e-12) return o >= lo && o <= hi;
            double t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) { double x = t1; t1 = t2; t2 = x; }
            if (t1 > tmin) tmin = t1;
            if (t2 < tmax) tmax = t2;
            return tmin <= tmax;
        }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit h in Cast(new Ray(origin, direction), maxDistance))
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            return found;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return Cast(new Ray(origin, direction), maxDistance).ToArray();
        }

        static List<RaycastHit> Cast(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits;
            foreach (GameObject go in GameObject.all)
            {
                if (go.layer == IgnoreRaycastLayer || !go.activeInHierarchy) continue;
                foreach (Component comp in go.components)
                {
                    if (!(comp is Collider col) || !col.enabledFlag) continue;
                    float? t = col.Cast(ray, maxDistance);
                    if (t.HasValue) hits.Add(new RaycastHit { collider = col, distance = t.Value, point = ray.GetPoint(t.Value) });
                }
            }
            return hits;
        }
    }
}
