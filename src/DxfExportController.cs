/*
 * Builds DXF drawings from objects in the live Unity scene, and builds scene geometry from a DXF
 * file. Exports find objects by their names, convert Unity's Y-up positions to DXF points by
 * swapping Y and Z, and add Face3d, Polyline, Circle and Text entities to a fresh DxfDocument. The
 * document is then saved under Application.persistentDataPath. The import goes the other way: it
 * scales DXF coordinates down by 1000 and shifts them so the drawing's lowest X and Y line
 * endpoints land at a fixed scene position. It then hands each entity to one of three helper
 * methods, each of which creates a new GameObject named "Polyline". The class keeps no state
 * between calls apart from the Inspector fields holding its UI references.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using netDxf;
using netDxf.Entities;
using netDxf.Tables;
using UnityEngine.UI;
using System.IO;
using Vector3 = UnityEngine.Vector3;
using Text = UnityEngine.UI.Text;

/// <summary>
/// Component whose public methods are meant to be called from UI buttons. File names come from the
/// Text fields, and the toggles choose which object categories SaveSceneDxfAlternate writes.
/// </summary>
public class DxfExportController : MonoBehaviour
{
    /// <summary>
    /// Object whose Text component supplies the file name for SaveSceneDxfAlternate, without the
    /// ".dxf" extension.
    /// </summary>
    public GameObject SaveText;
    /// <summary>
    /// File name, without extension, of the DXF that ImportDxfFile loads from the DXF_input_Content
    /// folder.
    /// </summary>
    public Text DXFnameFile;
    /// <summary>
    /// Each of these four toggles turns one category on or off in SaveSceneDxfAlternate. An
    /// unchecked toggle means that category's scene objects are not searched at all.
    /// </summary>
    public Toggle Countur;
    public Toggle Triangle;
    public Toggle PilonsPoints;
    public Toggle Text;
    /// <summary>
    /// File name for ExportMeshDxf; AIexport is the base name for ExportAiGroupDxf, which appends
    /// its suffix argument.
    /// </summary>
    public Text Export;
    public Text AIexport;

    /// <summary>
    /// Writes up to four categories of scene objects into one DXF file, chosen by the toggles. Each
    /// category walks the whole scene again with FindObjectsOfType, which returns active objects
    /// only, so hidden objects are never exported.
    /// </summary>
    public void SaveSceneDxfAlternate()
    {
        string saveNmae = SaveText.GetComponent<Text>().text;

        // The folder is created first because the later dxf.Save needs the directory to exist.
        if (!Directory.Exists(Application.persistentDataPath + "/" + "Karkasы_zdanij_работы" + "/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + "Karkasы_zdanij_работы" + "/");
        }

        // For example, a save text of "plan" gives
        // <persistentDataPath>/Karkasы_zdanij_работы/plan.dxf.
        string fileName = Application.persistentDataPath + "/" + "Karkasы_zdanij_работы" + "/" + saveNmae + ".dxf";

        DxfDocument dxf = new DxfDocument();

        // Counts only the triangle objects that were actually exported, so every triangle gets its
        // own layer name. The third match, for instance, gets "A_Pol_2".
        int i = 0;

        if (Triangle.isOn == true)
        {
            foreach (GameObject PolObj in GameObject.FindObjectsOfType(typeof(GameObject)))
            {
                // The length check comes before Substring(0, 8), which would throw for names
                // shorter than eight characters.
                if (PolObj.name.Length > 7)
                {
                    if (PolObj.name.Substring(0, 8) == "Triangle")
                    {
                        // Only the first three mesh vertices are read. They are used exactly as
                        // stored in the mesh, with no TransformPoint, so the object's position,
                        // rotation and scale are not applied here.
                        UnityEngine.Mesh mesh = PolObj.GetComponent<MeshFilter>().mesh;

                        Vector3[] vertices = mesh.vertices;
                        int[] triangles = mesh.triangles;

                        // Unity's (x, y, z) becomes DXF (x, z, y), so Unity's horizontal X/Z plane
                        // becomes the DXF XY plane and Unity height becomes DXF elevation.
                        Face3d triang = new Face3d(new netDxf.Vector3(vertices[0].x, vertices[0].z, vertices[0].y),
                            new netDxf.Vector3(vertices[1].x, vertices[1].z, vertices[1].y),
                            new netDxf.Vector3(vertices[2].x, vertices[2].z, vertices[2].y));

                        // A separate layer per triangle lets each triangle carry its own colour,
                        // because the colour is set on the layer and not on the entity.
                        triang.Layer = new Layer("A_Pol_" + i.ToString());

                        // The material's red, green and blue components become the layer colour;
                        // alpha is dropped.
                        Color layerColor = PolObj.GetComponent<Renderer>().material.color;
                        triang.Layer.Color = new AciColor(layerColor.r, layerColor.g, layerColor.b);

                        dxf.AddEntity(triang);

                        i = i + 1;
                    }
                }
            }
        }

        // Contour objects are matched by a nine-character "Countur2D" prefix, guarded by the
        // length check just as in the triangle case.
        if (Countur.isOn == true)
        {
            foreach (GameObject PolObj in GameObject.FindObjectsOfType(typeof(GameObject)))
            {
                if (PolObj.name.Length > 8)
                {
                    if (PolObj.name.Substring(0, 9) == "Countur2D")
                    {
                        // Only positions 0 and 1 of the LineRenderer are read, so each contour
                        // becomes a two-point polyline. Any further points the renderer holds are
                        // not exported.
                        LineRenderer lr = PolObj.GetComponent<LineRenderer>();
                        // The same X/Z-to-DXF swap as for triangles. Unity Y becomes the DXF Z of
                        // each polyline vertex.
                        netDxf.Vector3 startPoint = new netDxf.Vector3(lr.GetPosition(0).x, lr.GetPosition(0).z, lr.GetPosition(0).y);
                        netDxf.Vector3 endPoint = new netDxf.Vector3(lr.GetPosition(1).x, lr.GetPosition(1).z, lr.GetPosition(1).y);
                        Polyline coutur = new Polyline(new netDxf.Vector3[] { startPoint, endPoint });
                        coutur.Layer = new Layer("Изополя");
                        coutur.Layer.Color = AciColor.DarkGray;
                        dxf.AddEntity(coutur);
                    }
                }
            }
        }

        // Measurement points are matched by a long name prefix. Each becomes a blue circle of
        // radius 0.2 on the shared "Пилоны" layer.
        if (PilonsPoints.isOn == true)
        {
            foreach (GameObject PolObj in GameObject.FindObjectsOfType(typeof(GameObject)))
            {
                if (PolObj.name.Length > 9)
                {
                    if (PolObj.name.StartsWith("Измерительные_точки_(уровень_над_поверхностью_земли_H=10_мм)"))
                    {
                        // The centre takes Unity X and Z as DXF X and Y, and the elevation is
                        // forced to 0, so the object's height is discarded.
                        netDxf.Vector3 centerCoutur = new netDxf.Vector3(PolObj.transform.position.x, PolObj.transform.position.z, 0);
                        double radius = 0.2;
                        Circle circlePoints = new Circle(centerCoutur, radius);
                        circlePoints.Layer = new Layer("Пилоны");
                        circlePoints.Layer.Color = AciColor.Blue;
                        dxf.AddEntity(circlePoints);
                    }
                }
            }
        }

        // Label objects whose names begin with "TextName" become DXF Text entities 0.15 units high
        // on the "Надписи" layer. Their string is read from the TextMesh component.
        if (Text.isOn == true)
        {
            foreach (GameObject PolObj in GameObject.FindObjectsOfType(typeof(GameObject)))
            {
                if (PolObj.name.Length > 7)
                {
                    if (PolObj.name.Substring(0, 8) == "TextName")
                    {
                        string textNameTri = PolObj.GetComponent<TextMesh>().text;
                        // Labels are placed by their transform's X and Z only, as a 2D insertion
                        // point.
                        netDxf.Vector2 positionNmaeTriangle = new netDxf.Vector2(PolObj.transform.position.x, PolObj.transform.position.z);
                        double heightText = 0.15f;
                        netDxf.Entities.Text textName = new netDxf.Entities.Text(textNameTri, positionNmaeTriangle, heightText);
                        textName.Layer = new Layer("Надписи");
                        textName.Layer.Color = AciColor.DarkGray;
                        dxf.AddEntity(textName);
                    }
                }
            }
        }

        // Entities are written only after every enabled category has been gathered. An exception
        // in any loop, such as a missing MeshFilter or LineRenderer, leaves no file written.
        dxf.Save(fileName);

        bool isBinary;
        // Reads the saved file's version back from disk and, when it is AutoCad2000 or later,
        // parses the file again with Load.
        DxfVersion dxfVersion = DxfDocument.CheckDxfFileVersion(fileName, out isBinary);
        if (dxfVersion >= DxfVersion.AutoCad2000)
        {
            DxfDocument loaded = DxfDocument.Load(fileName);
        }
    }

    /// <summary>
    /// Maps a column object's name, which must be an integer string, to a named and coloured layer.
    /// Only the values 6, 8, 10, 12, 14, 16, 18, 20, 22, 25, 28, 32, 36 and 40, and anything above
    /// 40, get a dedicated layer.
    /// </summary>
    public Layer CreateColorLayer(string name)
    {
        // int.Parse throws FormatException for a non-numeric name. Because this runs inside the
        // mesh exports, that ends the export before the file is saved.
        int intName =int.Parse(name);
        AciColor nameColor = new AciColor();
        // Fallback for every value not listed below. For example, 7, 0 or -3 all return a new
        // layer named "0" with no colour set here.
        Layer layer = new Layer("0");

        // The checks are separate ifs and not else-ifs, but their values never overlap. So at most
        // one of them replaces the default: 40 gives "Sekciya_J_K_L_N", while 41 falls through to
        // the "> 40" case.
        if (intName == 6)
        {
            layer = new Layer("Pilony_5m") { Color = new AciColor(255, 255, 255) };
        }

        if (intName == 8)
        {
            layer = new Layer("Pilony_4m") { Color = new AciColor(127, 127, 127) };
        }

        if (intName == 10)
        {
            layer = new Layer("Pilony_3m") { Color = new AciColor(136, 0, 21) };
        }

        if (intName == 12)
        {
            layer = new Layer("Pilony_2m") { Color = new AciColor(237, 28, 36) };
        }

        if (intName == 14)
        {
            layer = new Layer("Pilony_1m") { Color = new AciColor(255, 127, 39) };
        }

        if (intName == 16)
        {
            layer = new Layer("Poverhnost_zemli") { Color = new AciColor(255, 242, 0) };
        }

        if (intName == 18)
        {
            layer = new Layer("Podval_1") { Color = new AciColor(34, 177, 76) };
        }

        if (intName == 20)
        {
            layer = new Layer("Sekciya_A_B") { Color = new AciColor(0, 162, 232) };
        }

        if (intName == 22)
        {
            layer = new Layer("Sekciya_D") { Color = new AciColor(63, 72, 204) };
        }

        if (intName == 25)
        {
            layer = new Layer("Sekciya_E_F") { Color = new AciColor(112, 146, 190) };
        }

        if (intName == 28)
        {
            layer = new Layer("Sekciya_G") { Color = new AciColor(163, 73, 164) };
        }

        if (intName == 32)
        {
            layer = new Layer("Sekciya_H") { Color = new AciColor(185, 122, 87) };
        }

        if (intName == 36)
        {
            layer = new Layer("Sekciya_I") { Color = new AciColor(200, 191, 231) };
        }

        if (intName == 40)
        {
            layer = new Layer("Sekciya_J_K_L_N") { Color = new AciColor(255, 174, 201) };
        }

        if (intName > 40)
        {
            layer = new Layer("Novostroyki") { Color = new AciColor(153, 217, 234) };
        }

        // Each call returns a new Layer instance, even for the same name.
        return layer;
    }

    /// <summary>
    /// Builds scene objects from the lines, circles and texts of a DXF file. Everything is placed
    /// at height 1.0 and scaled by 1/1000, using one shared offset so the whole drawing moves
    /// together.
    /// </summary>
    public void ImportDxfFile()
    {     

        // The path is built from DXFnameFile's text plus ".dxf" inside the DXF_input_Content
        // folder under persistentDataPath.
        string fileName = DXFnameFile.GetComponent<Text>().text;
        DxfDocument dxf = DxfDocument.Load(Application.persistentDataPath + "/" + "DXF_input_Content" + "/" + fileName + ".dxf");

        // The first pass collects the scaled X and Y of every line endpoint, to find the drawing's
        // lower-left extent.
        List<float> allmetersX = new List<float>();
        List<float> allmetersY = new List<float>();

        foreach (netDxf.Entities.Line line in dxf.Lines)
        {
            Vector3 StartLine = new Vector3((float)line.StartPoint.X / 1000f, 1.0f, (float)line.StartPoint.Y / 1000f);
            Vector3 EndLine = new Vector3((float)line.EndPoint.X / 1000f, 1.0f, (float)line.EndPoint.Y / 1000f);

            allmetersX.Add((float)line.StartPoint.X / 1000f);
            allmetersX.Add((float)line.EndPoint.X / 1000f);

            allmetersY.Add((float)line.StartPoint.Y / 1000f);
            allmetersY.Add((float)line.EndPoint.Y / 1000f);
        }

        // The offset moves the smallest line X to 173 and the smallest line Y to 263 in scene
        // units. For example, a minimum X of 5000 scales to 5.0 and gives an offset of 168. If the
        // file has no Line entities, Min() throws on the empty list before anything is drawn.
        float distanceObjectArrayX = 173.0f - allmetersX.Min();
        float distanceObjectArrayY = 263.0f - allmetersY.Min();

        // The second pass draws each line with the offset applied. Circles and texts reuse the
        // same offset, so their own extents never move the origin.
        foreach (netDxf.Entities.Line line in dxf.Lines)
        {
            Vector3 StartLine = new Vector3((float)line.StartPoint.X / 1000f + distanceObjectArrayX, 1.0f, (float)line.StartPoint.Y / 1000f + distanceObjectArrayY);
            Vector3 EndLine = new Vector3((float)line.EndPoint.X / 1000f + distanceObjectArrayX, 1.0f, (float)line.EndPoint.Y / 1000f + distanceObjectArrayY);

            // The start point is passed twice: once as the object's position and once as the first
            // vertex. The LineRenderer stays in world space, its default, so the two vertices are
            // absolute scene positions.
            CreateLineSegment(StartLine, StartLine, EndLine);
        }

        // Both the radius and the centre are divided by 1000, matching the lines, so circles keep
        // their size relative to the rest of the drawing.
        foreach (netDxf.Entities.Circle circle in dxf.Circles)
        {
            float RadiusCircle = (float)circle.Radius / 1000f;
            Vector3 centrCircle = new Vector3((float)circle.Center.X / 1000f + distanceObjectArrayX, 1.0f, (float)circle.Center.Y / 1000f + distanceObjectArrayY);
            DrawCircleOutline(centrCircle, RadiusCircle);
        }

        // Labels use the same placement as lines. Their value, height and rotation are passed on
        // to CreateMapLabel.
        foreach (netDxf.Entities.Text floorText in dxf.Texts)
        {
            string valueText = floorText.Value;
            // The height is not divided by 1000. CreateMapLabel truncates it to an integer font
            // size, so a height of 2.5 gives fontSize 2, and heights below 1 give 0.
            float heightText = (float)floorText.Height;
            float rotationText = (float)floorText.Rotation;
            // The rotation value is passed unchanged; CreateMapLabel negates it around the scene's
            // Y axis.
            Vector3 positionText = new Vector3((float)floorText.Position.X / 1000f + distanceObjectArrayX, 1.0f, (float)floorText.Position.Y / 1000f + distanceObjectArrayY);
            CreateMapLabel(positionText, valueText, heightText, rotationText);
        }
    }

    /// <summary>
    /// Writes building columns and metal columns as closed boxes of six four-sided Face3d entities,
    /// plus axis labels as Text. The result goes to Karkasы_zdanij_работы/&lt;Export text&gt;.dxf.
    /// </summary>
    public void ExportMeshDxf()
    {
        string saveNmae = Export.text;

        if (!Directory.Exists(Application.persistentDataPath + "/" + "Karkasы_zdanij_работы" + "/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + "Karkasы_zdanij_работы" + "/");
        }

        string fileName = Application.persistentDataPath + "/" + "Karkasы_zdanij_работы" + "/" + saveNmae + ".dxf";

        DxfDocument dxf = new DxfDocument();

        // Scans every active scene object. Only the two parent objects with these exact names
        // contribute, and only their direct children are read.
        foreach (GameObject colGen in GameObject.FindObjectsOfType(typeof(GameObject)))
        {
            if (colGen.name == "Kolonni_Stroitelstvo_работы")
            {
                foreach (Transform child in colGen.transform)
                {
                    // Every child of the column parent except the label object is treated as a box
                    // mesh. It must have a MeshFilter, a Renderer, at least eight vertices and an
                    // integer name for CreateColorLayer.
                    if (child.name != "Надпись на колонне_работы")
                    {
                        GameObject cyn = child.gameObject;
                        var mesh = cyn.GetComponent<MeshFilter>().mesh;
                        var verts = mesh.vertices;
                        List<netDxf.Vector3> verts1 = new List<netDxf.Vector3>();
                        for (int temp = 0; temp < verts.Length; temp++)
                        {
                            // TransformPoint moves each vertex into world space, so unlike the
                            // triangle export this includes the child's position, rotation and
                            // scale, before the Y/Z swap.
                            var move = cyn.transform.TransformPoint(verts[temp]);
                            verts1.Add(new netDxf.Vector3(move.x, move.z, move.y));
                        }

                        // Reorders vertices 7, 6, 0, 1, 5, 4, 2, 3 so that entries 0–3 form one
                        // ring of the box and 4–7 the other, with entry k joined to entry k+4. A
                        // mesh with fewer than eight vertices throws ArgumentOutOfRangeException
                        // here.
                        var verts2 = new List<netDxf.Vector3>();
                        verts2.Add(verts1[7]);
                        verts2.Add(verts1[6]);
                        verts2.Add(verts1[0]);
                        verts2.Add(verts1[1]);
                        verts2.Add(verts1[5]);
                        verts2.Add(verts1[4]);
                        verts2.Add(verts1[2]);
                        verts2.Add(verts1[3]);

                        Color layerColor = child.gameObject.GetComponent<Renderer>().material.color;

                        // Face 1 closes the first ring (0, 3, 2, 1). Faces 2–5 are the sides, each
                        // joining two neighbours k and k+1 with k+4 and k+5. Face 6 closes the
                        // second ring (4, 5, 6, 7).
                        var face1 = new Face3d(new netDxf.Vector3(verts2[0].X, verts2[0].Y, verts2[0].Z), new netDxf.Vector3(verts2[3].X, verts2[3].Y, verts2[3].Z),
                            new netDxf.Vector3(verts2[2].X, verts2[2].Y, verts2[2].Z), new netDxf.Vector3(verts2[1].X, verts2[1].Y, verts2[1].Z));
                        // The layer and its colour come from the child's name, such as "16" giving
                        // Poverhnost_zemli, and not from the material colour read above.
                        face1.Layer = CreateColorLayer(child.name);
                        dxf.AddEntity(face1);

                        var face2 = new Face3d(new netDxf.Vector3(verts2[0].X, verts2[0].Y, verts2[0].Z), new netDxf.Vector3(verts2[1].X, verts2[1].Y, verts2[1].Z),
                            new netDxf.Vector3(verts2[5].X, verts2[5].Y, verts2[5].Z), new netDxf.Vector3(verts2[4].X, verts2[4].Y, verts2[4].Z));
                        face2.Layer = CreateColorLayer(child.name);
                        dxf.AddEntity(face2);

                        var face3 = new Face3d(new netDxf.Vector3(verts2[1].X, verts2[1].Y, verts2[1].Z), new netDxf.Vector3(verts2[2].X, verts2[2].Y, verts2[2].Z),
                            new netDxf.Vector3(verts2[6].X, verts2[6].Y, verts2[6].Z), new netDxf.Vector3(verts2[5].X, verts2[5].Y, verts2[5].Z));
                        face3.Layer = CreateColorLayer(child.name);
                        dxf.AddEntity(face3);

                        var face4 = new Face3d(new netDxf.Vector3(verts2[2].X, verts2[2].Y, verts2[2].Z), new netDxf.Vector3(verts2[3].X, verts2[3].Y, verts2[3].Z),
                            new netDxf.Vector3(verts2[7].X, verts2[7].Y, verts2[7].Z), new netDxf.Vector3(verts2[6].X, verts2[6].Y, verts2[6].Z));
                        face4.Layer = CreateColorLayer(child.name);
                        dxf.AddEntity(face4);

                        var face5 = new Face3d(new netDxf.Vector3(verts2[0].X, verts2[0].Y, verts2[0].Z), new netDxf.Vector3(verts2[4].X, verts2[4].Y, verts2[4].Z),
                            new netDxf.Vector3(verts2[7].X, verts2[7].Y, verts2[7].Z), new netDxf.Vector3(verts2[3].X, verts2[3].Y, verts2[3].Z));
                        face5.Layer = CreateColorLayer(child.name);
                        dxf.AddEntity(face5);

                        var face6 = new Face3d(new netDxf.Vector3(verts2[4].X, verts2[4].Y, verts2[4].Z), new netDxf.Vector3(verts2[5].X, verts2[5].Y, verts2[5].Z),
                            new netDxf.Vector3(verts2[6].X, verts2[6].Y, verts2[6].Z), new netDxf.Vector3(verts2[7].X, verts2[7].Y, verts2[7].Z));
                        face6.Layer = CreateColorLayer(child.name);
                        dxf.AddEntity(face6);
                    }

                    // Label children become DXF Text 0.05 high at a fixed elevation of 30, offset
                    // 0.1 from the label's position.
                    if (child.name == "Надпись на колонне_работы")
                    {
                        // child.rotation.z is the quaternion's z component, not an angle in
                        // degrees. It is compared exactly, so only 0 or exactly 0.5 produce text,
                        // and any other rotation skips the label.
                        if (child.rotation.z == 0)
                        {
                            netDxf.Entities.Text columnTextmesh1 = new netDxf.Entities.Text(child.GetComponent<TextMesh>().text,
                                new netDxf.Vector3(child.position.x, child.position.z + 0.1, 30), 0.05);
                            columnTextmesh1.Layer = new Layer("Подписи по осям_работы");
                            dxf.AddEntity(columnTextmesh1);
                        }

                        // The rotated case turns the text by 90 degrees and shifts it 0.1 toward
                        // negative X instead of positive Y.
                        if (child.rotation.z == 0.5f)
                        {
                            netDxf.Entities.Text columnTextmesh2 = new netDxf.Entities.Text(child.GetComponent<TextMesh>().text,
                                new netDxf.Vector3(child.position.x - 0.1, child.position.z, 30), 0.05);
                            columnTextmesh2.Layer = new Layer("Подписи по осям_работы");
                            columnTextmesh2.Rotation = 90;
                            dxf.AddEntity(columnTextmesh2);
                        }

                    }
                }
            }

            // Metal columns go through the same box routine but always land on the single layer
            // "Objects0_работы"; their names are never parsed.
            if (colGen.name == "Constr_objects_работы")
            {
                foreach (Transform child in colGen.transform)
                {
                    // Only children named exactly "metalCol_работы" are exported. Other children
                    // of this parent are ignored.
                    if (child.name == "metalCol_работы")
                    {
                        GameObject objMetal = child.gameObject;
                        var mesh = objMetal.GetComponent<MeshFilter>().mesh;
                        var verts = mesh.vertices;
                        List<netDxf.Vector3> listVerts = new List<netDxf.Vector3>();
                        for (int temp = 0; temp < verts.Length; temp++)
                        {
                            var move = objMetal.transform.TransformPoint(verts[temp]);
                            listVerts.Add(new netDxf.Vector3(move.x, move.z, move.y));
                        }

                        // This uses the same 7, 6, 0, 1, 5, 4, 2, 3 reordering as the column
                        // meshes, so the six face definitions below match those above.
                        var vertsZ = new List<netDxf.Vector3>();
                        vertsZ.Add(listVerts[7]);
                        vertsZ.Add(listVerts[6]);
                        vertsZ.Add(listVerts[0]);
                        vertsZ.Add(listVerts[1]);
                        vertsZ.Add(listVerts[5]);
                        vertsZ.Add(listVerts[4]);
                        vertsZ.Add(listVerts[2]);
                        vertsZ.Add(listVerts[3]);

                        Color layerColor = child.gameObject.GetComponent<Renderer>().material.color;

                        var face1 = new Face3d(new netDxf.Vector3(vertsZ[0].X, vertsZ[0].Y, vertsZ[0].Z), new netDxf.Vector3(vertsZ[3].X, vertsZ[3].Y, vertsZ[3].Z),
                            new netDxf.Vector3(vertsZ[2].X, vertsZ[2].Y, vertsZ[2].Z), new netDxf.Vector3(vertsZ[1].X, vertsZ[1].Y, vertsZ[1].Z));
                        face1.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face1);

                        var face2 = new Face3d(new netDxf.Vector3(vertsZ[0].X, vertsZ[0].Y, vertsZ[0].Z), new netDxf.Vector3(vertsZ[1].X, vertsZ[1].Y, vertsZ[1].Z),
                            new netDxf.Vector3(vertsZ[5].X, vertsZ[5].Y, vertsZ[5].Z), new netDxf.Vector3(vertsZ[4].X, vertsZ[4].Y, vertsZ[4].Z));
                        face2.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face2);

                        var face3 = new Face3d(new netDxf.Vector3(vertsZ[1].X, vertsZ[1].Y, vertsZ[1].Z), new netDxf.Vector3(vertsZ[2].X, vertsZ[2].Y, vertsZ[2].Z),
                            new netDxf.Vector3(vertsZ[6].X, vertsZ[6].Y, vertsZ[6].Z), new netDxf.Vector3(vertsZ[5].X, vertsZ[5].Y, vertsZ[5].Z));
                        face3.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face3);

                        var face4 = new Face3d(new netDxf.Vector3(vertsZ[2].X, vertsZ[2].Y, vertsZ[2].Z), new netDxf.Vector3(vertsZ[3].X, vertsZ[3].Y, vertsZ[3].Z),
                            new netDxf.Vector3(vertsZ[7].X, vertsZ[7].Y, vertsZ[7].Z), new netDxf.Vector3(vertsZ[6].X, vertsZ[6].Y, vertsZ[6].Z));
                        face4.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face4);

                        var face5 = new Face3d(new netDxf.Vector3(vertsZ[0].X, vertsZ[0].Y, vertsZ[0].Z), new netDxf.Vector3(vertsZ[4].X, vertsZ[4].Y, vertsZ[4].Z),
                            new netDxf.Vector3(vertsZ[7].X, vertsZ[7].Y, vertsZ[7].Z), new netDxf.Vector3(vertsZ[3].X, vertsZ[3].Y, vertsZ[3].Z));
                        face5.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face5);

                        var face6 = new Face3d(new netDxf.Vector3(vertsZ[4].X, vertsZ[4].Y, vertsZ[4].Z), new netDxf.Vector3(vertsZ[5].X, vertsZ[5].Y, vertsZ[5].Z),
                            new netDxf.Vector3(vertsZ[6].X, vertsZ[6].Y, vertsZ[6].Z), new netDxf.Vector3(vertsZ[7].X, vertsZ[7].Y, vertsZ[7].Z));
                        face6.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face6);
                    }
                }
            }
        }

        // The whole scene is collected first and written once. A failing child, such as a
        // non-numeric name, leaves no file.
        dxf.Save(fileName);

        bool isBinary;
        // Same read-back as in SaveSceneDxfAlternate, with the AutoCad2000 threshold.
        DxfVersion dxfVersion = DxfDocument.CheckDxfFileVersion(fileName, out isBinary);
        if (dxfVersion >= DxfVersion.AutoCad2000)
        {
            DxfDocument loaded = DxfDocument.Load(fileName);
        }
    }



    /// <summary>
    /// Builds the same box and label output as ExportMeshDxf from every active object whose name
    /// starts with "Karkas_working". All matching groups go into one file in the AG_Karkasы_работы
    /// folder.
    /// </summary>
    public void ExportAiGroupDxf(string suffix)
    {
        string saveNmae = AIexport.text;

        if (!Directory.Exists(Application.persistentDataPath + "/" + "AG_Karkasы_работы" + "/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + "AG_Karkasы_работы" + "/");
        }

        // For example, AIexport text "plan" and suffix "_v2" give AG_Karkasы_работы/plan_v2.dxf,
        // so one base name can produce several files.
        string fileName = Application.persistentDataPath + "/" + "AG_Karkasы_работы" + "/" + saveNmae + suffix + ".dxf";

        DxfDocument dxf = new DxfDocument();

        foreach (GameObject colGen in GameObject.FindObjectsOfType(typeof(GameObject)))
        {
            // Several parents can match this prefix, and all their children are appended to the
            // same document in scene order.
            if (colGen.name.Length > 10)
            {
                if (colGen.name.StartsWith("Karkas_working"))
                {
                    foreach (Transform child in colGen.transform)
                    {
                        if (child.name != "Надпись на колонне_работы")
                        {
                            GameObject cyn = child.gameObject;
                            var mesh = cyn.GetComponent<MeshFilter>().mesh;
                            var verts = mesh.vertices;
                            List<netDxf.Vector3> verts1 = new List<netDxf.Vector3>();
                            for (int temp = 0; temp < verts.Length; temp++)
                            {
                                var move = cyn.transform.TransformPoint(verts[temp]);
                                verts1.Add(new netDxf.Vector3(move.x, move.z, move.y));
                            }

                            var verts2 = new List<netDxf.Vector3>();
                            verts2.Add(verts1[7]);
                            verts2.Add(verts1[6]);
                            verts2.Add(verts1[0]);
                            verts2.Add(verts1[1]);
                            verts2.Add(verts1[5]);
                            verts2.Add(verts1[4]);
                            verts2.Add(verts1[2]);
                            verts2.Add(verts1[3]);

                            Color layerColor = child.gameObject.GetComponent<Renderer>().material.color;

                            var face1 = new Face3d(new netDxf.Vector3(verts2[0].X, verts2[0].Y, verts2[0].Z), new netDxf.Vector3(verts2[3].X, verts2[3].Y, verts2[3].Z),
                                new netDxf.Vector3(verts2[2].X, verts2[2].Y, verts2[2].Z), new netDxf.Vector3(verts2[1].X, verts2[1].Y, verts2[1].Z));
                            face1.Layer = CreateColorLayer(child.name);
                            dxf.AddEntity(face1);

                            var face2 = new Face3d(new netDxf.Vector3(verts2[0].X, verts2[0].Y, verts2[0].Z), new netDxf.Vector3(verts2[1].X, verts2[1].Y, verts2[1].Z),
                                new netDxf.Vector3(verts2[5].X, verts2[5].Y, verts2[5].Z), new netDxf.Vector3(verts2[4].X, verts2[4].Y, verts2[4].Z));
                            face2.Layer = CreateColorLayer(child.name);
                            dxf.AddEntity(face2);

                            var face3 = new Face3d(new netDxf.Vector3(verts2[1].X, verts2[1].Y, verts2[1].Z), new netDxf.Vector3(verts2[2].X, verts2[2].Y, verts2[2].Z),
                                new netDxf.Vector3(verts2[6].X, verts2[6].Y, verts2[6].Z), new netDxf.Vector3(verts2[5].X, verts2[5].Y, verts2[5].Z));
                            face3.Layer = CreateColorLayer(child.name);
                            dxf.AddEntity(face3);

                            var face4 = new Face3d(new netDxf.Vector3(verts2[2].X, verts2[2].Y, verts2[2].Z), new netDxf.Vector3(verts2[3].X, verts2[3].Y, verts2[3].Z),
                                new netDxf.Vector3(verts2[7].X, verts2[7].Y, verts2[7].Z), new netDxf.Vector3(verts2[6].X, verts2[6].Y, verts2[6].Z));
                            face4.Layer = CreateColorLayer(child.name);
                            dxf.AddEntity(face4);

                            var face5 = new Face3d(new netDxf.Vector3(verts2[0].X, verts2[0].Y, verts2[0].Z), new netDxf.Vector3(verts2[4].X, verts2[4].Y, verts2[4].Z),
                                new netDxf.Vector3(verts2[7].X, verts2[7].Y, verts2[7].Z), new netDxf.Vector3(verts2[3].X, verts2[3].Y, verts2[3].Z));
                            face5.Layer = CreateColorLayer(child.name);
                            dxf.AddEntity(face5);

                            var face6 = new Face3d(new netDxf.Vector3(verts2[4].X, verts2[4].Y, verts2[4].Z), new netDxf.Vector3(verts2[5].X, verts2[5].Y, verts2[5].Z),
                                new netDxf.Vector3(verts2[6].X, verts2[6].Y, verts2[6].Z), new netDxf.Vector3(verts2[7].X, verts2[7].Y, verts2[7].Z));
                            face6.Layer = CreateColorLayer(child.name);
                            dxf.AddEntity(face6);
                        }

                        if (child.name == "Надпись на колонне_работы")
                        {
                            if (child.rotation.z == 0)
                            {
                                netDxf.Entities.Text columnTextmesh1 = new netDxf.Entities.Text(child.GetComponent<TextMesh>().text,
                                    new netDxf.Vector3(child.position.x, child.position.z + 0.1, 30), 0.05);
                                columnTextmesh1.Layer = new Layer("Подписи по осям_работы");
                                dxf.AddEntity(columnTextmesh1);
                            }

                            if (child.rotation.z == 0.5f)
                            {
                                netDxf.Entities.Text columnTextmesh2 = new netDxf.Entities.Text(child.GetComponent<TextMesh>().text,
                                    new netDxf.Vector3(child.position.x - 0.1, child.position.z, 30), 0.05);
                                columnTextmesh2.Layer = new Layer("Подписи по осям_работы");
                                columnTextmesh2.Rotation = 90;
                                dxf.AddEntity(columnTextmesh2);
                            }

                        }
                    }
                }
            }

            // Metal columns are exported here just as in ExportMeshDxf, so both files share the
            // "Objects0_работы" layer content.
            if (colGen.name == "Constr_objects_работы")
            {
                foreach (Transform child in colGen.transform)
                {
                    if (child.name == "metalCol_работы")
                    {
                        GameObject objMetal = child.gameObject;
                        var mesh = objMetal.GetComponent<MeshFilter>().mesh;
                        var verts = mesh.vertices;
                        List<netDxf.Vector3> listVerts = new List<netDxf.Vector3>();
                        for (int temp = 0; temp < verts.Length; temp++)
                        {
                            var move = objMetal.transform.TransformPoint(verts[temp]);
                            listVerts.Add(new netDxf.Vector3(move.x, move.z, move.y));
                        }

                        var vertsZ = new List<netDxf.Vector3>();
                        vertsZ.Add(listVerts[7]);
                        vertsZ.Add(listVerts[6]);
                        vertsZ.Add(listVerts[0]);
                        vertsZ.Add(listVerts[1]);
                        vertsZ.Add(listVerts[5]);
                        vertsZ.Add(listVerts[4]);
                        vertsZ.Add(listVerts[2]);
                        vertsZ.Add(listVerts[3]);

                        Color layerColor = child.gameObject.GetComponent<Renderer>().material.color;

                        var face1 = new Face3d(new netDxf.Vector3(vertsZ[0].X, vertsZ[0].Y, vertsZ[0].Z), new netDxf.Vector3(vertsZ[3].X, vertsZ[3].Y, vertsZ[3].Z),
                            new netDxf.Vector3(vertsZ[2].X, vertsZ[2].Y, vertsZ[2].Z), new netDxf.Vector3(vertsZ[1].X, vertsZ[1].Y, vertsZ[1].Z));
                        face1.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face1);

                        var face2 = new Face3d(new netDxf.Vector3(vertsZ[0].X, vertsZ[0].Y, vertsZ[0].Z), new netDxf.Vector3(vertsZ[1].X, vertsZ[1].Y, vertsZ[1].Z),
                            new netDxf.Vector3(vertsZ[5].X, vertsZ[5].Y, vertsZ[5].Z), new netDxf.Vector3(vertsZ[4].X, vertsZ[4].Y, vertsZ[4].Z));
                        face2.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face2);

                        var face3 = new Face3d(new netDxf.Vector3(vertsZ[1].X, vertsZ[1].Y, vertsZ[1].Z), new netDxf.Vector3(vertsZ[2].X, vertsZ[2].Y, vertsZ[2].Z),
                            new netDxf.Vector3(vertsZ[6].X, vertsZ[6].Y, vertsZ[6].Z), new netDxf.Vector3(vertsZ[5].X, vertsZ[5].Y, vertsZ[5].Z));
                        face3.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face3);

                        var face4 = new Face3d(new netDxf.Vector3(vertsZ[2].X, vertsZ[2].Y, vertsZ[2].Z), new netDxf.Vector3(vertsZ[3].X, vertsZ[3].Y, vertsZ[3].Z),
                            new netDxf.Vector3(vertsZ[7].X, vertsZ[7].Y, vertsZ[7].Z), new netDxf.Vector3(vertsZ[6].X, vertsZ[6].Y, vertsZ[6].Z));
                        face4.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face4);

                        var face5 = new Face3d(new netDxf.Vector3(vertsZ[0].X, vertsZ[0].Y, vertsZ[0].Z), new netDxf.Vector3(vertsZ[4].X, vertsZ[4].Y, vertsZ[4].Z),
                            new netDxf.Vector3(vertsZ[7].X, vertsZ[7].Y, vertsZ[7].Z), new netDxf.Vector3(vertsZ[3].X, vertsZ[3].Y, vertsZ[3].Z));
                        face5.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face5);

                        var face6 = new Face3d(new netDxf.Vector3(vertsZ[4].X, vertsZ[4].Y, vertsZ[4].Z), new netDxf.Vector3(vertsZ[5].X, vertsZ[5].Y, vertsZ[5].Z),
                            new netDxf.Vector3(vertsZ[6].X, vertsZ[6].Y, vertsZ[6].Z), new netDxf.Vector3(vertsZ[7].X, vertsZ[7].Y, vertsZ[7].Z));
                        face6.Layer = new Layer("Objects0_работы");
                        dxf.AddEntity(face6);
                    }
                }
            }
        }

        dxf.Save(fileName);

        bool isBinary;
        DxfVersion dxfVersion = DxfDocument.CheckDxfFileVersion(fileName, out isBinary);
        // This method's read-back threshold is AutoCad2018, unlike the AutoCad2000 used by the
        // other two exports.
        if (dxfVersion >= DxfVersion.AutoCad2018)
        {
            DxfDocument loaded = DxfDocument.Load(fileName);
        }
    }

    //Эта функция отвечает за рисование окружности
    //rad - радиус окружности
    public void DrawCircleOutline(Vector3 pos, float rad)
    {
        // One segment per degree. With positionCount set to segments + 1, the 361st point at 360°
        // matches the first and closes the loop.
        int segments = 360;
        GameObject gameObject = new GameObject();
        gameObject.name = "Polyline";
        gameObject.transform.position = pos;
        gameObject.AddComponent<LineRenderer>();
        LineRenderer lr = gameObject.GetComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Unlit/Color"));
        lr.material.color = new Color(0, 0, 0, 1);
        // Local space makes the points offsets from the object's position, which is the circle
        // centre, so the object can be moved as a whole.
        lr.useWorldSpace = false;
        lr.startWidth = 0.03f;
        lr.endWidth = 0.03f;
        lr.positionCount = segments + 1;

        var points = new Vector3[segments + 1];

        // Angle i runs 0 to 360 degrees, converted to radians for Sin and Cos.
        for (int i = 0; i < segments + 1; i++)
        {
            var rad1 = Mathf.Deg2Rad * (i);
            // Sin drives X and Cos drives Z, so the circle lies flat in the horizontal plane. It
            // starts at (0, 0, rad) and reaches (rad, 0, 0) at 90°. For a radius of 0.5, point 180
            // is (≈0, 0, -0.5).
            points[i] = new Vector3(Mathf.Sin(rad1) * rad, 0, Mathf.Cos(rad1) * rad);
        }

        lr.SetPositions(points);
    }

    /// Эта функция отвечает за рисование линий
    /// pos - координаты позиции одного из концов линии
    /// start - позиция начала линни
    /// end - позиция конца линни
    public void CreateLineSegment(Vector3 pos, Vector3 start, Vector3 end)
    {
        //Создаем GameObject в игре
        GameObject gameObject = new GameObject();
        //Переименовываем GameObject в игре
        gameObject.name = "Polyline";
        //Задаем позицию GameObject
        gameObject.transform.position = pos;
        //Добавляем компонент отрисовки линий в GameObject
        gameObject.AddComponent<LineRenderer>();

        //Назначаем компонент GameObject компоненто отрисовки линий
        LineRenderer lr = gameObject.GetComponent<LineRenderer>();
        //задаем толщину начала линии
        lr.startWidth = 0.03f;
        //задаем толщину конца линии
        lr.endWidth = 0.03f;
        //Задаем материал для линии
        lr.material = new Material(Shader.Find("Unlit/Color"));
        //Задаем цвет линии
        lr.material.color = new Color(0, 0, 0, 1);
        //Задаем начальную позицию для линии
        lr.SetPosition(0, start);
        //Задаем конечную позицию для линни
        lr.SetPosition(1, end);
    }

    /// <summary>
    /// Эта функция отвечает за создание TextMesh в сцене
    /// pos - координаты позиции текста
    /// text - само текст на плане которая будет отображаться 
    /// size - размер текста в виде цифры 
    /// rot - значения поворота текста
    /// </summary>
    public void CreateMapLabel(Vector3 pos, string text, float size, float rot)
    {
        //Создаем новый игровой объект в ивнутри игры задаем ему позиции начала координат в плоскости и задаем ему размер
        GameObject gm1 = new GameObject("Polyline") { transform = { localScale = new Vector3(0.015f, 0.015f, 0.015f), eulerAngles = new Vector3(90f, -rot, 0), position = pos } };
        //Добавляем Компонент TextMes к игровому объекту
        gm1.AddComponent<TextMesh>();
        //Задаем размер шрифта от цифрового значения в параметрах функции
        gm1.GetComponent<TextMesh>().fontSize = (int)size;
        //Задаем тип выравнивания текста
        gm1.GetComponent<TextMesh>().anchor = TextAnchor.MiddleLeft;
        //Задается 3D цвет текста вместо 0, 0, 0, 1 можно подставить другие значения цвета
        gm1.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
        //Само значение текста в переменной string
        gm1.GetComponent<TextMesh>().text = text;
    }
}
