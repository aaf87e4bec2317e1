using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BarKeys;
using UnityEngine;
using Xunit;

public class FoundationSolverTests : Scene
{
    // A slab triangle as FoundationController's slab builder leaves it: a 3-vertex mesh in world
    // coordinates.
    static void Triangle(params Vector3[] corners)
    {
        var triangle = new GameObject(StringTable.qi());
        triangle.AddComponent<MeshFilter>().mesh = new Mesh { vertices = corners, triangles = new[] { 0, 1, 2 } };
    }

    static void Box(string name, Vector3 position, Vector3 scale)
    {
        var box = new GameObject(name);
        box.transform.position = position;
        box.transform.localScale = scale;
    }

    static string Text(string name) => GameObject.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void PileReactionsOfASymmetricSlabShareTheWholeLoadEqually()
    {
        // Two slab layers (y 0 and the copy 3 m up) of 2 × 2 cells of 0.2 m, each cell cut along
        // the diagonal through the centre (so the mesh has the square's symmetry); four strip bars
        // join the layers at the corners, and a pile hangs under each lower corner.
        foreach (float y in new[] { 0f, 3f })
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                {
                    Vector3 p(int a, int b) => new Vector3(0.2f * a, y, 0.2f * b);
                    if (i == j)
                    {
                        Triangle(p(i, j), p(i, j + 1), p(i + 1, j + 1));
                        Triangle(p(i, j), p(i + 1, j + 1), p(i + 1, j));
                    }
                    else
                    {
                        Triangle(p(i, j), p(i, j + 1), p(i + 1, j));
                        Triangle(p(i + 1, j), p(i, j + 1), p(i + 1, j + 1));
                    }
                }
        foreach (float x in new[] { 0f, 0.4f })
            foreach (float z in new[] { 0f, 0.4f })
            {
                Box(StringTable.ewy(), new Vector3(x, 1.5f, z), new Vector3(0.1f, 3f, 0.1f));
                Box(StringTable.exb(), new Vector3(x, -5f, z), new Vector3(0.3f, 10f, 0.3f));
            }

        var log = new List<string>();
        EngineLoop.Output = log.Add;
        try
        {
            Run("open FoundationController",
                "set BoundBox.transform.position 0.2,-0.15,0.2", "set BoundBox.transform.localScale 0.4,0.3,0.4",
                "set glubina.TMP_InputField.text 10000", "set NnaPlitu.TMP_InputField.text 1000",
                "set NumEtagey.TMP_InputField.text 25", "set Hetaga.TMP_InputField.text 3000",
                "set costSvai.TMP_InputField.text 1500", "set costRabotaSvai.TMP_InputField.text 500",
                "set Iterator.TextMeshProUGUI.text 0",
                "call FoundationController.RunSolver", "wait 3");
        }
        finally
        {
            EngineLoop.Output = System.Console.WriteLine;
        }

        // By hand: each of the 9 upper nodes carries the floor load 1000 × 9.81 × 25 × 0.2²; each
        // of the 9 lower nodes the slab's own weight 0.3 × 2500 × 1.1 × 9.81 × 0.2² plus
        // 1000 × 9.81 × 0.2²; each strip top the strip weight 3 × 0.2 × 0.1 × 2500 × 1.1 × 9.81 × 25.
        // The four piles are alike and the model is symmetric about both mid-lines, so each pile
        // takes a quarter of the total, shown in tonnes-force (÷ 9800) to two decimals.
        double total = 9 * (1000 * 9.81 * 25 * 0.04) + 9 * (0.3 * 2500 * 1.1 * 9.81 * 0.04 + 1000 * 9.81 * 0.04)
            + 4 * (3 * 0.2 * 0.1 * 2500 * 1.1 * 9.81 * 25);
        Assert.True(Text("Iterator") == "1", string.Join("\n", log));
        Assert.Equal("4", Text("CountSvai"));
        Assert.InRange(double.Parse(Text("MaxText"), CultureInfo.InvariantCulture), total / 4 / 9800 - 0.005, total / 4 / 9800 + 0.005);
        Assert.Equal(Text("MaxText"), Text("MinText"));
        Assert.InRange(double.Parse(Text("SumMass"), CultureInfo.InvariantCulture), total / 9800 - 0.02, total / 9800 + 0.02);
        // The piles' axial forces (compression, ÷ 10) sum to the whole load as well.
        string pileSum = log.Single(line => line.EndsWith(StringTable.ext()));
        double pileForces = double.Parse(pileSum.Substring(0, pileSum.Length - StringTable.ext().Length), CultureInfo.InvariantCulture);
        Assert.InRange(pileForces, -total / 10 * 1.0001, -total / 10 * 0.9999);
    }

