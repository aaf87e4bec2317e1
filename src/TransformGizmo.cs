/*
 * Moves the current selection along one world axis with an on-screen arrow gizmo. Whenever the
 * selection list is non-empty, Update builds the gizmo from a prefab plus a translucent cube proxy
 * sized to the selection's combined render bounds. It keeps the gizmo at the bottom centre of
 * those bounds, scaled by camera distance, and highlights whichever arrow the mouse ray hits.
 * Holding the left button on an arrow past holdThreshold starts a drag that slides only the proxy
 * along that axis, snapped to moveSnap. On release, the proxy's offset is added to every selected
 * object, and CommitMove rewrites the semicolon-separated data kept in child object names.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class TransformGizmo : MonoBehaviour
{
    /// <summary>
    /// Source of the selection; every frame reads its ChoiseObject list through SelectionObject.
    /// </summary>
    public SelectionManager selectionManager;

    /// <summary>
    /// Instantiated once per selection. It must contain children named "axisOXProjection",
    /// "axisOZProjection" and "axisOYProjection", used as the X, Y and Z arrows in that order.
    /// </summary>
    public GameObject axisPrefab;
    [Tooltip("Укажите слой для осей, чтобы игнорировать другие объекты.")]
    public LayerMask axesLayerMask;

    /// <summary>
    /// Grid step for the dragged proxy's position; zero or less turns snapping off.
    /// </summary>
    public float moveSnap = 0.01f;
    /// <summary>
    /// Seconds the left button must be held over an arrow before a drag begins.
    /// </summary>
    public float holdThreshold = 0.2f;
    [Tooltip("Прозрачность упрощённой модели (куба).")]
    public float simplifiedModelAlpha = 0.3f;

    /// <summary>
    /// Supplies the materials and the floor-building method used by CommitMove.
    /// </summary>
    public ModelManager Factory;

    /// <summary>
    /// Camera distance is clamped to [minScaleDistance, maxScaleDistance] before being multiplied
    /// by arrowSize, so arrows keep a near-constant screen size only inside that range.
    /// </summary>
    [Tooltip("Минимальная дистанция, на которой стрелки не уменьшаются.")]
    public float minScaleDistance = 1f;
    [Tooltip("Максимальная дистанция, на которой стрелки не увеличиваются.")]
    public float maxScaleDistance = 20f;
    [Tooltip("Базовый множитель размера стрелок (чем больше, тем крупнее оси).")]
    public float arrowSize = 0.1f;

    private Color defaultXColor = Color.red;
    private Color defaultYColor = Color.green;
    private Color defaultZColor = Color.blue;

    private Color highlightXColor = new Color(1f, 0.4f, 0.4f);
    private Color highlightYColor = new Color(0.4f, 1f, 0.4f);
    private Color highlightZColor = new Color(0.4f, 0.4f, 1f);

    /// <summary>
    /// Objects produced by CommitMove during one release; they become MoveHistory's new selection,
    /// and the list is cleared at the end of every HandleRaycast.
    /// </summary>
    private List<GameObject> Visual_Objects = new List<GameObject>();
    /// <summary>
    /// Original objects replaced by newly built ones in CommitMove; they are destroyed and the list
    /// cleared at the end of the same HandleRaycast call.
    /// </summary>
    private List<GameObject> Visual_Objects_del = new List<GameObject>();

    private GameObject gizmoRoot;
    private GameObject arrowX;
    private GameObject arrowY;
    private GameObject arrowZ;
    /// <summary>
    /// Cube proxy that is moved during a drag instead of the real objects; hidden except while
    /// dragging.
    /// </summary>
    private GameObject simplifiedModel;

    /// <summary>
    /// Receives the moved or rebuilt objects as its new selection after each drag.
    /// </summary>
    public SelectionManager MoveHistory;

    private bool isDragging;
    /// <summary>
    /// Seconds the button has been held, reset on press and release.
    /// </summary>
    private float holdTime;
    private bool isHoveringAxis;
    /// <summary>
    /// Arrow under the mouse, or the arrow locked for the drag in progress.
    /// </summary>
    private Transform activeAxis;
    /// <summary>
    /// Axis-plane hit point and proxy position captured when the drag starts; the offset is
    /// measured against them.
    /// </summary>
    private Vector3 dragStartPoint;
    private Vector3 modelStartPosition;
    private Camera selectionCamera;

    void Awake()
    {
        selectionCamera = Camera.main;
    }

    /// <summary>
    /// Projects the mouse onto the chosen axis by casting the mouse ray onto a plane that contains
    /// the axis line through the proxy and faces the camera as directly as possible. Moving the
    /// proxy along the axis leaves that plane unchanged, so successive calls during a drag stay
    /// consistent.
    /// </summary>
    private Vector3 GetAxisPoint(Transform axis)
    {
        if (axis == null || simplifiedModel == null)
            return Vector3.zero;
        Ray ray = selectionCamera.ScreenPointToRay(Input.mousePosition);
        // Any transform that is not the X or Y arrow is treated as Z.
        Vector3 axisDir = axis == arrowX.transform ? Vector3.right : axis == arrowY.transform ? Vector3.up : Vector3.forward;
        // Camera forward minus its component along the axis gives a normal perpendicular to the
        // axis. Example: axis X with forward (0.6, 0, 0.8) gives normal (0, 0, 0.8), a plane of
        // constant z.
        Vector3 planeNormal = selectionCamera.transform.forward - Vector3.Dot(selectionCamera.transform.forward, axisDir) * axisDir;
        // When the camera looks straight down the axis, the normal vanishes and no usable plane
        // exists, so the current proxy position is returned and the offset does not change.
        if (planeNormal.sqrMagnitude < 1e-6f)
            return simplifiedModel.transform.position;
        Plane plane = new Plane(planeNormal.normalized, simplifiedModel.transform.position);
        float enter;
        // A ray parallel to the plane or pointing away from it has no hit; the proxy position is
        // returned instead.
        if (!plane.Raycast(ray, out enter))
            return simplifiedModel.transform.position;
        return ray.GetPoint(enter);
    }

    /// <summary>
    /// Rounds each component to the nearest multiple of step. Example with step 0.01: x = 1.234
    /// gives Round(123.4) = 123, so 1.23.
    /// </summary>
    private Vector3 Snap(Vector3 value, float step)
    {
        if (step <= 0f)
            return value;
        float x = Mathf.Round(value.x / step) * step;
        float y = Mathf.Round(value.y / step) * step;
        float z = Mathf.Round(value.z / step) * step;
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Renderer.material returns a per-renderer copy, so recolouring affects only this arrow
    /// instance. The high render queue draws the arrows after the standard geometry queues.
    /// </summary>
    private void SetupArrowMaterial(GameObject arrow, Color col)
    {
        Renderer r = arrow.GetComponent<Renderer>();
        if (r == null) return;
        Material mat = r.material;
        mat.color = col;
        mat.SetInt("_ZWrite", 8);
        mat.SetInt("_ZTest", 0);
        mat.renderQueue = 4000;
    }

    /// <summary>
    /// Runs each frame while dragging. Only the component of the mouse offset along the active axis
    /// is applied to the proxy's start position.
    /// </summary>
    private void UpdateDragging()
    {
        if (activeAxis == null || simplifiedModel == null) return;
        Vector3 offset = GetAxisPoint(activeAxis) - dragStartPoint;
        Vector3 newPos = modelStartPosition;
        if (activeAxis == arrowX.transform)
            newPos.x = modelStartPosition.x + offset.x;
        else if (activeAxis == arrowY.transform)
            newPos.y = modelStartPosition.y + offset.y;
        else if (activeAxis == arrowZ.transform)
            newPos.z = modelStartPosition.z + offset.z;
        // Snap rounds all three components, so the two untouched coordinates of the start position
        // are snapped as well.
        newPos = Snap(newPos, moveSnap);
        simplifiedModel.transform.position = newPos;
    }

    /// <summary>
    /// Handles hover, press, hold and release in one pass each frame. At the end it flushes the
    /// per-release lists filled by CommitMove.
    /// </summary>
    private void HandleRaycast()
    {
        RaycastHit hit;
        if (Physics.Raycast(selectionCamera.ScreenPointToRay(Input.mousePosition), out hit, 99999f, axesLayerMask))
        {
            Transform hitT = hit.transform;
            // Hover state is updated only while not dragging, so the active axis stays locked for
            // the whole drag even if the mouse leaves the arrow.
            if (!isDragging)
            {
                // IsChildOf also catches colliders on sub-objects of an arrow.
                if (hitT == arrowX.transform || hitT.IsChildOf(arrowX.transform))
                {
                    isHoveringAxis = true;
                    activeAxis = arrowX.transform;
                    HighlightArrow(arrowX.transform);
                }
                else if (hitT == arrowY.transform || hitT.IsChildOf(arrowY.transform))
                {
                    isHoveringAxis = true;
                    activeAxis = arrowY.transform;
                    HighlightArrow(arrowY.transform);
                }
                else if (hitT == arrowZ.transform || hitT.IsChildOf(arrowZ.transform))
                {
                    isHoveringAxis = true;
                    activeAxis = arrowZ.transform;
                    HighlightArrow(arrowZ.transform);
                }
                else
                {
                    isHoveringAxis = false;
                    activeAxis = null;
                    ResetArrowHighlights();
                }
            }
        }
        else if (!isDragging)
        {
            isHoveringAxis = false;
            activeAxis = null;
            ResetArrowHighlights();
        }

        // Each new press restarts the hold timer, so time from an earlier press never counts.
        if (Input.GetMouseButtonDown(0))
            holdTime = 0f;

        if (Input.GetMouseButton(0))
        {
            holdTime += Time.deltaTime;
            // A drag starts once the press has lasted holdThreshold while over an arrow. At 60 fps
            // and 0.2 s, that takes about twelve frames.
            if (!isDragging && isHoveringAxis && holdTime >= holdThreshold)
            {
                isDragging = true;
                // Start point and proxy position are captured together so the first UpdateDragging
                // gives a zero offset.
                dragStartPoint = GetAxisPoint(activeAxis);
                simplifiedModel.SetActive(true);
                modelStartPosition = simplifiedModel.transform.position;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (isDragging)
            {
                isDragging = false;
                simplifiedModel.SetActive(false);
                // Delta is read from the proxy after hiding it; SetActive does not change its
                // position.
                Vector3 delta = simplifiedModel.transform.position - modelStartPosition;
                // Each object is moved before CommitMove, so branches that read the transform see
                // the new position.
                foreach (GameObject obj in SelectionObject)
                {
                    obj.transform.position += delta;
                    CommitMove(obj, modelStartPosition, delta);
                }
                // Selection is replaced with what CommitMove collected. Objects whose data failed
                // to parse are left out.
                MoveHistory.ClearSelection();
                foreach (GameObject obj in Visual_Objects)
                    MoveHistory.AddToSelection(obj);
            }
            holdTime = 0f;
            isHoveringAxis = false;
            activeAxis = null;
            ResetArrowHighlights();
        }

        // Objects queued during this release are destroyed only after the loop over the selection
        // has finished.
        foreach (GameObject obj in Visual_Objects_del)
            Destroy(obj);
        Visual_Objects_del.Clear();
        Visual_Objects.Clear();
    }

    /// <summary>
    /// An empty or all-null list yields zero-size bounds at the origin. Otherwise bounds start from
    /// the first valid object's first child renderer, or its position when it has none, and grow to
    /// enclose every renderer of every object.
    /// </summary>
    private Bounds GetCombinedBounds(List<GameObject> objects)
    {
        if (objects == null || objects.Count == 0)
            return new Bounds(Vector3.zero, Vector3.zero);
        List<GameObject> validObjects = objects.Where(obj => obj != null).ToList();
        if (validObjects.Count == 0)
            return new Bounds(Vector3.zero, Vector3.zero);
        Renderer renderer = validObjects[0].GetComponentInChildren<Renderer>();
        Bounds combined;
        if (renderer != null)
            combined = new Bounds(renderer.bounds.center, renderer.bounds.size);
        else
            combined = new Bounds(validObjects[0].transform.position, Vector3.zero);

        foreach (GameObject obj in validObjects)
        {
            if (obj == null) continue;
            var renderers = obj.GetComponentsInChildren<Renderer>();
            foreach (var rend in renderers)
                combined.Encapsulate(rend.bounds);
        }
        return combined;
    }

    /// <summary>
    /// Builds a new empty list on each access when no selection manager is set.
    /// </summary>
    private List<GameObject> SelectionObject => selectionManager != null ? selectionManager.ChoiseObject : new List<GameObject>();

    /// <summary>
    /// Order matters: the gizmo is placed and scaled, then hover and press are processed, then a
    /// drag started in this frame moves the proxy in the same frame.
    /// </summary>
    void Update()
    {
        // An empty selection tears the gizmo down every frame; repeated calls find nothing to
        // destroy.
        if (SelectionObject.Count == 0)
        {
            DestroyGizmo();
            return;
        }
        // If creation fails for lack of a prefab, gizmoRoot stays null and creation is retried,
        // with an error logged, on each later frame.
        if (gizmoRoot == null)
            CreateGizmo();

        UpdateGizmoPositionAndScale();
        HandleRaycast();
        if (isDragging)
            UpdateDragging();
    }

    private void CreateGizmo()
    {
        if (axisPrefab == null)
        {
            Debug.LogError("Axis prefab не назначен");
            return;
        }
        gizmoRoot = Instantiate(axisPrefab);
        gizmoRoot.name = "AxisGizmo";
        // The prefab child names are matched to axes exactly as listed here; renaming them in the
        // prefab breaks the lookup.
        Transform xT = gizmoRoot.transform.Find("axisOXProjection");
        Transform yT = gizmoRoot.transform.Find("axisOZProjection");
        Transform zT = gizmoRoot.transform.Find("axisOYProjection");
        if (xT == null || yT == null || zT == null)
        {
            Debug.LogError("Axis prefab должен содержать 'axisOXProjection', 'axisOZProjection' и 'axisOYProjection'");
            return;
        }
        arrowX = xT.gameObject;
        arrowY = yT.gameObject;
        arrowZ = zT.gameObject;

        SetupArrowMaterial(arrowX, defaultXColor);
        SetupArrowMaterial(arrowY, defaultYColor);
        SetupArrowMaterial(arrowZ, defaultZColor);

        Bounds bounds = GetCombinedBounds(SelectionObject);
        // Gizmo sits at the centre of the bounds in x and z but at their lowest y.
        Vector3 pos = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
        gizmoRoot.transform.position = pos;

        simplifiedModel = GameObject.CreatePrimitive(PrimitiveType.Cube);
        simplifiedModel.name = "SimplifiedModel";
        // Falls back to a second shader name when the first is not found.
        Shader shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");

        if (shader == null)
        {
            Debug.LogWarning("Shader 'Legacy Shaders/Transparent/Diffuse' не найден, используем стандартный 'Transparent/Diffuse'.");
            shader = Shader.Find("Transparent/Diffuse");
        }

        Material mat = new Material(shader);
        Color c = Color.green;
        // Alpha comes from simplifiedModelAlpha; the cube is always tinted green.
        c.a = simplifiedModelAlpha;
        mat.color = c;
        mat.SetInt("_ZWrite", 8);
        mat.SetInt("_ZTest", 0);
        mat.renderQueue = 5000;
        simplifiedModel.GetComponent<Renderer>().material = mat;
        // Centre and size of the combined bounds make the cube enclose the whole selection.
        simplifiedModel.transform.position = bounds.center;
        simplifiedModel.transform.localScale = bounds.size;
        // Hidden until a drag starts.
        simplifiedModel.SetActive(false);
    }

    /// <summary>
    /// Called every frame, so the gizmo follows the selection and the camera.
    /// </summary>
    private void UpdateGizmoPositionAndScale()
    {
        if (gizmoRoot == null) return;
        Bounds bounds = GetCombinedBounds(SelectionObject);
        Vector3 pos = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
        gizmoRoot.transform.position = pos;
        float distance = Vector3.Distance(selectionCamera.transform.position, pos);
        // Example with the defaults: distance 8 gives 0.8; distance 35 clamps to 20, giving 2;
        // distance 0.5 clamps to 1, giving 0.1.
        float scale = Mathf.Clamp(distance, minScaleDistance, maxScaleDistance) * arrowSize;
        gizmoRoot.transform.localScale = Vector3.one * scale;
        if (simplifiedModel != null && !isDragging)
        {
            // The proxy is refitted only while it is not being dragged. Refitting it
            // during a drag would overwrite the dragged position.
            simplifiedModel.transform.localScale = bounds.size;
            simplifiedModel.transform.position = bounds.center;
        }
    }

    /// <summary>
    /// Ignores a missing arrow or renderer, which lets the reset below run before the gizmo exists.
    /// </summary>
    private void SetColor(GameObject arrow, Color col)
    {
        if (arrow == null) return;
        Renderer r = arrow.GetComponent<Renderer>();
        if (r == null) return;
        r.material.color = col;
    }

    /// <summary>
    /// Also clears isDragging, so a drag ends if the selection empties mid-drag.
    /// </summary>
    private void DestroyGizmo()
    {
        if (gizmoRoot != null)
            Destroy(gizmoRoot);
        if (simplifiedModel != null)
            Destroy(simplifiedModel);
        gizmoRoot = null;
        arrowX = arrowY = arrowZ = null;
        simplifiedModel = null;
        isDragging = false;
    }

    /// <summary>
    /// Resets every arrow first, so at most one arrow shows its highlight colour.
    /// </summary>
    private void HighlightArrow(Transform arrowT)
    {
        ResetArrowHighlights();
        if (arrowT == arrowX.transform)
        {
            SetColor(arrowX, highlightXColor);
        }
        else if (arrowT == arrowY.transform)
        {
            SetColor(arrowY, highlightYColor);
        }
        else if (arrowT == arrowZ.transform)
        {
            SetColor(arrowZ, highlightZColor);
        }
    }

    private void ResetArrowHighlights()
    {
        SetColor(arrowX, defaultXColor);
        SetColor(arrowY, defaultYColor);
        SetColor(arrowZ, defaultZColor);
    }

    /// <summary>
    /// Chooses a branch by name prefix. Each branch gives the object or its replacement a fresh
    /// name of prefix, timestamp and random number, then rebuilds the semicolon-separated data
    /// stored in a child's name. Stored numbers are divided by 1000 when read and multiplied by
    /// 1000 when written back.
    /// </summary>
    public void CommitMove(GameObject selectedObject, Vector3 startPos, Vector3 delta)
    {
        if (selectedObject.name.StartsWith(BarKeys.StringTable.pz()))
        {
            // Renamed before the try, so the rename persists even if parsing fails. Random.Range
            // with int bounds excludes the maximum, giving 1 to 9998.
            selectedObject.name = BarKeys.StringTable.pz() + System.DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(1, 9999);
            // Any exception, such as a missing child, a short list or an unparsable number, is
            // swallowed. Changes already made stay, and the object is not added to Visual_Objects.
            try
            {
                // Fields are read from the second child's name after trimming spaces left by the
                // "; " separators.
                List<string> info = selectedObject.transform.GetChild(1).gameObject.name.Split(';').Select(s => s.Trim()).ToList();
                string OLDNAME = selectedObject.name;
                selectedObject.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = Factory.CombineMat;
                float wall_length = float.Parse(info[1]) / 1000f;
                float pux_width = float.Parse(info[2]) / 1000f;
                float pux_heigh = float.Parse(info[3]) / 1000f;
                float p1x = float.Parse(info[4]) / 1000f;
                float p1z = float.Parse(info[5]) / 1000f;
                float p2x = float.Parse(info[6]) / 1000f;
                float p2z = float.Parse(info[7]) / 1000f;
                float mat_id = float.Parse(info[8]);
                float pol_id = float.Parse(info[9]);
                float len_user = float.Parse(info[10]) / 1000f;
                float h_user = float.Parse(info[11]) / 1000f;
                float wigth_user = float.Parse(info[12]) / 1000f;
                float norm_z = float.Parse(info[13]);
                // Writes the new name, then the object's already-moved position as x, z, y rounded
                // in thousandths, then the remaining parsed fields scaled back.
                selectedObject.transform.GetChild(1).gameObject.name = OLDNAME + "; " + System.Math.Round(selectedObject.transform.position.x * 1000f).ToString().Trim()
                    + "; " + System.Math.Round(selectedObject.transform.position.z * 1000f).ToString().Trim() + "; " + System.Math.Round(selectedObject.transform.position.y * 1000f).ToString().Trim() + "; "
                    + (p1x * 1000f).ToString().Trim() + "; " + (p1z * 1000f).ToString().Trim() + "; " + (p2x * 1000f).ToString().Trim() + "; " + (p2z * 1000f).ToString().Trim() + "; " + mat_id.ToString().Trim() + "; " + pol_id.ToString().Trim()
                    + "; " + (len_user * 1000f).ToString().Trim() + "; " + (h_user * 1000f).ToString().Trim() + "; " + (wigth_user * 1000f).ToString().Trim() + "; " + norm_z.ToString().Trim();
                Visual_Objects.Add(selectedObject);
            }
            catch { }
        }

        // This branch builds a new floor object and queues the original for destruction instead of
        // editing it in place.
        if (selectedObject.name.StartsWith(BarKeys.StringTable.pm()))
        {
            string OLDNAME = BarKeys.StringTable.pm() + System.DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(1, 9999);
            try
            {
                Vector3 pos = delta;
                List<string> info_floor = selectedObject.transform.GetChild(0).gameObject.name.Split(';').Select(s => s.Trim()).ToList();
                // Height and every outline point are shifted by the drag delta before the floor is
                // rebuilt.
                float hu = float.Parse(info_floor[1]) / 1000f + pos.y;
                float tu = float.Parse(info_floor[2]) / 1000f;
                List<GameObject> points = new List<GameObject>();
                int index = 3;
                // Points are read as x,z pairs from index 3. Stopping at Count-1 skips an empty or
                // lone trailing entry. Example: "n; 100; 20; 0; 0; 1000; 0; " splits into 8
                // entries, giving pairs at 3 and 5.
                while (index < info_floor.Count - 1)
                {
                    float x = float.Parse(info_floor[index]) / 1000f + pos.x;
                    float z = float.Parse(info_floor[index + 1]) / 1000f + pos.z;
                    index += 2;
                    GameObject p = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    p.transform.position = new Vector3(x, hu, z);
                    // Destroy takes effect only at the end of the frame, so the sphere positions
                    // are still read below.
                    Destroy(p);
                    points.Add(p);
                }
                // Factory builds the floor from the point positions and thickness tu under the new
                // name.
                GameObject floor = Factory.CreateFloorPolygonFromObjects(points, tu, OLDNAME);
                // Empty child holding the floor's data in the same layout, with the new height and
                // points written in thousandths.
                GameObject Inval = new GameObject();
                string inval_name = OLDNAME + "; " + System.Math.Round(hu * 1000f) + "; " + System.Math.Round(tu * 1000f) + "; ";
                for (int i = 0; i < points.Count; i++)
                {
                    inval_name = inval_name + System.Math.Round(points[i].transform.position.x * 1000f).ToString().Trim() + "; " + System.Math.Round(points[i].transform.position.z * 1000f).ToString().Trim() + "; ";
                }
                Inval.name = inval_name;
                Inval.transform.parent = floor.transform;
                Visual_Objects.Add(floor);
                // Original is destroyed at the end of HandleRaycast, after the selection loop.
                Visual_Objects_del.Add(selectedObject);
            }
            catch { }
        }
        // Shifts the stored wall height and both endpoints by the delta. Field 3 and fields 8 to
        // 12 are copied back as their original text. Height and width are rounded, but endpoints
        // are not.
        if (selectedObject.name.StartsWith(BarKeys.StringTable.qb()))
        {
            string OLDNAME = BarKeys.StringTable.qb() + System.DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(1, 9999);
            try
            {
                selectedObject.name = OLDNAME;
                Vector3 pos = delta;
                List<string> info = selectedObject.transform.GetChild(0).gameObject.name.Split(';').Select(s => s.Trim()).ToList();
                selectedObject.GetComponent<MeshRenderer>().material = Factory.WallMat;
                float h_user = float.Parse(info[1]) / 1000f + pos.y;
                float w_user = float.Parse(info[2]) / 1000f;
                float w_emp = float.Parse(info[3]) / 1000f;
                float p1x = float.Parse(info[4]) / 1000f + pos.x;
                float p1z = float.Parse(info[5]) / 1000f + pos.z;
                float p2x = float.Parse(info[6]) / 1000f + pos.x;
                float p2z = float.Parse(info[7]) / 1000f + pos.z;
                // Requires at least 13 fields; fewer makes the indexing throw into the empty
                // catch, after the rename and material change have already happened.
                selectedObject.transform.GetChild(0).gameObject.name = OLDNAME + "; " + System.Math.Round(h_user * 1000f).ToString().Trim() + "; " + System.Math.Round(w_user * 1000f).ToString().Trim()
                    + "; " + info[3] + "; " + (p1x * 1000f).ToString().Trim() + "; " + (p1z * 1000f).ToString().Trim() + "; " + (p2x * 1000f).ToString().Trim() + "; " + (p2z * 1000f).ToString().Trim()
                    + "; " + info[8] + "; " + info[9] + "; " + info[10] + "; " + info[11] + "; " + info[12];
                Visual_Objects.Add(selectedObject);
            }
            catch { }
        }
        // Same rewrite as the branch above, but assigns WallArchMat instead of WallMat.
        if (selectedObject.name.StartsWith(BarKeys.StringTable.dzq()))
        {
            string OLDNAME = BarKeys.StringTable.dzq() + System.DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(1, 9999);
            try
            {
                selectedObject.name = OLDNAME;
                List<string> info = selectedObject.transform.GetChild(0).gameObject.name.Split(';').Select(s => s.Trim()).ToList();
                selectedObject.GetComponent<MeshRenderer>().material = Factory.WallArchMat;
                float h_user = float.Parse(info[1]) / 1000f + delta.y;
                float w_user = float.Parse(info[2]) / 1000f;
                float w_emp = float.Parse(info[3]) / 1000f;
                float p1x = float.Parse(info[4]) / 1000f + delta.x;
                float p1z = float.Parse(info[5]) / 1000f + delta.z;
                float p2x = float.Parse(info[6]) / 1000f + delta.x;
                float p2z = float.Parse(info[7]) / 1000f + delta.z;
                selectedObject.transform.GetChild(0).gameObject.name = OLDNAME + "; " + System.Math.Round(h_user * 1000f).ToString().Trim() + "; " + System.Math.Round(w_user * 1000f).ToString().Trim()
                    + "; " + info[3] + "; " + (p1x * 1000f).ToString().Trim() + "; " + (p1z * 1000f).ToString().Trim() + "; " + (p2x * 1000f).ToString().Trim() + "; " + (p2z * 1000f).ToString().Trim()
                    + "; " + info[8] + "; " + info[9] + "; " + info[10] + "; " + info[11] + "; " + info[12];
                Visual_Objects.Add(selectedObject);
            }
            catch { }
        }
    }
}
