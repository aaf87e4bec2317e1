using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BarKeys;
using TMPro;
using UnityEngine;
using Xunit;

public class WallRebarTests : Scene, IDisposable
{
    readonly List<string> log = new List<string>();

    public WallRebarTests()
    {
        EngineLoop.Output = log.Add;
    }

    void IDisposable.Dispose()
    {
        EngineLoop.Output = Console.WriteLine;
        Dispose();
    }

    // A camera looking straight down onto y = 0, 100 pixels a metre: pixel (960 + 100x, 540 + 100z)
    // is the point (x, 0, z).
    static string Click(float x, float z) => $"mouse {960 + 100 * x} {540 + 100 * z} down";

    // Storey one: a bearing wall from (1, 0.5) to (3.5, 0.5) and pylons at (1, 2) and (3, 2), 2.8 m
    // up to the underside of a 4 x 3 m slab at 3 m, 200 mm thick. Storey two (when asked): pylons
    // at (1, 2) and (3.1, 2) from 3 m under a second slab at 6 m. All drawn with the program's tools.
    static void Model(bool twoStoreys)
    {
        Run("new Cam Camera", "set Cam.transform.position 0,10,0", "set Cam.transform.eulerAngles 90,0,0", "set Cam.orthographic true",
            "set Cam.orthographicSize 5.4");
        Run("open WallPlacer", "call HeightDropdown.AddOptions 0", "set WidthInput.text 200", "set HeightInput.text 2800", "set OffsetXInput.text 0",
            "set CountXInput.text 1", "set OffsetYInput.text 0", "set CountYInput.text 1", "set NumberInput.text 7", "set WallType.isOn true",
            "set WallOnOff.isOn true", Click(1, 0.5f), "frames 1", Click(3.5f, 0.5f), "frames 1", "set WallOnOff.isOn false", "frames 1",
            "set HeightDropdown.name WallLevels");
        Run("open ModelManager", "call ModelManager.CreateBeamWithRebar " + StringTable.pz() + "1 1 2 0 0.4 0.4 2.8 0.03 0 4 0.016 0.008 0.2 0",
            "call ModelManager.CreateBeamWithRebar " + StringTable.pz() + "2 3 2 0 0.4 0.4 2.8 0.03 0 4 0.016 0.008 0.2 0");
        Run("open PlaneHoleEditor", "call HeightDropdown.AddOptions 3000,6000", "set Hlevel.text 3000", "set hplit.text 200", "set hplit2.text 200");
        Slab();
        if (twoStoreys)
        {
            Run("call ModelManager.CreateBeamWithRebar " + StringTable.pz() + "3 1 2 3 0.4 0.4 2.8 0.03 0 4 0.016 0.008 0.2 0",
                "call ModelManager.CreateBeamWithRebar " + StringTable.pz() + "4 3.1 2 3 0.4 0.4 2.8 0.03 0 4 0.016 0.008 0.2 0",
                "set HeightDropdown.value 1", "set Hlevel.text 6000");
            Slab();
        }
    }

    static void Slab()
    {
        Run("set PlaneOnOff.isOn true");
        foreach (var (x, z) in new[] { (0, 0), (4, 0), (4, 3), (0, 3) }) Run(Click(x, z), "frames 1");
        Run("key Return down", "frames 2");
    }

