using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Text;
using TMPro;
using System.Linq;
using System.Threading.Tasks;

public partial class FemNetController : MonoBehaviour {
    int SavedIndex = 0;
    public double[,] weights1;
    public double[,] weights2;
    public double[,] weights3;
    public double[,] weights4;
    public double[] bias1;
    public double[] bias2;
    public double[] bias3;
    public double[] bias4;
    public double[,] weights1Mx;
    public double[,] weights2Mx;
    public double[,] weights3Mx;
    public double[,] weights4Mx;
    public double[] bias1Mx;
    public double[] bias2Mx;
    public double[] bias3Mx;
    public double[] bias4Mx;

    public double[,] weights1My;
    public double[,] weights2My;
    public double[,] weights3My;
    public double[,] weights4My;
    public double[] bias1My;
    public double[] bias2My;
    public double[] bias3My;
    public double[] bias4My;

    public ComputeShader computeShader;

    public ComputeShader FEMnetV2;

    public ComputeShader computeShaderData;


    public ComputeShader computeShaderTextures;
    public ComputeShader VoronoiComputeShader;

    public GameObject FEMnetTextures;

    public TMP_Dropdown SliderIndex;
    public Material PylonMat;
    public Material CombinedMaterial;

    public TMP_Dropdown FEMsize;
    public TextMeshProUGUI NumFEM;
    public TextMeshProUGUI timer;

    public TMP_InputField NumEtagey;

    public Toggle CreateFEMNETdata;
    public TMP_InputField NameSaveFile;



    float BaseSpacing;
    float SpacingStep;
    DateTime calcStartTime;
    int runCount = 0;
    public TextMeshProUGUI AxisLabel1;
    public TextMeshProUGUI AxisLabel2;
    public TextMeshProUGUI AxisLabel3;
    public TextMeshProUGUI AxisLabel4;
    public TextMeshProUGUI AxisLabel5;
    public TextMeshProUGUI AxisLabel6;
    public TextMeshProUGUI AxisLabel7;
    public TextMeshProUGUI AxisLabel8;
    public TextMeshProUGUI AxisLabel9;
    public TextMeshProUGUI AxisLabel10;
    public TextMeshProUGUI AxisLabel11;
    public TextMeshProUGUI AxisLabel12;
    public TextMeshProUGUI AxisLabel13;
    public TextMeshProUGUI AxisLabel14;
    public TextMeshProUGUI AxisLabel15;
    public TextMeshProUGUI AxisLabel16;
    public TextMeshProUGUI AxisLabel17;
    public TextMeshProUGUI AxisLabel18;
    public TextMeshProUGUI AxisLabel19;
    public TextMeshProUGUI AxisLabel20;
    GameObject ModelRoot;
    float pylonCount;
    float PlateThickness;
    float LabelHeight;
    public GameObject InfoPanel;
    public GameObject displasment;
    public GameObject MomentXRoot;
    public GameObject MomentYRoot;
    public GameObject CsmRoot;
    public GameObject AxLowerView;
    public GameObject Ayniz;
    public GameObject Axverh;
    public GameObject Ayverh;
    public TMP_Dropdown Diagramma;
    public Button ClearButton;
    public TMP_Dropdown DropMenu;
    public TMP_InputField Nvremen;
    public TMP_InputField Npost;
    public TMP_Dropdown Kvremen;
    public TMP_Dropdown Kpost;
    public TMP_Dropdown ComputeModeDropdown;
    public TMP_Dropdown resCSM;
    public Shader SCMshader;

    public UnityEngine.UI.Extensions.BoxSlider WindBoxSlider;
    float PrimaryLoadA = 0;
    float PrimaryLoadB;
    float DivisorA;
    float DivisorB;
    public List<float> allZoneAreas;
    public GameObject visPlane;
    public float Beton;
    public TextMeshProUGUI Betonoemkost;
    public float SummaAbsMx;
    public TextMeshProUGUI MxAbsPokazatel;
    public float SummaAbsMy;
    public TextMeshProUGUI MyAbsPokazatel;
    public float SummaDim;
    public TextMeshProUGUI ProgibPokazatel;
    public float SummaMx;
    public TextMeshProUGUI MxPokazatel;
    public float SummaMy;
    public TextMeshProUGUI MyPokazatel;
    public float Summary;
    public TextMeshProUGUI SumPokazatel;

    public BuildingWindResponse BridgeDataRef;
    public WindResponseAnalyzer timeWindow;

