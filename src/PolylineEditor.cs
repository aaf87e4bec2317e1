/*
 * Lets the user reshape a closed floor outline that is stored as text in the name of a selected
 * object's first child. A double-click on a single selected object whose name has the prefix from
 * StringTable parses millimetre coordinates from that name, spawns sphere markers and shows a
 * closed line. While editing, each frame copies marker positions back into the vertex list,
 * redraws the loop and snaps a preview sphere to the nearest edge; a double-click adds a vertex
 * there. Enter rebuilds the floor through Spawner and replaces the old object; Escape restores the
 * vertices loaded when editing began.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class PolylineEditor  : MonoBehaviour
{

    public SelectionManager selectionManager;
    public Material lineMaterial;
    public Material pointMaterial;
    public Material tempPointMaterial;
    public ModelManager Spawner;
    public TMPro. TMP_InputField Hplita;

    public float pointSize = 0.1f;
    /// <summary>
    /// Parallel to pointObjects: marker i stands for vertex i, and CreatePointObjects rebuilds
    /// every marker from this list.
    /// </summary>
    private List<Vector3> points = new List<Vector3>();
    private List<GameObject> pointObjects = new List<GameObject>();


    /// <summary>
    /// Added to stored coordinates when loading and subtracted when saving, so saved values stay
    /// relative to this offset.
    /// </summary>
    public Vector3 delta = Vector3.zero;

    /// <summary>
    /// World units, compared with the distance from the plane hit to the nearest edge.
    /// </summary>
    private const float SnapDistance = 0.05f;
    private const float DoubleClickTime = 0.3f;

    public bool isEditing = false;

    private GameObject selectedObject, tempPoint;
    private LineRenderer lineRenderer;
    private float planeHeight;
    private float lastClickTime; 
    private int hoveredSegment = -1;

    /// <summary>
    /// Snapshot taken when editing starts or finishes; CancelEditing restores it.
    /// </summary>
    private List<Vector3> originalPoints = new List<Vector3>();
    private Vector3 hoveredProjection = Vector3.zero;


    void Start()
    {
        // Hidden until editing starts.
        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.material = lineMaterial;
        lineRenderer.startWidth = 0.02f;
        lineRenderer.endWidth = 0.02f;
        lineRenderer.enabled = false;
    }

    void SyncDeletedPoints()
    {
        // Markers destroyed elsewhere are dropped together with their vertices; walking backwards
        // keeps the remaining indices valid during RemoveAt.
        List<GameObject> quat = new List<GameObject>(GameObject.FindGameObjectsWithTag(BarKeys.StringTable.fyx()));
        for (int i = pointObjects.Count - 1; i >= 0; i--)
        {
            GameObject go = pointObjects[i];
            if (go == null || !quat.Contains(go))
            {
                pointObjects.RemoveAt(i);
                points.RemoveAt(i);
            }
        }
        CreatePointObjects();
    }

    /// <summary>
    /// Projects c onto segment ab with the parameter clamped to 0..1. For a=(0,0,0), b=(2,0,0),
    /// c=(3,0,1): g=4, dot=6, h=1.5, clamped to 1, so b is returned. A zero-length segment returns
    /// a.
    /// </summary>
    Vector3 ClosestPointOnSegment(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 d = b - a;
        float g = d.sqrMagnitude;

        if (g < Mathf.Epsilon) return a;

        float h = Vector3.Dot(c - a, d) / g;

        h = Mathf.Clamp01(h);
        return a + d * h;
    }

    /// <summary>
    /// Treats the outline as closed: segment i joins vertex i to (i+1) % Count. With no vertices it
    /// returns float.MaxValue and index -1; with one vertex the only segment is degenerate.
    /// </summary>
    float FindClosestSegment(Vector3 point, out int segmentIndex, out Vector3 projection)
    {
        float minDist = float.MaxValue;
        segmentIndex = -1;
        projection = Vector3.zero;

        for (int i = 0; i < points.Count; i++)
        {
            int j = (i + 1) % points.Count;
            Vector3 a = points[i];
            Vector3 b = points[j];

            Vector3 proj = ClosestPointOnSegment(a, b, point);
            float dist = Vector3.Distance(point, proj);

            if (dist < minDist)
            {
                minDist = dist;
                segmentIndex = i;
                projection = proj;
            }
        }

        return minDist;
    }

    void ApplyChanges()
    {
        try
        {
            // New identifier made of the StringTable prefix, the current time and a random number.
            string pol = BarKeys.StringTable.pm() + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
            // Thickness comes from field 1 of the old encoded name and is converted from
            // millimetres to metres.
            float thickness = float.Parse(selectedObject.transform.GetChild(0).gameObject.name.Split(';').ToList().Select(x => x.Trim()).ToList()[1]) / 1000;
            float height = float.Parse(Hplita.text) / 1000;

            GameObject parent = Spawner.CreateFloorPolygonFromObjects(pointObjects, height, pol);
            GameObject pile = new GameObject();

            // Same field order that LoadPointsFromObject reads: identifier, then the two
            // millimetre values, then x and z pairs.
            string pack = pol + BarKeys.StringTable.qr() + Math.Round(thickness * 1000).ToString().Trim() + BarKeys.StringTable.qr() + Math.Round(height * 1000).ToString().Trim() + BarKeys.StringTable.qr();

            for (int cur = 0; cur < pointObjects.Count; cur++)
            {
                if (pointObjects[cur] != null)
                {
                    // Example: x=1.5 and delta.x=0.25 gives 1.25, which is stored as 1250.
                    float kat = pointObjects[cur].transform.position.x - delta.x;
                    float kap = pointObjects[cur].transform.position.z - delta.z;
                    pack += Math.Round(kat * 1000).ToString().Trim() + BarKeys.StringTable.qr() + Math.Round(kap * 1000).ToString().Trim() + BarKeys.StringTable.qr();
                }
            }

            pile.name = pack;
            pile.transform.parent = parent.transform;

            selectionManager.ClearSelection();

            // The old object is destroyed only after the new floor exists; an exception earlier
            // leaves it and edit mode in place and only logs a warning.
            Destroy(selectedObject);
            FinishEditing();
        }
        catch (Exception ist)
        {
            Debug.LogWarning(BarKeys.StringTable.fyu() + ist.Message);
        }

    }

    void ShowTempPoint(Vector3 position)
    {
        if (tempPoint == null)
        {
            tempPoint = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // Slightly larger than the markers; its collider is removed so physics raycasts cannot
            // hit it.
            tempPoint.transform.localScale = Vector3.one * (pointSize * 1.2f);
            tempPoint.layer = LayerMask.NameToLayer(BarKeys.StringTable.din());

            var col = tempPoint.GetComponent<Collider>();
            if (col != null) Destroy(col);

            if (tempPointMaterial != null)
            {
                tempPoint.GetComponent<Renderer>().material = tempPointMaterial;
            }
        }

        tempPoint.transform.position = position;
        tempPoint.SetActive(true);
    }

    void CreatePointObjects()
    {
        // Old markers go first so rebuilding never leaves duplicates.
        ClearPointObjects();

        foreach (Vector3 point in points)
        {
            GameObject marker = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            marker.transform.position = point;
            marker.transform.localScale = Vector3.one * pointSize;
            marker.layer = LayerMask.NameToLayer(BarKeys.StringTable.fyw());
            marker.tag = BarKeys.StringTable.fyx();
            if (pointMaterial != null)
            {
                var renderer = marker.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.material = pointMaterial;
                }
            }

            pointObjects.Add(marker);
        }

        UpdateLine();
    }

    void ClearPointObjects()
    {
        foreach (var go in pointObjects)
        {
            if (go != null)
                Destroy(go);
        }
        pointObjects.Clear();
    }

    void UpdateLine()
    {
        if (lineRenderer == null) return;

        if (points.Count > 0)
        {
            // One extra position repeats the first vertex to close the loop: 4 vertices give 5
            // positions.
            lineRenderer.positionCount = points.Count + 1;
            List<Vector3> loopPoints = new List<Vector3>(points);
            loopPoints.Add(points[0]);
            lineRenderer.SetPositions(loopPoints.ToArray());
        }
        else
        {
            lineRenderer.positionCount = 0;
        }
    }

    void CancelEditing()
    {
        // Vertices are restored, but the markers are cleared again below, so no markers remain
        // after cancelling.
        points = new List<Vector3>(originalPoints);

        CreatePointObjects();
        isEditing = false;
        lineRenderer.enabled = false;
        if (tempPoint != null)
        {
            Destroy(tempPoint);
            tempPoint = null;
        }
        ClearPointObjects();
    }

    /// <summary>
    /// Horizontal plane at the given height; null when the ray is parallel to it or the hit is
    /// behind the ray origin.
    /// </summary>
    Vector3? RaycastPlane(Ray ray, float planeHeight)
    {
        Plane plane = new Plane(Vector3.up, new Vector3(0, planeHeight, 0));
        float distance;
        if (plane.Raycast(ray, out distance))
        {
            return ray.GetPoint(distance);
        }
        return null;
    }

    void UpdateHover()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3? maybe = RaycastPlane(ray, planeHeight);

        if (maybe.HasValue)
        {
            Vector3 pos = maybe.Value;
            int seg;
            Vector3 proj;
            float dist = FindClosestSegment(pos, out seg, out proj);

            // Only a hit within SnapDistance sets a hovered segment; otherwise -1 blocks
            // insertion.
            if (dist <= SnapDistance)
            {
                hoveredSegment = seg;
                hoveredProjection = proj;
                ShowTempPoint(hoveredProjection);
            }
            else
            {
                hoveredSegment = -1;
                HideTempPoint();
            }
        }
        else
        {
            hoveredSegment = -1;
            HideTempPoint();
        }
    }

    void InsertPointAtHover()
    {
        // Guards against a stale index if vertices were removed after the hover was computed.
        if (hoveredSegment < 0 || hoveredSegment >= points.Count) return;
        // For the closing edge the index wraps: with 4 vertices, segment 3 gives next 0, so the
        // new vertex goes first, which is the same edge of the cycle.
        int next = (hoveredSegment + 1) % points.Count;
        points.Insert(next, hoveredProjection);
        CreatePointObjects();
    }

    void HideTempPoint()
    {
        if (tempPoint != null)
        {
            tempPoint.SetActive(false);
        }
    }

    System.Collections.IEnumerator HandleDeletion()
    {
        // Delay before re-syncing; the flag is reset after the sync.
        yield return new WaitForSeconds(0.2f);

        SyncDeletedPoints();

        selectionManager.isDeletionCompleted = false;
    }

    void FinishEditing()
    {
        isEditing = false;
        lineRenderer.enabled = false;

        // The applied shape becomes the new baseline for a later cancel.
        originalPoints = new List<Vector3>(points);

        if (tempPoint != null)
        {
            Destroy(tempPoint);
            tempPoint = null;
        }
        ClearPointObjects();
    }

    void LoadPointsFromObject()
    {
        // Field 1 becomes the plane height in metres, and field 2 is copied unchanged into Hplita.
        List<string> bny = selectedObject.transform.GetChild(0).gameObject.name.Split(';').ToList().Select(x => x.Trim()).ToList();
        planeHeight = float.Parse(bny[1]) / 1000;
        Hplita.text = float.Parse(bny[2]).ToString();

        // Pairs start at field 3; i < Count - 1 makes sure bny[i + 1] exists, so an unpaired last
        // field is skipped. With 9 fields, i = 3, 5, 7 gives three vertices.
        for (int i = 3; i < bny.Count - 1; i += 2)
        {
            float x = float.Parse(bny[i]) / 1000f + delta.x;
            float z = float.Parse(bny[i + 1]) / 1000 + delta.z;
            points.Add(new Vector3(x, planeHeight, z));
        }
    }

    void Update()
    {
        if (isEditing)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {

                CancelEditing();
                return;
            }

            if (Input.GetKeyDown(KeyCode.Return))
            {
                ApplyChanges();
                return;
            }

            if (selectionManager.isDeletionCompleted)
            {
                StartCoroutine(HandleDeletion());
            }

            UpdateHover();

            // Markers may be moved by other code; copying their positions back keeps the vertices
            // in step, and the i < points.Count check guards against a length mismatch.
            for (int i = 0; i < pointObjects.Count; i++)
            {
                if (pointObjects[i] != null && i < points.Count)
                {
                    points[i] = pointObjects[i].transform.position;
                }
            }
            UpdateLine();
        }

        // Clicks over UI elements are ignored.
        if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
        {
            float doubleClickTime = Time.time;
            // lastClickTime is not updated on a double-click, so a third click within 0.3 s of the
            // first also counts as one.
            if (doubleClickTime - lastClickTime < DoubleClickTime)
            {
                OnDoubleClick();
            }
            else
            {
                lastClickTime = doubleClickTime;
            }

        }
    }

    void OnDoubleClick()
    {
        if (isEditing)
        {
            if (hoveredSegment != -1)
            {
                InsertPointAtHover();
            }
        }
        else
        {
            // Editing starts only when exactly one object is selected and its name starts with the
            // StringTable prefix.
            if (selectionManager.ChoiseObject.Count == 1 && selectionManager.ChoiseObject[0].name.StartsWith(BarKeys.StringTable.pm()))
            {
                selectedObject = selectionManager.ChoiseObject[0];

                points.Clear();
                LoadPointsFromObject();
                CreatePointObjects();

                lineRenderer.enabled = true;
                originalPoints = new List<Vector3>(points);
                isEditing = true;
            }

            else
            {

                Debug.Log(BarKeys.StringTable.fzk());
            }

        }
    }
}
