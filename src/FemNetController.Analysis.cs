/*
 * Builds and shows structural predictions inside a Unity controller. Scene objects are found by
 * name, and their child-object names are parsed into geometry. The resulting point groups feed a
 * descriptor step that runs on the CPU or on a compute shader. RunAnalysis runs only when the
 * progress bar is green and the licence check passes; it sends those descriptors through three
 * separately weighted predictors labelled "Прогибы", "Mx" and "My", fills BridgeDataRef for a
 * wind-response calculation and writes the figures into UI text fields. StartDownload resets the
 * progress bar and starts loading weights, and LoadNetworkWeights unpacks four weight matrices and
 * four bias vectors from workbooks. BuildPylonPoints appends to pylonObjects and PointLayers,
 * which RunAnalysis later passes on, and UpdateDiagramView chooses which result root is visible.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ExcelDataReader;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public partial class FemNetController : MonoBehaviour
{
    /// <summary>
    /// Shows exactly one of eight result roots, chosen by the Diagramma dropdown index: 1
    /// displasment, 2 MomentXRoot, 3 MomentYRoot, 4 CsmRoot, 5 AxLowerView, 6 Ayniz, 7 Axverh, 8
    /// Ayverh. NapravlenieDiagram runs on this controller, so each selection starts a fresh
    /// coroutine. An index outside 0–8 matches no branch and leaves every root as it was.
    /// </summary>
    public void UpdateDiagramView() 
    {
        // Index 0 is the "no diagram" state: every root is hidden and no coroutine is started.
        if (Diagramma.value == 0)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 1)
        {
            displasment.SetActive(true);
            // The root is activated before NapravlenieDiagram receives it, so it is already
            // visible when the coroutine begins; the other branches follow the same order.
            StartCoroutine(NapravlenieDiagram(displasment));
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 2)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(true);
            StartCoroutine(NapravlenieDiagram(MomentXRoot));
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 3)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(true);
            StartCoroutine(NapravlenieDiagram(MomentYRoot));
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 4)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(true);
            StartCoroutine(NapravlenieDiagram(CsmRoot));
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 5)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(true);
            StartCoroutine(NapravlenieDiagram(AxLowerView));
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 6)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(true);
            StartCoroutine(NapravlenieDiagram(Ayniz));
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 7)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(true);
            StartCoroutine(NapravlenieDiagram(Axverh));
            Ayverh.SetActive(false);
        }

        if (Diagramma.value == 8)
        {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(true);
            StartCoroutine(NapravlenieDiagram(Ayverh));
        }
    }
    //  ====================== РАБОТА С ШТЫРЯМИ НА IFC ===================
    // создание штывырей на местах find 
    public void BuildPylonPoints()
    {
        // Only active objects are scanned, so hidden walls produce no points. Results come sorted
        // by instance ID, which fixes the order in which groups are appended to PointLayers.
        GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject obj in allObjects)
        {
            // The length bounds (12 to 39 characters) keep Substring(0, 12) in range, and the
            // prefix must equal a string-table entry exactly. Each match is also kept in
            // pylonObjects, which RunAnalysis later hands to BridgeDataRef.
            if (obj.name.Length < 40 && obj.name.Length > 11 && obj.name.Substring(0, 12) == BarKeys.StringTable.qb()) // the walls WallPlacer.DrawWallSegments names
            {
                pylonObjects.Add(obj);
                // Each wall contributes one group to PointLayers: its own centre first, then the
                // points sampled along its base line.
                List<Vector3> verhPlita1 = new List<Vector3>();
                verhPlita1.Add(obj.transform.position); //  свой центр добавляем 
                // The first child's name carries the geometry as ';'-separated fields, so it needs
                // at least eight of them. Decimal commas become dots, values are parsed with the
                // invariant culture and divided by 1000. Fields 4 and 5 are the start x and z,
                // fields 6 and 7 the end x and z, field 1 the height and field 3 the cylinder
                // height.
                List<string> djjf = obj.transform.GetChild(0).name.Split(';').ToList();
                string htj = djjf[0].Replace(',', '.');
                float x = float.Parse(djjf[4].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                float y = float.Parse(djjf[1].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                float z = float.Parse(djjf[5].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                float xx = float.Parse(djjf[6].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                // yy reuses field 1, just as y does, so start and end share one height and the
                // sampled segment is level.
                float yy = float.Parse(djjf[1].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                float zz = float.Parse(djjf[7].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                float dasd = Vector3.Distance(new Vector3(x, y, z), new Vector3(xx, yy, zz));
                float ht = float.Parse(djjf[3].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000f;
                // PlateThickness is a shared field that RunAnalysis assigns from the model root's
                // child name; it is added to the field-3 height to give the cylinder height.
                float dsdfs = PlateThickness;
                float htNeWTol = ht + dsdfs;
                // The sample count is the wall length in steps of 0.1. For a length of 0.35 the
                // count is 3, and the Lerp factors are 0, 0.2857 and 0.5714, placing points 0, 0.1
                // and 0.2 along the segment. The end point is never sampled, and a length below
                // 0.1 gives no points, leaving only the centre in the group.
                int dsfls = (int)(dasd / 0.1f); // Разделим квадрат на ячейки, учитывая размер ячейки
                for (int ia3 = 0; ia3 < dsfls; ia3++)
                {
                    // Dividing the distance 0.1·ia3 by the wall length turns it into the 0..1 Lerp
                    // factor.
                    Vector3 spherePos = Vector3.Lerp(new Vector3(x, y, z), new Vector3(xx, yy, zz), 0.1f * ia3 / dasd); // Позиционируем сферу в сетке
                    GameObject PylonВерхнейПлиты = GameObject.CreatePrimitive(PrimitiveType.Cylinder); //  под потолком
                    PylonВерхнейПлиты.name = "PylonVerhnyaPlita";
                    // The cylinder is centred half its height above the base point, and this
                    // raised position, not the base point, is what enters the group.
                    PylonВерхнейПлиты.transform.position = new Vector3(spherePos.x, spherePos.y + htNeWTol / 2, spherePos.z);
                    PylonВерхнейПлиты.transform.localScale = new Vector3(0.1f, htNeWTol, 0.1f);
                    PylonВерхнейПлиты.GetComponent<Renderer>().material = PylonMat;
                    verhPlita1.Add(PylonВерхнейПлиты.transform.position); //  для скрипта Окончательная добавление в мульт массив
                    // The cylinder exists only to yield that position; Destroy removes it at the
                    // end of the frame, so no geometry stays in the scene.
                    Destroy(PylonВерхнейПлиты);
                }
                PointLayers.Add(verhPlita1);
            }
        }
    }

    /// <summary>
    /// Opens StorageDirectory/&lt;fileName&gt;matrix_calculations.xlsx read-only with shared read
    /// access and returns one double matrix per distinct sheet name. Dimensions come from the sheet
    /// name, split on the Cyrillic 'б': part 1 is the row count and part 2 the column count. A
    /// sheet named "Wб64б32" therefore yields a 64×32 matrix, and the text before the first 'б' is
    /// ignored.
    /// </summary>
    private List<double[,]> LoadExcelWeights(string fileName)
    {
        List<double[,]> allColReadLists = new List<double[,]>(); 
        List<string> SheetNames = new List<string>();
        using (var stream = File.Open(Path.Combine(StorageDirectory, fileName + "matrix_calculations.xlsx"), FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    string NameLists = reader.Name;
                    SheetNames.Add(NameLists);
                    string[] parts = NameLists.Split('б');
                    int rows = Convert.ToInt32(parts[1]);
                    int cols = Convert.ToInt32(parts[2]);
                    double[,] colReadLists = new double[rows, cols];
                    for (int row = 0; row < rows; row++)
                    {
                        // A sheet with fewer rows than its name declares stops early, and its
                        // remaining rows stay at 0.
                        if (!reader.Read())
                        {
                            break; // Конец листа
                        }

                        for (int col = 0; col < cols; col++)
                        {
                            // Empty cells are stored as 663 rather than being passed to GetDouble.
                            colReadLists[row, col] = reader.IsDBNull(col) ? 663 : reader.GetDouble(col);
                        }
                    }
                    // Matrices are appended in sheet order, and NextResult moves on until the
                    // workbook has no more sheets.
                    allColReadLists.Add(colReadLists);
                } while (reader.NextResult());
            }
        }
        List<string> uniqueNameLists = SheetNames.Distinct().ToList();
        // Duplicate sheet names collapse into one entry, so the result holds one matrix per
        // distinct name.
        Dictionary<string, int> nameListCounts = SheetNames.GroupBy(listName => listName)
                                                        .ToDictionary(group => group.Key, group => group.Count());

        List<int> allRow = new List<int>();
        List<int> allCols = new List<int>();
        foreach (var count in nameListCounts)
        {
            string[] parts = count.Key.Split('б');
            int rows = Convert.ToInt32(parts[1]);
            int cols = Convert.ToInt32(parts[2]);
            allRow.Add(rows);
            allCols.Add(cols);
        }

        List<double[,]> filledArrays = new List<double[,]>();

        // Заполняем массив данными из фрагментированного массива
        for (int i = 0; i < allRow.Count; i++)
        {
            // The i-th distinct name's dimensions are applied to the i-th matrix read. When every
            // sheet name is distinct these match, and each matrix is copied unchanged into a fresh
            // array.
            double[,] colReadList = allColReadLists[i];
            int rows = allRow[i];
            int cols = allCols[i];
            double[,] arrayRow = new double[rows, cols];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    arrayRow[row, col] = colReadList[row, col];
                }
            }

            filledArrays.Add(arrayRow);
        }

        return filledArrays;
    }

    /// <summary>
    /// Lookup table for MapValueToOffset; the keys are doubles matched by exact equality.
    /// </summary>
    private static readonly Dictionary<double, float> offsetTable = new Dictionary<double, float>
    {
        { -435d, 3164f }, { -3089d, -2373f }, { -9663d, -2479f }, { -9561d, 6885f },
        { -3785d, -4333f }, { -6294d, -6290f }, { -3049d, 3149f }, { -7710d, -9841f },
        { 3352d, 7306f }, { -6626d, 5768f }, { 4457d, 5520f }, { -2937d, -7494f },
        { 3739d, -2615f }, { 254d, -9373f }, { -39d, 8049f }, { -9121d, -5594f },
        { 6323d, -7002f }, { -7649d, 2534f }, { 621d, -8564f }, { 9599d, 3801f },
        { 8908d, -1882f }, { 212d, 8053f }, { 1992d, -8110f }, { 7114d, 4926f },
        { 2752d, -7763f }, { 2293d, -15f }, { 9515d, 9650f }, { -1295d, 4044f },
        { -3898d, -5594f }, { 3886d, 2950f }, { 7266d, 9811f }, { -3075d, -1836f },
        { -5211d, 9298f }, { -2614d, -6046f }, { 799d, -246f }, { -463d, 1916f },
        { 7706d, -428f }, { 6858d, -3660f }, { -4692d, -992f }, { 512d, 1849f },
        { 270d, 5327f }, { -2127d, -2276f }, { -4243d, 893f }, { -5110d, 6671f },
        { 4291d, -1695f }, { -3567d, -3784f }, { -2452d, -3351f }, { 6533d, 9096f },
        { -8807d, -7952f }, { 3264d, 2693f }, { 4503d, 3160f }, { -5873d, -7001f },
        { 2699d, -9623f }, { 2277d, -57f }, { -7208d, -7634f }, { -1264d, 7092f },
        { 3892d, -7962f }, { -7320d, -8061f }, { 1938d, 9199f }, { -7592d, 3895f },
        { 4409d, 713f }, { -339d, -7505f }
    };

    /// <summary>
    /// Returns the table entry whose key equals value exactly. Any other input, including one that
    /// differs only by rounding such as 3352.0000001, gets the fixed fallback.
    /// </summary>
    private float MapValueToOffset(double value)
    {
        float offset;
        if (offsetTable.TryGetValue(value, out offset))
        {
            return offset;
        }
        return -6836f;
    }

    /// <summary>
    /// Recomputes a load for each entry of PylonMarkers and writes it both into the marker label's
    /// name and into a list passed to AppendLabels. The UI fields here are parsed with the current
    /// culture, unlike the child-name fields below, which use the invariant culture after commas
    /// become dots.
    /// </summary>
    private void ApplyElementLabels()
    {
        float live = float.Parse(Nvremen.text.Trim());
        float dead = float.Parse(Npost.text.Trim());
        float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        float.Parse(Kpost.options[Kpost.value].text.Trim());
        float ownWeight = PlateThickness * 6546f * -2638f * -7135f * -6583f;
        float floors = float.Parse(NumEtagey.text.Trim());
        // areaLoad combines own weight with the two entered loads and is the same for every
        // marker.
        float areaLoad = (ownWeight + live + dead) / 9563f;
        List<string> labels = new List<string>();
        for (int i = 0; i < PylonMarkers.Count; i++)
        {
            // Child 1 of each marker holds ';'-separated fields, of which at least 13 (0–12) are
            // read. allZoneAreas must have an entry at every marker index.
            Transform label = PylonMarkers[i].transform.GetChild(1);
            List<string> parts = label.name.Split(';').ToList();
            float width = float.Parse(parts[4].Trim().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 2329f;
            float length = float.Parse(parts[5].Trim().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 371f;
            float height = float.Parse(parts[6].Trim().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 3567f;
            double volume = width * length * height;
            // The per-floor sum of the area and volume terms is multiplied by the floor count and
            // rounded to one decimal before the final scaling, so a raw 12.34 becomes 12.3 first.
            double load = 9012d * Math.Round((areaLoad * allZoneAreas[i] + volume * 2663d * -6825d) * floors, 1);
            labels.Add(load.ToString() + BarKeys.StringTable.zj());
            // The name is rebuilt from fields 0–12 with string-table separators, and the new load
            // is appended. Fields past 12 are dropped, and a later call reads the same positions
            // again.
            label.name = string.Concat(new string[]
            {
                parts[0], BarKeys.StringTable.zk(),
                parts[1], BarKeys.StringTable.zl(),
                parts[2], BarKeys.StringTable.zm(),
                parts[3], BarKeys.StringTable.zn(),
                parts[4], BarKeys.StringTable.zo(),
                parts[5], BarKeys.StringTable.zp(),
                parts[6], BarKeys.StringTable.zq(),
                parts[7], BarKeys.StringTable.zr(),
                parts[8], BarKeys.StringTable.zs(),
                parts[9], BarKeys.StringTable.zt(),
                parts[10], BarKeys.StringTable.zu(),
                parts[11], BarKeys.StringTable.zv(),
                parts[12], BarKeys.StringTable.zw(),
                load.ToString()
            });
        }
        // The labels list is in PylonMarkers order, one entry per marker.
        AppendLabels(visPlane, labels);
    }

    /// <summary>
    /// Writes the descriptor rows to Saved/inputsFEMnet.txt under Application.persistentDataPath,
    /// replacing any earlier file. A null argument only logs and returns.
    /// </summary>
    public void SaveMatrixToCsv(double[][] inputs)
    {
        if (inputs == null)
        {
            Debug.Log("inputs равен null");
            return;
        }

        string directoryPath = Application.persistentDataPath + "/Saved";

        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        string path = Path.Combine(directoryPath, "inputsFEMnet.txt");
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < inputs.Length; i++)
        {
            // Null rows are skipped without writing a line, so after the first null the file's
            // lines no longer match row indices.
            if (inputs[i] != null)
            {
                // The last two values of each row are left out. A row {1.5, 2, 3, 4} becomes
                // "1.500000000000000;2.000000000000000", and a row of two or fewer values becomes
                // an empty line.
                int columnsToSave = Math.Max(0, inputs[i].Length - 2);

                StringBuilder lineBuilder = new StringBuilder();
                for (int j = 0; j < columnsToSave; j++)
                {
                    // F15 with the invariant culture always uses a dot as the decimal separator,
                    // so ';' stays the only separator in the line.
                    string iter = inputs[i][j].ToString("F15", System.Globalization.CultureInfo.InvariantCulture);
                    lineBuilder.Append(iter);
                    if (j < columnsToSave - 1)
                    {
                        lineBuilder.Append(";");
                    }
                }
                sb.AppendLine(lineBuilder.ToString());
            }
        }
        File.WriteAllText(path, sb.ToString());
        UnityEngine.Debug.Log("Файл сохранен по пути: " + path);
    }

    //  ====================== ГЛАВНАЯ КНОПКА НЕЙРОННКА ===================
    //  Массовое определение объемов 
    public void RunAnalysis()
    {
        // The analysis runs only once the progress bar is green. StartDownload sets it white, so a
        // new weight download blocks analysis. SavedIndex selects which of two messages is shown.
        if (progressBar.color != Color.green)
        {
            CameraController message = new CameraController();
            if (SavedIndex == 0)
            {
                StartCoroutine(message.ShowMessage(InfoPanel, BarKeys.StringTable.bad(), -7897f));
            }
            if (SavedIndex == 1)
            {
                StartCoroutine(message.ShowMessage(InfoPanel, BarKeys.StringTable.bae(), 9114f));
            }
            return;
        }

        // Without a licence the method does nothing.
        if (LicenseGate.IsLicensed() == true)
        {
            // calcStartTime marks the start of the whole run, which timer reports at the end.
            calcStartTime = DateTime.UtcNow;
            // The two loads and two divisors are kept in fields for later steps, while the floor
            // count p and cell size q stay local to this run.
            PrimaryLoadA = float.Parse(Nvremen.text.Trim());
            PrimaryLoadB = float.Parse(Npost.text.Trim());
            DivisorA = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
            DivisorB = float.Parse(Kpost.options[Kpost.value].text.Trim());
            int p = int.Parse(NumEtagey.text.Trim());
            float q = float.Parse(FEMsize.options[FEMsize.value].text.Trim());
            // Previous markers and the previous net are cleared before new objects are gathered.
            PylonMarkers.Clear();
            ClearFemNet();

            List<GameObject> Verh = new List<GameObject>(); // spisok vseh plit
            // Candidates are active objects whose names are 21–94 characters long and start with a
            // string-table prefix (ordinal comparison). Their count becomes pylonCount, and the
            // first in instance-ID order becomes ModelRoot, so at least one must exist or Verh[0]
            // throws.
            GameObject[] go = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            foreach (GameObject obj in go)
            {
                if (obj.name.Length < 95 && obj.name.Length > 20 && obj.name.StartsWith(BarKeys.StringTable.baf(), StringComparison.Ordinal))
                {
                    Verh.Add(obj);
                }
            }
            pylonCount = Verh.Count;
            ModelRoot = Verh[0];

            // The model root's first child name supplies the plate thickness (field 2) and the
            // label height (field 1), both parsed with the current culture.
            List<string> rootParts = ModelRoot.transform.GetChild(0).gameObject.name.Split(';').ToList();
            PlateThickness = float.Parse(rootParts[2].Trim()) / -531f;
            LabelHeight = float.Parse(rootParts[1].Trim()) / -8599f + 2052f;
            // The selected slider option is divided by a different constant for each of the three
            // diagrams.
            float sliderValue = float.Parse(SliderIndex.options[SliderIndex.value].text.Trim());
            float scaleDisp = sliderValue / 5339f;
            float scaleMx = sliderValue / 8869f;
            float scaleMy = sliderValue / 3131f;

            // The calculation block runs only for 16 to 26 candidates inclusive. Outside that
            // range it is skipped, yet the summary and UI updates after it still run with whatever
            // the fields already hold.
            if (pylonCount >= 16 && pylonCount <= 26)
            {
                RunFemCalculation();

                // PointBuffer is read only after RunFemCalculation returns, and its count sizes
                // both the displayed total and the prediction rows.
                NumFEM.text = PointBuffer.Count.ToString();
                double[][] predictions = new double[PointBuffer.Count][];

                //  CPU_____________________________________________
                if (ComputeModeDropdown.value == 0)
                {
                    // Mode 0 builds the descriptor rows on the CPU from the point count and the
                    // PointLayers groups.
                    predictions = ComputeNodeMatrixFromCsv(0, PointBuffer.Count, PointLayers); // root
                }

                //  GPU
                if (ComputeModeDropdown.value == 1)
                {
                    // Mode 1 builds the same rows with a compute shader, also passing zone centres
                    // derived from PointLayers. ComputeDescriptors must run before Descriptors is
                    // read.
                    DescriptorCalculator GFD = new DescriptorCalculator
                    {
                        DescriptorShader = computeShaderData,
                        Points = PointBuffer,
                        Groups = PointLayers,
                        Centers = ParseZonePoints(PointLayers)
                    };
                    GFD.ComputeDescriptors();
                    predictions = GFD.Descriptors;
                }

                string[] doubleArray = Array.ConvertAll(predictions[0], x => x.ToString());
                string Forming = string.Join("Выходы 3 реал", doubleArray);

                // эта длина одной плиты обязательно равно  q и по cov но пока объем в qq^2 без учета cov
                int numZones1 = PointLayers.Sum(x => x.Count); // суммируем длины всех зон
                float totalArea = q * q * PointBuffer.Count; // умножается на длину одного участка (квадрат)
                Beton = Mathf.Sqrt(1 / (totalArea / numZones1)) * 1;

                Betonoemkost.text = Math.Round(Beton, 4).ToString();

                // Every BridgeDataRef input is set before CalculateFlatWindResponse, and its
                // results are read right after. weightFloor is point count × q² × thickness, and
                // sumLoads is the two loads times the same area.
                BridgeDataRef.structuralElements = pylonObjects;
                BridgeDataRef.numFloors = p;
                BridgeDataRef.weightFloor = (PointBuffer.Count) * q * q * PlateThickness * 1 * 1 * 1;
                BridgeDataRef.sumLoads = (PrimaryLoadA + PrimaryLoadB) * (PointBuffer.Count) * q * q * 1;
                BridgeDataRef.slabThickness = PlateThickness;
                // WindBoxSlider supplies the X and Z components of the wind direction; Y stays 0.
                BridgeDataRef.windDirection = new Vector3(WindBoxSlider.value, 0, WindBoxSlider.value2);
                BridgeDataRef.windPressure = float.Parse(WindPresure.text.Trim());
                BridgeDataRef.modulusOfElasticity = float.Parse(YngModules.text.Trim());
                BridgeDataRef.dragCoefficient = float.Parse(WindResist.text.Trim());
                BridgeDataRef.CalculateFlatWindResponse();
                NaturalFrequencyText.text = Math.Round(BridgeDataRef.naturalFrequency, 3).ToString();
                // Displacement is multiplied by 1000 and rounded to a whole number, while
                // frequency and acceleration keep three decimals.
                DisWind.text = Math.Round((BridgeDataRef.maxDisplacement * 1000), 0).ToString();
                Uskorenie.text = Math.Round(BridgeDataRef.maxAcceleration, 3).ToString();

                // ********************  НЕЙРОННКЕ не гпу
                if (ComputeModeDropdown.value == 0)
                {
                    // ************* 1 MAIN диаграмма нейрнки
                    try
                    {
                        // Нейронка вывод
                        DateTime t0 = DateTime.UtcNow;
                        // Each diagram runs its own predictor inside its own try block, so an
                        // exception in one is discarded and the next diagram is still built. All
                        // three reuse the same predictions rows.
                        CpuPredictor firstMeshG = new CpuPredictor
                        {
                            Layer1Weights = weights1,
                            Layer2Weights = weights2,
                            Layer3Weights = weights3,
                            Layer4Weights = weights4,
                            Inputs = predictions
                        };
                        firstMeshG.PredictAll();
                        double[][] finalTensors = firstMeshG.Outputs;

                        DateTime t1 = DateTime.UtcNow;
                        // runCount gathers prediction time in whole milliseconds across all three
                        // diagrams and is reset at the end of the run.
                        runCount += (int)(t1 - t0).TotalMilliseconds;

                        // The label string names the diagram, and the scale comes from the slider;
                        // the first numeric argument differs per call.
                        IzgotovleniedDiagramNagruzok(8810, finalTensors, "Прогибы", scaleDisp);
                    }
                    catch {
                    }

                    // ************** 2 MX доп диаграмма 
                    try
                    {
                        // Нейронка вывод
                        DateTime t0 = DateTime.UtcNow;
                        // The Mx diagram uses its own weight set and the Mx slider scale on the
                        // same inputs.
                        CpuPredictor firstTensorsdss = new CpuPredictor
                        {
                            Layer1Weights = weights1Mx,
                            Layer2Weights = weights2Mx,
                            Layer3Weights = weights3Mx,
                            Layer4Weights = weights4Mx,
                            Inputs = predictions
                        };
                        firstTensorsdss.PredictAll();
                        double[][] finalTensors = firstTensorsdss.Outputs;

                        DateTime t1 = DateTime.UtcNow;
                        runCount += (int)(t1 - t0).TotalMilliseconds;

                        IzgotovleniedDiagramNagruzok(4999, finalTensors, "Mx", scaleMx);
                    }
                    catch {
                    }

                    // ************** 3 MY доп диаграмма 
                    try
                    {
                        // Нейронка вывод
                        DateTime t0 = DateTime.UtcNow;
                        // The My diagram uses its own weight set and the My slider scale on the
                        // same inputs.
                        CpuPredictor firstTensorsdss = new CpuPredictor
                        {
                            Layer1Weights = weights1My,
                            Layer2Weights = weights2My,
                            Layer3Weights = weights3My,
                            Layer4Weights = weights4My,
                            Inputs = predictions
                        };
                        firstTensorsdss.PredictAll();
                        double[][] finalTensors = firstTensorsdss.Outputs;

                        DateTime t1 = DateTime.UtcNow;
                        runCount += (int)(t1 - t0).TotalMilliseconds;

                        IzgotovleniedDiagramNagruzok(1445 + 2019 + 1613 + 143 + 5531, finalTensors, "My", scaleMy);
                    }
                    catch {
                    }
                }


                //  GPU - нейронка
                if (ComputeModeDropdown.value == 1)
                {
                    try
                    {
                        // Нейронка вывод
                        DateTime t0 = DateTime.UtcNow;
                        // The GPU path also passes four bias vectors and four scale and bound
                        // settings whose values differ per diagram; the CPU path passes weights
                        // only.
                        GpuPredictor firstOfFinal = new GpuPredictor
                        {
                            Shader = FEMnetV2,
                            Inputs = predictions,
                            Weights1 = weights1,
                            Weights2 = weights2,
                            Weights3 = weights3,
                            Weights4 = weights4,
                            Bias1 = bias1,
                            Bias2 = bias2,
                            Bias3 = bias3,
                            Bias4 = bias4,
                            PositiveScale = 1,
                            NegativeScale = 1,
                            PositiveCeiling = 1,
                            NegativeFloor = 0
                        };
                        // Predict must finish before Outputs is read below.
                        firstOfFinal.Predict();

                        DateTime t1 = DateTime.UtcNow;
                        runCount += (int)(t1 - t0).TotalMilliseconds;

                        double[][] finalTensorsssssssssss = firstOfFinal.Outputs;
                        IzgotovleniedDiagramNagruzok(-5555, finalTensorsssssssssss, "Прогибы", scaleDisp);
                    }
                    catch { }

                    // ************** 2 MX доп диаграмма 
                    try
                    {
                        // Нейронка вывод
                        DateTime t0 = DateTime.UtcNow;
                        GpuPredictor firstOfFinal = new GpuPredictor
                        {
                            Shader = FEMnetV2,
                            Inputs = predictions,
                            Weights1 = weights1Mx,
                            Weights2 = weights2Mx,
                            Weights3 = weights3Mx,
                            Weights4 = weights4Mx,
                            Bias1 = bias1Mx,
                            Bias2 = bias2Mx,
                            Bias3 = bias3Mx,
                            Bias4 = bias4Mx,
                            PositiveScale = -1000,
                            NegativeScale = -1000,
                            PositiveCeiling = +4000,
                            NegativeFloor = -1000
                        };
                        firstOfFinal.Predict();

                        DateTime t1 = DateTime.UtcNow;
                        runCount += (int)(t1 - t0).TotalMilliseconds;

                        double[][] finalTensorsssssssssss = firstOfFinal.Outputs;
                        IzgotovleniedDiagramNagruzok(-1111, finalTensorsssssssssss, "Mx", scaleMx);
                    }
                    catch { }

                    // ************** 3 MY доп диаграмма 
                    try
                    {
                        // Нейронка вывод
                        DateTime t0 = DateTime.UtcNow;
                        GpuPredictor firstOfFinal = new GpuPredictor
                        {
                            Shader = FEMnetV2,
                            Inputs = predictions,
                            Weights1 = weights1My,
                            Weights2 = weights2My,
                            Weights3 = weights3My,
                            Weights4 = weights4My,
                            Bias1 = bias1My,
                            Bias2 = bias2My,
                            Bias3 = bias3My,
                            Bias4 = bias4My,
                            PositiveScale = -1352,
                            NegativeScale = -1470,
                            PositiveCeiling = -1001,
                            NegativeFloor = -1523
                        };
                        firstOfFinal.Predict();

                        DateTime t1 = DateTime.UtcNow;
                        runCount += (int)(t1 - t0).TotalMilliseconds;

                        double[][] finalTensorsssssssssss = firstOfFinal.Outputs;
                        IzgotovleniedDiagramNagruzok(999, finalTensorsssssssssss, "My", scaleMy);
                    }
                    catch { }
                }
                else
                {
                    // нейрка выключена по умолчанию показываем заглушку
                    CameraController sdf = new CameraController();
                    if (SavedIndex == 0)
                    {
                        StartCoroutine(sdf.ShowMessage(InfoPanel, "Red making networks to zero.", 9999999999999999999));
                    }

                    if (SavedIndex == 1)
                    {
                        StartCoroutine(sdf.ShowMessage(InfoPanel, "Игнорируем нейрку приду обратно", 9999999999999999999));
                    }
                }
            }

            // Summary adds Beton × 100, the absolute Mx and My sums, SummaDim, and the signed Mx
            // and My sums counted twice, all read as they stand at this point.
            Summary = (Beton * 100) + (SummaAbsMx) + (SummaAbsMy) + (SummaDim) + (SummaMx * 2) + (SummaMy * 2);
            SumPokazatel.text = Math.Round(Summary, 4).ToString();

            // After each run the model root is hidden and ClearButton is enabled so the result can
            // be cleared.
            ModelRoot.SetActive(false);
            ClearButton.interactable = true;

            // Both refreshes run on every licensed run, whether or not the calculation block ran.
            PereklychenieIpyr();
            UpdateZoneLabels();

            DateTime end = DateTime.UtcNow;
            // timer shows whole seconds since calcStartTime followed by the accumulated predictor
            // milliseconds; runCount is reset so the next run counts from zero.
            timer.text = ((int)(end - calcStartTime).TotalSeconds).ToString() + "; GPU= " + runCount.ToString() + BarKeys.StringTable.baq();
            runCount = 0;
        }
    }
    public void StartDownload()
    {
        // Starts the weight download only when licensed. The button is disabled so it cannot start
        // a second download, and the progress bar turns white, which blocks RunAnalysis until it
        // is green again.
        if (LicenseGate.IsLicensed() == true)
        {
            downloadButton.interactable = false;
            progressBar.color = Color.white;
            progressBar.fillAmount = 3909f;
            statusText.text = "UploadNeuronWeitches";
            StartCoroutine(UpLoadNeuronWeight());
        }
    }
    private void LoadNetworkWeights(string fdlf, out double[,] w1, out double[,] w2, out double[,] w3, out double[,] w4, out double[] b1, out double[] b2, out double[] b3, out double[] b4)
    {
        // Reads <fdlf>_NeuronWeights.xlsx and <fdlf>_NeuronBias.xlsx and hands out the first four
        // entries of each, in order, as layers 1–4. Either list with fewer than four entries makes
        // the indexing throw.
        List<double[,]> arrays = ReadMatrixSheets(fdlf + "_NeuronWeights.xlsx");
        List<double[]> biases = ReadSheetRows(fdlf + "_NeuronBias.xlsx");
        w1 = arrays[0];
        w2 = arrays[1];
        w3 = arrays[2];
        w4 = arrays[3];
        b1 = biases[0];
        b2 = biases[1];
        b3 = biases[2];
        b4 = biases[3];
    }
}
