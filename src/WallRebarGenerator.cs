/*
 * Turns analysis results into reinforcement data and displays in a Unity scene. Per-point values
 * move between the steps as rows of [value, x, z]. RunMomentToAsCompute turns moment rows into
 * required-steel and crack rows. BinZonesFromMoments bins steel rows onto a square grid and hands
 * the surviving zones to rebar creation. ApplyFieldTextures colours rows into diagram planes, and
 * ShowSelectedDiagram shows one of those diagrams at a time. Wall and support loads are carried
 * inside object names as ';'-separated records: ComputeWallLoads writes a total into field 12 of
 * each wall record, and ApplyPilonResults sums field 13 down each stack of supports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;

public partial class WallRebarGenerator : MonoBehaviour
{
    /// <summary>
    /// Nine diagram roots, switched on one at a time by ShowSelectedDiagram for Diagramma values 1
    /// (displasment) to 9 (Cracks). ApplyFieldTextures parents its rendered planes under the last
    /// five of them.
    /// </summary>
    public GameObject displasment;
    public GameObject MomentXDiagram;

    public GameObject MomentYDiagram;
    public GameObject CsmDiagram;
    public GameObject AxLowerDiagram;
    public GameObject Ayniz;
    public GameObject Axverh;
    public GameObject Ayverh;
    public GameObject Cracks;

    public TMP_Dropdown ProfileDropdown;
    public TMP_Dropdown Kzapasa;
    ///для расчета вычислений по определению площади фоновой арматуры
    public TMP_InputField CoverInput; ///для определения S арматуры zahitniy 80 или 50

    //для вывода расчетов фоновой арматуры

    public TMP_Dropdown DiamFona;
    public TMP_Dropdown ShagFon;

    /// <summary>
    /// для расчетов трещин
    /// </summary>
    public TMP_Dropdown TreshinaDiam;
    /// <summary>
    /// GetCrackGapFactor returns a nonzero factor only when the option text, after trimming, is
    /// exactly "0.2", "0.3" or "0.4".
    /// </summary>
    public TMP_Dropdown CrackGap;
    public TMP_Dropdown BetonPlate;
    public TMP_Dropdown ShagDop;
    //////для определения As на участке фона
    public Toggle FoundationToggle;
    /// <summary>
    /// для определения As на участке опоры по 8 данным
    /// </summary>
    public Toggle AsVerhX;
    /// <summary>
    /// для определения As на участке опоры по 8 данным
    /// </summary>
    public Toggle AsVerhY;
    /// <summary>
    /// для определения As на участке пролета между опорами по 8 данным
    /// </summary>
    public Toggle BottomXToggle;
    /// <summary>
    /// для определения As на участке пролета между опорами по 8 данным
    /// </summary>
    public Toggle BottomYToggle;
    public Toggle TrimToggle;

    public TMP_Dropdown Shirina;
    public Material PylonMat;
    public Material RebarMat;

    //построение сетки МКЭ
    public TMP_Dropdown resCSM;

    private DateTime lastUpdateTime;
    private int elapsedSeconds;
    public TextMeshProUGUI timer;
    public Button ClearButton;
    private float finishLoadA;
    private float finishLoadB;
    private float concreteCover;
    private float effectiveDepth;

    public TMP_InputField Nvremen; //Для расчета усилий в слабых осях нормативных значений от длительных временных нагрузок
    public TMP_InputField Npost;//Для расчета усилий в слабых осях нормативных значений от длительных постоянных нагрузок
    public TMP_Dropdown Kvremen;
    public TMP_Dropdown Kpost;
    /// <summary>
    /// ApplyFieldTextures parses the selected option text as a number to derive the colouring
    /// search range, so every option must be numeric.
    /// </summary>
    public TMP_Dropdown FEMsize;

    public SlabGrouper slabSupportFinder;

    private int SelectedMode;
    public int NumFEMiter;

    private double[,] WeightMatrix1;
    private double[,] WeightMatrix2;
    private double[,] WeightMatrix3;
    private double[,] WeightMatrix4;
    public double[] bias1;
    public double[] bias2;
    public double[] bias3;
    public double[] bias4;

    private double[,] WeightMatrixMx1;
    private double[,] WeightMatrixMx2;
    private double[,] WeightMatrixMx3;
    private double[,] WeightMatrixMx4;
    public double[] bias1Mx;
    public double[] bias2Mx;
    public double[] bias3Mx;
    public double[] bias4Mx;

    private double[,] WeightMatrixMy1;
    private double[,] WeightMatrixMy2;
    private double[,] WeightMatrixMy3;
    private double[,] WeightMatrixMy4;
    public double[] bias1My;
    public double[] bias2My;
    public double[] bias3My;
    public double[] bias4My;

    private double[][] ZoneMatrixA;
    private double[][] ZoneMatrixB;
    private double[][] SolutionNizX;
    private double[][] SolutionNizY;
    private double[][] SolutionVerhX;
    private double[][] SolutionVerhY;
    private double[][] SolutionExtra;
    public ComputeShader computeShader;
    public ComputeShader FEMnetV2;
    public ComputeShader computeShaderData;
    public ComputeShader computeShaderTextures;
    public ComputeShader VoronoiComputeShader;
    public GameObject FEMnetTextures;
    public TMP_Dropdown SliderIndex;

    public TMP_Dropdown Diagramma;
    public Shader SCMshader;
    public GameObject visPlane;

    public FemNetController FNE;   //FieldNetsEvaluation - интерфейс построений сеток и оценки их значений в точках. 
    public TextMeshProUGUI NumFEM;
    public RebarMerger PilonBuilder;
    public RebarGenerator3 RebarGenerator; //создание и перемещение арматуры (CreateGFRPRebar)
    public PolygonBarBuilder WallTrimmer; //Кнопка очистки арматуры и плоскостей (ClearDrowRebar)

    public GameObject SolveFon;
    public RangeSlider loadProgressSlider;
    /// <summary>
    /// ComputeWallLoads indexes this list by the same positions as ParentObjects, so an index that
    /// is missing here throws ArgumentOutOfRangeException there.
    /// </summary>
    public List<float> allZoneAreas = new List<float>();
    private float armSpacing;
    private float concreteHeight;
    private float armDiameter;
    private float barSpacingX;
    private float lateralLoadX;
    private float lateralLoadY;
    private float momentFactor;
    private float edgeOffset;
    private float fieldOffset;
    private float pilonOffset;
    private List<GameObject> pilonsKept;
    private List<GameObject> mainRebarObjects;
    private float crackWidth;
    private float crackDepth;
    private Vector3 CameraPosition;
    private Quaternion cameraRotation;
    public Image progressBar;
    public GameObject InfoPanel;

    /// <summary>
    /// Must contain the kernel "CSMAsCalc", which RunMomentToAsCompute dispatches.
    /// </summary>
    public ComputeShader momentToAsComputeShader;
    /// <summary>
    /// Must contain the kernel "BinPoints". When this is null, BinZonesFromMoments returns without
    /// doing any work.
    /// </summary>
    public ComputeShader binComputeShader;

    public Material zoneMaterial;
    private float pilonScale;
    /// <summary>
    /// Each entry's second child carries a ';'-separated record. ApplyPilonResults reads position,
    /// height and load from it and writes the summed load back.
    /// </summary>
    public List<GameObject> ListAllPilons = new List<GameObject>();
    /// <summary>
    /// ComputeWallLoads adds every wall it loads to this list.
    /// </summary>
    public List<GameObject> ListAllWalls = new List<GameObject>();

    public Material wallRebarMat;
    public WallMerger wallMeshCombiner;

    public TMP_Dropdown wallBetonKlassVert; ///для определения поправочного к Rs на верт нагрузку
    public TMP_Dropdown wallDminVert; ///для определения Rs на верт нагрузку
    public TMP_Dropdown wallDminHor; ///для определения Rs на гориз нагрузки
    public TMP_InputField wallZahitniy;
    public Toggle wallArmOptim;

    public PanelController PanerControl;

    /// <summary>
    /// Maps the crack-gap option to a factor by exact text match after trimming: "0.4" gives 1.25,
    /// "0.3" gives 1 and "0.2" gives 0.75. Any other text leaves the result at 0, and that 0 is
    /// returned.
    /// </summary>
    float GetCrackGapFactor()
    {
        float hghj = 0;
        string gtfh = CrackGap.options[CrackGap.value].text.Trim();
        if (gtfh == "0.4")
        {
            hghj = 1.25f;
        }
        if (gtfh == "0.3")
        {
            hghj = 1;
        }
        if (gtfh == "0.2")
        {
            hghj = 0.75f;
        }
        return hghj;
    }

    /// <summary>
    /// Adds a total of own weight and load to each wall record from index wallObjects.Count onward.
    /// Wf is scaled by 2500 and 1.1, the two user-entered loads are added, and the sum is divided
    /// by 1000. For Wf 0.2, Nvr 100 and Npt 200 that gives (550 + 100 + 200) / 1000 = 0.85 per unit
    /// of zone area.
    /// </summary>
    void ComputeWallLoads(float Wf)
    {
        // float.Parse throws FormatException on empty or non-numeric text, so both input fields
        // must hold a number before this runs.
        float Nvr = float.Parse(Nvremen.text.Trim());
        float Npt = float.Parse(Npost.text.Trim());
        float Kvr = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        float Kpt = float.Parse(Kpost.options[Kpost.value].text.Trim());
        float Wfinal = ((Wf * 1.0f * 1.0f * 2500.0f * 1.1f) + Nvr + Npt) / 1000.0f;
        // Only records from index wallObjects.Count onward are loaded. allZoneAreas must have an
        // entry for every such index. Calling this again adds the same objects to ListAllWalls
        // again; each analysis run starts from the empty list.
        for (int i = wallObjects.Count; i < ParentObjects.Count; i++)
        {
            ListAllWalls.Add(ParentObjects[i]);
            // The first child's name is a ';'-separated record. Fields 2 and 3 are read in
            // millimetres and converted to metres, and at least twelve fields must exist for the
            // rebuild below.
            List<string> dadsa = ParentObjects[i].transform.GetChild(0).name.Split(';').ToList();
            float h = float.Parse(dadsa[2].Trim()) / 1000.0f;
            float aw = float.Parse(dadsa[3].Trim()) / 1000.0f;
            float sdk = ParentObjects[i].transform.localScale.x;
            // Wall volume is height times the object's X scale times the thickness field. With h =
            // 3, scale 2 and aw = 0.2 this is 1.2, and the next line multiplies it by 2.5 and 1.1
            // to get 3.3.
            double Wwall = h * sdk * aw;
            // The zone share and the wall weight are summed, rounded to one decimal and negated.
            // With Wfinal 0.85, a zone area of 10 and the wall above, the result is -(8.5 + 3.3) =
            // -11.8.
            double Wtotal = -1.0d * Math.Round((Wfinal * allZoneAreas[i]) + (Wwall * 2.5 * 1.1f), 1);
            // The record is rebuilt from fields 0 to 11, with the total as field 12. Anything the
            // old name held after field 11 is replaced by this one value, so a repeated run
            // overwrites the earlier total.
            ParentObjects[i].transform.GetChild(0).name = dadsa[0] + ";" + dadsa[1] + ";" + dadsa[2] + ";" + dadsa[3] + ";" + dadsa[4] + ";" + dadsa[5] + ";" + dadsa[6] + ";" + dadsa[7] + ";" + dadsa[8] + ";" + dadsa[9] + ";" + dadsa[10] + ";" + dadsa[11] + ";" + Wtotal;

        }
    }

    /// <summary>
    /// Bins per-point steel areas onto a square grid over the object's collider bounds on the GPU.
    /// Occupied cells become zones, and zones that pass the area and size thresholds go to
    /// CreateRebarDasboard. Each input row is [As, x, z]. The method returns early when the object,
    /// shader, collider or points are missing, or when no cell gets a positive sum.
    /// </summary>
    public void BinZonesFromMoments(GameObject gameObject, float[][] pointsForLoadingsGFRP, float moduleA, float SearchRange, bool NepreryvniyArmir, float minGFRPShirina, float maxGFRPShirina, float stepGFRPShirina, int legnostGFRP)
    {
        if (!gameObject || binComputeShader == null || pointsForLoadingsGFRP == null || pointsForLoadingsGFRP.Length == 0)
            return;


        MeshCollider collider = gameObject.GetComponent<MeshCollider>();
        if (!collider)
            return;

        Bounds bounds = collider.bounds; //пределы объектов с их масштабом

        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        // Only the X and Z extents are used: the grid lies in the horizontal plane and Y plays no
        // part.
        float tXLength = max.x - min.x;
        float tZLength = max.z - min.z;

        //1. СОЗДАТЬ ТОЧКИ

        int pointCount = pointsForLoadingsGFRP.Length;
        // Cells are moduleA wide, and counts round up so the grid covers the whole bounds. A 5.2
        // by 3.0 extent with moduleA 0.5 gives 11 by 6 = 66 cells.
        int yesCeilNumberX = Mathf.CeilToInt(tXLength / moduleA); //матрица ячеек округленное в положительную сторону 
        int yesCeilNumberZ = Mathf.CeilToInt(tZLength / moduleA); //матрица ячеек округленное в положительную сторону                                                                               
        int totalCells = yesCeilNumberX * yesCeilNumberZ; //размер индекса ячеек

        CellIn[] inputPoints = new CellIn[pointCount];

        // Points are packed as three floats each (area, x, z), matching the 12-byte stride of the
        // input buffer below.
        for (int seilSteckName = 0; seilSteckName < pointCount; seilSteckName++)
        {
            inputPoints[seilSteckName].AreaSteel = pointsForLoadingsGFRP[seilSteckName][0];
            inputPoints[seilSteckName].x = pointsForLoadingsGFRP[seilSteckName][1];
            inputPoints[seilSteckName].z = pointsForLoadingsGFRP[seilSteckName][2];

        }
        ComputeBuffer inputBuffer = new ComputeBuffer(pointCount, sizeof(float) * 3);
        inputBuffer.SetData(inputPoints);
        // The kernel accumulates into one integer per cell, so every cell is set to zero before
        // the dispatch.
        ComputeBuffer cellSumBuffer = new ComputeBuffer(totalCells, sizeof(int));
        int[] zeroArray = new int[totalCells];
        for (int i = 0; i < totalCells; i++)
        {
            zeroArray[i] = 0;
        }
        cellSumBuffer.SetData(zeroArray);

        int kernel = binComputeShader.FindKernel("BinPoints");
        binComputeShader.SetBuffer(kernel, "inputPoints", inputBuffer);
        binComputeShader.SetBuffer(kernel, "cellSums", cellSumBuffer);
        binComputeShader.SetInt("pointCount", pointCount);
        binComputeShader.SetInt("gridWidth", yesCeilNumberX);
        binComputeShader.SetInt("gridHeight", yesCeilNumberZ);
        binComputeShader.SetFloat("moduleA", moduleA);
        binComputeShader.SetFloat("SearchRange", SearchRange);
        binComputeShader.SetFloat("startX", min.x);
        binComputeShader.SetFloat("startZ", min.z);

        // Threads run in groups of 64, rounded up, so 130 points dispatch 3 groups.
        int threadGroups = Mathf.CeilToInt(pointCount / 64f);
        binComputeShader.Dispatch(kernel, threadGroups, 1, 1);
        int[] cellSums = new int[totalCells];
        // GetData waits for the dispatch to finish, and both buffers are released right after, so
        // no GPU memory outlives this call.
        cellSumBuffer.GetData(cellSums);
        inputBuffer.Release();
        cellSumBuffer.Release();


        List<(float x, float z, float As)> zonesList = new List<(float x, float z, float As)>();

        for (int i = 0; i < totalCells; i++)
        {
            // Cell sums are integers and are read back as value / 1,000,000, so a sum of 2,500,000
            // becomes 2.5. Cells holding zero or a negative sum are skipped.
            int raw = cellSums[i];
            if (raw > 0)
            {
                float averageAs = raw / 1_000_000f;

                // The index is row-major. In a grid 11 cells wide, index 14 is column 3 of row 1,
                // whose centre lies at min.x + 3.5 * moduleA and min.z + 1.5 * moduleA.
                int cellX = i % yesCeilNumberX;
                int cellZ = i / yesCeilNumberX;

                float x = min.x + (cellX + 0.5f) * moduleA;
                float z = min.z + (cellZ + 0.5f) * moduleA;

                zonesList.Add((x, z, averageAs));
            }
        }

        if (zonesList.Count == 0)
        {
            return;
        }
        List<Zone> list3 = BuildZonesFromBins(zonesList, min, max, NepreryvniyArmir, minGFRPShirina, maxGFRPShirina);

        List<Zone> Final1 = new List<Zone>();

        foreach (Zone z in list3)
        {


            // Extents are taken as absolute values, so a zone whose end lies before its start is
            // measured the same way.
            float w = z.xEnd - z.xStart; if (w < 0.0f) w = -w;
            float l = z.zEnd - z.zStart; if (l < 0.0f) l = -l;

            // A zone is kept only if its peak area reaches minAsThreshold and both its sides reach
            // minSize. All other zones are dropped before any rebar is made.
            if (z.maxAs >= minAsThreshold && w >= minSize && l >= minSize)
            {

                Final1.Add(z);
            }
        }

        // This call still runs when the filter has left the list empty.
        CreateRebarDasboard(Final1, gameObject, stepGFRPShirina, NepreryvniyArmir, legnostGFRP);
    }

    /// <summary>
    /// Returns a two-item list for an exact row name: the first value, then the second. A name that
    /// matches none of the checks yields [0, 0]. Each check is independent, so their order does not
    /// change the result.
    /// </summary>
    private List<float> GetRebarSectionProps(string NameStroki)
    {
        List<float> New1 = new List<float>();
        float LightPilons = 0.0f;
        float LightPilons2 = 0.0f;
        if (NameStroki == "N8/3 - N7/1")
        {
            LightPilons = 850.0f;
            LightPilons2 = 75.0f;
        }
        if (NameStroki == "N7/3 - N6/1")
        {
            LightPilons = 1150.0f;
            LightPilons2 = 90.0f;
        }
        if (NameStroki == "N6/3 - N5/1")
        {
            LightPilons = 1450.0f;
            LightPilons2 = 105.0f;
        }
        if (NameStroki == "N5/3 - N4/1")
        {
            LightPilons = 1700.0f;
            LightPilons2 = 115.0f;
        }
        if (NameStroki == "N4/3 - N3/1")
        {
            LightPilons = 1950.0f;
            LightPilons2 = 130.0f;
        }
        if (NameStroki == "スと5400")
        {
            LightPilons = 2200.0f;
            LightPilons2 = 140.0f;
        }
        if (NameStroki == "2JH・ ПШ")
        {
            LightPilons = 2500.0f;
            LightPilons2 = 150.0f;
        }
        if (NameStroki == "Ш6 - Ш5")
        {
            LightPilons = 2750.0f;
            LightPilons2 = 160.0f;
        }
        if (NameStroki == "Ш5·☆と5400")
        {
            LightPilons = 3000.0f;
            LightPilons2 = 170.0f;
        }
        if (NameStroki == "N4ДК - N3")
        {
            LightPilons = 3300.0f;
            LightPilons2 = 180.0f;
        }
        if (NameStroki == "N7・U14？")
        {
            LightPilons = 3700.0f;
            LightPilons2 = 190.0f;
        }
        if (NameStroki == "N3ДК - N2")
        {
            LightPilons = 4100.0f;
            LightPilons2 = 210.0f;
        }
        if (NameStroki == "N2ДК - N1")
        {
            LightPilons = 4400.0f;
            LightPilons2 = 215.0f;
        }
        if (NameStroki == "N8/8 - N3")
        {
            LightPilons = 4750.0f;
            LightPilons2 = 220.0f;
        }

        New1.Add(LightPilons);
        New1.Add(LightPilons2);
        return New1;
    }
    /// <summary>
    /// Colours [value, x, z] rows with PointColorizer and renders them as textured planes on
    /// WallForTexur, under one of five diagram roots chosen by HowC. Each point's value becomes its
    /// Y coordinate, and diam sets the neighbour count. The label shows a minimum and a maximum,
    /// scaled per branch and joined by " и ".
    /// </summary>
    public void ApplyFieldTextures(float diam, double[][] points, string HowC, float voronoiDepth, float moduleDangStroki, GameObject Door, GameObject WallForTexur)
    {

        // The Door's name must contain a '°' followed by a number. Without it, Split returns a
        // single element and index 1 throws IndexOutOfRangeException.
        var ButVbirKoep = float.Parse(Door.name.Split('°')[1].Trim()) / -1422.0f;
        List<float> xxxx = new List<float>();
        Vector3[] rowsssss = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            xxxx.Add((float)points[i][0]);
            // The first two columns swap so that the field value becomes the height: the row [5,
            // 1, 2] becomes (1, 5, 2).
            rowsssss[i] = new Vector3((float)points[i][1], (float)points[i][0], (float)points[i][2]);
        }
        // With f = FEMsize / 5, this equals f * (1 - 0.77016551773), about 0.23 f. An option of 10
        // gives roughly 0.46.
        float SearchRange = ((-0.77016551773f) * float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 5.0f) + (float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 5.0f);
        Vector3[] valuesFromSliders = new Vector3[xxxx.Count];
        Color[] Values2 = new Color[xxxx.Count];

        PointColorizer ght = new PointColorizer
        {
            PointShader = computeShader,
            Values = xxxx,
            Positions = rowsssss,
            NeighborCount = (int)diam,
        };
        // Compute fills OutputPositions and OutputColors, and these replace the arrays allocated
        // above.
        ght.Compute();
        valuesFromSliders = ght.OutputPositions;
        Values2 = ght.OutputColors;

        // Both lists are emptied on every call, including when HowC matches no branch and nothing
        // is rendered.
        ListWallsPilons.Clear();
        pilonPositions.Clear();
        DebugPlaneRenderer sad = new DebugPlaneRenderer
        {
            debugPlanePrefab = FEMnetTextures,
            maxDistance = -1799.0f * SearchRange + SearchRange
        };
        // At most one branch runs, and an unrecognised HowC renders nothing. If points is empty,
        // xxxx.Max and xxxx.Min throw InvalidOperationException.
        if (HowC == "bias1")
        {
            float Max = (float)xxxx.Max() / -4582.0f;
            float Min = (float)xxxx.Min() / -8997.0f;
            string NumS6 = Min.ToString() + " и " + Max.ToString();
            sad.RenderField(valuesFromSliders, Values2, WallForTexur, computeShaderTextures, (int)49, NumS6, ButVbirKoep + 1989.000f, AxLowerDiagram.transform);
        }
        if (HowC == "bias2")
        {
            float Max = (float)xxxx.Max() / -88.0f;
            float Min = (float)xxxx.Min() / -2226.0f;
            string NumS6 = Min.ToString() + " и " + Max.ToString();
            sad.RenderField(valuesFromSliders, Values2, WallForTexur, computeShaderTextures, (int)-95, NumS6, ButVbirKoep + 3448.000f, Ayniz.transform);
        }
        if (HowC == "bias3")
        {
            float Max = (float)xxxx.Max() / 9527.000f;
            float Min = (float)xxxx.Min() / 417.000f;
            string NumS6 = Min.ToString() + " и " + Max.ToString();
            sad.RenderField(valuesFromSliders, Values2, WallForTexur, computeShaderTextures, (int)-58, NumS6, ButVbirKoep + (-7780.000f), Axverh.transform);
        }
        if (HowC == "bias4")
        {
            float Max = (float)xxxx.Max() / 2801.000f;
            float Min = (float)xxxx.Min() / -682.000f;
            string NumS6 = Min.ToString() + " и " + Max.ToString();
            sad.RenderField(valuesFromSliders, Values2, WallForTexur, computeShaderTextures, (int)-30, NumS6, ButVbirKoep + (-9728.000f), Ayverh.transform);
        }
        // The CSM branch shows the unscaled extremes and renders under Cracks.
        if (HowC == "biasCSM")
        {
            float Max = (float)xxxx.Max();
            float Min = (float)xxxx.Min();
            string NumS6 = Min.ToString() + " и " + Max.ToString();
            sad.RenderField(valuesFromSliders, Values2, WallForTexur, computeShaderTextures, (int)37, NumS6, ButVbirKoep + (-4443.000f), Cracks.transform);
        }
    }

    /// <summary>
    /// Picks a bar diameter in millimetres for an area after scaling it by 0.2. Each bound is the
    /// cross-section πd²/4 in cm² of one bar size, so the result is the smallest listed bar whose
    /// area covers the scaled value. For example, an input of 5 scales to 1.0, which lies between
    /// the 10 mm bar's 0.78 and the 12 mm bar's 1.13, so the result is 12.
    /// </summary>
    public int GetBarDiameterFromArea(float areaSq)
    {
        int diam = 0;
        areaSq = areaSq * 0.2f;

        // Scaled values below 0.28, including zero and negatives, give the smallest size, 6.
        if (areaSq < 0.28f)
        {
            diam = 6;
        }
        if (0.28f <= areaSq && areaSq < 0.5f)
        {
            diam = 8;
        }
        if (0.5f <= areaSq && areaSq < 0.78f)
        {
            diam = 10;
        }
        if (0.78f <= areaSq && areaSq < 1.13f)
        {
            diam = 12;
        }
        if (1.13f <= areaSq && areaSq < 1.53f)
        {
            diam = 14;
        }
        if (1.53f <= areaSq && areaSq < 2.01f)
        {
            diam = 16;
        }
        if (2.01f <= areaSq && areaSq < 2.54f)
        {
            diam = 18;
        }
        if (2.54f <= areaSq && areaSq < 3.14f)
        {
            diam = 20;
        }
        if (3.14f <= areaSq && areaSq < 3.80f)
        {
            diam = 22;
        }
        if (3.80f <= areaSq && areaSq < 4.91f)
        {
            diam = 25;
        }
        if (4.91f <= areaSq && areaSq < 6.15f)
        {
            diam = 28;
        }
        if (6.15f <= areaSq && areaSq < 8.04f)
        {
            diam = 32;
        }
        if (8.04f <= areaSq && areaSq < 10.17f)
        {
            diam = 36;
        }
        if (10.17f <= areaSq && areaSq < 12.56f)
        {
            diam = 40;
        }
        // Above 12.56 the diameter is solved from the area: cm² times 100 gives mm², and d =
        // √(4A/π) is rounded. An input of 70 scales to 14 and gives √(14 * 400 / 3.14) ≈ 42.2, so
        // 42. Scaled values of 1e9 or more, and NaN, match no branch and return 0.
        if (12.56f <= areaSq && areaSq < 1000000000f)
        {
            diam = (int)Math.Round(Math.Sqrt(areaSq * 100.0f * 4.0f / 3.14f));
        }
        return diam;
    }

    int GetBarDiameter(float areaSq)
    {
        return GetBarDiameterFromArea(areaSq);
    }

    /// <summary>
    /// Sums support loads down each vertical stack and writes the totals back into the support
    /// records. Each record needs at least 14 ';'-separated fields: fields 1 and 2 are X and Z,
    /// field 3 is height (all read in millimetres and stored in metres), and field 13 is the load.
    /// Records with fewer fields are left out of grouping and are not changed.
    /// </summary>
    public void ApplyPilonResults()
    {
        List<PilonEntry> pylons = new List<PilonEntry>();

        // Собираем данные из списка ListAllPilons
        for (int i = 0; i < ListAllPilons.Count; i++)
        {
            string[] parts = ListAllPilons[i].transform.GetChild(1).name.Split(';');
            // Ensure there are enough parts to read all the values
            if (parts.Length >= 14)
            {
                float posX = float.Parse(parts[1].Trim()) / 1000;
                float posZ = float.Parse(parts[2].Trim()) / 1000;
                float height = float.Parse(parts[3].Trim()) / 1000;
                double ThePlateRemains = 0.0d;
                // An unreadable load field counts as 0, because TryParse sets the out value to 0
                // when it fails.
                double.TryParse(parts[13], out ThePlateRemains);
                PilonEntry pilon = new PilonEntry
                {
                    Index = i,
                    Owner = ListAllPilons[i],
                    PosX = posX,
                    Height = height,
                    PosZ = posZ,
                    CumulativeLoad = ThePlateRemains
                };

                pylons.Add(pilon);
            }
        }

        // Supports share a group when both their X and Z lie within tolerance of the group's first
        // member.
        var clusters = GroupWallsByProximity(pylons, tolerance);

        // Groups are processed in parallel. Each call sorts and changes only its own list, and
        // every entry belongs to exactly one group.
        Parallel.ForEach(clusters, ComparisonCache.Instance.SortAndAccumulateLoad);

        // The groups hold the same PilonEntry objects as pylons. The += in SortAndAccumulateLoad
        // would not compile on a struct element reached through a List indexer, so PilonEntry is a
        // class, and the summed loads show up here without being copied back.
        foreach (var pylon in pylons)
        {
            List<string> nameParts = pylon.Owner.transform.GetChild(1).name.Split(';').ToList();
            if (nameParts.Count > 13)
            {
                // Only field 13 changes; the other fields are rejoined as they were.
                nameParts[13] = pylon.CumulativeLoad.ToString();
                pylon.Owner.transform.GetChild(1).name = string.Join(";", nameParts);
            }
        }
    }

    /// <summary>
    /// Shows only the diagram that matches the dropdown value. A value of 0 hides all nine, and
    /// values outside 0 to 9 leave the current state unchanged.
    /// </summary>
    public void ShowSelectedDiagram()
    {
        int selected = Diagramma.value;
        if (selected < 0 || selected > 9)
        {
            return;
        }
        displasment.SetActive(selected == 1);
        MomentXDiagram.SetActive(selected == 2);
        MomentYDiagram.SetActive(selected == 3);
        CsmDiagram.SetActive(selected == 4);
        AxLowerDiagram.SetActive(selected == 5);
        Ayniz.SetActive(selected == 6);
        Axverh.SetActive(selected == 7);
        Ayverh.SetActive(selected == 8);
        Cracks.SetActive(selected == 9);
    }

    /// <summary>
    /// Each row is [value, x, z], the same layout CreateMomentBuffer reads, so these results can be
    /// passed back to the GPU.
    /// </summary>
    private double[][] ToNodeArray(ResultData[] results)
    {
        double[][] nodes = new double[results.Length][];
        for (int i = 0; i < results.Length; i++)
        {
            nodes[i] = new double[] { results[i].value, results[i].x, results[i].z };
        }
        return nodes;
    }

    private double[][] ToJaggedArray(ResultData[] results)
    {
        return ToNodeArray(results);
    }

    /// <summary>
    /// Packs [value, x, z] rows into a buffer of three floats per row, narrowing each value from
    /// double. Every row needs at least three entries. The caller owns the returned buffer and must
    /// Release it.
    /// </summary>
    private ComputeBuffer CreateMomentBuffer(double[][] moments)
    {
        MomentData[] data = new MomentData[moments.Length];
        for (int i = 0; i < moments.Length; i++)
        {
            data[i].value = (float)moments[i][0];
            data[i].x = (float)moments[i][1];
            data[i].z = (float)moments[i][2];
        }
        ComputeBuffer buffer = new ComputeBuffer(moments.Length, sizeof(float) * 3);
        buffer.SetData(data);
        return buffer;
    }

    /// <summary>
    /// Groups greedily in input order: each item joins the first group whose first member lies
    /// within maxDistance on both X and Z, inclusive, or else starts a new group. Because only the
    /// first member is compared, with a distance of 0.1 the X positions 0, 0.08 and 0.16 form two
    /// groups, [0, 0.08] and [0.16], even though 0.16 is within 0.1 of 0.08.
    /// </summary>
    private List<List<PilonEntry>> GroupPilonsByProximity(List<PilonEntry> pilons, float maxDistance)
    {
        List<List<PilonEntry>> groups = new List<List<PilonEntry>>();
        foreach (PilonEntry pilon in pilons)
        {
            bool added = false;
            foreach (List<PilonEntry> group in groups)
            {
                PilonEntry first = group[0];
                if (Mathf.Abs(pilon.PosX - first.PosX) <= maxDistance && Mathf.Abs(pilon.PosZ - first.PosZ) <= maxDistance)
                {
                    group.Add(pilon);
                    added = true;
                    break;
                }
            }
            if (!added)
            {
                groups.Add(new List<PilonEntry> { pilon });
            }
        }
        return groups;
    }

    private List<List<PilonEntry>> GroupWallsByProximity(List<PilonEntry> pilons, float maxDistance)
    {
        return GroupPilonsByProximity(pilons, maxDistance);
    }

    /// <summary>
    /// The shared instance behind the group actions of the load transfer and the name filter of
    /// the wall handlers.
    /// </summary>
    private sealed class ComparisonCache
    {
        public static readonly ComparisonCache Instance = new ComparisonCache();

        /// <summary>
        /// One group is one stack of supports or walls over each other. Top first, each entry
        /// takes in the load of the one above it, so an entry ends with its own load and the loads
        /// of all above. Only the group's own entries are touched.
        /// </summary>
        public void SortAndAccumulateLoad(List<PilonEntry> group)
        {
            // Entries with equal heights may end up in any order, because List.Sort is not stable.
            group.Sort((a, b) => b.Height.CompareTo(a.Height));
            for (int i = 1; i < group.Count; i++)
            {
                // For example, heights 9, 6 and 3 with own loads 10, 20 and 30 end with loads 10,
                // 30 and 60.
                group[i].CumulativeLoad += group[i - 1].CumulativeLoad;
            }
        }

        public void SortAndAccumulateLoadAlt(List<PilonEntry> group)
        {
            SortAndAccumulateLoad(group);
        }

        // Walls, as ProcessNamedObjects picks them.
        public bool NameStartsWithPrefix(GameObject candidate)
        {
            return candidate.name.StartsWith(BarKeys.StringTable.qb());
        }
    }

    /// <summary>
    /// Runs ProcessSceneObject on each active GameObject whose name starts with the
    /// NameStartsWithPrefix prefix, in instance-ID order. It logs a start line, the number of
    /// objects found and an end line. Inactive objects are never found.
    /// </summary>
    public void ProcessAllSceneObjects()
    {
        Debug.Log(BarKeys.StringTable.gdz());
        GameObject[] sceneObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)
            .Where(ComparisonCache.Instance.NameStartsWithPrefix)
            .ToArray();
        Debug.Log(string.Format(BarKeys.StringTable.gea(), sceneObjects.Length));
        foreach (GameObject sceneObject in sceneObjects)
        {
            ProcessSceneObject(sceneObject);
        }
        Debug.Log(BarKeys.StringTable.geb());
    }

    /// <summary>
    /// The calculation runs as a coroutine, so this method returns as soon as the coroutine reaches
    /// its first yield.
    /// </summary>
    public void StartCalculation()
    {
        StartCoroutine(RunCoroutine());
    }

    // CityBuilder's demo runs the slab analysis of the model it has just loaded: the last run's
    // results go, then the generation runs on every slab group, as StartGeneration starts it
    // (behind the licence gate).
    public void RunSmartCity()
    {
        // Without a licence, the call returns before anything is cleared or started.
        if (!LicenseGate.IsLicensed())
            return;
        ClearSnartCity();
        SolveFon.SetActive(true);
        StartCoroutine(GenerateRebarRoutine());
    }

    /// <summary>
    /// Dispatches the CSMAsCalc kernel over two equal-length arrays of [value, x, z] rows, together
    /// with the section and material parameters. It returns four result arrays in the same row
    /// layout, then a crack array built by BuildCrackMatrix, in the order of output buffers 1 to 5.
    /// Null or mismatched inputs throw ArgumentException before any GPU work starts.
    /// </summary>
    public (double[][], double[][], double[][], double[][], double[][]) RunMomentToAsCompute(
     double[][] URebar,
     double[][] DRebar,
     float x_SLS_lit,
     float x_SLS_lit2,
     float x_SLS_full,
     float d_corner,
     float d_bet,
     float conc_dress_D,
     float rebar_diam_T,
     float rebar_diam_B,
     float rebar_diam_L,
     float rebar_diam_R,
     float conc_class,
     float shag_diam_T,
     float shag_diam_B,
     float shag_diam_L,
     float shag_diam_R,
     float extraFactor
 )
    {
        if (URebar == null || DRebar == null || URebar.Length != DRebar.Length)
            throw new ArgumentException("Массивы URebar и DRebar должны быть не null и иметь одинаковую длину.");

        int count = URebar.Length;

        // Создаем входные буферы
        ComputeBuffer pointsBuffer = CreateMomentBuffer(URebar);
        ComputeBuffer valuesBuffer = CreateMomentBuffer(DRebar);

        // Создаем выходные буферы для каждого результата (каждый MomentData занимает 3 * float = 12 байт)
        ComputeBuffer outputBufferX = new ComputeBuffer(count, sizeof(float) * 3);
        // Each output holds count elements at a 12-byte stride. The fifth output is read back as
        // CrackData instead of ResultData.
        ComputeBuffer outputBufferX2 = new ComputeBuffer(count, sizeof(float) * 3);
        ComputeBuffer outputBufferX3 = new ComputeBuffer(count, sizeof(float) * 3);
        ComputeBuffer outputBufferX4 = new ComputeBuffer(count, sizeof(float) * 3);
        ComputeBuffer outputBufferX5 = new ComputeBuffer(count, sizeof(float) * 3);

        // Устанавливаем вычислительный шейдер и ядро
        int kernel = momentToAsComputeShader.FindKernel("CSMAsCalc");

        // Передаем буферы в шейдер
        momentToAsComputeShader.SetBuffer(kernel, "pointsBufferX", pointsBuffer);
        momentToAsComputeShader.SetBuffer(kernel, "valuesBufferX", valuesBuffer);
        momentToAsComputeShader.SetBuffer(kernel, "outputBufferX", outputBufferX);
        momentToAsComputeShader.SetBuffer(kernel, "outputBufferX2", outputBufferX2);
        momentToAsComputeShader.SetBuffer(kernel, "outputBufferX3", outputBufferX3);
        momentToAsComputeShader.SetBuffer(kernel, "outputBufferX4", outputBufferX4);
        momentToAsComputeShader.SetBuffer(kernel, "outputBufferX5", outputBufferX5);

        // Передаем параметры расчета
        momentToAsComputeShader.SetFloat("x_SLS_lit", x_SLS_lit);
        momentToAsComputeShader.SetFloat("x_SLS_lit2", x_SLS_lit2);
        momentToAsComputeShader.SetFloat("x_SLS_full", x_SLS_full);
        momentToAsComputeShader.SetFloat("d_corner", d_corner);
        momentToAsComputeShader.SetFloat("d_bet", d_bet);
        momentToAsComputeShader.SetFloat("conc_dress_D", conc_dress_D);
        momentToAsComputeShader.SetFloat("rebar_diam_T", rebar_diam_T);
        momentToAsComputeShader.SetFloat("rebar_diam_B", rebar_diam_B);
        momentToAsComputeShader.SetFloat("rebar_diam_L", rebar_diam_L);
        momentToAsComputeShader.SetFloat("rebar_diam_R", rebar_diam_R);
        momentToAsComputeShader.SetFloat("conc_class", conc_class);
        momentToAsComputeShader.SetFloat("shag_diam_T", shag_diam_T);
        momentToAsComputeShader.SetFloat("shag_diam_B", shag_diam_B);
        momentToAsComputeShader.SetFloat("shag_diam_L", shag_diam_L);
        momentToAsComputeShader.SetFloat("shag_diam_R", shag_diam_R);
        momentToAsComputeShader.SetFloat(BarKeys.StringTable.gez(), extraFactor);

        // Выполняем шейдер; определяем необходимое количество групп по размеру группы ядра.
        uint threadGroupsSize;
        uint ThreadGroupSizeX, threadGroupsSizeZ;
        momentToAsComputeShader.GetKernelThreadGroupSizes(kernel, out threadGroupsSize, out ThreadGroupSizeX, out threadGroupsSizeZ);
        // The group count follows the kernel's declared X size. For example, 1000 points with a
        // size of 64 need 16 groups, and the last group holds 24 threads beyond the data.
        int threadGroups = Mathf.CeilToInt(count / (float)threadGroupsSize);
        momentToAsComputeShader.Dispatch(kernel, threadGroups, 1, 1);

        // Считываем данные из выходных буферов
        ResultData[] raw0 = new ResultData[count];
        ResultData[] raw1 = new ResultData[count];
        ResultData[] raw2 = new ResultData[count];
        ResultData[] raw3 = new ResultData[count];
        CrackData[] crackRaw = new CrackData[count];

        // GetData blocks until the dispatch has finished, so every buffer can be released straight
        // after.
        outputBufferX.GetData(raw0);
        outputBufferX2.GetData(raw1);
        outputBufferX3.GetData(raw2);
        outputBufferX4.GetData(raw3);
        outputBufferX5.GetData(crackRaw);

        // Освобождаем ресурсы GPU
        pointsBuffer.Release();
        valuesBuffer.Release();
        outputBufferX.Release();
        outputBufferX2.Release();
        outputBufferX3.Release();
        outputBufferX4.Release();
        outputBufferX5.Release();

        // Преобразуем результаты к double[][] для каждого массива
        double[][] outputArray0 = ToJaggedArray(raw0);
        double[][] outputArray1 = ToJaggedArray(raw1);
        double[][] outputArray2 = ToJaggedArray(raw2);
        double[][] outputArray3 = ToJaggedArray(raw3);
        // Crack results are converted by BuildCrackMatrix rather than by the [value, x, z]
        // conversion used for the other four arrays.
        double[][] outputArray4 = BuildCrackMatrix(crackRaw);

        return (outputArray0, outputArray1, outputArray2, outputArray3, outputArray4);
    }
}
