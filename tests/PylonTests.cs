using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class PylonTests : Scene
{
    // A camera looking straight down onto y = 0, 100 pixels a metre: pixel (960 + 100x, 540 + 100z)
    // is the point (x, 0, z). The pylon form: 300 x 1200 x 2800 mm, 5 bars of 16 a face, N 1000 t.
    static void OpenForm()
    {
        Run("new Cam Camera", "set Cam.transform.position 0,10,0", "set Cam.transform.eulerAngles 90,0,0",
            "set Cam.orthographic true", "set Cam.orthographicSize 5.4",
            "open ModelManager", "open PylonBuilder", "call diameterDropdown.AddOptions 12",
            "call ArmKlass.AddOptions ejj,ejk", "set ArmKlass.value 1", "call BetonKlass.AddOptions eme,emf,emg,emh",
            "set BetonKlass.value 3", "call BetonKlassProdav.AddOptions elq,elr,els,elt", "set BetonKlassProdav.value 3",
            "call KarkasiProdav.AddOptions 0",
            "set ZcoordPilon.text 0", "set widthPilon.text 300", "set lengthPilon.text 1200", "set hightPilon.text 2800",
            "set thiknesPilon.text 30", "set angleOfRotation.text 0", "set numRebarX.text 5", "set DiamRebarX.text 16",
            "set DiamRebarTrans1.text 8", "set StepTransRein1.text 200", "set AxialForceInput.text 1000",
            "set bendingMoment.text 5", "set Excentrisitet.text 20", "set MinProcArm.text 0.1", "set NumLevel.text 10",
            "set PlateH.text 200", "set ArmOnOff.isOn true");
    }

    // Builds a pylon at the ground point (x, z) as the build button does, at the cursor.
    static GameObject Build(float x, float z)
    {
        Run($"mouse {960 + 100 * x} {540 + 100 * z}", "frames 1", "call PylonBuilder.GreatePylonRebar");
        string name = GameObject.Find("namePylon").GetComponent<TextMeshProUGUI>().text;
        return Pylons().Single(p => p.name == name);
    }

    static List<GameObject> Pylons() =>
        Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith("pz") && !g.name.Contains(";")).OrderBy(g => g.transform.position.x).ToList();

    static string[] Record(GameObject pylon) => pylon.transform.GetChild(1).name.Split(';');

    static string Text(string field) => GameObject.Find(field).GetComponent<TMP_InputField>().text;

    [Fact]
    public void BuildMergesBlockBarsAndStirrupsUnderARootWithItsRecord()
    {
        OpenForm();
        GameObject pylon = Build(1, 2);
        Run("frames 1");

        Assert.Equal(GameObject.Find("namePylon").GetComponent<TextMeshProUGUI>().text, pylon.name);
        Assert.True(pylon.name.Length < 34);
        Assert.Equal(LayerMask.GetMask(BarKeys.StringTable.dxk()), 1 << pylon.layer);
        Assert.Equal(new[] { pylon.name, "1000", "2000", "0", "300", "1200", "2800", "30", "0", "5", "16", "8", "200", "1000" }, Record(pylon));
        // The collider takes the merged bounds: the block, the stirrups 4 mm outside the cover.
        BoxCollider box = pylon.GetComponent<BoxCollider>();
        Assert.Equal(2.8f, box.size.y, 3);
        Assert.Equal(1.4f, box.center.y, 3);
        Assert.Equal(0.3f, box.size.x, 3);
        // Block, 4 corner bars, 2 x 3 face bars and a ring of 4 legs every 200 mm and at the top, in one mesh;
        // the temporary primitives are gone.
        Mesh mesh = pylon.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        Assert.True(mesh.vertexCount > 24 + 12 * 40);
        Assert.Single(Object.FindObjectsOfType<MeshFilter>());
    }

    // 5 bars a face on two faces: the corner bars and 3 between them, none drawn twice.
    [Fact]
    public void BuildDrawsEachBarOfAFaceOnce()
    {
        OpenForm();
        GameObject pylon = Build(0, 0);

        Color[] colors = pylon.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.colors;
        int bar = GameObject.CreatePrimitive(PrimitiveType.Cylinder).GetComponent<MeshFilter>().sharedMesh.vertexCount;
        Assert.Equal(2 * 5 * bar, colors.Count(c => c == new Color(0.8f, 0.2f, 0.1f)));
    }

    [Fact]
    public void ClickLoadsThePylonsRecordIntoTheForm()
    {
        OpenForm();
        GameObject first = Build(0, 0);
        Build(3, 0);
        Run("set widthPilon.text 999", "set AxialForceInput.text 1", "mouse 960 540 down", "frames 1");

        Assert.Equal(first.name, GameObject.Find("namePylon").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("300", Text("widthPilon"));
        Assert.Equal("1000", Text("AxialForceInput"));
    }

    [Theory]
    [InlineData("ModifiPilon")]
    [InlineData("RecalculateFromMinArm")]
    public void OptimiseOneWritesTheSectionBackShowsItAndRebuildsThePylon(string handler)
    {
        OpenForm();
        // The message panel ShowMessage writes into.
        var panel = GameObject.Find("InfoPanel").transform;
        var canvas = new GameObject("Canvas").transform; canvas.parent = panel;
        var name = new GameObject("Name Panel").transform; name.parent = canvas;
        var inner = new GameObject("Panel").transform; inner.parent = name;
        var text = new GameObject("Text (TMP) name").AddComponent<TextMeshProUGUI>(); text.transform.parent = inner;
        Build(0, 0);
        Run("call PylonBuilder." + handler, "frames 1");

        GameObject pylon = Pylons().Single();
        string[] record = Record(pylon);
        // The length stays; the depth is one of the 50 mm steps from 200 to 3000.
        Assert.Equal("1200", record[5]);
        int depth = int.Parse(record[4]);
        Assert.InRange(depth, 200, 3000);
        Assert.Equal(0, depth % 50);
        Assert.Equal(Text("widthPilon"), record[4]);
        Assert.Equal(Text("numRebarX"), record[9]);
        Assert.StartsWith("eoz", text.text);
    }

    // The same 300 x 1200 pylon at N 1500 t optimised in B40, then in B45 (classes 6 and 7 of the
    // series): the stronger concrete needs a shallower section.
    [Fact]
    public void OptimiseOneNeedsAShallowerSectionInAStrongerClass()
    {
        OpenForm();
        Run("call BetonKlassProdav.AddOptions elu,elv,elw", "set AxialForceInput.text 1500");
        var depths = new List<int>();
        foreach (int concrete in new[] { 5, 6 })
        {
            Run($"set BetonKlassProdav.value {concrete}", "set widthPilon.text 300", "set lengthPilon.text 1200");
            Build(concrete, 0);
            Run("call PylonBuilder.ModifiPilon", "frames 1");
            depths.Add(int.Parse(Text("widthPilon")));
        }
        Assert.True(depths[1] < depths[0], string.Join(" ", depths));
    }

    [Theory]
    [InlineData(false, "1000")]
    [InlineData(true, "280")]
    public void OptimiseAllSolvesTheLowestAndGivesTheUpperTheSectionBelow(bool betonOptim, string force)
    {
        OpenForm();
        Run($"set AxialForceInput.text {force}");
        Build(0, 0);
        Run("set ZcoordPilon.text 2800");
        Build(0, 0);
        Run($"set BetonOptimOnOff.isOn {betonOptim}", "call PylonBuilder.StartSolve", "frames 30");

        List<GameObject> pylons = Pylons().OrderBy(p => p.transform.position.y).ToList();
        Assert.Equal(2, pylons.Count);
        string[] lower = Record(pylons[0]), upper = Record(pylons[1]);
        Assert.Equal("2800", upper[3]);
        Assert.Equal("1200", lower[5]);
        // With concrete optimisation the section is kept and only the bars change.
        if (betonOptim) Assert.Equal("300", lower[4]);
        Assert.Equal(lower[4], upper[4]);
        Assert.Equal(lower[5], upper[5]);
        Assert.False(Object.FindObjectOfType<PylonBuilder>().SolverFon.activeSelf);
    }

    [Fact]
    public void OptimiseAllWithNoPylonHidesTheSolverBackground()
    {
        OpenForm();
        Run("call PylonBuilder.StartSolve", "frames 5");

        Assert.False(Object.FindObjectOfType<PylonBuilder>().SolverFon.activeSelf);
    }

    [Fact]
    public void OptimiseAllPaintsAPylonThatFailsAndTheOneAboveIt()
    {
        OpenForm();
        Build(0, 0);
        Run("set ZcoordPilon.text 2800");
        Build(0, 0);
        Run("set MinProcArm.text x", "call PylonBuilder.StartOptimizeRoutine", "frames 10");

        Material noOptimal = Object.FindObjectOfType<PylonBuilder>().NoOptimalMat;
        Assert.All(Pylons(), p => Assert.Same(noOptimal, p.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial));
    }

    // The 300 x 1200 pylon at N 280 t, 14 m high: pi^2 EI / H^2 gives a critical load of 54 t (bars
    // of 12) to 84 t (bars of 40), so no bars make the kept section stand and it is painted as failing.
    [Fact]
    public void OptimiseAllPaintsAPylonThatBucklesUnderItsLoad()
    {
        OpenForm();
        Run("set hightPilon.text 14000", "set AxialForceInput.text 280");
        GameObject pylon = Build(0, 0);
        Run("set BetonOptimOnOff.isOn true", "call PylonBuilder.StartSolve", "frames 30");

        Assert.Same(Object.FindObjectOfType<PylonBuilder>().NoOptimalMat, pylon.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void GridCopyRenamesEachCopyWithItsPositionAndClearRemovesThem()
    {
        OpenForm();
        GameObject pylon = Build(0, 0);
        Object.FindObjectOfType<SelectionManager>().AddToSelection(pylon);
        Run("set stepX.text 2000", "set numX.text 3", "set stepZ.text 1000", "set CountZInput.text 2", "set stepY.text 3000", "set numY.text 1",
            "call PylonBuilder.arrayObgect", "frames 1");

        List<GameObject> pylons = Pylons();
        Assert.Equal(6, pylons.Count);
        Assert.Equal(new[] { "0;0", "0;1000", "2000;0", "2000;1000", "4000;0", "4000;1000" },
            pylons.Select(p => Record(p)[1] + ";" + Record(p)[2]).OrderBy(s => s));
        Assert.All(pylons, p => Assert.Equal(p.name, Record(p)[0]));

        Run("set ClearButton.interactable false", "call PylonBuilder.ClearScene", "frames 1");
        Assert.Empty(Pylons());
    }

    [Fact]
    public void QuantitiesAndCostSumTheSlabAndThePylons()
    {
        OpenForm();
        Slab();
        Build(0, 0);
        Run("open RebarCalculator", "set ProcentArm.text 10", "set CoastBetona.text 8000", "set CoastArm.text 90000", "set CoastRabot.text 5000",
            "call RebarCalculator.CalculateModel");

        // 8 x 4 x 0.2 m of slab; 0.3 x 1.2 x 2.8 m of pylon with 2 x 5 bars of 16 over 2.8 m.
        Assert.Equal("6.4", Text("VbetonaPlit"));
        Assert.Equal("32", Text("Sbuilding"));
        Assert.Equal("1", Text("VbetonaPylons"));
        Assert.Equal(System.Math.Round(3.14f * 0.016f * 0.016f / 4 * 28f * 7.85f, 3).ToString(), Text("OsnovPylonArm16"));
    }

    [Theory]
    [InlineData("2800", 1)]
    [InlineData("2500", 0)]
    public void SlabSupportsArePylonsReachingItsUnderside(string height, int supports)
    {
        OpenForm();
        Slab();
        Run($"set hightPilon.text {height}");
        Build(1, 1);
        // Outside the outline.
        Run("set hightPilon.text 2800");
        Build(-3, 1);

        Run("open SlabGrouper");
        List<List<GameObject>> groups = Object.FindObjectOfType<SlabGrouper>().GroupSlabs(10f);
        Assert.Single(groups);
        Assert.StartsWith("pm", groups[0][0].name);
        Assert.Equal(supports, groups[0].Count - 1);
    }

    // An 8 x 4 m slab at level 3000, 200 thick, with its record.
    static void Slab()
    {
        Run("new p1", "set p1.transform.position -2,3,-2", "new p2", "set p2.transform.position 6,3,-2",
            "new p3", "set p3.transform.position 6,3,2", "new p4", "set p4.transform.position -2,3,2",
            "call ModelManager.CreateFloorPolygonFromObjects p1,p2,p3,p4 0.2 pm__________77",
            "new pm__________77;3000;200;-2000;-2000;6000;-2000;6000;2000;-2000;2000;",
            "set pm__________77;3000;200;-2000;-2000;6000;-2000;6000;2000;-2000;2000;.transform.parent pm__________77");
    }
}
