using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.ProBuilder;
using Xunit;

public class PlaneHoleEditorTests : Scene
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SlabModeExtrudesTheClickedLShapedOutlineIntoAClosedSlab(bool reversed)
    {
        // A camera looking straight down onto y = 0, 100 pixels a metre, the screen's centre at the
        // origin: pixel (960 + 100x, 540 + 100z) is the point (x, 0, z).
        Run("new Cam Camera", "set Cam.transform.position 0,10,0", "set Cam.transform.eulerAngles 90,0,0",
            "set Cam.orthographic true", "set Cam.orthographicSize 5.4",
            "open PlaneHoleEditor", "call HeightDropdown.AddOptions 3000", "set Hlevel.text 3000", "set hplit.text 200",
            "set PlaneOnOff.isOn true");
        // An L: 4 x 2 m with a 2 x 1 m arm, clicked counter-clockwise on the screen (or the other
        // way round); level 3 m, 200 mm thick.
        var outline = new[] { (0, 0), (4, 0), (4, 2), (2, 2), (2, 3), (0, 3) };
        if (reversed) Array.Reverse(outline);
        foreach (var (x, z) in outline) Run($"mouse {960 + 100 * x} {540 + 100 * z} down", "frames 1");
        Run("key Return down", "frames 2");

        ProBuilderMesh slab = UnityEngine.Object.FindObjectsOfType<ProBuilderMesh>().Single();
        Assert.StartsWith("pm", slab.name);
        Mesh mesh = slab.GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(mesh, slab.GetComponent<MeshCollider>().sharedMesh);
        // Two caps of 6 corners and 4 triangles, 6 side quads, each face with its own vertices.
        Assert.Equal(6 + 6 + 6 * 4, mesh.vertexCount);
        Assert.Equal(4 + 4 + 6 * 2, mesh.triangles.Length / 3);
        Bounds b = mesh.bounds;
        Assert.Equal(new[] { 0f, 2.8f, 0f, 4f, 3f, 3f }, new[] { b.min.x, b.min.y, b.min.z, b.max.x, b.max.y, b.max.z }, new Tol());

        // Closed and turned one way: every edge of a triangle is run the other way by exactly one other.
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        var edges = new Dictionary<(float, float, float, float, float, float), int>();
        for (int i = 0; i < t.Length; i++)
        {
            Vector3 a = v[t[i]], c = v[t[i % 3 == 2 ? i - 2 : i + 1]];
            var key = (a.x, a.y, a.z, c.x, c.y, c.z);
            edges[key] = edges.TryGetValue(key, out int k) ? k + 1 : 1;
        }
        Assert.All(edges, e => { Assert.Equal(1, e.Value); Assert.True(edges.ContainsKey((e.Key.Item4, e.Key.Item5, e.Key.Item6, e.Key.Item1, e.Key.Item2, e.Key.Item3))); });
        // Faces outward: the signed volume is the L's area (10 m2) times the thickness.
        float volume = 0f;
        for (int i = 0; i < t.Length; i += 3) volume += Vector3.Dot(v[t[i]], Vector3.Cross(v[t[i + 1]], v[t[i + 2]])) / 6f;
        Assert.Equal(2f, volume, 3);
        // The markers and the preview are gone; the record child holds level, thickness and the outline.
        Assert.Null(GameObject.Find("x"));
        Assert.Equal(slab.name + ";3000;200;" + string.Concat(outline.Select(p => $"{p.Item1 * 1000};{p.Item2 * 1000};")), slab.transform.GetChild(0).name);
    }

    class Tol : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-4f;
        public int GetHashCode(float f) => 0;
    }
}
