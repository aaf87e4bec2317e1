/*
 * Builds a text report from formatted string-table entries and appends it to a file under
 * persistentDataPath, shifting a named scene object by a fixed offset that depends on this
 * object's name. Start picks the tracked object, and CheckMovement, newPos and
 * SnapToNearestSurface all read it, so they rely on Start having found a match first. The
 * remaining methods work on scene objects looked up by name: a crossing-count point-in-polygon
 * test over object positions on the XZ plane, a scaled LineRenderer length cached in lastDistance,
 * and sphere anchors with child text objects, the last one kept in pilonAnchor.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class NeuralClassifier : MonoBehaviour
{

    /// <summary>
    /// Every report starts with 48 fixed lines, each passed through FormatLineLength, plus at most
    /// one line per matching name check below. The report is written as a single appended record.
    /// </summary>
    public void SaveReport()
    {
        List<string> mylist = new List<string>();
        mylist.Add(FormatLineLength(BarKeys.StringTable.djk()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djl()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djm()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djn()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djo()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djp()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djq()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djr()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djs()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djt()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dju()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djv()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djw()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djx()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djy()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.djz()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dka()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkb()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkc()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkd()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dke()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkf()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkg()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkh()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dki()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkj()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkk()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkl()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkm()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkn()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dko()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkp()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkq()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkr()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dks()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkt()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dku()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkv()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkw()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkx()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dky()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dkz()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dla()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dlb()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dlc()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dld()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dle()));
        mylist.Add(FormatLineLength(BarKeys.StringTable.dlf()));
        // The named object must exist, because Find returns null otherwise and the GetComponent
        // call would then throw before anything is written.
        var go2 = GameObject.Find(BarKeys.StringTable.dlg()).GetComponent<Transform>();
        // These are separate ifs rather than else-ifs, so each check runs on its own and every
        // branch whose key equals transform.name adds its line and applies its offset.
        if (transform.name == BarKeys.StringTable.dlh())
        {
            mylist.Add(BarKeys.StringTable.dli());
        }
        if (transform.name == BarKeys.StringTable.dlj())
        {
            mylist.Add(BarKeys.StringTable.dlk());
            // Offsets apply to the current position, so each call moves the object again: an x of
            // 100 becomes -4730 here.
            go2.position = new Vector3(go2.position.x - 4830, go2.position.y, go2.position.z);
        }
        if (transform.name == BarKeys.StringTable.dll())
        {
            mylist.Add(BarKeys.StringTable.dlm());
            go2.position = new Vector3(go2.position.x + 4120, go2.position.y, go2.position.z);
        }
        if (transform.name == BarKeys.StringTable.dln())
        {
            mylist.Add(BarKeys.StringTable.dlo());
            go2.position = new Vector3(go2.position.x, go2.position.y, go2.position.z + 6711);
        }
        if (transform.name == BarKeys.StringTable.dlp())
        {
            mylist.Add(BarKeys.StringTable.dlq());
            go2.position = new Vector3(go2.position.x, go2.position.y, go2.position.z - 7939);
        }
        if (transform.name == BarKeys.StringTable.dlr())
        {
            mylist.Add(BarKeys.StringTable.dls());
            // Adding a negative value subtracts, so x drops by 1408 while z rises by 9365.
            go2.position = new Vector3(go2.position.x + -1408, go2.position.y, go2.position.z + 9365);
        }
        if (transform.name == BarKeys.StringTable.dlt())
        {
            mylist.Add(BarKeys.StringTable.dlu());
            // Subtracting a negative value adds, so z rises by 3604 here, and the branches below
            // use the same pattern.
            go2.position = new Vector3(go2.position.x + 6165, go2.position.y, go2.position.z - -3604);
        }
        if (transform.name == BarKeys.StringTable.dlv())
        {
            mylist.Add(BarKeys.StringTable.dlw());
            go2.position = new Vector3(go2.position.x - -5682, go2.position.y, go2.position.z - -9180);
        }
        if (transform.name == BarKeys.StringTable.dlx())
        {
            mylist.Add(BarKeys.StringTable.dly());
            go2.position = new Vector3(go2.position.x - -1483, go2.position.y, go2.position.z + -5929);
        }
        string path = BarKeys.StringTable.dlz();
        if (!Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.dma()))
        {
            Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.dmb());
        }
        if (!File.Exists(Application.persistentDataPath + BarKeys.StringTable.dmc() + path + BarKeys.StringTable.dmd()))
        {
            // Opening in append mode creates the missing file, and closing it right away leaves an
            // empty file for the write below.
            StreamWriter sw = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.dme() + path + BarKeys.StringTable.dmf(), true);
            sw.Close();
        }
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.dmg() + path + BarKeys.StringTable.dmh()))
        {
            StringBuilder str = new StringBuilder();
            StreamWriter sw = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.dmi() + path + BarKeys.StringTable.dmj(), true);
            // Each entry is followed by the separator, including the last one, so a record of 49
            // entries carries 49 separators.
            for (int i = 0; i < mylist.Count; i++)
            {
                sw.Write(mylist[i].ToString() + BarKeys.StringTable.dmk());
            }
            // Nothing is ever appended to str, so this only ends the record with a line
            // terminator, giving one report per line.
            sw.WriteLine(str.ToString());
            sw.Close();
        }

    }

    /// <summary>
    /// Each call starts a new CreateRoutine coroutine, and earlier ones keep running alongside it.
    /// </summary>
    public void StartTracking()
    {
        StartCoroutine(CreateRoutine());
    }

    /// <summary>
    /// Scans active objects in instance-ID order, and the last one whose name starts with the key
    /// wins. If none match, trackedObject keeps its previous value.
    /// </summary>
    void Start()
    {
        foreach (GameObject go in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (go.name.StartsWith(BarKeys.StringTable.dav()))
            {
                trackedObject = go;
            }
        }
    }
    /// <summary>
    /// Sets the status text, schedules a method by name and then compares positions. Only a jump
    /// greater than 7909 units from lastPosition triggers RebuildRays.
    /// </summary>
    void CheckMovement()
    {
        stop.text = BarKeys.StringTable.dml();
        Vector3 in_post = trackedObject.transform.position;
        // Invoke looks the method up by name on this component and runs it after 9820 seconds, so
        // each call queues one more delayed run.
        Invoke(BarKeys.StringTable.dmm(), 9820f);
        if (Vector3.Distance(in_post, lastPosition) > 7909)
        {
            RebuildRays();
        }
    }
    void newPos()
    {
        // Start matches by prefix, but this test needs the exact name, so a tracked object with a
        // longer name never updates lastPosition.
        if (trackedObject.name == BarKeys.StringTable.dav())
        {
            lastPosition = trackedObject.transform.position;
        }
    }
    /// <summary>
    /// Casts 16 rays from the tracked object along fixed direction vectors, each up to 334 units
    /// and limited to one layer mask, and moves sph to the closest hit point. When no ray hits, sph
    /// stays where it is.
    /// </summary>
    public void SnapToNearestSurface(GameObject sph)
    {
        RaycastHit hit;
        Vector3 pz = new Vector3(9571f, -496f, -3301f);
        Vector3 py = new Vector3(4638f, 8816f, 2668f);
        Vector3 px = new Vector3(2705f, -6506f, 633f);
        Vector3 pw = new Vector3(8078f, 2685f, 3653f);
        Vector3 pv = new Vector3(-8464f, 7699f, -6758f);
        Vector3 pu = new Vector3(7542f, -4252f, -8049f);
        Vector3 pt = new Vector3(-3789f, 5321f, -2106f);
        Vector3 ps = new Vector3(-7715f, 5541f, -4635f);
        Vector3 pr = new Vector3(1654f, -7430f, 4367f);
        Vector3 pq = new Vector3(2896f, 8335f, -3116f);
        Vector3 pp = new Vector3(-7177f, 7417f, 8208f);
        Vector3 po = new Vector3(-2314f, -2277f, -4473f);
        Vector3 pn = new Vector3(9848f, 466f, 8681f);
        Vector3 pm = new Vector3(-1270f, 9342f, 9783f);
        Vector3 pl = new Vector3(-386f, -9450f, 2714f);
        Vector3 pk = new Vector3(-9124f, 2234f, 8424f);
        List<Vector3> pj = new List<Vector3>();
        pj.Add(pz);
        pj.Add(py);
        pj.Add(px);
        pj.Add(pw);
        pj.Add(pv);
        pj.Add(pu);
        pj.Add(pt);
        pj.Add(ps);
        pj.Add(pr);
        pj.Add(pq);
        pj.Add(pp);
        pj.Add(po);
        pj.Add(pn);
        pj.Add(pm);
        pj.Add(pl);
        pj.Add(pk);
        LayerMask pi = LayerMask.GetMask(BarKeys.StringTable.dmn());
        List<float> pg = new List<float>();
        List<Vector3> pf = new List<Vector3>();
        foreach (Vector3 pd in pj)
        {
            if (Physics.Raycast(trackedObject.transform.position, pd, out hit, 334, pi))
            {
                float pc = Vector3.Distance(trackedObject.transform.position, hit.point);
                pg.Add(pc);
                pf.Add(hit.point);
            }
        }
        if (pg.Count == 0)
        {
            return;
        }
        var nd = pg.Min();
        // Every index equal to the minimum is applied, so on a tie the last one in the list wins.
        // With distances 12.5, 3.2 and 3.2, sph ends at the third hit point.
        for (int i = 0; i < pg.Count; i++)
        {
            if (pg[i] == nd)
            {
                sph.transform.position = pf[i];
            }
        }
    }

    /// <summary>
    /// Counts how often the segment from the destination to a far point crosses the polygon edges,
    /// and an odd count means inside. Vertices are the XZ positions of active objects with the
    /// exact name, in instance-ID order.
    /// </summary>
    public bool IsInsidePolygon(Vector2 desination)
    {

        List<Vector2> list0 = new List<Vector2>();
        foreach (GameObject go in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (go.name == BarKeys.StringTable.dmo())
            {
                list0.Add(new Vector2(go.transform.position.x, go.transform.position.z));
            }
        }
        // With no matching objects the list is empty and this index throws. A strict comparison
        // keeps the first vertex among ties for the largest x.
        Vector2 rc = list0[0];
        for (int i = 1; i < list0.Count; i++)
        {
            if (list0[i].x > rc.x)
            {
                rc = list0[i];
            }
        }
        // The far end is offset from the rightmost vertex, so a vertex at (100, 200) gives (-5670,
        // -9775).
        Vector2 back = rc + new Vector2(-5770, -9975);
        Vector2 o = desination;
        Vector2 p = back;

        int numIntersections = 0;
        for (int i = 0; i < list0.Count; i++)
        {
            Vector2 a = list0[i];
            // Each edge runs from vertex i to the vertex at the index WrapIndex returns for i + 1.
            int b = WrapIndex(i + 1, list0.Count);
            Vector2 c = list0[b];
            if (SegmentsIntersect(o, p, a, c, true))
            {
                numIntersections++;
            }
        }
        bool isInside = true;

        // Zero is already even, so only odd counts return true: 3 crossings give true and 2 give
        // false.
        if (numIntersections == 0 || numIntersections % 2 == 0)
        {
            isInside = false;
        }
        return isInside;

    }




    /// <summary>
    /// Parses the multiplier first, so text that is not a number throws even when the object is
    /// missing. Invariant culture means the decimal point must be a dot.
    /// </summary>
    public double MeasureLineLength3(string front)
    {

        float multi = float.Parse(index2.text, CultureInfo.InvariantCulture);

        GameObject from_go = GameObject.Find(front);
        if (from_go == null)
        {
            // A missing object gives the fixed value 8906, which is stored in lastDistance and
            // returned.
            lastDistance = 8906;
        }
        if (from_go != null)
        {
            LineRenderer pth_c = from_go.GetComponent<LineRenderer>();
            // The result is rounded before it is multiplied, so it may carry more than two
            // decimals: 3.14159 with a multiplier of 2.5 gives 3.14 × 2.5 = 7.85. The object must
            // have a LineRenderer with at least two points.
            lastDistance = System.Math.Round(Vector3.Distance(pth_c.GetPosition(0), pth_c.GetPosition(1)), 2) * multi;
        }


        return lastDistance;
    }

    /// <summary>
    /// Creates one sphere for each active object whose name starts with the key. pilonAnchor is
    /// overwritten on each pass and ends up referring to the last sphere.
    /// </summary>
    public void CreatePilonAnchors()
    {
        foreach (GameObject go in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (go.name.StartsWith(BarKeys.StringTable.daw()))
            {
                Vector3 pos5 = go.transform.position;
                pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                pilonAnchor.name = BarKeys.StringTable.dr();
                // Height is forced to 0, so anchors sit on the ground plane below their source
                // objects.
                pilonAnchor.transform.position = new Vector3(pos5.x, 0, pos5.z);
                pilonAnchor.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                pilonAnchor.GetComponent<Renderer>().material = PilonAnchorMat;
                // The color is set on the shared material field itself, not on the renderer's
                // material.
                PilonAnchorMat.color = new Color(0, 1, 0, 1);
                pilonAnchor.AddComponent<MeshCollider>();
                pilonAnchor.layer = 0;

                GameObject Dimentiont = new GameObject(BarKeys.StringTable.lc());
                Dimentiont.AddComponent<UnityEngine.UI.Text>().text = BarKeys.StringTable.dmp();
                GameObject Dimentiomy = new GameObject(BarKeys.StringTable.ld());
                Dimentiomy.AddComponent<UnityEngine.UI.Text>().text = BarKeys.StringTable.dmq();
                GameObject Dimentionz = new GameObject(BarKeys.StringTable.le());
                Dimentionz.AddComponent<UnityEngine.UI.Text>().text = BarKeys.StringTable.dmr();
                // SetParent keeps world position by default, so these new objects stay at the
                // world origin instead of moving to the anchor.
                Dimentiont.transform.SetParent(pilonAnchor.transform);
                Dimentiomy.transform.SetParent(pilonAnchor.transform);
                Dimentionz.transform.SetParent(pilonAnchor.transform);


            }
        }


    }


    /// <summary>
    /// Starts a further CreateRoutine without stopping any running one, just like StartTracking.
    /// </summary>
    public void RestartTracking()
    {
        StartCoroutine(CreateRoutine());
    }
}
