// Stand-in for Unity's UnityEngine.Camera and Screen: Camera.main, an orthographic (or a default
// 60 degree perspective) projection from the camera's transform for ScreenPointToRay and the viewport
// conversions; Screen has a fixed size that the host sets.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        // Unity's defaults for a new camera.
        const float fieldOfView = 60f, nearClipPlane = 0.3f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first active, enabled camera tagged MainCamera, else the first active one.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in GameObject.all)
                {
                    if (!go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled) continue;
                    if (go.tag == "MainCamera") return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        Ray ViewportPointToRay(Vector3 v)
        {
            Transform t = transform;
            Quaternion q = t.rotation;
            Vector3 right = q * Vector3.right, up = q * Vector3.up, forward = q * Vector3.forward;
            float dx = v.x - 0.5f, dy = v.y - 0.5f;
            if (orthographic)
            {
                float h = 2f * orthographicSize, w = h * aspect;
                return new Ray(t.position + right * (dx * w) + up * (dy * h) + forward * nearClipPlane, forward);
            }
            float th = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            Vector3 dir = forward + right * (2 * dx * th * aspect) + up * (2 * dy * th);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        /// <summary>Viewport x, y (0..1 across the view) and z, the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
            if (orthographic)
            {
                float h = 2f * orthographicSize, w = h * aspect;
                return new Vector3(l.x / w + 0.5f, l.y / h + 0.5f, l.z);
            }
            float th = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3(l.x / (l.z * th * aspect) / 2 + 0.5f, l.y / (l.z * th) / 2 + 0.5f, l.z);
        }
    }
}
