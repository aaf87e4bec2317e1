using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RebarCageTests : Scene
{
    // A 4 x 4 m slab drawn from the origin, 200 mm thick, its top at 3 m, with its record child
    // (level, thickness and the outline in mm), and four 200 x 200 pylons 2.8 m high at round
    // coordinates, each with a body child and its record child (x, z, y, length, thickness,
    // height, ..., force).
    static readonly string[] Building =
    {
        "new pm__________nj1 BoxCollider", "set pm__________nj1.transform.position 2,2.9,2", "set pm__________nj1.transform.localScale 4,0.2,4",
        "new pm__________nj1;3000;200;0;0;4000;0;4000;4000;0;4000;",
        "set pm__________nj1;3000;200;0;0;4000;0;4000;4000;0;4000;.transform.parent pm__________nj1",
    };

    // A 3.5 m wall on the slab's edge x = 0 or 4 m, under it, its record child as WallPlacer
    // writes it (level, thickness, height, the two ends' x and z, ..., force).
    static string[] EdgeWall(int n, int x) => new[]
    {
        $"new qb__________nj{n} BoxCollider", $"set qb__________nj{n}.transform.position {x / 1000},1.4,1.75", $"set qb__________nj{n}.transform.localScale 3.5,2.8,0.2",
        $"new qb__________nj{n};0;200;2800;{x};0;{x};3500;0;1;0;1;1", $"set qb__________nj{n};0;200;2800;{x};0;{x};3500;0;1;0;1;1.transform.parent qb__________nj{n}",
    };

    static string[] Pylon(int n, int x, int z) => new[]
    {
        $"new pz__________nj{n}", $"new body{n}", $"set body{n}.transform.parent pz__________nj{n}",
        $"new pz__________nj{n};{x};{z};0;200;200;2800;20;0;4;12;6;200;0",
        $"set pz__________nj{n};{x};{z};0;200;200;2800;20;0;4;12;6;200;0.transform.parent pz__________nj{n}",
    };

    static readonly string[] Inputs =
    {
        "open RebarCageBuilder", "call FEMsize.AddOptions 500", "set Nvremen.text 1500", "set Npost.text 1500",
        "call Kvremen.AddOptions 1.2", "call Kpost.AddOptions 1.1", "set NumEtagey.text 2", "call ConcreteGradeDropdown.AddOptions ejk",
        "call Kzapasa.AddOptions 1", "set ConcreteCoverInput.text 25", "call TreshinaDiam.AddOptions 12", "call TresinaStoikost.AddOptions fbe",
        "call DiamFona.AddOptions 6", "call ShagFon.AddOptions 300", "set Slider.value 1", "call DminWall.AddOptions 10",
        "call DminWallhor.AddOptions 8", "set ArmWallOptim.isOn true", "call BetonKlassVert.AddOptions elq",
        "call Diagramma.AddOptions 0,1,2,3,4,5,6,7,8",
    };

    static void Solve(bool dataSet, params string[] more)
    {
        Run(Building);
        Run(Pylon(1, 1000, 1000)); Run(Pylon(2, 3000, 1000)); Run(Pylon(3, 3000, 3000)); Run(Pylon(4, 1000, 3000));
        Run(Inputs);
        Run(more);
        Run("set CreateDataSet.isOn " + dataSet, "call RebarCageBuilder.PreProcessor", "wait 15");
    }

    static GameObject Find(string name) => GameObject.Find(name);
    static string Text(string name) => Find(name).GetComponent<TMPro.TMP_Text>().text;
    static float Field(string pylon, int field, int child = 1) =>
        float.Parse(Find(pylon).transform.GetChild(child).name.Split(';')[field], CultureInfo.InvariantCulture);

    [Fact]
    public void SolvingASlabOnFourPylonsGivesTheirForcesTheDiagramsTheSlabRebarAndTheDxf()
    {
        Solve(false);

        // Every top node carries the floor load (1500 + 1500) × 9.81 and the slab's weight 0.2 ×
        // 2500 × 1.1 × 9.81 on its 0.5 × 0.5 square (9 × 9 nodes), each pylon top its own weight
        // 2.8 × 0.2 × 0.2 × 2500 × 1.1 × 9.81; the pylons carry it all, in tonnes (÷ 9.81 ÷ 1000)
        // times the two floors.
        double total = 81 * (3000 * 9.81 * 0.25 + 0.2 * 0.25 * 9.81 * 2750) + 4 * (2.8 * 0.2 * 0.2 * 2500 * 1.1 * 9.81);
        double forces = Enumerable.Range(1, 4).Sum(n => Field("pz__________nj" + n, 13));
        Assert.InRange(forces, -total / 9.81 * 2 / 1000 * 1.001, -total / 9.81 * 2 / 1000 * 0.999);
        Assert.All(Enumerable.Range(1, 4), n => Assert.True(Field("pz__________nj" + n, 13) < 0));

        foreach (string diagram in new[] { "displasment", "MomentXDiagram", "MomentYDiagram", "AxLowerView", "Ayniz", "Axverh", "Ayverh" })
        {
            Transform root = Find(diagram).transform;
            Assert.Equal("dh", root.GetChild(0).name);
            string[] range = root.GetChild(1).name.Split(';');
            Assert.True(float.Parse(range[0], CultureInfo.InvariantCulture) >= float.Parse(range[1], CultureInfo.InvariantCulture), diagram);
        }
        // One sign convention over the slab: the two triangles of a cell (in the first and second
        // half of the elements, 8 × 8 cells row by row) show the same moment colour.
        Color[] colours = Find("MomentXDiagram").transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.colors;
        foreach (int cell in new[] { 19, 27, 28, 35, 36, 44 })
        {
            Color a = colours[3 * cell], b = colours[3 * (cell + 64)];
            Assert.True(Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) < 0.5f, $"cell {cell}: {a} / {b}");
        }

        // The slab rebar runs merged under the slab (a segment per diameter: its total length),
        // the DXF of the rebar layers, the timer.
        Transform rebar = Find("pm__________nj1").transform.GetChild(1);
        Assert.Matches(@"^(0\.\d+-[\d.]+/){2,}$", rebar.name);
        Assert.True(rebar.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
        Assert.Single(Directory.GetFiles(DataPath, "brq*dc"));
        Assert.False(UnityEngine.Object.FindObjectOfType<RebarCageBuilder>().SolverFon.activeSelf);
        Assert.True(int.Parse(Text("Timer")) >= 0);
    }

    [Fact]
    public void WithTheDataSetOnTheRunCopiesTheFloorAndSaveDataSetWritesThreeCsvFiles()
    {
        // The run's first gated call is the floor copy (the data set keeps ClearSolver out). The
        // walls on the slab's edges, with 300 mm elements: the near wall's columns, 3.5 / 12 m
        // apart, lie on the edge of the triangles they snap to; the far wall's lie in the last
        // column of cells, which 300 mm (not dividing 4 m) takes past the edge.
        Solve(true, EdgeWall(1, 0).Concat(EdgeWall(2, 4000)).Concat(new[] { "call FEMsize.AddOptions 300", "set FEMsize.value 1" }).ToArray());

        // Every top node carries its 0.3 × 0.3 square of floor load and slab weight, as in the
        // first test, and every column top (pylons' and walls') the column's own weight: the
        // pylons and the walls carry it all, each its share, in tonnes times the two floors.
        var nodes = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Where(m => m.name == "SlabTriangleName")
            .SelectMany(m => m.sharedMesh.vertices.Select(v => (Math.Round(v.x, 3), Math.Round(v.z, 3)))).Distinct().Count();
        double columns = new[] { "qa", "py" }.SelectMany(g => Find(g).transform.Cast<Transform>()).Sum(c => 2.8 * 0.2 * c.localScale.z * 2750 * 9.81);
        double total = nodes * (3000 * 9.81 * 0.09 + 0.2 * 0.09 * 9.81 * 2750) + columns;
        float[] forces = Enumerable.Range(1, 4).Select(n => Field("pz__________nj" + n, 13)).Append(Field("qb__________nj1", 12, 0)).Append(Field("qb__________nj2", 12, 0)).ToArray();
        Assert.All(forces, f => Assert.True(f < 0));
        Assert.InRange(forces.Sum(), -total / 9.81 * 2 / 1000 * 1.001, -total / 9.81 * 2 / 1000 * 0.999);
        // One copy of the slab, one of each pylon, a floor step (2.8 + 0.2) up; the first
        // floor's pylon loads as labels.
        var slabs = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith("pm__________") && g.transform.parent == null).ToList();
        Assert.Equal(new[] { 2.9f, 5.9f }, slabs.Select(s => s.transform.position.y).OrderBy(y => y), new Close());
        Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name.StartsWith("pz__________") && g.transform.parent == null));
        Assert.Equal(4, Find("LoadPylon1stFloor").transform.childCount);

        Run("call RebarCageBuilder.SaveDataSet", "frames 1");
        string[] files = Directory.GetFiles(Path.Combine(DataPath, "excels"));
        Assert.Equal(new[] { "ezt", BarKeys.StringTable.vp(), BarKeys.StringTable.vq() }.OrderBy(f => f), files.Select(f => Path.GetFileName(f).Split(new[] { "qsnj" }, StringSplitOptions.None)[0]).OrderBy(f => f));
        Assert.All(files, f => Assert.NotEmpty(File.ReadAllLines(f)));
        // Each row's first slot pairs hold the features of the six support groups (four pylons,
        // the two walls), numbers, the other two pairs the placeholder, then the distance to the
        // outline, a number.
        Assert.All(files.SelectMany(File.ReadAllLines), row => Assert.Equal(
            Enumerable.Repeat("0", 12).Concat(Enumerable.Repeat(BarKeys.StringTable.qx(), 4)).Append("0"),
            row.TrimStart('\uFEFF').Split(';').Take(17).Select(f => double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? "0" : f)));
    }

    [Fact]
    public void ClearSolver2RemovesTheRootsARunLeaves()
    {
        // The roots of a run whose data set keeps ClearSolver out: the slab triangles, the pylon
        // and wall columns, the solver and the reactions, as ClearSolver names them.
        string[] roots = { "qh", "qa", "py", "eyo", "dt" };
        Run("open RebarCageBuilder");
        Run(roots.Select(r => "new " + r).ToArray());
        Run("call RebarCageBuilder.ClearSolver2", "frames 1");
        Assert.All(roots, r => Assert.Null(Find(r)));
    }

    [Theory]
    [InlineData("SwitchDiagram")]
    [InlineData("PereklychenieIpyr")]
    [InlineData("ShowSelectedDiagram")]
    public void EachHandlerShowsTheChosenDiagramAndItsScale(string handler)
    {
        string[] diagrams = { "displasment", "MomentXDiagram", "MomentYDiagram", "AxLowerView", "Ayniz", "Axverh", "Ayverh", "LoadPylon1stFloor" };
        Run("open RebarCageBuilder", "call Diagramma.AddOptions 0,1,2,3,4,5,6,7,8");
        // Each result root holds its mesh and the child named "max;min", as the solve leaves them.
        for (int i = 0; i < diagrams.Length; i++)
        {
            Run($"new dh{i}", $"set dh{i}.transform.parent {diagrams[i]}", $"new {19 * (i + 1)};0", $"set {19 * (i + 1)};0.transform.parent {diagrams[i]}");
        }
        for (int value = 1; value <= 8; value++)
        {
            Run($"set Diagramma.value {value}", $"call RebarCageBuilder.{handler}");
            Assert.Equal(diagrams.Select((d, i) => i == value - 1), diagrams.Select(d => Find(d) != null));
            // The twenty labels step from min to max; the pylon loads (8) leave them as they were.
            int max = 19 * Math.Min(value, 7);
            Assert.Equal("0", Text("ResultLabel1"));
            Assert.Equal((max / 19).ToString(), Text("ResultLabel2"));
            Assert.Equal(max.ToString(), Text("ResultLabel20"));
        }
        Run("set Diagramma.value 0", $"call RebarCageBuilder.{handler}");
        Assert.All(diagrams, d => Assert.Null(Find(d)));
    }

    // The concrete class is the dropdown's option: 0 the first (850), 6 the seventh (2500), where
    // 3 × 0.2 × 2500 = 1500 outweighs 0.85 × 1500 = 1275 and the minimum diameter stands.
    [Theory]
    [InlineData("0", 0, "0.01-")]
    [InlineData("-2000", 0, "0.036-")]
    [InlineData("-1500", 6, "0.01-")]
    public void AWallsCageTakesTheMinimumOrTheForcesDiameter(string force, int concreteClass, string name)
    {
        Run(Inputs);
        Run("call BetonKlassVert.AddOptions elr,els,elt,elu,elv,elw", $"set BetonKlassVert.value {concreteClass}");
        Run("new qb__________nj1 BoxCollider", "set qb__________nj1.transform.position 3,1.4,3", "set qb__________nj1.transform.localScale 3,2.8,0.2",
            $"new qb__________nj1;0;200;2800;3000;1500;3000;4500;0;0;0;0;{force}",
            $"set qb__________nj1;0;200;2800;3000;1500;3000;4500;0;0;0;0;{force}.transform.parent qb__________nj1",
            "call RebarCageBuilder.RebuildSelectedRebar", "frames 1");
        Transform wall = Find("qb__________nj1").transform;
        Assert.Equal(2, wall.childCount);
        Transform cage = wall.GetChild(1);
        Assert.StartsWith(name, cage.name);
        Assert.Equal(18, cage.gameObject.layer);
        Assert.True(cage.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
    }

    // Each face of a 3 x 2.8 m wall: 15 vertical bars 0.2 m apart and the closing one, 3.2 m long
    // with the anchorage; 14 horizontal rows and the top one, 3 m long. Cubes of 24 vertices.
    [Fact]
    public void AWallsCageNameCountsEveryBarOfBothFaces()
    {
        Run(Inputs);
        Run("new qb__________nj1 BoxCollider", "set qb__________nj1.transform.position 3,1.4,3", "set qb__________nj1.transform.localScale 3,2.8,0.2",
            "new qb__________nj1;0;200;2800;3000;1500;3000;4500;0;0;0;0;0",
            "set qb__________nj1;0;200;2800;3000;1500;3000;4500;0;0;0;0;0.transform.parent qb__________nj1",
            "call RebarCageBuilder.RebuildSelectedRebar", "frames 1");
        Transform cage = Find("qb__________nj1").transform.GetChild(1);
        Assert.Equal(24 * (2 * 16 + 2 * 15), cage.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal("0.01-102.4/0.008-90", cage.name);
    }

    // A 3 x 2.8 x 0.2 m panel (its force in field 35, a pillar's in field 21): two faces of bars
    // 663 (333) mm apart and a closing bar, rows 2531 (5990) mm apart and a top row, all in the panel.
    [Theory]
    [InlineData("GenerateRebarCage", "analiz_plits_panel_0000000000000001", 35, 9, 2 * 5 + 2 * 2, "0.01_87.36_0.008_23.4")]
    [InlineData("GenerateRebarCageAlt", "analiz_plits_pillar_000000000000001", 21, 17, 2 * 10 + 2 * 1, "0.01§158.76§0.008§0")]
    public void APanelsCageLiesInThePanel(string handler, string panel, int field, int layer, int bars, string name)
    {
        Run(Inputs);
        string record = string.Join("§", Enumerable.Repeat("0", field).Concat(new[] { "-50" }));
        Run($"new {panel}", $"set {panel}.transform.position 3,1.4,3", $"set {panel}.transform.localScale 3,2.8,0.2",
            $"new {record}", $"set {record}.transform.parent {panel}", $"call RebarCageBuilder.{handler}", "frames 1");
        Transform cage = Find(panel).transform.GetChild(1);
        Assert.Equal(name, cage.name);
        Assert.Equal(layer, cage.gameObject.layer);
        Mesh mesh = cage.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(24 * bars, mesh.vertexCount);
        // The vertical bars reach a few mm below the panel, into the floor under it.
        Bounds box = mesh.bounds;
        Assert.True(box.min.x >= 1.5f && box.min.y >= -0.02f && box.min.z >= 2.9f, box.min + " " + box.max);
        Assert.True(box.max.x <= 4.5f && box.max.y <= 2.8f && box.max.z <= 3.1f, box.min + " " + box.max);
    }

    [Fact]
    public void TheBackgroundMeshNamesEveryDiameterItMerged()
    {
        Run("new pm__________nj1 BoxCollider", "set pm__________nj1.transform.position 3,2.9,3", "set pm__________nj1.transform.localScale 4,0.2,4",
            "set pm__________nj1.layer 11", "open RebarGenerator2", "set name.TextMeshProUGUI.text pm__________nj1",
            "set BoundBox.transform.position 3,2.9,3", "set BoundBox.transform.localScale 4,0.2,4",
            "set Hverh.text 25", "set Hniz.text 25", "set Hbok.text 25",
            "call ArmVerhDX.AddOptions 10", "call ArmVerhShagX.AddOptions 200", "call ArmVerhDY.AddOptions 10", "call ArmVerhShagY.AddOptions 200",
            "call ArmNizDX.AddOptions 8", "call ArmNizShagX.AddOptions 200", "call ArmNizDY.AddOptions 8", "call ArmNizShagY.AddOptions 200",
            "set ArmOptim.isOn true", "set Arm1.isOn true", "call RebarGenerator2.GreateFonRebar", "frames 1");
        // 20 bars a layer, 4 m less 2 × 25 mm cover each, two layers of each diameter.
        Transform mesh = Find("pm__________nj1").transform.GetChild(0);
        Assert.Equal("RebarName0.01RebarText158RebarTextMM0.008RebarText158RebarTextMM", mesh.name);
        Assert.Equal(14, mesh.gameObject.layer);
    }

    // The crossing layers' rays start outside the slab, as the first layers' do: every bar lies
    // in the 4 x 4 m slab, none on its edge.
    [Fact]
    public void TheBackgroundMeshLiesInsideTheSlab()
    {
        Run("new pm__________nj1 BoxCollider", "set pm__________nj1.transform.position 3,2.9,3", "set pm__________nj1.transform.localScale 4,0.2,4",
            "set pm__________nj1.layer 11", "open RebarGenerator2", "set name.TextMeshProUGUI.text pm__________nj1",
            "set BoundBox.transform.position 3,2.9,3", "set BoundBox.transform.localScale 4,0.2,4", "set Hverh.text 25", "set Hniz.text 25", "set Hbok.text 25",
            "call ArmVerhDX.AddOptions 10", "call ArmVerhShagX.AddOptions 200", "call ArmVerhDY.AddOptions 10", "call ArmVerhShagY.AddOptions 200",
            "call ArmNizDX.AddOptions 8", "call ArmNizShagX.AddOptions 200", "call ArmNizDY.AddOptions 8", "call ArmNizShagY.AddOptions 200",
            "set ArmOptim.isOn true", "set Arm1.isOn true", "call RebarGenerator2.GreateFonRebar", "frames 1");
        Bounds box = Find("pm__________nj1").transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.True(box.min.x > 1 && box.min.z > 1 && box.max.x < 5 && box.max.z < 5, box.min + " " + box.max);
    }

    class Close : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-3f;
        public int GetHashCode(float f) => 0;
    }
    // A line of the value field 1 m apart (Ø6 at 300 mm gives a background area of 0.94): one
    // value far over it alone (no bar), one under it, a run of two just over it (a Ø6 bar), one under it.
    [Theory]
    [InlineData("buildCS", "{0},0,0")]
    [InlineData("buildCS2", "0,0,{0}")]
    public void ARunsBarIsSizedFromItsOwnValues(string handler, string at)
    {
        Run(Inputs);
        Run("new values", "new runs");
        float[] values = { 20, 0, 2, 2, 0 };
        for (int i = 0; i < values.Length; i++)
        {
            Run($"new v{i}", $"set v{i}.transform.parent values", $"set v{i}.transform.position " + string.Format(at, i), $"set v{i}.transform.localScale 1,{values[i]},1");
        }
        Run($"call RebarCageBuilder.{handler} values runs 3");
        Assert.Equal(new[] { "6" }, Find("runs").transform.Cast<Transform>().Select(b => b.name));
    }

}
