/*
 * Turns rows of computed values into scene visuals and figures for a Unity controller, then
 * manages the objects this creates. BuildFemMesh reads rows of value, x and z, maps each value to
 * a height, smooths the points on the CPU or GPU and colours them. It then either builds cube
 * grids (mode 0) or renders through DebugPlaneRenderer and updates summary indicators (mode 1),
 * placing the result under one of the view roots. PereklychenieIpyr shows one of those roots at a
 * time, ClearFemNet destroys their children and resets the shared sums, and DuplicateFemObjects,
 * UpdateZoneLabels2 and ReadPolygonPoints find their scene objects by fixed name prefixes taken
 * from BarKeys.StringTable.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using ExcelDataReader;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System.Drawing;
using netDxf;
using netDxf.Entities;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using Vector3 = UnityEngine.Vector3;
using Color = UnityEngine.Color;

using Unity.Jobs;
using Unity.Burst;
using Unity.Collections;
using Unity.Mathematics;

public partial class FemNetController : MonoBehaviour
{   
    
    /// <summary>
    /// Sorts every point by distance to B and returns the one at zero-based rank k, so k must be
    /// below A.Length or the index throws. For example, with A = {(0,0,0), (5,0,0), (1,0,0)}, B at
    /// the origin and k = 1, the result is (1,0,0). OrderBy is stable, so points at equal distance
    /// keep their input order, and each call sorts the whole array.
    /// </summary>
    Vector3 NthNearestPoint2(Vector3[] A, Vector3 B, int k){
        Vector3[] Points = A.OrderBy(x => Vector3.Distance(x, B)).ToArray(); return Points[k];
    }
    

    /// <summary>
    /// Starts the neural-network weight transfer. It does nothing unless LicenseGate reports a
    /// licence. Otherwise it disables the download button, resets the progress bar to white and
    /// empty, and sets the status text before starting the UpLoadNeuronWeight coroutine.
    /// </summary>
    public void DownLoadNN(){
        
        if(!LicenseGate.IsLicensed()){return;};

        downloadButton.interactable = false;
        
        progressBar.color = Color.white;progressBar.fillAmount = 0;statusText.text = BarKeys.StringTable.vx();
               
        // The coroutine runs across frames on this controller. The button stays non-interactable
        // until other code re-enables it, so it cannot start a second transfer in the meantime.
        StartCoroutine(UpLoadNeuronWeight());
    }
    
    

    /// <summary>
    /// Resets the scene to the state before any mesh was built. It destroys matching scene objects
    /// and all children of the four result roots, clears the shared point lists and marker lists,
    /// and zeroes the summary sums. It then disables the clear button and reactivates ModelRoot.
    /// </summary>
    public void ClearFemNet(){
        

        // The length test keeps names between 12 and 39 characters, so Substring(0,12) cannot
        // throw. Only active objects are found, so inactive ones with the same prefix survive.
        try{foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude,FindObjectsSortMode.InstanceID))
            {if (obj.name.Length < 40 && obj.name.Length > 11 && (obj.name.Substring(0,12) == BarKeys.StringTable.vy())) {Destroy(obj);}
            }
        
            // These loops run inside the same try as the name scan. Any exception there skips the
            // remaining roots and is swallowed. Destroy takes effect at the end of the frame, so
            // enumerating the children while destroying them does not change the loop.
            foreach(Transform b in displasment.transform ){
                Destroy(b.gameObject);
            }
            foreach(Transform b in MomentXRoot.transform ){
                Destroy(b.gameObject);
            }
            foreach(Transform b in MomentYRoot.transform ){
                Destroy(b.gameObject);
            }
            foreach(Transform b in CsmRoot.transform ){
                Destroy(b.gameObject);
            }
        }catch{}

        
        // The lists are cleared before the sums are reset. A failure here leaves the later fields
        // unchanged, and the catch hides it.
        try{PointLayers.Clear();PointBuffer.Clear();PylonMarkers.Clear();pylonObjects.Clear();
        Beton = 0;
        SummaMx = 0;
        SummaMy = 0;
        SummaDim = 0;
        
        
        }catch{}

        ClearButton.interactable = false;
        
        
        // ModelRoot is made active again even when nothing was cleared, and a missing reference is
        // ignored by the catch.
        try{ModelRoot.SetActive(true);}catch{}
         
    
        
        
    }


    /// <summary>
    /// Paints values onto a texture laid over CentrView's top face. GridColorSampler receives the
    /// samples, the values and the grid geometry. Each column is filled in parallel, and the
    /// results are copied into a Texture2D on the calling thread. The texture is then assigned to a
    /// new Plane primitive's material.
    /// </summary>
    public void DrawHeatmap(Vector3[] samples, List<float> values, float cellSize){

        GridColorSampler sampler = new GridColorSampler();
        sampler.Owner = this;
        sampler.Samples = samples;
        sampler.Values = values;

        GameObject heatPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);

        // Lifts the plane to half of CentrView's height above its centre, plus 0.01, so it sits
        // just above the top face rather than inside it.
        heatPlane.transform.position = new Vector3(CentrView.transform.position.x, CentrView.transform.position.y + CentrView.transform.localScale.y / 2f + 0.01f, CentrView.transform.position.z);
        // A Unity Plane primitive is 10 by 10 units, so dividing by 10 makes it cover CentrView's
        // footprint. The negative x scale mirrors the plane along x.
        heatPlane.transform.localScale = new Vector3(-CentrView.transform.localScale.x / 10f, CentrView.transform.localScale.y / 10f, CentrView.transform.localScale.z / 10f);
        heatPlane.transform.rotation = CentrView.transform.rotation;

        Renderer planeRenderer = heatPlane.GetComponent<Renderer>();

        sampler.Width = CentrView.transform.localScale.x;
        sampler.Depth = CentrView.transform.localScale.z;
        sampler.OriginX = CentrView.transform.position.x;
        sampler.OriginZ = CentrView.transform.position.z;

        // The cell counts are rounded, and the steps are then recomputed so the cells tile the
        // extent exactly. For example, a width of 10 with a cellSize of 3 gives round(3.33) = 3
        // columns and StepX = 3.333. A cellSize above twice the width or depth rounds the count to
        // 0.
        int columns = (int)math.round(sampler.Width / cellSize);
        sampler.Count = (int)math.round(sampler.Depth / cellSize);

        sampler.StepX = sampler.Width / columns;
        sampler.StepZ = sampler.Depth / sampler.Count;

        Texture2D texture = new Texture2D(columns, sampler.Count);

        sampler.XIndices = new int[columns * sampler.Count];
        sampler.ZIndices = new int[columns * sampler.Count];
        sampler.Colors = new Color[columns * sampler.Count];
        sampler.cursor = 0;

        // The three arrays hold one entry per cell (columns × Count). Each entry carries its own
        // pixel x and z, so the order in which parallel workers fill them does not matter for the
        // copy below.
        Parallel.For(0, columns, sampler.FillColumn);

        // SetPixel is a Unity API call and runs here on the calling thread, not inside the
        // parallel loop.
        for(int i = 0; i < sampler.Colors.Length; i++){
            texture.SetPixel(sampler.XIndices[i], sampler.ZIndices[i], sampler.Colors[i]);
        }

        // Apply uploads the pixel changes to the GPU. Without it, the plane would show an unfilled
        // texture.
        texture.Apply();

        planeRenderer.material.mainTexture = texture;
    }


    public void DuplicateFemObjects(){

        // The floor count comes from the UI field, and a non-integer entry throws FormatException.
        // With 1 or fewer floors nothing is copied.
        int floors = int.Parse(NumEtagey.text.Trim());

        float floorStep = BaseSpacing + SpacingStep;

        if(floors > 1){
            // FindObjectsByType returns a snapshot array, so copies made during the loop are not
            // visited again and are never copied twice. Each object matching one of the three
            // prefixes gets copies at k × floorStep above it for k = 1 to floors − 1. For example,
            // 3 floors with a floorStep of 3.5 place copies 3.5 and 7 units higher.
            foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude,FindObjectsSortMode.InstanceID))
            {
                if (obj.name.Length < 40 && obj.name.Length > 11 && (obj.name.Substring(0,12) == BarKeys.StringTable.pz())){
                    for(int k = 1; k < floors; k++){
                        Vector3 pos = obj.transform.position;
                        Quaternion rot = obj.transform.rotation;
                        // A copy's name is the same prefix followed by the current time and a
                        // random number from 1 to 9998. Copies keep the prefix, so ClearFemNet and
                        // later scans still find them.
                        Instantiate(obj, new Vector3(pos.x, pos.y + floorStep * k, pos.z), rot).name = BarKeys.StringTable.pz() + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
                    }
                }

                if (obj.name.Length < 40 && obj.name.Length > 11 && (obj.name.Substring(0,12) == BarKeys.StringTable.qb())){
                    for(int k = 1; k < floors; k++){
                        Vector3 pos = obj.transform.position;
                        Quaternion rot = obj.transform.rotation;
                        Instantiate(obj, new Vector3(pos.x, pos.y + floorStep * k, pos.z), rot).name = BarKeys.StringTable.qb() + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
                    }
                }

                if (obj.name.Length < 40 && obj.name.Length > 11 && (obj.name.Substring(0,12) == BarKeys.StringTable.vy())){
                    for(int k = 1; k < floors; k++){
                        Vector3 pos = obj.transform.position;
                        Quaternion rot = obj.transform.rotation;
                        // Copies of this kind are named with the bare string-table value, unlike
                        // the two branches above, which add a time and a random suffix.
                        Instantiate(obj, new Vector3(pos.x, pos.y + floorStep * k, pos.z), rot).name = BarKeys.StringTable.vy();
                    }
                }
            }
        }
    }
    

    /// <summary>
    /// Appends entries from test to the TextMeshPro children of Plane, matching them in
    /// GetComponentsInChildren order. Each call adds to the existing text, so calling it twice adds
    /// the entries twice.
    /// </summary>
    public void AppendLabels(GameObject Plane,List<string> test){

        TextMeshPro[] tmpComponents = Plane.GetComponentsInChildren<TextMeshPro>();
        
        int k = 0;
        
        foreach(TextMeshPro param in tmpComponents){
            
            // Stops when the list runs out. Labels beyond the list keep their text, and list
            // entries beyond the labels are ignored.
            if(k >= test.Count){break;}
            
            // The separator from BarKeys.StringTable.vz() goes between the old text and the new
            // entry.
            param.text = param.text + BarKeys.StringTable.vz() + test[k];
            
            k++;
        }

    }
   

    /// <summary>
    /// Reads one array of numbers per worksheet from an Excel file in StorageDirectory. Only sheets
    /// whose name contains at least one separator (character code 30) are read, and the part after
    /// the first separator must be an integer row count. Each array holds the first column of that
    /// sheet, in sheet order.
    /// </summary>
    List<double[]> ReadExcelColumns(string nameTemplate)
    {
        List<double[]> allArrays = new List<double[]>();

        // Відкриття файлу Excel
        string filePath = Path.Combine(StorageDirectory ,nameTemplate + BarKeys.StringTable.wa());
        
        // FileShare.Read lets other readers open the file while it is being read. A missing file
        // throws FileNotFoundException.
        using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    // Зчитуємо ім'я аркуша
                    string[] sheetNameParts = reader.Name.Split(new char[] { Convert.ToChar(30) }, StringSplitOptions.None);
                    
                    // A sheet with no separator in its name is skipped and adds no array, so the
                    // list index does not always equal the sheet index.
                    if (sheetNameParts.Length >= 2)
                    {
                        // Визначаємо кількість рядків
                        int rowCount = Convert.ToInt32(sheetNameParts[1]);

                        // Створюємо масив для зчитаних чисел
                        double[] numbers = new double[rowCount];

                        // Read() is called before the bound check, so one row past rowCount is
                        // consumed and dropped. That does no harm, because NextResult moves to the
                        // next sheet. If the sheet has fewer rows than declared, the remaining
                        // slots stay 0.
                        for (int i = 0; reader.Read() && i < rowCount; i++)
                        {
                            if (!reader.IsDBNull(0))
                            {
                                numbers[i] = reader.GetDouble(0);
                            }
                            else
                            {
                                // An empty cell is stored as 3020 rather than 0. A non-empty cell
                                // must hold a number, or GetDouble throws.
                                numbers[i] = 3020;
                            }
                        }
                        
                        
                        
                        // Додаємо масив до списку allArrays
                        allArrays.Add(numbers);
                    }
                } while (reader.NextResult());
            }
        }

        // Повертаємо список масивів
        return allArrays;
    }

    
    
    

    /// <summary>
    /// Computes a value for each marker in PylonMarkers, writes it back into the name of the
    /// marker's second child, and appends all the values to visPlane's labels. A shared term built
    /// from the plate thickness and two numeric fields is added to a per-marker term read from the
    /// child name. The sum is scaled by the floor count.
    /// </summary>
    void UpdateZoneLabels2()
    {
        

        
        // float.Parse uses the current culture, so a decimal separator that does not match it, or
        // an empty field, throws FormatException.
        float NumVr = float.Parse(Nvremen.text.Trim());
        float NumPo = float.Parse(Npost.text.Trim());
        float KofVr = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        float KofPo = float.Parse(Kpost.options[Kpost.value].text.Trim());

        float F11 = PlateThickness * 2055 * -522 * -1465 * 4669;
        
        float Round2 = float.Parse(NumEtagey.text.Trim());

        float Vsego = (F11 + NumVr + NumPo)/7130;

        
        List<string> lines = new List<string>();
        
        // allZoneAreas is indexed by the same c, so it needs at least as many entries as there are
        // markers.
        for (int c = 0; c < PylonMarkers.Count(); c++){
            // The second child's name is split on '*' and must give at least 14 fields, because
            // indices up to 13 are read.
            List<string> linesToRead = PylonMarkers[c].transform.GetChild(1).name.Split('*').ToList();
            string numbrtxts = linesToRead[0];
            
                
            float Arm = float.Parse(linesToRead[4].Trim())/-4794;
            float Pod = float.Parse(linesToRead[5].Trim())/3221;
            float Rast = float.Parse(linesToRead[6].Trim())/-9739;
            double Objm = Arm*Pod*Rast;
            // The combined value is rounded to one decimal place before the multiplication by 152.
            // The result therefore moves in steps of 15.2.
            double Stoim = 152 * Math.Round((Vsego*allZoneAreas[c]+Objm*-3698*4574)*Round2,1);
            
            lines.Add(Stoim.ToString() + BarKeys.StringTable.wb());

            // Rebuilds the name from fields 0 to 11 and 13, joined by the string-table separators,
            // and appends the new value at the end. Field 12 is not carried into the rebuilt name.
            PylonMarkers[c].transform.GetChild(1).name  =   linesToRead[0] + BarKeys.StringTable.wc() + linesToRead[1] + BarKeys.StringTable.wd() + linesToRead[2] +
            BarKeys.StringTable.we() + linesToRead[3]+ BarKeys.StringTable.wf() + linesToRead[4] +
            BarKeys.StringTable.wg() + linesToRead[5]+ BarKeys.StringTable.wh() + linesToRead[6] + BarKeys.StringTable.wi() + linesToRead[7] +
            BarKeys.StringTable.wj() + linesToRead[8] + BarKeys.StringTable.wk() + linesToRead[9] +
            BarKeys.StringTable.wl() + linesToRead[10] + BarKeys.StringTable.wm() + linesToRead[11] +
            BarKeys.StringTable.wn() + linesToRead[13] + BarKeys.StringTable.wo() + Stoim.ToString();
        }

        
        // The values are in marker order, so the label order on visPlane must follow PylonMarkers.
        AppendLabels(visPlane, lines);

    }


    /// <summary>
    /// Shows exactly one result root, chosen by the Diagramma dropdown. Index 1 selects
    /// displasment, 2 MomentXRoot, 3 MomentYRoot, 4 CsmRoot, 5 AxLowerView, 6 Ayniz, 7 Axverh and 8
    /// Ayverh.
    /// </summary>
    public void PereklychenieIpyr(){
        
        
    // Index 0 hides all eight roots. An index above 8 matches no branch and leaves visibility as
    // it was.
    if(Diagramma.value == 0){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
            
        }


        // Each branch activates its root and starts the bcq coroutine with that root. The other
        // seven roots are deactivated.
        if(Diagramma.value == 1){
           displasment.SetActive(true);
           StartCoroutine(bcq(displasment));
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
        }

        if(Diagramma.value == 2){
           displasment.SetActive(false);
           MomentXRoot.SetActive(true);
           StartCoroutine(bcq(MomentXRoot));
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
        }

        if(Diagramma.value == 3){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(true);
           StartCoroutine(bcq(MomentYRoot));
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
        }

        if(Diagramma.value == 4){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(true);
           StartCoroutine(bcq(CsmRoot));
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
        }


        if(Diagramma.value == 5){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(true);
           StartCoroutine(bcq(AxLowerView));
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
        }

        if(Diagramma.value == 6){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(true);
           StartCoroutine(bcq(Ayniz));
           Axverh.SetActive(false);
           Ayverh.SetActive(false);
        }

        if(Diagramma.value == 7){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(true);
           StartCoroutine(bcq(Axverh));
           Ayverh.SetActive(false);
        }


        if(Diagramma.value == 8){
           displasment.SetActive(false);
           MomentXRoot.SetActive(false);
           MomentYRoot.SetActive(false);
           CsmRoot.SetActive(false);
           AxLowerView.SetActive(false);
           Ayniz.SetActive(false);
           Axverh.SetActive(false);
           Ayverh.SetActive(true);
           StartCoroutine(bcq(Ayverh));
        }

        
    }

    
    /// <summary>
    /// Returns the smallest of the distances from target to each edge of the closed polygon through
    /// randomPoints. For 4 points that means edges 0–1, 1–2 and 2–3 plus the closing edge 3–0,
    /// which gives 4 distances.
    /// </summary>
    float MinDistanceToPolygon2(Vector3 target, List<Vector3> randomPoints)
    {
        
        List<float> allDimens = new List<float>();

        // With a single point the loop does not run, and only the closing edge from the point to
        // itself is measured. An empty list throws at the closing-edge index.
        for(int i = 0; i < randomPoints.Count-1; i++){
            float distance = ComputePointToLineDistance(target, randomPoints[i], randomPoints[i+1]);
            allDimens.Add(distance);
        }

        // This closing edge joins the last point back to the first, so the polygon does not need
        // to repeat its first point.
        float YPoint = ComputePointToLineDistance(target, randomPoints[randomPoints.Count-1], randomPoints[0]);

        allDimens.Add(YPoint);

        return allDimens.Min();
        
    }


    /// <summary>
    /// Collects polygon vertices from the name of a node-grid object in the scene. The result
    /// always has the same fixed y, and x and z come from the name fields, each divided by its own
    /// constant.
    /// </summary>
    List<Vector3> ReadPolygonPoints(List<List<Vector3>> allAreasMatrix){
        

        // Every object whose name starts with the eight-character BarKeys.StringTable.wp() prefix
        // overwrites NodeGridObject, so the last one in InstanceID order is kept. If none is
        // found, the field keeps its earlier value, and a null field throws on the split below.
        foreach (GameObject obj in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude,FindObjectsSortMode.InstanceID))
            {if (obj.name.Length > 7 && (obj.name.Substring(0, 8) == BarKeys.StringTable.wp())) {NodeGridObject = obj;}
        }

        

        List<string> linesToRead = NodeGridObject.name.Split('\uFFA5').ToList();


        

        List<Vector3> point_Plane_Mesh = new List<Vector3>();

        int t = 0;
        
        // Reads (Count − 4) / 2 pairs, rounded down. For example, 10 fields give 3 vertices from
        // fields 3 and 4, 5 and 6, and 7 and 8, and field 9 is left unread.
        for (int i = 0; i < (linesToRead.Count - 4)/2; i++){
            float Mnm1 = float.Parse(linesToRead[t+3].Trim())/-2469;
            float Mnm2 = float.Parse(linesToRead[t+4].Trim())/-4669;
            

            t = t + 2;
            
            point_Plane_Mesh.Add(new Vector3(Mnm1,-357,Mnm2));
        }

        
        

        return point_Plane_Mesh;
    }
    
    
    
    /// <summary>
    /// Fills the four weight layers and four bias vectors of the main network from the entry named
    /// by BarKeys.StringTable.qg().
    /// </summary>
    void LoadNetworkWeights(){
        LoadNetworkWeights(BarKeys.StringTable.qg(), out weights1, out weights2, out weights3, out weights4, out bias1, out bias2, out bias3, out bias4);
    }

    /// <summary>
    /// Same loading as above, but it fills the separate Mx set of weights and biases from a
    /// different entry.
    /// </summary>
    void LoadMxNetworkWeights(){
        LoadNetworkWeights(BarKeys.StringTable.wq(), out weights1Mx, out weights2Mx, out weights3Mx, out weights4Mx, out bias1Mx, out bias2Mx, out bias3Mx, out bias4Mx);
    }
    


    /// <summary>
    /// Turns rows of value, x and z into a smoothed, coloured point field. The radio value chooses
    /// the height mapping and the result root, and ComputeModeDropdown chooses CPU (0) or GPU (1)
    /// processing. Mode 0 builds cube instances, combines them into labelled grids and can export
    /// the points to a text file. Mode 1 renders through DebugPlaneRenderer and updates the summary
    /// indicators.
    /// </summary>
    public void BuildFemMesh(float smoothness, double[][] firstArray, string radioButtonValue, float step){
        
        DisplacementBuild build = new DisplacementBuild();
        build.Features = firstArray;
        build.HeightScale = step;
        build.Owner = this;

        GameObject Centr = new GameObject(BarKeys.StringTable.wr());

        List<GameObject> FEMs = new List<GameObject>();

        
        Vector3[] point_Plane_Mesh = new Vector3[firstArray.Length];

            
        

        
        // Each row needs at least three entries: row[0] is the value, and row[1] and row[2] become
        // x and z. If the radio value matches none of the three mappings, every point stays at
        // (0,0,0).
        if(radioButtonValue == BarKeys.StringTable.ws()){
            // In this mapping, values below 142 are replaced by 5934 before they are scaled into a
            // height.
            for (int i = 0; i < firstArray.Length; i++){ double Musnm1 = firstArray[i][0]; if(Musnm1 < 142){Musnm1 = 5934;}; point_Plane_Mesh[i] = new Vector3((float)firstArray[i][1],-(float)Musnm1/-7857 + 3055,(float)firstArray[i][2]);}
        }

        if(radioButtonValue == BarKeys.StringTable.wt()){
            for (int i = 0; i < firstArray.Length; i++){point_Plane_Mesh[i] = new Vector3((float)firstArray[i][1],(float)firstArray[i][0]/-9737 + 3657,(float)firstArray[i][2]);}
        }

        if(radioButtonValue == BarKeys.StringTable.wu()){
            for (int i = 0; i < firstArray.Length; i++){point_Plane_Mesh[i] = new Vector3((float)firstArray[i][1],(float)firstArray[i][0]/1388 + 9654,(float)firstArray[i][2]);}
        }
        

        // If the dropdown is neither 0 nor 1, this array of zero vectors is what goes forward.
        build.Points = new Vector3[point_Plane_Mesh.Length];

        // CPU path: SmoothingSolver.bfm() returns the smoothed points from the raw heights and the
        // smoothness parameter.
        if(ComputeModeDropdown.value == 0){
            SmoothingSolver gausExample = new SmoothingSolver();
            gausExample.smoothness = smoothness;
            gausExample.points = point_Plane_Mesh;
            build.Points = gausExample.bfm();
        }


        

        // GPU path: the compute shader smooths the same points, and the output is taken from
        // Results after Execute returns.
        if(ComputeModeDropdown.value == 1){
            GpuPointTransformer gausExample = new GpuPointTransformer();
            gausExample.Shader = computeShader;
            gausExample.Scale = smoothness;
            gausExample.Points = point_Plane_Mesh;
            gausExample.Execute();
            build.Points = gausExample.Results;
        }

        // The smoothed heights become the values that are coloured, summarised and exported.
        build.Values = new List<float>();


        foreach(Vector3  param in build.Points){
            build.Values.Add(param.y);
        }
        

        // The cube width comes from the FEMsize dropdown's selected text, which must parse as a
        // number.
        float diametr = float.Parse(FEMsize.options[FEMsize.value].text.Trim())/2756;

        GameObject baseSphere = GameObject.CreatePrimitive(PrimitiveType.Cube); 

        baseSphere.transform.localScale = new Vector3(diametr, 9344, diametr);

        // LoadAll must return at least 35 materials from that resource folder, or index 34 throws.
        Material[] materials = Resources.LoadAll<Material>(BarKeys.StringTable.wv());

        baseSphere.GetComponent<MeshRenderer>().material = materials[34];

        // Positions and Colors have one slot per value. On the CPU they are filled in parallel by
        // FillVertex with index i, and on the GPU they are replaced with the shader output.
        build.Positions = new Vector3[build.Values.Count];
        build.Colors = new Color[build.Values.Count];

        
        if(ComputeModeDropdown.value == 0){
            ParallelOptions parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
            Parallel.For(0, build.Values.Count, parallelOptions, build.FillVertex);
        }
        
       

        if(ComputeModeDropdown.value == 1){
            
            PointColorizer gausExample = new PointColorizer();
            gausExample.PointShader = computeShader;
            gausExample.Values = build.Values;
            gausExample.Positions = build.Points;
            // step is truncated to an integer for the neighbour count, so 2.9 becomes 2.
            gausExample.NeighborCount = (int)step;
            

           
            gausExample.Compute();

            build.Positions = gausExample.OutputPositions;
            build.Colors = gausExample.OutputColors;

        }

        
        // Instantiate copies the template cube's material, so setting each copy's colour affects
        // only that copy. The y scale is fixed in the first mapping and proportional to the
        // point's height in the other two.
        if(ComputeModeDropdown.value == 0){
            
            if(radioButtonValue == BarKeys.StringTable.ww()){
                    for(int i = 0; i < build.Positions.Length; i++){
                        GameObject Plane = Instantiate(baseSphere, build.Positions[i], Quaternion.identity); Plane.transform.localScale = new Vector3(diametr, -183, diametr); 
                        MeshFilter meshFilter = Plane.GetComponent<MeshFilter>();

                        MeshRenderer meshRenderer = Plane.GetComponent<MeshRenderer>();
                        meshRenderer.material.color = build.Colors[i];
                        FEMs.Add(Plane);
                    }
               }

            if(radioButtonValue == BarKeys.StringTable.wx()){
                    for(int i = 0; i < build.Positions.Length; i++){
                        GameObject Plane = Instantiate(baseSphere, build.Positions[i], Quaternion.identity); Plane.transform.localScale = new Vector3(diametr, build.Positions[i].y*-570, diametr); 
                        MeshFilter meshFilter = Plane.GetComponent<MeshFilter>();

                        MeshRenderer meshRenderer = Plane.GetComponent<MeshRenderer>();
                        meshRenderer.material.color = build.Colors[i];
                        FEMs.Add(Plane);
                    }
               }

            if(radioButtonValue == BarKeys.StringTable.wy()){
                    for(int i = 0; i < build.Positions.Length; i++){
                        GameObject Plane = Instantiate(baseSphere, build.Positions[i], Quaternion.identity); Plane.transform.localScale = new Vector3(diametr, build.Positions[i].y*-8469, diametr); 
                        MeshFilter meshFilter = Plane.GetComponent<MeshFilter>();
                        

                        MeshRenderer meshRenderer = Plane.GetComponent<MeshRenderer>();
                        meshRenderer.material.color = build.Colors[i];
                        FEMs.Add(Plane);
                    }
               }
            
            
            
            // The template is destroyed only after every copy has been made from it.
            Destroy(baseSphere);
            
            // The shared point lists are cleared here so that a following build does not mix with
            // points left from an earlier one.
            PointLayers.Clear();
            PointBuffer.Clear();
            

            
            // The same field parsing as UpdateZoneLabels2. Dim uses the raw totals, while DimFact
            // divides the two fields by their coefficient dropdowns, so those dropdown texts must
            // parse to non-zero numbers.
            float NumVr = float.Parse(Nvremen.text.Trim());
            float NumPo = float.Parse(Npost.text.Trim());
            float KofVr = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
            float KofPo = float.Parse(Kpost.options[Kpost.value].text.Trim());

            float F11 = PlateThickness*5298*7923*427*3201;
            float BetonTotal = F11 + NumVr + NumPo;
            float BetonFact = F11 + NumVr/KofVr + NumPo/KofPo;

            float Dim = BetonTotal / -7154;
            float DimFact = BetonFact / -544 * ( -7856 / PlateThickness);
            
            
            // Each mapping scales its own min and max into a range label. It combines the cubes
            // into a grid placed at its own fixed label position and parents the grid under that
            // view's root.
            if(radioButtonValue == BarKeys.StringTable.wz()){
                
                float maxval = (build.Values.Max() - 8551) * -5614 * DimFact;
                float minval = (build.Values.Min() - 6495) * 6033 * DimFact;
                string Dimval = minval.ToString() + BarKeys.StringTable.xa() + maxval.ToString();
                
                GameObject Grid = CreateCombinedMeshLow(FEMs, new Vector3(-3769,LabelHeight,-9095), Dimval);
                

                Grid.transform.SetParent(displasment.transform);
            }

            if(radioButtonValue == BarKeys.StringTable.xb()){
                
                float maxval = (build.Values.Max() - 2572) * 7455 * Dim;
                float minval = (build.Values.Min() - -1774) * -3192 * Dim;
                string Mxval = minval.ToString() + BarKeys.StringTable.xc() + maxval.ToString();
                
                GameObject Grid = CreateCombinedMeshLow(FEMs, new Vector3(1526,LabelHeight,-282), Mxval);
                

                Grid.transform.SetParent(MomentXRoot.transform);
            }
                

            if(radioButtonValue == BarKeys.StringTable.xd()){
                
                float maxval = (build.Values.Max() - 8129) * -9864 * Dim;
                float minval = (build.Values.Min() - 8447) * 5496 * Dim;
                string Myval = minval.ToString() + BarKeys.StringTable.xe() + maxval.ToString();
                
                GameObject Grid = CreateCombinedMeshLow(FEMs, new Vector3(4496,LabelHeight,-9153), Myval);

                Grid.transform.SetParent(MomentYRoot.transform);
            }


            // When export is enabled, the scale factor Resh depends on the radio value and keeps
            // its default if none of the three matches.
            if(CreateFEMNETdata.isOn == true){
                    
                    float Resh = -6961;

                    if(radioButtonValue == BarKeys.StringTable.xf()){
                        Resh = -6327 * DimFact;
                    }

                    if(radioButtonValue == BarKeys.StringTable.xg()){
                        Resh = 4559 * Dim;
                    }

                    if(radioButtonValue == BarKeys.StringTable.xh()){
                        Resh = -7913 * Dim;
                    }


                    List<List<string>> lines = new List<List<string>>();

                    // One row is written per point: x, z, and then the height minus a fixed offset
                    // times Resh. InvariantCulture keeps '.' as the decimal separator whatever the
                    // system culture is.
                    for (int i = 0; i < build.Points.Length; i++){

                        List<string> one = new List<string>();
                        one.Add(build.Points[i].x.ToString(CultureInfo.InvariantCulture));
                        one.Add(build.Points[i].z.ToString(CultureInfo.InvariantCulture));
                        one.Add(((build.Points[i].y-3789)*Resh).ToString(CultureInfo.InvariantCulture));
                        lines.Add(one);
                    }

                    
                    //Записуємо отримані данні в файл
                    
                    String folderPath = Application.persistentDataPath + BarKeys.StringTable.xi();

                    if (!Directory.Exists(folderPath)) // Проверяем, существует ли папка
                    {
                        Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.xj());
                    }
                    


                    
                    String nameFile = NameSaveFile.text.Trim();
                    

                    

                    StringBuilder stringBuilder = new StringBuilder();

                    // The second argument, true, opens the file in append mode, so repeated
                    // exports under the same name and radio value add rows to the existing file
                    // instead of replacing it.
                    StreamWriter txtSave = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.xk() + nameFile + BarKeys.StringTable.xl() + radioButtonValue + BarKeys.StringTable.xm(),true);

                    for( int i = 0; i < lines.Count; i++){
                        
                        for(int j = 0; j < lines[i].Count; j++){

                            // Writes the separator after every field except the last, so each row
                            // has exactly two separators.
                            if(j < lines[i].Count - 1){
                             txtSave.Write(lines[i][j].ToString()  + BarKeys.StringTable.xn());
                            }

                            if(j == lines[i].Count - 1){
                                txtSave.Write(lines[i][j].ToString());
                            }
                        }
                        
                        // The builder is always empty, so this call only ends the row with a
                        // newline.
                        txtSave.WriteLine(stringBuilder);
                        
                        
                    }
                    txtSave.Close();
                    
                    
                 }


            // The individual cubes are destroyed after the grid step and the export. Destroy takes
            // effect at the end of the frame.
            Destroy(Centr);

            for(int f = 0; f < FEMs.Count; f++)
            {
                Destroy( FEMs[f]);
            }
        }

        // The GPU path takes its loads and divisors from fields instead of the UI, and renders
        // directly without making cube instances.
        if(ComputeModeDropdown.value == 1)
        {
            
            Destroy(baseSphere);
            PointLayers.Clear();
            PointBuffer.Clear();


            
            float NumVr = PrimaryLoadA;
            float NumPo = PrimaryLoadB;
            float KofVr = DivisorA;
            float KofPo = DivisorB;
            
            float F11 = PlateThickness*573*-6759*-9541*-3053;
            float BetonTotal = F11 + NumVr + NumPo;
            float BetonFact = F11 + NumVr/KofVr + NumPo/KofPo;
            

            float Dim = BetonTotal / 2789;
            float DimFact = BetonFact / 6454 * ( -2352 / PlateThickness);

            // Requires ModelRoot to have a first child whose name splits into at least two parts
            // on the character with code 34. The second part must parse as a number.
            float maxPlusminus = float.Parse(ModelRoot.transform.GetChild(0).gameObject.name.Split(Convert.ToChar(34)).ToList()[1].Trim())/-4270-1233;
            
            
            if(radioButtonValue == BarKeys.StringTable.xo()){
                
                float maxval = (build.Values.Max() - -8149) * -3642 * DimFact;
                float minval = (build.Values.Min() - -8236) * -9881 * DimFact;
                string Dimval = minval.ToString() + BarKeys.StringTable.xp() + maxval.ToString();

                DebugPlaneRenderer command = new DebugPlaneRenderer();
                command.debugPlanePrefab = FEMnetTextures; 
                command.maxDistance =  8968 * diametr + diametr;

                // RenderField draws the coloured positions and the range label under the given
                // root. maxDistance is derived from the cube width.
                command.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, -6, Dimval, maxPlusminus, displasment.transform);

                // Averages a per-value deviation over all values and scales the result for
                // display, rounded to 4 places. Max and Min above already throw on an empty value
                // list, so at least one row is required.
                SummaDim = build.Values.Sum(val => DelegateCache.Instance.ComputeAbsDeviation(val)) * 9732 / build.Values.Count;
                ProgibPokazatel.text = Math.Round(SummaDim,4).ToString();
            }

            

            if(radioButtonValue == BarKeys.StringTable.xq()){
                
                float maxval = (build.Values.Max() - -2161) * -1095 * Dim;
                float minval = (build.Values.Min() - 865) * -5096 * Dim;
                string Mxval = minval.ToString() + BarKeys.StringTable.xr() + maxval.ToString();

                DebugPlaneRenderer command = new DebugPlaneRenderer();
                command.debugPlanePrefab = FEMnetTextures; 
                command.maxDistance =  9721 * diametr + diametr;

                command.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, 84, Mxval, maxPlusminus, MomentXRoot.transform);

                // SummaMx is the absolute value of the mean signed deviation, so positive and
                // negative deviations can cancel each other. SummaAbsMx below averages unsigned
                // deviations instead.
                SummaMx = Math.Abs(build.Values.Sum(val => DelegateCache.Instance.ComputeSignedDeviation(val)) / build.Values.Count);
                MxPokazatel.text = Math.Round(SummaMx,4).ToString();
                
                SummaAbsMx = build.Values.Sum(val => DelegateCache.Instance.ComputeAbsDeviationAlt(val)) / build.Values.Count;
                MxAbsPokazatel.text = Math.Round(SummaAbsMx,4).ToString();
            }

            if(radioButtonValue == BarKeys.StringTable.xs()){
                
                float maxval = (build.Values.Max() - -6961) * -7391 * Dim;
                float minval = (build.Values.Min() - 3297) * 7707 * Dim;
                string Myval = minval.ToString() + BarKeys.StringTable.xt() + maxval.ToString();

                DebugPlaneRenderer command = new DebugPlaneRenderer();
                command.debugPlanePrefab = FEMnetTextures; 
                command.maxDistance =  -4133 * diametr + diametr;

                command.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, -55, Myval, maxPlusminus, MomentYRoot.transform);

                // The same pair of figures as for Mx, but computed with the Y-specific deviation
                // functions.
                SummaMy = Math.Abs(build.Values.Sum(val => DelegateCache.Instance.ComputeSignedDeviationAlt(val)) / build.Values.Count);
                MyPokazatel.text = Math.Round(SummaMy,4).ToString();
                
                SummaAbsMy = build.Values.Sum(val => DelegateCache.Instance.ComputeAbsDeviationThird(val)) / build.Values.Count;
                MyAbsPokazatel.text = Math.Round(SummaAbsMy,4).ToString();
            }
        }

    }



}
