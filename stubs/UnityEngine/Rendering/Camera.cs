// Stand-in for the Unity engine: Camera. It draws nothing, but its projection is real: it looks
// along its transform's forward, perspective or orthographic, onto a screen of Screen.width x
// Screen.height pixels with the origin at the bottom left.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float Aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // The first enabled camera of an active object tagged MainCamera; else the first camera.
        public static Camera main
        {
            get
            {
                Camera[] cams = FindObjectsByType<Camera>(FindObjectsSortMode.InstanceID).Where(c => c.enabled).ToArray();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        // Half the view's height at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight, w = h * Aspect;
            float x = orthographic ? c.x / w : c.x / (c.z * w), y = orthographic ? c.y / h : c.y / (c.z * h);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, c.z);
        }
        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight, w = h * Aspect, z = position.z;
            float x = (position.x * 2f - 1f) * w, y = (position.y * 2f - 1f) * h;
            return transform.position + transform.rotation * (orthographic ? new Vector3(x, y, z) : new Vector3(x * z, y * z, z));
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        // The ray starts on the near plane: from the camera through the point (perspective), or
        // along the view direction (orthographic).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 start = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(start, orthographic ? transform.forward : start - transform.position);
        }
    }
}