    [Fact]
    public void IteratorDesignsThePilesOfASlabWithAWallAndTwoPylons()
    {
        // A 6 m × 4 m slab outline drawn from the origin (fields from 3 on: x, z in mm), a wall
        // across it and two pylons, as FoundationController reads their records; at round
        // coordinates, so strip cubes and piles lie on the 0.2 m slab grid's vertices and edges.
        new GameObject("plan;0;0;0;0;6000;0;6000;-4000;0;-4000").transform.SetParent(new GameObject("plan").transform);
        var wall = new GameObject(StringTable.qb() + "1");
        new GameObject("wall;0;200;0;1000;-2000;5000;-2000").transform.SetParent(wall.transform);
        foreach (string x in new[] { "2000", "4000" })
        {
            var pylon = new GameObject(StringTable.pz() + x);
            new GameObject("body").transform.SetParent(pylon.transform);
            new GameObject("pylon;" + x + ";-3000;0;600;0;0;0;0").transform.SetParent(pylon.transform);
        }
        var log = new List<string>();
        EngineLoop.Output = log.Add;
        try
        {
            Run("open FoundationController", "set name.TextMeshProUGUI.text plan",
                "set BoundBox.transform.position 3,-0.15,-2", "set BoundBox.transform.localScale 6,0.3,4",
                "set SizeXInput.TMP_InputField.text 300", "set SizeYInput.TMP_InputField.text 300",
                "set PredShag.TMP_InputField.text 1000", "set glubina.TMP_InputField.text 10000",
                "set MShag.TMP_InputField.text 900", "set Hetaga.TMP_InputField.text 3000",
                "set NnaPlitu.TMP_InputField.text 1000", "set NumEtagey.TMP_InputField.text 5",
                "set MaxN.TMP_InputField.text 100", "set ProcentOtklon.TMP_InputField.text 50",
                "set NumIter.TMP_InputField.text 2", "set costSvai.TMP_InputField.text 1500",
                "set costRabotaSvai.TMP_InputField.text 500", "call FoundationController.iterator");
            for (int i = 0; i < 20 && Text("Iterator") != "1"; i++) Run("wait 1");
            Assert.True(Text("Iterator") == "1", string.Join("\n", log));

            // The load applied to the first solve: each distinct slab node of the lower layer
            // (y 0) and of the upper one (y 3), and each strip cube's top.
            var nodes = Object.FindObjectsByType<MeshFilter>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)
                .Where(m => m.name == StringTable.qi())
                .SelectMany(m => m.mesh.vertices.Select(v => m.transform.localToWorldMatrix.MultiplyPoint3x4(v)))
                .Select(v => (System.Math.Round(v.x, 3), System.Math.Round(v.y, 3), System.Math.Round(v.z, 3))).Distinct().ToList();
            int strips = Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID).Count(t => t.name == StringTable.ewy());
            double load = nodes.Count(n => n.Item2 == 3) * (1000 * 9.81 * 5 * 0.04)
                + nodes.Count(n => n.Item2 == 0) * (0.3 * 2500 * 1.1 * 9.81 * 0.04 + 1000 * 9.81 * 0.04)
                + strips * (3 * 0.2 * 0.1 * 2500 * 1.1 * 9.81 * 5);
            // Each pile's reaction is its label, in tonnes-force to two decimals; they carry the load.
            var reactions = GameObject.Find(StringTable.dt()).GetComponentsInChildren<TextMesh>()
                .Select(t => double.Parse(t.text.Substring(StringTable.exs().Length), CultureInfo.CurrentCulture)).ToList();
            Assert.True(strips > 0 && reactions.Count > 4);
            Assert.Equal(reactions.Count.ToString(), Text("CountSvai"));
            Assert.InRange(reactions.Sum(), load / 9800 - 0.005 * reactions.Count, load / 9800 + 0.005 * reactions.Count);

            // The second pass thins the piles, solves again and ends: the layout is cleared, the
            // count and cost (10 m × (1500 + 500) a pile) shown.
            for (int i = 0; i < 20 && GameObject.Find(StringTable.qh()) != null; i++) Run("wait 1");
            Assert.Equal("2", Text("Iterator"));
            Assert.Null(GameObject.Find(StringTable.ewz()));
            int piles = int.Parse(Text("CountSvai"));
            Assert.True(piles <= reactions.Count);
            Assert.Equal((10 * piles * 2000).ToString("N0", CultureInfo.InvariantCulture).Replace(",", StringTable.ehy()), Text("StoimostItogo"));

            // ClearSolver then leaves none of the run's objects: slab layers, piles, labels.
            Run("call FoundationController.ClearSolver", "frames 1");
            Assert.DoesNotContain(Object.FindObjectsOfType<GameObject>(), g => new[] { StringTable.qi(), StringTable.exb(), StringTable.ewy(), StringTable.dt() }.Contains(g.name));
        }
        finally
        {
            EngineLoop.Output = System.Console.WriteLine;
        }
    }

    // FilterResultsCoarse on the reactions of the last solve: the lowest tenth of the piles (a
    // whole number of them) goes where a reaction is under MaxN and under 0.8 of the average,
    // unless the share of piles above MaxN has reached ProcentOtklon.
    [Theory]
    [InlineData(10, "100", 1)]
    [InlineData(10, "5", 0)]
    [InlineData(9, "100", 0)]
    [InlineData(20, "100", 2)]
    public void ThinningRemovesTheWeakestTenthUnlessTooManyPilesAreOverloaded(int count, string maxN, int removed)
    {
        var reactions = new List<double>();
        var positions = new List<Vector3>();
        for (int i = 0; i < count; i++)
        {
            Box(StringTable.exb(), new Vector3(i, -5f, 0.5f), Vector3.one);
            positions.Add(new Vector3(i, -0.001f, 0.5f));
            reactions.Add(i + 1);
        }
        Run("open FoundationController", "set MaxN.TMP_InputField.text " + maxN, "set ProcentOtklon.TMP_InputField.text 50");
        var controller = Object.FindObjectOfType<FoundationController>();
        typeof(FoundationController).GetField("GlobalZapasNesushagoi", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(controller, reactions);
        typeof(FoundationController).GetField("endWhitePoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(controller, positions);

        Run("call FoundationController.FilterResultsCoarse", "frames 1");

        var left = Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)
            .Where(t => t.name == StringTable.exb()).Select(t => (int)t.position.x).OrderBy(x => x).ToList();
        Assert.Equal(Enumerable.Range(removed, count - removed), left);
    }
}
