/*
 * Collects every non-empty mesh below an object and writes it out as ASCII FBX text. Each mesh
 * becomes a Geometry block and a Model block in one string builder. A second builder gathers the
 * connections that hang each geometry on its model and each model on the scene root. The header,
 * global settings and object counts are wrapped around them only after every mesh is done, and the
 * text is written in a single call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes a scene object and its children to an FBX file (FbxExportMenu). What the two flags
/// choose is not fixed by the callers, which pass false for both.
/// </summary>
public static class FbxExporter
{
    /// <summary>
    /// Every mesh under obj becomes one model in a plain ASCII FBX 7.4 file, its vertices in world
    /// space as the DXF exports write them. FBX is right-handed, so X is negated and each
    /// triangle's winding reversed; one unit stays one metre (UnitScaleFactor 100 cm).
    /// </summary>
    public static void cdq(GameObject obj, string path, bool flag1, bool flag2)
    {
        // Filters with no mesh or no vertices are dropped here. Each kept filter then gives
        // exactly one Geometry and one Model, the two per mesh that Definitions counts.
        List<MeshFilter> filters = new List<MeshFilter>();
        foreach (MeshFilter filter in obj.GetComponentsInChildren<MeshFilter>())
            if (filter.sharedMesh != null && filter.sharedMesh.vertexCount > 0)
                filters.Add(filter);

        StringBuilder objects = new StringBuilder();
        StringBuilder connections = new StringBuilder();
        // One counter serves all objects, and each mesh takes the next two ids. The first mesh
        // gets geometry 100001 and model 100002, the second 100003 and 100004, so none can be 0,
        // the id of the scene root in Connections.
        long id = 100000;
        foreach (MeshFilter filter in filters)
        {
            Mesh mesh = filter.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            Vector2[] uv = mesh.uv;
            int[] triangles = mesh.triangles;
            long geometryId = ++id;
            long modelId = ++id;

            List<float> points = new List<float>();
            foreach (Vector3 v in vertices)
            {
                // The position is baked through the filter's full transform, so the Model block
                // below carries no transform of its own.
                Vector3 w = filter.transform.TransformPoint(v);
                points.Add(-w.x);
                points.Add(w.y);
                points.Add(w.z);
            }
            // Each polygon's last index is written as -(index + 1).
            List<int> polygons = new List<int>();
            // corners keeps the same reordered indices without the end marker, one entry per
            // polygon vertex. It picks the normals below and serves as the UV index list as it
            // stands.
            List<int> corners = new List<int>();
            // The i + 2 bound ignores a trailing incomplete triple. For example, Unity triangle 4,
            // 5, 6 gives corners 4, 6, 5 and polygon entries 4, 6, -6, where -6 reads back as 5.
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                corners.Add(triangles[i]);
                corners.Add(triangles[i + 2]);
                corners.Add(triangles[i + 1]);
                polygons.Add(triangles[i]);
                polygons.Add(triangles[i + 2]);
                polygons.Add(-triangles[i + 1] - 1);
            }

            objects.AppendLine("\tGeometry: " + geometryId + ", \"Geometry::" + filter.name + "\", \"Mesh\" {");
            AppendArray(objects, "Vertices", points);
            AppendArray(objects, "PolygonVertexIndex", polygons);
            objects.AppendLine("\t\tGeometryVersion: 124");
            // A mesh without normals returns an empty array, so this layer is skipped. The same
            // test guards the layer's entry in the Layer block, and the two tests must stay alike.
            if (normals.Length == vertices.Length)
            {
                List<float> cornerNormals = new List<float>();
                foreach (int c in corners)
                {
                    // ByPolygonVertex with Direct reference needs one normal per polygon vertex in
                    // polygon order, so normals are fetched through corners, three per triangle.
                    // TransformDirection applies the rotation only, not the scale.
                    Vector3 n = filter.transform.TransformDirection(normals[c]);
                    cornerNormals.Add(-n.x);
                    cornerNormals.Add(n.y);
                    cornerNormals.Add(n.z);
                }
                objects.AppendLine("\t\tLayerElementNormal: 0 {");
                objects.AppendLine("\t\t\tVersion: 101");
                objects.AppendLine("\t\t\tName: \"\"");
                objects.AppendLine("\t\t\tMappingInformationType: \"ByPolygonVertex\"");
                objects.AppendLine("\t\t\tReferenceInformationType: \"Direct\"");
                AppendArray(objects, "Normals", cornerNormals);
                objects.AppendLine("\t\t}");
            }
            if (uv.Length == vertices.Length)
            {
                List<float> uvs = new List<float>();
                // Unlike normals, UVs are written once per vertex and reached through UVIndex,
                // which is why the reference type is IndexToDirect.
                foreach (Vector2 t in uv)
                {
                    uvs.Add(t.x);
                    uvs.Add(t.y);
                }
                objects.AppendLine("\t\tLayerElementUV: 0 {");
                objects.AppendLine("\t\t\tVersion: 101");
                objects.AppendLine("\t\t\tName: \"UVMap\"");
                objects.AppendLine("\t\t\tMappingInformationType: \"ByPolygonVertex\"");
                objects.AppendLine("\t\t\tReferenceInformationType: \"IndexToDirect\"");
                AppendArray(objects, "UV", uvs);
                AppendArray(objects, "UVIndex", corners);
                objects.AppendLine("\t\t}");
            }
            objects.AppendLine("\t\tLayer: 0 {");
            objects.AppendLine("\t\t\tVersion: 100");
            if (normals.Length == vertices.Length)
                objects.AppendLine("\t\t\tLayerElement:  {\n\t\t\t\tType: \"LayerElementNormal\"\n\t\t\t\tTypedIndex: 0\n\t\t\t}");
            if (uv.Length == vertices.Length)
                objects.AppendLine("\t\t\tLayerElement:  {\n\t\t\t\tType: \"LayerElementUV\"\n\t\t\t\tTypedIndex: 0\n\t\t\t}");
            objects.AppendLine("\t\t}");
            objects.AppendLine("\t}");

            objects.AppendLine("\tModel: " + modelId + ", \"Model::" + filter.name + "\", \"Mesh\" {");
            objects.AppendLine("\t\tVersion: 232");
            objects.AppendLine("\t\tShading: T");
            objects.AppendLine("\t\tCulling: \"CullingOff\"");
            objects.AppendLine("\t}");

            // Each connection names the child first and the parent second.
            connections.AppendLine("\tC: \"OO\"," + modelId + ",0");
            connections.AppendLine("\tC: \"OO\"," + geometryId + "," + modelId);
        }

        StringBuilder fbx = new StringBuilder();
        fbx.AppendLine("; FBX 7.4.0 project file");
        fbx.AppendLine("FBXHeaderExtension:  {");
        fbx.AppendLine("\tFBXHeaderVersion: 1003");
        fbx.AppendLine("\tFBXVersion: 7400");
        fbx.AppendLine("}");
        fbx.AppendLine("GlobalSettings:  {");
        fbx.AppendLine("\tVersion: 1000");
        fbx.AppendLine("\tProperties70:  {");
        fbx.AppendLine("\t\tP: \"UpAxis\", \"int\", \"Integer\", \"\",1");
        fbx.AppendLine("\t\tP: \"UpAxisSign\", \"int\", \"Integer\", \"\",1");
        fbx.AppendLine("\t\tP: \"FrontAxis\", \"int\", \"Integer\", \"\",2");
        fbx.AppendLine("\t\tP: \"FrontAxisSign\", \"int\", \"Integer\", \"\",1");
        fbx.AppendLine("\t\tP: \"CoordAxis\", \"int\", \"Integer\", \"\",0");
        fbx.AppendLine("\t\tP: \"CoordAxisSign\", \"int\", \"Integer\", \"\",1");
        fbx.AppendLine("\t\tP: \"UnitScaleFactor\", \"double\", \"Number\", \"\",100");
        fbx.AppendLine("\t}");
        fbx.AppendLine("}");
        fbx.AppendLine("Definitions:  {");
        fbx.AppendLine("\tVersion: 100");
        // This total must equal the blocks appended to objects, two per kept filter.
        fbx.AppendLine("\tCount: " + filters.Count * 2);
        fbx.AppendLine("\tObjectType: \"Model\" {\n\t\tCount: " + filters.Count + "\n\t}");
        fbx.AppendLine("\tObjectType: \"Geometry\" {\n\t\tCount: " + filters.Count + "\n\t}");
        fbx.AppendLine("}");
        fbx.AppendLine("Objects:  {");
        fbx.Append(objects);
        fbx.AppendLine("}");
        fbx.AppendLine("Connections:  {");
        fbx.Append(connections);
        fbx.AppendLine("}");
        File.WriteAllText(path, fbx.ToString());
    }

    /// <summary>
    /// Writes a counted array block, where the star count is the number of scalar values, not
    /// tuples, so four vertices give *12. The invariant culture writes decimals with a dot, which
    /// cannot be mistaken for the comma separator. An empty list writes *0 and an empty a: line.
    /// </summary>
    static void AppendArray<T>(StringBuilder sb, string name, List<T> values)
    {
        sb.AppendLine("\t\t" + name + ": *" + values.Count + " {");
        sb.Append("\t\t\ta: ");
        for (int i = 0; i < values.Count; i++)
        {
            if (i > 0) sb.Append(',');
            sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", values[i]));
        }
        sb.AppendLine();
        sb.AppendLine("\t\t} ");
    }
}
