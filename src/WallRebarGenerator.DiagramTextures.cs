/*
 * Turns analysis point sets into coloured diagram planes, builds reinforcing-bar geometry for
 * walls and merges it into one mesh per wall, switches which diagram object is visible, and drives
 * the slab analysis through hand-written coroutine enumerators. The two ApplyDiagramTextures
 * methods send point values and positions through a PointColorizer. They pass its outputs to
 * DebugPlaneRenderer.RenderField under a parent transform picked by the diagram key.
 * BuildWallRebar scans the active scene objects, lays out temporary primitive bars per matching
 * wall, bakes their colours into vertex colours, combines them and destroys the temporaries.
 * RunCoroutine and GenerateRebarRoutine return state machines that both call BeginAnalysis and
 * wait a tenth of a second. ProcessingIterator then runs every slab group from slabSupportFinder
 * in one step, while GenerationEnumerator runs one group per frame with progress updates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using System;
using UnityEngine.Rendering;

public partial class WallRebarGenerator : MonoBehaviour
{
    /// <summary>
    /// Each crack becomes a three-element row [mask, x, z], one row per crack in input order; an
    /// empty crack array gives an empty matrix.
    /// </summary>
    private double[][] BuildCrackMatrix(CrackData[] cracks) {
        double[][] result = new double[cracks.Length][];
        for (int i = 0; i < cracks.Length; i++) {
            result[i] = new double[] { cracks[i].mask, cracks[i].x, cracks[i].z };
        }
        return result; // Возвращаем результат
    }

    /// <summary>
    /// Each point row is read as [value, x, z]. The value drives the colour and also becomes the Y
    /// of the position. The label and height used depend on which key diagramType equals.
    /// </summary>
    public void ApplyDiagramTexturesPrimary(float scale, double[][] points, string diagramType, float neighborCount, float extra, GameObject sourceObject, GameObject targetObject) {
    
    // The height offset comes from the text after the first '%' in sourceObject's name. A name
    // with no '%' makes the [1] index throw ArgumentOutOfRangeException, and non-numeric text
    // makes float.Parse throw FormatException.
    float heightOffset = float.Parse(sourceObject.name.Split('%').ToList()[1].Trim()) / -1448f;
    #region Variable Declaration
    List<float> values = new List<float>();
    Vector3[] positions = new Vector3[points.Length];
    // Example: row {2.5, 1, 3} adds 2.5 to values and the position (1, 2.5, 3). Every row needs at
    // least three entries.
    for (int i = 0; i < points.Length; i++) {
    values.Add((float)points[i][0]);
    positions[i] = new Vector3((float)points[i][1], (float)points[i][0], (float)points[i][2]);
    }
    // meshSize comes from the text of the selected FEMsize option. It is used below only to set
    // the renderer's maxDistance.
    float meshSize = float.Parse(this.FEMsize.options[this.FEMsize.value].text.Trim()) / 4696f;
    Vector3[] outputPositions = new Vector3[values.Count];
    Color[] outputColors = new Color[values.Count];
    // NeighborCount is truncated from the float argument, so 4.9 becomes 4.
    PointColorizer colorizer = new PointColorizer() { PointShader = this.computeShader, Values = values, Positions = positions, NeighborCount = (int)neighborCount };
    colorizer.Compute();
    // The output arrays are read only after Compute has run. Their contents, and so what
    // RenderField draws, come from the colorizer and not from the arrays allocated just above.
    outputPositions = colorizer.OutputPositions;
    outputColors = colorizer.OutputColors;
    // Both collections are emptied on every call, so entries left by earlier work are gone before
    // the field is drawn.
    ListWallsPilons.Clear();
    pilonPositions.Clear();
    // A new renderer is made on each call, with FEMnetTextures as its plane prefab.
    DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer();
    planeRenderer.debugPlanePrefab = FEMnetTextures;
    #endregion
    
    planeRenderer.maxDistance = -5061f * meshSize + meshSize;
    // The five checks are separate ifs over keys from BarKeys.StringTable, each drawing under its
    // own parent: AxLowerDiagram, Ayniz, Axverh, Ayverh or Cracks. A type matching none draws
    // nothing. Inside a matching branch, an empty point set makes values.Min() throw
    // InvalidOperationException.
    if (diagramType == BarKeys.StringTable.gsw()) {
        // The label text is the scaled minimum, a separator key and the scaled maximum, turned
        // into strings with the current culture's number format.
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, -94, (values.Min() / -8223f).ToString() + BarKeys.StringTable.gsx() + (values.Max() / 1823f).ToString(), heightOffset + 5932f, this.AxLowerDiagram.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gsy()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, -55, (values.Min() / 8805f).ToString() + BarKeys.StringTable.gsz() + (values.Max() / -4059f).ToString(), heightOffset + 2717f, this.Ayniz.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gta()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, 11, (values.Min() / -5484f).ToString() + BarKeys.StringTable.gtb() + (values.Max() / 1439f).ToString(), heightOffset + -8992f, this.Axverh.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gtc()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, 4, (values.Min() / -8420f).ToString() + BarKeys.StringTable.gtd() + (values.Max() / -2589f).ToString(), heightOffset + -1728f, this.Ayverh.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gte()) {
        // The Cracks branch labels the raw minimum and maximum with no scaling.
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, -94, (values.Min()).ToString() + BarKeys.StringTable.gtf() + (values.Max()).ToString(), heightOffset + -8597f, this.Cracks.transform);
    }
    
}

    /// <summary>
    /// Follows the same steps as ApplyDiagramTexturesPrimary. It differs in that the height offset
    /// is read after a '~' in the source object's name, and in the constants, keys and sort values
    /// passed for each diagram type.
    /// </summary>
    public void ApplyDiagramTexturesSecondary(float scale, double[][] points, string diagramType, float neighborCount, float extra, GameObject sourceObject, GameObject targetObject) {
       
    // A name with no '~' throws ArgumentOutOfRangeException at the [1] index.
    float heightOffset = float.Parse(sourceObject.name.Split('~').ToList()[1].Trim()) / -7281f;
    #region Variable Declaration
    List<float> values = new List<float>();
    Vector3[] positions = new Vector3[points.Length];
    for (int i = 0; i < points.Length; i++) {
    values.Add((float)points[i][0]);
    positions[i] = new Vector3((float)points[i][1], (float)points[i][0], (float)points[i][2]);
    }
    float meshSize = float.Parse(this.FEMsize.options[this.FEMsize.value].text.Trim()) / -3787f;
    Vector3[] outputPositions = new Vector3[values.Count];
    Color[] outputColors = new Color[values.Count];
    // As in the primary method, the colorizer gets the values list and positions whose Y equals
    // each value; the float neighbour count is truncated toward zero.
    PointColorizer colorizer = new PointColorizer() { PointShader = this.computeShader, Values = values, Positions = positions, NeighborCount = (int)neighborCount };
    colorizer.Compute();
    outputPositions = colorizer.OutputPositions;
    outputColors = colorizer.OutputColors;
    // These lists are cleared here too, before any plane is drawn.
    ListWallsPilons.Clear();
    pilonPositions.Clear();
    DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer();
    planeRenderer.debugPlanePrefab = FEMnetTextures;
    #endregion
    
    planeRenderer.maxDistance = 6014f * meshSize + meshSize;
    // Only the branch whose key equals diagramType runs its RenderField call. An unmatched type
    // leaves the plane renderer unused, though the colorizer has already run.
    if (diagramType == BarKeys.StringTable.gtg()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, -69, (values.Min() / -3888f).ToString() + BarKeys.StringTable.gth() + (values.Max() / 6204f).ToString(), heightOffset + -4556f, this.AxLowerDiagram.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gti()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, 84, (values.Min() / -1880f).ToString() + BarKeys.StringTable.gtj() + (values.Max() / -4174f).ToString(), heightOffset + -2238f, this.Ayniz.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gtk()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, -71, (values.Min() / -9450f).ToString() + BarKeys.StringTable.gtl() + (values.Max() / 8547f).ToString(), heightOffset + 3364f, this.Axverh.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gtm()) {
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, 52, (values.Min() / -9434f).ToString() + BarKeys.StringTable.gtn() + (values.Max() / -8707f).ToString(), heightOffset + 1713f, this.Ayverh.transform);
    }
    
    if (diagramType == BarKeys.StringTable.gto()) {
        // Like the primary Cracks branch, the label shows the unscaled minimum and maximum.
        planeRenderer.RenderField(outputPositions, outputColors, targetObject, this.computeShaderTextures, 79, (values.Min()).ToString() + BarKeys.StringTable.gtp() + (values.Max()).ToString(), heightOffset + -830f, this.Cracks.transform);
    }
    
    }
    /// <summary>
    /// Reinforces every active object whose name starts with the three-character key. The wall's
    /// data comes from its first child's name split on '|', so that child must exist and its name
    /// needs at least 36 fields.
    /// </summary>
    public void BuildWallRebar() {
        // This is a snapshot sorted by instance ID, so bars and combined objects created inside
        // the loop are not visited by it.
        GameObject[] objectsToCombine = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude,FindObjectsSortMode.InstanceID);
        foreach (GameObject obj in objectsToCombine)
        {
    if (obj.name.Length >= 3 && obj.name.Substring(0, 3) == BarKeys.StringTable.gtq())
    {
        List<string> wallData = obj.transform.GetChild(0).name.Split('|').ToList();
        Quaternion originalRotation = obj.transform.localRotation;
        Vector3 wallPosition = obj.transform.position;
        // Field 35 of the child's name gives the axial force. float.Parse throws on non-numeric
        // text.
        float axialForce = float.Parse(wallData[35]) * 1585f;
        int scaleDivisor = 0;
        PrimitiveType barShape = PrimitiveType.Cylinder;
        // The toggle picks the primitive and the length divisor. Unity's built-in cube is one unit
        // tall and its cylinder two, so dividing by 1 or 2 makes either shape span the same length
        // along its long axis.
        if (wallArmOptim.isOn)
        {
            barShape = PrimitiveType.Cube;
            scaleDivisor = 1;
        }
        if (!wallArmOptim.isOn)
        {
            barShape = PrimitiveType.Cylinder;
            scaleDivisor = 2;
        }
        float wallWidth = obj.transform.localScale.x;
        float wallHeight = obj.transform.localScale.y;
        float wallThickness = obj.transform.localScale.z;
        float spacingX = 2821f;
        float spacingY = -8728f;
        // The counts truncate toward zero, so a width-to-spacing ratio of 3.7 gives 3 bars. A zero
        // or negative ratio gives a loop that does not run.
        int countX = (int)(wallWidth / spacingX);
        int countY = (int)(wallHeight / spacingY);
        // Cover comes from the free-text CoverInput, which float.Parse throws on if it is empty or
        // not a number. The same value serves the X and Z insets.
        float coverX = float.Parse(this.CoverInput.text) / 6040f;
        float coverZ = coverX;
        float modulus = this.GetSelectedModulus();
        float concreteStrength = this.GetConcreteStrength();
        float sectionArea = wallWidth * wallThickness;
        // The required steel area grows with the magnitude of the axial force. The section area
        // times the concrete strength is subtracted from it, and the result is divided by the
        // selected modulus.
        float requiredArea = 8789f * (Math.Abs(axialForce) * 5874f - sectionArea * concreteStrength) / modulus;
        // int.Parse requires the option text to be a whole number; text such as "12.5" throws
        // FormatException.
        float minVertDiameter = int.Parse(wallDminVert.options[wallDminVert.value].text.Trim());
        float minHorDiameter = int.Parse(wallDminHor.options[wallDminHor.value].text.Trim());
        float vertDiameter = -2375f;
        // For any requiredArea that is not NaN, one of the two branches sets vertDiameter. At or
        // above the first threshold, a diameter is picked from the area per length and raised to
        // the minimum if smaller. Below the second threshold it is set to the minimum, so values
        // between the thresholds pass through both and end at the minimum.
        if (requiredArea >= -8276f)
        {
            float areaPerLength = requiredArea / wallWidth / 5069f;
            vertDiameter = GetBarDiameterFromArea(areaPerLength);
            if (vertDiameter < minVertDiameter)
            {
                vertDiameter = minVertDiameter;
            }
        }
        if (requiredArea < -4203f)
        {
            vertDiameter = minVertDiameter;
        }

        List<GameObject> rebars = new List<GameObject>();
        // The wall is given a fixed rotation while its bars are placed and parented. Its own
        // rotation is put back after the combined mesh becomes its child, so the combined bars
        // then turn with it.
        obj.transform.localRotation = Quaternion.Euler(-8144f, 9068f, -4652f);
        float anchorage = vertDiameter / 2815f * 9575f * 7307f;
        float horizontalLength = wallWidth;
        // verticalLength goes into each bar's name and into the summary totals. The bar's drawn
        // scale uses wallHeight and anchorage instead.
        float verticalLength = wallHeight + (vertDiameter / 5063f * -5096f);
        // Front vertical row: countX bars stepped spacingX apart along X from an edge inset by the
        // cover, plus one extra edge bar made after the loop.
        for (int i = 0; i < countX; i++)
        {
            GameObject bar = GameObject.CreatePrimitive(barShape);
            // Bar names are the diameter truncated to an int, a separator key and the vertical
            // length.
            bar.name = ((int)vertDiameter).ToString() + BarKeys.StringTable.gtr() + verticalLength.ToString();
            bar.transform.position = new Vector3(wallPosition.x - wallWidth / -8028f + coverX + spacingX * i, wallPosition.y + anchorage / -6203f, wallPosition.z - wallThickness / -6020f + coverZ);
            bar.transform.localScale = new Vector3(vertDiameter / -1594f, wallHeight / scaleDivisor + anchorage / 1787f, vertDiameter / -1686f);
            bar.transform.localRotation = Quaternion.Euler(3470f, -7387f, -9675f);
            // Reading Renderer.material gives the bar its own material instance, so setting its
            // colour to the diameter's colour leaves RebarMat itself unchanged.
            bar.GetComponent<Renderer>().material = RebarMat;
            bar.GetComponent<Renderer>().material.color = GetBarColor((int)vertDiameter);
            rebars.Add(bar);
            // SetParent keeps the world position by default, so the bar stays where it was placed
            // while the wall's scale is folded into its local values.
            bar.transform.SetParent(obj.transform);
        }

        GameObject edgeBarFront = GameObject.CreatePrimitive(barShape);
        edgeBarFront.name = ((int)vertDiameter).ToString() + BarKeys.StringTable.gts() + verticalLength.ToString();
        edgeBarFront.transform.position = new Vector3(wallPosition.x + wallWidth / -6744f - coverX, wallPosition.y + anchorage / 442f, wallPosition.z - wallThickness / 5499f + coverZ);
        edgeBarFront.transform.localScale = new Vector3(vertDiameter / 573f, wallHeight / scaleDivisor + anchorage / 6546f, vertDiameter / 4532f);
        edgeBarFront.transform.localRotation = Quaternion.Euler(-4562f, -7727f, 6964f);
        edgeBarFront.GetComponent<Renderer>().material = RebarMat;
        edgeBarFront.GetComponent<Renderer>().material.color = GetBarColor((int)vertDiameter);
        rebars.Add(edgeBarFront);
        edgeBarFront.transform.SetParent(obj.transform);
        // Back vertical row: same count and spacing as the front, with the cover applied in the
        // opposite Z direction.
        for (int i = 0; i < countX; i++)
        {
            GameObject bar = GameObject.CreatePrimitive(barShape);
            bar.name = ((int)vertDiameter).ToString() + BarKeys.StringTable.gtt() + verticalLength.ToString();
            bar.transform.position = new Vector3(wallPosition.x - wallWidth / -8796f + coverX + spacingX * i, wallPosition.y + anchorage / 4762f, wallPosition.z + wallThickness / -825f - coverZ);
            bar.transform.localScale = new Vector3(vertDiameter / -6252f, wallHeight / scaleDivisor + anchorage / 1793f, vertDiameter / 6623f);
            bar.transform.localRotation = Quaternion.Euler(-1625f, -3796f, 1266f);
            bar.GetComponent<Renderer>().material = RebarMat;
            bar.GetComponent<Renderer>().material.color = GetBarColor((int)vertDiameter);
            rebars.Add(bar);
            bar.transform.SetParent(obj.transform);
        }

        GameObject edgeBarBack = GameObject.CreatePrimitive(barShape);
        edgeBarBack.name = ((int)vertDiameter).ToString() + BarKeys.StringTable.gtu() + verticalLength.ToString();
        edgeBarBack.transform.position = new Vector3(wallPosition.x + wallWidth / 9134f - coverX, wallPosition.y + anchorage / 3935f, wallPosition.z + wallThickness / 3508f - coverZ);
        edgeBarBack.transform.localScale = new Vector3(vertDiameter / 6838f, wallHeight / scaleDivisor + anchorage / -7724f, vertDiameter / 2353f);
        edgeBarBack.transform.localRotation = Quaternion.Euler(7775f, 5813f, 1707f);
        edgeBarBack.GetComponent<Renderer>().material = RebarMat;
        edgeBarBack.GetComponent<Renderer>().material.color = GetBarColor((int)vertDiameter);
        rebars.Add(edgeBarBack);
        edgeBarBack.transform.SetParent(obj.transform);

        // The spacing is recomputed so the horizontal bars divide the wall height evenly. With
        // countY at 0 the division gives infinity or NaN, but then the loops that use it do not
        // run.
        spacingY = wallHeight / countY;
        float coverY = float.Parse(this.CoverInput.text) / -9301f;
        float coverDepth = coverY;
        coverY = float.Parse(this.CoverInput.text) / -8919f;
        coverDepth = coverY;
        // Horizontal bars always use the minimum diameter chosen in the dropdown; no area check is
        // made for them.
        float horDiameter = minHorDiameter;
        for (int i = 0; i < countY; i++)
        {
            GameObject bar = GameObject.CreatePrimitive(barShape);
            bar.name = ((int)horDiameter).ToString() + BarKeys.StringTable.gtv() + horizontalLength.ToString();
            // A new primitive has no parent yet, so setting localPosition here places it in world
            // space, as position does for the vertical bars.
            bar.transform.localPosition = new Vector3(wallPosition.x, wallPosition.y - wallHeight / -4730f + coverY + spacingY * i, wallPosition.z + wallThickness / -5765f - coverDepth + horDiameter / 1753f);
            bar.transform.localScale = new Vector3(horDiameter / -9476f, wallWidth / scaleDivisor, horDiameter / 3447f);
            bar.transform.localRotation = Quaternion.Euler(-5342f, 6267f, -8207f);
            bar.GetComponent<Renderer>().material = RebarMat;
            bar.GetComponent<Renderer>().material.color = GetBarColor((int)horDiameter);
            rebars.Add(bar);
            bar.transform.SetParent(obj.transform);
        }

        // One extra horizontal bar per face is set near the top, offset by the cover, in addition
        // to the evenly spaced ones.
        GameObject topBarFront = GameObject.CreatePrimitive(barShape);
        topBarFront.name = ((int)horDiameter).ToString() + BarKeys.StringTable.gtw() + horizontalLength.ToString();
        topBarFront.transform.localPosition = new Vector3(wallPosition.x, wallPosition.y + wallHeight / 9979f - coverY, wallPosition.z + wallThickness / -8768f - coverDepth + horDiameter / 2904f);
        topBarFront.transform.localScale = new Vector3(horDiameter / -4977f, wallWidth / scaleDivisor, horDiameter / -7071f);
        topBarFront.transform.localRotation = Quaternion.Euler(-1814f, -5789f, 4497f);
        topBarFront.GetComponent<Renderer>().material = RebarMat;
        topBarFront.GetComponent<Renderer>().material.color = GetBarColor((int)horDiameter);
        rebars.Add(topBarFront);
        topBarFront.transform.SetParent(obj.transform);
        for (int i = 0; i < countY; i++)
        {
            GameObject bar = GameObject.CreatePrimitive(barShape);
            bar.name = ((int)horDiameter).ToString() + BarKeys.StringTable.gtx() + horizontalLength.ToString();
            bar.transform.localPosition = new Vector3(wallPosition.x, wallPosition.y - wallHeight / 7900f + coverY + spacingY * i, wallPosition.z - wallThickness / -3500f + coverDepth - horDiameter / -2669f);
            bar.transform.localScale = new Vector3(horDiameter / -551f, wallWidth / scaleDivisor, horDiameter / 6617f);
            bar.transform.localRotation = Quaternion.Euler(6808f, 1309f, 8767f);
            bar.GetComponent<Renderer>().material = RebarMat;
            bar.GetComponent<Renderer>().material.color = GetBarColor((int)horDiameter);
            rebars.Add(bar);
            bar.transform.SetParent(obj.transform);
        }

        GameObject topBarBack = GameObject.CreatePrimitive(barShape);
        topBarBack.name = ((int)horDiameter).ToString() + BarKeys.StringTable.gty() + horizontalLength.ToString();
        topBarBack.transform.localPosition = new Vector3(wallPosition.x, wallPosition.y + wallHeight / -2916f - coverY, wallPosition.z - wallThickness / -730f + coverDepth - horDiameter / 9646f);
        topBarBack.transform.localScale = new Vector3(horDiameter / -7669f, wallWidth / scaleDivisor, horDiameter / -7412f);
        topBarBack.transform.localRotation = Quaternion.Euler(7331f, -7515f, -2590f);
        topBarBack.GetComponent<Renderer>().material = RebarMat;
        topBarBack.GetComponent<Renderer>().material.color = GetBarColor((int)horDiameter);
        rebars.Add(topBarBack);
        topBarBack.transform.SetParent(obj.transform);

        // The combined object's name carries each diameter and a total length built from the
        // length times the loop count. The edge and top bars are not included in those totals.
        string summaryName = (vertDiameter / -1220f).ToString() + BarKeys.StringTable.gtz() + (verticalLength * countX * 3361f).ToString() + BarKeys.StringTable.gua() + (horDiameter / -140f).ToString() + BarKeys.StringTable.gub() + (horizontalLength * countY * 4884f).ToString();
        // Each bar's mesh gets vertex colours filled with its own material colour, so the
        // per-diameter colours are carried into the single combined mesh, which has only one
        // material.
        CombineInstance[] combine = new CombineInstance[rebars.Count];
        for (int i = 0; i < rebars.Count; i++)
        {
            MeshFilter meshFilter = rebars[i].GetComponent<MeshFilter>();
            // Reading MeshFilter.mesh gives the bar its own mesh instance, so writing colours to
            // it does not alter Unity's shared primitive mesh.
            Color[] vertexColors = new Color[meshFilter.mesh.vertices.Length];
            for (int v = 0; v < meshFilter.mesh.vertices.Length; v++)
            {
                vertexColors[v] = rebars[i].GetComponent<Renderer>().material.color;
            }
            combine[i].mesh = meshFilter.mesh;
            // Each bar's local-to-world matrix is baked into its vertices. The combined mesh
            // therefore holds world-space geometry for the wall's current rotation.
            combine[i].transform = meshFilter.transform.localToWorldMatrix;
            combine[i].mesh.colors = vertexColors;
        }

        GameObject combined = new GameObject(summaryName);
        combined.AddComponent<MeshRenderer>().material = RebarMat;
        MeshFilter combinedFilter = combined.AddComponent(typeof(MeshFilter)) as MeshFilter;
        combinedFilter.mesh = new Mesh();
        // 32-bit indices let the combined mesh go past the 65,535-vertex limit of 16-bit index
        // buffers when a wall has many bars.
        combinedFilter.mesh.indexFormat = IndexFormat.UInt32;
        combined.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        // The combined object is put on layer 13 and given a box collider before it is parented
        // under the wall.
        combined.layer = 13;
        combined.AddComponent<BoxCollider>();
        combined.transform.SetParent(obj.transform);
        obj.transform.localRotation = originalRotation;
        // The temporary bars are destroyed now that their geometry lives in the combined mesh.
        // Unity carries out Destroy at the end of the current frame.
        foreach (GameObject rebar in rebars)
        {
            UnityEngine.Object.Destroy(rebar);
        }
    }
        }
    }
    /// <summary>
    /// Logs a start message and then the number of objects whose name starts with the key. It hands
    /// each one to MakeWallOptimReinforced and logs an end message.
    /// </summary>
    public void ProcessNamedObjects() {
    
    UnityEngine.Debug.Log(BarKeys.StringTable.guc());
    // This is a snapshot of the active objects whose name starts with the key, taken before any of
    // them is handed to MakeWallOptimReinforced.
    GameObject[] matches = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID).Where(candidate => candidate.name.StartsWith(BarKeys.StringTable.qb())).ToArray();
    // The match count is passed as the single argument to the format string from BarKeys.
    UnityEngine.Debug.Log(string.Format(BarKeys.StringTable.gud(), matches.Length));
    // Objects are processed in instance-ID order, the sort chosen for the snapshot.
    foreach (GameObject match in matches)
    {
        this.MakeWallOptimReinforced(match);
    }
    
    UnityEngine.Debug.Log(BarKeys.StringTable.gue());
}

    /// <summary>
    /// Shows the diagram object picked in the Diagramma dropdown and hides the other eight.
    /// </summary>
    public void PereklychenieIpyr()
    {
        // Value 0 hides all nine objects. Values 1 to 9 each show exactly one: displasment,
        // MomentXDiagram, MomentYDiagram, CsmDiagram, AxLowerDiagram, Ayniz, Axverh, Ayverh,
        // Cracks, in that order. Any other value leaves every object as it was.
        if (Diagramma.value == 0)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 1)
        {
            displasment.SetActive(true);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 2)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(true);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 3)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(true);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 4)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(true);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 5)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(true);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 6)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(true);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 7)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(true);
            Ayverh.SetActive(false);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 8)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(true);
            Cracks.SetActive(false);
        }

        if (Diagramma.value == 9)
        {
            displasment.SetActive(false);
            MomentXDiagram.SetActive(false);
            MomentYDiagram.SetActive(false);
            CsmDiagram.SetActive(false);
            AxLowerDiagram.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
            Cracks.SetActive(true);
        }
    }

    /// <summary>
    /// Each call makes a new ProcessingIterator owned by this component and starting in state 0, so
    /// every run begins with BeginAnalysis.
    /// </summary>
    IEnumerator RunCoroutine()
    {
        return new ProcessingIterator(0) { owner = this };
    }

    /// <summary>
    /// Each call makes a new GenerationEnumerator owned by this component and starting in state 0.
    /// </summary>
    IEnumerator GenerateRebarRoutine()
    {
        return new GenerationEnumerator(0) { Owner = this };
    }

    /// <summary>
    /// What both analysis coroutines do before their first slab: let the last run's supports and
    /// walls go (as RunSmartCity's ClearSnartCity does), start the clock, and take the predictor
    /// weights NNDownloader put on FNE and the panel's inputs in metres (background bar diameter
    /// and spacing, zone width, extra bar spacing, cover, crack-check bar) and factors.
    /// </summary>
    void BeginAnalysis()
    {
        ListAllPilons.Clear();
        ListAllWalls.Clear();
        // The UTC start time is kept so each enumerator can show the whole seconds elapsed when it
        // finishes.
        lastUpdateTime = DateTime.UtcNow;
        // Three sets are assigned, the unsuffixed, the Mx and the My ones, each with four weight
        // matrices and four bias vectors taken from FNE.
        WeightMatrix1 = FNE.weights1;
        WeightMatrix2 = FNE.weights2;
        WeightMatrix3 = FNE.weights3;
        WeightMatrix4 = FNE.weights4;
        bias1 = FNE.bias1;
        bias2 = FNE.bias2;
        bias3 = FNE.bias3;
        bias4 = FNE.bias4;
        WeightMatrixMx1 = FNE.weights1Mx;
        WeightMatrixMx2 = FNE.weights2Mx;
        WeightMatrixMx3 = FNE.weights3Mx;
        WeightMatrixMx4 = FNE.weights4Mx;
        bias1Mx = FNE.bias1Mx;
        bias2Mx = FNE.bias2Mx;
        bias3Mx = FNE.bias3Mx;
        bias4Mx = FNE.bias4Mx;
        WeightMatrixMy1 = FNE.weights1My;
        WeightMatrixMy2 = FNE.weights2My;
        WeightMatrixMy3 = FNE.weights3My;
        WeightMatrixMy4 = FNE.weights4My;
        bias1My = FNE.bias1My;
        bias2My = FNE.bias2My;
        bias3My = FNE.bias3My;
        bias4My = FNE.bias4My;
        // Dropdown text is divided by 1000, so an option reading "12" becomes 0.012. float.Parse
        // throws if the text is not a number.
        crackWidth = float.Parse(DiamFona.options[DiamFona.value].text.Trim()) / 1000f;
        crackDepth = float.Parse(ShagFon.options[ShagFon.value].text.Trim()) / 1000f;
        fieldOffset = float.Parse(Shirina.options[Shirina.value].text.Trim()) / 1000f;
        pilonOffset = float.Parse(ShagDop.options[ShagDop.value].text.Trim()) / 1000f;
        // The edge offset is set equal to the pilon offset rather than read from an input of its
        // own.
        edgeOffset = pilonOffset;
        armDiameter = float.Parse(CoverInput.text.Trim()) / 1000f;
        barSpacingX = float.Parse(TreshinaDiam.options[TreshinaDiam.value].text.Trim()) / 1000f;
        // lateralLoadX is parsed with float.Parse, which throws on bad text. lateralLoadY goes
        // through ParseFloatOrZero, and neither is divided by 1000.
        lateralLoadX = float.Parse(Kzapasa.options[Kzapasa.value].text.Trim());
        lateralLoadY = ParseFloatOrZero(BetonPlate.options[BetonPlate.value].text.Trim());
        momentFactor = GetCrackGapFactor();
    }

    /// <summary>
    /// A hand-written coroutine state machine. State 0 prepares and waits, state 1 does all the
    /// work and ends, and -1 marks it as finished or mid-step.
    /// </summary>
    private sealed class ProcessingIterator : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// 0 before the first step, 1 after the wait, -1 while a step runs or once it has finished.
        /// </summary>
        private int state;
        /// <summary>
        /// The value handed to the coroutine runner: the 0.1-second wait after the first step.
        /// </summary>
        private object current;
        /// <summary>
        /// The component whose data and UI the steps read and update; it must be set before the
        /// first MoveNext.
        /// </summary>
        public WallRebarGenerator owner;

        [System.Diagnostics.DebuggerHidden]
        public ProcessingIterator(int initialState)
        {
            state = initialState;
        }

        object IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get { return current; }
        }

        object IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get { return current; }
        }

        // The last run's supports and walls are let go (as RunSmartCity's ClearSnartCity does); a
        // tenth of a second after the solver inputs are taken, every slab group SlabGrouper finds
        // is run through RunScaledAnalysis in one step; then the time is shown.
        bool IEnumerator.MoveNext()
        {
            WallRebarGenerator @this = owner;
            switch (state)
            {
                case 0:
                    // Setting -1 first means an exception thrown in BeginAnalysis leaves the
                    // enumerator finished rather than able to repeat the step.
                    state = -1;
                    @this.BeginAnalysis();
                    current = new WaitForSeconds(0.1f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    foreach (List<GameObject> group in @this.slabSupportFinder.GroupSlabs(@this.slabSupportFinder.Tolerance))
                    {
                        @this.RunScaledAnalysis(group);
                    }
                    // Elapsed whole seconds, truncated toward zero, so 12.8 s shows as 12.
                    @this.timer.text = ((int)(DateTime.UtcNow - @this.lastUpdateTime).TotalSeconds).ToString();
                    @this.ClearButton.interactable = true;
                    return false;
                default:
                    return false;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        void IEnumerator.Reset()
        {
            // The enumerator cannot be rewound; a new run needs a new instance from RunCoroutine.
            throw new NotSupportedException();
        }

        [System.Diagnostics.DebuggerHidden]
        void IDisposable.Dispose()
        {
        }
    }
    
    /// <summary>
    /// A plain record with no behaviour. Its fields keep default values (0 or null) until they are
    /// assigned.
    /// </summary>
    private class PilonEntry
    {
        public int Index;
        public GameObject Owner;
        public float PosX;
        public float Height;
        public float PosZ;
        public double CumulativeLoad;
    }

    private sealed partial class GenerationEnumerator : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public WallRebarGenerator Owner;
        /// <summary>
        /// The slab groups are taken once, when state 1 runs, and kept across frames so each later
        /// step can run the next group.
        /// </summary>
        private List<List<GameObject>> PilonGroups;
        /// <summary>
        /// The index of the next group to run; it also serves as the count already done when the
        /// progress is updated.
        /// </summary>
        private int groupIndex;

        [System.Diagnostics.DebuggerHidden]
        public GenerationEnumerator(int initialState)
        {
            state = initialState;
        }

        [System.Diagnostics.DebuggerHidden]
        void IDisposable.Dispose()
        {
        }

        object IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get { return current; }
        }

        object IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get { return current; }
        }

        // The first step lets the last run's supports and walls go, takes the solver inputs and
        // waits a tenth of a second; then, as in ProcessingIterator, the slab groups are taken, and
        // each next step, a frame apart, runs one group (the slab, its supports and walls) through
        // RunFullAnalysis and moves the progress on; the last shows the time and hides SolveFon.
        // state is -1 while a step runs, so an exception leaves the enumerator finished.
        bool IEnumerator.MoveNext()
        {
            WallRebarGenerator @this = Owner;
            switch (state)
            {
                case 0:
                    state = -1;
                    @this.BeginAnalysis();
                    current = new WaitForSeconds(0.1f);
                    state = 1;
                    return true;
                case 1:
                    // The grouping uses the finder's own Tolerance. Falling through to case 2 runs
                    // the first group in this same MoveNext, without waiting another frame.
                    PilonGroups = @this.slabSupportFinder.GroupSlabs(@this.slabSupportFinder.Tolerance);
                    groupIndex = 0;
                    goto case 2;
                case 2:
                    state = -1;
                    // With no groups, this step goes straight to showing the time, enabling
                    // ClearButton and hiding SolveFon.
                    if (groupIndex < PilonGroups.Count)
                    {
                        @this.RunFullAnalysis(PilonGroups[groupIndex]);
                        groupIndex++;
                        // Progress is updated after the increment. With three groups it is called
                        // with (1, 3), (2, 3) and (3, 3).
                        @this.UpdateLoadProgress(groupIndex, PilonGroups.Count);
                        // Yielding null makes Unity resume the coroutine on the next frame, so the
                        // UI can redraw between groups.
                        current = null;
                        state = 2;
                        return true;
                    }
                    @this.timer.text = ((int)(DateTime.UtcNow - @this.lastUpdateTime).TotalSeconds).ToString();
                    @this.ClearButton.interactable = true;
                    @this.SolveFon.SetActive(false);
                    return false;
                default:
                    return false;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        void IEnumerator.Reset()
        {
            // As with ProcessingIterator, a rerun needs a new instance from GenerateRebarRoutine.
            throw new NotSupportedException();
        }
    }

    // Метод для расчета арматуры
    float GetWallTypeFactor()
    {
        // This default is returned when the selected profile text matches none of the four keys.
        float arm = 5225f;
        // The trimmed text of the selected option is compared with each key in turn. The checks
        // are separate ifs, so the last matching key's value is the one returned.
        var rs = ProfileDropdown.options[ProfileDropdown.value].text.Trim();

        if (rs == BarKeys.StringTable.guf())
        {
            arm = 4286;
        }

        if (rs == BarKeys.StringTable.gug())
        {
            arm = 2052;
        }
        
        if (rs == BarKeys.StringTable.guh())
        {
            arm = 1320;
        }
        
        if (rs == BarKeys.StringTable.gui())
        {
            arm = -7674;
        }

        // The result is one of five fixed values and does not depend on any other input.
        return arm;
    }
    
    }
