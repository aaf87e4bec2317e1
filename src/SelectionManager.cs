/*
 * Drives click and box selection of scene objects, highlights the chosen ones and deletes them on
 * request. Update reads the mouse and keyboard each frame, picks which layer mask applies from the
 * editor's editing flag, and routes clicks and drags into SelectInRect, AddToSelection and
 * RemoveFromSelection. Each added object's original materials are cached before the highlight
 * overwrites them, so ApplyHighlightMain can restore them later. OnGUI draws the drag rectangle
 * from the same dragStart and dragEnd that Update fills. Delete starts a coroutine that destroys
 * the selection and then frees unused assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectionManager : MonoBehaviour
{
    public List<RectTransform> ignoreUIPanels;
    public GameObject userPanel;
    public LayerMask selectionLayersMainGeom;
    public LayerMask selectionLayersPlanePoints;
    public Material highlightMaterial;
    public PolylineEditor Editor;
    public Color selectionBoxColor = new Color(0f, 1f, 0f, 0.2f);
    public Color selectionBoxBorderColor = Color.green;
    public float selectionBoxBorderThickness = 2f;

    public Color highlightColor = new Color(1f, 0.5f, 0f, 0.3f);

    /// <summary>
    /// Set at the start of every Update, so it is stale only before the first frame runs.
    /// </summary>
    private LayerMask activeLayers;
    public List<GameObject> ChoiseObject = new List<GameObject>();
    private Camera mainCamera;
    private bool isDragging = false;
    private Vector2 dragStart;
    private Vector2 dragEnd;
    /// <summary>
    /// Holds the flattened sharedMaterials of every MeshRenderer under each selected root, in
    /// GetComponentsInChildren order; entries are only dropped by the destroy methods, not on
    /// deselect.
    /// </summary>
    private Dictionary<GameObject, Material[]> originalMaterials = new Dictionary<GameObject, Material[]>();
    public GameObject namePylon;
    private int blockingLayer;

    private void Awake()
    {
        mainCamera = Camera.main;

        // NameToLayer gives -1 when no layer has that name, which IsPointerOverBlockingLayer
        // treats as "nothing blocks".
        blockingLayer = LayerMask.NameToLayer(BarKeys.StringTable.fpy());
    }

    public void SelectInRect(Vector2 a, Vector2 b)
    {
        // A drag under 5 pixels in both directions counts as a click, so it adds nothing here.
        Rect c = GetScreenRect(a, b);
        if (c.width < 5 && c.height < 5)
        {
            return;
        }
        // Comparing in viewport space (0..1) keeps the test independent of screen resolution.
        Vector2 be = mainCamera.ScreenToViewportPoint(a);
        Vector2 d = mainCamera.ScreenToViewportPoint(b);

        float g = Mathf.Min(be.x, d.x);
        float h = Mathf.Max(be.x, d.x);
        float j = Mathf.Min(be.y, d.y);
        float n = Mathf.Max(be.y, d.y);

        MeshRenderer[] x;
        x = GameObject.FindObjectsByType<MeshRenderer>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (var y in x)
        {
            // Shifts the object's layer index into a bit and tests it against the active mask.
            if (((1 << y.gameObject.layer) & activeLayers.value) != 0)
            {
                // Only the bounds center is tested, so an object counts as inside when its center
                // is, however far its edges reach.
                Vector3 z = mainCamera.WorldToViewportPoint(y.bounds.center);
                // Negative z means the point is behind the camera, whose projected x and y would
                // otherwise land inside the box by mirroring.
                if (z.z < 0)
                {
                    continue;
                }

                if (z.x >= g && z.x <= h && z.y >= j && z.y <= n)
                {

                    GameObject @as = GetSelectionRoot(y.gameObject);
                    AddToSelection(@as);
                }
            }
        }
    }

    public void DestroySelectedObjects()
    {
        isDeletionCompleted = false;

        // Walks backwards so RemoveAt does not shift the entries still to be visited.
        for (int a = ChoiseObject.Count - 1; a >= 0; a--)
        {
            GameObject b = ChoiseObject[a];
            ChoiseObject.RemoveAt(a);
            Destroy(b);
        }

        originalMaterials.Clear();

        isDeletionCompleted = true;
    }

    private void OnGUI()
    {
        if (isDragging)
        {
            Rect area = GetScreenRect(dragStart, dragEnd);
            // Input.mousePosition has y up while GUI has y down; with Screen.height 1080, y 100
            // and height 200, the box top lands at 780.
            float flippedY = Screen.height - (area.y + area.height);
            Rect screenRect = new Rect(area.x, flippedY, area.width, area.height);
            DrawScreenRect(screenRect, selectionBoxColor);
            DrawScreenRectBorder(screenRect, selectionBoxBorderThickness, selectionBoxBorderColor);
        }
    }

    /// <summary>
    /// Draws four strips of thickness b along the top, bottom, left and right edges inside the
    /// rectangle.
    /// </summary>
    private void DrawScreenRectBorder(Rect a, float b, Color c)
    {
        DrawScreenRect(new Rect(a.xMin, a.yMin, a.width, b), c);
        DrawScreenRect(new Rect(a.xMin, a.yMax - b, a.width, b), c);
        DrawScreenRect(new Rect(a.xMin, a.yMin, b, a.height), c);
        DrawScreenRect(new Rect(a.xMax - b, a.yMin, b, a.height), c);
    }

    public void RemoveFromSelection(GameObject g)
    {
        if (ChoiseObject.Contains(g))
        {
            ChoiseObject.Remove(g);
            ApplyHighlightMain(g, false);
        }
    }

    private void Update()
    {

        // While the polyline editor is editing, only plane-point layers can be picked; otherwise
        // the main geometry layers.
        if (Editor.isEditing == true) { activeLayers = selectionLayersPlanePoints; }
        else { activeLayers = selectionLayersMainGeom; }

        // Returning here also skips the Delete and Escape keys while the pointer is over an
        // ignored panel or the blocking layer.
        if (IsPointerOverIgnoredUI()) { return; }
        if (IsPointerOverBlockingLayer()) { return; }

        if (Input.GetMouseButtonDown(0))
        {
            bool lcs = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            bool rcs = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            // A plain click clears the selection first; Shift or Control keeps it so the drag or
            // click can add or remove.
            if (!lcs && !rcs)
            {
                ClearSelection();
            }
            // Every press starts a drag, even with modifiers, so a Shift-click both raycasts below
            // and later runs SelectInRect on release.
            isDragging = true;
            dragStart = Input.mousePosition;
        }

        if (isDragging)
        {
            dragEnd = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0) && isDragging)
        {
            isDragging = false;
            SelectInRect(dragStart, dragEnd);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Despite its name this flag tests Shift, matching the add-on-click behaviour.
            bool ctrl = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            if (ctrl)
            {
                Ray r = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit t;
                if (Physics.Raycast(r, out t, 10000f, activeLayers))
                {
                    GameObject ds = GetSelectionRoot(t.collider.gameObject);
                    AddToSelection(ds);
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            // This flag tests Control, which removes the clicked object from the selection.
            bool alt = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            if (alt)
            {
                Ray ak = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit db;
                if (Physics.Raycast(ak, out db, 10000f, activeLayers))
                {
                    GameObject dds = GetSelectionRoot(db.collider.gameObject);
                    RemoveFromSelection(dds);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Delete))
        {
            StartCoroutine(ClearAndUnloadRoutine());
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClearSelection();
        }
    }
    private bool IsPointerOverIgnoredUI()
    {
        // A null camera makes RectangleContainsScreenPoint treat the panels as Screen Space
        // Overlay.
        Camera phj = null;

        foreach (var pn in ignoreUIPanels)
        {
            if (pn == null || !pn.gameObject.activeInHierarchy)
            {
                continue;
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(
                pn,
                Input.mousePosition,
                phj))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Climbs parents while they share the hit object's layer, so a click on a child selects the
    /// highest ancestor in one unbroken run of that layer.
    /// </summary>
    private GameObject GetSelectionRoot(GameObject dge)
    {
        if (dge == null) return null;
        Transform lk = dge.transform;
        int nj = dge.layer;
        while (lk.parent != null && lk.parent.gameObject.layer == nj)
        {
            lk = lk.parent;
        }
        return lk.gameObject;
    }

    private void DrawScreenRect(Rect phr, Color fde)
    {
        // A white texture tinted through GUI.color yields a solid box of any colour; the previous
        // colour is restored afterwards so later GUI calls are unaffected.
        GUIStyle phu = new GUIStyle();
        phu.normal.background = Texture2D.whiteTexture;

        Color feg = GUI.color;
        GUI.color = fde;
        GUI.Box(phr, GUIContent.none, phu);
        GUI.color = feg;
    }

    public void AddToSelection(GameObject b)
    {
        if (!ChoiseObject.Contains(b))
        {
            ChoiseObject.Add(b);
            // Caching must come before highlighting, or the cache would store the highlight
            // material instead of the originals.
            CacheMaterials(b);
            ApplyHighlightMain(b, true);
            // The name must be 12 to 39 characters long and its first 12 characters must match the
            // string from BarKeys.StringTable.pz() before it is shown on namePylon.
            if (b.name.Length < 40 && b.name.Length > 11 && b.name.Substring(0, 12) == BarKeys.StringTable.pz())
            {
                namePylon.GetComponent<TMPro.TextMeshProUGUI>().text = b.name;
            }
        }
    }

    public void DestroySelectedDeep()
    {
        isDeletionCompleted = false;

        for (int a = ChoiseObject.Count - 1; a >= 0; a--)
        {
            GameObject b = ChoiseObject[a];
            ChoiseObject.RemoveAt(a);

            // Meshes and materials under the object are destroyed along with it so they do not
            // stay in memory once the object is gone.
            MeshFilter[] mfj = b.GetComponentsInChildren<MeshFilter>();
            foreach (var mfk in mfj)
            {
                if (mfk.mesh != null)
                {
                    Destroy(mfk.mesh);
                }
            }

            MeshRenderer[] mrl = b.GetComponentsInChildren<MeshRenderer>();
            foreach (var mrm in mrl)
            {
                if (mrm.material != null)
                {
                    Destroy(mrm.material);
                }
            }

            Destroy(b);
        }
        originalMaterials.Clear();

        isDeletionCompleted = true;
    }

    public System.Collections.IEnumerator ClearAndUnloadRoutine()
    {
        DestroySelectedDeep();
        // Destroy takes effect at the end of the frame, so waiting one frame lets
        // UnloadUnusedAssets see the destroyed assets as unused.
        yield return null;
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void CacheMaterials(GameObject o)
    {
        // An object cached once keeps its first snapshot, even after it is deselected and selected
        // again.
        if (originalMaterials.ContainsKey(o))
        {
            return;
        }

        MeshRenderer[] mr = o.GetComponentsInChildren<MeshRenderer>();
        List<Material> mark = new List<Material>();
        foreach (var pi in mr)
        {
            mark.AddRange(pi.sharedMaterials);
        }
        originalMaterials[o] = mark.ToArray();
    }

    public void ClearSelection()
    {
        foreach (var m in ChoiseObject)
        {
            ApplyHighlightMain(m, false);
        }
        ChoiseObject.Clear();
    }

    private bool IsPointerOverBlockingLayer()
    {
        if (blockingLayer < 0)
        {
            return false;
        }
        if (!mainCamera)
        {
            return false;
        }
        Ray nn = mainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit k;
        int l = 1 << blockingLayer;
        // Any hit on the blocking layer within 99999 units blocks selection input for this frame.
        if (Physics.Raycast(nn, out k, 99999f, l))
        {
            return true;
        }
        return false;
    }

    public void ApplyHighlightMain(GameObject f, bool g)
    {
        MeshRenderer[] h = f.GetComponentsInChildren<MeshRenderer>();
        if (g)
        {
            if (highlightMaterial != null)
            {
                foreach (var i in h)
                {
                    // Every material slot of each renderer is replaced with the shared highlight
                    // material, keeping the slot count.
                    Material[] j = new Material[i.sharedMaterials.Length];
                    for (int k = 0; k < j.Length; k++)
                    {
                        j[k] = highlightMaterial;
                    }
                    i.sharedMaterials = j;
                }
            }
            else
            {
                foreach (var l in h)
                {
                    // Without a highlight material, each renderer's material instances are tinted
                    // instead; the restore branch later assigns the cached shared materials back.
                    foreach (var n in l.materials)
                    {
                        n.color = highlightColor;
                    }
                }
            }
        }
        else
        {
            if (originalMaterials.ContainsKey(f))
            {
                var o = originalMaterials[f];
                // p runs through the flat cache across all renderers; for example with renderers
                // of 2 and 3 slots, the second renderer reads cache entries 2 to 4, and slots past
                // the cache length stay null.
                int p = 0;
                foreach (var q in h)
                {
                    int r = q.sharedMaterials.Length;
                    Material[] s = new Material[r];
                    for (int t = 0; t < r; t++)
                    {
                        if (p < o.Length)
                        {
                            s[t] = o[p];
                        }
                        p++;
                    }
                    q.sharedMaterials = s;
                }

            }
        }
    }

    /// <summary>
    /// Orders the corners so width and height are never negative, whichever direction the drag
    /// went.
    /// </summary>
    private Rect GetScreenRect(Vector2 a, Vector2 b)
    {
        float c = Mathf.Min(a.x, b.x);
        float d = Mathf.Max(a.x, b.x);
        float e = Mathf.Min(a.y, b.y);
        float f = Mathf.Max(a.y, b.y);
        return new Rect(c, e, d - c, f - e);
    }

    /// <summary>
    /// Set false when a destroy method starts and true once it finishes.
    /// </summary>
    public bool isDeletionCompleted;
}
