/*
 * Exercises the modelling tools by feeding clicks and keys through Scene's command runner under a
 * fixed top-down camera, then checks the objects the tools leave behind. Px turns a ground point
 * into screen pixels for TopCamera, so Click(x, z) lands on that point, and DrawSlab builds on it
 * to leave one slab whose root name starts with BarKeys.StringTable.pm(). Results are read back
 * from record strings stored as child names, mesh bounds and volumes, raycasts and the selection
 * list. Root expects exactly one root with a prefix, so tests that rebuild an object also prove
 * the old one is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Run and DataPath come from Scene.
/// </summary>
public class ModellingTests : Scene
{
    // A camera looking straight down onto y = 0, 100 pixels a metre, the screen's centre at the
    // origin: pixel (960 + 100x, 540 + 100z) is the point (x, 0, z).
    static readonly string[] TopCamera = { "new Cam Camera", "set Cam.transform.position 0,10,0", "set Cam.transform.eulerAngles 90,0,0",
        "set Cam.orthographic true", "set Cam.orthographicSize 5.4" };

    /// <summary>
    /// With orthographicSize 5.4 the view is 10.8 m tall, so 100 px per metre needs a 1080-pixel
    /// screen height; for example Px(4, 3) gives "1360 840".
    /// </summary>
    static string Px(float x, float z) => $"{960 + 100 * x} {540 + 100 * z}";

    /// <summary>
    /// One frame after the press lets the active tool's Update see the click.
    /// </summary>
    static void Click(float x, float z) => Run($"mouse {Px(x, z)} down", "frames 1");

    /// <summary>
    /// Return is followed by two frames before anything is checked.
    /// </summary>
    static void Return() => Run("key Return down", "frames 2");

    /// <summary>
    /// Single throws when no root or more than one root starts with the prefix, so each call also
    /// asserts there is exactly one.
    /// </summary>
    static GameObject Root(string prefix) => UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.transform.parent == null && g.name.StartsWith(prefix));

    // A 4 x 3 m slab at level 3 m, 200 mm thick, drawn in slab mode.
    static void DrawSlab()
    {
        Run(TopCamera);
        // The 3000 level is offered in HeightDropdown and typed into Hlevel; hplit and hplit2 are
        // both set to 200.
        Run("open PlaneHoleEditor", "call HeightDropdown.AddOptions 3000", "set Hlevel.text 3000", "set hplit.text 200", "set hplit2.text 200",
            "set PlaneOnOff.isOn true");
        // The corners, clicked in order, span x 0 to 4 and z 0 to 3; Return closes the outline.
        foreach (var (x, z) in new[] { (0, 0), (4, 0), (4, 3), (0, 3) }) Click(x, z);
        Return();
    }

    /// <summary>
    /// Passes when the vectors differ by less than 1e-3, 1 mm in metre units; the message prints
    /// both.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    // Shift keeps the selection while a double click on the selected slab starts the outline edit.
    static void EditOutline(GameObject slab)
    {
        // The selection manager's Editor is the scene's outline editor.
        Run("open SelectionManager", "set SelectionManager.SelectionManager.selectionLayersMainGeom.value 2048",
            "key LeftShift hold", "wait 1", $"mouse {Px(3, 2)} down", "frames 2", $"mouse {Px(3, 2)} down", "frames 2", "key LeftShift up", "frames 1");
    }

    /// <summary>
    /// Casts down from y = 10; any collider below the point counts, so a miss after a cut means the
    /// hole goes right through there.
    /// </summary>
    static bool HitsSlab(float x, float z) => Physics.Raycast(new Ray(new Vector3(x, 10, z), Vector3.down), out _);

    /// <summary>
    /// Sums the signed volumes of the tetrahedra each triangle forms with the origin; for a closed
    /// mesh with outward winding this is the enclosed volume, 4 x 3 x 0.2 = 2.4 for the drawn slab,
    /// and reversed winding flips the sign.
    /// </summary>
    static float Volume(Mesh mesh)
    {
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        float volume = 0f;
        for (int i = 0; i < t.Length; i += 3) volume += Vector3.Dot(v[t[i]], Vector3.Cross(v[t[i + 1]], v[t[i + 2]])) / 6f;
        return volume;
    }

    [Fact]
    public void CreateBeamWithRebarBuildsThePylonOfItsRecordAndPruneDropsSavesWithoutAResult()
    {
        Run("open ModelManager");
        var manager = UnityEngine.Object.FindObjectOfType<ModelManager>();
        string name = BarKeys.StringTable.pz() + "1";
        // Lengths go into the record multiplied by 1000 (2 becomes 2000, 0.02 becomes 20, 0.006
        // becomes 6), while 90, 6 and -370 are stored as given.
        manager.CreateBeamWithRebar(name, 2f, 1f, 3f, 1f, 0.2f, 2.7f, 0.02f, 90f, 6f, 0.02f, 0.006f, 0.2f, -370f);

        GameObject pylon = GameObject.Find(name);
        // Position takes x from the first argument, y from the third and z from the second.
        Assert.Equal(new Vector3(2, 3, 1), pylon.transform.position);
        // The record in child 1, in the field order CityBuilder reads back.
        Assert.Equal(name + ";2000;1000;3000;1000;200;2700;20;90;6;20;6;200;-370", pylon.transform.GetChild(1).name);
        // The body turned 90 degrees: its 1 m length runs along z, 2.7 m up from the base.
        Bounds b = pylon.transform.GetChild(0).GetComponent<MeshRenderer>().bounds;
        // Thickness 0.2 centred on x = 2 gives 1.9 to 2.1; length 1 centred on z = 1 gives 0.5 to
        // 1.5.
        Assert.Equal(new[] { 1.9f, 3f, 0.5f, 2.1f, 5.7f, 1.5f }, new[] { b.min.x, b.min.y, b.min.z, b.max.x, b.max.y, b.max.z }, new Tol());
        // The combined body uses the manager's own CombineMat instance.
        Assert.Same(manager.CombineMat, pylon.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial);
        // The block, 6 bars on each long face and 13 rings of 4 ties: 24 cube and 64 cylinders' vertices.
        Mesh cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder).GetComponent<MeshFilter>().sharedMesh;
        // The cylinder's vertex count is read from a fresh primitive rather than written in.
        Assert.Equal(24 + (2 * 6 + 13 * 4) * cylinder.vertexCount, pylon.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertexCount);
        // CollectPartNames()[2] holds exactly this pylon's record.
        Assert.Equal(new List<string> { pylon.transform.GetChild(1).name }, manager.CollectPartNames()[2]);

        string folder = Path.Combine(DataPath, "runs");
        Directory.CreateDirectory(folder);
        // Names of the form number-suffix, plus one with another suffix and one with none.
        foreach (string file in new[] { "12.5-plan", "NaN-plan", "Infinity-plan", "NaN-other", "notes" }) File.WriteAllText(Path.Combine(folder, file), "");
        manager.PruneDatedArchives(folder, "plan");
        // Of the -plan files only 12.5-plan remains, and files with another suffix or none are
        // untouched; ordinal ordering keeps the comparison independent of culture.
        Assert.Equal(new[] { "12.5-plan", "NaN-other", "notes" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
    }

    [Fact]
    public void PolylineEditorInsertsAVertexAndReturnRebuildsTheSlab()
    {
        DrawSlab();
        GameObject slab = Root(BarKeys.StringTable.pm());
        // A double click takes the selected slab's outline into markers; another on the middle of
        // the bottom edge inserts a vertex there.
        EditOutline(slab);
        // One tagged marker per corner of the slab.
        Assert.Equal(4, GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx()).Length);
        Run("wait 1", $"mouse {Px(2, 0)} down", "frames 2", $"mouse {Px(2, 0)} down", "frames 2");
        GameObject[] markers = GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx());
        Assert.Equal(5, markers.Length);
        // The new marker is moved out to z = -1 and Return rebuilds the slab through ModelManager.
        markers.Single(m => Math.Abs(m.transform.position.x - 2) < 0.01f).transform.position = new Vector3(2, 3, -1);
        Run("frames 1", "key Return down", "frames 2");

        // A destroyed UnityEngine.Object converts to false, so this checks the old slab is gone.
        Assert.False(slab);
        GameObject rebuilt = Root(BarKeys.StringTable.pm());
        // Record: name, level and thickness in mm, then an x;z pair in mm for each vertex, with
        // (2000, -1000) between the first two corners.
        Assert.Equal(rebuilt.name + ";3000;200;0;0;2000;-1000;4000;0;4000;3000;0;3000;", rebuilt.transform.GetChild(0).name);
        // 12 m2 plus the 2 m2 triangle, 200 mm thick.
        Assert.Equal(2.8f, Volume(rebuilt.GetComponent<MeshFilter>().sharedMesh), 3);
        // Ending the edit removes every marker.
        Assert.Empty(GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx()));
    }

    [Fact]
    public void EscapeRestoresTheOutlineAndKeepsTheSlab()
    {
        DrawSlab();
        GameObject slab = Root(BarKeys.StringTable.pm());
        EditOutline(slab);
        // One marker is moved far off before Escape.
        GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx())[0].transform.position = new Vector3(9, 3, 9);
        Run("frames 1", "key Escape down", "frames 2");

        // The original slab object survives.
        Assert.True(slab);
        // Exactly one root slab, so Escape built no copy.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameObject>(), g => g.name.StartsWith(BarKeys.StringTable.pm()) && g.transform.parent == null);
        Assert.Empty(GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx()));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HoleModesCutTheSlab(bool rectangular)
    {
        DrawSlab();
        if (rectangular)
        {
            // Each click cuts an Ahole x Bhole mm rectangle centred on the hit point.
            Run("set Ahole.text 1000", "set Bhole.text 1000", "set HoleOnOff2.isOn true");
            // Centred at (1.5, 1.5) this is a 1 x 1 m hole.
            Click(1.5f, 1.5f);
        }
        else
        {
            // The clicked outline on the slab becomes the cutter at Return.
            Run("set HoleOnOff.isOn true");
            // A 1 x 1 m square outline with the same centre as the rectangular hole.
            foreach (var (x, z) in new[] { (1f, 1f), (2f, 1f), (2f, 2f), (1f, 2f) }) Click(x, z);
            Return();
        }
        Run("frames 1");

        GameObject cut = Root(BarKeys.StringTable.pm());
        // 12 m2 less the 1 m2 hole, times 0.2 m, is 2.2 m3 in both modes.
        Assert.Equal(11 * 0.2f, Volume(cut.GetComponent<MeshFilter>().sharedMesh), 2);
        // Nothing is hit at the hole's centre, while points nearer the slab's corners still hit
        // it.
        Assert.False(HitsSlab(1.5f, 1.5f));
        Assert.True(HitsSlab(0.5f, 0.5f));
        Assert.True(HitsSlab(3.5f, 2.5f));
    }

    // A rectangular hole larger than the slab cuts all of it away: an empty slab, no exception.
    [Fact]
    public void HoleOverTheWholeSlabLeavesItEmpty()
    {
        DrawSlab();
        // 6 x 6 m centred on (2, 1.5) reaches x -1 to 5 and z -1.5 to 4.5, covering the whole 4 x
        // 3 slab.
        Run("set Ahole.text 6000", "set Bhole.text 6000", "set HoleOnOff2.isOn true");
        Click(2f, 1.5f);
        Run("frames 1");

        // The slab root stays, but its mesh has no triangles.
        Assert.Empty(Root(BarKeys.StringTable.pm()).GetComponent<MeshFilter>().sharedMesh.triangles);
    }

    [Fact]
    public void LoadAreaModeBuildsAPrismNamedWithItsLoad()
    {
        Run(TopCamera);
        // Load 5 at level 0 in load-area mode.
        Run("open PlaneHoleEditor", "call HeightDropdown.AddOptions 0", "set Hlevel.text 0", "set Load.text 5", "set LoadAreaOnOff.isOn true");
        // Three clicks make a right triangle with 2 m legs.
        foreach (var (x, z) in new[] { (0, 0), (2, 0), (0, 2) }) Click(x, z);
        Return();

        // The area is named with the dxl() prefix followed by the load value.
        GameObject area = GameObject.Find(BarKeys.StringTable.dxl() + "5");
        Assert.Equal(16, area.layer);
        Bounds b = area.GetComponent<MeshFilter>().sharedMesh.bounds;
        // The prism covers the triangle's box and is 0.05 m high.
        Assert.Equal(new[] { 0f, 0f, 0f, 2f, 0.05f, 2f }, new[] { b.min.x, b.min.y, b.min.z, b.max.x, b.max.y, b.max.z }, new Tol());
        // No object named BarKeys.StringTable.x() is left after Return.
        Assert.Null(GameObject.Find(BarKeys.StringTable.x()));
    }

    [Fact]
    public void WallPlacerAxesAndRedLoopLines()
    {
        Run(TopCamera);
        Run("open WallPlacer", "call HeightDropdown.AddOptions 3000", "set WidthInput.text 200", "set HeightInput.text 2700",
            "set OffsetXInput.text 0", "set CountXInput.text 1", "set OffsetYInput.text 0", "set CountYInput.text 1", "set NumberInput.text 7",
            "set WallType.isOn true", "set WallOnOff.isOn true");
        // With WallType on, the first wall runs from (0, 0) to (4, 0).
        Click(0, 0);
        Click(4, 0);
        // With it off, the second wall runs from (0, 3) to (3, 3).
        Run("set WallType.isOn false");
        Click(0, 3);
        Click(3, 3);
        Run("frames 3");

        // A bearing wall and an architectural one, each a cube from the level up with its record.
        GameObject wall = Root(BarKeys.StringTable.qb());
        // x is midway at 2, and y is the 3 m level plus half of 2.7 m, 4.35.
        Near(new Vector3(2, 4.35f, 0), wall.transform.position);
        // Scale is length 4, height 2.7 and width 0.2.
        Near(new Vector3(4, 2.7f, 0.2f), wall.transform.localScale);
        Assert.Equal(14, wall.layer);
        var record = wall.transform.GetChild(0).name.Split(';').Select(f => f.Trim()).ToList();
        // After trimming, the first fields are the name and the typed 3000, 200, 2700 and 0; field
        // 6 parses to the 4000 mm length, and the last five are the offset and count inputs and
        // the number 7.
        Assert.Equal(new[] { wall.name, "3000", "200", "2700", "0" }, record.Take(5));
        Assert.Equal(4000, float.Parse(record[6]), 0);
        Assert.Equal(new[] { "0", "1", "0", "1", "7" }, record.Skip(8));
        GameObject arch = Root(BarKeys.StringTable.dzq());
        // The second wall is 3 m long.
        Assert.Equal(3f, arch.transform.localScale.x, 3);
        // A ModelManager added to the WallPlacer's object lists only the bearing wall's record in
        // CollectPartNames()[1].
        Assert.Equal(new List<string> { wall.transform.GetChild(0).name }, UnityEngine.Object.FindObjectOfType<WallPlacer>().gameObject.AddComponent<ModelManager>().CollectPartNames()[1]);

        // An axis mark: a thin bar 1 m shorter than the span, its record and two labels.
        Run("open WallDrawer", "call DDh.AddOptions 0", "set arg1.text A", "set OsiOnOff.isOn true");
        // The two clicks sit 6 m apart at z = -1, so the bar is 5 m.
        Click(-1, -1);
        Click(5, -1);
        Run("frames 3");
        Transform osi = GameObject.Find("Osi").transform;
        Transform bar = osi.Cast<Transform>().Single(t => t.name == BarKeys.StringTable.dvn());
        Assert.Equal(5f, bar.localScale.x, 3);
        // Two labels, both showing arg1's A.
        Assert.Equal(new[] { "A", "A" }, osi.Cast<Transform>().Where(t => t.name == BarKeys.StringTable.dvo()).Select(t => t.GetComponent<TextMesh>().text));
        // The record holds both click points as x;y;z at level 0.
        Assert.Equal(new[] { -1f, 0f, -1f, 5f, 0f, -1f }, osi.GetChild(0).name.Split(';').Select(float.Parse), new Tol(1e-3f));
        // Placing the axis switches axis mode off.
        Assert.False(UnityEngine.Object.FindObjectOfType<WallDrawer>().OsiOnOff.isOn);

        // The slab markers outlined in red, then cleared by their group.
        Run("open PlaneHoleEditor", "call HeightDropdown.AddOptions 0", "set Hlevel.text 0", "set PlaneOnOff.isOn true");
        // Three slab markers, with no Return to close them.
        foreach (var (x, z) in new[] { (0, 0), (1, 0), (1, 1) }) Click(x, z);
        Run("open LineDrawer", "call LineDrawer.BuildRedLoopLines");
        // The loop is the w() object with one child line per marker.
        Transform loop = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.name == BarKeys.StringTable.w() && g.transform.childCount == 3).transform;
        // Only the red channel is compared.
        Assert.All(loop.Cast<Transform>(), t => Assert.Equal(Color.red.r, t.GetComponent<LineRenderer>().material.color.r));
        Run("call LineDrawer.ClearPrefixGroupTen", "frames 1");
        // After ClearPrefixGroupTen the destroyed loop converts to false.
        Assert.False(loop);
    }

    [Fact]
    public void GridLevelSetupListsTheLevelsAndSetsTheGround()
    {
        // Levels are typed out of order, with a 150 mm ground offset.
        Run("new FirstInput TMP_InputField", "set FirstInput.TMP_InputField.text 3300", "new SecondInput TMP_InputField", "set SecondInput.TMP_InputField.text 0",
            "new ThirdInput TMP_InputField", "set ThirdInput.TMP_InputField.text 6300", "new FourthInput TMP_InputField", "set FourthInput.TMP_InputField.text 9300",
            "new OffsetInput TMP_InputField", "set OffsetInput.TMP_InputField.text 150", "open GridLevelSetup");
        // The 150 mm offset puts the ground at -0.15 m.
        Assert.Equal(-0.15f, GameObject.Find("PlaneGround").transform.position.y, 4);
        // 9300 becomes 9000 before the list is reloaded.
        Run("set FourthInput.TMP_InputField.text 9000", "call GridLevelSetup.Changer1", "call GridLevelSetup.ReloadListLevel");

        var dropdown = UnityEngine.Object.FindObjectOfType<GridLevelSetup>().LevelDropdown;
        // Sorted: 0, 3300, 6300, 9000; the list goes on by the last step of 2700, giving 11700 and
        // 14400.
        Assert.Equal(new[] { "0", "3300", "6300", "9000", "11700", "14400" }, dropdown.options.Take(6).Select(o => o.text));
        Assert.Equal(13, dropdown.options.Count);
        // The labels hold the gaps between consecutive levels: 3300 - 0, 6300 - 3300 and 9000 -
        // 6300.
        Assert.Equal(new[] { "3300", "3000", "2700" }, new[] { "DifferenceLabel1", "DifferenceLabel2", "DifferenceLabel3" }.Select(n => GameObject.Find(n).GetComponent<TMPro.TextMeshProUGUI>().text));
    }

    [Fact]
    public void MeasurementToolDrawsTheLineAndItsLength()
    {
        Run(TopCamera);
        // heightDropdown offers levels 0 and 3000; OnToggleTool switches measuring on.
        Run("new heightDropdown TMP_Dropdown", "call heightDropdown.AddOptions 0,3000", "open MeasurementTool", "open MeasurementToolController",
            "call MeasurementToolController.OnToggleTool");
        Click(0, 0);
        Run($"mouse {Px(2, 1)}", "frames 1");
        // While measuring the line follows the cursor.
        Near(new Vector3(2, 0, 1), GameObject.Find("MeasureLine").GetComponent<LineRenderer>().GetPosition(1));
        Click(3, 4);
        Run("frames 2");
        // From (0, 0) to (3, 4) is 5 m, shown in mm with two decimals.
        Assert.Equal("5000.00 mm", GameObject.Find("DistanceText").GetComponent<TextMesh>().text);

        // At the 3 m level the same clicks land on that plane.
        Run("set heightDropdown.TMP_Dropdown.value 1");
        Click(0, 0);
        Click(0, 1.234f);
        Run("frames 2");
        var texts = UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.text).OrderBy(t => t).ToList();
        // Both measurements stay on screen, compared sorted as strings.
        Assert.Equal(new[] { "1230.00 mm", "5000.00 mm" }, texts);
        // The highest line start sits at y = 3, the second level.
        Assert.Equal(3f, UnityEngine.Object.FindObjectsOfType<LineRenderer>().Max(l => l.GetPosition(0).y), 3);

        Run("call MeasurementToolController.OnClearButtonClick", "frames 1");
        // Clearing removes MeasureLine.
        Assert.Null(GameObject.Find("MeasureLine"));
    }

    static void AxisPrefab()
    {
        // The move arrows on the layer that keeps clicks on them from changing the selection.
        Run("new AxisPrefab", "set AxisPrefab.transform.position 0,-100,0");
        // Each arrow is a box scaled to 10 along one axis and centred 5 out, so it runs from the
        // prefab's origin to 10.
        foreach (var (arrow, at, size) in new[] { ("axisOXProjection", "5,0,0", "10,1,1"), ("axisOZProjection", "0,5,0", "1,10,1"), ("axisOYProjection", "0,0,5", "1,1,10") })
            Run($"new {arrow} BoxCollider", $"set {arrow}.transform.parent AxisPrefab", $"set {arrow}.transform.localPosition {at}",
                $"set {arrow}.transform.localScale {size}", $"set {arrow}.layer {LayerMask.NameToLayer(BarKeys.StringTable.fpy())}");
    }

    [Fact]
    public void BoxSelectionAndGizmoMoveTheSlabAndRebuildItThroughModelManager()
    {
        DrawSlab();
        AxisPrefab();
        // The selection mask matches EditOutline's; the gizmo's axes mask is the fpy() layer, and
        // SelectionManager is passed in as MoveHistory.
        Run("open SelectionManager", "set SelectionManager.SelectionManager.selectionLayersMainGeom.value 2048",
            "open TransformGizmo", "set TransformGizmo.axisPrefab AxisPrefab", "set TransformGizmo.MoveHistory SelectionManager",
            $"set TransformGizmo.TransformGizmo.axesLayerMask.value {LayerMask.GetMask(BarKeys.StringTable.fpy())}");
        GameObject slab = Root(BarKeys.StringTable.pm());
        var selection = UnityEngine.Object.FindObjectOfType<SelectionManager>();
        // A box dragged from (-1, -1) to (5, 4) encloses the whole slab.
        Run($"mouse {Px(-1, -1)} hold", "frames 1", $"mouse {Px(5, 4)} hold", "frames 1", $"mouse {Px(5, 4)} up", "frames 2");
        Assert.Equal(new[] { slab }, selection.ChoiseObject);

        // Hold on the X arrow past the threshold, drag 1.234 m, release: the offset snaps to 0.01.
        Run("wait 1", $"mouse {Px(3, 1.5f)} hold", "wait 0.3", $"mouse {Px(4.234f, 1.5f)} hold", "frames 2", $"mouse {Px(4.234f, 1.5f)} up", "frames 2");

        // The move rebuilt the slab, so the old object is destroyed.
        Assert.False(slab);
        GameObject moved = Root(BarKeys.StringTable.pm());
        // The rebuilt slab takes the old one's place in the selection.
        Assert.Equal(new[] { moved }, selection.ChoiseObject);
        // Every x moved by 1230 mm: 0 to 1230 and 4000 to 5230; this record puts a space after
        // each semicolon.
        Assert.Equal(moved.name + "; 3000; 200; 1230; 0; 5230; 0; 5230; 3000; 1230; 3000; ", moved.transform.GetChild(0).name);
        Bounds b = moved.GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.Equal(new[] { 1.23f, 5.23f }, new[] { b.min.x, b.max.x }, new Tol());

        // Ctrl-click removes it, Shift-click adds it back, Escape clears.
        Run("wait 1", "key LeftControl hold", $"mouse {Px(3, 1)} down", "frames 2", "key LeftControl up");
        Assert.Empty(selection.ChoiseObject);
        Run("key LeftShift hold", $"mouse {Px(3, 1)} down", "frames 2", "key LeftShift up");
        Assert.Equal(new[] { moved }, selection.ChoiseObject);
        Run("key Escape down", "frames 1");
        Assert.Empty(selection.ChoiseObject);
    }

    [Fact]
    public void DeleteDestroysTheSelection()
    {
        Run(TopCamera);
        Run("open SelectionManager");
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Selected directly, without a click.
        UnityEngine.Object.FindObjectOfType<SelectionManager>().AddToSelection(cube);
        Run("key Delete down", "frames 3");
        // Delete destroys the selected cube.
        Assert.False(cube);
    }

    [Fact]
    public void CameraControllerFliesZoomsAndShowsMessages()
    {
        // Turned 90 degrees about y, so its forward is +x.
        Run("new Cam Camera CameraController", "set Cam.transform.eulerAngles 0,90,0", "frames 1");
        Transform cam = GameObject.Find("Cam").transform;
        // W flies forward (here +x) at 10 units a second.
        Run("key W hold", "wait 1", "key W up", "frames 1");
        Assert.InRange(cam.position.x, 9.5f, 10.5f);
        // The wheel zooms along the view.
        float x = cam.position.x;
        // A positive wheel value moves the camera forward, along +x here.
        Input.SetAxis("Mouse ScrollWheel", 0.5f);
        Run("frames 1");
        Assert.True(cam.position.x > x);

        // The message popup: InfoPanel > Canvas > Name Panel > Panel > its text.
        GameObject panel = new GameObject("InfoPanel");
        Transform parent = panel.transform;
        foreach (string name in new[] { "Canvas", "Name Panel", "Panel", "Text (TMP) name" })
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent);
            parent = child.transform;
        }
        // The text sits on the deepest child, the one ShowMessage fills.
        parent.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        panel.SetActive(false);
        var controller = cam.GetComponent<CameraController>();
        // After one frame of the coroutine the panel is active and shows the text.
        controller.StartCoroutine(controller.ShowMessage(panel, "saved", 1f));
        Run("frames 1");
        Assert.True(panel.activeSelf);
        Assert.Equal("saved", parent.GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void OrthographicZoomAndViewToggles()
    {
        // With the toggle on, the first frame makes the camera orthographic.
        Run("new Cam Camera OrthographicZoomController", "set Cam.Camera.orthographicSize 5", "new Tgl Toggle", "set Tgl.Toggle.isOn true", "frames 1");
        Camera cam = GameObject.Find("Cam").GetComponent<Camera>();
        Assert.True(cam.orthographic);
        // Axis pp() at 2 takes the size from 5 to 3.
        Input.SetAxis(BarKeys.StringTable.pp(), 2f);
        Run("frames 1");
        Assert.Equal(3f, cam.orthographicSize, 4);
        // Clicking the toggle turns perspective back on.
        Run("click Tgl");
        Assert.False(cam.orthographic);

        // OnOffView disables the WireframeToggle and OnOffPlan hides BasePlane.
        Run("new ViewTarget WireframeToggle", "new BasePlane", "open ViewToggleController", "call ViewToggleController.OnOffView", "call ViewToggleController.OnOffPlan");
        Assert.False(GameObject.Find("ViewTarget").GetComponent<WireframeToggle>().enabled);
        Assert.False(GameObject.Find("ViewToggleController").GetComponent<ViewToggleController>().BasePlane.activeSelf);
    }

    /// <summary>
    /// Float comparer for the sequence asserts: two values are equal when closer than the
    /// tolerance, 1e-4 by default.
    /// </summary>
    class Tol : IEqualityComparer<float>
    {
        readonly float tolerance;
        public Tol(float tolerance = 1e-4f) { this.tolerance = tolerance; }
        public bool Equals(float a, float b) => Math.Abs(a - b) < tolerance;
        /// <summary>
        /// Every value hashes to 0 so that equality is decided by Equals alone; close floats would
        /// otherwise get different hashes.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }

    // Return in hole mode with no click, or after two points only, cuts nothing and keeps the slab.
    [Fact]
    public void HoleModeKeepsTheSlabWhenNoHoleWasOutlined()
    {
        DrawSlab();
        GameObject slab = Root(BarKeys.StringTable.pm());
        Run("set HoleOnOff.isOn true");
        // Return with hole mode on and no click.
        Return();
        // Hole mode is switched on again, then only two points are clicked.
        Run("set HoleOnOff.isOn true");
        Click(1, 1);
        Click(2, 1);
        Return();
        Run("frames 1");

        // The same slab object, so nothing was rebuilt.
        Assert.Same(slab, Root(BarKeys.StringTable.pm()));
        // Still the full 4 x 3 x 0.2 = 2.4 m3.
        Assert.Equal(12 * 0.2f, Volume(slab.GetComponent<MeshFilter>().sharedMesh), 2);
        Assert.Null(GameObject.Find(BarKeys.StringTable.x()));
    }

    // An outline kept shifted by the editor's delta is saved back where it was loaded from; Return
    // with a height that is no number keeps the edit until one is given.
    [Fact]
    public void PolylineEditorSavesTheOutlineWhereItWasAndKeepsTheEditOnABadHeight()
    {
        DrawSlab();
        GameObject slab = Root(BarKeys.StringTable.pm());
        // The delta shifts the loaded markers by 1 m in x and z.
        Run("open SelectionManager", "set SelectionManager.SelectionManager.selectionLayersMainGeom.value 2048", "set PolylineEditor.delta 1,0,1",
            "key LeftShift hold", "wait 1", $"mouse {Px(3, 2)} down", "frames 2", $"mouse {Px(3, 2)} down", "frames 2", "key LeftShift up", "frames 1");
        // A height that is not a number: Return must not rebuild.
        Run("set Hplita.text x", "key Return down", "frames 2");
        Assert.True(slab);
        // All four markers remain for the next try.
        Assert.Equal(4, GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx()).Length);

        // With 200 the edit completes.
        Run("set Hplita.text 200", "key Return down", "frames 2");
        Assert.False(slab);
        GameObject rebuilt = Root(BarKeys.StringTable.pm());
        // The coordinates are the drawn ones, so the delta was taken back off before saving.
        Assert.Equal(rebuilt.name + ";3000;200;0;0;4000;0;4000;3000;0;3000;", rebuilt.transform.GetChild(0).name);
    }

    // A field emptied to be retyped only holds the placement: Return still ends wall mode, and the
    // next two clicks make one wall.
    [Fact]
    public void WallPlacerGoesOnWhileAFieldIsEmpty()
    {
        Run(TopCamera);
        Run("open WallPlacer", "call HeightDropdown.AddOptions 3000", "set WidthInput.text 200", "set HeightInput.text 2700",
            "set OffsetXInput.text 0", "set CountXInput.text 1", "set OffsetYInput.text 0", "set CountYInput.text 1", "set NumberInput.text 7",
            "set WallType.isOn true", "set WallOnOff.isOn true");
        WallPlacer placer = UnityEngine.Object.FindObjectOfType<WallPlacer>();
        // Width is emptied directly on the field.
        placer.WidthInput.text = "";
        Click(1, 1);
        Return();
        // Return still turns wall mode off.
        Assert.False(placer.WallOnOff.isOn);

        // Width refilled and wall mode turned back on.
        Run("set WidthInput.text 200", "set WallOnOff.isOn true");
        Click(0, 0);
        Click(4, 0);
        Run("frames 3");
        // Root's Single shows exactly one wall, so the click made while the width was empty placed
        // none.
        Near(new Vector3(2, 4.35f, 0), Root(BarKeys.StringTable.qb()).transform.position);
    }
}
