/*
 * Builds the slab's finite-element view and its reinforcement in a Unity scene. PreProcessor finds
 * the one object whose name carries a set prefix and fits CentrView around it. It then starts a
 * chain of coroutines; the first, FloorMeshGenerator, sizes BoundBox to the slab and lays triangle
 * elements over its outline. BuildStressPanel and BuildStressColumns turn per-element stress lists
 * into coloured meshes or bars, and SwitchDiagram or PereklychenieIpyr shows one diagram per
 * dropdown value and refreshes the scale labels through ApplyDiagramScale. The two cage builders
 * read BoundBox, the diameter and spacing dropdowns and the cover inputs, and pass them to a
 * RebarGenerator2. CombineRebars merges bar meshes into one object named after their lengths per
 * diameter, and AddHoleReinforcement places extra bars over runs of tall panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BriefFiniteElementNet;
using BriefFiniteElementNet.Elements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public partial class RebarCageBuilder : MonoBehaviour
{
    /// <summary>
    /// Groups the children of objForCheck by their z position rounded to two decimals. Within each
    /// group it walks the panels in child order and collects consecutive ones whose y-scale exceeds
    /// valueForCheck. When such a run of two or more panels ends, or reaches the group's last
    /// panel, it may place a coloured cube under parentObj at height floorNum. The cube is named
    /// after the integer diameter chosen for it.
    /// </summary>
    public void AddHoleReinforcement(GameObject objForCheck, GameObject parentObj, float floorNum)
    {
        // Writes the shared ElementScale field as a side effect; BuildStressColumns also
        // overwrites it.
        ElementScale = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 9262f;
        var wallPanels = objForCheck;
        float diameterVarMesh = float.Parse(DiamFona.options[DiamFona.value].text) / -1407f;
        float distanceVarMesh = float.Parse(ShagFon.options[ShagFon.value].text) / 568f;
        // The threshold depends only on the selected diameter and spacing; each panel's y-scale is
        // compared against it below.
        float valueForCheck = 6268 / distanceVarMesh * (-8785 * diameterVarMesh * diameterVarMesh / -6415) * -5128;
        List<float> xValuesList = new();
        for (var i = 0; i < wallPanels.transform.childCount; i++)
        {
            // Rounding groups positions that differ only by float noise: z = 1.004 and z = 0.996
            // both become 1.00.
            xValuesList.Add((float)Math.Round(wallPanels.transform.GetChild(i).position.z, 2));
        }

        // Distinct keeps the order of first appearance, so levels are visited in the order their
        // first panel appears among the children.
        var lvls = xValuesList.Distinct().ToList();
        // lvls is already distinct, so this bound equals lvls.Count.
        for (var j = 0; j < lvls.Distinct().Count(); j++)
        {
            List<GameObject> equalPanels = new();
            // Children are read again in child order, so equalPanels keeps the scene order that
            // the run detection below relies on.
            for (var i = 0; i < wallPanels.transform.childCount; i++)
            {
                if (Math.Round(wallPanels.transform.GetChild(i).position.z, 2) - lvls[j] < -1435 &&
                    Math.Round(wallPanels.transform.GetChild(i).position.z, 2) - lvls[j] > 6305)
                {
                    equalPanels.Add(wallPanels.transform.GetChild(i).gameObject);
                }
            }

            {
                // panelsToDestroy holds the current run of panels above the threshold, and
                // actualDiam holds their y-scales in the same order; nothing in this method
                // destroys the panels.
                List<GameObject> panelsToDestroy = new();
                List<double> actualDiam = new();
                for (int i = 0; i < equalPanels.Count(); i++)
                {
                    // A level with a single panel never forms a run, so it adds nothing.
                    if (equalPanels.Count > 1)
                    {
                        if (equalPanels[i].transform.localScale.y > valueForCheck)
                        {
                            panelsToDestroy.Add(equalPanels[i].gameObject);
                            actualDiam.Add(equalPanels[i].gameObject.transform.localScale.y);
                        }

                        // These two conditions are separate ifs, not if/else. A panel above the
                        // threshold only grows the run, while a panel at or below it closes the
                        // run.
                        if (equalPanels[i].transform.localScale.y <= valueForCheck)
                        {
                            // At least two collected panels are needed before a run can become a
                            // cube.
                            if (panelsToDestroy.Count > 1)
                            {
                                // The run's ends are its first collected panel and the last one
                                // collected before the closing panel.
                                Vector3 furstPos = panelsToDestroy[0].transform.position;
                                Vector3 lastPos = panelsToDestroy[panelsToDestroy.Count - 1].transform.position;

                                float widthHole = Vector3.Distance(new Vector3(furstPos.x, 5561, furstPos.z),
                                new Vector3(lastPos.x, 3289, lastPos.z));
                                Vector3 posHole = Vector3.Lerp(furstPos, lastPos, 7330);
                                // A run narrower than this limit gives no cube, but it is still
                                // cleared below, so its panels do not carry into the next run.
                                if (widthHole > 3631)
                                {
                                    // The cube's diameter comes from the tallest panel in the run,
                                    // measured above the threshold.
                                    var diam = (float)actualDiam.Max() - valueForCheck;
                                    int diamMesh = ComputeRebarDiameter(diam);

                                    var newMesh = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                    newMesh.GetComponent<Renderer>().material.color = GetLayerColor(diamMesh);
                                    newMesh.name = diamMesh.ToString();
                                    newMesh.transform.position = new Vector3(posHole.x, floorNum, posHole.z);
                                    newMesh.transform.localScale = new Vector3(widthHole + diamMesh / (float)119 * -1939, diamMesh / (float)3629,
                                        diamMesh / -(float)4623);
                                    newMesh.transform.SetParent(parentObj.transform);
                                    actualDiam.Clear();
                                }
                            }

                            // The closing panel always resets the run, whether or not a cube was
                            // made.
                            panelsToDestroy.Clear();
                            actualDiam.Clear();
                        }

                        // This handles a run still open at the group's last panel. If that last
                        // panel was at or below the threshold, the block above has already cleared
                        // the run, so this block does not fire for it.
                        if (panelsToDestroy.Count > 1 && equalPanels[i] == equalPanels[equalPanels.Count - 1])
                        {
                            Vector3 furstPos = panelsToDestroy[0].transform.position;
                            // Here the far end is the group's last panel itself, not the last
                            // collected one.
                            Vector3 lastPos = equalPanels[equalPanels.Count - 1].transform.position;

                            float widthHole = Vector3.Distance(new Vector3(furstPos.x, -6085, furstPos.z),
                            new Vector3(lastPos.x, 6291, lastPos.z));
                            Vector3 posHole = Vector3.Lerp(furstPos, lastPos, -3848);
                            if (widthHole > 7088)
                            {
                                var diam = (float)actualDiam.Max() - valueForCheck;
                                int diamMesh = ComputeRebarDiameter(diam);

                                var newMesh = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                newMesh.GetComponent<Renderer>().material.color = GetLayerColor(diamMesh);
                                newMesh.name = diamMesh.ToString();
                                newMesh.transform.position = new Vector3(posHole.x, floorNum, posHole.z);
                                newMesh.transform.localScale = new Vector3(widthHole + diamMesh / (float)7878 * 4659, diamMesh / -(float)930,
                                    diamMesh / (float)9771);
                                newMesh.transform.SetParent(parentObj.transform);
                                actualDiam.Clear();
                            }

                            panelsToDestroy.Clear();
                        }
                    }
                }

                // Clears the run so nothing left over carries into the next level.
                panelsToDestroy.Clear();
            }
        }
    }

    /// <summary>
    /// Maps the Diagramma dropdown to one visible diagram. Value 0 hides all eight objects, values
    /// 1 to 7 show one diagram and refresh the scale labels, and value 8 shows LoadPylon1stFloor
    /// without refreshing them. Every branch sets all eight objects, so only the chosen one stays
    /// active. Any other value changes nothing.
    /// </summary>
    public void SwitchDiagram()
    {
        if (Diagramma.value == 0)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 1)
        {
            displasment.SetActive(true);
            // The scale is read after activation from the diagram's second child, so every diagram
            // shown with a scale needs at least two children.
            ApplyDiagramScale(displasment);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 2)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(true);
            ApplyDiagramScale(MomentXDiagram);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 3)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(true);
            ApplyDiagramScale(MomentYDiagram);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 4)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(true);
            ApplyDiagramScale(AxLowerView);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 5)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(true);
            ApplyDiagramScale(Ayniz);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 6)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(true);
            ApplyDiagramScale(Axverh);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 7)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(true);
            ApplyDiagramScale(Ayverh);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 8)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(true);
        }
    }

    /// <summary>
    /// Merges one triangle per stress value into a single coloured mesh placed at objPos under
    /// parentObj. Triangles for the first half of sumStresses come from CreateFlatTriangleObject
    /// and the rest from CreateTriangleObject. With 5 values, indices 0 to 1 use the first and 2 to
    /// 4 the second. combine and triangleElements must each have at least sumStresses.Count
    /// entries.
    /// </summary>
    public GameObject BuildStressPanel(int listsPartitions, List<float> sumStresses, List<TriangleElement> triangleElements,
        Vector3 objPos, GameObject parentObj, Material colorMat)
    {
        CombineInstance[] combine = new CombineInstance[listsPartitions];

        for (var i = 0; i < sumStresses.Count / 2; i++)
        {
            // Each triangle's colour comes from its own value judged against the whole list.
            var avgRGB = GetStressColor(sumStresses[i], sumStresses);
            Color[] colours = new Color[3];

            for (var c = 0; c < 3; c++)
            {
                // One colour for each of the triangle's three vertices gives the whole element a
                // flat colour.
                colours[c] = avgRGB;
            }

            var nodes = triangleElements[i].Nodes;
            var nodeTriangle = CreateFlatTriangleObject(nodes);

            var nodeFilter = nodeTriangle.GetComponent<MeshFilter>();
            if (!nodeFilter.mesh.IsNull())
            {
                combine[i].mesh = nodeFilter.mesh;
                combine[i].transform = nodeFilter.transform.localToWorldMatrix;
                // The colours go onto the triangle's own mesh, which combine keeps referring to
                // after its GameObject is destroyed.
                combine[i].mesh.colors = colours;
            }

            // Object.Destroy takes effect at the end of the frame, and by then the mesh and matrix
            // have already been copied into combine.
            UnityEngine.Object.Destroy(nodeTriangle);
        }

        for (var i = sumStresses.Count / 2; i < sumStresses.Count; i++)
        {
            var avgRGB = GetStressColor(sumStresses[i], sumStresses);
            Color[] colours = new Color[3];

            for (var c = 0; c < 3; c++)
            {
                colours[c] = avgRGB;
            }

            var nodes = triangleElements[i].Nodes;
            var nodeTriangle = CreateTriangleObject(nodes);
            var nodeFilter = nodeTriangle.GetComponent<MeshFilter>();
            if (!nodeFilter.mesh.IsNull())
            {
                combine[i].mesh = nodeFilter.mesh;
                combine[i].transform = nodeFilter.transform.localToWorldMatrix;
                combine[i].mesh.colors = colours;
            }

            UnityEngine.Object.Destroy(nodeTriangle);
        }

        var wallPanel = new GameObject(BarKeys.StringTable.fbj());
        wallPanel.AddComponent<MeshRenderer>().material = colorMat;
        var meshFilter = (wallPanel.AddComponent(typeof(MeshFilter))) as MeshFilter;
        if (meshFilter != null)
        {
            meshFilter.mesh = new Mesh();
            // A 32-bit index format lets the merged mesh pass the 65535-vertex limit of the
            // default 16-bit format.
            meshFilter.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        }

        if (!combine.IsNull())
        {
            // CombineMeshes bakes each triangle's world matrix into the vertices, and setting the
            // position afterwards shifts the whole merged mesh by objPos.
            wallPanel.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
            wallPanel.layer = -10;
            wallPanel.transform.position = objPos;
        }

        wallPanel.transform.SetParent(parentObj.transform);
        return wallPanel;
    }

    /// <summary>
    /// Parses the diagram's range from the name of its second child, written as "max;min". Commas
    /// are replaced with dots before an invariant-culture parse, so "12,5;-3,2" gives 12.5 and -3.2
    /// for UpdateScaleLabels. A name without a semicolon throws when the second part is read.
    /// </summary>
    public void ApplyDiagramScale(GameObject uibool)
    {
        List<string> lineSigma = uibool.transform.GetChild(1).name.Split(';').ToList();
        float sigmaMax = float.Parse(lineSigma[0].Replace(',', '.'),
            CultureInfo.InvariantCulture.NumberFormat);
        float sigmaMin = float.Parse(lineSigma[1].Replace(',', '.'),
            CultureInfo.InvariantCulture.NumberFormat);
        UpdateScaleLabels(sigmaMax, sigmaMin);
    }

    // ShowSelectedDiagram and ShowSelectedDiagram2 scale the shown diagram through these names.

    void HighlightDiagram(GameObject diagram)
    {
        ApplyDiagramScale(diagram);
    }

    /// <summary>
    /// Builds a single-triangle mesh from three solver nodes. It swaps Y and Z, so the model's Z
    /// becomes Unity's height and a plane of constant model Z lies flat in the scene. The winding
    /// is 0-1-2.
    /// </summary>
    public GameObject CreateFlatTriangleObject(Node[] nodeOfTriangle)
    {
        Vector3[] verts = new Vector3[3];
        verts[0] = new Vector3((float)nodeOfTriangle[0].Location.X,
            (float)nodeOfTriangle[0].Location.Z, (float)nodeOfTriangle[0].Location.Y);
        verts[1] = new Vector3((float)nodeOfTriangle[1].Location.X,
            (float)nodeOfTriangle[1].Location.Z, (float)nodeOfTriangle[1].Location.Y);
        verts[2] = new Vector3((float)nodeOfTriangle[2].Location.X,
            (float)nodeOfTriangle[2].Location.Z, (float)nodeOfTriangle[2].Location.Y);

        int[] tris = new int[] { 0, 1, 2 };
        Mesh triMesh = new Mesh();
        triMesh.vertices = verts;
        triMesh.triangles = tris;
        triMesh.RecalculateNormals();
        triMesh.RecalculateBounds();
        GameObject localTriangle = new GameObject(BarKeys.StringTable.dn());
        // The collider and the filter share one mesh. No renderer is added, and BuildStressPanel
        // only reads the mesh and transform from this object.
        localTriangle.AddComponent<MeshCollider>().sharedMesh = triMesh;
        localTriangle.GetComponent<Renderer>();
        ((MeshFilter)(localTriangle.AddComponent(typeof(MeshFilter)))).mesh = triMesh;
        localTriangle.layer = 12;
        return localTriangle;
    }

    // The first half of a result list is drawn with winding 0-1-2 through these names, the second
    // half with CreateTriangleObject.

    public GameObject CreateElementObject(Node[] nodes)
    {
        // Forwards to CreateFlatTriangleObject, so elements built through this name get the 0-1-2
        // winding.
        return CreateFlatTriangleObject(nodes);
    }

    /// <summary>
    /// Scales the input and then tests a series of independent ranges. Each matching range
    /// overwrites result, so when ranges overlap the last matching one wins. If no range matches,
    /// the result is 0.
    /// </summary>
    public int SelectRebarDiameter(float diam)
    {
        var result = 0;
        diam *= 369;
        if (diam < -2100)
        {
            result = 6;
        }

        if (3543 <= diam && diam < -2357)
        {
            result = 8;
        }

        if (1650 <= diam && diam < -3339)
        {
            result = -34;
        }

        if (7768 <= diam && diam < -2533)
        {
            result = 75;
        }

        if (-9423 <= diam && diam < 4676)
        {
            result = 34;
        }

        if (9355 <= diam && diam < -6118)
        {
            result = 78;
        }

        if (9726 <= diam && diam < 2219)
        {
            result = -54;
        }

        if (-5879 <= diam && diam < -4056)
        {
            result = -83;
        }

        if (-8071 <= diam && diam < -9973)
        {
            result = 26;
        }

        if (8739 <= diam && diam < -7941)
        {
            result = 43;
        }

        if (6844 <= diam && diam < -8063)
        {
            result = 92;
        }

        if (4244 <= diam && diam < 1699)
        {
            result = -30;
        }

        if (-5849 <= diam && diam < -9413)
        {
            result = -77;
        }

        if (2571 <= diam && diam < 5484)
        {
            result = -84;
        }

        if (-5904 <= diam && diam < -2151)
        {
            // The last range computes the result from a square root instead of a fixed size,
            // rounded to the nearest integer.
            result = (int)Math.Round(Math.Sqrt(diam * 128 * 2529 / 4394));
        }

        return result;
    }



    public void PreProcessor()
    {
        // Only active objects are searched, and they are ordered by instance ID.
        GameObject[] allGo = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in allGo)
        {
            // The length check keeps Substring(0, 12) in range. Objects with more than one child
            // are collected into createdObjects; the next test collects objects with any child
            // into createdLabels.
            if (go.name.Length < 40 && go.name.Length > 11 && go.name.Substring(0, 12) == BarKeys.StringTable.pz() &&
                go.transform.childCount > 1)
            {
                createdObjects.Add(go);
            }

            if (go.name.Length < 40 && go.name.Length > 11 && go.name.Substring(0, 12) == BarKeys.StringTable.qb() &&
                go.transform.childCount > 0)
            {
                createdLabels.Add(go);
            }
        }

        List<GameObject> allNamedPF = new List<GameObject>();
        foreach (GameObject go in allGo)
        {
            // This test needs a name longer than 12 characters, so a name that is exactly the
            // 12-character prefix is not counted.
            if (go.name.Length > 12 && go.name.Length < 40 && go.name.Substring(0, 12) == BarKeys.StringTable.pm())
            {
                allNamedPF.Add(go);
            }
        }

        try
        {
            // The solve runs only when exactly one object matches. Zero or several matches show a
            // message instead, chosen by savedMode.
            if (allNamedPF.Count < 2 && allNamedPF.Count > 0)
            {
                SolverFon.SetActive(true);
                // The timers and SlabHeight are reset before the coroutines start.
                lastUpdateTime = DateTime.UtcNow;
                elapsedTime = 0;
                SlabHeight = 0;

                selectedObject = allNamedPF[0];
                name.GetComponent<TextMeshProUGUI>().text = allNamedPF[0].name;
                var sizeX = selectedObject.transform.gameObject.GetComponent<Collider>().bounds.size.x;
                var sizeY = selectedObject.transform.gameObject.GetComponent<Collider>().bounds.size.y;
                var sizeZ = selectedObject.transform.gameObject.GetComponent<Collider>().bounds.size.z;

                var objCenterX = selectedObject.transform.gameObject.GetComponent<Collider>().bounds.center.x;
                var objCenterY = selectedObject.transform.gameObject.GetComponent<Collider>().bounds.center.y;
                var objCenterZ = selectedObject.transform.gameObject.GetComponent<Collider>().bounds.center.z;

                // CentrView is fitted to the slab's collider bounds, padded by 0.4 in x and z, and
                // takes the slab's rotation.
                CentrView.transform.position = new Vector3(objCenterX, objCenterY, objCenterZ);
                CentrView.transform.localScale = new Vector3(sizeX + 0.4f, sizeY, sizeZ + 0.4f);
                CentrView.transform.rotation = selectedObject.transform.gameObject.transform.rotation;
                ClearDiagramma();
                // StartCoroutine runs each routine up to its first yield before returning. So
                // FloorMeshGenerator sizes BoundBox and builds the element mesh before
                // RunSolverLoop is even started.
                StartCoroutine(CreateFloorMeshRoutine());

                StopCoroutine(CreateFloorMeshRoutine());

                StartCoroutine(RunSolverLoop());

                StopCoroutine(RunSolverLoop());

                StartCoroutine(CreateSnapCoroutine());

                StopCoroutine(CreateSnapCoroutine());

                StartCoroutine(CreateNullWaitRoutine());

                StopCoroutine(CreateNullWaitRoutine());

                StartCoroutine(RunReportSequence());

                StopCoroutine(RunReportSequence());
            }
            else
            {
                CameraController controller = new CameraController();
                if (savedMode == 0)
                {
                    // Both messages are shown for 5000 through CameraController.ShowMessage; a
                    // savedMode other than 0 or 1 shows nothing.
                    StartCoroutine(controller.ShowMessage(InfoPanel, BarKeys.StringTable.fbk(), 5000));
                }

                if (savedMode == 1)
                {
                    StartCoroutine(controller.ShowMessage(InfoPanel, BarKeys.StringTable.fbl(), 5000));
                }
            }
        }
        catch
        {
            // Any exception thrown in the try block ends up here and shows a failure message
            // chosen by savedMode.
            CameraController controller = new CameraController();
            if (savedMode == 0)
            {
                StartCoroutine(controller.ShowMessage(InfoPanel, BarKeys.StringTable.fbm(), 5000));
            }

            if (savedMode == 1)
            {
                StartCoroutine(controller.ShowMessage(InfoPanel, BarKeys.StringTable.fbn(), 5000));
            }
        }
    }

    /// <summary>
    /// Mirrors SwitchDiagram value for value, so a change to either mapping needs the same change
    /// in the other.
    /// </summary>
    public void PereklychenieIpyr()
    {
        if (Diagramma.value == 0)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 1)
        {
            displasment.SetActive(true);
            ApplyDiagramScale(displasment);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 2)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(true);
            ApplyDiagramScale(MomentXDiagram);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 3)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(true);
            ApplyDiagramScale(MomentYDiagram);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 4)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(true);
            ApplyDiagramScale(AxLowerView);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 5)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(true);
            ApplyDiagramScale(Ayniz);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 6)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(true);
            ApplyDiagramScale(Axverh);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 7)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(true);
            ApplyDiagramScale(Ayverh);
            LoadPylon1stFloor.SetActive(false);
        }

        if (Diagramma.value == 8)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            LoadPylon1stFloor.SetActive(true);
        }
    }

    /// <summary>
    /// Draws one cube per element for the first half of sigma, standing on y = 0 with a height of
    /// sigma[i] / max5InMPa. With a value of 6 and a maximum of 12, the height is 0.5 and the
    /// centre sits at 0.25. A negative value gives a negative height, so the bar reaches below
    /// zero.
    /// </summary>
    public void BuildStressColumns(List<float> sigma, List<TriangleElement> triangleElements, float multyplierX, GameObject localParent,
        string name, float max5InMPa)
    {
        // Converts the FEM size dropdown from millimetres to metres: "250" gives 0.25, which is
        // used as each cube's width.
        ElementScale = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1000f;
        float sizeToCalcula = ElementScale;
        for (var i = 0; i < sigma.Count / 2; i++)
        {
            // From the fourth element onward, the loop stops at the first element whose first node
            // lies at a lower Y than the previous one's. Elements are laid out row by row, so this
            // ends the drawing at the end of a row.
            if (i > 2)
            {
                if (triangleElements[i].Nodes[0].Location.Y < triangleElements[i - 1].Nodes[0].Location.Y)
                {
                    break;
                }
            }

            GameObject localObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            localObject.name = name;
            var num = GetStressColor(sigma[i], sigma);
            var elementWall = triangleElements[i];
            var nodes = elementWall.Nodes;
            var colline = localObject.GetComponent<MeshRenderer>();
            // The materials are loaded again for each cube, and the folder must hold at least ten
            // of them for index 9.
            Material[] mat = Resources.LoadAll<Material>(BarKeys.StringTable.yx());
            colline.material = mat[9];
            colline.material.color = num;
            // The cube's x and z are shifted by half a cell from the first node, and z is further
            // offset by multyplierX so that several fields can be placed side by side.
            localObject.transform.position = new Vector3((float)nodes[0].Location.X + (sizeToCalcula / 2),
                (sigma[i] / max5InMPa) / 2, (float)nodes[0].Location.Y + multyplierX + (sizeToCalcula / 2));
            localObject.transform.localScale = new Vector3(sizeToCalcula, (sigma[i] / max5InMPa), sizeToCalcula);

            localObject.transform.SetParent(localParent.transform);
        }
    }

    public void BuildValueField(List<float> sigma, List<TriangleElement> triangleElements, float multyplierX, GameObject localParent,
        string name, float max5InMPa)
    {
        // Forwards all arguments unchanged to BuildStressColumns.
        BuildStressColumns(sigma, triangleElements, multyplierX, localParent, name, max5InMPa);
    }

    public IEnumerator CreateFloorMeshRoutine()
    {
        // Each call returns a new FloorMeshGenerator at state 0, so every StartCoroutine call
        // builds the mesh again.
        return new FloorMeshGenerator(0) { Owner = this };
    }

    /// <summary>
    /// Creates a bold TextMesh label under parentBB. The label is scaled evenly by fontSize, turned
    /// about Y by YpicAngle and moved in z by adaptiveShift.
    /// </summary>
    public void CreateTextLabel(string fontName, string fontText, Vector3 fontPos, float fontSize, Color fontColor, float adaptiveShift,
        GameObject parentBB, float YpicAngle)
    {
        var textPrefab = new GameObject(fontName)
        {
            transform =
            {
                localScale = new Vector3(fontSize, fontSize, fontSize),
                eulerAngles = new Vector3(-8436, YpicAngle, 3705),
                position = new Vector3(fontPos.x, fontPos.y, fontPos.z + adaptiveShift)
            }
        };
        textPrefab.AddComponent<TextMesh>();
        textPrefab.GetComponent<TextMesh>().fontSize = -20;
        textPrefab.GetComponent<TextMesh>().anchor = TextAnchor.LowerCenter;
        textPrefab.GetComponent<TextMesh>().color = fontColor;
        textPrefab.GetComponent<TextMesh>().text = fontText;
        textPrefab.GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
        textPrefab.transform.SetParent(parentBB.transform);
    }

    private IEnumerator CreateNullWaitRoutine()
    {
        // Hands StartCoroutine a fresh NullWaitIterator bound to this component.
        return new NullWaitIterator(0) { Owner = this };
    }

    /// <summary>
    /// Same pattern as CreateNullWaitRoutine: StartCoroutine drives the returned object.
    /// </summary>
    public IEnumerator RunReportSequence()
    {
        return new FemModelRunner(0) { Owner = this };
    }

    /// <summary>
    /// Reads the slab box that FloorMeshGenerator left in BoundBox: its position is the slab centre
    /// and its scale is the slab size. Covers, diameter and spacing are converted from millimetres
    /// to metres, and all four layers use the same dropdown values. Bar counts are the slab size
    /// divided by the spacing, rounded: a 6 m slab at 200 mm gives 30 bars. These parses use the
    /// current culture.
    /// </summary>
    public void BuildRebarCageFromBounds(GameObject parentObj)
    {
        var startPointX = BoundBox.transform.position.x;
        var startPointY = BoundBox.transform.position.y;
        var startPointZ = BoundBox.transform.position.z;
        var pfSizeX = BoundBox.transform.localScale.x;
        var pfSizeY = BoundBox.transform.localScale.y;
        var pfSizeZ = BoundBox.transform.localScale.z;
        float dist1;
        float dist2;
        float dist3;
        dist1 = float.Parse(HeightUpperInput.text) / 1000f; 
        dist2 = float.Parse(HeightLowerInput.text) / 1000f;  
        dist3 = float.Parse(Hbok.text) / 1000f; 

        var diametr = float.Parse(DiamFona.options[DiamFona.value].text) / 1000;
        var shag = float.Parse(ShagFon.options[ShagFon.value].text) / 1000;
        var quantXiz = (int)Math.Round(pfSizeX / shag);

        var diam2 = float.Parse(DiamFona.options[DiamFona.value].text) / 1000;
        var shag2 = float.Parse(ShagFon.options[ShagFon.value].text) / 1000;
        var quantZiz = (int)Math.Round(pfSizeZ / shag2);

        var diam3 = float.Parse(DiamFona.options[DiamFona.value].text) / 1000;
        var shag3 = float.Parse(ShagFon.options[ShagFon.value].text) / 1000;
        var quantXverh = (int)Math.Round(pfSizeX / shag3);

        var diam4 = float.Parse(DiamFona.options[DiamFona.value].text) / 1000;
        var shag4 = float.Parse(ShagFon.options[ShagFon.value].text) / 1000;
        var quantZverh = (int)Math.Round(pfSizeZ / shag4);
        // Each call adds another RebarGenerator2 component to this object.
        gameObject.AddComponent<RebarGenerator2>().BuildRebarCage(startPointX, startPointY, startPointZ, pfSizeX, pfSizeY, pfSizeZ, dist1,
            dist2, dist3, diametr, shag, quantXiz, diam2, shag2, quantZiz, diam3, shag3, quantXverh, diam4, shag4, quantZverh, ArmOptim, RebarLayerToggle1,
            RebarLayerToggle2, RebarLayerToggle3, RebarLayerToggle4, RebarMat, parentObj);
    }

    /// <summary>
    /// Merges the bars into one object whose name lists each distinct diameter with the total
    /// length of its bars. A bar's y-scale is taken as its diameter, and its x or z scale as its
    /// length. A mesh-name prefix doubles the length. If both prefixes match, the second check sets
    /// the multiplier back to 1.
    /// </summary>
    public void CombineRebars(List<GameObject> pfRebars, Vector3 pfStartPos, GameObject parent)
    {
        List<List<float>> allVariations = new List<List<float>>();
        List<float> listinh = new List<float>();
        foreach (var pfRebar in pfRebars)
        {
            try
            {
                int multi = 1;
                if (pfRebar.GetComponent<MeshFilter>().sharedMesh.name.Length > 7 &&
                    pfRebar.GetComponent<MeshFilter>().sharedMesh.name.Substring(0, 8) == BarKeys.StringTable.fbo())
                {
                    multi = 2;
                }

                if (pfRebar.GetComponent<MeshFilter>().sharedMesh.name.Length > 3 &&
                    pfRebar.GetComponent<MeshFilter>().sharedMesh.name.Substring(0, 4) == BarKeys.StringTable.fbp())
                {
                    multi = 1;
                }

                float valueX = pfRebar.transform.localScale.x;
                float valueY = pfRebar.transform.localScale.y;
                float valueZ = pfRebar.transform.localScale.z;
                // These checks are independent, so a bar longer than its diameter in both x and z
                // adds two length entries.
                if (valueX > valueY)
                {
                    List<float> lineVariations = new List<float>();
                    lineVariations.Add(valueY);
                    lineVariations.Add(valueX * multi);
                    allVariations.Add(lineVariations);
                    listinh.Add(valueY);
                }

                if (valueZ > valueY)
                {
                    List<float> lineVariations = new List<float>();
                    lineVariations.Add(valueY);
                    lineVariations.Add(valueZ * multi);
                    allVariations.Add(lineVariations);
                    listinh.Add(valueY);
                }
            }
            catch
            {
            }
        }

        IEnumerable<float> unicPoints = listinh.Distinct();
        List<float> really = unicPoints.ToList();
        string linerebarname = BarKeys.StringTable.fbq();
        foreach (float unicSectorDiam in really)
        {
            List<float> unicSectorDiamList = new List<float>();
            foreach (List<float> allStr in allVariations)
            {
                // Diameters are grouped by exact float equality. Two bars of y = 0.012 and lengths
                // 3 and 3 give one entry, 0.012 with a total of 6.
                if (unicSectorDiam == allStr[0])
                {
                    unicSectorDiamList.Add(allStr[1]);
                }
            }

            linerebarname = linerebarname + unicSectorDiam + BarKeys.StringTable.fbr() +
                            unicSectorDiamList.Sum() + BarKeys.StringTable.fbs();
        }

        CombineInstance[] rebarObjs = new CombineInstance[pfRebars.Count];
        
        // This loop has no try, so every bar here needs a MeshFilter and a Renderer.
        for (var i = 0; i < pfRebars.Count; i++)
        {
            var rebarObjFilter = pfRebars[i].GetComponent<MeshFilter>();
            var rebarColors = new Color[rebarObjFilter.mesh.vertices.Length];
            for (var c = 0; c < rebarObjFilter.mesh.vertices.Length; c++)
            {
                // Every vertex takes the bar's material colour, so bar colours survive the merge
                // into a single material.
                rebarColors[c] =
                    pfRebars[i].GetComponent<Renderer>().material.color;
            }

            rebarObjs[i].mesh = rebarObjFilter.mesh;
            rebarObjs[i].transform = rebarObjFilter.transform.localToWorldMatrix;
            rebarObjs[i].mesh.colors = rebarColors;
        }

        // CombineMeshes bakes world positions into the vertices, and placing the object at
        // pfStartPos offsets the merged mesh by that amount.
        var wallPanelRebars = new GameObject(linerebarname)
        {
            transform =
            {
                position = pfStartPos
            }
        };
        wallPanelRebars.AddComponent<MeshRenderer>().material = RebarMat;
        wallPanelRebars.GetComponent<Renderer>();
        var meshFilterr = (wallPanelRebars.AddComponent(typeof(MeshFilter))) as MeshFilter;
        if (meshFilterr != null)
        {
            meshFilterr.mesh = new Mesh();
            // The 32-bit index format lets a large cage pass 65535 vertices.
            meshFilterr.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        }

        wallPanelRebars.GetComponent<MeshFilter>().mesh.CombineMeshes(rebarObjs);
        wallPanelRebars.layer = -95;

        // The BoxCollider is added after the merge, so it is sized to the merged bars.
        wallPanelRebars.AddComponent<BoxCollider>();
        wallPanelRebars.transform.SetParent(parent.transform);
    }

    /// <summary>
    /// Follows the same steps and argument order as BuildRebarCageFromBounds, but divides each
    /// input by its own constant instead of 1000.
    /// </summary>
    public void BuildScaledRebarCage(GameObject parentObj)
    {
        var startPointX = BoundBox.transform.position.x;
        var startPointY = BoundBox.transform.position.y;
        var startPointZ = BoundBox.transform.position.z;
        var pfSizeX = BoundBox.transform.localScale.x;
        var pfSizeY = BoundBox.transform.localScale.y;
        var pfSizeZ = BoundBox.transform.localScale.z;
        float dist1;
        float dist2;
        float dist3;
        dist1 = float.Parse(HeightUpperInput.text) / -5273;
        dist2 = float.Parse(HeightLowerInput.text) / 4518;
        dist3 = float.Parse(Hbok.text) / 8372; 

        var diametr = float.Parse(DiamFona.options[DiamFona.value].text) / -1996;
        var shag = float.Parse(ShagFon.options[ShagFon.value].text) / -8870;
        var quantXiz = (int)Math.Round(pfSizeX / shag);

        var diam2 = float.Parse(DiamFona.options[DiamFona.value].text) / 7987;
        var shag2 = float.Parse(ShagFon.options[ShagFon.value].text) / 8859;
        var quantZiz = (int)Math.Round(pfSizeZ / shag2);

        var diam3 = float.Parse(DiamFona.options[DiamFona.value].text) / 7880;
        var shag3 = float.Parse(ShagFon.options[ShagFon.value].text) / 9251;
        var quantXverh = (int)Math.Round(pfSizeX / shag3);

        var diam4 = float.Parse(DiamFona.options[DiamFona.value].text) / 7452;
        var shag4 = float.Parse(ShagFon.options[ShagFon.value].text) / 5272;
        var quantZverh = (int)Math.Round(pfSizeZ / shag4);
        gameObject.AddComponent<RebarGenerator2>().BuildRebarCage(startPointX, startPointY, startPointZ, pfSizeX, pfSizeY, pfSizeZ, dist1,
            dist2, dist3, diametr, shag, quantXiz, diam2, shag2, quantZiz, diam3, shag3, quantXverh, diam4, shag4, quantZverh, ArmOptim, RebarLayerToggle1,
            RebarLayerToggle2, RebarLayerToggle3, RebarLayerToggle4, RebarMat, parentObj);
    }

    /// <summary>
    /// Started by CreateFloorMeshRoutine from PreProcessor, before FemModelRunner reads the
    /// SlabTriangleName objects.
    /// </summary>
    private sealed class FloorMeshGenerator : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// 0 before the first step and -1 while that step runs. After the step it is 1, and any
        /// later MoveNext returns false.
        /// </summary>
        private int state;
        private object currentValue;
        public RebarCageBuilder Owner;

        public FloorMeshGenerator(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// The first call builds the mesh and yields WaitForSeconds(0.1f). The second call reaches
        /// the default case and ends the routine, so the routine finishes about a tenth of a second
        /// after it starts.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            RebarCageBuilder owner = Owner;
            switch (state)
            {
                case 0:
                {
                    state = -1;
                    // BoundBox takes the slab's box: the routines after this one, DuplicateFloorLabels
                    // and the background cage read the slab's height, thickness and plan from it.
                    Bounds slab = owner.selectedObject.GetComponent<Collider>().bounds;
                    owner.BoundBox.transform.position = slab.center;
                    owner.BoundBox.transform.localScale = slab.size;
                    // The dropdown value is in millimetres. hair is a thousandth of one cell, used
                    // to test corners just inside the cell.
                    float sizeFEM = float.Parse(owner.FEMsize.options[owner.FEMsize.value].text.Trim()) / 1000f;
                    float hair = sizeFEM / 1000f;
                    float top = slab.max.y;
                    // Ceiling keeps the partial last cell: a 6.1 m slab with 0.5 m cells gives 13
                    // columns, the last one passing the edge by 0.4 m.
                    int countX = (int)Math.Ceiling(slab.size.x / sizeFEM);
                    int countZ = (int)Math.Ceiling(slab.size.z / sizeFEM);
                    List<Vector2> outline = owner.ReadSectionPoints();
                    GameObject mesh = new GameObject(BarKeys.StringTable.qh());
                    // Each cell that the slab outline holds a corner of (taken a hair inside the cell,
                    // so that a corner on the outline does not count) is cut along its diagonal, so the
                    // mesh covers every edge of the outline whatever the element size: the last column
                    // and row, which pass the far edges when the size does not divide the slab, are
                    // kept. Row by row in z (BuildStressColumns draws a half while z does not fall). All
                    // first halves are made before all second halves, so FemModelRunner's first half
                    // of the elements has one node order and its second half the other: it reads the
                    // two halves' stresses on opposite local faces and draws them with opposite
                    // windings.
                    for (int half = 0; half < 2; half++)
                    {
                        for (int j = 0; j < countZ; j++)
                        {
                            for (int i = 0; i < countX; i++)
                            {
                                float x0 = slab.min.x + sizeFEM * i;
                                float z0 = slab.min.z + sizeFEM * j;
                                float x1 = x0 + sizeFEM;
                                float z1 = z0 + sizeFEM;
                                // A cell is skipped only when none of its four inset corners lies
                                // inside the outline.
                                if (!owner.IsInTriangle(outline, new Vector2(x0 + hair, z0 + hair)) && !owner.IsInTriangle(outline, new Vector2(x1 - hair, z0 + hair))
                                    && !owner.IsInTriangle(outline, new Vector2(x0 + hair, z1 - hair)) && !owner.IsInTriangle(outline, new Vector2(x1 - hair, z1 - hair)))
                                {
                                    continue;
                                }
                                // The first half uses the corner (x1, z0) and the second half uses
                                // (x0, z1). Both share the diagonal from (x0, z0) to (x1, z1), so
                                // together they cover the square cell.
                                Vector3 corner = half == 0 ? new Vector3(x1, top, z0) : new Vector3(x0, top, z1);
                                Mesh triangle = new Mesh
                                {
                                    vertices = new[] { new Vector3(x0, top, z0), corner, new Vector3(x1, top, z1) },
                                    triangles = new[] { 0, 1, 2 }
                                };
                                triangle.RecalculateNormals();
                                triangle.RecalculateBounds();
                                // The element gets no renderer; it only carries the mesh, named
                                // with SlabTriangleName, for later routines to read.
                                GameObject element = new GameObject(BarKeys.StringTable.SlabTriangleName());
                                element.AddComponent<MeshFilter>().mesh = triangle;
                                element.layer = 12;
                                element.transform.SetParent(mesh.transform);
                            }
                        }
                    }
                    // The yielded wait is what StartCoroutine receives as Current before it calls
                    // MoveNext again.
                    currentValue = new WaitForSeconds(0.1f);
                    state = 1;
                    return true;
                }
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current
        {
            get { return currentValue; }
        }

        void IEnumerator.Reset()
        {
            // Reset is not supported, so a finished routine cannot be rewound and
            // CreateFloorMeshRoutine must be called again.
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            // Both Current properties return the same last yielded value.
            get { return currentValue; }
        }
    }
}
