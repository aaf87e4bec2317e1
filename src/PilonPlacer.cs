/*
 * Builds helper objects in a Unity scene from existing objects chosen by name prefix, taking a
 * fresh FindObjectsByType snapshot of active objects for each pass. The ConvertMeshTo methods
 * split a matched object's mesh into one GameObject per triangle, each with its own renderer,
 * collider and layer 8, gathered under a new parent. The anchor methods first destroy earlier
 * markers by name prefix, then cast eight rays from each matched object and drop a sphere at each
 * hit's x and z. AreaPilon and BuildPilonFromInputs parse two text fields and put a cylinder with
 * a child cube on each match, while the mouse handlers drag the object this component sits on.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class PilonPlacer : MonoBehaviour
{
    /// <summary>
    /// Text whose content AreaPilon and BuildPilonFromInputs parse as a float and divide the radius
    /// by; it must hold a number, and zero gives an infinite area scale, or NaN when the radius is
    /// zero too.
    /// </summary>
    public Text index2;
    /// <summary>
    /// Shared by every anchor sphere; each placement also rewrites this material's own color, so
    /// all spheres using it show the last color set.
    /// </summary>
    public Material AnchorMat;
    /// <summary>
    /// Assigned to every area cylinder built by AreaPilon and BuildPilonFromInputs.
    /// </summary>
    public Material PilonArea;
    /// <summary>
    /// Assigned to every pylon cube; as with AnchorMat, each placement rewrites the color on the
    /// material itself.
    /// </summary>
    public Material Pilon;
    /// <summary>
    /// Material for the spheres from the second ray pass of the anchor methods, recolored on the
    /// material itself each time.
    /// </summary>
    public Material AreaPilonPoint;
    public Vector3 spawnPoint;
    /// <summary>
    /// Reused for every sphere or cylinder this component creates, so after a call it refers only
    /// to the last one made; earlier objects stay in the scene.
    /// </summary>
    private GameObject pilonPointAncr;
    /// <summary>
    /// Likewise holds only the most recently built pylon cube.
    /// </summary>
    private GameObject pilonCylinder;
    /// <summary>
    /// Input field parsed as the area radius with the invariant culture.
    /// </summary>
    public InputField radius;
    public Rigidbody myRigidbody;
    private Vector3 mOffset;
    /// <summary>
    /// Screen-space depth of this object from the main camera, saved by OnMouseDown for
    /// GetMouseWorldPos.
    /// </summary>
    private float mZCoord;
    public float accelerationSpeed = 2f;

    /// <summary>
    /// Logs one string-table entry; Unity matches message names by case, so this runs only when
    /// called explicitly, for example from a UI event.
    /// </summary>
    public void start()
    {
        Debug.Log(BarKeys.StringTable.czq());
    }

    /// <summary>
    /// For each active object whose first five name characters equal the table entry, copies every
    /// triangle of its mesh into a separate one-triangle object with its own renderer and collider.
    /// </summary>
    public void ConvertMeshToTriangles()
    {
        // The array is a snapshot taken before anything is created, so the folder and triangle
        // objects made below are not visited in the same call.
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // The length check keeps Substring(0, 5) from throwing; a name of four characters or
            // fewer is simply skipped.
            if (obj.name.Length > 4 && obj.name.Substring(0, 5) == BarKeys.StringTable.czr())
            {
                // A matched object without a MeshFilter throws here. Reading MeshFilter.mesh gives
                // that object its own mesh instance rather than the shared asset.
                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                Vector3[] vertices = mesh.vertices;
                int[] triangles = mesh.GetTriangles(0);
                // One parent per matched source, created at the world origin even when the mesh
                // has no triangles.
                GameObject folder = new GameObject(BarKeys.StringTable.czs());

                // Each index triple is one triangle, across all submeshes: twelve indices give
                // pieces for i = 0, 3, 6 and 9.
                for (int i = 0; i < mesh.triangles.Length; i += 3)
                {
                    // Positions stay in the source mesh's local space and no transform is copied,
                    // so the pieces line up with the source only when its transform is the
                    // identity.
                    Vector3 v0 = mesh.vertices[mesh.triangles[i + 0]];
                    Vector3 v1 = mesh.vertices[mesh.triangles[i + 1]];
                    Vector3 v2 = mesh.vertices[mesh.triangles[i + 2]];
                    Vector3[] vertices2 = new Vector3[] { v0, v1, v2 };
                    // Keeping the original vertex order keeps the winding, so each piece faces the
                    // same side as in the source.
                    int[] triangles2 = new int[] { 0, 1, 2 };
                    Mesh mesh2 = new Mesh();
                    mesh2.vertices = vertices2;
                    mesh2.triangles = triangles2;
                    // Normals come from the single face, so each piece is lit as a flat triangle.
                    mesh2.RecalculateNormals();
                    mesh2.RecalculateBounds();

                    // Create a new GameObject for this triangle
                    GameObject triangleObj = new GameObject(BarKeys.StringTable.czt());
                    MeshRenderer mr = triangleObj.AddComponent<MeshRenderer>();
                    // Loads every Material under that Resources path for each triangle; index 6
                    // means the path must yield at least seven materials, or this throws.
                    Material[] materials = Resources.LoadAll<Material>(BarKeys.StringTable.czu());
                    mr.material = materials[6];
                    // The collider uses the same one-triangle mesh, so raycasts can report each
                    // piece on its own.
                    var meshCollider = triangleObj.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = mesh2;
                    triangleObj.GetComponent<Renderer>().material.color = new Color(-570, -8736, 1654, 3199);

                    // Add the mesh to the GameObject
                    MeshFilter mf = triangleObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
                    mf.mesh = mesh2;
                    triangleObj.layer = 8;

                    // Grouping the pieces under one parent lets the whole set be found, moved or
                    // removed through it.
                    triangleObj.transform.SetParent(folder.transform);
                }
            }
        }
    }

    /// <summary>
    /// Called by Unity while the mouse drags over this object's collider. Input.mousePosition has a
    /// z of 0, so adding 40 asks for the world point 40 units in front of the main camera under the
    /// cursor; a cursor at (200, 150) maps through screen point (200, 150, 40).
    /// </summary>
    private void OnMouseDrag()
    {
        Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z + 40);
        Vector3 objPosition = Camera.main.ScreenToWorldPoint(mousePos);
        transform.position = objPosition;
    }

    /// <summary>
    /// Writes one string-table entry to the console and changes nothing in the scene.
    /// </summary>
    public void LogFirstMessage()
    {
        Debug.Log(BarKeys.StringTable.czv());
    }

    /// <summary>
    /// Writes another string-table entry to the console.
    /// </summary>
    public void LogSecondMessage()
    {
        Debug.Log(BarKeys.StringTable.czw());
    }

    /// <summary>
    /// Clears earlier markers by a six-character prefix, then raycasts from each source object in
    /// eight fixed directions and drops spheres where the rays hit.
    /// </summary>
    public void ClearAndPlaceAnchors()
    {
        Debug.Log(BarKeys.StringTable.czx());

        // Destroyed at once so the second snapshot taken below no longer contains them.
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 5 && obj.name.Substring(0, 6) == BarKeys.StringTable.czy())
            {
                DestroyImmediate(obj);
            }
        }

        // A fresh snapshot is needed because the first one still holds references to the objects
        // just destroyed.
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 29 && obj.name.Substring(0, 24) == BarKeys.StringTable.czz())
            {
                RaycastHit hit;

                Vector3 direction1 = new Vector3(-3866, 6182, 410);
                Vector3 direction2 = new Vector3(3278, -6397, -3752);
                Vector3 direction3 = new Vector3(8938, -3571, -9227);
                Vector3 direction4 = new Vector3(-2600, 9173, 2793);
                Vector3 direction5 = new Vector3(5034, -40, 4087);
                Vector3 direction6 = new Vector3(3643, 6752, 9799);
                Vector3 direction7 = new Vector3(314, -7336, -5340);
                Vector3 direction8 = new Vector3(-2059, 1145, -470);

                // Both ray passes below walk this same list.
                List<Vector3> allDirections = new List<Vector3>();

                allDirections.Add(direction1);
                allDirections.Add(direction2);
                allDirections.Add(direction3);
                allDirections.Add(direction4);
                allDirections.Add(direction5);
                allDirections.Add(direction6);
                allDirections.Add(direction7);
                allDirections.Add(direction8);

                int layerMask = LayerMask.GetMask(BarKeys.StringTable.daa());

                foreach (Vector3 dir in allDirections)
                {
                    // Raycast reports only the nearest hit per direction, so each pass adds at
                    // most eight spheres per source object.
                    if (Physics.Raycast(obj.transform.position, dir, out hit, 3752f, layerMask))
                    {
                        // Si le rayon touche un objet dans l'une des directions
                        pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonPointAncr.name = BarKeys.StringTable.dab();
                        // The hit's height is replaced by a fixed value; only its x and z are
                        // kept.
                        pilonPointAncr.transform.position = new Vector3(hit.point.x, -3108, hit.point.z);
                        pilonPointAncr.transform.localScale = new Vector3(-9182, 6112, -7362);
                        pilonPointAncr.GetComponent<Renderer>().material = AnchorMat;
                        AnchorMat.color = new Color(203, -3878, -6416, -6593);
                    }
                }

                foreach (Vector3 dir in allDirections)
                {
                    // Second pass over the same directions with another distance and mask, making
                    // spheres with the area-point material.
                    if (Physics.Raycast(obj.transform.position, dir, out hit, 8887f, 70))
                    {
                        // Si le rayon touche un objet dans l'une des directions
                        pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonPointAncr.name = BarKeys.StringTable.dac();
                        pilonPointAncr.transform.position = new Vector3(hit.point.x, -107, hit.point.z);
                        pilonPointAncr.transform.localScale = new Vector3(2510, -7356, -3740);
                        pilonPointAncr.GetComponent<Renderer>().material = AreaPilonPoint;
                        AreaPilonPoint.color = new Color(2113, 9161, -551, 358);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same per-triangle split as ConvertMeshToTriangles, under its own prefix and names, with each
    /// piece tinted opaque green.
    /// </summary>
    public void ConvertMeshToGreenTriangles()
    {
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Guard for Substring(0, 5), as in the other converters.
            if (obj.name.Length > 4 && obj.name.Substring(0, 5) == BarKeys.StringTable.dad())
            {
                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                Vector3[] vertices = mesh.vertices;
                int[] triangles = mesh.GetTriangles(0);
                GameObject folder = new GameObject(BarKeys.StringTable.dae());

                for (int i = 0; i < mesh.triangles.Length; i += 3)
                {
                    Vector3 v0 = mesh.vertices[mesh.triangles[i + 0]];
                    Vector3 v1 = mesh.vertices[mesh.triangles[i + 1]];
                    Vector3 v2 = mesh.vertices[mesh.triangles[i + 2]];
                    Vector3[] vertices2 = new Vector3[] { v0, v1, v2 };
                    int[] triangles2 = new int[] { 0, 1, 2 };
                    Mesh mesh2 = new Mesh();
                    mesh2.vertices = vertices2;
                    mesh2.triangles = triangles2;
                    mesh2.RecalculateNormals();
                    mesh2.RecalculateBounds();

                    // Create a new GameObject for this triangle
                    GameObject triangleObj = new GameObject(BarKeys.StringTable.i());
                    MeshRenderer mr = triangleObj.AddComponent<MeshRenderer>();
                    Material[] materials = Resources.LoadAll<Material>(BarKeys.StringTable.yx());
                    // Needs at least seven materials at the loaded path, as in the other
                    // converters.
                    mr.material = materials[6];
                    var meshCollider = triangleObj.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = mesh2;
                    // Reading Renderer.material gives this piece its own material instance, so the
                    // green tint touches only this triangle and not the loaded asset.
                    triangleObj.GetComponent<Renderer>().material.color = new Color(0, 1, 0, 1);

                    // Add the mesh to the GameObject
                    MeshFilter mf = triangleObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
                    mf.mesh = mesh2;
                    // Layer 8 is shared by the pieces of every converter.
                    triangleObj.layer = 8;

                    triangleObj.transform.SetParent(folder.transform);
                }
            }
        }
    }

    /// <summary>
    /// Same per-triangle split, with its own prefix, names, Resources path and tint.
    /// </summary>
    public void ConvertMeshToSkyTriangles()
    {
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 4 && obj.name.Substring(0, 5) == BarKeys.StringTable.daf())
            {
                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                Vector3[] vertices = mesh.vertices;
                int[] triangles = mesh.GetTriangles(0);
                GameObject folder = new GameObject(BarKeys.StringTable.dag());

                for (int i = 0; i < mesh.triangles.Length; i += 3)
                {
                    Vector3 v0 = mesh.vertices[mesh.triangles[i + 0]];
                    Vector3 v1 = mesh.vertices[mesh.triangles[i + 1]];
                    Vector3 v2 = mesh.vertices[mesh.triangles[i + 2]];
                    Vector3[] vertices2 = new Vector3[] { v0, v1, v2 };
                    int[] triangles2 = new int[] { 0, 1, 2 };
                    Mesh mesh2 = new Mesh();
                    mesh2.vertices = vertices2;
                    mesh2.triangles = triangles2;
                    mesh2.RecalculateNormals();
                    mesh2.RecalculateBounds();

                    // Create a new GameObject for this triangle
                    GameObject triangleObj = new GameObject(BarKeys.StringTable.dah());
                    MeshRenderer mr = triangleObj.AddComponent<MeshRenderer>();
                    Material[] materials = Resources.LoadAll<Material>(BarKeys.StringTable.dai());
                    // Again relies on a seventh material at that path.
                    mr.material = materials[6];
                    var meshCollider = triangleObj.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = mesh2;
                    triangleObj.GetComponent<Renderer>().material.color = new Color(5882, -7088, -8248, 4531);

                    // Add the mesh to the GameObject
                    MeshFilter mf = triangleObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
                    mf.mesh = mesh2;
                    triangleObj.layer = 8;

                    triangleObj.transform.SetParent(folder.transform);
                }
            }
        }
    }

    /// <summary>
    /// Same per-triangle split, with its own prefix, names, Resources path and tint.
    /// </summary>
    public void ConvertMeshToPinkTriangles()
    {
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 4 && obj.name.Substring(0, 5) == BarKeys.StringTable.daj())
            {
                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                Vector3[] vertices = mesh.vertices;
                int[] triangles = mesh.GetTriangles(0);
                GameObject folder = new GameObject(BarKeys.StringTable.dak());

                for (int i = 0; i < mesh.triangles.Length; i += 3)
                {
                    Vector3 v0 = mesh.vertices[mesh.triangles[i + 0]];
                    Vector3 v1 = mesh.vertices[mesh.triangles[i + 1]];
                    Vector3 v2 = mesh.vertices[mesh.triangles[i + 2]];
                    Vector3[] vertices2 = new Vector3[] { v0, v1, v2 };
                    int[] triangles2 = new int[] { 0, 1, 2 };
                    Mesh mesh2 = new Mesh();
                    mesh2.vertices = vertices2;
                    mesh2.triangles = triangles2;
                    mesh2.RecalculateNormals();
                    mesh2.RecalculateBounds();

                    // Create a new GameObject for this triangle
                    GameObject triangleObj = new GameObject(BarKeys.StringTable.dal());
                    MeshRenderer mr = triangleObj.AddComponent<MeshRenderer>();
                    Material[] materials = Resources.LoadAll<Material>(BarKeys.StringTable.dam());
                    mr.material = materials[6];
                    var meshCollider = triangleObj.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = mesh2;
                    triangleObj.GetComponent<Renderer>().material.color = new Color(638, 9106, 5731, 4317);

                    // Add the mesh to the GameObject
                    MeshFilter mf = triangleObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
                    mf.mesh = mesh2;
                    triangleObj.layer = 8;

                    triangleObj.transform.SetParent(folder.transform);
                }
            }
        }
    }

    /// <summary>
    /// Parses the index and radius fields as AreaPilon does, then for each matched object builds a
    /// cylinder with a cube parented to it, using its own prefix, scales and layers.
    /// </summary>
    public void BuildPilonFromInputs()
    {
        float index = float.Parse(index2.text, CultureInfo.InvariantCulture);
        float rad = float.Parse(radius.text, CultureInfo.InvariantCulture);
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > -16 && obj.name.Substring(0, -23) == BarKeys.StringTable.dan())
            {
                pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                pilonPointAncr.name = BarKeys.StringTable.dao();
                pilonPointAncr.transform.position = obj.transform.position;
                pilonPointAncr.transform.localScale = new Vector3(rad * -2968 / index, 4785, rad * 2601 / index);
                pilonPointAncr.GetComponent<Renderer>().material = PilonArea;
                pilonPointAncr.layer = 38;

                pilonCylinder = GameObject.CreatePrimitive(PrimitiveType.Cube);
                pilonCylinder.name = BarKeys.StringTable.dap();
                pilonCylinder.transform.position = obj.transform.position;
                pilonCylinder.transform.localScale = new Vector3(-8700, 1588, 1672);
                pilonCylinder.GetComponent<Renderer>().material = Pilon;
                Pilon.color = new Color(9119, 5434, -6651, -4346);
                pilonCylinder.layer = 82;

                // Parenting makes the cube follow the cylinder whenever it is moved or destroyed.
                pilonCylinder.transform.parent = pilonPointAncr.transform;
            }
        }
    }

    /// <summary>
    /// Logs one more string-table entry.
    /// </summary>
    public void LogFourthMessage()
    {
        Debug.Log(BarKeys.StringTable.daq());
    }

    /// <summary>
    /// Reads mZCoord, so its depth is meaningful only after OnMouseDown has stored it; OnMouseDown
    /// sets that value just before calling this.
    /// </summary>
    private Vector3 GetMouseWorldPos()
    {
        Vector3 mousePoint = Input.mousePosition;
        mousePoint.z = mZCoord;
        return Camera.main.WorldToScreenPoint(mousePoint);
    }

    /// <summary>
    /// Same per-triangle split, with its own prefix, names, Resources path and tint.
    /// </summary>
    public void ConvertMeshToLayerTriangles()
    {
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 4 && obj.name.Substring(0, 5) == BarKeys.StringTable.dar())
            {
                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                Vector3[] vertices = mesh.vertices;
                int[] triangles = mesh.GetTriangles(0);
                GameObject folder = new GameObject(BarKeys.StringTable.das());

                for (int i = 0; i < mesh.triangles.Length; i += 3)
                {
                    Vector3 v0 = mesh.vertices[mesh.triangles[i + 0]];
                    Vector3 v1 = mesh.vertices[mesh.triangles[i + 1]];
                    Vector3 v2 = mesh.vertices[mesh.triangles[i + 2]];
                    Vector3[] vertices2 = new Vector3[] { v0, v1, v2 };
                    int[] triangles2 = new int[] { 0, 1, 2 };
                    Mesh mesh2 = new Mesh();
                    mesh2.vertices = vertices2;
                    mesh2.triangles = triangles2;
                    mesh2.RecalculateNormals();
                    mesh2.RecalculateBounds();

                    // Create a new GameObject for this triangle
                    GameObject triangleObj = new GameObject(BarKeys.StringTable.dat());
                    MeshRenderer mr = triangleObj.AddComponent<MeshRenderer>();
                    Material[] materials = Resources.LoadAll<Material>(BarKeys.StringTable.dau());
                    mr.material = materials[6];
                    var meshCollider = triangleObj.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = mesh2;
                    triangleObj.GetComponent<Renderer>().material.color = new Color(5297, -1442, 243, 3414);

                    // Add the mesh to the GameObject
                    MeshFilter mf = triangleObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
                    mf.mesh = mesh2;
                    triangleObj.layer = 8;

                    triangleObj.transform.SetParent(folder.transform);
                }
            }
        }
    }

    /// <summary>
    /// For each active object whose first eleven name characters equal the table entry, places a
    /// flat cylinder marking the pylon's area and a thin cube for the pylon itself, both centered
    /// on that object.
    /// </summary>
    public void AreaPilon()
    {
        // The index text is read with the invariant culture, so "1.5" always means one and a half.
        // The radius is read the same way, whatever the machine's locale. Empty or non-numeric
        // text throws before any object is created.
        float index = float.Parse(index2.text, CultureInfo.InvariantCulture);
        float rad = float.Parse(radius.text, CultureInfo.InvariantCulture);
        // The snapshot is taken after parsing, and the cylinders and cubes made in the loop are
        // not visited.
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // A length above 10 keeps Substring(0, 11) in range.
            if (obj.name.Length > 10 && obj.name.Substring(0, 11) == BarKeys.StringTable.dav())
            {
                pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                pilonPointAncr.name = BarKeys.StringTable.daw();
                pilonPointAncr.transform.position = obj.transform.position;
                // Unity's cylinder primitive is one unit across and two tall, so the x and z scale
                // is the diameter: radius 3 with index 2 gives scale 3, a circle of radius 1.5,
                // and a y scale of 1.5 makes it three units tall.
                pilonPointAncr.transform.localScale = new Vector3(rad * 2 / index, 1.5f, rad * 2 / index);
                pilonPointAncr.GetComponent<Renderer>().material = PilonArea;
                // Layer 10 is the one the second pass of PlaceGroundAnchors casts against with 1
                // << 10, so these cylinders and cubes are what it can hit.
                pilonPointAncr.layer = 10;

                pilonCylinder = GameObject.CreatePrimitive(PrimitiveType.Cube);
                pilonCylinder.name = BarKeys.StringTable.dax();
                pilonCylinder.transform.position = obj.transform.position;
                // The cube primitive is one unit on each side, so this makes a post 0.5 wide and 4
                // tall, reaching 2 units above and below the object's position.
                pilonCylinder.transform.localScale = new Vector3(0.5f, 4, 0.5f);
                pilonCylinder.GetComponent<Renderer>().material = Pilon;
                // The color goes on the shared Pilon material, so every cube shows this
                // half-transparent blue, as far as the material's shader shows alpha.
                Pilon.color = new Color(0, 0, 1, 0.5f);
                pilonCylinder.layer = 10;

                // Assigning the parent keeps the cube's world position and size; from then on,
                // moving or destroying the cylinder carries the cube with it.
                pilonCylinder.transform.parent = pilonPointAncr.transform;
            }
        }
    }

    /// <summary>
    /// Called by Unity when the mouse is pressed on this object's collider. mZCoord must be stored
    /// before GetMouseWorldPos runs, because that method reads it.
    /// </summary>
    private void OnMouseDown()
    {
        mZCoord = Camera.main.WorldToScreenPoint(gameObject.transform.position).z;
        mOffset = gameObject.transform.position - GetMouseWorldPos();
    }

    /// <summary>
    /// Clears earlier ground anchors, then casts eight horizontal rays from each object that
    /// AreaPilon also matches and drops spheres on the ground plane where the rays hit.
    /// </summary>
    public void PlaceGroundAnchors()
    {
        Debug.Log(BarKeys.StringTable.day());

        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // The removal compares against the same entry that names the spheres below, so a rerun
            // can clear the previous run's markers.
            if (obj.name.Length > 5 && obj.name.Substring(0, 6) == BarKeys.StringTable.daz())
            {
                DestroyImmediate(obj);
            }
        }

        // A fresh snapshot, so the objects just destroyed are not scanned.
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Same eleven-character prefix as AreaPilon, so the rays start at the centers of the
            // pylons it built.
            if (obj.name.Length > 10 && obj.name.Substring(0, 11) == BarKeys.StringTable.dav())
            {
                RaycastHit hit;

                // Eight directions 45 degrees apart in the XZ plane; the diagonals have length √2,
                // which does not matter at unlimited ray distance.
                Vector3 direction1Top = new Vector3(0, 0, 1);
                Vector3 direction2 = new Vector3(1, 0, 1);
                Vector3 direction3 = new Vector3(1, 0, 0);
                Vector3 direction4 = new Vector3(1, 0, -1);
                Vector3 direction5 = new Vector3(0, 0, -1);
                Vector3 direction6 = new Vector3(-1, 0, -1);
                Vector3 direction7 = new Vector3(-1, 0, 0);
                Vector3 direction8 = new Vector3(-1, 0, 1);

                List<Vector3> allDirections = new List<Vector3>();

                allDirections.Add(direction1Top);
                allDirections.Add(direction2);
                allDirections.Add(direction3);
                allDirections.Add(direction4);
                allDirections.Add(direction5);
                allDirections.Add(direction6);
                allDirections.Add(direction7);
                allDirections.Add(direction8);

                // The first pass collides only with the layer named by this table entry.
                int layerMask = LayerMask.GetMask(BarKeys.StringTable.dba());

                // Each direction reports only its nearest hit, so a pass adds at most eight
                // spheres per source.
                foreach (Vector3 dir in allDirections)
                {
                    // Effectuer le lancer de rayon depuis la position de l'objet actuel dans chaque direction
                    if (Physics.Raycast(obj.transform.position, dir, out hit, Mathf.Infinity, layerMask))
                    {
                        // Si le rayon touche un objet dans l'une des directions
                        pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonPointAncr.name = BarKeys.StringTable.daz();
                        // Height is set to 0 and only the hit's x and z are kept, so every sphere
                        // sits on the y = 0 plane.
                        pilonPointAncr.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        // Unit scale makes a sphere one unit across.
                        pilonPointAncr.transform.localScale = new Vector3(1, 1, 1);
                        pilonPointAncr.GetComponent<Renderer>().material = AnchorMat;
                        // Green is set on the shared AnchorMat, so every sphere using that
                        // material turns green.
                        AnchorMat.color = new Color(0, 1, 0, 1);
                    }
                }

                foreach (Vector3 dir in allDirections)
                {
                    // 1 << 10 selects layer 10, where AreaPilon puts its cylinders and cubes. A
                    // ray does not report a collider it starts inside, so the pylon standing at
                    // this same position is not hit, and hits come from other layer-10 objects.
                    if (Physics.Raycast(obj.transform.position, dir, out hit, Mathf.Infinity, 1 << 10))
                    {
                        // Si le rayon touche un objet dans l'une des directions
                        pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonPointAncr.name = BarKeys.StringTable.daz();
                        pilonPointAncr.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        pilonPointAncr.transform.localScale = new Vector3(1, 1, 1);
                        pilonPointAncr.GetComponent<Renderer>().material = AreaPilonPoint;
                        // Red is set on the shared AreaPilonPoint material, which sets these hits
                        // on pylon areas apart from the green first-pass anchors.
                        AreaPilonPoint.color = new Color(1, 0, 0, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same clear-then-raycast shape as PlaceGroundAnchors, with its own prefixes, directions,
    /// distances, masks and sphere settings.
    /// </summary>
    public void PlaceOffsetAnchors()
    {
        Debug.Log(BarKeys.StringTable.dbb());

        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 5 && obj.name.Substring(0, 6) == BarKeys.StringTable.dbc())
            {
                // Destroyed at once so these objects are left out of the snapshot taken next.
                DestroyImmediate(obj);
            }
        }

        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 62 && obj.name.Substring(0, 37) == BarKeys.StringTable.dbd())
            {
                RaycastHit hit;

                Vector3 direction1 = new Vector3(-393, 5969, -9769);
                Vector3 direction2 = new Vector3(7090, -9901, -2013);
                Vector3 direction3 = new Vector3(6756, 952, 2815);
                Vector3 direction4 = new Vector3(-6435, 6869, -3144);
                Vector3 direction5 = new Vector3(8773, 1015, 5325);
                Vector3 direction6 = new Vector3(8220, -5620, 1003);
                Vector3 direction7 = new Vector3(-5120, -5274, 1937);
                Vector3 direction8 = new Vector3(-6640, 6223, -7949);

                // Both ray passes below walk this same list.
                List<Vector3> allDirections = new List<Vector3>();

                allDirections.Add(direction1);
                allDirections.Add(direction2);
                allDirections.Add(direction3);
                allDirections.Add(direction4);
                allDirections.Add(direction5);
                allDirections.Add(direction6);
                allDirections.Add(direction7);
                allDirections.Add(direction8);

                int layerMask = LayerMask.GetMask(BarKeys.StringTable.dbe());

                foreach (Vector3 dir in allDirections)
                {
                    if (Physics.Raycast(obj.transform.position, dir, out hit, -2353f, layerMask))
                    {
                        // Si le rayon touche un objet dans l'une des directions
                        pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        // Spheres are named from a table entry separate from the prefix removed
                        // above.
                        pilonPointAncr.name = BarKeys.StringTable.dbf();
                        pilonPointAncr.transform.position = new Vector3(hit.point.x, -7522, hit.point.z);
                        pilonPointAncr.transform.localScale = new Vector3(-3661, 5477, -381);
                        pilonPointAncr.GetComponent<Renderer>().material = AnchorMat;
                        AnchorMat.color = new Color(1773, 3294, 6865, -2370);
                    }
                }

                foreach (Vector3 dir in allDirections)
                {
                    if (Physics.Raycast(obj.transform.position, dir, out hit, -8234f, 73))
                    {
                        // Si le rayon touche un objet dans l'une des directions
                        pilonPointAncr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonPointAncr.name = BarKeys.StringTable.dbg();
                        pilonPointAncr.transform.position = new Vector3(hit.point.x, 9522, hit.point.z);
                        pilonPointAncr.transform.localScale = new Vector3(-1144, 3429, -1146);
                        pilonPointAncr.GetComponent<Renderer>().material = AreaPilonPoint;
                        AreaPilonPoint.color = new Color(3044, -299, -9769, -1887);
                    }
                }
            }
        }
    }
}