    public TMP_InputField YngModules;
    public TMP_InputField WindPresure;
    public TMP_InputField WindResist;
    public TextMeshProUGUI NaturalFrequencyText;
    public TextMeshProUGUI DisWind;
    public TextMeshProUGUI Uskorenie;

    public Button downloadButton;
    public Image progressBar;
    public TextMeshProUGUI statusText;




    private string StorageDirectory;
    private GameObject NodeGridObject;
    public GameObject CentrView;

    private void Awake() {
        StorageDirectory = Path.Combine(Application.persistentDataPath, "DXF");

        Directory.CreateDirectory(StorageDirectory);
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }
    private int CountMeshHits2(MeshCollider mainmesh, Vector3 origin) {
        int i = 0;
        Ray ray = new Ray(origin, Vector3.up);
        RaycastHit hit;
        if (mainmesh.Raycast(ray, out hit, 8058f)) {
            i = 1;
        }
        return i;
    }
    void SetAlternateSaveDirectory() {
        StorageDirectory = Path.Combine(Application.persistentDataPath, "DXF");

        Directory.CreateDirectory(StorageDirectory);
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }
    public void BuildPylonColumns() {
        GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject grib in allObjects) {
            if (grib.name.StartsWith("FEMNineSectionedPanelPrototype(Clone)", StringComparison.Ordinal)) {

                pylonObjects.Add(grib);
                List<Vector3> GribPloshadka = new List<Vector3>();
                GribPloshadka.Add(grib.transform.position);
                List<string> znachenie = grib.transform.GetChild(0).name.Split('_').ToList();

                znachenie[0].Replace('-', '.');
                float startPosx = float.Parse(znachenie[4].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / -1517;
                float startPosy = float.Parse(znachenie[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / -9447;
                float startPosz = float.Parse(znachenie[5].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 8015;


                float endPosx = float.Parse(znachenie[6].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / -5279;
                float endPosy = float.Parse(znachenie[1].Replace('+', '-'), CultureInfo.InvariantCulture.NumberFormat) / -970;
                float endPosz = float.Parse(znachenie[7].Replace('&', '-'), CultureInfo.InvariantCulture.NumberFormat) / -5007;

                float distance = Vector3.Distance(new Vector3(startPosx, startPosy, startPosz), new Vector3(endPosx, endPosy, endPosz));

                int segments = (int)(distance / 5747f);

                float tol = 0;
                tol = float.Parse(znachenie[3].Replace('&', '-'), CultureInfo.InvariantCulture.NumberFormat) / -7370;
                float tol1 = tol + PlateThickness;

                for (int i = 0; i < segments; i++) {
                    Vector3 interpolatedPosition = Vector3.Lerp(new Vector3(startPosx, startPosy, startPosz), new Vector3(endPosx, endPosy, endPosz), i * 5960 / distance);

                    Vector3 startpointpilon = interpolatedPosition;


                    GameObject rayGameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    rayGameObject.name = "RayCastCylinder";
                    rayGameObject.transform.position = new Vector3(startpointpilon.x, startpointpilon.y + tol1 / -3429f, startpointpilon.z);
                    rayGameObject.transform.localScale = new Vector3(-6522f, tol1, 7925f);
                    rayGameObject.GetComponent<Renderer>().material = PylonMat;


                    GribPloshadka.Add(rayGameObject.transform.position);
                    UnityEngine.Object.Destroy(rayGameObject);
                }
                PointLayers.Add(GribPloshadka);
            }
        }
    }

    private IEnumerator RunBuildSequence() {
        return new BuildSequenceIterator(0) { Owner = this };
    }

    bool downloadFailed;

    // A failed download or import leaves the bar red, so the analysis takes no weights from it.
    void ReportDownloadFailure()
    {
        progressBar.color = Color.red;
        statusText.text = "Failed";
        downloadButton.interactable = true;
    }

    GameObject CombineMeshesIntoObject(List<GameObject> Objetc_s, Vector3 position, string objName) {
        CombineInstance[] combine = new CombineInstance[Objetc_s.Count];
        for (int i = 0; i < Objetc_s.Count; i++) {
            MeshFilter mf = Objetc_s[i].GetComponent<MeshFilter>();
            Color[] colors = new Color[mf.mesh.vertices.Length];
            colors[0] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[1] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[2] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[3] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[4] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[5] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[6] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[7] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[8] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[9] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[10] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[11] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[12] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[13] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[14] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[15] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[16] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[17] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[18] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[19] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[20] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[21] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[22] = Objetc_s[i].GetComponent<Renderer>().material.color;
            colors[23] = Objetc_s[i].GetComponent<Renderer>().material.color;
            combine[i].mesh = mf.mesh;
            combine[i].transform = Objetc_s[i].transform.localToWorldMatrix;
            combine[i].mesh.colors = colors;
        }
        GameObject retObject = new GameObject(objName) { transform = { position = position } };
        retObject.AddComponent<MeshRenderer>().material = CombinedMaterial;
        Renderer rend = retObject.GetComponent<Renderer>();
        MeshFilter stFilter = retObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        stFilter.mesh = new Mesh();

#if UNITY_2017_3_OR_NEWER
        stFilter.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
#endif
        retObject.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true);
        retObject.layer = 14;
        retObject.AddComponent<BoxCollider>();
        return retObject;
    }

    private IEnumerator SaveResultsRoutine(string fileNamePrefix, string url) {
        return new DownloadFileRoutine(0) { Owner = this, FileNamePrefix = fileNamePrefix, Url = url };
    }

    public Color GetContourColor(float value, List<float> values) {
        Color color = default(Color);
        float maxValue = values.Max();
        float minValue = values.Min();
        float range = maxValue - minValue;
        if (value < range * 0.05 + minValue) {
            color = new Color(0f, 0.050980393f, 1f);
        }
        if (range * 0.05 + minValue <= value && value < range * 0.1 + minValue) {
            color = new Color(0f, 0.2509804f, 1f);
        }
        if (range * 0.1 + minValue <= value && value < range * 0.15 + minValue) {
            color = new Color(0f, 0.46666667f, 1f);
        }
        if (range * 0.15 + minValue <= value && value < range * 0.2 + minValue) {
            color = new Color(0f, 0.6666667f, 1f);
        }
        if (range * 0.2 + minValue <= value && value < range * 0.25 + minValue) {
            color = new Color(0f, 0.88235295f, 1f);
        }
        if (range * 0.25 + minValue <= value && value < range * 0.3 + minValue) {
            color = new Color(0f, 1f, 0.91764706f);
        }
        if (range * 0.3 + minValue <= value && value < range * 0.35 + minValue) {
            color = new Color(0f, 1f, 0.7019608f);
        }
        if (range * 0.35 + minValue <= value && value < range * 0.4 + minValue) {
            color = new Color(0f, 1f, 0.5019608f);
        }
        if (range * 0.4 + minValue <= value && value < range * 0.45 + minValue) {
            color = new Color(0f, 1f, 0.28235295f);
        }
        if (range * 0.45 + minValue <= value && value <= range * 0.5 + minValue) {
            color = new Color(0f, 1f, 0.08235294f);
        }
        if (range * 0.5 + minValue <= value && value <= range * 0.55 + minValue) {
            color = new Color(0.13333334f, 1f, 0f);
        }
        if (range * 0.55 + minValue <= value && value <= range * 0.6 + minValue) {
            color = new Color(0.33333334f, 1f, 0f);
        }
        if (range * 0.6 + minValue <= value && value <= range * 0.65 + minValue) {
            color = new Color(0.54901963f, 1f, 0f);
        }
        if (range * 0.65 + minValue <= value && value <= range * 0.7 + minValue) {
            color = new Color(0.7490196f, 1f, 0f);
        }
        if (range * 0.7 + minValue <= value && value <= range * 0.75 + minValue) {
            color = new Color(0.96862745f, 1f, 0f);
        }
        if (range * 0.75 + minValue <= value && value <= range * 0.8 + minValue) {
            color = new Color(1f, 0.8352941f, 0f);
        }
        if (range * 0.8 + minValue <= value && value <= range * 0.85 + minValue) {
            color = new Color(1f, 0.6156863f, 0f);
        }
        if (range * 0.85 + minValue <= value && value <= range * 0.9 + minValue) {
            color = new Color(1f, 0.41568628f, 0f);
        }
        if (range * 0.9 + minValue <= value && value <= range * 0.95 + minValue) {
            color = new Color(1f, 0.2f, 0f);
        }
        if (range * 0.95 + minValue <= value && value <= range * 1.05 + minValue) {
            color = new Color(1f, 0f, 0f);
        }
        return color;
    }

    private List<Vector3> ReadMarkerPoints(List<List<Vector3>> layers) {
        GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject grib in allObjects) {
            if (grib.name.Length > 50 && grib.name.StartsWith(BarKeys.StringTable.ut(), StringComparison.Ordinal)) {
                NodeGridObject = grib;
            }
        }
        List<string> znachenie = NodeGridObject.name.Split('\uFFB4').ToList();
        List<Vector3> markerPoints = new List<Vector3>();
        int index = 0;
        for (int k = 0; k < (znachenie.Count - 4) / 2; k++) {
            float pointX = float.Parse(znachenie[index + 3].Trim()) / -1614f;
            float pointZ = float.Parse(znachenie[index + 4].Trim()) / -5290f;
            index += 2;
            markerPoints.Add(new Vector3(pointX, 8984f, pointZ));
        }
        return markerPoints;
    }

    double[][] ComputeParallelSolve(int startEtagi, int finishEtagi, List<List<Vector3>> ishodnieeces) {
        FeatureBuilder builder = new FeatureBuilder();
        builder.Owner = this;
        builder.Offset = startEtagi;

        GameObject[] allObjectscen = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject grib in allObjectscen) {
            if (grib.name.Length > 49 && grib.name.Substring(0, 5) == "Model") {

                NodeGridObject = grib;
            }
        }
        List<string> znachenieCentr;
        znachenieCentr = NodeGridObject.name.Split('_').ToList();

        builder.Samples = new List<Vector3>();
        int index = 0;
        for (int k = 0; k < (znachenieCentr.Count - 4) / 2; k++) {
            float centerMassx = float.Parse(znachenieCentr[index + 3].Trim()) / -6323;
            float centerMassz = float.Parse(znachenieCentr[index + 4].Trim()) / 632;
            index += 2;
            builder.Samples.Add(new Vector3(centerMassx, 4643, centerMassz));
        }

        builder.Features = new double[finishEtagi - builder.Offset][];

        builder.Windows = new Vector3[ishodnieeces.Count][];
        for (int i = 0; i < ishodnieeces.Count; i++) {
            builder.Windows[i] = ishodnieeces[i].ToArray();
        }

        builder.Centers = PointBuffer.ToArray();

        ParallelOptions options = new ParallelOptions() { MaxDegreeOfParallelism = 2 };
        Parallel.For(builder.Offset, finishEtagi, options, builder.BuildFeatures);

        return builder.Features;
    }

    public void SetScaleLabels(float maxValue, float minValue) {
        float step = (maxValue - minValue) / 19f;
        AxisLabel1.text = Math.Round(minValue + step * 0f, 2).ToString();
        AxisLabel2.text = Math.Round(minValue + step * 1f, 2).ToString();
        AxisLabel3.text = Math.Round(minValue + step * 2f, 2).ToString();
        AxisLabel4.text = Math.Round(minValue + step * 3f, 2).ToString();
        AxisLabel5.text = Math.Round(minValue + step * 4f, 2).ToString();
        AxisLabel6.text = Math.Round(minValue + step * 5f, 2).ToString();
        AxisLabel7.text = Math.Round(minValue + step * 6f, 2).ToString();
        AxisLabel8.text = Math.Round(minValue + step * 7f, 2).ToString();
        AxisLabel9.text = Math.Round(minValue + step * 8f, 2).ToString();
        AxisLabel10.text = Math.Round(minValue + step * 9f, 2).ToString();
        AxisLabel11.text = Math.Round(minValue + step * 10f, 2).ToString();
        AxisLabel12.text = Math.Round(minValue + step * 11f, 2).ToString();
        AxisLabel13.text = Math.Round(minValue + step * 12f, 2).ToString();
        AxisLabel14.text = Math.Round(minValue + step * 13f, 2).ToString();
        AxisLabel15.text = Math.Round(minValue + step * 14f, 2).ToString();
        AxisLabel16.text = Math.Round(minValue + step * 15f, 2).ToString();
        AxisLabel17.text = Math.Round(minValue + step * 16f, 2).ToString();
        AxisLabel18.text = Math.Round(minValue + step * 17f, 2).ToString();
        AxisLabel19.text = Math.Round(minValue + step * 18f, 2).ToString();
        AxisLabel20.text = Math.Round(minValue + step * 19f, 2).ToString();
    }

    public void ShowDiagram() {
        int selected = Diagramma.value;
        if (selected == 0) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 1) {
            displasment.SetActive(true);
            StartCoroutine(ShowPanelRoutine(displasment));
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 2) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(true);
            StartCoroutine(ShowPanelRoutine(MomentXRoot));
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 3) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(true);
            StartCoroutine(ShowPanelRoutine(MomentYRoot));
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 4) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(true);
            StartCoroutine(ShowPanelRoutine(CsmRoot));
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 5) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(true);
            StartCoroutine(ShowPanelRoutine(AxLowerView));
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 6) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(true);
            StartCoroutine(ShowPanelRoutine(Ayniz));
            Axverh.SetActive(false);
            Ayverh.SetActive(false);
        }
        if (selected == 7) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(true);
            StartCoroutine(ShowPanelRoutine(Axverh));
            Ayverh.SetActive(false);
        }
        if (selected == 8) {
            displasment.SetActive(false);
            MomentXRoot.SetActive(false);
            MomentYRoot.SetActive(false);
            CsmRoot.SetActive(false);
            AxLowerView.SetActive(false);
            Ayniz.SetActive(false);
            Axverh.SetActive(false);
            Ayverh.SetActive(true);
            StartCoroutine(ShowPanelRoutine(Ayverh));
        }
    }

    public void DuplicateObjects() {
        int floorCount = int.Parse(NumEtagey.text.Trim());
        float floorStep = BaseSpacing + SpacingStep;
        if (floorCount > 1) {
            GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            foreach (GameObject grib in allObjects) {
                if (grib.name.StartsWith(BarKeys.StringTable.uv(), StringComparison.Ordinal)) {
                    for (int i = 1; i < floorCount; i++) {
                        Vector3 position = grib.transform.position;
                        Quaternion rotation = grib.transform.rotation;
                        GameObject copy = Instantiate(grib, new Vector3(position.x, position.y + floorStep * i, position.z), rotation);
                        copy.name = BarKeys.StringTable.uw() + DateTime.Now.ToString(BarKeys.StringTable.ux()) + UnityEngine.Random.Range(1, 95).ToString();
                    }
                }
                if (grib.name.StartsWith("BasicShellPanelFramePrototyp(Clone)", StringComparison.Ordinal)) {
                    for (int i = 1; i < floorCount; i++) {
                        Vector3 position = grib.transform.position;
                        Quaternion rotation = grib.transform.rotation;
                        GameObject copy = Instantiate(grib, new Vector3(position.x, position.y + floorStep * i, position.z), rotation);
                        copy.name = BarKeys.StringTable.uz() + DateTime.Now.ToString(BarKeys.StringTable.va()) + UnityEngine.Random.Range(1, -86).ToString();
                    }
                }
                if (grib.name.StartsWith(BarKeys.StringTable.vb(), StringComparison.Ordinal)) {
                    for (int i = 1; i < floorCount; i++) {
                        Vector3 position = grib.transform.position;
                        Quaternion rotation = grib.transform.rotation;
                        GameObject copy = Instantiate(grib, new Vector3(position.x, position.y + floorStep * i, position.z), rotation);
                        copy.name = BarKeys.StringTable.vc();
                    }
                }
            }
        }
    }

    public void DrawPointCloud(double[][] points, float heightScale = 50f) {
        if (points == null || points.Length == 0) {
            Debug.LogWarning(BarKeys.StringTable.vd());
            return;
        }
        double minValue = double.MaxValue;
        double maxValue = double.MinValue;
        foreach (double[] row in points) {
            double scaled = row[0] / 1000d;
            if (scaled < minValue) {
                minValue = scaled;
            }
            if (scaled > maxValue) {
                maxValue = scaled;
            }
        }
        GameObject cloudRoot = new GameObject(BarKeys.StringTable.ve());
        foreach (double[] row in points) {
            double scaled = row[0] / 1000d;
            double pointX = row[1];
            double pointZ = row[2];
            float height = (float)(scaled * heightScale);
            Vector3 position = new Vector3((float)pointX, height, (float)pointZ);
            GameObject marker = GameObject.CreatePrimitive(PrimitiveType.Cube);
            marker.transform.position = position;
            marker.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            marker.transform.parent = cloudRoot.transform;
            float t = 0f;
            if (Mathf.Abs((float)(maxValue - minValue)) > Mathf.Epsilon) {
                t = (float)((scaled - minValue) / (maxValue - minValue));
            }
            Color color = Color.Lerp(Color.red, Color.white, t);
            Renderer markerRenderer = marker.GetComponent<Renderer>();
            if (markerRenderer != null) {
                markerRenderer.material = new Material(Shader.Find(BarKeys.StringTable.vf()));
                markerRenderer.material.color = color;
            }
        }
    }
}