    // The generator's panel as the scene sets it; with weights, the stand-in server's generated
    // workbooks are downloaded first (that first press starts the licence check, which the server
    // refuses).
    // Without download, the workbooks lie where an earlier session's download left them and are
    // loaded from there, so that this session's first licence check is still to come.
    WallRebarGenerator Generator(bool weights, bool download = true)
    {
        if (weights && !download)
        {
            StandIn.Program.Generate(ServerPath);
            Directory.CreateDirectory(Path.Combine(DataPath, "NueralNetwork"));
            foreach (var (file, url) in new[] { (StringTable.tz(), StringTable.ua()), (StringTable.ub(), StringTable.uc()), (StringTable.ud(), StringTable.ue()),
                (StringTable.uf(), StringTable.ug()), (StringTable.uh(), StringTable.ui()), (StringTable.uj(), StringTable.uk()) })
                File.Copy(Path.Combine(ServerPath, url), Path.Combine(DataPath, "NueralNetwork", file + ".xlsx"));
            Run("open NNDownloader", "set NNDownloader.progressBar.name WeightsBar", "call NNDownloader.LoadAndAssignTensor_weights1",
                "call NNDownloader.LoadAndAssignTensor_weights2", "call NNDownloader.LoadAndAssignTensor_weights3", "call NNDownloader.AssignTensorToTarget");
        }
        else if (weights)
        {
            StandIn.Program.Generate(ServerPath);
            Run("open NNDownloader", "set NNDownloader.progressBar.name WeightsBar", "call NNDownloader.DownLoadNN");
            var bar = GameObject.Find("WeightsBar").GetComponent<UnityEngine.UI.Image>();
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.ElapsedMilliseconds < 20000 && bar.color != Color.green; System.Threading.Thread.Sleep(10))
                Run("frames 1");
        }
        Run("new PlanePrefab MeshFilter MeshRenderer", "open WallRebarGenerator", "set WallRebarGenerator.FEMnetTextures PlanePrefab",
            "set Nvremen.text 150", "set Npost.text 300", "set CoverInput.text 30", "set wallZahitniy.text 25");
        foreach (var (dropdown, option) in new[] { ("Kvremen", "1.2"), ("Kpost", "1.1"), ("FEMsize", "250"), ("resCSM", "50"), ("DiamFona", "10"),
            ("ShagFon", "200"), ("Shirina", "1000"), ("ShagDop", "200"), ("TreshinaDiam", "12"), ("Kzapasa", "1.1"), ("BetonPlate", "25"),
            ("CrackGap", "0.3"), ("wallDminVert", "10"), ("wallDminHor", "8"), ("Diagramma", "0,1,2,3,4,5,6,7,8,9") })
            Run($"call {dropdown}.AddOptions {option}");
        var generator = UnityEngine.Object.FindObjectOfType<WallRebarGenerator>();
        generator.ProfileDropdown.AddOptions(new List<string> { "B25 (М350)" });
        generator.wallBetonKlassVert.AddOptions(new List<string> { StringTable.elt() });
        foreach (var toggle in new[] { generator.FoundationToggle, generator.BottomXToggle, generator.BottomYToggle, generator.AsVerhX, generator.AsVerhY })
            toggle.isOn = true;
        if (weights)
            Run("set WallRebarGenerator.progressBar WeightsBar", "set WallRebarGenerator.FNE target");
        return generator;
    }

    static string Record(string root, int child) => GameObject.Find(root).transform.GetChild(child).name;

    static List<string> Names(GameObject container) => container.transform.Cast<Transform>().Select(t => t.name).ToList();

    [Fact]
    public void StartCalculationAnalysesTheSlabGroupWithTheDownloadedWeights()
    {
        Model(false);
        var generator = Generator(true);
        Run("call WallRebarGenerator.StartCalculation", "wait 0.5");

        // 0.25 m samples under the slab, the tributary areas of the two pylons and the wall.
        Assert.Equal("192", generator.NumFEM.text);
        Assert.Equal(3, generator.CsmDiagram.GetComponentsInChildren<TextMeshPro>().Length);
        // Deflection, Mx and My from the predictors, then the four steel layers and the cracks, each
        // a plane 2 cm over the slab (the compute stand-in gives zeros for all of them).
        foreach (var diagram in new[] { generator.displasment, generator.MomentXDiagram, generator.MomentYDiagram })
            Assert.Contains("t_", Assert.Single(Names(diagram)));
        foreach (var diagram in new[] { generator.AxLowerDiagram, generator.Ayniz, generator.Axverh, generator.Ayverh, generator.Cracks })
            Assert.Equal(3.02f, diagram.transform.Cast<Transform>().Single(t => t.name == "0;0").position.y, 3);
        // The loads: the supports' records keep ';' with the load as field 13, the wall's as field 12.
        Assert.Equal(StringTable.pz() + "1;1000;2000;0;400;400;2800;30;0;4;16;8;200;-4.8", Record(StringTable.pz() + "1", 1));
        Assert.Equal("-4.5", Record(StringTable.pz() + "2", 1).Split(';')[13]);
        GameObject wall = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(StringTable.qb()));
        Assert.Equal("-9", wall.transform.GetChild(0).name.Split(';')[12]);
        // The background mesh of 10 mm bars every 200 mm, merged under the slab.
        GameObject slab = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(StringTable.pm()));
        Assert.StartsWith("0.01-", slab.transform.GetChild(1).name);
        Assert.True(generator.ClearButton.interactable);
        // The run's whole seconds.
        Assert.Matches("^[0-9]+$", generator.timer.text);
    }

    // StartGeneration runs only with the weights bar green and the licence gate open: at a fresh
    // start the gate holds its start value; once the server has refused, nothing runs.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void StartGenerationRunsOnlyWithTheWeightsLoadedAndTheGateOpen(bool green, bool refused)
    {
        Model(false);
        var generator = Generator(false);
        if (green) generator.progressBar.color = Color.green;
        if (refused)
        {
            LicenseGate.IsLicensed();
            Run("wait 1");
        }
        generator.SolveFon.SetActive(false);
        Run("call WallRebarGenerator.StartGeneration", "wait 0.5");

        bool runs = green && !refused;
        Assert.Equal(runs ? 2 : 0, generator.CsmDiagram.transform.childCount);
        Assert.Equal(runs, int.TryParse(generator.timer.text, out _));
        Assert.False(generator.SolveFon.activeSelf);
        // No weights on FNE: the predictors fail and say so.
        Assert.Equal(runs, log.Contains("Информация почему-то не досчиталась FEM 3"));
    }

    [Fact]
    public void RunSmartCityClearsTheLastResultsAndAnalysesEverySlab()
    {
        Model(true);
        var generator = Generator(true, download: false);
        new GameObject("old").transform.SetParent(generator.Ayverh.transform);
        generator.SolveFon.SetActive(false);
        Run("call WallRebarGenerator.RunSmartCity", "frames 1");
        Assert.True(generator.SolveFon.activeSelf);
        Run("wait 1");

        // One deflection plane and one steel plane over each slab; the old result is gone.
        Assert.Equal(new[] { 3020, 6020 }, generator.displasment.transform.Cast<Transform>().Select(t => Mathf.RoundToInt(t.position.y * 1000)).OrderBy(y => y));
        Assert.Equal(new[] { "0;0", "0;0" }, Names(generator.Ayverh));
        Assert.False(generator.SolveFon.activeSelf);
        Assert.True(generator.ClearButton.interactable);
        Assert.Equal("-7.6", Record(StringTable.pz() + "3", 1).Split(';')[13]);
    }

    [Fact]
    public void ApplyPilonResultsAddsTheLoadsOfTheSupportsAboveToEachStack()
    {
        Model(true);
        Generator(true);
        // A second analysis starts from its own supports only: the same loads again.
        foreach (int run in new[] { 1, 2 })
        {
            Run("call WallRebarGenerator.StartCalculation", "wait 1", "call WallRebarGenerator.ApplyPilonResults");

            // The storey-two pylons keep their own loads; each one below takes in the one over it
            // (3.1 m lies within the 0.4 m tolerance of 3 m).
            Assert.Equal(new[] { "-12.4", "-11.4", "-7.6", "-6.9" }, new[] { 1, 2, 3, 4 }.Select(i => Record(StringTable.pz() + i, 1).Split(';')[13]));
        }
    }

    // The quantities of the analysed storey, each bar 3.14 d² / 4 × length × 7.85 t/m³: the slab's
    // background mesh (251.78 m of 10: 0.155 t) and zone bars merged beside it (2 x 3 m of 12: 0.005 t)
    // in 4 x 3 x 0.2 m; the wall's cage (83.2 m of 10: 0.051 t, 75 m of 8: 0.030 t) in 2.5 x 2.8 x 0.2 m;
    // each pylon's 2 x 4 bars of 16 over 2.8 m (0.035 t) in 0.4 x 0.4 x 2.8 m. Kilograms a cubic metre.
    [Fact]
    public void QuantitiesCountTheSteelOfTheSlabTheWallAndThePylons()
    {
        Model(false);
        Generator(false);
        foreach (int z in new[] { 1, 2 })
        {
            GameObject bar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            bar.name = "bar" + z;
            bar.transform.position = new Vector3(2, 2.85f, z);
            bar.transform.localScale = new Vector3(3, 0.012f, 0.012f);
        }
        GameObject slab = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(StringTable.pm()));
        Run("call WallRebarGenerator.StartCalculation", "wait 0.5", "open RebarMerger", "call RebarMerger.MergeRebarMeshes bar1,bar2 0,0,0 " + slab.name,
            "call WallRebarGenerator.RebuildWallRebar", "frames 1", "open RebarCalculator", "set ProcentArm.text 0", "set CoastBetona.text 8000",
            "set CoastArm.text 90000", "set CoastRabot.text 5000", "call RebarCalculator.CalculateModel");

        Assert.Equal(new[] { "66.7", "57.9", "78.1" }, new[] { "RashodArmPlates", "RashodArmWall", "RashodArmPylons" }.Select(f => GameObject.Find(f).GetComponent<TMP_InputField>().text));
    }

    // Field 12 of the wall's record is its load (kN): a small one is carried by the concrete and
    // takes the minimum bars, a large one sizes the vertical bars.
    [Theory]
    [InlineData("-9", 10, "0.01-83.2/0.008-75.00003")]
    [InlineData("-942.5", 16, "0.016-89.44/0.008-75.00003")]
    public void RebuildWallRebarMergesTheBarsOfEachWallUnderIt(string load, int diameter, string name)
    {
        Model(false);
        var generator = Generator(false);
        generator.wallArmOptim.isOn = true;
        GameObject wall = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(StringTable.qb()));
        List<string> record = wall.transform.GetChild(0).name.Split(';').ToList();
        record[12] = load;
        wall.transform.GetChild(0).name = string.Join(";", record);

        Run("call WallRebarGenerator.RebuildWallRebar", "frames 1");
        Transform merged = wall.transform.GetChild(1);
        Assert.Equal(name, merged.name);
        Assert.Equal(18, merged.gameObject.layer);
        // 13 vertical bars a face (12 every 0.2 m and the closing one) and 15 horizontal ones, cubes
        // of 24 vertices, coloured by diameter.
        Mesh mesh = merged.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal((13 + 15) * 2 * 24, mesh.vertexCount);
        Assert.Equal(generator.GetBarColor(diameter), mesh.colors[0]);
        Assert.Equal(2, wall.transform.childCount);

        // The other cage: the bars are built from the wall's bounds and merged by the WallMerger.
        Run("call WallRebarGenerator.FindObjectsAndReinforce", "frames 1");
        Assert.Equal(3, wall.transform.childCount);
        Assert.Equal((13 + 15) * 2 * 24, wall.transform.GetChild(2).GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal(new[] { StringTable.grg(), string.Format(StringTable.grh(), 2), "Warning: " + StringTable.grt(), StringTable.gri() }, log.Skip(log.IndexOf(StringTable.grg())));
    }

    // Cylinder bars (wallArmOptim off) of the wall drawn toward +x, before the merge: each lies
    // inside the wall in plan, the vertical ones from its foot up through its top, the
    // horizontal ones along its whole length.
    [Fact]
    public void FindObjectsAndReinforceLaysCylinderBarsAcrossTheWholeWall()
    {
        Model(false);
        Generator(false);
        GameObject wall = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(StringTable.qb()));
        Run("call WallRebarGenerator.FindObjectsAndReinforce");

        var bars = wall.transform.Cast<Transform>().Where(t => t.name == "Cylinder").Select(t => t.GetComponent<MeshRenderer>().bounds).ToList();
        Assert.NotEmpty(bars);
        Assert.All(bars, b => Assert.True(b.min.x > 0.99f && b.max.x < 3.51f && b.min.z > 0.39f && b.max.z < 0.61f));
        var vertical = bars.Where(b => b.size.y > 1).ToList();
        Assert.All(vertical, b => Assert.True(b.min.y > -0.01f && b.min.y < 0.05f && b.max.y > 2.8f));
        Assert.All(bars.Except(vertical), b => Assert.True(b.min.x < 1.05f && b.max.x > 3.45f));
        Assert.NotEmpty(vertical);
        Assert.NotEqual(bars.Count, vertical.Count);
    }

    // Both switches show the one diagram of the value (0 hides all); a value out of range leaves
    // them as they were.
    [Theory]
    [InlineData(nameof(WallRebarGenerator.ShowSelectedDiagram), 5, "AxLowerDiagram")]
    [InlineData(nameof(WallRebarGenerator.PereklychenieIpyr), 9, "Cracks")]
    [InlineData(nameof(WallRebarGenerator.ShowSelectedDiagram), 0, null)]
    [InlineData(nameof(WallRebarGenerator.PereklychenieIpyr), 1, "displasment")]
    public void DiagramSwitchesShowTheSelectedDiagram(string method, int value, string shown)
    {
        var generator = Generator(false);
        Run($"set Diagramma.value {value}", $"call WallRebarGenerator.{method}");
        var diagrams = new[] { generator.displasment, generator.MomentXDiagram, generator.MomentYDiagram, generator.CsmDiagram, generator.AxLowerDiagram,
            generator.Ayniz, generator.Axverh, generator.Ayverh, generator.Cracks };
        Assert.Equal(shown == null ? new string[0] : new[] { shown }, diagrams.Where(d => d.activeSelf).Select(d => d.name));

        generator.Diagramma.AddOptions(new List<string> { "10" });
        Run("set Diagramma.value 10", $"call WallRebarGenerator.{method}");
        Assert.Equal(shown == null ? new string[0] : new[] { shown }, diagrams.Where(d => d.activeSelf).Select(d => d.name));
    }

    [Theory]
    [InlineData(nameof(WallRebarGenerator.ClearSnartCity))]
    [InlineData(nameof(WallRebarGenerator.ClearScene2))]
    public void ClearsEmptyTheDiagramsAndTheLoadLists(string method)
    {
        Model(false);
        var generator = Generator(true);
        Run("call WallRebarGenerator.StartCalculation", "wait 0.5");
        Assert.Equal(2, generator.ListAllPilons.Count);

        Run($"call WallRebarGenerator.{method}", "frames 1");
        foreach (var diagram in new[] { generator.displasment, generator.CsmDiagram, generator.AxLowerDiagram, generator.Cracks })
            Assert.Equal(0, diagram.transform.childCount);
        Assert.Empty(generator.ListAllPilons);
        Assert.Empty(generator.ListAllWalls);
        Assert.False(generator.ClearButton.interactable);
    }

    // Cube bars (wallArmOptim on) run, as the cylinder ones do, from the wall's foot up through its
    // top and on by the anchorage (48 diameters of 10 mm).
    [Fact]
    public void RebuildWallRebarRunsTheCubeBarsFromTheWallsFoot()
    {
        Model(false);
        var generator = Generator(false);
        generator.wallArmOptim.isOn = true;
        GameObject wall = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(StringTable.qb()));
        Run("call WallRebarGenerator.RebuildWallRebar", "frames 1");

        Bounds b = wall.transform.GetChild(1).GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.Equal(0f, b.min.y, 3);
        Assert.Equal(2.8f + 0.48f, b.max.y, 3);
    }
}
