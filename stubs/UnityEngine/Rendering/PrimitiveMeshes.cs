// Stand-in for the Unity engine: the built-in primitive meshes that GameObject.CreatePrimitive uses,
// with the engine's sizes (cube 1, sphere and capsule/cylinder radius 0.5, capsule/cylinder height 2,
// plane 10x10 in XZ with 11x11 vertices, quad 1x1 facing -z), normals and uvs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PrimitiveMeshes
    {
        sealed class Builder
        {
            public readonly List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            public readonly List<Vector2> uv = new List<Vector2>();
            public readonly List<int> t = new List<int>();
            public int Add(Vector3 p, Vector3 normal, Vector2 texcoord) { v.Add(p); n.Add(normal); uv.Add(texcoord); return v.Count - 1; }
            // Front faces wind clockwise seen from outside: the winding is set from the vertex normals.
            public void Tri(int a, int b, int c)
            {
                Vector3 face = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
                if (face.sqrMagnitude < 1e-12f) return;
                if (Vector3.Dot(face, n[a] + n[b] + n[c]) < 0f) { int x = b; b = c; c = x; }
                t.Add(a); t.Add(b); t.Add(c);
            }
            public Mesh Build(string name)
            {
                // These meshes carry no tangents, unlike the engine's built-in primitives, which
                // include them.
                var m = new Mesh { name = name };
                m.vertices = v.ToArray();
                m.normals = n.ToArray();
                m.uv = uv.ToArray();
                m.triangles = t.ToArray();
                m.RecalculateBounds();
                return m;
            }
        }

        public static Mesh Build(PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Cube: return Cube();
                case PrimitiveType.Sphere: return Round("Sphere", 0f);
                case PrimitiveType.Capsule: return Round("Capsule", 0.5f);
                case PrimitiveType.Cylinder: return Cylinder();
                case PrimitiveType.Plane: return Plane();
                default: return Quad();
            }
        }

        static Mesh Cube()
        {
            var b = new Builder();
            Vector3[] normals = { Vector3.forward, Vector3.up, Vector3.back, Vector3.down, Vector3.left, Vector3.right };
            foreach (Vector3 nrm in normals)
            {
                Vector3 up = Mathf.Abs(nrm.y) > 0.5f ? Vector3.forward : Vector3.up;
                Vector3 right = Vector3.Cross(nrm, up);
                Vector3 c = nrm * 0.5f;
                up *= 0.5f; right *= 0.5f;
                int i0 = b.Add(c - right - up, nrm, new Vector2(0f, 0f));
                int i1 = b.Add(c - right + up, nrm, new Vector2(0f, 1f));
                int i2 = b.Add(c + right + up, nrm, new Vector2(1f, 1f));
                int i3 = b.Add(c + right - up, nrm, new Vector2(1f, 0f));
                b.Tri(i0, i1, i2); b.Tri(i0, i2, i3);
            }
            return b.Build("Cube");
        }

        // A UV sphere of radius 0.5; for the capsule its halves move 0.5 up and down (height 2).
        static Mesh Round(string name, float half)
        {
            const int segments = 24, rings = 16;
            var b = new Builder();
            var rows = new List<int[]>();
            var rowLat = new List<float>();
            for (int r = 0; r <= rings; r++) rowLat.Add(r);
            if (half > 0f) rowLat.Insert(rings / 2 + 1, rings / 2f);
            for (int ri = 0; ri < rowLat.Count; ri++)
            {
                float theta = Mathf.PI * rowLat[ri] / rings;
                float offset = half > 0f ? (ri <= rings / 2 ? half : -half) : 0f;
                var row = new int[segments + 1];
                for (int s = 0; s <= segments; s++)
                {
                    float phi = 2f * Mathf.PI * s / segments;
                    Vector3 dir = new Vector3(Mathf.Sin(theta) * Mathf.Cos(phi), Mathf.Cos(theta), Mathf.Sin(theta) * Mathf.Sin(phi));
                    float vCoord = half > 0f ? (dir.y * 0.5f + offset + 1f) / 2f : 1f - rowLat[ri] / rings;
                    row[s] = b.Add(dir * 0.5f + new Vector3(0f, offset, 0f), dir, new Vector2(1f - (float)s / segments, vCoord));
                }
                rows.Add(row);
            }
            for (int ri = 0; ri + 1 < rows.Count; ri++)
                for (int s = 0; s < segments; s++)
                {
                    int a = rows[ri][s], c = rows[ri][s + 1], d = rows[ri + 1][s], e = rows[ri + 1][s + 1];
                    b.Tri(a, c, e); b.Tri(a, e, d);
                }
            return b.Build(name);
        }

        static Mesh Cylinder()
        {
            const int segments = 20;
            var b = new Builder();
            for (int s = 0; s < segments; s++)
            {
                float p0 = 2f * Mathf.PI * s / segments, p1 = 2f * Mathf.PI * (s + 1) / segments;
                Vector3 d0 = new Vector3(Mathf.Cos(p0), 0f, Mathf.Sin(p0)), d1 = new Vector3(Mathf.Cos(p1), 0f, Mathf.Sin(p1));
                float u0 = (float)s / segments, u1 = (float)(s + 1) / segments;
                int a = b.Add(d0 * 0.5f + Vector3.down, d0, new Vector2(u0, 0f)), c = b.Add(d1 * 0.5f + Vector3.down, d1, new Vector2(u1, 0f));
                int e = b.Add(d0 * 0.5f + Vector3.up, d0, new Vector2(u0, 1f)), f = b.Add(d1 * 0.5f + Vector3.up, d1, new Vector2(u1, 1f));
                b.Tri(a, c, f); b.Tri(a, f, e);
            }
            foreach (float y in new[] { 1f, -1f })
            {
                Vector3 nrm = new Vector3(0f, y, 0f);
                int centre = b.Add(nrm, nrm, new Vector2(0.5f, 0.5f));
                int first = b.v.Count;
                for (int s = 0; s <= segments; s++)
                {
                    float p = 2f * Mathf.PI * s / segments;
                    b.Add(new Vector3(Mathf.Cos(p) * 0.5f, y, Mathf.Sin(p) * 0.5f), nrm, new Vector2(0.5f + Mathf.Cos(p) * 0.5f, 0.5f + Mathf.Sin(p) * 0.5f));
                }
                for (int s = 0; s < segments; s++) b.Tri(centre, first + s, first + s + 1);
            }
            return b.Build("Cylinder");
        }

        // Vertex (i, j) lies at x = 5 - i, z = 5 - j with uv (i/10, j/10), as in the engine's plane.
        static Mesh Plane()
        {
            var b = new Builder();
            for (int j = 0; j <= 10; j++)
                for (int i = 0; i <= 10; i++)
                    b.Add(new Vector3(5f - i, 0f, 5f - j), Vector3.up, new Vector2(i / 10f, j / 10f));
            for (int j = 0; j < 10; j++)
                for (int i = 0; i < 10; i++)
                {
                    int a = j * 11 + i;
                    b.Tri(a, a + 1, a + 12); b.Tri(a, a + 12, a + 11);
                }
            return b.Build("Plane");
        }

        static Mesh Quad()
        {
            var b = new Builder();
            b.Add(new Vector3(-0.5f, -0.5f, 0f), Vector3.back, new Vector2(0f, 0f));
            b.Add(new Vector3(0.5f, -0.5f, 0f), Vector3.back, new Vector2(1f, 0f));
            b.Add(new Vector3(-0.5f, 0.5f, 0f), Vector3.back, new Vector2(0f, 1f));
            b.Add(new Vector3(0.5f, 0.5f, 0f), Vector3.back, new Vector2(1f, 1f));
            b.Tri(0, 3, 1); b.Tri(3, 0, 2);
            return b.Build("Quad");
        }
    }
}
