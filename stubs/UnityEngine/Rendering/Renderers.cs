// Stand-in for the Unity engine: Renderer, MeshRenderer, LineRenderer, TextMesh and Light. Nothing
// is drawn; they hold their materials and values, and a renderer's bounds are real (world space).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool[] instanced = new bool[0];

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set
            {
                if (mats.Length == 0) { mats = new Material[1]; instanced = new bool[1]; }
                mats[0] = value; instanced[0] = false;
            }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])mats.Clone();
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = new bool[mats.Length]; }
        }
        // Reading material gives this renderer its own copy of the material (once), as the engine does,
        // also of one assigned through material; a renderer without one gets a copy of the default.
        public Material material
        {
            get
            {
                if (mats.Length == 0 || !Alive(mats[0])) sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                return Instance(0);
            }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Instance(i); return (Material[])mats.Clone(); }
            set => sharedMaterials = value;
        }
        Material Instance(int i)
        {
            if (!instanced[i] && Alive(mats[i])) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
            instanced[i] = true;
            return mats[i];
        }
        internal override Object CloneAsset()
        {
            Renderer r = (Renderer)base.CloneAsset();
            r.mats = (Material[])mats.Clone();
            r.instanced = new bool[mats.Length];
            return r;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // A local box carried to world space: the box around the moved box.
        internal static Bounds ToWorld(Bounds b, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(b.center), e = b.extents;
            var ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public class MeshRenderer : Renderer
    {
        Mesh SharedMesh => gameObject?.GetComponents<MeshFilter>().FirstOrDefault()?.sharedMesh;
        public override Bounds bounds
        {
            get
            {
                Mesh m = SharedMesh;
                return Alive(m) ? ToWorld(m.bounds, transform.localToWorldMatrix) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        // A new line renderer has two points, as in the engine.
        List<Vector3> points = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => points.Count;
            set
            {
                int n = Math.Max(0, value);
                if (n < points.Count) points.RemoveRange(n, points.Count - n);
                while (points.Count < n) points.Add(Vector3.zero);
            }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= points.Count) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return points[index];
        }
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < Math.Min(positions.Length, points.Count); i++) points[i] = positions[i];
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Count);
            for (int i = 0; i < n; i++) positions[i] = points[i];
            return n;
        }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        internal override Object CloneAsset()
        {
            LineRenderer l = (LineRenderer)base.CloneAsset();
            l.points = new List<Vector3>(points);
            return l;
        }
        public override Bounds bounds
        {
            get
            {
                if (points.Count == 0) return new Bounds(transform.position, Vector3.zero);
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 first = useWorldSpace ? points[0] : m.MultiplyPoint3x4(points[0]);
                var b = new Bounds(first, Vector3.zero);
                foreach (Vector3 p in points) b.Encapsulate(useWorldSpace ? p : m.MultiplyPoint3x4(p));
                float w = Math.Max(startWidth, endWidth) * 0.5f;
                b.extents += new Vector3(w, w, w);
                return b;
            }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
    }
}
