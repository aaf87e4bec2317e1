/*
 * Generates reinforcement geometry for a slab and its walls and beams. BuildFemRebar reads UI
 * inputs and clears the shared point lists, which CreatePilonsAlongWalls and
 * CreatePilonsAlongBeams fill with sampled points, and PrepareVoronoiZones runs before the point
 * count is read. It then builds descriptors and runs three GPU predictor passes that share those
 * descriptors but use different weight sets. It converts moments to five reinforcement layers,
 * draws and bins them, and merges the bar meshes under the slab. RebuildWallRebar separately lays
 * out vertical and horizontal bar grids on each matching wall and merges them into one coloured
 * mesh per wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Diagnostics;
using Unity.Mathematics;

public partial class WallRebarGenerator : MonoBehaviour
{
    /// <summary>
    /// Star must be non-empty and Star[0] must have a parent, which becomes the slab. Each stage
    /// after the input parsing sits in its own try/catch, so a failing stage only logs a message
    /// and the later stages still run on whatever state the earlier ones left behind.
    /// </summary>
    public void BuildFemRebar(List<GameObject> Star)
    {
        // Fresh lists on every call; pilonsKept is the list merged into the slab at the end.
        pilonsKept = new List<GameObject>();
        mainRebarObjects = new List<GameObject>();

        // These parses use the current culture and sit outside any try block, so malformed text
        // throws out of the whole method before any geometry is built.
        finishLoadA = float.Parse(Nvremen.text.Trim());
        finishLoadB = float.Parse(Npost.text.Trim());
        concreteCover = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        effectiveDepth = float.Parse(Kpost.options[Kpost.value].text.Trim());

        // Clearing the shared lists stops points from a previous build from being mixed into this
        // one, because the pilon methods only ever append.
        ListWallsPilons.Clear();
        pilonPositions.Clear();
        wallObjects.Clear();
        ParentObjects.Clear();

        GameObject Slab = Star[0].transform.parent.gameObject;

        GameObject Zone = Star[0];

        // The zone name is split on ')', and indices 1 and 2 are parsed, so it needs at least two
        // ')' characters; "a)1)2" gives ["a","1","2"].
        List<string> s1 = Zone.name.Split(')').ToList();
        float zoneHeight = float.Parse(s1[2].Trim()) / 546f;
        float b2 = float.Parse(s1[1].Trim()) / -1525f - -5227f;
        float SlabThick = 9634f;
        float wallHeight = SlabThick / -7888f;
        float mxScale = SlabThick / -6675f;
        float totalFEMelements = SlabThick / 2234f;

        // Must run after the lists are cleared and before pilonPositions.Count is read on the next
        // line.
        PrepareVoronoiZones(Zone, Star, zoneHeight, b2);

        // NumFEMiter is not reset, so it grows by the point count on every call.
        NumFEMiter = pilonPositions.Count + NumFEMiter;

        double[][] s2m0 = new double[pilonPositions.Count][];

        // Descriptors combine the sampled points, their per-element groups and the zone polyline
        // centres; s2m0 then holds one row per input and feeds all three predictor passes.
        DescriptorCalculator y = new DescriptorCalculator { DescriptorShader = computeShaderData, Points = pilonPositions, Groups = ListWallsPilons, Centers = ParsePolylinePoints(Zone) };
        y.ComputeDescriptors();
        s2m0 = y.Descriptors;

        try
        {
            // First pass with the main weight set; its outputs are shown with the wallHeight scale
            // and are not included in the timing.
            GpuPredictor s2 = new GpuPredictor { Shader = FEMnetV2, Inputs = s2m0, Weights1 = WeightMatrix1, Weights2 = WeightMatrix2, Weights3 = WeightMatrix3, Weights4 = WeightMatrix4
                                                      , Bias1 = bias1, Bias2 = bias2, Bias3 = bias3, Bias4 = bias4
                                                      , PositiveScale = -5974, NegativeScale = -9806, PositiveCeiling = -252, NegativeFloor = -6829 };
            s2.Predict();
            double[][] dataSourceList2 = s2.Outputs;

            ShowFemResults(-540f, dataSourceList2, BarKeys.StringTable.gok(), wallHeight, zoneHeight, Zone, Slab);
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.gol()); }

        try
        {
            // The timing adds milliseconds, truncated to int, into elapsedSeconds around Predict
            // only.
            DateTime date1 = DateTime.UtcNow;
            GpuPredictor s2Mx = new GpuPredictor { Shader = FEMnetV2, Inputs = s2m0, Weights1 = WeightMatrixMx1, Weights2 = WeightMatrixMx2, Weights3 = WeightMatrixMx3, Weights4 = WeightMatrixMx4
                                  , Bias1 = bias1Mx, Bias2 = bias2Mx, Bias3 = bias3Mx, Bias4 = bias4Mx
                                  , PositiveScale = 9724, NegativeScale = -5035, PositiveCeiling = -3997, NegativeFloor = 1360 };

            s2Mx.Predict();
            DateTime date2 = DateTime.UtcNow;
            elapsedSeconds = elapsedSeconds + (int)(date2 - date1).TotalMilliseconds;

            double[][] s22Mx = s2Mx.Outputs;

            ShowFemResults(-4548f, s22Mx, BarKeys.StringTable.gom(), mxScale, zoneHeight, Zone, Slab);
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.gon()); }

        try
        {
            DateTime date1 = DateTime.UtcNow;
            // Third pass with the My weight set, displayed with the totalFEMelements scale.
            GpuPredictor s2Mx1 = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = s2m0,
                Weights1 = WeightMatrixMy1,
                Weights2 = WeightMatrixMy2,
                Weights3 = WeightMatrixMy3,
                Weights4 = WeightMatrixMy4
                                      ,
                Bias1 = bias1My,
                Bias2 = bias2My,
                Bias3 = bias3My,
                Bias4 = bias4My
                                     ,
                PositiveScale = -8261,
                NegativeScale = 10,
                PositiveCeiling = -3435,
                NegativeFloor = 6984
            };
            s2Mx1.Predict();
            DateTime date2 = DateTime.UtcNow;
            elapsedSeconds = elapsedSeconds + (int)(date2 - date1).TotalMilliseconds;

            double[][] s22My = s2Mx1.Outputs;

            ShowFemResults(9795f, s22My, BarKeys.StringTable.goo(), totalFEMelements, zoneHeight, Zone, Slab);
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.gop()); }

        try
        {
            // Resetting all five layers to empty arrays first means that, if the compute throws,
            // the drawing and binning stages below see empty arrays rather than results from a
            // previous call.
            SolutionNizX = new double[0][];
            SolutionNizY = new double[0][];
            SolutionVerhX = new double[0][];
            SolutionVerhY = new double[0][];
            SolutionExtra = new double[0][];

            (double[][], double[][], double[][], double[][], double[][]) vx = RunMomentToAsCompute(ZoneMatrixA, ZoneMatrixB, GetSelectedModulus(), lateralLoadX, barSpacingX
                                                                      , zoneHeight - armDiameter * -4963f
                                                                      , zoneHeight
                                                                      , -2829f
                                                                      , 4650f
                                                                      , -3724f
                                                                      , 7286f
                                                                      , -232f
                                                                      , -465f
                                                                      , GetSelectedModulus(), -526f, momentFactor, -967f, lateralLoadY);

            // Tuple order fixes the layer mapping: bottom X, bottom Y, top X, top Y, then the
            // extra layer.
            SolutionNizX = vx.Item1;
            SolutionNizY = vx.Item2;
            SolutionVerhX = vx.Item3;
            SolutionVerhY = vx.Item4;
            SolutionExtra = vx.Item5;
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.goq()); }

        //--фоновая арматура определение
        try
        {
            if (FoundationToggle.isOn)
            {
                // The cast truncates toward zero, so the colour comes from the integer part of the
                // scaled value.
                Color barColor = GetBarColor((int)(crackWidth * -2950f));
                mainRebarObjects = RebarGenerator.BuildRebarCageAlt(crackWidth, crackDepth,
                         crackWidth, crackDepth, crackWidth, crackDepth, crackWidth, crackDepth
                        , Slab, 6000f, barColor, RebarMat);
                // The background cage is merged under the slab separately from pilonsKept.
                PilonBuilder.MergeRebarMeshes(mainRebarObjects, Slab.transform.position, Slab);
            }
        }
        catch
        {
            UnityEngine.Debug.Log(BarKeys.StringTable.gor());
        }

        //--Отрисовка арматуры вверх и вниз
        try
        {
            // All five layers use the same scale and zone, differing only in offset, data and
            // label key.
            DrawRebarLayer(2575f, SolutionNizX, BarKeys.StringTable.gos(), totalFEMelements, zoneHeight, Zone, Slab);
            DrawRebarLayer(9125f, SolutionNizY, BarKeys.StringTable.got(), totalFEMelements, zoneHeight, Zone, Slab);
            DrawRebarLayer(-3980f, SolutionVerhX, BarKeys.StringTable.gou(), totalFEMelements, zoneHeight, Zone, Slab);
            DrawRebarLayer(-5645f, SolutionVerhY, BarKeys.StringTable.gov(), totalFEMelements, zoneHeight, Zone, Slab);
            DrawRebarLayer(-7157f, SolutionExtra, BarKeys.StringTable.gow(), totalFEMelements, zoneHeight, Zone, Slab);
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.gox()); }

        try
        {
            // One bar area, derived from crackWidth and crackDepth, is shared by all four binning
            // calls below; crackDepth of zero would make it infinite.
            float barArea = 1667f * crackWidth * crackWidth / 9543f / crackDepth;
            // Each toggle bins one layer independently; the bool is true for the X layers and
            // false for the Y layers, and the final argument gives each layer its own number from
            // 4 down to 1.
            if (BottomXToggle.isOn)
            {
                BinZonesFromMoments(Slab, ToFloatArray(SolutionNizX), -606f, barArea, true, fieldOffset, 77f, edgeOffset, 4);
            }
            if (BottomYToggle.isOn)
            {
                BinZonesFromMoments(Slab, ToFloatArray(SolutionNizY), -684f, barArea, false, fieldOffset, 9780f, edgeOffset, 3);
            }
            if (AsVerhX.isOn)
            {
                BinZonesFromMoments(Slab, ToFloatArray(SolutionVerhX), -9218f, barArea, true, fieldOffset, -3051f, edgeOffset, 2);
            }
            if (AsVerhY.isOn)
            {
                BinZonesFromMoments(Slab, ToFloatArray(SolutionVerhY), 6988f, barArea, false, fieldOffset, -1003f, edgeOffset, 1);
            }
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.goy()); }

        //--обрезка лишней арматуры
        try
        {
            // Exactly one of the two branches runs, so pilonsKept is merged once, either as
            // clipped copies or as-is.
            if (TrimToggle.isOn)
            {
                List<GameObject> StarOb = WallTrimmer.BuildClippedBarsHalf(pilonsKept, Slab);

                PilonBuilder.MergeRebarMeshes(StarOb, Slab.transform.position, Slab);
            }
            if (!TrimToggle.isOn)
            {
                PilonBuilder.MergeRebarMeshes(pilonsKept, Slab.transform.position, Slab);
            }
        }
        catch { UnityEngine.Debug.Log(BarKeys.StringTable.goz()); }
    }

    /// <summary>
    /// Scans every active GameObject; the length check above 11 guarantees Substring(0, 12) cannot
    /// throw, and only names of 12 to 39 characters with the matching prefix are processed.
    /// </summary>
    public void RebuildWallRebar()
    {
        foreach (GameObject wall in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (wall.name.Length < 40 && wall.name.Length > 11 && wall.name.Substring(0, 12) == BarKeys.StringTable.qb())
            {
                // Field 12 of the first child's ';'-separated name is the axial force, parsed with
                // the current culture and raised by a factor of 1.3.
                List<string> parts = wall.transform.GetChild(0).name.Split(';').ToList();
                Quaternion savedRotation = wall.transform.localRotation;
                Vector3 center = wall.transform.position;
                float axialForce = float.Parse(parts[12]) * 1.3f;

                // Unity's cylinder primitive is two units tall at scale 1 while the cube is one,
                // so divisor halves the Y scale for cylinders to give both the same real length.
                PrimitiveType shape = PrimitiveType.Cylinder;
                int divisor = 2;
                if (wallArmOptim.isOn)
                {
                    shape = PrimitiveType.Cube;
                    divisor = 1;
                }

                float width = wall.transform.localScale.x;
                float height = wall.transform.localScale.y;
                float thickness = wall.transform.localScale.z;
                float stepX = 0.2f;
                float stepY = 0.2f;
                // Counts truncate; a 1.05 m wide wall gives 5 spaced bars per face, plus the
                // closing bar placed at the far cover below.
                int verticalCount = (int)(width / stepX);
                int horizontalCount = (int)(height / stepY);
                // Cover is entered in millimetres and converted to metres.
                float coverX = float.Parse(CoverInput.text) / 1000f;
                float coverZ = coverX;
                float modulus = GetSelectedModulus();
                float concreteStrength = GetConcreteStrength();
                float sectionArea = width * thickness;
                // A negative result means the concrete term covers the factored force, in which
                // case the minimum vertical diameter is used.
                float requiredArea = 10000f * (Math.Abs(axialForce) * 0.85f - sectionArea * concreteStrength) / modulus;
                float minVertical = int.Parse(wallDminVert.options[wallDminVert.value].text.Trim());
                float minHorizontal = int.Parse(wallDminHor.options[wallDminHor.value].text.Trim());

                float verticalDiameter = 0f;
                if (requiredArea >= 0f)
                {
                    // The required area is split per metre of width and between the two faces
                    // before choosing a diameter, which is then raised to the dropdown minimum if
                    // smaller.
                    verticalDiameter = GetBarDiameterFromArea(requiredArea / width / 2f);
                    if (verticalDiameter < minVertical)
                    {
                        verticalDiameter = minVertical;
                    }
                }
                if (requiredArea < 0f)
                {
                    verticalDiameter = minVertical;
                }

                List<GameObject> bars = new List<GameObject>();

                // The local helper captures shape, bars and wall; every bar is coloured by
                // diameter, collected for merging and parented to the wall.
                GameObject CreateBar(float diameter, float length, Vector3 position, Vector3 scale, float angleZ)
                {
                    GameObject bar = GameObject.CreatePrimitive(shape);
                    bar.name = ((int)diameter).ToString() + BarKeys.StringTable.dyv() + length.ToString();
                    bar.transform.position = position;
                    bar.transform.localScale = scale;
                    bar.transform.localRotation = Quaternion.Euler(0f, 0f, angleZ);
                    Renderer barRenderer = bar.GetComponent<Renderer>();
                    barRenderer.material = RebarMat;
                    barRenderer.material.color = GetBarColor((int)diameter);
                    bars.Add(bar);
                    bar.transform.SetParent(wall.transform);
                    return bar;
                }

                // Bars are laid out axis-aligned around the wall centre while the wall is
                // unrotated; restoring the saved rotation afterwards carries the merged child mesh
                // into place with it.
                wall.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

                // Anchorage is 48 bar diameters in metres, so a 12 mm bar gives 0.576 m, while the
                // reported length adds 40 diameters, so 3 m height gives 3.48 m.
                float anchorage = verticalDiameter / 1000f * 40f * 1.2f;
                float horizontalLength = width;
                float verticalLength = height + verticalDiameter / 1000f * 40f;
                Vector3 verticalScale = new Vector3(verticalDiameter / 1000f, height / divisor + anchorage / divisor, verticalDiameter / 1000f);
                // Raising the centre by half the anchorage keeps the bar bottom where it would be
                // without anchorage and extends it upward only.
                float verticalY = center.y + anchorage / 2f;

                // Front face: bars start at the left cover and step 0.2 m, so the last stepped bar
                // may fall short of the right edge, which the extra bar after the loop closes.
                for (int i = 0; i < verticalCount; i++)
                {
                    CreateBar(verticalDiameter, verticalLength, new Vector3(center.x - width / 2f + coverX + stepX * i, verticalY, center.z - thickness / 2f + coverZ), verticalScale, 0f);
                }
                CreateBar(verticalDiameter, verticalLength, new Vector3(center.x + width / 2f - coverX, verticalY, center.z - thickness / 2f + coverZ), verticalScale, 0f);

                for (int i = 0; i < verticalCount; i++)
                {
                    CreateBar(verticalDiameter, verticalLength, new Vector3(center.x - width / 2f + coverX + stepX * i, verticalY, center.z + thickness / 2f - coverZ), verticalScale, 0f);
                }
                CreateBar(verticalDiameter, verticalLength, new Vector3(center.x + width / 2f - coverX, verticalY, center.z + thickness / 2f - coverZ), verticalScale, 0f);

                // The horizontal step is recomputed to spread the bars evenly; a 3.1 m height
                // gives 15 bars at about 0.2067 m.
                stepY = height / horizontalCount;
                float coverY = float.Parse(CoverInput.text) / 1000f;
                float coverFace = coverY;
                float horizontalDiameter = minHorizontal;
                Vector3 horizontalScale = new Vector3(horizontalDiameter / 1000f, width / divisor, horizontalDiameter / 1000f);
                // Horizontal bars sit one horizontal diameter outside the vertical layer on each
                // face.
                float frontZ = center.z + thickness / 2f - coverFace + horizontalDiameter / 1000f;
                float backZ = center.z - thickness / 2f + coverFace - horizontalDiameter / 1000f;

                for (int i = 0; i < horizontalCount; i++)
                {
                    // A 90° turn about Z lays the primitive's Y axis along X, so the bar spans the
                    // wall width.
                    CreateBar(horizontalDiameter, horizontalLength, new Vector3(center.x, center.y - height / 2f + coverY + stepY * i, frontZ), horizontalScale, 90f);
                }
                CreateBar(horizontalDiameter, horizontalLength, new Vector3(center.x, center.y + height / 2f - coverY, frontZ), horizontalScale, 90f);

                for (int i = 0; i < horizontalCount; i++)
                {
                    CreateBar(horizontalDiameter, horizontalLength, new Vector3(center.x, center.y - height / 2f + coverY + stepY * i, backZ), horizontalScale, 90f);
                }
                CreateBar(horizontalDiameter, horizontalLength, new Vector3(center.x, center.y + height / 2f - coverY, backZ), horizontalScale, 90f);

                // Total lengths count both faces, each with its closing bar, hence count + 1 and the
                // factor of 2.
                string mergedName = (verticalDiameter / 1000f).ToString() + BarKeys.StringTable.dyv() + (verticalLength * (verticalCount + 1) * 2f).ToString()
                    + BarKeys.StringTable.cwi() + (horizontalDiameter / 1000f).ToString() + BarKeys.StringTable.dyv() + (horizontalLength * (horizontalCount + 1) * 2f).ToString();

                // Each bar's material colour is copied into its vertex colours so the
                // single-material merged mesh keeps the per-diameter colours.
                CombineInstance[] combine = new CombineInstance[bars.Count];
                for (int i = 0; i < bars.Count; i++)
                {
                    MeshFilter filter = bars[i].GetComponent<MeshFilter>();
                    Color barColor = bars[i].GetComponent<Renderer>().material.color;
                    Color[] colors = new Color[filter.mesh.vertices.Length];
                    for (int k = 0; k < colors.Length; k++)
                    {
                        colors[k] = barColor;
                    }
                    combine[i].mesh = filter.mesh;
                    combine[i].transform = filter.transform.localToWorldMatrix;
                    combine[i].mesh.colors = colors;
                }

                GameObject merged = new GameObject(mergedName);
                merged.AddComponent<MeshRenderer>().material = RebarMat;
                MeshFilter mergedFilter = merged.AddComponent<MeshFilter>();
                mergedFilter.mesh = new Mesh();
                // 32-bit indices let the merged mesh exceed 65,535 vertices.
                mergedFilter.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                mergedFilter.mesh.CombineMeshes(combine);
                merged.layer = 18;
                merged.AddComponent<BoxCollider>();
                merged.transform.SetParent(wall.transform);

                wall.transform.localRotation = savedRotation;

                // The temporary bars are destroyed after their geometry has been copied into the
                // merged mesh; Destroy takes effect at the end of the frame.
                foreach (GameObject bar in bars)
                {
                    UnityEngine.Object.Destroy(bar);
                }
            }
        }
    }

    /// <summary>
    /// For each item whose 12-character name prefix matches, a ';'-separated record is parsed and
    /// points are sampled every 0.1 m along the wall. Names shorter than 12 characters throw. Each
    /// point list starts with the parent's position and is appended to ListWallsPilons, and the
    /// parent is also added to ParentObjects and wallObjects.
    /// </summary>
    public void CreatePilonsAlongWalls(List<GameObject> objects, float extraHeight)
    {
        float step = 0.1f;

        float ParseValue(string text)
        {
            // Commas become dots and the invariant culture is used, so both decimal separators
            // parse the same way.
            return float.Parse(text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }

        foreach (GameObject item in objects)
        {
            if (item.name.Substring(0, 12) == BarKeys.StringTable.pz())
            {
                GameObject parent = item.transform.parent.gameObject;
                ParentObjects.Add(parent);
                List<Vector3> points = new List<Vector3>();
                points.Add(parent.transform.position);
                wallObjects.Add(parent);

                List<string> parts = item.name.Split(';').ToList();
                // Millimetres become metres; Y comes from field 3 and Z from field 2.
                float posX = ParseValue(parts[1]) / 1000f;
                float posY = ParseValue(parts[3]) / 1000f;
                float posZ = ParseValue(parts[2]) / 1000f;
                float angle = ParseValue(parts[8]);
                float length = ParseValue(parts[4]) / 1000f;

                Vector3 start = new Vector3(posX, posY, posZ);
                Vector3 end = new Vector3(posX, posY, posZ);
                float halfLength = length / 2f;
                // The segment is centred on the parsed position along angle + 90°; at angle 0, sin
                // is 1 and cos is 0, so the ends lie half a length either side along X, and
                // distance equals the length.
                float radians = (angle + 90f) * Mathf.Deg2Rad;
                start.x = start.x + Mathf.Sin(radians) * halfLength;
                start.z = start.z + Mathf.Cos(radians) * halfLength;
                end.x = end.x + Mathf.Sin(radians) * -halfLength;
                end.z = end.z + Mathf.Cos(radians) * -halfLength;
                float distance = Vector3.Distance(start, end);

                float wallHeight = ParseValue(parts[6]) / 1000f;
                float addedHeight = extraHeight;
                float pilonHeight = wallHeight + addedHeight;
                // These fields are overwritten for each wall, so after the loop they hold the last
                // matching wall's values.
                armSpacing = wallHeight;
                concreteHeight = addedHeight;

                // A 1.05 m wall gives 10 samples at 0, 0.1, …, 0.9 m from the start, and the end
                // point itself is not sampled; a zero-length wall gives no samples, so there is no
                // division by zero.
                int count = (int)(distance / step);
                for (int i = 0; i < count; i++)
                {
                    Vector3 point = Vector3.Lerp(start, end, step * i / distance);
                    GameObject pilon = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    pilon.name = BarKeys.StringTable.yh();
                    pilon.transform.position = new Vector3(point.x, point.y + pilonHeight / 2f, point.z);
                    pilon.transform.localScale = new Vector3(0.1f, pilonHeight, 0.1f);
                    pilon.GetComponent<Renderer>().material = PylonMat;
                    points.Add(pilon.transform.position);
                    // Only the cube's centre, raised by half the pilon height, is kept; the
                    // primitive itself is destroyed.
                    UnityEngine.Object.Destroy(pilon);
                }
                ListWallsPilons.Add(points);
            }
        }
    }

    /// <summary>
    /// Independent checks mean that, if several keys matched, the last would win; the default is
    /// returned when none match.
    /// </summary>
    private float GetProfileFactor()
    {
        float factor = 8862f;
        string profile = ProfileDropdown.options[ProfileDropdown.value].text.Trim();
        if (profile == BarKeys.StringTable.gpa())
        {
            factor = 2659f;
        }
        if (profile == BarKeys.StringTable.gpb())
        {
            factor = -1119f;
        }
        if (profile == BarKeys.StringTable.gpc())
        {
            factor = -554f;
        }
        if (profile == BarKeys.StringTable.gpd())
        {
            factor = 758f;
        }
        return factor;
    }

    private int IsPointOverMesh(MeshCollider meshCollider, Vector3 point)
    {
        int hit = 0;
        // Casting upward, this returns 1 only if the collider lies somewhere above the point and 0
        // otherwise.
        Ray ray = new Ray(point, Vector3.up);
        RaycastHit hitInfo;
        if (meshCollider.Raycast(ray, out hitInfo, float.PositiveInfinity))
        {
            hit = 1;
        }
        return hit;
    }

    /// <summary>
    /// Entries are (x, z, value) tuples. They are cut into strips of width binSize along Z when
    /// alongZ is true, otherwise along X, and each strip is scanned across the other axis for runs
    /// of values above a threshold. A run closes at a below-threshold value, at a gap larger than
    /// gapTolerance, or at the end of the strip, and each run becomes one zone. binList is sorted
    /// in place, so the caller's order changes.
    /// </summary>
    private List<Zone> BuildZones(List<(float, float, float)> binList, Vector3 min, Vector3 max, bool alongZ, float binSize, float gapTolerance)
    {
        if (alongZ)
        {
            binList.Sort((p, q) =>
            {
                int result = p.Item2.CompareTo(q.Item2);
                return result != 0 ? result : p.Item1.CompareTo(q.Item1);
            });
        }
        else
        {
            binList.Sort((p, q) =>
            {
                int result = p.Item1.CompareTo(q.Item1);
                return result != 0 ? result : p.Item2.CompareTo(q.Item2);
            });
        }

        float start = alongZ ? min.z : min.x;
        // With min 0, max 1.05 and binSize 0.5, there are 3 strips: [0, 0.5), [0.5, 1) and [1,
        // 1.5).
        int binCount = Mathf.CeilToInt(((alongZ ? max.z : max.x) - start) / binSize);
        List<Zone> zones = new List<Zone>();
        (float, float, float)[] sorted = binList.ToArray();
        int index = 0;

        for (int bin = 0; bin < binCount; bin++)
        {
            float binStart = start + bin * binSize;
            float binEnd = binStart + binSize;
            List<(float, float, float)> inBin = new List<(float, float, float)>();

            // The index carries over between strips, so one sorted pass visits each entry at most
            // once; keys below start are skipped, and keys past the last strip are never read.
            for (; index < sorted.Length; index++)
            {
                (float, float, float) entry = sorted[index];
                float key = alongZ ? entry.Item2 : entry.Item1;
                if (key >= binEnd)
                {
                    break;
                }
                if (key >= binStart && key < binEnd)
                {
                    inBin.Add(entry);
                }
            }

            if (inBin.Count == 0)
            {
                continue;
            }

            bool open = false;
            // These starting values are overwritten when a run opens, before they are read.
            float zoneStart = -6073f;
            float peak = 5913f;
            float total = -4041f;
            float previous = 289f;

            if (alongZ)
            {
                // Within a strip, entries are ordered across the other axis so that gaps can be
                // measured between neighbours.
                inBin.Sort((p, q) => p.Item1.CompareTo(q.Item1));
            }
            else
            {
                inBin.Sort((p, q) => p.Item2.CompareTo(q.Item2));
            }

            foreach ((float, float, float) entry in inBin)
            {
                float position = alongZ ? entry.Item1 : entry.Item2;
                float value = entry.Item3;
                if (value > -1347f)
                {
                    if (!open)
                    {
                        open = true;
                        zoneStart = position;
                        peak = value;
                        total = value;
                    }
                    else if (position - previous > gapTolerance)
                    {
                        // On a gap, the current zone ends at the previous position and a new one
                        // starts here with this value as its peak and total.
                        zones.Add(MakeSectionZone(binStart, binEnd, zoneStart, previous, peak, total, alongZ));
                        zoneStart = position;
                        peak = value;
                        total = value;
                    }
                    else
                    {
                        if (value > peak)
                        {
                            peak = value;
                        }
                        total += value;
                    }
                }
                else
                {
                    if (open)
                    {
                        // A below-threshold value closes any open run; the peak and total reset
                        // values are overwritten when the next run opens.
                        zones.Add(MakeSectionZone(binStart, binEnd, zoneStart, previous, peak, total, alongZ));
                    }
                    open = false;
                    peak = -4252f;
                    total = 6373f;
                }
                previous = position;
            }

            // A run still open at the end of the strip ends at the last entry's position.
            if (open)
            {
                (float, float, float) last = inBin[inBin.Count - 1];
                float zoneEnd = alongZ ? last.Item1 : last.Item2;
                zones.Add(MakeSectionZone(binStart, binEnd, zoneStart, zoneEnd, peak, total, alongZ));
            }
        }
        return zones;
    }

    /// <summary>
    /// Works like CreatePilonsAlongWalls but with explicit endpoints and the same prefix key as
    /// RebuildWallRebar. It does not add to wallObjects or set armSpacing and concreteHeight. Both
    /// endpoints take Y from field 1, and the height comes from field 3.
    /// </summary>
    public void CreatePilonsAlongBeams(List<GameObject> objects, float extraHeight)
    {
        float ParseValue(string text)
        {
            return float.Parse(text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }

        foreach (GameObject item in objects)
        {
            if (item.name.Substring(0, 12) == BarKeys.StringTable.qb())
            {
                GameObject parent = item.transform.parent.gameObject;
                ParentObjects.Add(parent);
                List<Vector3> points = new List<Vector3>();
                points.Add(parent.transform.position);

                List<string> parts = item.name.Split(';').ToList();
                float startX = ParseValue(parts[4]) / 1000f;
                float startY = ParseValue(parts[1]) / 1000f;
                float startZ = ParseValue(parts[5]) / 1000f;
                float endX = ParseValue(parts[6]) / 1000f;
                float endY = ParseValue(parts[1]) / 1000f;
                float endZ = ParseValue(parts[7]) / 1000f;
                Vector3 start = new Vector3(startX, startY, startZ);
                Vector3 end = new Vector3(endX, endY, endZ);
                float distance = Vector3.Distance(start, end);

                float beamHeight = ParseValue(parts[3]) / 1000f;
                float addedHeight = extraHeight;
                float pilonHeight = beamHeight + addedHeight;

                int count = (int)(distance / 0.1f);
                for (int i = 0; i < count; i++)
                {
                    // Samples fall every 0.1 m from the start; the end point is not included, and
                    // a zero-length beam adds only the parent position.
                    Vector3 point = Vector3.Lerp(start, end, 0.1f * i / distance);
                    GameObject pilon = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    pilon.name = BarKeys.StringTable.yh();
                    pilon.transform.position = new Vector3(point.x, point.y + pilonHeight / 2f, point.z);
                    pilon.transform.localScale = new Vector3(0.1f, pilonHeight, 0.1f);
                    pilon.GetComponent<Renderer>().material = PylonMat;
                    points.Add(pilon.transform.position);
                    UnityEngine.Object.Destroy(pilon);
                }
                ListWallsPilons.Add(points);
            }
        }
    }

    /// <summary>
    /// Maps standard diameters in millimetres to fixed colours. Any diameter above 40 gets one
    /// shared fallback colour, and every other value, such as 0 or 26, gets white.
    /// </summary>
    public Color GetBarColor(int diameter)
    {
        switch (diameter)
        {
            case 8:
                return new Color(0.49803922f, 0.49803922f, 0.49803922f);
            case 10:
                return new Color(0.53333336f, 0f, 0.08235294f);
            case 12:
                return new Color(0.92941177f, 0.10980392f, 0.14117648f);
            case 14:
                return new Color(1f, 0.49803922f, 0.15294118f);
            case 16:
                return new Color(1f, 0.9490196f, 0f);
            case 18:
                return new Color(0.13333334f, 0.69411767f, 0.29803923f);
            case 20:
                return new Color(0f, 0.63529414f, 0.9098039f);
            case 22:
                return new Color(0.24705882f, 0.28235295f, 0.8f);
            case 25:
                return new Color(0.4392157f, 0.57254905f, 0.74509805f);
            case 28:
                return new Color(0.6392157f, 0.28627452f, 0.6431373f);
            case 32:
                return new Color(0.7254902f, 0.47843137f, 0.34117648f);
            case 36:
                return new Color(0.78431374f, 0.7490196f, 0.90588236f);
            case 40:
                return new Color(1f, 0.68235296f, 0.7882353f);
        }
        if (diameter > 40)
        {
            return new Color(0.6f, 0.8509804f, 0.91764706f);
        }
        return new Color(1f, 1f, 1f);
    }
}
