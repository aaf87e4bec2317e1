using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class FbxExportTests : Scene
{
    // A moved box named with the exporter's prefix is written as one FBX mesh: its 12 triangles in
    // world space, X mirrored into FBX's right-handed axes.
    [Fact]
    public void ExportFbxGameObjectsWritesTheMeshesOfNamedObjects()
    {
        Run("call ProceduralPrimitiveFactory.CreatePrimitive Box",
            "set Box.name " + BarKeys.StringTable.dva() + "1",
            "set " + BarKeys.StringTable.dva() + "1.transform.position 2,0,0",
            "call ProceduralPrimitiveFactory.CreatePrimitive Cone",
            "frames 1",
            "open FbxExportMenu",
            "call FbxExportMenu.ExportFBXGameObjects");

        string file = Directory.GetFiles(Path.Combine(DataPath, BarKeys.StringTable.cos())).Single();
        string fbx = File.ReadAllText(file);
        Assert.StartsWith("; FBX 7.4.0 project file", fbx);
        Assert.Single(Regex.Matches(fbx, "Geometry: ").Cast<Match>());
        Assert.Contains("PolygonVertexIndex: *36 {", fbx);
        Assert.Contains("Normals: *108 {", fbx);
        float[] xs = Regex.Match(fbx, @"Vertices: \*72 \{\s*a: ([^\n]*)").Groups[1].Value.Split(',')
            .Select(s => float.Parse(s, CultureInfo.InvariantCulture)).Where((v, i) => i % 3 == 0).ToArray();
        Assert.Equal(-2.5f, xs.Min());
        Assert.Equal(-1.5f, xs.Max());
    }

    // Two boxes with the prefix, exported in one call within the same time stamp, get a file each.
    [Fact]
    public void ExportFbxGameObjectsWritesOneFilePerNamedObject()
    {
        Run("call ProceduralPrimitiveFactory.CreatePrimitive Box",
            "set Box.name " + BarKeys.StringTable.dva() + "1",
            "call ProceduralPrimitiveFactory.CreatePrimitive Box",
            "set Box.name " + BarKeys.StringTable.dva() + "2",
            "frames 1",
            "open FbxExportMenu",
            "call FbxExportMenu.ExportFBXGameObjects");

        Assert.Equal(2, Directory.GetFiles(Path.Combine(DataPath, BarKeys.StringTable.cos())).Length);
    }
}
