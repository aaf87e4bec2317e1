using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using BarKeys;
using UnityEngine;
using Xunit;

public class FemNetTests : Scene
{
    static FemNetController Fem => UnityEngine.Object.FindObjectOfType<FemNetController>();
    static string Text(string name) => GameObject.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // A 6 x 4 m slab at level 3 m, 200 mm thick, its mesh in world coordinates and its record child
    // as PlaneHoleEditor leaves them.
    static void Slab()
    {
        var slab = new GameObject(StringTable.pm() + "nj1234");
        var mesh = new Mesh
        {
            vertices = new[] { new Vector3(0, 2.8f, 0), new Vector3(6, 2.8f, 0), new Vector3(6, 2.8f, 4), new Vector3(0, 2.8f, 4),
                               new Vector3(0, 3, 0), new Vector3(6, 3, 0), new Vector3(6, 3, 4), new Vector3(0, 3, 4) },
            triangles = new[] { 0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6 }
        };
        slab.AddComponent<MeshFilter>().sharedMesh = mesh;
        slab.AddComponent<MeshCollider>().sharedMesh = mesh;
        new GameObject(slab.name + ";3000;200;0;0;6000;0;6000;4000;0;4000;").transform.SetParent(slab.transform);
    }

    // A support under it: a wall (WallPlacer's record in child 0) or a pylon (the body in child 0,
    // PylonBuilder's record in child 1), each with its box collider.
    static GameObject Support(string prefix, Vector3 position, Vector3 scale, params string[] children)
    {
        var root = new GameObject(prefix + "nj" + (int)(position.x * 10 + position.z));
        root.AddComponent<BoxCollider>();
        root.transform.position = position;
        root.transform.localScale = scale;
        foreach (string child in children) new GameObject(child.Replace("*", root.name)).transform.SetParent(root.transform);
        return root;
    }

    // Two walls along z at x 1 and 5, two 600 x 200 pylons at (3, 1) and (3, 3), 3 m high.
    static void Model()
    {
        Slab();
        Support(StringTable.qb(), new Vector3(1, 1.5f, 2), new Vector3(0.2f, 3, 2), "*;0;200;3000;1000;1000;1000;3000;");
        Support(StringTable.qb(), new Vector3(5, 1.5f, 2), new Vector3(0.2f, 3, 2), "*;0;200;3000;5000;1000;5000;3000;");
        Support(StringTable.pz(), new Vector3(3, 1.5f, 1), new Vector3(0.6f, 3, 0.2f), "body", "*;3000;1000;0;600;200;3000;20;0;6;20;6;200;0");
        Support(StringTable.pz(), new Vector3(3, 1.5f, 3), new Vector3(0.6f, 3, 0.2f), "body", "*;3000;3000;0;600;200;3000;20;0;6;20;6;200;0");
    }

    static void OpenFemNet()
    {
        Run("open LanguageSelector", "open FemNetController",
            "set Nvremen.text 0", "set Npost.text 0", "call Kvremen.AddOptions 1", "call Kpost.AddOptions 1",
            "set NumEtagey.text 10", "call FEMsize.AddOptions 500", "call SliderIndex.AddOptions 10", "call resCSM.AddOptions 20",
            "set WindPresure.text 0.5", "set YngModules.text 30", "set WindResist.text 1.4", "set WindBoxSlider.value 1",
            "call Diagramma.AddOptions 0,1,2,3,4,5,6,7,8");
    }

    // The weights as a download leaves them, of a net whose outputs are all zero: CpuPredictor's
    // argmax (ties to the last) gives class 20 at every point.
    static void ConstantNets()
    {
        FemNetController fem = Fem;
        fem.weights1 = fem.weights1Mx = fem.weights1My = new double[17, 2];
        fem.weights2 = fem.weights2Mx = fem.weights2My = new double[2, 2];
        fem.weights3 = fem.weights3Mx = fem.weights3My = new double[2, 2];
        fem.weights4 = fem.weights4Mx = fem.weights4My = new double[2, 21];
        fem.progressBar.color = Color.green;
    }

    static void Analyse()
    {
        Model();
        OpenFemNet();
        ConstantNets();
        Run("call FemNetController.FEMnetData1", "frames 2");
    }

    static (float min, float max) Range(GameObject root)
    {
        string[] parts = root.transform.GetChild(0).name.Split(';');
        return (Number(parts[0]), Number(parts[1]));
    }

