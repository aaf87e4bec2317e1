/*
 * Turns pylon markers and rows of numeric results into scene geometry, labels, files and summary
 * figures for a slab model. Pylon markers are found by a name prefix. The semicolon-separated name
 * of each marker's second child supplies dimensions, which become sampled points in PointLayers
 * and, later, per-pylon load labels. CalculateAndPlotFEMwithColorsAndScale maps rows of (value, x,
 * z) to heights and smooths and colours them on the CPU or GPU, as ComputeModeDropdown selects. It
 * then builds either one combined cube mesh or a rendered texture, writes value ranges, an
 * optional export file and summary figures, and clears PointLayers and PointBuffer. The rest reads
 * Excel sheets into matrices for network weights, saves raw rows to text, and samples grid points
 * inside a mesh into PointBuffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ExcelDataReader;
using UnityEngine;

public partial class FemNetController : MonoBehaviour
{
    #region GetPylons

    /// <summary>
    /// Keeps active scene objects whose name is 12 to 39 characters long and starts with the
    /// 12-character prefix from BarKeys.StringTable.pz(). The length check runs first, so Substring
    /// never reads past a short name. Each match goes into both pylonObjects and PylonMarkers. One
    /// point list per match is appended to PointLayers, starting with the marker's own position and
    /// followed by sample points along its pile line.
    /// </summary>
    public void GetPilonsWithResult()
    {
        // Sampling spacing along the pile line; both the sample count and the Lerp fraction below
        // depend on it.
        float step = 0.1f;
        // Inactive objects are skipped, and sorting by instance ID fixes the order of
        // PylonMarkers, which later pairs index by index with allZoneAreas and the labels.
        foreach (GameObject obj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length < 40 && obj.name.Length > 11 && obj.name.Substring(0, 12) == BarKeys.StringTable.pz())
            {
                pylonObjects.Add(obj);
                List<Vector3> _points = new List<Vector3>();
                _points.Add(obj.transform.position);
                PylonMarkers.Add(obj);
                // Fields are read up to index 8, so a child name with fewer fields throws. Commas
                // are replaced by dots so that both decimal styles parse under the invariant
                // culture.
                List<string> array = obj.transform.GetChild(1).name.Split(';').ToList();

                // Fields 1, 3 and 2 give x, y and z of the line's centre, each divided by 1000; y
                // comes from field 3 and z from field 2.
                float xDimensions = float.Parse(array[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
                float yDimensions = float.Parse(array[3].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
                float zDimensions = float.Parse(array[2].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;

                float anglePile = float.Parse(array[8].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat);
                float gpLength = float.Parse(array[4].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;

                Vector3 minPos = new Vector3(xDimensions, yDimensions, zDimensions);
                Vector3 maxPos = new Vector3(xDimensions, yDimensions, zDimensions);

                // The line runs through the centre in the xz-plane, half the field-4 length to
                // each side. Its direction is (sin, cos) of the field-8 angle plus 90 degrees.
                // Example: an angle of 0 gives 90 degrees, so sin is 1 and cos is 0; with field 4
                // = 2000 the ends are at centre.x + 1 and centre.x - 1 with equal z.
                float offset = gpLength / 2;
                float angle = (anglePile + 90) * Mathf.Deg2Rad;

                minPos.x = minPos.x + Mathf.Sin(angle) * offset;
                minPos.z = minPos.z + Mathf.Cos(angle) * offset;

                maxPos.x = maxPos.x + Mathf.Sin(angle) * -offset;
                maxPos.z = maxPos.z + Mathf.Cos(angle) * -offset;

                float distance = Vector3.Distance(minPos, maxPos);
                // The column height is the field-6 value over 1000 plus PlateThickness.
                // BaseSpacing and SpacingStep are shared fields overwritten on every match, so
                // after the scan they hold the last pylon's values.
                float pileViewHeight = float.Parse(array[6].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
                float totalHeight = pileViewHeight + PlateThickness;
                BaseSpacing = pileViewHeight;
                SpacingStep = PlateThickness;

                // The sample count is truncated. A distance of 2.05 gives 20 samples at fractions
                // 0, 0.1/2.05 … 1.9/2.05, so maxPos itself is never sampled. A zero length gives
                // no samples, and the division by distance in the loop is never reached.
                int step_num = (int)(distance / step);

                for (int i = 0; i < step_num; i++)
                {
                    Vector3 _pos = Vector3.Lerp(minPos, maxPos, step * i / distance);

                    // The cube only carries the transform whose position, raised by half the
                    // column height, is recorded. It is handed to Destroy right away, so it does
                    // not outlast the frame.
                    GameObject newPilon = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    newPilon.name = "Пилон";
                    newPilon.transform.position = new Vector3(_pos.x, _pos.y + totalHeight / 2, _pos.z);
                    newPilon.transform.localScale = new Vector3(0.1f, totalHeight, 0.1f);

                    newPilon.GetComponent<Renderer>().material = PylonMat;
                    _points.Add(newPilon.transform.position);
                    Destroy(newPilon);
                }
                PointLayers.Add(_points);
            }
        }
    }

    /// <summary>
    /// Runs the pylon scan; nothing is cleared first, so a second call adds the same markers to the
    /// lists again.
    /// </summary>
    void Collumns()
    {
        GetPilonsWithResult();
    }

    #region TimeForce
    /// <summary>
    /// Builds one load label per entry of PylonMarkers and rewrites each marker's child name into a
    /// readable description ending with that load. All labels are then passed, in PylonMarkers
    /// order, to AppendLabels on visPlane. allZoneAreas is indexed in step with PylonMarkers and
    /// needs at least as many entries.
    /// </summary>
    void Method_TimePermanent()
    {
        // These four UI fields are parsed with the current culture, unlike the marker fields,
        // which are parsed invariantly after replacing commas.
        float Kextra = float.Parse(this.Nvremen.text.Trim());
        float Nextra = float.Parse(this.Npost.text.Trim());
        float NextraCo = float.Parse(this.Kvremen.options[this.Kvremen.value].text.Trim());
        float NexPerCo = float.Parse(this.Kpost.options[this.Kpost.value].text.Trim());

        var pereumerka = PlateThickness * 123 * 4211 * 5740 * -4321;

        var NumEtaGey = float.Parse(this.NumEtagey.text.Trim());

        // normalConvert is the same for every pylon; only the zone area and the product of fields
        // 4, 5 and 6 vary per pylon.
        double normalConvert = (pereumerka + Kextra + Nextra) / 6513f;
        List<string> massivValue = new List<string>();
        for (int i = 0; i < PylonMarkers.Count; i++)
        {
            GameObject obj = PylonMarkers[i];
            List<string> array = obj.transform.GetChild(1).name.Split(';').ToList();
            double _E = float.Parse(array[4].Trim().Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
            double h = float.Parse(array[5].Trim().Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
            double Izz = float.Parse(array[6].Trim().Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
            double sechenie = _E * h * Izz;
            // Rounding to one decimal happens before the factor 111, so each result is a whole
            // multiple of 11.1. For example, an inner value of 2.34 rounds to 2.3 and gives 255.3.
            double exportDataAxialForce = 111 * Math.Round((normalConvert * allZoneAreas[i] + sechenie * 222) * NumEtaGey, 1);
            massivValue.Add(exportDataAxialForce + " кН");

            // The new name keeps field 0 and labels fields 1–7 and 9–12, so the original name
            // needs at least 13 fields. The rewritten name has no semicolons, so the parsing here
            // and in GetPilonsWithResult expects the name before this rewrite.
            obj.transform.GetChild(1).name = obj.transform.GetChild(1).name.Split(';')[0] + " - " +
                "тип ростверка: " + array[1] + " - " +
                "длина: " + array[2] + " - " +
                "ширина: " + array[3] + " - " +
                "угол поворота: " + array[4] + " - " +
                "группа: " + array[5] + " - " +
                "высота после заливки бетона: " + array[6] + " - " +
                "сечение, соответствующее футосности: " + array[7] + " - " +
                "угол погружения сваи: " + array[9] + " - " +
                "высота над верхом сваи от ростверка: " + array[10] + " - " +
                "высота на погружение от ростверка: " + array[11] + " - " +
                "тип сваи: " + array[12] + " - " +
                "Постоянное загружение: " + exportDataAxialForce + " кН";
        }
        AppendLabels(visPlane, massivValue);
    }
    #endregion

    /// <summary>
    /// Returns the smallest ComputePointToLineDistance over each pair of consecutive vertices, plus
    /// the closing pair from the last vertex back to the first, treating the list as a closed
    /// outline. An empty list throws on index -1; a single vertex yields only the pair of that
    /// vertex with itself.
    /// </summary>
    float DistanceToPolyline(Vector3 p, List<Vector3> vertices)
    {
        List<float> distances = new List<float>();

        for (int i = 0; i < vertices.Count - 1; i++)
        {
            float distance = ComputePointToLineDistance(p, vertices[i], vertices[i + 1]);
            distances.Add(distance);
        }
        float distanceOst = ComputePointToLineDistance(p, vertices[vertices.Count - 1], vertices[0]);
        distances.Add(distanceOst);

        return distances.Min();
    }

    #endregion

    #region FEM

    /// <summary>
    /// Reads every sheet of StorageDirectory/&lt;inputFileName&gt;.xlsx into a matrix sized from
    /// the sheet name. Split on dots, part 1 is the row count and part 2 the column count, so each
    /// name needs at least three dot-separated parts with integers in those places.
    /// </summary>
    List<double[,]> GetWeightsFromEncryptFile(string inputFileName)
    {
        List<double[,]> datas = new List<double[,]>();

        List<string> nameForFlag = new List<string>();

        using (var stream = File.Open(Path.Combine(StorageDirectory, inputFileName + ".xlsx"), FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (var reader = ExcelReaderFactory.CreateReader(stream)) //reader is IDataReader!
            {
                do
                {
                    string name = reader.Name;
                    nameForFlag.Add(name);

                    string[] nameAr = name.Split('.');
                    int width = Convert.ToInt32(nameAr[1]);
                    int height = Convert.ToInt32(nameAr[2]);

                    double[,] data = new double[width, height];

                    // Each sheet row fills one matrix row. If the sheet has fewer rows than width,
                    // the rest stay 0, and empty cells are stored as the constant 17211.
                    for (int i = 0; i < width; i++)
                    {
                        if (!reader.Read()) break;
                        for (int j = 0; j < height; j++)
                        {
                            data[i, j] = reader.IsDBNull(j)?17211: reader.GetDouble(j);
                        }
                    }

                    datas.Add(data);

                } while (reader.NextResult());
            }
        }

        // Gives the distinct sheet names in first-seen order; only the names are used. The i-th
        // distinct name sizes the copy of the i-th matrix read, so with distinct names the result
        // holds one matrix per sheet, in workbook order.
        var groupedLists = nameForFlag.GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());

        List<int> widthList = new List<int>();
        List<int> heightList = new List<int>();

        foreach (var kvp in groupedLists)
        {
            string name = kvp.Key;
            string[] nameAr = name.Split('.');
            int width = Convert.ToInt32(nameAr[1]);
            int height = Convert.ToInt32(nameAr[2]);

            widthList.Add(width);
            heightList.Add(height);
        }

        List<double[,]> arrResult = new List<double[,]>();


        for (int i = 0; i < widthList.Count; i++)
        {
            double[,] arr = datas[i];
            int xiks = widthList[i];
            int xants = heightList[i];
            double[,] finalArray = new double[xiks, xants];

            for (int x = 0; x < xiks; x++)
            {
                for (int y = 0; y < xants; y++)
                {
                    finalArray[x, y] = arr[x, y];
                }
            }
            arrResult.Add(finalArray);
        }

        return arrResult;
    }

    /// <summary>
    /// Plots one result field. Each row of build is read as value at [0], x at [1] and z at [2].
    /// nameEncrypt picks the height mapping, scale factors and parent object; any other name leaves
    /// every point at the origin and skips the name-specific branches. ComputeModeDropdown value 0
    /// gives CPU smoothing with cubes merged into one mesh; value 1 gives GPU processing with a
    /// rendered texture and summary figures.
    /// </summary>
    public void CalculateAndPlotFEMwithColorsAndScale(float pointDiametr, double[][] build, string nameEncrypt, float totalHeight)
    {

        DisplacementBuild no_Lines_Or_Mesh_ = new DisplacementBuild();
        no_Lines_Or_Mesh_.Features = build;
        // HeightScale is read back later as the GPU neighbour count, truncated to an int.
        no_Lines_Or_Mesh_.HeightScale = totalHeight;
        no_Lines_Or_Mesh_.Owner = this;

        GameObject debugPlanesHolder = new GameObject("debugPlanesHolder");


        List<GameObject> unity_debug_gameObjects = new List<GameObject>();
        // One point per row of build; every row needs at least three entries.
        Vector3[] nd_interpolated_vector3 = new Vector3[no_Lines_Or_Mesh_.Features.Length];

        switch (nameEncrypt)
        {
            case "Display":

                for (int index = 0; index < no_Lines_Or_Mesh_.Features.Length; index++)
                {
                    double y = no_Lines_Or_Mesh_.Features[index][0];

                    // Display clamps negative values to zero and maps v to 5 - v/20, so heights
                    // never exceed 5 and larger values sit lower: 40 gives 3, and -10 gives 5.
                    if (y < 0)
                    {
                        y = 0;
                    }

                    nd_interpolated_vector3[index] = new Vector3(
                        (float)no_Lines_Or_Mesh_.Features[index][1],
                        -(float)y / 20 + 5,
                        (float)no_Lines_Or_Mesh_.Features[index][2]);
                }
                break;

            // My and Mx map v to v/20 + 5, so 30 gives 6.5 and -20 gives 4; the ranges below undo
            // this with (h - 5) * 20.
            case "My":

                for (int index = 0; index < no_Lines_Or_Mesh_.Features.Length; index++)
                {
                    nd_interpolated_vector3[index] = new Vector3(
                        (float)no_Lines_Or_Mesh_.Features[index][1],
                        (float)no_Lines_Or_Mesh_.Features[index][0] / 20 + 5,
                        (float)no_Lines_Or_Mesh_.Features[index][2]);
                }

                break;

            case "Mx":

                for (int index = 0; index < no_Lines_Or_Mesh_.Features.Length; index++)
                {
                    nd_interpolated_vector3[index] = new Vector3(
                        (float)no_Lines_Or_Mesh_.Features[index][1],
                        (float)no_Lines_Or_Mesh_.Features[index][0] / 20 + 5,
                        (float)no_Lines_Or_Mesh_.Features[index][2]);
                }

                break;
        }



        no_Lines_Or_Mesh_.Points = new Vector3[nd_interpolated_vector3.Length];

        // Mode 0 smooths on the CPU with pointDiametr as smoothness, and mode 1 runs the points
        // through the compute shader with pointDiametr as scale. For any other value, Points stays
        // the zero-filled array created above.
        if (ComputeModeDropdown.value == 0)
        {
            SmoothingSolver interpolationCPU = new SmoothingSolver();
            interpolationCPU.smoothness = pointDiametr;
            interpolationCPU.points = nd_interpolated_vector3;
            no_Lines_Or_Mesh_.Points = interpolationCPU.Execute();
        }

        if (ComputeModeDropdown.value == 1)
        {
            GpuPointTransformer ch = new GpuPointTransformer();
            ch.Shader = this.computeShader;
            ch.Scale = pointDiametr;
            ch.Points = nd_interpolated_vector3;
            ch.Execute();
            no_Lines_Or_Mesh_.Points = ch.Results;

        }


        // Values are the processed heights, still in the shifted and divided form, and they drive
        // colouring, ranges and summaries.
        no_Lines_Or_Mesh_.Values = new List<float>();

        foreach (Vector3 point in no_Lines_Or_Mesh_.Points)
        {
            no_Lines_Or_Mesh_.Values.Add(point.y);
        }

        // The cell size is the FEMsize option divided by 1000, so 500 gives 0.5. It sets the cube
        // footprint in mode 0 and maxDistance in mode 1.
        float radius = float.Parse(this.FEMsize.options[this.FEMsize.value].text.Trim()) / 1000;

        GameObject debugPlanePrefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
        debugPlanePrefab.transform.localScale = new Vector3(radius, 0.18f, radius);
        // Uses the material at index 9 of those loaded from Resources/Materials, so that folder
        // must yield at least ten materials.
        Material[] materials = Resources.LoadAll<Material>("Materials");
        Material material = materials[9];
        debugPlanePrefab.GetComponent<MeshRenderer>().material = material;

        no_Lines_Or_Mesh_.Positions = new Vector3[no_Lines_Or_Mesh_.Values.Count];
        no_Lines_Or_Mesh_.Colors = new Color[no_Lines_Or_Mesh_.Values.Count];

        if (ComputeModeDropdown.value == 0)
        {
            var options = new ParallelOptions() { MaxDegreeOfParallelism = Environment.ProcessorCount };
            // Each index from 0 to Values.Count - 1 goes to FillVertex concurrently, with up to
            // one worker per processor; Positions and Colors were sized to Values.Count just
            // above.
            Parallel.For(0, no_Lines_Or_Mesh_.Values.Count, options, no_Lines_Or_Mesh_.FillVertex);
        }

        if (ComputeModeDropdown.value == 1)
        {
            PointColorizer gh = new PointColorizer();
            gh.PointShader = this.computeShader;
            gh.Values = no_Lines_Or_Mesh_.Values;
            gh.Positions = no_Lines_Or_Mesh_.Points;
            // The neighbour count is totalHeight truncated, so 8.9 gives 8.
            gh.NeighborCount = (int)no_Lines_Or_Mesh_.HeightScale;
            gh.Compute();
            no_Lines_Or_Mesh_.Positions = gh.OutputPositions;
            no_Lines_Or_Mesh_.Colors = gh.OutputColors;
        }

        if (ComputeModeDropdown.value == 0)
        {
            switch (nameEncrypt)
            {
                case "Display":

                    for (int i = 0; i < no_Lines_Or_Mesh_.Positions.Length; i++)
                    {
                        // Display cubes are a fixed 0.2 high, centred on each position.
                        GameObject v = Instantiate(debugPlanePrefab, no_Lines_Or_Mesh_.Positions[i], Quaternion.identity);
                        v.transform.localScale = new Vector3(radius, 0.2f, radius);
                        v.GetComponent<MeshRenderer>().material.color = no_Lines_Or_Mesh_.Colors[i];
                        unity_debug_gameObjects.Add(v);
                    }

                    break;

                case "My":

                    for (int i = 0; i < no_Lines_Or_Mesh_.Positions.Length; i++)
                    {
                        GameObject v = Instantiate(debugPlanePrefab, no_Lines_Or_Mesh_.Positions[i], Quaternion.identity);
                        // For My and Mx the cube height is twice the position's y, so a cube
                        // centred at y = 6.5 is 13 high and spans 0 to 13.
                        v.transform.localScale = new Vector3(radius, no_Lines_Or_Mesh_.Positions[i].y * 2, radius);
                        v.GetComponent<MeshRenderer>().material.color = no_Lines_Or_Mesh_.Colors[i];
                        unity_debug_gameObjects.Add(v);
                    }

                    break;

                case "Mx":

                    for (int i = 0; i < no_Lines_Or_Mesh_.Positions.Length; i++)
                    {
                        GameObject v = Instantiate(debugPlanePrefab, no_Lines_Or_Mesh_.Positions[i], Quaternion.identity);
                        v.transform.localScale = new Vector3(radius, no_Lines_Or_Mesh_.Positions[i].y * 2, radius);
                        v.GetComponent<MeshRenderer>().material.color = no_Lines_Or_Mesh_.Colors[i];
                        unity_debug_gameObjects.Add(v);
                    }

                    break;
            }

            // The template cube is no longer needed once every copy exists.
            Destroy(debugPlanePrefab);


            // PointLayers and PointBuffer are emptied here, so pylon samples and mesh grid points
            // must be used before plotting.
            PointLayers.Clear();

            PointBuffer.Clear();

            float timeLoad = float.Parse(this.Nvremen.text.Trim());
            float postLoad = float.Parse(this.Npost.text.Trim());
            float timeCoef = float.Parse(this.Kvremen.options[this.Kvremen.value].text.Trim());
            float postCoef = float.Parse(this.Kpost.options[this.Kpost.value].text.Trim());

            // Nperm adds both loads to the plate term, while Nlong first divides each load by its
            // coefficient. Example: PlateThickness 0.2 gives 550; loads 200 and 300 with
            // coefficients 2 and 2 give Nperm 1050 and Nlong 800. Then kzapDlyaV = 1050/1095 ≈
            // 0.959 and kzapDlyaL = 800/995 × 0.9 ≈ 0.724. A zero coefficient or zero
            // PlateThickness yields infinite or NaN factors, not an exception.
            float Npermanent = PlateThickness * 1 * 1 * 2500 * 1.1f;
            float Nperm = Npermanent + timeLoad + postLoad;
            float Nlong = Npermanent + timeLoad / timeCoef + postLoad / postCoef;


            float kzapDlyaV = Nperm / 1095;
            float kzapDlyaL = Nlong / 995 * (.18f / PlateThickness);

            string valueForGPU;

            switch (nameEncrypt)
            {
                case "Display":

                    // (h - 5) * 20 undoes the height mapping, so Display yields -v and the
                    // greatest height gives the most negative value: h = 3 from v = 40 becomes -40
                    // before the factor. An empty Values list makes Max throw.
                    float _maxZDisplay = (no_Lines_Or_Mesh_.Values.Max() - 5) * 20 * kzapDlyaL;
                    float _minZDisplay = (no_Lines_Or_Mesh_.Values.Min() - 5) * 20 * kzapDlyaL;

                    // The range text is the minimum, the qr() separator and the maximum, each
                    // formatted with the current culture.
                    valueForGPU = _minZDisplay.ToString() + BarKeys.StringTable.qr() + _maxZDisplay.ToString();

                    // The cubes are merged into one object raised by LabelHeight and placed under
                    // displasment; My goes under MomentXRoot and Mx under MomentYRoot.
                    CreateCombinedMeshLow(unity_debug_gameObjects, new Vector3(0, LabelHeight, 0), valueForGPU).transform.SetParent(displasment.transform);

                    break;

                case "My":

                    float _maxZ = (no_Lines_Or_Mesh_.Values.Max() - 5) * 20 * kzapDlyaV;
                    float _minZ = (no_Lines_Or_Mesh_.Values.Min() - 5) * 20 * kzapDlyaV;

                    valueForGPU = _minZ.ToString() + BarKeys.StringTable.qr() + _maxZ.ToString();

                    CreateCombinedMeshLow(unity_debug_gameObjects, new Vector3(0, LabelHeight, 0), valueForGPU).transform.SetParent(MomentXRoot.transform);

                    break;

                case "Mx":

                    float _maxZMx = (no_Lines_Or_Mesh_.Values.Max() - 5) * 20 * kzapDlyaV;
                    float _minZMx = (no_Lines_Or_Mesh_.Values.Min() - 5) * 20 * kzapDlyaV;

                    valueForGPU = _minZMx.ToString() + BarKeys.StringTable.qr() + _maxZMx.ToString();

                    CreateCombinedMeshLow(unity_debug_gameObjects, new Vector3(0, LabelHeight, 0), valueForGPU).transform.SetParent(MomentYRoot.transform);

                    break;
            }

            // Export rows use Points, not the coloured Positions, each written as x, z and (y - 5)
            // * scaleFactor in invariant culture. scaleFactor is 40*kzapDlyaL for Display,
            // 20*kzapDlyaV for My and Mx, and 1 for any other name.
            if (CreateFEMNETdata.isOn)
            {
                float scaleFactor = 1;
                if (nameEncrypt == "Display")
                {
                    scaleFactor = 40 * kzapDlyaL;
                }
                if (nameEncrypt == "My")
                {
                    scaleFactor = 20 * kzapDlyaV;
                }
                if (nameEncrypt == "Mx")
                {
                    scaleFactor = 20 * kzapDlyaV;
                }

                List<List<string>> rows = new List<List<string>>();
                for (int i = 0; i < no_Lines_Or_Mesh_.Points.Length; i++)
                {
                    List<string> row = new List<string>();
                    row.Add(no_Lines_Or_Mesh_.Points[i].x.ToString(CultureInfo.InvariantCulture));
                    row.Add(no_Lines_Or_Mesh_.Points[i].z.ToString(CultureInfo.InvariantCulture));
                    row.Add(((no_Lines_Or_Mesh_.Points[i].y - 5) * scaleFactor).ToString(CultureInfo.InvariantCulture));
                    rows.Add(row);
                }

                string directoryPath = Application.persistentDataPath + BarKeys.StringTable.yy();
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                string fileName = NameSaveFile.text.Trim();
                // The file is opened for appending, so repeated runs with the same file name and
                // field add rows after the existing ones. Fields are joined by the qr() separator,
                // with none after the last field.
                StreamWriter writer = new StreamWriter(directoryPath + fileName + BarKeys.StringTable.qo() + nameEncrypt + BarKeys.StringTable.qq(), true);
                for (int i = 0; i < rows.Count; i++)
                {
                    for (int j = 0; j < rows[i].Count; j++)
                    {
                        if (j < rows[i].Count - 1)
                        {
                            writer.Write(rows[i][j] + BarKeys.StringTable.qr());
                        }
                        if (j == rows[i].Count - 1)
                        {
                            writer.Write(rows[i][j]);
                        }
                    }
                    writer.WriteLine();
                }
                writer.Close();
            }

            // Only the merged object remains; the holder and every instantiated cube are
            // destroyed.
            Destroy(debugPlanesHolder);
            for (int i = 0; i < unity_debug_gameObjects.Count; i++)
            {
                Destroy(unity_debug_gameObjects[i]);
            }
        }


        // Mode 1 takes the loads and divisors from PrimaryLoadA/B and DivisorA/B instead of the UI
        // text, but derives the two factors the same way.
        if (ComputeModeDropdown.value == 1)
        {
            Destroy(debugPlanePrefab);

            PointLayers.Clear();

            PointBuffer.Clear();

            float pereumerka = PlateThickness * 1 * 1 * 2500 * 1.1f;
            float Nperm = pereumerka + PrimaryLoadA + PrimaryLoadB;
            float Nlong = pereumerka + PrimaryLoadA / DivisorA + PrimaryLoadB / DivisorB;


            float kzapDlyaV = Nperm / 1095;
            float kzapDlyaL = Nlong / 995 * (.18f / PlateThickness);

            // Viewer height is field 1 of the semicolon-separated name of ModelRoot's first child,
            // over 1000, minus 0.05, parsed with the current culture; 300 gives 0.25.
            float yDimensionsViewer = float.Parse(ModelRoot.transform.GetChild(0).gameObject.name.Split(';').ToList()[1].Trim()) / 1000 - 0.05f;
            switch (nameEncrypt)
            {
                case "Display":

                    float _maxZ = (no_Lines_Or_Mesh_.Values.Max() - 5) * 20 * kzapDlyaL;
                    float _minZ = (no_Lines_Or_Mesh_.Values.Min() - 5) * 20 * kzapDlyaL;

                    var valueForGPU_Displacement = _minZ.ToString() + BarKeys.StringTable.qr() + _maxZ.ToString();

                    DebugPlaneRenderer texture = new DebugPlaneRenderer();
                    texture.debugPlanePrefab = FEMnetTextures;
                    // maxDistance is 1.75 times the cell size, so a 0.5 cell gives 0.875. The
                    // texture is drawn from Positions and Colors under ModelRoot and parented
                    // under the root for this field.
                    texture.maxDistance = 0.75f * radius + radius;
                    texture.RenderField(no_Lines_Or_Mesh_.Positions,
                        no_Lines_Or_Mesh_.Colors, ModelRoot, computeShaderTextures, 2048, valueForGPU_Displacement, yDimensionsViewer,
                        displasment.transform);

                    // SummaDim is twice the mean of ComputeAbsDeviation over Values, and the shown
                    // text is rounded to four decimals.
                    SummaDim = no_Lines_Or_Mesh_.Values.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviation)) * 2 / no_Lines_Or_Mesh_.Values.Count;

                    ProgibPokazatel.text = Math.Round(SummaDim, 4).ToString();

                    break;

                case "My":

                    float _maxA = (no_Lines_Or_Mesh_.Values.Max() - 5) * 20 * kzapDlyaV;
                    float _minA = (no_Lines_Or_Mesh_.Values.Min() - 5) * 20 * kzapDlyaV;

                    var valueForGPU_My = _minA.ToString() + BarKeys.StringTable.qr() + _maxA.ToString();

                    DebugPlaneRenderer textureMy = new DebugPlaneRenderer();
                    textureMy.debugPlanePrefab = FEMnetTextures;
                    textureMy.maxDistance = 0.75f * radius + radius;
                    textureMy.RenderField(no_Lines_Or_Mesh_.Positions,
                        no_Lines_Or_Mesh_.Colors, ModelRoot, computeShaderTextures, 2048, valueForGPU_My, yDimensionsViewer,
                        MomentXRoot.transform);

                    // SummaMx is the absolute mean of ComputeSignedDeviation and SummaAbsMx the
                    // mean of ComputeAbsDeviationAlt, each shown rounded to four decimals.
                    SummaMx = Math.Abs(no_Lines_Or_Mesh_.Values.Sum(new Func<float, float>(DelegateCache.Instance.ComputeSignedDeviation)) / no_Lines_Or_Mesh_.Values.Count);

                    MxPokazatel.text = Math.Round(SummaMx, 4).ToString();

                    SummaAbsMx = no_Lines_Or_Mesh_.Values.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviationAlt)) /
                                 no_Lines_Or_Mesh_.Values.Count;

                    MxAbsPokazatel.text = Math.Round(SummaAbsMx, 4).ToString();

                    break;

                case "Mx":

                    float _maxMx = (no_Lines_Or_Mesh_.Values.Max() - 5) * 20 * kzapDlyaV;
                    float _minMx = (no_Lines_Or_Mesh_.Values.Min() - 5) * 20 * kzapDlyaV;

                    var valueForGPU_Mx = _minMx.ToString() + BarKeys.StringTable.qr() + _maxMx.ToString();

                    DebugPlaneRenderer textureMx = new DebugPlaneRenderer();
                    textureMx.debugPlanePrefab = FEMnetTextures;
                    textureMx.maxDistance = 0.75f * radius + radius;
                    textureMx.RenderField(no_Lines_Or_Mesh_.Positions,
                        no_Lines_Or_Mesh_.Colors, ModelRoot, computeShaderTextures, 2048, valueForGPU_Mx, yDimensionsViewer,
                        MomentYRoot.transform);

                    // SummaMy is the absolute mean of ComputeSignedDeviationAlt and SummaAbsMy the
                    // mean of ComputeAbsDeviationThird, each shown rounded to four decimals.
                    SummaMy = Math.Abs(no_Lines_Or_Mesh_.Values.Sum(new Func<float, float>(DelegateCache.Instance.ComputeSignedDeviationAlt)) / no_Lines_Or_Mesh_.Values.Count);

                    MyPokazatel.text = Math.Round(SummaMy, 4).ToString();

                    SummaAbsMy = no_Lines_Or_Mesh_.Values.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviationThird)) /
                                 no_Lines_Or_Mesh_.Values.Count;

                    MyAbsPokazatel.text = Math.Round(SummaAbsMy, 4).ToString();

                    break;
            }
        }
    }

    /// <summary>
    /// Passes its arguments unchanged to CalculateAndPlotFEMwithColorsAndScale, as does the method
    /// below.
    /// </summary>
    void averagePostproback(float pointDiametr, double[][] build, string nameEncrypt, float totalHeight)
    {
        CalculateAndPlotFEMwithColorsAndScale(pointDiametr, build, nameEncrypt, totalHeight);
    }

    void IzgotovleniedDiagramNagruzok(float pointDiametr, double[][] build, string nameEncrypt, float totalHeight)
    {
        CalculateAndPlotFEMwithColorsAndScale(pointDiametr, build, nameEncrypt, totalHeight);
    }

    #region saveFEM

    /// <summary>
    /// Writes usingFEM to persistentDataPath/FEM/femData.txt, replacing any earlier file. Each
    /// non-null row becomes one line holding every value except the last two, in three-decimal
    /// invariant format and separated by spaces. Null rows produce no line, and rows of two or
    /// fewer values produce an empty line. Example: {1.23456, 2, 3, 4} becomes "1.235 2.000".
    /// </summary>
    public void SaveFEMdatas(double[][] usingFEM)
    {

        if (usingFEM == null)
        {
            UnityEngine.Debug.Log("DatasFEM is empty");
            return;
        }

        string directoryPath = Application.persistentDataPath + "/FEM";

        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        string filePath = Path.Combine(directoryPath, "femData" + ".txt");

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < usingFEM.Length; i++)
        {
            if (usingFEM[i] != null)
            {
                int arrayLength = usingFEM[i].Length - 2;
                if (arrayLength < 0)
                {
                    arrayLength = 0;
                }

                StringBuilder sbSum = new StringBuilder();
                for (int j = 0; j < arrayLength; j++)
                {
                    string formattedString = usingFEM[i][j].ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                    sbSum.Append(formattedString);
                    if (j < arrayLength - 1)
                    {
                        sbSum.Append(" ");
                    }
                }
                sb.AppendLine(sbSum.ToString());

            }
        }

        File.WriteAllText(filePath, sb.ToString());
        UnityEngine.Debug.Log("Сохранение файла: " + filePath);
    }
    #endregion

    /// <summary>
    /// Each of these five methods returns a new ChildNameParser built with 0 and bound to this
    /// controller and the given plane. Nothing runs until the returned iterator is stepped, and
    /// every call gets its own instance.
    /// </summary>
    private IEnumerator LoadPilonsAndCreateVoronoyZoneMesh(GameObject visPlane)
    {
        return new ChildNameParser(0) { Owner = this, Target = visPlane };
    }

    private IEnumerator ShowPanelRoutine(GameObject visPlane)
    {
        return new ChildNameParser(0) { Owner = this, Target = visPlane };
    }

    private IEnumerator smotret1(GameObject visPlane)
    {
        return new ChildNameParser(0) { Owner = this, Target = visPlane };
    }

    private IEnumerator bcq(GameObject visPlane)
    {
        return new ChildNameParser(0) { Owner = this, Target = visPlane };
    }

    private IEnumerator NapravlenieDiagram(GameObject visPlane)
    {
        return new ChildNameParser(0) { Owner = this, Target = visPlane };
    }

    #endregion

    #region NeroNetwork

    /// <summary>
    /// Loads the named weight set into the four weight matrices and four bias vectors stored on
    /// this controller; as out arguments they are replaced on every call.
    /// </summary>
    private void LoadNeroNetforFEM()
    {
        LoadNetworkWeights
            (@"newNeroV1_21072023_1.77e-05",
                out weights1My,
                out weights2My,
                out weights3My,
                out weights4My,
                out bias1My,
                out bias2My,
                out bias3My,
                out bias4My);
    }

    void LoadMyNetworkWeights()
    {
        LoadNeroNetforFEM();
    }

    /// <summary>
    /// Метод для вычисления весов и смещений нейронной сети
    /// </summary>
    /// <param name="input">Имя файла весов</param>
    /// <param name="weights1My">Ссылка на двумерный массив весов на первом слое</param>
    /// <param name="weights2My">Ссылка на двумерный массив весов на втором слое</param>
    /// <param name="weights3My">Ссылка на двумерный массив весов на третьем слое</param>
    /// <param name="weights4My">Ссылка на двумерный массив весов на четвертом слое</param>
    /// <param name="bias1My">Ссылка на одномерный массив сдвига на первом слое</param>
    /// <param name="bias2My">Ссылка на одномерный массив сдвига на втором слое</param>
    /// <param name="bias3My">Ссылка на одномерный массив сдвига на третьем слое</param>
    /// <param name="bias4My">Ссылка на одномерный массив сдвига на четвертом слое</param>
    private void CalculateWeights(
        string input,
        out double[,] weights1My,
        out double[,] weights2My,
        out double[,] weights3My,
        out double[,] weights4My,
        out double[] bias1My,
        out double[] bias2My,
        out double[] bias3My,
        out double[] bias4My)
    {
        // Both lists come from the same base name with Weights or Bias appended. Only their first
        // four entries are used, and a list with fewer than four throws.
        List<double[,]> datas = ReadMatrixSheets(input + "Weights");
        List<double[]> datasBias = ReadSheetRows(input + "Bias");

        weights1My = datas[0];
        weights2My = datas[1];
        weights3My = datas[2];
        weights4My = datas[3];

        bias1My = datasBias[0];
        bias2My = datasBias[1];
        bias3My = datasBias[2];
        bias4My = datasBias[3];
    }

    #endregion

    /// <summary>
    /// Samples a grid over the mesh bounds in x and z at the given step, 0.01 below the bottom of
    /// the bounds. Each point for which CountMeshHits on the target's collider returns exactly 1 is
    /// added to PointBuffer. Example: bounds 1.05 wide with step 0.1 give CeilToInt(10.5) = 11
    /// columns at offsets 0 to 1.0. Without a MeshFilter nothing is added.
    /// </summary>
    public void CollectPointsInsideMesh(GameObject target, float step)
    {
        MeshCollider meshCollider = target.GetComponent<MeshCollider>();
        MeshFilter meshFilter = target.GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            Mesh mesh = meshFilter.sharedMesh;
            for (int x = 0; x < Mathf.CeilToInt(mesh.bounds.size.x / step); x++)
            {
                for (int z = 0; z < Mathf.CeilToInt(mesh.bounds.size.z / step); z++)
                {
                    Vector3 point = new Vector3(mesh.bounds.min.x + x * step, mesh.bounds.min.y - 0.01f, mesh.bounds.min.z + z * step);
                    if (CountMeshHits(meshCollider, point) == 1)
                    {
                        PointBuffer.Add(point);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Points from repeated calls accumulate in PointBuffer until the plotting step clears it.
    /// </summary>
    void FillSlabPoints(GameObject target, float step)
    {
        CollectPointsInsideMesh(target, step);
    }
}
