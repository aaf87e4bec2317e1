// Stand-in for ProBuilder: the editable mesh component (UnityEngine.ProBuilder) and the mesh
// operation that builds a shape from a polygon (UnityEngine.ProBuilder.MeshOperations): the polygon
// is triangulated by ear clipping and extruded into a closed prism, one set of vertices per face.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.ProBuilder
{
    // Brings the filter and renderer its mesh is shown with, as the package's component does
    // (PlaneHoleEditor sets the renderer's material right after adding it).
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class ProBuilderMesh : MonoBehaviour
    {
    }

    // The outcome of a mesh operation.
    public sealed class ActionResult
    {
        public enum Status
        {
            Success,
            Failure,
            Canceled,
            NoChange,
        }

        public Status status { get; }
        public string notification { get; }

        public ActionResult(Status status, string notification)
        {
            this.status = status;
            this.notification = notification;
        }
    }
}

namespace UnityEngine.ProBuilder.MeshOperations
{
    public static class AppendElements
    {
        // Makes the mesh a prism: the polygon's points (in order, around its outline, in the object's
        // space) as the base, extruded by extrude along its normal, faces turned over with flipNormals.
        // The normal is the polygon's, turned to +Y's side (a polygon in the XZ plane extrudes
        // along +Y whatever its winding); a negative extrude goes the other way.
        public static ActionResult CreateShapeFromPolygon(this ProBuilderMesh mesh, IList<Vector3> points, float extrude, bool flipNormals)
        {
            int n = points?.Count ?? 0;
            // Twice the polygon's area, along the normal it winds counter-clockwise about (by the
            // right-hand rule); wind is -1 once that normal is turned over to +Y's side.
            Vector3 normal = Vector3.zero;
            for (int i = 1; i + 1 < n; i++) normal += Vector3.Cross(points[i] - points[0], points[i + 1] - points[0]);
            if (n < 3 || normal.sqrMagnitude < 1e-12f) return new ActionResult(ActionResult.Status.Failure, "Too Few Unique Points Selected");
            float wind = 1f;
            normal = normal.normalized;
            if (normal.y < 0f) { normal = -normal; wind = -1f; }
            Vector3 offset = normal * extrude, up = extrude > 0f ? normal : -normal;

            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var tris = new List<int>();
            float flip = flipNormals ? -1f : 1f;
            // A face: its corners as new vertices, its triangles (indices into corners) turned to face
            // outward (front faces wind clockwise seen from the front, so Cross(b - a, c - a) faces out).
            void Face(Vector3[] corners, List<int> faceTris, Vector3 outward)
            {
                outward *= flip;
                int start = verts.Count;
                verts.AddRange(corners);
                foreach (Vector3 c in corners) norms.Add(outward.normalized);
                for (int t = 0; t < faceTris.Count; t += 3)
                {
                    int a = faceTris[t], b = faceTris[t + 1], c = faceTris[t + 2];
                    if (Vector3.Dot(Vector3.Cross(corners[b] - corners[a], corners[c] - corners[a]), outward) < 0f) { int x = b; b = c; c = x; }
                    tris.Add(start + a); tris.Add(start + b); tris.Add(start + c);
                }
            }

            List<int> cap = Triangulate(points, normal);
            var top = new Vector3[n];
            for (int i = 0; i < n; i++) top[i] = points[i] + offset;
            Face(new List<Vector3>(points).ToArray(), cap, -up);
            if (extrude != 0f)
            {
                Face(top, cap, up);
                for (int i = 0; i < n; i++)
                {
                    int j = (i + 1) % n;
                    Vector3 edge = points[j] - points[i];
                    if (edge.sqrMagnitude < 1e-12f) continue;
                    Face(new[] { points[i], points[j], top[j], top[i] }, new List<int> { 0, 1, 2, 0, 2, 3 }, Vector3.Cross(edge, normal) * wind);
                }
            }

            var result = new Mesh { name = "pb_Mesh" + mesh.GetInstanceID() };
            if (verts.Count > 65535) result.indexFormat = IndexFormat.UInt32;
            result.vertices = verts.ToArray();
            result.normals = norms.ToArray();
            result.triangles = tris.ToArray();
            result.RecalculateBounds();
            foreach (MeshFilter f in mesh.gameObject.GetComponents<MeshFilter>()) f.sharedMesh = result;
            foreach (MeshCollider c in mesh.gameObject.GetComponents<MeshCollider>()) c.sharedMesh = result;
            return new ActionResult(ActionResult.Status.Success, "Create Polygon Shape");
        }

        // Ear clipping in the polygon's plane: triangles (indices into points) of a simple polygon,
        // convex or not. A corner is cut off when it turns the polygon's way and no other corner lies
        // in the triangle it makes with its neighbours; if none does (a degenerate outline), the first.
        static List<int> Triangulate(IList<Vector3> points, Vector3 normal)
        {
            Vector3 u = Vector3.Cross(normal, Math.Abs(normal.x) < 0.9f ? Vector3.right : Vector3.forward).normalized, v = Vector3.Cross(normal, u);
            var left = new List<int>();
            var p = new Vector2[points.Count];
            for (int i = 0; i < points.Count; i++) { p[i] = new Vector2(Vector3.Dot(points[i] - points[0], u), Vector3.Dot(points[i] - points[0], v)); left.Add(i); }
            float sense = Math.Sign(Area(p));
            float Turn(int a, int b, int c) => Cross(p[a], p[b], p[c]) * sense;
            var tris = new List<int>();
            while (left.Count > 3)
            {
                int m = left.Count, ear = 0;
                for (int k = 0; k < m; k++)
                {
                    int a = left[(k + m - 1) % m], b = left[k], c = left[(k + 1) % m];
                    if (Turn(a, b, c) <= 0f) continue;
                    bool empty = true;
                    foreach (int o in left)
                        if (o != a && o != b && o != c && p[o] != p[a] && p[o] != p[b] && p[o] != p[c] && Inside(p[o], p[a], p[b], p[c])) { empty = false; break; }
                    if (empty) { ear = k; break; }
                }
                tris.Add(left[(ear + m - 1) % m]); tris.Add(left[ear]); tris.Add(left[(ear + 1) % m]);
                left.RemoveAt(ear);
            }
            tris.AddRange(left);
            return tris;
        }
        static float Cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        static float Area(Vector2[] p) { float s = 0f; for (int i = 0; i < p.Length; i++) s += Cross(Vector2.zero, p[i], p[(i + 1) % p.Length]); return s; }
        static bool Inside(Vector2 q, Vector2 a, Vector2 b, Vector2 c)
        {
            float d1 = Cross(a, b, q), d2 = Cross(b, c, q), d3 = Cross(c, a, q);
            return !((d1 < 0f || d2 < 0f || d3 < 0f) && (d1 > 0f || d2 > 0f || d3 > 0f));
        }
    }
}