    static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 60) Run("frames 10");
        Assert.True(done());
    }

    [Theory]
    [InlineData("FemNetController")]
    [InlineData("NNDownloader")]
    public void DownloadedWorkbooksLoadIntoTheThreeNetworks(string downloader)
    {
        StandIn.Program.Generate(ServerPath);
        Run("open LanguageSelector", "open FemNetController", "open NNDownloader", "call " + downloader + ".DownLoadNN");
        Until(() => Fem.progressBar.color == Color.green);
        Run("frames 2");

        FemNetController fem = Fem;
        foreach (double[,] w in new[] { fem.weights1, fem.weights1Mx, fem.weights1My })
            Assert.Equal(new[] { 17, 32 }, new[] { w.GetLength(0), w.GetLength(1) });
        foreach (double[,] w in new[] { fem.weights4, fem.weights4Mx, fem.weights4My })
            Assert.Equal(new[] { 16, 41 }, new[] { w.GetLength(0), w.GetLength(1) });
        Assert.Equal(new[] { 32, 32, 16, 41 }, new[] { fem.bias1, fem.bias2, fem.bias3, fem.bias4 }.Select(b => b.Length));
        Assert.Equal(41, fem.bias4My.Length);
        // The three networks are different workbooks.
        Assert.NotEqual(fem.weights1[0, 0], fem.weights1My[0, 0]);
        Assert.Equal(1f, fem.progressBar.fillAmount);
        Assert.True(fem.downloadButton.interactable);
    }

    // The server holds no workbooks: the download fails, the bar turns red, not green, and the
    // analysis gets no weights.
    [Theory]
    [InlineData("FemNetController")]
    [InlineData("NNDownloader")]
    public void AFailedDownloadLeavesTheBarRedAndNoWeights(string downloader)
    {
        Run("open LanguageSelector", "open FemNetController", "open NNDownloader", "call " + downloader + ".DownLoadNN");
        Until(() => Fem.progressBar.color == Color.red || Fem.progressBar.color == Color.green);

        Assert.Equal(Color.red, Fem.progressBar.color);
        Assert.Equal("Failed", Fem.statusText.text);
        Assert.True(Fem.downloadButton.interactable);
        Assert.Null(Fem.weights1);
    }

    [Fact]
    public void AnalysisOfASlabOnTwoWallsAndTwoPylons()
    {
        Analyse();

        // 12 x 8 grid points of 0.5 m.
        Assert.Equal("96", Text("NumFEM"));
        // The four Voronoi zones (pylons first, then walls) share the slab's 24 m².
        List<float> areas = Fem.allZoneAreas;
        Assert.Equal(4, areas.Count);
        Assert.InRange(areas.Sum(), 23.9f, 24.1f);

        // Every point is class 20: deflection y = -20/20 + 5, moments y = 20/20 + 5; smoothing keeps
        // a flat field, and the roots' names give the range scaled back by the load factors (slab
        // weight 0.2 x 2500 x 1.1 = 550, no live loads).
        var (dMin, dMax) = Range(Fem.displasment);
        Assert.Equal(-20 * 550 / 995f * 0.9f, dMin, 3);
        Assert.Equal(dMin, dMax, 4);
        Assert.Equal(20 * 550 / 1095f, Range(Fem.MomentXRoot).max, 3);
        Assert.Equal(20 * 550 / 1095f, Range(Fem.MomentYRoot).min, 3);
        // One bar of 24 vertices per point.
        Assert.Equal(96 * 24, Fem.displasment.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal(Text("Betonoemkost"), Text("SumPokazatel"));

        // Wind on the 10-storey frame (3.2 m storeys): a frequency, a displacement and an acceleration.
        Assert.True(Number(Text("NaturalFrequencyText")) > 0);
        Assert.True(Number(Text("Uskorenie")) >= 0);
        Assert.True(Number(Text("DisWind")) >= 0);

        // Column loads: (slab weight per m² x zone area + pylon volume x 2.75) x 10 floors, in kN,
        // written as the 14th field of each pylon's record.
        GameObject[] pylons = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith(StringTable.pz()) && g.transform.parent == null).OrderBy(g => g.transform.position.z).ToArray();
        for (int i = 0; i < 2; i++)
        {
            double load = -Math.Round((0.55 * areas[i] + 0.6 * 0.2 * 3 * 2.75) * 10, 1);
            Assert.InRange(double.Parse(pylons[i].transform.GetChild(1).name.Split(';')[13], CultureInfo.InvariantCulture), load - 0.11, load + 0.11);
        }
        Assert.False(GameObject.Find(StringTable.pm() + "nj1234"));
        Assert.True(Fem.ClearButton.interactable);
    }

    // A comma-decimal locale and pylon records written with a dot, as a model saved where the dot
    // is the decimal mark: the column loads read the pylons' 600 x 200 x 3000 as the grid does.
    [Fact]
    public void ColumnLoadsReadDotDecimalRecordsUnderACommaLocale()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            Slab();
            Support(StringTable.qb(), new Vector3(1, 1.5f, 2), new Vector3(0.2f, 3, 2), "*;0;200;3000;1000;1000;1000;3000;");
            Support(StringTable.qb(), new Vector3(5, 1.5f, 2), new Vector3(0.2f, 3, 2), "*;0;200;3000;5000;1000;5000;3000;");
            Support(StringTable.pz(), new Vector3(3, 1.5f, 1), new Vector3(0.6f, 3, 0.2f), "body", "*;3000;1000;0;600.0;200.0;3000.0;20;0;6;20;6;200;0");
            Support(StringTable.pz(), new Vector3(3, 1.5f, 3), new Vector3(0.6f, 3, 0.2f), "body", "*;3000;3000;0;600.0;200.0;3000.0;20;0;6;20;6;200;0");
            OpenFemNet();
            Run("set WindPresure.text 0,5", "set WindResist.text 1,4");
            ConstantNets();
            Run("call FemNetController.FEMnetData1", "frames 2");

            // (0.55 x zone area + 0.6 x 0.2 x 3 x 2.75) x 10 floors, as with whole-number records.
            List<float> areas = Fem.allZoneAreas;
            GameObject[] pylons = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith(StringTable.pz()) && g.transform.parent == null).OrderBy(g => g.transform.position.z).ToArray();
            for (int i = 0; i < 2; i++)
            {
                double load = -Math.Round((0.55 * areas[i] + 0.6 * 0.2 * 3 * 2.75) * 10, 1);
                Assert.InRange(double.Parse(pylons[i].transform.GetChild(1).name.Split(';')[13], CultureInfo.CurrentCulture), load - 0.11, load + 0.11);
            }
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Theory]
    [InlineData(0, null)]
    [InlineData(1, "displasment")]
    [InlineData(2, "MomentXRoot")]
    [InlineData(3, "MomentYRoot")]
    [InlineData(4, "CsmRoot")]
    public void EachDiagramShowsItsRootAndItsRangeOnTheLegend(int diagram, string shown)
    {
        Analyse();
        Run("set AxisLabel1.text -", "set AxisLabel20.text -", "set Diagramma.value " + diagram, "call FemNetController.PereklychenieIpyr", "wait 0.6");

        var roots = new[] { Fem.displasment, Fem.MomentXRoot, Fem.MomentYRoot, Fem.CsmRoot, Fem.AxLowerView, Fem.Ayniz, Fem.Axverh, Fem.Ayverh };
        Assert.Equal(roots.Select(r => r.name == shown), roots.Select(r => r.activeSelf));
        if (shown == null)
        {
            Assert.Equal("-", Text("AxisLabel1"));
            return;
        }
        // The CsmRoot range is the smallest and largest zone area.
        var (min, max) = Range(GameObject.Find(shown));
        Assert.Equal(Math.Round(min, 2).ToString(), Text("AxisLabel1"));
        Assert.Equal(Math.Round(max, 2).ToString(), Text("AxisLabel20"));
    }

    [Fact]
    public void TrainingDataExportsOneRowAPointForEachResult()
    {
        Model();
        OpenFemNet();
        ConstantNets();
        Run("set CreateFEMNETdata.isOn true", "set NameSaveFile.text slab1", "call FemNetController.FEMnetData1");

        foreach (var (key, value) in new[] { ("Display", -40 * 550 / 995f * 0.9f), ("Mx", 20 * 550 / 1095f), ("My", 20 * 550 / 1095f) })
        {
            string[] rows = File.ReadAllLines(Path.Combine(DataPath, "yy", "slab1" + StringTable.qo() + key + StringTable.qq()));
            Assert.Equal(96, rows.Length);
            // x;z;value: the grid from the slab's corner, the value scaled back by the export's factor.
            Assert.Equal(new[] { 0f, 0f }, rows[0].Split(';').Take(2).Select(Number));
            Assert.All(rows, r => Assert.Equal(value, Number(r.Split(';')[2]), 3));
        }
    }

    // The displacement bars of a 2 x 2 grid of 1 m, drawn on the CPU: one combined object of four
    // 24-vertex bars under the displacement root, and neither the bar prefab nor the work object left.
    [Fact]
    public void DisplacementBarsOfAGridCombineUnderTheirRoot()
    {
        OpenFemNet();
        double[][] rows = { new double[] { 10, 0, 0 }, new double[] { 10, 1, 0 }, new double[] { 10, 0, 1 }, new double[] { 10, 1, 1 } };
        Fem.VisualizeDisplacement(1, rows, "Column", 1);
        Run("frames 1");

        Assert.Equal(1, Fem.displasment.transform.childCount);
        Assert.Equal(4 * 24, Fem.displasment.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<GameObject>(), g => g.name == "Иванов_Иван_Иванович" || g.name.StartsWith("Cube"));
    }

    [Fact]
    public void FloorCopiesGoUpByTheStoreyAndClearEmptiesTheResults()
    {
        Analyse();
        Run("set NumEtagey.text 3", "call FemNetController.DuplicateFemObjects");

        // The storey is the pylons' height plus the slab: 3 + 0.2.
        foreach (string prefix in new[] { StringTable.pz(), StringTable.qb() })
        {
            var heights = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith(prefix) && g.transform.parent == null)
                .Select(g => (float)Math.Round(g.transform.position.y, 2)).OrderBy(y => y).ToArray();
            Assert.Equal(new[] { 1.5f, 1.5f, 4.7f, 4.7f, 7.9f, 7.9f }, heights);
        }

        Run("call FemNetController.ClearFemNet", "frames 1");
        Assert.All(new[] { Fem.displasment, Fem.MomentXRoot, Fem.MomentYRoot, Fem.CsmRoot }, r => Assert.Equal(0, r.transform.childCount));
        Assert.True(GameObject.Find(StringTable.pm() + "nj1234"));
        Assert.False(Fem.ClearButton.interactable);
    }

    [Theory]
    [InlineData("VoronoiVisualizer")]
    [InlineData("VoronoiZoneMap")]
    public void VoronoiZonesShareTheOutlineBetweenTheSupports(string map)
    {
        // Two walls from (1, 1) to (1, 3) and from (5, 1) to (5, 3) in a 6 x 4 m outline: the border
        // between them is x = 3, so each zone is 12 m², give or take the 0.1 m column of pixels on
        // the border (0.4 m²).
        Run("open " + map, $"set {map}.ListPoint 0,0,0;6,0,0;6,0,4;0,0,4", $"set {map}.ListWallsPilons 1,0,1;1,0,2;1,0,3|5,0,1;5,0,2;5,0,3",
            "call " + map + ".VoronoyUpdate");
        Component zones = GameObject.Find(map).GetComponent(map);
        var areas = (List<float>)zones.GetType().GetField("AreasText").GetValue(zones);
        Assert.Equal(2, areas.Count);
        Assert.All(areas, a => Assert.InRange(a, 11.55f, 12.45f));
        Assert.Equal(24f, areas.Sum(), 3);
    }

    [Fact]
    public void WindPlanExtentsTakeEachElementsSizeOnce()
    {
        Support("W", new Vector3(1, 1.5f, 2), new Vector3(0.2f, 3, 2));
        Support("W", new Vector3(5, 1.5f, 2), new Vector3(0.2f, 3, 2.4f));
        Run("open BuildingWindResponse", "set BuildingWindResponse.structuralElements Wnj12,Wnj52", "set BuildingWindResponse.numFloors 12",
            "set BuildingWindResponse.slabThickness 0.2", "set BuildingWindResponse.windPressure 0.5", "set BuildingWindResponse.windDirection 0,0,1",
            "call BuildingWindResponse.CalculateWindDisplacementNew");

        var wind = UnityEngine.Object.FindObjectOfType<BuildingWindResponse>();
        Assert.Equal(4.2f, wind.buildingPlanWidth, 4);
        Assert.Equal(2.4f, wind.buildingPlanDepth, 4);
        Assert.Equal(3.2f * 12, wind.buildingHeight, 4);
        // A harmonic motion: acceleration (2 pi f)^2 x.
        Assert.True(wind.naturalFrequency > 0);
        Assert.Equal(Math.Pow(2 * Math.PI * wind.naturalFrequency, 2) * wind.maxDisplacement, wind.maxAcceleration, 6);
    }

    [Fact]
    public void WindOnOneWallStopsAtItsZeroWidthAndWritesNoFrequency()
    {
        // One wall along the wind: no width across it, so the response stops there and the
        // frequency is not taken from the inertia left undivided by the 12 floors.
        Support("W", new Vector3(1, 1.5f, 2), new Vector3(0.2f, 3, 2));
        Run("open BuildingWindResponse", "set BuildingWindResponse.structuralElements Wnj12", "set BuildingWindResponse.numFloors 12",
            "set BuildingWindResponse.slabThickness 0.2", "set BuildingWindResponse.windPressure 0.5", "set BuildingWindResponse.windDirection 0,0,1",
            "call BuildingWindResponse.CalculateWindDisplacementNew");

        var wind = UnityEngine.Object.FindObjectOfType<BuildingWindResponse>();
        Assert.Equal(0f, wind.buildingWidth);
        Assert.Equal(0f, wind.naturalFrequency);
    }

    [Fact]
    public void PlateMomentsOfADeflectionCurvedAlongX()
    {
        // w = x^2 on a 3 x 3 grid: d2w/dx2 = 2, d2w/dy2 = 0, so Mx = -2D and My = -2 nu D at the centre.
        var log = new List<string>();
        EngineLoop.Output = log.Add;
        try
        {
            var points = new List<PlateBendingSolver.Displacement>();
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    points.Add(new PlateBendingSolver.Displacement { PositionX = x, PositionY = y, Deflection = x * x });
            new GameObject("plate").AddComponent<PlateBendingSolver>().Main(points);
        }
        finally
        {
            EngineLoop.Output = Console.WriteLine;
        }
        double d = 2.1e11 * 0.001 / (12 * (1 - 0.09));
        double Value(string prefix) => double.Parse(log.Single(l => l.StartsWith(prefix + " at (1, 1)")).Split(':')[1], CultureInfo.InvariantCulture);
        Assert.Equal(-2 * d, Value("Bending Moment X"), 0);
        Assert.Equal(-2 * 0.3 * d, Value("Bending Moment Y"), 0);
    }

    [Fact]
    public void StartReadsTheLanguageWhileAnotherStreamHoldsTheFile()
    {
        Run("open LanguageSelector", "call Langvich.AddOptions ru,en", "set Langvich.value 1", "call LanguageSelector.RecordLangVal");
        using (new FileStream(DataPath + StringTable.hm(), FileMode.Open))
            Run("open FemNetController");
        Assert.Equal(1, typeof(FemNetController).GetField("SavedIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Fem));
    }

    // The floor-copy variants copy their objects for each storey above the first.
    [Theory]
    [InlineData("DuplicateObjects", "uv", "uw")]
    [InlineData("DuplicateChartObjects", "xx", "xy")]
    public void FloorCopyVariantsCopyTheirObjectsForTheUpperStoreys(string handler, string prefix, string copy)
    {
        new GameObject(typeof(StringTable).GetMethod(prefix).Invoke(null, null) + "nj1");
        OpenFemNet();
        Run("set NumEtagey.text 3", "call FemNetController." + handler);

        string copyPrefix = (string)typeof(StringTable).GetMethod(copy).Invoke(null, null);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name.StartsWith(copyPrefix)));
    }

    // The analysis button's variant with one slab of its prefix: too few slabs for its networks, so
    // the summary is shown, the model hidden and clearing offered.
    [Fact]
    public void RunAnalysisWithOneSlabShowsTheSummaryAndHidesTheModel()
    {
        var slab = new GameObject(StringTable.baf() + "nj1");
        new GameObject(slab.name + ";3000;200;0;0;6000;0;6000;4000;0;4000;").transform.SetParent(slab.transform);
        OpenFemNet();
        Fem.progressBar.color = Color.green;
        Run("call FemNetController.RunAnalysis");

        Assert.False(slab.activeSelf);
        Assert.True(Fem.ClearButton.interactable);
        Assert.Equal("0", Fem.SumPokazatel.text);
    }

    [Fact]
    public void WindAlongZTakesEachElementsMomentAboutTheZAxis()
    {
        // A 2 m wall along x, 0.4 m thick. Wind along z bends it about z: 0.4 * 2^3 / 12.
        Run("new Wall BoxCollider", "set Wall.BoxCollider.size 2,3,0.4", "open WindResponseAnalyzer",
            "set WindResponseAnalyzer.structuralElements Wall", "set WindResponseAnalyzer.windDirection 0,0,1",
            "call WindResponseAnalyzer.RunAnalysisAtGroundLevel");
        var wind = UnityEngine.Object.FindObjectOfType<WindResponseAnalyzer>();
        Assert.Equal(0.4f * 8 / 12, (float)typeof(WindResponseAnalyzer).GetField("totalStiffness", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(wind), 4);
    }
}
