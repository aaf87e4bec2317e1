using System.Linq;
using UnityEngine;
using Xunit;

public class RebarCageBarsTests : Scene
{
    // An L-shaped outline (mm, from the record's fourth field on) on a 4 x 0.2 x 4 m slab whose top
    // is at 3 m: the quarter x > 3, z > 3 is cut out.
    const string Slab = "pm__________nj1";
    const string Record = "pm__________nj1;3000;200;1000;1000;5000;1000;5000;3000;3000;3000;3000;5000;1000;5000;";

    static void LShapedSlab() => Run("call ProceduralPrimitiveFactory.CreatePrimitive Box", "set Box.width 4", "set Box.height 0.2",
        "set Box.length 4", "call Box.Rebuild", "set Box.name " + Slab, $"set {Slab}.transform.position 3,2.9,3",
        "new " + Record, $"set {Record}.transform.parent {Slab}");

    // Four bars 2.85 m up: one crossing the cut-out's edge, one inside, one in the cut-out, one inside along z.
    static void FourBars() => Run(
        "new b1 MeshFilter MeshRenderer", "set b1.transform.position 3,2.85,4", "set b1.transform.localScale 3,0.01,0.01",
        "new b2 MeshFilter MeshRenderer", "set b2.transform.position 3,2.85,2", "set b2.transform.localScale 3,0.01,0.01",
        "new b3 MeshFilter MeshRenderer", "set b3.transform.position 4,2.85,4", "set b3.transform.localScale 0.01,0.01,1",
        "new b4 MeshFilter MeshRenderer", "set b4.transform.position 2,2.85,3", "set b4.transform.localScale 0.01,0.01,3");

    [Fact]
    public void TheBackgroundCageHasFourLayersClippedToTheOutline()
    {
        LShapedSlab();
        Run("open RebarGenerator3", $"call RebarGenerator3.BuildRebarCageAlt 0.01 0.5 0.01 0.5 0.012 0.5 0.012 0.5 {Slab} 0.025 0,0,1,1 null");

        var bars = GameObject.Find(Slab).transform.Cast<Transform>().Skip(1).ToList();
        // 9 lines a layer 0.5 m apart over 4 m; the lines through the cut-out stop at its edge.
        Assert.Equal(36, bars.Count);
        Assert.Equal(new[] { 2.825f, 2.835f, 2.963f, 2.975f }, bars.Select(b => (float)System.Math.Round(b.position.y, 3)).Distinct().OrderBy(y => y));
        Assert.All(bars, b => Assert.Equal(b.position.y < 2.9f ? "10" : "12", b.name));
        float Length(Transform b) => Mathf.Max(b.lossyScale.x, b.lossyScale.z);
        Assert.Equal(16, bars.Count(b => Mathf.Abs(Length(b) - 3.95f) < 1e-4f));
        Assert.Equal(20, bars.Count(b => Mathf.Abs(Length(b) - 1.95f) < 1e-4f));
        Assert.DoesNotContain(bars, b => b.GetComponent<Renderer>().bounds.max.x > 3.03f && b.GetComponent<Renderer>().bounds.max.z > 3.03f);
    }

    [Fact]
    public void BarsAreKeptCutOrDroppedAgainstTheOutline()
    {
        LShapedSlab();
        FourBars();
        Run("open PolygonBarBuilder", $"call PolygonBarBuilder.BuildClippedBarsHalf b1,b2,b3,b4 {Slab}", "frames 1");

        // The bars come back as cubes; b1 from its inside end to the cut-out's edge at x = 3.
        Assert.Null(GameObject.Find("b3"));
        Assert.Equal(new Vector3(2.25f, 2.85f, 4), GameObject.Find("b1").transform.position);
        Assert.Equal(new Vector3(1.5f, 0.01f, 0.01f), GameObject.Find("b1").transform.localScale);
        Assert.Equal(new Vector3(3, 0.01f, 0.01f), GameObject.Find("b2").transform.localScale);
        Assert.Equal(new Vector3(0.01f, 0.01f, 3), GameObject.Find("b4").transform.localScale);
        Assert.Equal(3, Object.FindObjectsOfType<BoxCollider>().Count(c => c.name.StartsWith("b")));
    }

    [Fact]
    public void TheMergedBarsAreNamedByDiameterAndLengthUnderTheSlab()
    {
        LShapedSlab();
        FourBars();
        Run("open PolygonBarBuilder", $"call PolygonBarBuilder.BuildClippedBarsHalf b1,b2,b3,b4 {Slab}", "frames 1",
            "open RebarMerger", $"call RebarMerger.MergeRebarMeshes b1,b2,b4 3,2.9,3 {Slab}", "frames 1");

        // 1.5 + 3 + 3 m of 10 mm bars; the three cubes' vertices and triangles in one mesh, which
        // the kernels would fill (the compute stand-in runs none: its vertices stay at zero).
        Transform merged = GameObject.Find(Slab).transform.GetChild(1);
        Assert.Equal("0.01-7.5/", merged.name);
        Assert.Equal(new Vector3(3, 2.9f, 3), merged.position);
        Mesh mesh = merged.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(3 * 24, mesh.vertexCount);
        Assert.Equal(3 * 36, mesh.triangles.Length);
        Assert.All(new[] { "b1", "b2", "b4" }, b => Assert.Null(GameObject.Find(b)));
    }
}
