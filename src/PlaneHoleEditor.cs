/*
 * Lets the user outline flat slabs, load areas and holes in a 3D scene by clicking points, then
 * builds extruded meshes from them. Each frame, Update calls four input handlers, and each acts
 * only while its panel is active and its toggle is on. Clicks add small sphere markers to the
 * shared points list. From the third marker on, TriangulateAndCreateMeshes redraws a flat preview.
 * Pressing Return builds the final ProBuilder mesh, clears markers and previews, and empties the
 * list. The hole modes raycast onto existing slabs and pass a slab and a cutter to CreateOne,
 * whose combined result replaces the slab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.ProBuilder;
using UnityEngine.ProBuilder.MeshOperations;
using TMPro;

public class PlaneHoleEditor : MonoBehaviour
{
    /// <summary>
    /// Markers clicked in whichever mode is active, in click order; that order becomes the polygon
    /// outline. All four modes share this list, and the Return branches of the plane, hole and
    /// load-area modes clear it.
    /// </summary>
    List<GameObject> points;
    public GameObject PlanePanel;
    public TMP_InputField Hlevel;
    public TMP_Dropdown HeightDropdown;
    public Material PlaneAnchorMat;
    public Material PlaneMatEdit;
    public Material PlaneMat;
    public Toggle PlaneOnOff;
    public TMP_InputField hplit;

    public GameObject HolePlanePanel;
    public Toggle HoleOnOff;
    public Toggle HoleOnOff2;
    public TMP_InputField Ahole;
    public TMP_InputField Bhole;
    public TMP_InputField hplit2;

    public GameObject PipePanel;
    public Toggle LoadAreaOnOff;
    public TMP_InputField Load;
    /// <summary>
    /// Last raycast result from either hole mode. It stays set after the click, so the Return
    /// branch of HandleHolePlaneInput acts on the most recently hit slab.
    /// </summary>
    RaycastHit hit;
    /// <summary>
    /// Extrusion depth in metres, set from hplit or hplit2 by BuildHolePlaneFromPoints and
    /// HandleSecondHoleInput just before they use it.
    /// </summary>
    float thickness;
    /// <summary>
    /// Set by CreateOne from its two arguments and only read inside that call.
    /// </summary>
    private Collider collider1;
    private Collider collider2;

    void Start()
    {
        points = new List<GameObject>();
    }

    /// <summary>
    /// Inverts LoadAreaOnOff. The two ifs are exclusive, so exactly one case runs: on becomes off
    /// and off becomes on. The three other OnEdit methods do the same for their own toggles.
    /// </summary>
    public void OnEditLoadArea()
    {
        int stateValue = 0;
        if (LoadAreaOnOff.isOn)
        {
            stateValue = 1;
        }
        if (!LoadAreaOnOff.isOn)
        {
            stateValue = 2;
        }
        switch (stateValue)
        {
            case 1:
                LoadAreaOnOff.isOn = false;
                break;
            case 2:
                LoadAreaOnOff.isOn = true;
                break;
        }
    }
    public void OnEditHolePlane2()
    {
        int stateValue = 0;
        if (HoleOnOff2.isOn)
        {
            stateValue = 1;
        }
        if (!HoleOnOff2.isOn)
        {
            stateValue = 2;
        }
        switch (stateValue)
        {
            case 1:
                HoleOnOff2.isOn = false;
                break;
            case 2:
                HoleOnOff2.isOn = true;
                break;
        }
    }

    public void OnEditPlane()
    {
        int stateValue = 0;
        if (PlaneOnOff.isOn)
        {
            stateValue = 1;
        }
        if (!PlaneOnOff.isOn)
        {
            stateValue = 2;
        }
        switch (stateValue)
        {
            case 1:
                PlaneOnOff.isOn = false;
                break;
            case 2:
                PlaneOnOff.isOn = true;
                break;
        }
    }

    /// <summary>
    /// All four handlers run every frame in this order. The two hole handlers share HolePlanePanel
    /// and differ only by toggle.
    /// </summary>
    void Update()
    {
        HandlePlaneInput();
        HandleHolePlaneInput();
        HandleLoadAreaInput();
        HandleSecondHoleInput();
    }

    public void OnEditHolePlane()
    {
        int stateValue = 0;
        if (HoleOnOff.isOn)
        {
            stateValue = 1;
        }
        if (!HoleOnOff.isOn)
        {
            stateValue = 2;
        }
        switch (stateValue)
        {
            case 1:
                HoleOnOff.isOn = false;
                break;
            case 2:
                HoleOnOff.isOn = true;
                break;
        }
    }

    /// <summary>
    /// Slab mode: clicks on the ground plane add markers at the height chosen in HeightDropdown,
    /// and Return extrudes them into a slab and records its parameters in a child object's name.
    /// </summary>
    public void HandlePlaneInput()
    {
        // Runs every frame, even when the panel is hidden, so the selected option's text must
        // parse as a number. Millimetres become metres, for example "300" gives 0.3.
        string DD = HeightDropdown.options[HeightDropdown.value].text.Trim();
        float hp = ((float.Parse(DD)) / 1000);
        if (PlanePanel.activeInHierarchy == true && PlaneOnOff.isOn == true)
        {
            if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
            {
                // Horizontal plane through y = 0. The click ray is intersected with it, and the
                // marker is then lifted to height hp, keeping the clicked x and z.
                Plane plane = new Plane(Vector3.up, 0);
                float distance;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (plane.Raycast(ray, out distance))
                {
                    Vector3 pos = ray.GetPoint(distance);//定位球
                    GameObject empty = GameObject.CreatePrimitive(PrimitiveType.Sphere);//建立實體
                    empty.name = BarKeys.StringTable.x();//命名實體
                    empty.transform.position = new Vector3(pos.x, hp, pos.z);//放置實體
                    empty.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                    empty.GetComponent<Renderer>().material = PlaneAnchorMat;
                    empty.AddComponent<MeshCollider>();
                    empty.layer = 0;
                    points.Add(empty);//實體加入清單
                }
                // With three or more markers the preview is rebuilt from every marker, not just
                // the new one.
                if (points.Count > 2)
                {
                    TriangulateAndCreateMeshes(points);
                }
            }

            // GetKey is true on every frame while Return is held. The toggle is turned off on the
            // first of those frames, so the branch runs once.
            if (Input.GetKey(KeyCode.Return))
            {
                PlaneOnOff.isOn = false;
                GameObject planeObj = BuildHolePlaneFromPoints(points);
                GameObject disp = new GameObject();
                disp.transform.parent = planeObj.transform;
                float hp2 = ((float.Parse(hplit.text.Trim())) / 1000);
                // Example: a plane named N, hp = 0.3, hplit "150" and one marker at x 1.234, z 2.5
                // give N, separator, 300, separator, 150, separator, 1234, separator, 2500,
                // separator. The separator is BarKeys.StringTable.qr(), and the values are
                // millimetres rounded with Math.Round.
                disp.name = planeObj.name + BarKeys.StringTable.qr() + Math.Round((double)(hp * 1000)).ToString() + BarKeys.StringTable.qr() + Math.Round((double)(hp2 * 1000)).ToString() + BarKeys.StringTable.qr();
                foreach (GameObject go in points)
                {
                    disp.name = disp.name + "" + Math.Round((double)(go.transform.position.x * 1000)).ToString() + BarKeys.StringTable.qr() + Math.Round((double)(go.transform.position.z * 1000)).ToString() + BarKeys.StringTable.qr();
                }
                GameObject[] objs;
                objs = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
                // Removes the preview parents (w), the sphere markers (x) and objects named dp()
                // by exact name. Destroy is deferred to the end of the frame.
                foreach (GameObject o in objs)
                {
                    if (o.name == BarKeys.StringTable.w())
                    {
                        Destroy(o);
                    }

                    if (o.name == BarKeys.StringTable.x())
                    {
                        Destroy(o);
                    }

                    if (o.name == BarKeys.StringTable.dp())
                    {
                        Destroy(o);
                    }
                }
                // A polygon needs at least three points, so a slab built from fewer is discarded
                // after the name has been built.
                if (points.Count < 3)
                {
                    Destroy(planeObj);
                }
                points.Clear();
            }
        }
    }

    /// <summary>
    /// Hole mode: markers are placed where the click hits an existing slab, and Return cuts the
    /// slab with the marker outline via CreateOne.
    /// </summary>
    public void HandleHolePlaneInput()
    {
        if (HolePlanePanel.activeInHierarchy == true && HoleOnOff.isOn == true)
        {
            if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
            {
                Ray screenPointToRay = Camera.main.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

                // The raycast only sees colliders on the layer named by dxk(), up to 1000 units
                // away.
                LayerMask mask = LayerMask.GetMask(new string[] { BarKeys.StringTable.dxk() });
                if (Physics.Raycast(screenPointToRay, out hit, 1000, mask) && hit.transform.name.Length > 12)
                {

                    // Only objects whose first 12 name characters equal pm() accept markers. The
                    // length test before it keeps Substring in range. BuildHolePlaneFromPoints and
                    // CreateOne both give their objects this prefix.
                    if (hit.transform.gameObject.name.Substring(0, 12) == BarKeys.StringTable.pm())
                    {

                        Vector3 position = hit.point;//定位球
                        GameObject empty = GameObject.CreatePrimitive(PrimitiveType.Sphere);//建立實體
                        empty.name = BarKeys.StringTable.x();//命名實體
                        empty.transform.position = position;//放置實體
                        empty.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                        empty.GetComponent<Renderer>().material = PlaneAnchorMat;
                        empty.AddComponent<MeshCollider>();
                        empty.layer = 0;
                        points.Add(empty);//實體加入清單    
                    }


                }
                if (points.Count > 2)
                {
                    TriangulateAndCreateMeshes(points);
                }
            }
            // Builds the cutter from the markers using the same slab builder and the current
            // thickness.
            if (Input.GetKey(KeyCode.Return))
            {
                HoleOnOff.isOn = false;
                GameObject mesh = BuildHolePlaneFromPoints(points);
                // Cuts only if some slab was hit, at least three markers exist, and the cutter's
                // bounds overlap the slab's bounds. Otherwise the slab is left untouched.
                if (hit.transform != null && points.Count > 2 && hit.transform.GetComponent<Collider>().bounds.Intersects(mesh.GetComponent<Collider>().bounds))
                {
                    CreateOne(hit.transform.gameObject, mesh);



                    // The object returned by CreateOne takes the slab's place.
                    Destroy(hit.transform.gameObject);
                }
                Destroy(mesh);
                GameObject[] objs;
                objs = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);




                // Objects named dp() whose parent name is longer than 11 characters and does not
                // start with pm() are moved under the cutter.
                foreach (GameObject go in objs)
                {
                    if (go.name == BarKeys.StringTable.dp())
                    {

                        if (go.transform.parent.name.Length > 11)
                        {
                            if (go.transform.parent.name.Substring(0, 12) != BarKeys.StringTable.pm())
                            {
                                go.transform.SetParent(mesh.transform);
                            };
                        }
                    }



                }

                GameObject[] objs2;
                objs2 = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
                foreach (GameObject go in objs2)
                {
                    if (go.name == BarKeys.StringTable.w())
                    {
                        Destroy(go);
                    }

                    if (go.name == BarKeys.StringTable.x())
                    {
                        Destroy(go);
                    }
                }

                if (points.Count < 3)
                {
                    Destroy(mesh);
                }

                points.Clear();
            }
        }
    }

    /// <summary>
    /// Draws an unextruded preview at height Hlevel (millimetres to metres) from the given markers,
    /// replacing any earlier preview.
    /// </summary>
    public void TriangulateAndCreateMeshes(List<GameObject> points)
    {

        float hplv = (float.Parse(Hlevel.text.Trim()) / 1000);
        GameObject[] objs;//clear for next time process
        objs = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (UnityEngine.GameObject o in objs)
        {
            // Length above 12 guarantees the 13-character Substring is valid. Every object whose
            // first 13 characters match w() is removed.
            if (o.name.Length > 12)
            {
                if (o.name.Substring(0, 13) == BarKeys.StringTable.w())
                {

                    UnityEngine.Object.Destroy(o);//refresh ที่เหลือ
                }
            }
        }



        System.Drawing.PointF[] p = new System.Drawing.PointF[points.Count];//new table


        // Marker x and z become the polygon's X and Y, so triangulation happens in the horizontal
        // plane.
        for (int i = 0; i < points.Count; i++)
        {
            p[i].X = points[i].transform.position.x;
            p[i].Y = points[i].transform.position.z;
        }
        Polygon tr = new Polygon(p);

        // The winding is normalised before triangulation, whatever order the user clicked in.
        tr.EnsureClockwise();

        GameObject parentz = new GameObject(BarKeys.StringTable.w());//full area of plane before cut

        List<Triangle2> lb = tr.Triangulate();


        List<GameObject> planeed = new List<GameObject>();
        for (int i = 0; i < lb.Count; i++)
        {

            // Each triangle becomes its own three-vertex mesh at the preview height, mapping
            // polygon X,Y back to world x,z.
            Vector3[] vertices = {

               new Vector3 (lb[i].Points[0].X, hplv, lb[i].Points[0].Y),
               new Vector3 (lb[i].Points[1].X, hplv, lb[i].Points[1].Y),


               new Vector3 (lb[i].Points[2].X, hplv, lb[i].Points[2].Y),


            };
            // Reversed vertex order decides which side of the triangle its recalculated normal
            // points to.
            int[] triangles = {
                2,1,0,

            };
            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles;

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();


            GameObject model = new GameObject(BarKeys.StringTable.dn());
            MeshRenderer meshRd = model.AddComponent<MeshRenderer>();
            Material mm = PlaneMatEdit;
            meshRd.material = mm;
            // The collider and the MeshFilter both use the same mesh. Every triangle is parented
            // under parentz, so the cleanup above can find the preview by its parent's name.
            model.AddComponent<MeshCollider>().sharedMesh = mesh;


            Renderer rend = model.GetComponent<Renderer>();
            rend.receiveShadows = false;
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MeshFilter vFilter = model.AddComponent(typeof(MeshFilter)) as MeshFilter;
            vFilter.mesh = mesh;
            model.layer = 14;
            model.transform.SetParent(parentz.transform);
            planeed.Add(model);

        }
    }


    /// <summary>
    /// Load-area mode: the same ground-plane clicking as slab mode, but Return builds a thin load
    /// area named after the Load value.
    /// </summary>
    public void HandleLoadAreaInput()
    {
        if (PipePanel.activeInHierarchy == true && LoadAreaOnOff.isOn == true)
        {
            if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
            {
                Plane plane = new Plane(Vector3.up, 0);
                float distance;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (plane.Raycast(ray, out distance))
                {
                    Vector3 pos = ray.GetPoint(distance);//定位球
                    GameObject empty = GameObject.CreatePrimitive(PrimitiveType.Sphere);//建立實體
                    empty.name = BarKeys.StringTable.x();//命名實體
                    // Markers sit at a fixed 0.05 m height rather than a chosen level.
                    empty.transform.position = new Vector3(pos.x, 0.05f, pos.z);//放置實體
                    empty.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                    empty.GetComponent<Renderer>().material = PlaneAnchorMat;
                    empty.AddComponent<MeshCollider>();
                    empty.layer = 0;
                    points.Add(empty);//實體加入清單
                }
                if (points.Count > 2)
                {
                    TriangulateAndCreateMeshes(points);
                }
            }

            if (Input.GetKey(KeyCode.Return))
            {
                LoadAreaOnOff.isOn = false;
                // BuildLoadArea reads the points field directly, so it must run before
                // points.Clear.
                GameObject planeObj = BuildLoadArea();
                GameObject[] objs;
                objs = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
                // Same dp() reparenting rule as in hole mode, here under the new load area.
                foreach (GameObject go in objs)
                {
                    if (go.name == BarKeys.StringTable.dp())
                    {
                        if (go.transform.parent.name.Length > 11)
                        {
                            if (go.transform.parent.name.Substring(0, 12) != BarKeys.StringTable.pm())
                            {
                                go.transform.SetParent(planeObj.transform);
                            };
                        }
                    }
                }
                GameObject[] objs2;
                objs2 = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
                foreach (GameObject go in objs2)
                {
                    if (go.name == BarKeys.StringTable.w())
                    {
                        Destroy(go);
                    }

                    if (go.name == BarKeys.StringTable.x())
                    {
                        Destroy(go);
                    }
                }
                points.Clear();
            }
        }
    }

    /// <summary>
    /// Second hole mode: each click on a slab immediately cuts a rectangular hole of Ahole by Bhole
    /// millimetres centred on the hit point. Return only turns the mode off.
    /// </summary>
    public void HandleSecondHoleInput()
    {
        if (HolePlanePanel.activeInHierarchy == true && HoleOnOff2.isOn == true)
        {
            if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
            {
                Ray screenPointToRay = Camera.main.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

                LayerMask mask = LayerMask.GetMask(new string[] { BarKeys.StringTable.dxk() });
                if (Physics.Raycast(screenPointToRay, out hit, 1000, mask) && hit.transform.name.Length > 12)
                {





                    if (hit.transform.gameObject.name.Substring(0, 12) == BarKeys.StringTable.pm())
                    {

                        GameObject parentMesh = new GameObject();


                        List<Vector3> planeFaceVector3s = new List<Vector3>();


                        float holeSizeX = (float.Parse(Ahole.text)) / 1000;
                        float holeSizeZ = (float.Parse(Bhole.text)) / 1000;


                        // HolePlanePanel is always active inside this branch, so hplit2 is read
                        // first. If PlanePanel is also active, hplit overrides it.
                        if (HolePlanePanel.activeInHierarchy == true)
                        {
                            thickness = (float.Parse(hplit2.text.Trim()) / 1000);
                        }

                        if (PlanePanel.activeInHierarchy == true)
                        {
                            thickness = (float.Parse(hplit.text.Trim()) / 1000);
                        }

                        // Corners go around the rectangle, each rounded to 2 decimals. Example:
                        // hit (2, 0.3, 1), Ahole 400, Bhole 600, thickness 0.15 give x 1.8 and
                        // 2.2, z 0.7 and 1.3, at y 0.15.
                        planeFaceVector3s.Add(new Vector3((float)Math.Round(hit.point.x - (holeSizeX / 2), 2), (float)Math.Round(hit.point.y - thickness, 2), (float)Math.Round(hit.point.z - (holeSizeZ / 2), 2)));
                        planeFaceVector3s.Add(new Vector3((float)Math.Round(hit.point.x - (holeSizeX / 2), 2), (float)Math.Round(hit.point.y - thickness, 2), (float)Math.Round(hit.point.z + (holeSizeZ / 2), 2)));
                        planeFaceVector3s.Add(new Vector3((float)Math.Round(hit.point.x + (holeSizeX / 2), 2), (float)Math.Round(hit.point.y - thickness, 2), (float)Math.Round(hit.point.z + (holeSizeZ / 2), 2)));
                        planeFaceVector3s.Add(new Vector3((float)Math.Round(hit.point.x + (holeSizeX / 2), 2), (float)Math.Round(hit.point.y - thickness, 2), (float)Math.Round(hit.point.z - (holeSizeZ / 2), 2)));

                        ProBuilderMesh loadPointMesh = parentMesh.AddComponent<ProBuilderMesh>();


                        // The rectangle is extruded by the same thickness, so the cutter matches
                        // the depth read above.
                        loadPointMesh.CreateShapeFromPolygon(planeFaceVector3s, thickness, false);



                        parentMesh.AddComponent<MeshCollider>();
                        parentMesh.GetComponent<MeshRenderer>().material = PlaneMat;
                        parentMesh.layer = 14;

                        // The cut result replaces the slab at once. The temporary cutter is
                        // destroyed after use.
                        CreateOne(hit.transform.gameObject, parentMesh);
                        Destroy(hit.transform.gameObject);
                        Destroy(parentMesh);
                    }


                }
            }

            if (Input.GetKey(KeyCode.Return))
            {

                HoleOnOff2.isOn = false;


            }
        }
    }

    /// <summary>
    /// Turns markers into an extruded slab. The object's name starts with pm(), followed by a
    /// timestamp in the nj() format and a random integer from 1 to 9998 (the int overload of
    /// Random.Range excludes 9999).
    /// </summary>
    public GameObject BuildHolePlaneFromPoints(List<GameObject> planeObjectList)
    {
        GameObject parentMesh = new GameObject(BarKeys.StringTable.pm() + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999));

        //convert point list from gameobject to vector3
        List<UnityEngine.Vector3> planeFaceVector3s = new List<UnityEngine.Vector3>();

        foreach (GameObject go in planeObjectList)
        {
            // Positions are rounded to 2 decimals (centimetres), with Math.Round's default to-even
            // rule at midpoints.
            planeFaceVector3s.Add(new UnityEngine.Vector3((float)Math.Round((double)go.transform.position.x, 2), (float)Math.Round((double)go.transform.position.y, 2), (float)Math.Round((double)go.transform.position.z, 2)));
        }

        ProBuilderMesh planeMesh = parentMesh.AddComponent<ProBuilderMesh>();


        // Slab mode takes precedence: if both panels are active, hplit is read last and wins.
        if (HolePlanePanel.activeInHierarchy == true && PlanePanel.activeInHierarchy == false)
        {
            thickness = (float.Parse(hplit2.text.Trim()) / 1000);
        }

        if (PlanePanel.activeInHierarchy == true)
        {
            thickness = (float.Parse(hplit.text.Trim()) / 1000);
        }

        // Extruding by -thickness gives the slab its depth, which is entered in millimetres and
        // converted to metres.
        planeMesh.CreateShapeFromPolygon(planeFaceVector3s, -thickness, false);
        // Adding ProBuilderMesh also brings a MeshRenderer, which is what GetComponent finds next.
        // The collider is added after the shape is built.
        parentMesh.AddComponent<MeshCollider>();
        parentMesh.GetComponent<MeshRenderer>().material = PlaneMat;
        parentMesh.layer = 11;
        return parentMesh;
    }


    /// <summary>
    /// Builds a load area from the points field with a fixed 0.05 m extrusion. Load is used
    /// unscaled, only to name the object after dxl().
    /// </summary>
    public GameObject BuildLoadArea()
    {
        float load = float.Parse(Load.text.Trim());
        GameObject parentMesh = new GameObject(BarKeys.StringTable.dxl() + load.ToString());

        //convert point list from gameobject to vector3
        List<UnityEngine.Vector3> planeFaceVector3s = new List<UnityEngine.Vector3>();
        foreach (GameObject go in points)
        {
            planeFaceVector3s.Add(new UnityEngine.Vector3((float)Math.Round((double)go.transform.position.x, 2), (float)Math.Round((double)go.transform.position.y, 2), (float)Math.Round((double)go.transform.position.z, 2)));
        }

        ProBuilderMesh planeMesh = parentMesh.AddComponent<ProBuilderMesh>();

        planeMesh.CreateShapeFromPolygon(planeFaceVector3s, -0.05f, false);
        parentMesh.AddComponent<MeshCollider>();
        parentMesh.GetComponent<MeshRenderer>().material = PlaneMat;
        parentMesh.layer = 16;
        return parentMesh;
    }

    /// <summary>
    /// Combines the meshes of the two objects through MeshCombiner.crd into a new object on layer
    /// 14. The new object's name starts with pm(), the prefix the hole handlers look for, so it can
    /// be cut again.
    /// </summary>
    private GameObject CreateOne(GameObject colliderObject1, GameObject colliderObject2)
    {
        collider1 = colliderObject1.GetComponent<Collider>();
        collider2 = colliderObject2.GetComponent<Collider>();
        GameObject newObject = new GameObject(BarKeys.StringTable.pm() + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString());
        newObject.layer = 14;
        // If the bounds do not overlap, the new object gets no MeshFilter or renderer, only an
        // empty MeshCollider.
        if (collider1.bounds.Intersects(collider2.bounds))
        {
            CsgMeshBuilder result = MeshCombiner.crd(colliderObject1, colliderObject2);
            newObject.AddComponent<MeshFilter>().sharedMesh = result.Mesh;
            newObject.AddComponent<MeshRenderer>().sharedMaterials = result.Materials.ToArray();
        }
        // Added after the MeshFilter, so the collider takes its shape from the combined mesh when
        // one exists.
        newObject.AddComponent<MeshCollider>();
        return newObject;
    }
}
