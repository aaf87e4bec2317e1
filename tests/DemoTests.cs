using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BarKeys;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DemoTests : Scene, IDisposable
{
    // The slow-motion demos change the engine's time scale, which outlives the scene.
    void IDisposable.Dispose()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        Dispose();
    }

    static GameObject[] Named(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToArray();

    // A camera looking straight down onto y = 0, 100 pixels a metre, the screen's centre at the origin.
    static void TopCamera() =>
        Run("new Cam Camera", "set Cam.transform.position 0,10,0", "set Cam.transform.eulerAngles 90,0,0",
            "set Cam.orthographic true", "set Cam.orthographicSize 5.4");

    // The city demo's scene: a camera over the model, the modelling tools, the selection (first,
    // so that it is the one the pylon form and the demo find), the pylon form and the quantities.
    void OpenCity(params List<string>[] parts)
    {
        Run("open LanguageSelector", "new Cam Camera", "set Cam.transform.position 0,40,0", "set Cam.transform.eulerAngles 90,0,0",
            "open ModelManager", "open SelectionManager", "set SelectionManager.selectionLayersMainGeom.value 18433",
            "open PylonBuilder", "call diameterDropdown.AddOptions 12", "call ArmKlass.AddOptions ejj,ejk", "set ArmKlass.value 1",
            "call BetonKlass.AddOptions eme,emf,emg,emh", "set BetonKlass.value 3", "call BetonKlassProdav.AddOptions elq,elr,els,elt",
            "set BetonKlassProdav.value 3", "call KarkasiProdav.AddOptions 0", "set MinProcArm.text 0.1", "set NumLevel.text 10",
            "set PlateH.text 200", "set bendingMoment.text 5", "set Excentrisitet.text 20", "open RebarCalculator", "set ProcentArm.text 10", "set CoastBetona.text 8000",
            "set CoastArm.text 90000", "set CoastRabot.text 5000");
        // A save as the pylon generator writes it: slabs, walls, pylons, architectural walls.
        string saves = Path.Combine(DataPath, "MyDir", "Saves");
        Directory.CreateDirectory(saves);
        UnityEngine.Object.FindObjectOfType<ModelManager>().WriteSerializedFileNamed(saves, "model1", parts.ToList());
        Run("new PlanePrefab MeshFilter MeshRenderer", "open WallRebarGenerator", "set WallRebarGenerator.FEMnetTextures PlanePrefab",
            "set Nvremen.text 150", "set Npost.text 300", "set CoverInput.text 30", "set wallZahitniy.text 25");
        foreach (var (dropdown, option) in new[] { ("Kvremen", "1.2"), ("Kpost", "1.1"), ("FEMsize", "250"), ("resCSM", "50"), ("DiamFona", "10"),
            ("ShagFon", "200"), ("Shirina", "1000"), ("ShagDop", "200"), ("TreshinaDiam", "12"), ("Kzapasa", "1.1"), ("BetonPlate", "25"),
            ("CrackGap", "0.3"), ("ProfileDropdown", "B25"), ("wallBetonKlassVert", StringTable.elt()) })
            Run($"call {dropdown}.AddOptions {option}");
        Run("open CityBuilder", "call CityBuilder.StartAI", "frames 1");
    }

    const string Slab = "pm__________A;3000;200;0;0;8000;0;8000;6000;0;6000;", Wall = "qb__________B;0;200;3000;0;0;8000;0",
        Pylon = "pz__________C;4000;3000;0;400;400;3000;30;0;8;16;8;200;100", ArchWall = "dzq_________D;0;100;3000;0;6000;8000;6000";

    static List<string> L(params string[] records) => records.ToList();

    // The smart-city run takes the slab groups after its first tenth of a second, once the pylon
    // optimisation started a frame after it has rebuilt the pylon: the slab, its wall and the
    // rebuilt pylon (both up to the slab's underside) are analysed.
    [Fact]
    public void CitySmartRunAnalysesTheSlabWithThePylonTheOptimisationRebuilt()
    {
        OpenCity(L(Slab), L("qb__________B;0;200;2800;1000;1000;7000;1000"), L(Pylon.Replace(";3000;30;", ";2800;30;")), L());
        Run("wait 2.5");

        var generator = UnityEngine.Object.FindObjectOfType<WallRebarGenerator>();
        Assert.Empty(Named("pz__________C"));
        Assert.Equal(2, generator.CsmDiagram.transform.childCount);
        Assert.False(generator.SolveFon.activeSelf);
    }

    [Fact]
    public void CityDemoBuildsASavedModelThroughTheModellingTools()
    {
        OpenCity(L(Slab), L(Wall), L(Pylon), L(ArchWall));

        // The slab: the 8 x 6 m outline at 3 m, 0.2 m thick downwards, its record as a child.
        GameObject slab = Named("pm__________A").Single();
        Bounds b = slab.GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.True(Vector3.Distance(new Vector3(0f, 2.8f, 0f), b.min) < 1e-4f && Vector3.Distance(new Vector3(8f, 3f, 6f), b.max) < 1e-4f);
        Assert.Equal(Slab, slab.transform.GetChild(0).name);
        // The walls along their ends, 3 m high, with their own materials.
        GameObject wall = Named("qb__________B").Single(), arch = Named("dzq_________D").Single();
        var factory = UnityEngine.Object.FindObjectOfType<ModelManager>();
        Assert.Equal(new Vector3(4f, 1.5f, 0f), wall.transform.position);
        Assert.Equal(new Vector3(8f, 3f, 0.2f), wall.transform.localScale);
        Assert.Same(factory.WallMat, wall.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(new Vector3(4f, 1.5f, 6f), arch.transform.position);
        Assert.Same(factory.WallArchMat, arch.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(ArchWall, arch.transform.GetChild(0).name);

        // A second later (before the smart-city run at 2 s) the pylons, and the model's name on its label.
        Run("wait 1.5");
        GameObject pylon = Named("pz__________C").Single();
        Assert.Equal(new Vector3(4f, 0f, 3f), pylon.transform.position);
        Assert.Equal(Pylon, pylon.transform.GetChild(1).name);
        Assert.Equal("model1", factory.NameModel.GetComponent<TextMeshProUGUI>().text);
    }

    // The demo's selection box over the screen takes a saved pylon by its root (the merged bars on
    // the root's layer), so that destroying the selection leaves nothing of it for the next pass.
    [Fact]
    public void CitySelectionBoxDestroysAWholeSavedPylon()
    {
        Run("new Cam Camera", "set Cam.transform.position 0,40,0", "set Cam.transform.eulerAngles 90,0,0", "open ModelManager",
            "open SelectionManager", "set SelectionManager.selectionLayersMainGeom.value 18433",
            "call ModelManager.CreateBeamWithRebar pz__________C 4 3 0 0.4 0.4 2.8 0.03 0 8 0.016 0.008 0.2 100",
            "frames 1", "call SelectionManager.SelectInRect 0,0 5120,1440", "call SelectionManager.DestroySelectedDeep", "frames 1");

        Assert.Empty(Named("pz__________C"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void CityDemoSkipsTheRestOfAGroupAfterABadRecord(int group)
    {
        // A record cut short, then a good one of the same group.
        var parts = new[] { L(Slab), L(Wall), L(Pylon), L(ArchWall) };
        string good = parts[group][0];
        parts[group] = L(good.Substring(0, good.LastIndexOf(';')), good.Replace("B;", "E;").Replace("C;", "F;"));
        OpenCity(parts);
        Run("wait 1.5");

        Assert.Single(Named("pm__________A"));
        Assert.Single(Named("dzq_________D"));
        Assert.Equal(group == 1 ? 0 : 1, Named("qb__________B").Length + Named("qb__________E").Length);
        Assert.Equal(group == 2 ? 0 : 1, Named("pz__________C").Length + Named("pz__________F").Length);
        // The model's name is set in the pylons' group.
        Assert.Equal(group == 2 ? "" : "model1", UnityEngine.Object.FindObjectOfType<ModelManager>().NameModel.GetComponent<TextMeshProUGUI>().text);
    }

    [Theory]
    [InlineData("ClipWall", true)]
    [InlineData("Wall", false)]
    public void ProjectileShattersOnlyClipTargetsIntoTimedCubesAndRestartsTheSlowMotion(string target, bool shatters)
    {
        // The slow motion ramps in after 2 s over 3 s (real time) to 0.3.
        Run("open FpsModeController", "wait 6");
        Assert.Equal(0.3f, Time.timeScale, 4);
        Assert.Equal(0.006f, Time.fixedDeltaTime, 4);

        // A 1 x 0.5 x 0.25 m wall, cut into 0.25 m cubes on the CPU (no compute shader).
        var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        wall.name = target;
        wall.transform.position = new Vector3(0f, 1f, 5f);
        wall.transform.localScale = new Vector3(1f, 0.5f, 0.25f);
        Run("new particleCube Rigidbody BoxCollider DelayedDestroyer", "set particleCube.transform.position 0,-100,0",
            "new Bullet Rigidbody BoxCollider ImpactCube", "set Bullet.ImpactCube.subdivideShader null",
            "set Bullet.ImpactCube.particleCubePrefab particleCube", "set Bullet.ImpactCube.cubeSize 0.25",
            "collide Bullet ClipWall 0,1,4.875".Replace("ClipWall", target), "frames 1");

        Assert.Empty(Named("Bullet"));
        GameObject[] cubes = Named("particleCube(Clone)");
        if (!shatters)
        {
            Assert.True(wall);
            Assert.Empty(cubes);
            Assert.Equal(0.3f, Time.timeScale, 4);
            return;
        }
        Assert.False(wall);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 4);
        // 4 x 2 x 1 cubes, each pushed from the hit point at 5 m/s.
        Vector3 hit = new Vector3(0f, 1f, 4.875f);
        var expected = from x in new[] { -0.375f, -0.125f, 0.125f, 0.375f } from y in new[] { 0.875f, 1.125f } select new Vector3(x, y, 5f);
        Assert.Equal(expected.OrderBy(p => p.x).ThenBy(p => p.y), cubes.Select(c => c.transform.position).OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.All(cubes, c => Assert.True(Vector3.Distance((c.transform.position - hit).normalized * 5f, c.GetComponent<Rigidbody>().linearVelocity) < 1e-4f));
        // Each lives 5 +/- 1 s.
        Run("wait 3.9");
        Assert.Equal(8, Named("particleCube(Clone)").Length);
        Run("wait 2.2");
        Assert.Empty(Named("particleCube(Clone)"));
    }

    [Fact]
    public void FallingBoxBreaksOnceIntoSubdivisionsCubedFragmentsUnderAFadingFlash()
    {
        Run("new Ground BoxCollider", "set Ground.transform.localScale 20,0.1,20",
            "new bigBox BoxShatter BoxCollider", "set bigBox.transform.position 0,-100,0",
            "open BoxSpawner", "set BoxSpawner.bigBoxPrefab bigBox", "wait 1.05");
        GameObject box = Named("bigBox(Clone)").Single();
        Assert.Equal(10f, box.transform.position.y);
        // Two contacts in one frame: the box breaks once.
        Run("collide bigBox(Clone) Ground", "collide bigBox(Clone) Ground", "frames 1");
        Assert.False(box);
        GameObject[] fragments = Named("subBoxPrefab(Clone)");
        Assert.Equal(125, fragments.Length);
        Assert.All(fragments, f => Assert.Equal(CollisionDetectionMode.ContinuousDynamic, f.GetComponent<Rigidbody>().collisionDetectionMode));
        Light flash = UnityEngine.Object.FindObjectsOfType<FlashFader>().Single().GetComponent<Light>();
        Assert.InRange(flash.intensity, 7.9f, 8f);

        // A 2 s fade; the fragments live 5 s.
        Run("wait 1");
        Assert.InRange(flash.intensity, 3.7f, 4.1f);
        Run("wait 1.5");
        Assert.False(flash);
        Run("wait 3");
        Assert.Empty(Named("subBoxPrefab(Clone)"));
    }

    [Fact]
    public void CubeRingWindsItsCubesIntoAHelix()
    {
        Run("new cubePrefab BoxCollider", "open CubeRing", "wait 1");
        Transform ring = UnityEngine.Object.FindObjectOfType<CubeRing>().transform;
        Assert.Equal(100, ring.childCount);
        // 0.1 m a step (every 0.05 s) straight towards its place on one turn of radius 10, rising 20 m.
        Vector3 moved = ring.GetChild(25).position;
        Assert.InRange(moved.magnitude, 1.4f, 2.2f);
        Assert.True(Mathf.Abs(moved.magnitude * 10f - Mathf.Round(moved.magnitude * 10f)) < 1e-3f);
        Assert.True(Vector3.Angle(moved, new Vector3(0f, 5f, 10f)) < 0.01f);
        Run("wait 19");
        foreach (int i in new[] { 0, 25, 50, 99 })
        {
            float a = i * 2f * Mathf.PI / 100f;
            Assert.True(Vector3.Distance(new Vector3(10f * Mathf.Cos(a), 0.2f * i, 10f * Mathf.Sin(a)), ring.GetChild(i).position) < 1e-3f);
        }
    }

    [Theory]
    [InlineData(2500, new[] { 1023, 1023, 454 })]
    [InlineData(1023, new[] { 1023, 0 })]
    public void TornadoBatchesItsInstancesByTheDrawCallLimitAndSwirlsThem(int count, int[] batches)
    {
        Run("new Tornado", "call Tornado.SetActive false", "add Tornado TornadoInstancer",
            $"set Tornado.TornadoInstancer.instance {count}", "set Tornado.TornadoInstancer.radiusOfTornadoBase 1",
            "set Tornado.TornadoInstancer.radiusOfTornadoTop 6", "set Tornado.TornadoInstancer.heightOfTornado 20",
            "set Tornado.TornadoInstancer.tornadoSpeed 1", "set Tornado.TornadoInstancer.positionChangeSpeed 2",
            "call Tornado.SetActive true", "frames 1");
        var block = (List<List<InstanceTransform>>)typeof(TornadoInstancer).GetField("block", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(UnityEngine.Object.FindObjectOfType<TornadoInstancer>());
        Assert.Equal(batches, block.Select(b => b.Count));
        InstanceTransform last = block.SelectMany(b => b).Last();
        Vector3 start = last.Position;
        Run("frames 60");
        Assert.NotEqual(start, last.Position);
    }

    [Fact]
    public void WebcamPhotoIsSavedBesideTheScreenshotsAndLaidOnThePlane()
    {
        Run("open WebCamController", "frames 1", "call WebCamController.CaptureAndApplyPhoto");
        var cam = UnityEngine.Object.FindObjectOfType<WebCamController>();
        Assert.Equal(16f / 9f, cam.fit.aspectRatio, 4);
        // The folder the screenshots go into; the name is the time in the table's format.
        string photo = DataPath + StringTable.brn() + DateTime.Now.ToString(StringTable.nj()) + StringTable.nk();
        byte[] png = File.ReadAllBytes(photo);
        Assert.Equal(new[] { 1920, 1080 }, new[] { png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23] });
        Assert.Equal(1920, cam.texture.GetComponent<MeshRenderer>().material.mainTexture.width);
        Assert.True(Vector3.Distance(new Vector3(12.7f, 0.4f, 12.7f * 1080f / 1920f), cam.gameObj.transform.localScale) < 1e-4f);
    }

    [Fact]
    public void ImageLoaderShowsTheSourceFileOfItsKey()
    {
        // A 3 x 2 PNG named as source A's key, in the program's folder.
        var tex = new Texture2D(3, 2);
        File.WriteAllBytes(Path.Combine(DataPath, StringTable.b()), tex.EncodeToPNG());
        Run("open ImageLoader", "call ImageLoader.LoadFromSourceA", "frames 30");
        Texture shown = UnityEngine.Object.FindObjectOfType<ImageLoader>().rawImage.texture;
        Assert.Equal(new[] { 3, 2 }, new[] { shown.width, shown.height });
    }

    [Theory]
    [InlineData("0;95", 1f, true, true)]
    [InlineData("SCM_ZonesVoronoi_Layer", 1f, true, false)]
    [InlineData("0;95", 0.5f, true, false)]
    [InlineData("0;95", 1f, false, false)]
    public void TexturePickerReadsTheScaleOnlyFromOpaqueRangeNamedSurfacesWithItsPanelShown(string name, float alpha, bool panel, bool reads)
    {
        TopCamera();
        // A quad over the origin, facing the camera, in one band colour (index 7 of 20).
        var quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        quad.name = name;
        quad.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        quad.transform.localScale = new Vector3(4f, 4f, 1f);
        var tex = new Texture2D(4, 4);
        tex.SetPixels(Enumerable.Repeat(new Color(0f, 1f, 0.5f, alpha), 16).ToArray());
        quad.GetComponent<Renderer>().material.mainTexture = tex;
        Run("open TexturePicker", "set TexturePicker.mainCamera Cam", "set TexturePicker.layerMask.value -1",
            $"call infoPanel.SetActive {panel.ToString().ToLower()}", "mouse 1010 560", "frames 1");

        var picker = UnityEngine.Object.FindObjectOfType<TexturePicker>();
        Assert.Equal(reads ? StringTable.fzm() : StringTable.hh(), picker.infoText.text);
        Assert.Equal(reads ? new Vector3(1030f, 540f, 0f) : Vector3.zero, picker.infoTextTransform.position);
    }

    [Fact]
    public void PointerToolsShowTheGroundPointTextureAndDestroyTheClickedParent()
    {
        TopCamera();
        var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
        ground.name = "Ground";
        ground.transform.localScale = new Vector3(4.7f, 3.2f, 2f);
        Run("open RandomTextureGenerator", "call RandomTextureGenerator.FillRandomPixels Ground");
        var tex = (Texture2D)ground.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(new[] { 4, 3 }, new[] { tex.width, tex.height });
        Assert.All(Enumerable.Range(0, 12), i => Assert.Equal(1f, tex.GetPixel(i % 4, i / 4).a));

        Run("open CursorPositionDisplay", "mouse 1150 520", "frames 1");
        Assert.Equal("1.90, -0.20", UnityEngine.Object.FindObjectOfType<CursorPositionDisplay>().cursorPositionText.text);

        Run("new Holder", "new Marker BoxCollider DestroyParentOnClick", "set Marker.transform.parent Holder",
            "set Holder.transform.position 4,0,3", "mouse 1360 840 down", "frames 1");
        Assert.Empty(Named("Holder"));
        Assert.Empty(Named("Marker"));
        Assert.Single(Named("Ground"));
    }

    // The demo bars: a pair of nodes 1.5 m apart gets a bar (each way) that runs from one to the other.
    [Fact]
    public void AngleLineBarsRunFromNodeToNode()
    {
        Run($"new {StringTable.bpe()}", $"new {StringTable.bpf()}A", $"new {StringTable.bpf()}B", $"set {StringTable.bpf()}B.transform.position 1.5,0,0",
            "open AngleLineBuilder");

        Transform[] bars = GameObject.Find(StringTable.bpe()).transform.Cast<Transform>().Where(t => t.name == "Cylinder").ToArray();
        Assert.Equal(2, bars.Length);
        // The cylinder is two units tall along its own y: on the midpoint, along x and half as long
        // in scale, it reaches both nodes.
        Assert.All(bars, bar => Assert.Equal(new[] { 0.75f, 0f, 0f, 1f, 0.75f }, new[] { bar.position.x, bar.position.y, bar.position.z, Mathf.Abs(bar.up.x), bar.lossyScale.y }.Select(x => (float)Math.Round(x, 4))));
    }

    // The zones' plane takes the material of their shader, and drawn twice they keep one label each.
    [Fact]
    public void VoronoiDiagramRedrawnKeepsOneLabelAZoneOnItsShadersMaterial()
    {
        Run("open VoronoiDiagram", "set VoronoiDiagram.ListPoint 1,0,1;2,0,2;3,0,1", "call VoronoiDiagram.VoronoyUpdate");
        Assert.Equal(StringTable.vf(), UnityEngine.Object.FindObjectOfType<VoronoiDiagram>().visPlane.GetComponent<MeshRenderer>().sharedMaterial.shader.name);

        Run("call VoronoiDiagram.VoronoyUpdate", "frames 1");
        // Under the compute stand-in every cell is zone 0's: one label for the three points.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TextMeshPro>());
    }

    // One support: its zone is both the smallest and the largest, and both zone maps colour it
    // with the top band (red) instead of leaving it transparent.
    [Fact]
    public void ZoneMapsOfOneSupportColourItsZone()
    {
        Run("open VoronoiZoneMap", "set VoronoiZoneMap.ListPoint 0,0,0;6,0,0;6,0,4;0,0,4",
            "set VoronoiZoneMap.ListWallsPilons 3,0,2", "call VoronoiZoneMap.VoronoyUpdate",
            "open VoronoiVisualizer", "set VoronoiVisualizer.ListPoint 0,0,0;6,0,0;6,0,4;0,0,4",
            "set VoronoiVisualizer.ListWallsPilons 3,0,2", "call VoronoiVisualizer.VoronoyUpdate");

        foreach (string plane in new[] { StringTable.bnm(), "SCM_ZonesVoronoi_Layer" })
        {
            var texture = (Texture2D)Named(plane).Single().GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
            Assert.Equal(new Color(1f, 0f, 0f, 1f), texture.GetPixel(30, 20));
        }
    }

    // Drawn twice, the zone map keeps one plane and one label a zone.
    [Fact]
    public void VoronoiZoneMapRedrawnKeepsOnePlaneAndOneLabelAZone()
    {
        Run("open VoronoiZoneMap", "set VoronoiZoneMap.ListPoint 0,0,0;6,0,0;6,0,4;0,0,4",
            "set VoronoiZoneMap.ListWallsPilons 1,0,1;1,0,2;1,0,3|5,0,1;5,0,2;5,0,3", "call VoronoiZoneMap.VoronoyUpdate",
            "call VoronoiZoneMap.VoronoyUpdate", "frames 1");

        Assert.Single(Named(StringTable.bnm()));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Length);
    }

    // Drawn twice, the zones' visualiser keeps one plane and one label a zone.
    [Fact]
    public void VoronoiVisualizerRedrawnKeepsOnePlaneAndOneLabelAZone()
    {
        Run("open VoronoiVisualizer", "set VoronoiVisualizer.ListPoint 0,0,0;6,0,0;6,0,4;0,0,4",
            "set VoronoiVisualizer.ListWallsPilons 1,0,1;1,0,2;1,0,3|5,0,1;5,0,2;5,0,3", "call VoronoiVisualizer.VoronoyUpdate",
            "call VoronoiVisualizer.VoronoyUpdate", "frames 1");

        Assert.Single(Named("SCM_ZonesVoronoi_Layer"));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Length);
    }
}
