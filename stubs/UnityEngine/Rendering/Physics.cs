// Stand-in for the Unity engine: colliders, Rigidbody, Collision, LayerMask and Physics' ray casts.
// Rays are cast for real against the box, sphere and mesh colliders of active objects (a capsule
// counts as its box); there is no simulation: a Rigidbody keeps its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; internal set; }
        public Collider collider => m_Collider;
        // The transform of the collider's rigidbody when it has one, else the collider's, as in the engine.
        public Transform transform { get { Rigidbody rb = m_Collider?.attachedRigidbody; return rb != null ? rb.transform : m_Collider?.transform; } }
    }

    public struct LayerMask
    {
        // The layer names: the engine's own, and the project's layers that its code fixes:
        // NeuralClassifier.cs:575/604/627 put walls, pilon discs and planes on 9, 10 and 11,
        // which NeuralClassifier.Rays.cs masks by the names "Wall", "Pilon" and "Plane".
        internal static readonly string[] names = InitNames();
        static string[] InitNames()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            n[9] = "Wall"; n[10] = "Pilon"; n[11] = "Plane";
            // Layers that code asks for only by name (a scene puts objects on them): named as the
            // keys return, the outline markers (PolylineEditor.cs:157/182), the view cube's faces
            // (ViewCubeController.cs:81) and the move arrows that block selection (SelectionManager.cs:32).
            n[28] = "din"; n[29] = "fyw"; n[30] = "fsg"; n[31] = "fpy";
            return n;
        }
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public class Collider : Component
    {
        bool fitted;
        public bool enabled { get; set; } = true;
        // Looked up without GetComponent, which makes a placeholder object add the component.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.components.OfType<Rigidbody>().FirstOrDefault(c => Alive(c));
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        internal bool Live => enabled && Alive(this) && gameObject != null && gameObject.activeInHierarchy;

        // A collider added to an object with a mesh fits itself to the mesh, as the engine does. Here
        // the fit happens at the collider's first use (AddComponent could call Fit to do it at once).
        internal void Fit()
        {
            if (fitted) return;
            fitted = true;
            MeshFilter f = gameObject?.GetComponents<MeshFilter>().FirstOrDefault();
            FitTo(f != null && Alive(f.sharedMesh) ? f.sharedMesh : null);
        }
        internal void Fitted() => fitted = true;
        internal virtual void FitTo(Mesh mesh) { }

        // A disabled or inactive collider has empty bounds, as in the engine.
        public Bounds bounds { get { Fit(); return Live ? WorldBounds() : new Bounds(); } }
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!Live || maxDistance < 0f) return false;
            Fit();
            if (!Cast(ray.origin, ray.direction, maxDistance, out hitInfo)) return false;
            hitInfo.m_Collider = this;
            return true;
        }
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit) { hit = new RaycastHit(); return false; }

        public Vector3 ClosestPoint(Vector3 position) { Fit(); return Closest(position); }
        internal virtual Vector3 Closest(Vector3 position) => position;

        // A ray against a local box [lo, hi] of the transform: the nearest face the ray enters from
        // outside (a ray that starts inside hits nothing, as in the engine).
        internal bool CastBox(Vector3 centre, Vector3 size, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 m = transform.localToWorldMatrix, inv = m.inverse;
            Vector3 o = inv.MultiplyPoint3x4(origin), d = inv.MultiplyVector(dir);
            Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            if (!Slab(o, d, centre - half, centre + half, out float tNear, out float tFar, out int axis, out float sign)) return false;
            if (tNear < 0f || tNear > maxDistance) return false;
            var n = new Vector3(); n[axis] = sign;
            hit.distance = tNear;
            hit.point = origin + dir * tNear;
            hit.normal = inv.transpose.MultiplyVector(n).normalized;
            return true;
        }
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tNear, out float tFar, out int axis, out float sign)
        {
            tNear = float.NegativeInfinity; tFar = float.PositiveInfinity; axis = 0; sign = -1f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            return tFar >= 0f;
        }
        internal Vector3 ClosestOnBox(Vector3 centre, Vector3 size, Vector3 position)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 p = m.inverse.MultiplyPoint3x4(position);
            Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f, lo = centre - half, hi = centre + half;
            p = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
            return m.MultiplyPoint3x4(p);
        }
    }

    public sealed class BoxCollider : Collider
    {
        Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get { Fit(); return m_Center; } set { Fitted(); m_Center = value; } }
        public Vector3 size { get { Fit(); return m_Size; } set { Fitted(); m_Size = value; } }
        internal override void FitTo(Mesh mesh) { if (mesh != null) { m_Center = mesh.bounds.center; m_Size = mesh.bounds.size; } }
        internal override Bounds WorldBounds() => Renderer.ToWorld(new Bounds(m_Center, m_Size), transform.localToWorldMatrix);
        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit) => CastBox(m_Center, m_Size, origin, dir, maxDistance, out hit);
        internal override Vector3 Closest(Vector3 position) => ClosestOnBox(m_Center, m_Size, position);
    }

    public sealed class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;
        internal override void FitTo(Mesh mesh)
        {
            if (mesh == null) return;
            Vector3 e = mesh.bounds.extents;
            m_Center = mesh.bounds.center; m_Radius = Math.Max(e.x, Math.Max(e.y, e.z));
        }
        Vector3 WorldCentre => transform.localToWorldMatrix.MultiplyPoint3x4(m_Center);
        float WorldRadius { get { Vector3 s = transform.lossyScale; return Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Bounds WorldBounds() => new Bounds(WorldCentre, Vector3.one * (2f * WorldRadius));
        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = WorldCentre, l = origin - c;
            float r = WorldRadius, b = Vector3.Dot(l, dir), cc = Vector3.Dot(l, l) - r * r;
            if (cc < 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            hit.distance = t;
            hit.point = origin + dir * t;
            hit.normal = (hit.point - c).normalized;
            return true;
        }
        internal override Vector3 Closest(Vector3 position)
        {
            Vector3 c = WorldCentre, d = position - c;
            float r = WorldRadius;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }
    }

    // Its ray casts, bounds and closest points use the box around the capsule.
    public sealed class CapsuleCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f, m_Height = 2f;
        int m_Direction = 1;
        internal override void FitTo(Mesh mesh)
        {
            if (mesh == null) return;
            Vector3 e = mesh.bounds.extents;
            m_Center = mesh.bounds.center;
            m_Direction = e.y >= e.x && e.y >= e.z ? 1 : e.x >= e.z ? 0 : 2;
            m_Height = e[m_Direction] * 2f;
            m_Radius = Math.Max(e[(m_Direction + 1) % 3], e[(m_Direction + 2) % 3]);
        }
        Vector3 BoxSize
        {
            get
            {
                float d = 2f * Math.Abs(m_Radius);
                var s = new Vector3(d, d, d);
                s[Mathf.Clamp(m_Direction, 0, 2)] = Math.Max(Math.Abs(m_Height), d);
                return s;
            }
        }
        internal override Bounds WorldBounds() => Renderer.ToWorld(new Bounds(m_Center, BoxSize), transform.localToWorldMatrix);
        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit) => CastBox(m_Center, BoxSize, origin, dir, maxDistance, out hit);
        internal override Vector3 Closest(Vector3 position) => ClosestOnBox(m_Center, BoxSize, position);
    }

    public sealed class MeshCollider : Collider
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get { Fit(); return m_Mesh; } set { Fitted(); m_Mesh = value; } }
        internal override void FitTo(Mesh mesh) => m_Mesh = mesh;
        internal override Bounds WorldBounds() => Alive(m_Mesh) ? Renderer.ToWorld(m_Mesh.VertexBox, transform.localToWorldMatrix) : new Bounds(transform.position, Vector3.zero);

        // The ray is carried into the mesh's space (distances stay those of the world, as the map is
        // affine and the world direction a unit vector). Back faces are not hit, as in the engine.
        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (!Alive(m_Mesh)) return false;
            Matrix4x4 m = transform.localToWorldMatrix, inv = m.inverse;
            Vector3 o = inv.MultiplyPoint3x4(origin), d = inv.MultiplyVector(dir);
            Bounds b = m_Mesh.VertexBox;
            Vector3 pad = Vector3.one * 1e-4f;
            if (!Slab(o, d, b.min - pad, b.max + pad, out _, out _, out _, out _)) return false;
            Vector3[] v = m_Mesh.RawVertices;
            float best = maxDistance;
            bool found = false;
            float bu = 0f, bv = 0f;
            int ia = 0, ib = 0, ic = 0;
            foreach (int[] t in m_Mesh.TriangleLists())
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                    if (Vector3.Dot(Vector3.Cross(e1, e2), d) >= 0f) continue;
                    Vector3 p = Vector3.Cross(d, e2);
                    float det = Vector3.Dot(e1, p);
                    if (Math.Abs(det) < 1e-20f) continue;
                    float f = 1f / det;
                    Vector3 s = o - a;
                    float u = f * Vector3.Dot(s, p);
                    if (u < 0f || u > 1f) continue;
                    Vector3 q = Vector3.Cross(s, e1);
                    float w = f * Vector3.Dot(d, q);
                    if (w < 0f || u + w > 1f) continue;
                    float dist = f * Vector3.Dot(e2, q);
                    if (dist < 0f || dist > best) continue;
                    best = dist; found = true; bu = u; bv = w; ia = t[i]; ib = t[i + 1]; ic = t[i + 2];
                }
            if (!found) return false;
            Vector3 local = Vector3.Cross(v[ib] - v[ia], v[ic] - v[ia]);
            hit.distance = best;
            hit.point = origin + dir * best;
            hit.normal = inv.transpose.MultiplyVector(local).normalized;
            Vector2[] uv = m_Mesh.RawUv;
            if (uv.Length == v.Length) hit.textureCoord = uv[ia] * (1f - bu - bv) + uv[ib] * bu + uv[ic] * bv;
            return true;
        }

        // The engine answers only for convex mesh colliders; for others it warns and gives the point back.
        internal override Vector3 Closest(Vector3 position)
        {
            Debug.LogWarning("Physics.ClosestPoint only supports convex mesh colliders.");
            return position;
        }
    }

    // Plain state: no simulation runs. An impulse or velocity change moves the velocity at once.
    public sealed class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) linearVelocity += force / mass;
            else if (mode == ForceMode.VelocityChange) linearVelocity += force;
        }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) angularVelocity += torque / mass;
            else if (mode == ForceMode.VelocityChange) angularVelocity += torque;
        }
    }

    // What OnCollisionEnter receives; the stand-in runs no simulation, so only the player or a test makes one.
    public class Collision
    {
        readonly ContactPoint[] points;
        internal Collision(Collider other, params ContactPoint[] contacts) { collider = other; points = contacts ?? new ContactPoint[0]; }
        public Collider collider { get; }
        public ContactPoint[] contacts => (ContactPoint[])points.Clone();
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        // The nearest hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in Cast(origin, direction, maxDistance, layerMask))
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            return found;
        }
        // One hit per collider (its nearest), in no set order, as in the engine.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, maxDistance, layerMask).ToArray();

        // The default mask holds every layer but Ignore Raycast (2), as in the engine. Trigger colliders
        // are hit too (the engine's default).
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-6f || maxDistance < 0f || float.IsNaN(maxDistance)) return hits;
            var ray = new Ray(origin, direction / len);
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!Object.Alive(go) || !go.activeInHierarchy) continue;
                // A layer outside 0..31 is one the engine refuses to set: the object stays on Default.
                int layer = go.layer >= 0 && go.layer < 32 ? go.layer : 0;
                if ((layerMask & (1 << layer)) == 0) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is Collider col && col.Live && col.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
            }
            return hits;
        }
    }
}
