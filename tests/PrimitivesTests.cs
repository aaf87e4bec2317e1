/*
 * Checks meshes built through the scene runner. Every factory primitive must have triangles, a
 * normal and UV for each vertex, and triangles wound the way their summed vertex normals point.
 * Solids must also form a closed shell with positive signed volume. A second test checks that the
 * combiner in children mode places a child's mesh at its world position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PrimitivesTests : Scene
{
    // Every type the factory adds, built at its defaults: solids must be closed and face outward;
    // flat shapes only have to face the way their normals say.
    [Theory]
    [InlineData("Plane", false)]
    [InlineData("Circle", false)]
    [InlineData("Ring", false)]
    [InlineData("Triangle", false)]
    [InlineData("Trapezoid", false)]
    [InlineData("ChamferPlane", false)]
    [InlineData("Capsule", true)]
    [InlineData("Prism", true)]
    [InlineData("ChamferBox", true)]
    [InlineData("ChamferCylinder", true)]
    [InlineData("DoubleSphere", true)]
    [InlineData("Arrow", true)]
    [InlineData("Box", true)]
    [InlineData("Sphere", true)]
    [InlineData("Cylinder", true)]
    [InlineData("Cone", true)]
    [InlineData("Tube", true)]
    [InlineData("RectTube", true)]
    [InlineData("Torus", true)]
    [InlineData("Pyramid", true)]
    public void CreatePrimitiveBuildsItsShape(string type, bool solid)
    {
        Run("call ProceduralPrimitiveFactory.CreatePrimitive " + type, "frames 1");

        Mesh mesh = GameObject.Find(type).GetComponent<MeshFilter>().sharedMesh;
        Vector3[] v = mesh.vertices;
        Vector3[] n = mesh.normals;
        int[] t = mesh.triangles;
        Assert.NotEmpty(t);
        Assert.Equal(v.Length, n.Length);
        Assert.Equal(v.Length, mesh.uv.Length);
        var edges = new Dictionary<(Vector3, Vector3), int>();
        double volume = 0;
        for (int i = 0; i < t.Length; i += 3)
        {
            Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]];
            Vector3 face = Vector3.Cross(b - a, c - a);
            // Near-degenerate triangles are skipped, because their cross product has no reliable
            // direction to compare with the normals.
            if (face.magnitude > 1e-6f)
                Assert.True(Vector3.Dot(face, n[t[i]] + n[t[i + 1]] + n[t[i + 2]]) > 0, type + ": triangle " + i / 3 + " winds against its normals");
            // Each triangle adds the signed volume of its tetrahedron with the origin, so the sum
            // is the enclosed volume and is positive only when faces point outward.
            volume += Vector3.Dot(a, Vector3.Cross(b, c)) / 6;
            foreach (var (p, q) in new[] { (a, b), (b, c), (c, a) })
            {
                // Corners are snapped to a 1e-4 grid so faces with their own copies of a vertex
                // still meet in one edge key.
                var key = (Round(p), Round(q));
                edges[key] = edges.TryGetValue(key, out int k) ? k + 1 : 1;
            }
        }
        // Flat shapes have open borders and no volume, so only the winding check applies to them.
        if (!solid) return;
        // Closed and consistently wound: each edge is walked as often one way as the other.
        var open = edges.Where(e => e.Key.Item1 != e.Key.Item2 && (edges.TryGetValue((e.Key.Item2, e.Key.Item1), out int back) ? back : 0) != e.Value).ToList();
        Assert.True(open.Count == 0, type + ": " + open.Count + " open edges, e.g. " + string.Join(" ", open.Take(3).Select(e => e.Key)));
        Assert.True(volume > 0, type + ": volume " + volume);
    }

    // In children mode a child's mesh is laid where the child stands, under a moved parent too.
    [Fact]
    public void MeshCombinerLaysChildMeshesWhereTheyStand()
    {
        GameObject parent = new GameObject("Parent");
        parent.transform.position = new Vector3(5f, 0f, 0f);
        // With worldPositionStays false the cube keeps local origin, landing at the parent's (5,
        // 0, 0).
        GameObject.CreatePrimitive(PrimitiveType.Cube).transform.SetParent(parent.transform, false);
        Run("open MeshCombiner2", "set MeshCombiner2.includeChildren true");
        Object.FindObjectOfType<MeshCombiner2>().elements.Add(parent);
        Run("call MeshCombiner2.Rebuild");

        // If the child's transform were ignored, the centre would be the origin instead.
        Assert.Equal(new Vector3(5f, 0f, 0f), Object.FindObjectOfType<MeshCombiner2>().GeneratedMesh.bounds.center);
    }

    static Vector3 Round(Vector3 p) => new Vector3(Mathf.Round(p.x * 1e4f), Mathf.Round(p.y * 1e4f), Mathf.Round(p.z * 1e4f));
}
