/*
 * Builds cubes named by their prefixes, runs the scene's command script to open the exporters, set
 * their UI fields and call an export, then reads the written DXF back as (group code, value)
 * pairs. The pairs are split into entities and checked for layers, face counts and extents.
 * Exports can take several frames: the tests wait for the "SolverFon" overlay to switch off before
 * reading the file. One test also writes a plan with netDxf and checks what the import draws from
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using netDxf;
using netDxf.Entities;
using UnityEngine;
using Xunit;

public class DxfExportTests : Scene
{
    static GameObject Cube(string name, UnityEngine.Vector3 position, UnityEngine.Vector3 scale, Transform parent = null)
    {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.name = name;
        // With worldPositionStays false, the given position and scale are local to the parent, so
        // a child at zero sits on its parent's origin and scales with it; a null parent leaves the
        // cube at the root.
        cube.transform.SetParent(parent, false);
        cube.transform.localPosition = position;
        cube.transform.localScale = scale;
        return cube;
    }

    // A 10 x 8 m slab and a wall along it (its record child, then its rebar child).
    static void SlabAndWall()
    {
        Cube("pm__________20261213", new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(10, 0.3f, 8));
        GameObject wall = Cube("qb__________20261213", new UnityEngine.Vector3(-3, 1.5f, 0), new UnityEngine.Vector3(0.2f, 3, 6));
        new GameObject("qb__________20261213;0;200;3000;-3000;3000;-3000;-3000;0;0;0;0;1").transform.SetParent(wall.transform);
        Cube("rebar", UnityEngine.Vector3.zero, new UnityEngine.Vector3(0.5f, 0.5f, 0.5f), wall.transform);
    }

    // The DXF file as (group code, value) pairs.
    static List<KeyValuePair<int, string>> Pairs(string file)
    {
        // On .NET Core and later, Encoding.GetEncoding(1251) throws unless the code-pages provider
        // is registered first; repeated registration is harmless.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        string[] lines = File.ReadAllLines(file, Encoding.GetEncoding(1251));
        var pairs = new List<KeyValuePair<int, string>>();
        // An ASCII DXF alternates a group-code line with a value line. The loop stops before an
        // unpaired last line, and int.Parse throws if the lines ever fall out of step.
        for (int i = 0; i + 1 < lines.Length; i += 2) pairs.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim()), lines[i + 1].Trim()));
        return pairs;
    }

    // The objects of one kind (code 0 value), each as its group codes.
    static List<List<KeyValuePair<int, string>>> Objects(List<KeyValuePair<int, string>> pairs, string type)
    {
        var found = new List<List<KeyValuePair<int, string>>>();
        for (int i = 0; i < pairs.Count; i++)
            if (pairs[i].Key == 0 && pairs[i].Value == type)
                found.Add(pairs.Skip(i + 1).TakeWhile(p => p.Key != 0).ToList());
        return found;
    }

    /// <summary>
    /// Only the first occurrence of a code is returned; First throws when the entity lacks that
    /// code.
    /// </summary>
    static string Value(List<KeyValuePair<int, string>> codes, int code) => codes.First(p => p.Key == code).Value;

    /// <summary>
    /// Invariant culture keeps "1.8" readable on machines whose culture uses a decimal comma.
    /// </summary>
    static double Number(List<KeyValuePair<int, string>> codes, int code) => double.Parse(Value(codes, code), System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void GeometryToDxfWritesEachKindsFacesOnItsLayerAndImportDrawsAPlan()
    {
        // A slab, a wall and a pylon (its body child), named with the 12-character prefixes
        // GeometryToDXF selects by.
        SlabAndWall();
        GameObject pylon = new GameObject("pz__________20261213");
        pylon.transform.position = new UnityEngine.Vector3(2, 1.5f, 2);
        Cube("body", UnityEngine.Vector3.zero, new UnityEngine.Vector3(0.4f, 3, 0.4f), pylon.transform);

        Run("open DxfExporter", "set NameSaveFile.TMP_InputField.text frame",
            "set OnlyOne.Toggle.isOn false", "set pylons.Toggle.isOn true", "set walls.Toggle.isOn true", "set planes.Toggle.isOn true",
            "call DxfExporter.GeometryToDXF");
        GameObject overlay = GameObject.Find("SolverFon");
        Assert.True(overlay.activeSelf);
        // At most 200 single frames are run, one at a time, until the exporter hides its overlay;
        // the next assert fails if it never does.
        for (int i = 0; i < 200 && overlay.activeSelf; i++) Run("frames 1");
        Assert.False(overlay.activeSelf);

        string file = Path.Combine(DataPath, "brqframedc");
        bool isBinary;
        // AutoCad2000 is the version whose $ACADVER header value is AC1015, which is checked again
        // from the raw pairs.
        Assert.Equal(DxfVersion.AutoCad2000, DxfDocument.CheckDxfFileVersion(file, out isBinary));
        Assert.False(isBinary);
        var pairs = Pairs(file);
        Assert.Equal("AC1015", pairs[pairs.FindIndex(p => p.Value == "$ACADVER") + 1].Value);
        // Layer "0" is the default layer that DXF files always carry; the other three are one
        // layer for each kind of object.
        Assert.Equal(new[] { "0", "drh", "dri", "drj" }, Objects(pairs, "LAYER").Select(l => Value(l, 2)).OrderBy(n => n));

        // Twelve triangles a cube: the pylon's body on drh, the wall and its rebar on dri, the slab
        // on drj; Unity's Y is the drawing's Z.
        var faces = Objects(pairs, "3DFACE");
        // Four cubes (pylon body, wall, rebar, slab) at twelve triangles each; the wall and its
        // rebar share a layer, hence 24 on dri.
        Assert.Equal(48, faces.Count);
        var expected = new Dictionary<string, double[]>
        {
            { "drh", new[] { 1.8, 2.2, 1.8, 2.2, 0, 3 } },
            { "dri", new[] { -3.1, -2.9, -3, 3, 0, 3 } },
            { "drj", new[] { -5, 5, -4, 4, -0.15, 0.15 } },
        };
        foreach (var layer in faces.GroupBy(f => Value(f, 8)))
        {
            Assert.Equal(layer.Key == "dri" ? 24 : 12, layer.Count());
            double[] box = expected[layer.Key];
            for (int axis = 0; axis < 3; axis++)
            {
                // For axis a, codes 10+10a to 13+10a hold that coordinate of the face's four
                // corners. For example, the pylon at (2, 1.5, 2) with a 0.4 x 3 x 0.4 body gives x
                // 1.8 to 2.2, drawing y 1.8 to 2.2 from Unity z, and drawing z 0 to 3 from Unity
                // y.
                var values = layer.SelectMany(f => new[] { 10, 11, 12, 13 }.Select(c => Number(f, c + 10 * axis))).ToList();
                Assert.Equal(box[2 * axis], values.Min(), 4);
                Assert.Equal(box[2 * axis + 1], values.Max(), 4);
            }
        }

        // A plan in millimetres, written through the drawing library, drawn by ImportDxfFile.
        Directory.CreateDirectory(Path.Combine(DataPath, "DXF_input_Content"));
        var plan = new DxfDocument();
        plan.AddEntity(new Line(new netDxf.Vector3(5000, 2000, 0), new netDxf.Vector3(9000, 2000, 0)) { Layer = new netDxf.Tables.Layer("Оси") });
        plan.AddEntity(new Line(new netDxf.Vector3(5000, 2000, 0), new netDxf.Vector3(5000, 6000, 0)) { Layer = new netDxf.Tables.Layer("Оси") });
        plan.AddEntity(new Circle(new netDxf.Vector3(7000, 4000, 0), 500));
        plan.AddEntity(new netDxf.Entities.Text("Ось А", new netDxf.Vector2(6000, 3000), 12) { Rotation = 90, Layer = new netDxf.Tables.Layer("Надписи") });
        plan.Save(Path.Combine(DataPath, "DXF_input_Content", "plan.dxf"));
        var planPairs = Pairs(Path.Combine(DataPath, "DXF_input_Content", "plan.dxf"));
        // Ordinal order puts "0" before the Cyrillic names whatever the current culture's
        // collation.
        Assert.Equal(new[] { "0", "Надписи", "Оси" }, Objects(planPairs, "LAYER").Select(l => Value(l, 2)).OrderBy(n => n, System.StringComparer.Ordinal));
        Assert.Equal("Ось А", Value(Objects(planPairs, "TEXT").Single(), 1));

        Run("open DxfExportController", "set DXFnameFile.Text.text plan", "call DxfExportController.ImportDxfFile");
        // Two lines, one circle and one text: four "Polyline" objects.
        var drawn = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID).Where(g => g.name == "Polyline").ToList();
        Assert.Equal(4, drawn.Count);
        var lines = drawn.Select(g => g.GetComponent<LineRenderer>()).Where(l => l != null && l.positionCount == 2).ToList();
        Assert.Equal(2, lines.Count);
        // The asserted positions put a plan point (x, y) in millimetres at (x/1000 + 168, 1,
        // y/1000 + 261); for example (5000, 2000) lands at (173, 1, 263), and (9000, 2000) at
        // (177, 1, 263).
        Assert.Equal(new UnityEngine.Vector3(173, 1, 263), lines[0].GetPosition(0));
        Assert.Equal(new UnityEngine.Vector3(177, 1, 263), lines[0].GetPosition(1));
        Assert.Equal(new UnityEngine.Vector3(173, 1, 267), lines[1].GetPosition(1));
        // The circle is the only drawn object with 361 points. A radius of 500 mm shows as 0.5 on
        // its first point's z, relative to its transform at the centre.
        LineRenderer circle = drawn.Select(g => g.GetComponent<LineRenderer>()).Single(l => l != null && l.positionCount == 361);
        Assert.Equal(new UnityEngine.Vector3(175, 1, 265), circle.transform.position);
        Assert.Equal(0.5f, circle.GetPosition(0).z, 4);
        TextMesh label = drawn.Select(g => g.GetComponent<TextMesh>()).Single(t => t != null);
        Assert.Equal("Ось А", label.text);
        Assert.Equal(12, label.fontSize);
        Assert.Equal(new UnityEngine.Vector3(174, 1, 264), label.transform.position);
        // The label lies flat, and the text's 90 degree rotation in the plan turns up as -90 about
        // Unity's y.
        Assert.True(Quaternion.Angle(Quaternion.Euler(90, -90, 0), label.transform.rotation) < 0.01f);
    }

    // With the walls toggle off, neither a wall nor its child reaches the file.
    [Fact]
    public void GeometryToDxfLeavesOutWallsWithTheirToggleOff()
    {
        SlabAndWall();

        Run("open DxfExporter", "set NameSaveFile.TMP_InputField.text nowalls",
            "set OnlyOne.Toggle.isOn false", "set pylons.Toggle.isOn true", "set walls.Toggle.isOn false", "set planes.Toggle.isOn true",
            "call DxfExporter.GeometryToDXF");
        GameObject overlay = GameObject.Find("SolverFon");
        for (int i = 0; i < 200 && overlay.activeSelf; i++) Run("frames 1");

        // The slab's twelve triangles alone.
        var faces = Objects(Pairs(Path.Combine(DataPath, "brqnowallsdc")), "3DFACE");
        // The wall and its rebar child both drop out, so only the slab's layer remains.
        Assert.Equal(new[] { "drj" }, faces.Select(f => Value(f, 8)).Distinct());
        Assert.Equal(12, faces.Count);
    }

    [Fact]
    public void LayerColumnAndSceneExportsWriteTheirObjects()
    {
        // A rebar cage's bar named by its diameter, a numbered column in the column group and in
        // an AI group, and a measuring point.
        GameObject cage = new GameObject(BarKeys.StringTable.dl() + "cage");
        Cube("12", new UnityEngine.Vector3(1, 2, 3), new UnityEngine.Vector3(0.1f, 0.1f, 2), cage.transform);
        Cube("8", new UnityEngine.Vector3(4, 1.5f, 0), new UnityEngine.Vector3(0.4f, 3, 0.4f), new GameObject("Kolonni_Stroitelstvo_работы").transform);
        Cube("10", new UnityEngine.Vector3(-4, 1.5f, 0), new UnityEngine.Vector3(0.4f, 3, 0.4f), new GameObject("Karkas_working_1").transform);
        new GameObject("Измерительные_точки_(уровень_над_поверхностью_земли_H=10_мм)_1").transform.position = new UnityEngine.Vector3(3, 0, 4);

        Run("open DxfExporter", "call DxfExporter.ExportDxfLayers cage",
            "open DxfExportController", "set Triangle.isOn false", "set Countur.isOn false", "set Text.isOn false", "set PilonsPoints.isOn true",
            "set SaveText.Text.text scene", "set Export.text columns", "set AIexport.text ai",
            "call DxfExportController.SaveSceneDxfAlternate", "call DxfExportController.ExportMeshDxf", "call DxfExportController.ExportAiGroupDxf _1");

        var cageFile = Pairs(Path.Combine(DataPath, "brqcagedc"));
        var bar = Objects(cageFile, "3DFACE");
        // Here a cube is written as six faces, not the twelve triangles that GeometryToDXF writes.
        Assert.Equal(6, bar.Count(f => Value(f, 8) == BarKeys.StringTable.cp()));
        // The bar at x = 1 with a 0.1 m width reaches 1 + 0.05 = 1.05.
        Assert.Equal(1.05, bar.SelectMany(f => new[] { 10, 11, 12, 13 }.Select(c => Number(f, c))).Max(), 4);
        Assert.Equal("12", Value(Objects(cageFile, "TEXT").Single(), 1));

        var column = Objects(Pairs(Path.Combine(DataPath, "Karkasы_zdanij_работы", "columns.dxf")), "3DFACE");
        // The column written from the column group lands in its own file, and the AI group's
        // column lands in the group file named after the given suffix.
        Assert.Equal(6, column.Count(f => Value(f, 8) == "Pilony_4m"));
        var group = Objects(Pairs(Path.Combine(DataPath, "AG_Karkasы_работы", "ai_1.dxf")), "3DFACE");
        Assert.Equal(6, group.Count(f => Value(f, 8) == "Pilony_3m"));
        // The column at x = -4 with a 0.4 m width starts at -4 - 0.2 = -4.2.
        Assert.Equal(-4.2, group.Min(f => Number(f, 10)), 4);

        var point = Objects(Pairs(Path.Combine(DataPath, "Karkasы_zdanij_работы", "scene.dxf")), "CIRCLE").Single();
        Assert.Equal("Пилоны", Value(point, 8));
        // The measuring point's Unity z of 4 becomes the drawing's y, under group code 20.
        Assert.Equal(4, Number(point, 20), 4);
    }
}
