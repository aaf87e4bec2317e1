/*
 * Exports scene geometry to DXF files under the app's persistent data folder using netDxf.
 * ExportDxfLayers runs in one call: it turns eight-vertex meshes under parents with matching names
 * into six Face3d quads each, gives them layers from CreateAciLayer, adds text labels, and saves
 * the file. GeometryToDXF starts ExportGeometryRoutine, a coroutine that collects three prefix
 * groups of objects chosen by the pylons, walls and planes toggles and merges their meshes into
 * one world-space mesh on a temporary object. It then turns each merged triangle into a layered
 * Face3d in parallel and adds the faces across several frames while reporting progress. Start has
 * to run first, because it loads lng, which picks the language of the closing message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using netDxf;
using netDxf.Blocks;
using netDxf.Collections;
using netDxf.Entities;
using netDxf.IO;
using netDxf.Objects;
using netDxf.Tables;
using ExcelDataReader;
using System.Threading.Tasks;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using Vector3 = netDxf.Vector3;


public class DxfExporter : MonoBehaviour
{
    /// <summary>
    /// The trimmed text of this field becomes the file name in ExportGeometryRoutine.
    /// </summary>
    public TMP_InputField NameSaveFile;
    /// <summary>
    /// Activated when GeometryToDXF starts and deactivated after the save attempt, on both the
    /// success and the exception path.
    /// </summary>
    public GameObject SolverFon;
    public RangeSlider RS;
    public GameObject InfoPanel;
    /// <summary>
    /// When on, ExportGeometryRoutine keeps only the objects in each group that sit at that group's
    /// lowest world Y.
    /// </summary>
    public Toggle OnlyOne;
    public Toggle pylons;
    public Toggle walls;
    public Toggle planes;
    /// <summary>
    /// Reads an int array from a file under persistentDataPath and keeps its first element in lng.
    /// A missing file or a rejected payload throws here and leaves lng at 0.
    /// </summary>
    void Start()
    {
        int[] array = new int[1];

        FileStream stream = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open);

        // The binder throws for every type name it is asked to resolve, so any payload that needs
        // type binding fails with SerializationException and does not load.
        array = ((int[])new BinaryFormatter { Binder = new PrimitiveArrayBinder() }.Deserialize(stream));
        stream.Close();

        // The stored array must have at least one element, or this index throws.
        lng = array[0];
    }
    /// <summary>
    /// A value of 0 or 1 picks one of two message strings at the end of ExportGeometryRoutine. Any
    /// other value shows no message.
    /// </summary>
    int lng;

    private sealed class PrimitiveArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            throw new SerializationException("Unexpected type: " + typeName);
        }
    }

    /// <summary>
    /// Builds and saves a DXF named st from the active objects found at call time. It exports box
    /// faces for the children of prefix-matched parents, and for the di-named children of dh-named
    /// objects, then saves and checks the file version.
    /// </summary>
    public void ExportDxfLayers(string st)
    {
        // The export folder is created on first use so that Save has a directory to write into.
        if (!Directory.Exists(Application.persistentDataPath +
            BarKeys.StringTable.brq()))
        {
            Directory.CreateDirectory(Application.persistentDataPath +
                 BarKeys.StringTable.brq());
            
        }

        string pathnew = Application.persistentDataPath +
                                BarKeys.StringTable.brq() +
                                st
                                + BarKeys.StringTable.dc();
        netDxf.DxfDocument doc = new netDxf.DxfDocument();
        
        foreach (GameObject go in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // The Length > 10 guard keeps Substring(0, 11) in range. A name of exactly 11
            // characters is compared whole.
            if (go.name.Length > 10)
            {
                if (go.name.Substring(0, 11) == BarKeys.StringTable.dl())
                {
                    foreach (Transform VARIABLE in go.transform)

                    {
                        // Children named with the df key get no box faces, but the rotation checks
                        // below can still give them a text label.
                        if (VARIABLE.name != BarKeys.StringTable.df())
                        {
                            GameObject tt = VARIABLE.gameObject;
                            // Indices 0 to 7 are read below, so each child mesh needs at least
                            // eight vertices. With fewer, ver[7] throws
                            // ArgumentOutOfRangeException and the export stops before Save.
                            UnityEngine.Vector3[] vertices = tt.GetComponent<MeshFilter>().mesh.vertices;

                            List<Vector3> ver = new List<Vector3>();

                            for (int i = 0; i < vertices.Length; i++)
                            {
                                // TransformPoint moves each vertex into world space. The swap then
                                // turns Unity's vertical Y into DXF Z, so world (1, 2, 3) is
                                // written as (1, 3, 2).
                                UnityEngine.Vector3 vr = tt.transform.TransformPoint(vertices[i]);
                                ver.Add(new Vector3(vr.x, vr.z, vr.y));
                            }

                            List<Vector3> tu = new List<Vector3>();


                          
                            // The new order puts ver 7, 6, 0, 1 into n[0..3] as one ring and ver
                            // 5, 4, 2, 3 into n[4..7] as the opposite ring, with n[k] paired to
                            // n[k+4]. The six quads below are the two rings plus four sides
                            // joining matching edges.
                            tu.Add(ver[7]);
                            tu.Add(ver[6]);
                            tu.Add(ver[0]);
                            tu.Add(ver[1]);

                            tu.Add(ver[5]);
                            tu.Add(ver[4]);
                            tu.Add(ver[2]);
                            tu.Add(ver[3]);

                            List<Vector3> n = tu;

                            Color color1 = VARIABLE.gameObject.GetComponent<Renderer>().material.color;



                            // s1 lists ring one backwards (0, 3, 2, 1) while s6 lists ring two
                            // forwards (4, 5, 6, 7), so the two caps run opposite ways round when
                            // viewed from the same side.
                            Face3d s1 = new Face3d(new Vector3(n[0].X, n[0].Y, n[0].Z),
                                    new Vector3(n[3].X, n[3].Y, n[3].Z),
                                    new Vector3(n[2].X, n[2].Y, n[2].Z),
                                    new Vector3(n[1].X, n[1].Y, n[1].Z));


                            // The layer comes from the child's name read as a number. A
                            // non-numeric name makes int.Parse throw, which ends the whole export
                            // before Save.
                            s1.Layer = CreateAciLayer(VARIABLE.name);

                            doc.AddEntity(s1);



                            // Each of s2 to s5 joins one edge of ring one to the matching edge of
                            // ring two. For example, s2 uses n0 and n1 with n5 and n4.
                            Face3d s2 = new Face3d(new Vector3(n[0].X, n[0].Y, n[0].Z),
                                    new Vector3(n[1].X, n[1].Y, n[1].Z),
                                    new Vector3(n[5].X, n[5].Y, n[5].Z),
                                    new Vector3(n[4].X, n[4].Y, n[4].Z));

                            s2.Layer = CreateAciLayer(VARIABLE.name);
                            doc.AddEntity(s2);


                            Face3d s3 = new Face3d(new Vector3(n[1].X, n[1].Y, n[1].Z),
                                    new Vector3(n[2].X, n[2].Y, n[2].Z),
                                    new Vector3(n[6].X, n[6].Y, n[6].Z),
                                    new Vector3(n[5].X, n[5].Y, n[5].Z));

                            s3.Layer = CreateAciLayer(VARIABLE.name);
                            doc.AddEntity(s3);


                            Face3d s4 = new Face3d(new Vector3(n[2].X, n[2].Y, n[2].Z),
                                    new Vector3(n[3].X, n[3].Y, n[3].Z),
                                    new Vector3(n[7].X, n[7].Y, n[7].Z),
                                    new Vector3(n[6].X, n[6].Y, n[6].Z));

                            s4.Layer = CreateAciLayer(VARIABLE.name);
                            doc.AddEntity(s4);



                            Face3d s5 = new Face3d(new Vector3(n[0].X, n[0].Y, n[0].Z),
                                    new Vector3(n[4].X, n[4].Y, n[4].Z),
                                    new Vector3(n[7].X, n[7].Y, n[7].Z),
                                    new Vector3(n[3].X, n[3].Y, n[3].Z));

                            s5.Layer = CreateAciLayer(VARIABLE.name);
                            doc.AddEntity(s5);

                            Face3d s6 = new Face3d(new Vector3(n[4].X, n[4].Y, n[4].Z),
                                    new Vector3(n[5].X, n[5].Y, n[5].Z),
                                    new Vector3(n[6].X, n[6].Y, n[6].Z),
                                    new Vector3(n[7].X, n[7].Y, n[7].Z));

                            s6.Layer = CreateAciLayer(VARIABLE.name);
                            doc.AddEntity(s6);
                        }

                        // This compares the quaternion z component exactly. A value of 0 places an
                        // unrotated label of height 0.05 at the child's position, shifted 0.02
                        // along DXF Y.
                        if (VARIABLE.rotation.z == 0f)

                            {
                            netDxf.Entities.Text te = new netDxf.Entities.Text(VARIABLE.name, new Vector3(VARIABLE.position.x, VARIABLE.position.z + 0.02, VARIABLE.position.y), 0.05);
                            te.Layer = new Layer(BarKeys.StringTable.dg());
                            doc.AddEntity(te);
                        }
                        // An exact z component of 0.5 gives a label rotated 90 degrees and shifted
                        // 0.04 back along X. Any other value gets no label.
                        if(VARIABLE.rotation.z == +0.5)
                        {
                            netDxf.Entities.Text te = new netDxf.Entities.Text(VARIABLE.name, new Vector3(VARIABLE.position.x - 0.04, VARIABLE.position.z, VARIABLE.position.y), 0.05);
                            te.Rotation = 90;
                            te.Layer = new Layer(BarKeys.StringTable.dg());
                            doc.AddEntity(te);
                        }
                    }
                }
            }


            // In this second group only children named with the di key are exported. They use the
            // same six quads, but every face goes on one fixed-name layer instead of a layer from
            // CreateAciLayer.
            if (go.name == BarKeys.StringTable.dh())
            {
                foreach (Transform VARIABLE in go.transform)
                {
                    if (VARIABLE.name == BarKeys.StringTable.di())
                    {
                        GameObject tt = VARIABLE.gameObject;
                        UnityEngine.Vector3[] vertices = tt.GetComponent<MeshFilter>().mesh.vertices;

                        List<Vector3> ver = new List<Vector3>();

                        for (int i = 0; i < vertices.Length; i++)
                        {
                            UnityEngine.Vector3 vr = tt.transform.TransformPoint(vertices[i]);
                            ver.Add(new Vector3(vr.x, vr.z, vr.y));
                        }

                        List<Vector3> tu = new List<Vector3>();


                        tu.Add(ver[7]);
                        tu.Add(ver[6]);
                        tu.Add(ver[0]);
                        tu.Add(ver[1]);

                        tu.Add(ver[5]);
                        tu.Add(ver[4]);
                        tu.Add(ver[2]);
                        tu.Add(ver[3]);

                        List<Vector3> n = tu;

                        Color color1 = VARIABLE.gameObject.GetComponent<Renderer>().material.color;



                        Face3d s1 = new Face3d(new Vector3(n[0].X, n[0].Y, n[0].Z),
                                new Vector3(n[3].X, n[3].Y, n[3].Z),
                                new Vector3(n[2].X, n[2].Y, n[2].Z),
                                new Vector3(n[1].X, n[1].Y, n[1].Z));

                        s1.Layer = new Layer(BarKeys.StringTable.dj());
                        doc.AddEntity(s1);



                        Face3d s2 = new Face3d(new Vector3(n[0].X, n[0].Y, n[0].Z),
                                new Vector3(n[1].X, n[1].Y, n[1].Z),
                                new Vector3(n[5].X, n[5].Y, n[5].Z),
                                new Vector3(n[4].X, n[4].Y, n[4].Z));

                        s2.Layer = new Layer(BarKeys.StringTable.dj());
                        doc.AddEntity(s2);


                        Face3d s3 = new Face3d(new Vector3(n[1].X, n[1].Y, n[1].Z),
                                new Vector3(n[2].X, n[2].Y, n[2].Z),
                                new Vector3(n[6].X, n[6].Y, n[6].Z),
                                new Vector3(n[5].X, n[5].Y, n[5].Z));

                        s3.Layer = new Layer(BarKeys.StringTable.dj());
                        doc.AddEntity(s3);


                        Face3d s4 = new Face3d(new Vector3(n[2].X, n[2].Y, n[2].Z),
                                new Vector3(n[3].X, n[3].Y, n[3].Z),
                                new Vector3(n[7].X, n[7].Y, n[7].Z),
                                new Vector3(n[6].X, n[6].Y, n[6].Z));

                        s4.Layer = new Layer(BarKeys.StringTable.dj());
                        doc.AddEntity(s4);



                        Face3d s5 = new Face3d(new Vector3(n[0].X, n[0].Y, n[0].Z),
                                new Vector3(n[4].X, n[4].Y, n[4].Z),
                                new Vector3(n[7].X, n[7].Y, n[7].Z),
                                new Vector3(n[3].X, n[3].Y, n[3].Z));

                        s5.Layer = new Layer(BarKeys.StringTable.dj());
                        doc.AddEntity(s5);

                        Face3d s6 = new Face3d(new Vector3(n[4].X, n[4].Y, n[4].Z),
                                new Vector3(n[5].X, n[5].Y, n[5].Z),
                                new Vector3(n[6].X, n[6].Y, n[6].Z),
                                new Vector3(n[7].X, n[7].Y, n[7].Z));

                        s6.Layer = new Layer(BarKeys.StringTable.dj());
                        doc.AddEntity(s6);

                    }
                }


            }
        }

        doc.Save(pathnew);

        bool isBinary;
        // CheckDxfFileVersion reads the header of the file just saved. Below AutoCad2000 the
        // method returns without reloading it.
        if (DxfDocument.CheckDxfFileVersion(pathnew, out isBinary) < DxfVersion.AutoCad2000)
        {
            return;
        }

        DxfDocument doc1 = DxfDocument.Load(pathnew);
    }

    /// <summary>
    /// Maps a numeric child name to a new Layer by exact match on 6, 8, 10 and so on up to 40, and
    /// sends every value above 40 to one shared layer. For example, "25" gives the cv-key layer
    /// coloured (112, 146, 190), while "7" or "-3" fall through to the cl-key layer, whose colour
    /// is not set here. Each call builds a fresh Layer object.
    /// </summary>
    public Layer CreateAciLayer(string new1)
    {



        int yu = int.Parse(new1);

        AciColor ly1 = new AciColor();
        Layer l1 = new Layer(BarKeys.StringTable.cl());
        if (yu == 6)
        {
            l1 = new Layer(BarKeys.StringTable.cm());
            l1.Color = new AciColor(255, 255, 255);
        }
        if (yu == 8)
        {
            l1 = new Layer(BarKeys.StringTable.cn());
            l1.Color = new AciColor(127, 127, 127);
        }
        if (yu == 10)
        {
            l1 = new Layer(BarKeys.StringTable.co());
            l1.Color = new AciColor(136, 0, 21);
        }
        if (yu == 12)
        {
            l1 = new Layer(BarKeys.StringTable.cp());
            l1.Color = new AciColor(237, 28, 36);
        }
        if (yu == 14)
        {
            l1 = new Layer(BarKeys.StringTable.cq());
            l1.Color = new AciColor(255, 127, 39);
        }
        if (yu == 16)
        {
            l1 = new Layer(BarKeys.StringTable.cr());
            l1.Color = new AciColor(255, 242, 0);
        }
        if (yu == 18)
        {
            l1 = new Layer(BarKeys.StringTable.cs());
            l1.Color = new AciColor(34, 177, 76);
        }
        if (yu == 20)
        {
            l1 = new Layer(BarKeys.StringTable.ct());
            l1.Color = new AciColor(0, 162, 232);
        }
        if (yu == 22)
        {
            l1 = new Layer(BarKeys.StringTable.cu());
            l1.Color = new AciColor(63, 72, 204);
        }
        if (yu == 25)
        {
            l1 = new Layer(BarKeys.StringTable.cv());
            l1.Color = new AciColor(112, 146, 190);
        }
        if (yu == 28)
        {
            l1 = new Layer(BarKeys.StringTable.cw());
            l1.Color = new AciColor(163, 73, 164);
        }
        if (yu == 32)
        {
            l1 = new Layer(BarKeys.StringTable.cx());
            l1.Color = new AciColor(185, 122, 87);
        }
        if (yu == 36)
        {
            l1 = new Layer(BarKeys.StringTable.cy());
            l1.Color = new AciColor(200, 191, 231);
        }
        if (yu == 40)
        {
            l1 = new Layer(BarKeys.StringTable.cz());
            l1.Color = new AciColor(255, 174, 201);
        }
        if (yu > 40)
        {
            l1 = new Layer(BarKeys.StringTable.da());
            l1.Color = new AciColor(153, 217, 234);
        }

        return l1;
    }
    /// <summary>
    /// Passes (0, 0) to RS.dcp, shows the overlay and starts the coroutine. The call returns at
    /// once, and the export finishes over later frames.
    /// </summary>
    public void GeometryToDXF()
    {
        
        RS.dcp(0f, 0f);
        SolverFon.SetActive(true);
        StartCoroutine(ExportGeometryRoutine());

    }
    
    /// <summary>
    /// Collects objects and a layer for each, merges their meshes, turns each triangle into a
    /// Face3d, and adds the faces in batches that yield between frames. It then saves to the folder
    /// under the name from NameSaveFile and shows a message chosen by lng.
    /// </summary>
    IEnumerator ExportGeometryRoutine()
    {
        int[] vertex = new int[] { };
        List<Face3d> faces = new List<Face3d>();

        DxfDocument doc = new DxfDocument();

        // comp and compLayers are filled together, so index i of one always belongs to index i of
        // the other. The faceLayers step below depends on this.
        List<GameObject> comp = new List<GameObject>();
        // The layer of each collected object: columns, walls (with their child) and slabs each
        // have their own.
        List<Layer> compLayers = new List<Layer>();
        Layer layernew = new Layer(BarKeys.StringTable.drh());
        Layer layernew2 = new Layer(BarKeys.StringTable.dri());
        Layer layernew3 = new Layer(BarKeys.StringTable.drj());
        
        List<float> hh = new List<float>();
        List<float> hh2 = new List<float>();
        List<float> hh3 = new List<float>();
        
        
        float ff = 0;
        float ff2 = 0;
        float ff3= 0;
        if (OnlyOne.isOn)
        {
            foreach (GameObject go in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                // Names of 12 to 39 characters keep Substring(0, 12) in range, and the
                // 12-character prefix picks the group. Heights are only gathered for groups whose
                // toggle is on.
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.pz()))
                    if (pylons.isOn)
                    hh.Add(go.transform.position.y);
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.qb()))
                    if (walls.isOn)
                    hh2.Add(go.transform.position.y);
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.pm()))
                    if (planes.isOn)
                    hh3.Add(go.transform.position.y);

            }
            // Min throws InvalidOperationException on an empty list. The catch leaves the height
            // at 0, which does no harm because the second pass checks the same toggle.
            try
            {
                ff = hh.Min();
            }
            catch
            {

            }
            try
            {
                ff2 = hh2.Min();
            }
            catch
            {

            }
            try
            {
                ff3 = hh3.Min();
            }
            catch
            {

            }


            // The second pass keeps only objects whose Y equals their group's minimum exactly. For
            // example, pylons at 0, 3 and 6 keep only the ones at 0.
            foreach (GameObject go in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.pz()))
                    if (go.transform.position.y == ff)

                    if (pylons.isOn)
                    {
                    // For pylons the first child is exported, not the object itself. A matched
                    // pylon with no children makes GetChild throw outside any catch, and that ends
                    // the coroutine.
                    Transform cr1 = go.gameObject.transform.GetChild(0);
                    comp.Add(cr1.gameObject);
                    compLayers.Add(layernew);
                }
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.qb()))
                    if (go.transform.position.y == ff2)
                    if (walls.isOn)

                {

                    // GetChild(1) throws for a wall with fewer than two children. The catch skips
                    // that child, so only the wall itself is added.
                    try
                    {
                        if (walls.isOn)
                        {
                            Transform cr2 = go.gameObject.transform.GetChild(1);
                            comp.Add(cr2.gameObject);
                            compLayers.Add(layernew2);
                        }
                    }
                    catch
                    {

                    }

                    // The wall object itself is added with the walls toggle on, as its child is.
                    comp.Add(go);
                    compLayers.Add(layernew2);
                }

                // Slab-group objects are exported as themselves, with no child lookup.
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.pm()))
                    if (go.transform.position.y == ff3)
                      if (planes.isOn)
                        {

                    comp.Add(go);
                    compLayers.Add(layernew3);


                }

            }
        }
        else
        {
            // Without OnlyOne, each toggled group is collected at every height, with the same
            // child rules as above.
            foreach (GameObject go in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.pz()))

                    if (pylons.isOn)
                    {
                    Transform cr = go.gameObject.transform.GetChild(0);
                    comp.Add(cr.gameObject);
                    compLayers.Add(layernew);
                }

                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.qb()))
                    if (walls.isOn)

                {

                    try
                    {
                        if (walls.isOn)
                        {
                            Transform cr1 = go.gameObject.transform.GetChild(1);
                            comp.Add(cr1.gameObject);
                            compLayers.Add(layernew2);
                        }
                    }
                    catch
                    {

                    }

                    
                    comp.Add(go);
                    compLayers.Add(layernew2);
                }

                if (go.name.Length < 40)
                if (go.name.Length > 11)
                if (go.name.Substring(0, 12) == (BarKeys.StringTable.pm()))
                    if (planes.isOn)
                    {
                        

                    comp.Add(go);
                    compLayers.Add(layernew3);


                }
            }
        }
        
        // One CombineInstance per collected object, in the same order as comp.
        CombineInstance[] combine = new CombineInstance[comp.Count];
        List<Layer> faceLayers = new List<Layer>();

        for (int i = 0; i < comp.Count; i++)
            {
                MeshFilter mf = comp[i].GetComponent<MeshFilter>();
                Matrix4x4 mm = comp[i].transform.localToWorldMatrix;

                // subMeshIndex stays at its default of 0, so only each mesh's first submesh is
                // merged. This matches the GetTriangles(0) count, so an object with 12 triangles
                // adds 12 copies of its layer. The localToWorldMatrix puts the merged vertices in
                // world space.
                combine[i].mesh = mf.mesh;
                combine[i].transform = mf.transform.localToWorldMatrix;
                // The merged triangles keep this order, so each of this object's triangles takes
                // its layer.
                faceLayers.AddRange(Enumerable.Repeat(compLayers[i], mf.mesh.GetTriangles(0).Length / 3));
            }
            
            // A temporary scene object that holds the merged mesh. It is destroyed after the save
            // attempt on both paths.
            GameObject ss = new GameObject(BarKeys.StringTable.drk());

            ss.AddComponent(typeof(MeshFilter));

            ss.GetComponent<MeshFilter>().mesh = new UnityEngine.Mesh();
            // UInt32 indices let the merged mesh go past 65535 vertices, which the default 16-bit
            // format cannot index.
            ss.GetComponent<MeshFilter>().mesh.indexFormat = IndexFormat.UInt32;

            // With mergeSubMeshes set to true, all triangles land in one submesh in combine order,
            // which keeps faceLayers aligned with them.
            ss.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true);//ключевая строка

            UnityEngine.Mesh rr = ss.GetComponent<MeshFilter>()?.mesh;

            if (rr == null)
            {
                Debug.LogWarning(BarKeys.StringTable.drl() + ss.name + BarKeys.StringTable.drm());

            }

        Layer layernew4 = new Layer(BarKeys.StringTable.drn());

        // triangles is a flat index array with three entries per triangle.
        vertex = rr.triangles;
        UnityEngine.Vector3[] vertices = rr.vertices;
        UnityEngine.Debug.Log(BarKeys.StringTable.dro() + vertex.Length);
        var options = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
        faces = new List<Face3d>();
        // Every index is visited, but only multiples of 3 build a face. For example, i = 6 reads
        // vertex[6], vertex[7] and vertex[8] and takes faceLayers[2]. The lock guards the shared
        // List, and faces end up in no fixed order, though each one carries its own layer.
        Parallel.For(0, vertex.Length, options, i =>
       {

           if (i % 3 == 0)
           {
               // Y and Z are swapped as in ExportDxfLayers, and the three-point Face3d constructor
               // is used because these are triangles.
               Face3d r2 = new Face3d(new Vector3(vertices[vertex[i]].x, vertices[vertex[i]].z, vertices[vertex[i]].y),
                                   new Vector3(vertices[vertex[i + 1]].x, vertices[vertex[i + 1]].z, vertices[vertex[i + 1]].y),
                                   new Vector3(vertices[vertex[i + 2]].x, vertices[vertex[i + 2]].z, vertices[vertex[i + 2]].y));
               r2.Layer = faceLayers[i / 3];
               lock (faces)
               {
                   faces.Add(r2);
               }
           }

       });

        // Gives up control for about 0.2 seconds before the entity-adding loop starts.
        yield return new WaitForSeconds(0.2f);

        // Any face that AddEntity rejects is skipped by the empty catch, and the loop goes on.
        for (int i = 0; i < faces.Count(); i++)
        {
            try
            {
                doc.AddEntity(faces[i]);

            }
            catch
            {

            }

            // Every 1000 faces the fraction done is passed to RS.dcp; for example, i = 2000 of
            // 5000 sends 0.4. The zero-second wait hands control back for a frame so the UI keeps
            // updating.
            if (i % 1000 == 0)
            {
                RS.dcp(0f, (float)i / faces.Count());
                yield return new WaitForSeconds(0f);
            }
        }
        
        // The trimmed text is used as is. An empty field gives a file name made only of the
        // extension key.
        string n = NameSaveFile.text.Trim();


        if (!Directory.Exists(Application.persistentDataPath +
            BarKeys.StringTable.brq()))
        {
            Directory.CreateDirectory(Application.persistentDataPath +
                 BarKeys.StringTable.brq());
        }

        string path = Application.persistentDataPath +
                            BarKeys.StringTable.brq() +
                            n
                            + BarKeys.StringTable.dc();

        // The try covers the save, the version check and the reload. Both paths hide the overlay,
        // destroy ss and clear comp, and each shows its own pair of lng-selected messages.
        try
        {
            doc.Save(path);

            
            bool outQv;
            netDxf.DxfDocument.CheckDxfFileVersion(path, out outQv);

            DxfDocument doc1 = DxfDocument.Load(path);
            
            SolverFon.SetActive(false);
            Destroy(ss);
            comp.Clear();
            
            CameraController hgh = new CameraController();
            if(lng == 0)
                StartCoroutine(hgh.ShowMessage(InfoPanel, BarKeys.StringTable.drp(), 5000f));
            if(lng == 1)
                StartCoroutine(hgh.ShowMessage(InfoPanel, BarKeys.StringTable.drq(), 5000f));

        }
        catch
        {
            // Failure messages are also chosen by lng, from a different pair of strings than on
            // success.
            CameraController hgh = new CameraController();
            if (lng == 0)
                StartCoroutine(hgh.ShowMessage(InfoPanel, BarKeys.StringTable.drr(), 5000f));
            if (lng == 1)
                StartCoroutine(hgh.ShowMessage(InfoPanel, BarKeys.StringTable.drs(), 5000f));

            SolverFon.SetActive(false);
            Destroy(ss);
            comp.Clear();
        }
    }
}
