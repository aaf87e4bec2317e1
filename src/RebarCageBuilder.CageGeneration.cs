/*
 * Builds rebar cages for analysis panels and pillars, lays out a line of columns along each wall,
 * gathers building parts for the solver and moves pylon and slab children onto outline points.
 * GenerateRebarCage and GenerateRebarCageAlt find objects by name prefix and read a force value
 * from the '§'-separated name of child 0. Each then picks a bar diameter, creates temporary
 * primitive bars and merges them into one coloured mesh parented to the element before destroying
 * the primitives. CreateSnapCoroutine returns a one-step iterator that fills createdLayers from
 * createdLabels. NullWaitIterator waits, moves children, then advances LoadRangeSlider.
 * CombineToBuilding collects panel, slab and pylon parts and starts CreateSolverRoutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


public partial class RebarCageBuilder : MonoBehaviour
{
    /// <summary>
    /// Scans every active object and builds a two-face cage for each analysis panel: vertical bars
    /// spaced along the width at both faces and horizontal rows spaced up the height at both faces.
    /// These are merged into one mesh under the panel. The panel's localScale is read as its size
    /// in metres.
    /// </summary>
    public void GenerateRebarCage()
    {

        GameObject[] Array = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject el in Array)
        {
            // Only names 35 to 57 characters long with this prefix qualify; the lower bound also
            // keeps Substring inside the string.
            if (el.name.Length < 58
                && el.name.Length > 34
                && el.name.Substring(0, "analiz_plits_panel".Length) == "analiz_plits_panel")
            {
                // Child 0's name is a '§'-separated record and field 35 is read below, so a record
                // with fewer than 36 fields throws and stops the whole scan.
                List<string> strAll = el.transform.GetChild(0).name.Split((char.Parse("§"))).ToList();

                // The rotation is saved so it can be restored after the bars are built in
                // unrotated space.
                Quaternion Rot = el.transform.localRotation;
                Vector3 posAll = el.transform.position;

                float maxRow = float.Parse(strAll[35]);


                int arm_wall_optim = 0;
                PrimitiveType objPrimitive = PrimitiveType.Cylinder;
                // The toggle picks both the primitive and a length divisor. Unity's default cube
                // is 1 unit tall and its cylinder 2 units, so dividing by 1 or 2 gives bars of the
                // same length either way.
                if (ArmWallOptim.isOn)
                {
                    objPrimitive = PrimitiveType.Cube;
                    arm_wall_optim = 1;
                }
                if (!ArmWallOptim.isOn)
                {
                    objPrimitive = PrimitiveType.Cylinder;
                    arm_wall_optim = 2;
                }

                float WPan = el.transform.localScale.x;
                float HPan = el.transform.localScale.y;
                float LPan = el.transform.localScale.z;

                // The panel is in metres and the steps in mm. Example: WPan 2 gives gorizstr = 2 /
                // 0.663 = 3 bars plus the closing bar. A panel narrower than 0.663 gets only the
                // closing bar.
                float step = (662 + 1) / 1000f;
                // This spacing only sets how many horizontal rows there are; it is replaced by an
                // even spacing after the vertical bars are made.
                float step1 = (2530 + 1) / 1000f;
                int gorizstr = (int)(WPan / step);
                int vertstr = (int)(HPan / step1);

                // The cover text (mm) less 5 mm, in metres. An input of 30 gives 0.025.
                float protectionslab = (float.Parse(ConcreteCoverInput.text) - 5) / 1000;
                float protectionslab1 = protectionslab;

                // Both strengths come from helpers on this class and feed only the delta formula.
                float compression = GetRebarStrength();
                float expansion = GetConcreteStrength();





                float vol_panel = WPan * LPan;

                // delta grows with the absolute force and shrinks as panel area times concrete
                // strength grows, all scaled by the rebar strength. When the area term outweighs
                // the force term, delta is negative and the diameter falls to Dmin below.
                float delta = ((((Math.Abs(maxRow) * 8.15f) * 6.084f) - ((vol_panel * expansion)))) * 4.264f / compression;

                // The selected dropdown captions are parsed as whole millimetres. Dmin is the
                // floor for the vertical bars' diameter, and Dhor is used as-is for every
                // horizontal bar.
                float Dmin = int.Parse(DminWall.options[DminWall.value].text.Trim());
                float Dhor = int.Parse(DminWallhor.options[DminWallhor.value].text.Trim());




                // There are three cases: delta >= 10 computes a diameter and raises it to Dmin if
                // smaller, delta < 8 uses Dmin, and delta from 8 up to 10 keeps 14. Example: delta
                // 9 gives 14.
                float diam = 14;//Диаметр арматуры в панели
                if (delta >= 10)
                {
                    // pr is delta per metre of width over 0.008. Example: delta 12 and WPan 2 give
                    // 12 / 2 / 0.008 = 750, which is passed to ComputeRebarDiameter.
                    float pr = (delta / WPan) / 0.008f;
                    diam = ComputeRebarDiameter(pr);
                    if (diam < Dmin)//Проверка мин диаметра арматуры плиты
                    {
                        diam = Dmin;
                    }

                }
                if (delta < 8)//Проверка мин диаметра арматуры плиты
                {
                    diam = Dmin;
                }



                List<GameObject> ListRebar = new List<GameObject> { };
                // Zeroing the rotation lines the panel's axes up with world axes, so the world
                // positions computed from posAll land correctly relative to the panel. Once the
                // bars are parented and merged, restoring Rot turns them with it.
                el.transform.localRotation = Quaternion.Euler(0, 0, 0);//ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!
                // posY is half the diameter plus half delta, both in mm, converted to metres.
                // Example: diam 14 and delta 6 give (7 + 3) / 1000 = 0.01. Vertical bars are
                // lowered by posY and lengthened by 2 * posY.
                float posY = ((diam / 2) + (delta / 2)) / 1000;



                // hight_str goes only into bar names. Example: HPan 3 and diam 14 give 3 + 7 * 1.8
                // = 15.6.
                float hight_str = HPan + (diam / 2) * 1.8f;
                // First face, at negative z. Bars start one full cover in from the left edge and
                // step right by 0.663. The closing bar after the loop sits one cover in from the
                // right edge, so the last gap is whatever width remains.
                for (int i = 0; i < gorizstr; i++)
                {
                    GameObject panV = GameObject.CreatePrimitive(objPrimitive);
                    panV.name = ((int)diam).ToString() + "_корд_г1_" + hight_str;
                    // The x offset uses the full cover while z uses the cover less 5 mm. Example:
                    // cover 30, WPan 2 and LPan 0.2 put bar 0 at x - 0.97 and z - 0.075.
                    panV.transform.position = new Vector3(posAll.x - (WPan / 2) + ((float.Parse(ConcreteCoverInput.text) / 1000)) + (step * i), posAll.y - (posY), posAll.z - (LPan / 2) + (protectionslab1));
                    panV.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                    panV.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    panV.GetComponent<Renderer>().material = RebarMat;
                    panV.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                    ListRebar.Add(panV);
                    // SetParent keeps the world position, so the bar stays where it was placed.
                    panV.transform.SetParent(el.transform);
                }
                GameObject pan_h1 = GameObject.CreatePrimitive(objPrimitive);
                pan_h1.name = ((int)diam).ToString() + "_корд_г2_" + hight_str;
                pan_h1.transform.position = new Vector3(posAll.x + (WPan / 2) - ((float.Parse(ConcreteCoverInput.text) / 1000)), posAll.y - (posY), posAll.z - (LPan / 2) + (protectionslab1));
                pan_h1.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                pan_h1.transform.localRotation = Quaternion.Euler(0, 0, 0);
                pan_h1.GetComponent<Renderer>().material = RebarMat;
                pan_h1.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                ListRebar.Add(pan_h1);
                pan_h1.transform.SetParent(el.transform);


                // Second face, at positive z: the same x layout mirrored in z.
                for (int i = 0; i < gorizstr; i++)
                {
                    GameObject panV_2 = GameObject.CreatePrimitive(objPrimitive);
                    panV_2.name = ((int)diam).ToString() + "_корд_г3_" + hight_str;
                    panV_2.transform.position = new Vector3(posAll.x - (WPan / 2) + ((float.Parse(ConcreteCoverInput.text) / 1000)) + (step * i), posAll.y - (posY), posAll.z + (LPan / 2) - protectionslab1);
                    panV_2.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                    panV_2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    panV_2.GetComponent<Renderer>().material = RebarMat;
                    panV_2.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                    ListRebar.Add(panV_2);
                    panV_2.transform.SetParent(el.transform);
                }
                GameObject pan_h2 = GameObject.CreatePrimitive(objPrimitive);
                pan_h2.name = ((int)diam).ToString() + "_корд_г4_" + hight_str;
                pan_h2.transform.position = new Vector3(posAll.x + (WPan / 2) - ((float.Parse(ConcreteCoverInput.text) / 1000)), posAll.y - (posY), posAll.z + (LPan / 2) - protectionslab1);
                pan_h2.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                pan_h2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                pan_h2.GetComponent<Renderer>().material = RebarMat;
                pan_h2.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                ListRebar.Add(pan_h2);
                pan_h2.transform.SetParent(el.transform);


                // step1 becomes an even spacing over the height. Example: HPan 6 with vertstr 2
                // gives 3. With vertstr 0 the loops below do not run and only the top bars are
                // made.
                step1 = HPan / vertstr;
                protectionslab = (float.Parse(ConcreteCoverInput.text) - 5) / 1000;
                protectionslab1 = protectionslab;

                float low1  = ((float.Parse(ConcreteCoverInput.text) / 1000));
                float low2 = low1;

                float Dhor1 = Dhor;


                // Horizontal rows on the positive-z face rise from the bottom edge plus the cover
                // less 5 mm, stepping by step1. The top bar after the loop sits the same distance
                // below the top edge.
                for (int i = 0; i < vertstr; i++)
                {
                    GameObject panH1 = GameObject.CreatePrimitive(objPrimitive);
                    
                    panH1.name = ((int)Dhor1).ToString() +"_кор_в1_" + WPan;
                    // localPosition is set while the bar has no parent, so it acts as a world
                    // position. In z the row sits one cover in from the face, then half Dhor back
                    // out. Example: LPan 0.2, cover 30 and Dhor 10 give z + 0.1 - 0.03 + 0.005 = z
                    // + 0.075.
                    panH1.transform.localPosition = new Vector3(posAll.x, posAll.y - (HPan / 2) + protectionslab1 + (step1 * i), posAll.z + (LPan / 2) - low1 + (Dhor1 / 2000));
                    panH1.transform.localScale = new Vector3(Dhor1 / 1000, WPan/ arm_wall_optim, Dhor1 / 1000);
                    // Euler(90, 90, 0) turns the primitive's long y axis onto world x, so the bar
                    // runs across the panel's width; after the divisor its length is WPan.
                    panH1.transform.localRotation = Quaternion.Euler(90, 90, 0);
                    panH1.GetComponent<Renderer>().material = RebarMat;
                    panH1.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                    ListRebar.Add(panH1);
                    panH1.transform.SetParent(el.transform);  
                }

                GameObject panH2 = GameObject.CreatePrimitive(objPrimitive);
                panH2.name = ((int)Dhor1).ToString() + "_кор_в2_" + WPan;
                panH2.transform.localPosition = new Vector3(posAll.x, posAll.y + (HPan / 2) - protectionslab1, posAll.z + (LPan / 2) - low1 + (Dhor1 / 2000));
                panH2.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                panH2.transform.localRotation = Quaternion.Euler(90, 90, 0);
                panH2.GetComponent<Renderer>().material = RebarMat;
                panH2.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                ListRebar.Add(panH2);
                panH2.transform.SetParent(el.transform);



                // Negative-z face rows, mirrored: one cover in, then half Dhor back out toward the
                // face.
                for (int i = 0; i < vertstr; i++)
                {
                    GameObject panG1 = GameObject.CreatePrimitive(objPrimitive);
                    panG1.name = ((int)Dhor1).ToString() + "_кор_в3_" + WPan;
                    panG1.transform.localPosition = new Vector3(posAll.x, posAll.y - (HPan / 2) + protectionslab1 + (step1 * i), posAll.z - (LPan / 2) + low2 - (Dhor1 / 2000));
                    panG1.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                    panG1.transform.localRotation = Quaternion.Euler(90, 90, 0);
                    panG1.GetComponent<Renderer>().material = RebarMat;
                    panG1.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                    ListRebar.Add(panG1);
                    panG1.transform.SetParent(el.transform);
                }
                GameObject panG2 = GameObject.CreatePrimitive(objPrimitive);
                panG2.name = ((int)Dhor1).ToString() + "_кор_в4_" + WPan;
                panG2.transform.localPosition = new Vector3(posAll.x, posAll.y + (HPan / 2) - protectionslab1, posAll.z - (LPan / 2) + low2 - (Dhor1 / 2000));
                panG2.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                panG2.transform.localRotation = Quaternion.Euler(90, 90, 0);
                panG2.GetComponent<Renderer>().material = RebarMat;
                panG2.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                ListRebar.Add(panG2);
                panG2.transform.SetParent(el.transform);


                // The merged object's name joins four values with '_': the vertical diameter in
                // metres, HPan * gorizstr * 7.8, Dhor in metres and WPan * vertstr * 7.8. Example:
                // diam 14, HPan 3 and gorizstr 3 give the values 0.014 and 70.2 for the first two.
                string ConstructorName = ((diam)/1000).ToString()  + "_"  + ((HPan * gorizstr) * 7.8f).ToString()  + "_" + (Dhor1 / 1000).ToString() + "_" + (WPan * vertstr* 7.8f).ToString();

                // Each temporary bar becomes one CombineInstance carrying its localToWorldMatrix,
                // so the merged vertices come out in world space.
                CombineInstance[] combine = new CombineInstance[ListRebar.Count];
                for (int i = 0; i < ListRebar.Count; i++)
                {
                    MeshFilter meshFilters = ListRebar[i].GetComponent<MeshFilter>();

                    // Every vertex gets the bar's material colour, so the single merged mesh keeps
                    // the per-diameter colours as vertex colours. They are written to the bar's
                    // mesh before CombineMeshes reads it.
                    Color[] colors = new Color[meshFilters.mesh.vertices.Length];
                    for (int x = 0; x < meshFilters.mesh.vertices.Length; x++)
                    {
                        colors[x] = ListRebar[i].GetComponent<Renderer>().material.color;
                    }

                    combine[i].mesh = meshFilters.mesh;
                    combine[i].transform = meshFilters.transform.localToWorldMatrix;
                    combine[i].mesh.colors = colors;
                }
                // A GameObject made with only a name sits at the world origin with an identity
                // transform, which matches the world-space vertices.
                GameObject model_rebar = new GameObject(ConstructorName);


                model_rebar.AddComponent<MeshRenderer>().material = RebarMat;

                MeshFilter filter = model_rebar.AddComponent(typeof(MeshFilter)) as MeshFilter;
                filter.mesh = new Mesh();
                // 32-bit indices let the merged mesh go past 65535 vertices, which many bars can
                // exceed.
                filter.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                model_rebar.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
                model_rebar.layer = 9;
                // The collider is added after the mesh is filled, so it takes its size from the
                // merged bounds.
                model_rebar.AddComponent<BoxCollider>();
                // Parenting keeps the world pose; restoring the panel's rotation on the next line
                // then turns the merged mesh with the panel.
                model_rebar.transform.SetParent(el.transform);
                el.transform.localRotation = Rot;

                foreach (GameObject obj in ListRebar)
                {
                    // Destroy takes effect at the end of the frame. CombineMeshes has already
                    // copied the geometry into the merged mesh, so the primitives are no longer
                    // needed.
                    Destroy(obj);
                }


            }

        }
    }

    /// <summary>
    /// Returns the iterator at state 0 for use with StartCoroutine; nothing runs until its first
    /// MoveNext.
    /// </summary>
    public IEnumerator CreateSnapCoroutine()
    {
        return new PylonLineBuilder(0) { Owner = this };
    }

    /// <summary>
    /// Started by CreateSnapCoroutine from PreProcessor, before NullWaitIterator snaps the
    /// ConstBase groups.
    /// </summary>
    private sealed class PylonLineBuilder : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// 0 means not yet run, 1 means the single wait has been yielded, and -1 is set while the
        /// step runs.
        /// </summary>
        private int state;
        private object currentValue;
        public RebarCageBuilder Owner;

        public PylonLineBuilder(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// The first call does all the work at once and yields one WaitForSeconds(0.1). The second
        /// call finds state 1, takes the default branch and ends the coroutine.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            RebarCageBuilder owner = Owner;
            switch (state)
            {
                case 0:
                {
                    state = -1;
                    // FEMsize's selected caption is in mm; dividing by 1000 gives the element size
                    // in metres, which sets the column spacing.
                    float sizeFEM = float.Parse(owner.FEMsize.options[owner.FEMsize.value].text.Trim()) / 1000f;
                    // slabTop is the top face of BoundBox: its centre plus half its height.
                    float slabTop = owner.BoundBox.transform.position.y + owner.BoundBox.transform.localScale.y / 2f;
                    // One parent group is made for all columns, even when createdLabels is empty.
                    GameObject group = new GameObject(BarKeys.StringTable.PylonGroupName());
                    foreach (GameObject wall in owner.createdLabels)
                    {
                        // The record (child 0) holds thickness, height and the two ends' x and z at
                        // fields 2 to 7, in millimetres.
                        List<string> fields = wall.transform.GetChild(0).name.Split(';').ToList();
                        // Commas become dots and parsing uses the invariant culture, so either
                        // decimal mark reads the same. Example: "200,5" becomes 0.2005 m.
                        float thickness = float.Parse(fields[2].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) / 1000f;
                        float height = float.Parse(fields[3].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) / 1000f;
                        // Both ends are placed at slabTop - height / 2, so each column's centre
                        // hangs half its height below the slab top and its top meets slabTop.
                        Vector3 start = new Vector3(float.Parse(fields[4].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) / 1000f, slabTop - height / 2f,
                            float.Parse(fields[5].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) / 1000f);
                        Vector3 end = new Vector3(float.Parse(fields[6].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) / 1000f, slabTop - height / 2f,
                            float.Parse(fields[7].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) / 1000f);
                        // A line of columns about one element size apart, both ends included; each
                        // is named after the wall so that its bar's force goes back to it.
                        int count = Math.Max(1, (int)Math.Round(Vector3.Distance(start, end) / sizeFEM));
                        // The data set's group (SaveDataSet): the wall, then its columns.
                        List<GameObject> layer = new List<GameObject> { wall };
                        // i runs from 0 to count inclusive, so count + 1 columns are made and the
                        // first and last sit exactly on the wall's ends. Example: a 3 m wall with
                        // sizeFEM 0.5 gives count 6, so seven columns 0.5 apart, each 3 / 7 ≈ 0.43
                        // deep. A zero-length wall gives count 1: two columns at one point with
                        // zero depth.
                        for (int i = 0; i <= count; i++)
                        {
                            GameObject column = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            column.name = wall.name;
                            column.transform.position = Vector3.Lerp(start, end, (float)i / count);
                            column.transform.localScale = new Vector3(thickness, height, Vector3.Distance(start, end) / (count + 1));
                            column.GetComponent<Renderer>().material = owner.PylonMat;
                            column.transform.SetParent(group.transform);
                            layer.Add(column);
                        }
                        owner.createdLayers.Add(layer);
                        // Both values are overwritten for each wall, so after the loop they hold
                        // the last wall's height and the BoundBox height.
                        owner.elapsedTime = height;
                        owner.SlabHeight = owner.BoundBox.transform.localScale.y;
                    }
                    // Setting state 1 makes the next MoveNext end the coroutine after this 0.1 s
                    // wait.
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

        /// <summary>
        /// Reset is not supported; a new iterator must be created to run again.
        /// </summary>
        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return currentValue; }
        }
    }

    /// <summary>
    /// Gathers the parts that make up the building model and hands them to CreateSolverRoutine.
    /// SolverFon is shown first and is hidden here only when setup throws.
    /// </summary>
    public void CombineToBuilding()
    {
        // The slider is reset to zero before work starts; NullWaitIterator later sets it to 0.2.
        LoadRangeSlider.SetValues(0f, 0f);


        SolverFon.SetActive(true);
        RebuildSelectedRebar();
        // This returns an operation that is not awaited here, so unloading continues in the
        // background while collection proceeds.
        Resources.UnloadUnusedAssets();
        List<GameObject> ListObj = new List<GameObject>();
        List<float> maxlistZ = new List<float>();
        Vector3 fonpos = new Vector3();
        // Each object is tested against three prefixes with the same length window of 12 to 39
        // characters, which also keeps Substring(0, 12) in range.
        foreach (GameObject el in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (el.name.Length < 40
                && el.name.Length > 11
                && el.name.Substring(0, 12) == "PanelProject")
            {
                // A PanelProject object contributes only its child 0 to the solver list.
                Transform Panel = el.gameObject.transform.GetChild(0);
                ListObj.Add(Panel.gameObject);
            }
            if (el.name.Length < 40
                && el.name.Length > 11
                && el.name.Substring(0, 4) == "Slab")
            {
                // A slab contributes its child 1 and itself. A slab with fewer than two children
                // throws here, outside the try block.
                Transform Line = el.gameObject.transform.GetChild(1);
                ListObj.Add(Line.gameObject);
                ListObj.Add(el);
            }
            if (el.name.Length < 40
                && el.name.Length > 11
                && el.name.Substring(0, 5) == "Pylon")
            {
                // Each pylon overwrites fonpos, so the last pylon found in instance-ID order gives
                // the position passed on.
                fonpos = el.transform.position;
                Transform Mesh1 = el.gameObject.transform.GetChild(1);
                Transform Mesh0 = el.gameObject.transform.GetChild(2);
                ListObj.Add(Mesh1.gameObject);
                ListObj.Add(Mesh0.gameObject);
                ListObj.Add(el);
                // Each pylon adds its child 1 collider's centre z minus its full size z. Example:
                // centre 0.5 and size 2 give -1.5. The largest of these values goes to the solver.
                maxlistZ.Add(el.gameObject.transform.GetChild(1).GetComponent<BoxCollider>().center.z - el.gameObject.transform.GetChild(1).GetComponent<BoxCollider>().size.z);
            }
        }
        try
        {

            string path = "ResultPath";
            // docname joins "ResultPath", the current time formatted with ConstBase.dataBase, and
            // a random number from 1 to 9998, since Range's int upper bound is exclusive.
            string date = DateTime.Now.ToString(ConstBase.dataBase);
            int minuts = UnityEngine.Random.Range(1, 9999);
            string docname = path + date + minuts.ToString();
            // Each entry pairs a UI text value with a label suffix; the routine receives them in
            // this order.
            string[] sps_res = new string[]
            {
                    Sbuilding.text + "_Объем_бетона_СБ_м3",
                    VbetonaItog.text + "_Расход_усиления_СБ_м3",
                    VbetonaPlit.text + "_Бетон_плит_перекрытия_м3",
                    VbetonaPylons.text + "_Бетон_панелей_стен_м3",
                    VbetonaWall.text + "_Бетон_панелей_пилонов_м3",
                    RashodArmPlates.text + "_Расход_арматуры_плит_м3",
                    RashodArmPylons.text + "_Расход_арматуры_стен_м3",
                    RashodArmWall.text + "_Расход_арматуры_пилонов_м3",
                    RashodItog.text + "_Расход_арматуры_итого_м3",
                    Effectivnost.text + "_Коэффициент_усиления_СБ_м3/м3",
                    CoastBulding.text + "_УСИЛЕННЫЙ ОБЪЕМ СБ_м3",

            };

            // If maxlistZ is empty, Max throws InvalidOperationException. The catch below then
            // logs it, hides the solver overlay, and the solver routine is not started.
            Debug.Log(maxlistZ.Max());
            StartCoroutine(CreateSolverRoutine(ListObj, fonpos, docname, sps_res, maxlistZ.Max()));
        }
        catch (Exception e)
        {
            // Any failure while building the arguments, including a bad date format, is logged and
            // the overlay is hidden so it does not stay up.
            Debug.LogException(e);
            SolverFon.SetActive(false);
        }

    }

    /// <summary>
    /// Does the same build as GenerateRebarCage for objects whose names start with
    /// "analiz_plits_pillar". It differs in several ways: force from field 21, 0.333 m bar spacing,
    /// 5.99 m row spacing for the count, other delta constants, '§' in bar names, inner rows inset
    /// by mathR, weights times 6.3, and layer 17 instead of 9.
    /// </summary>
    public void GenerateRebarCageAlt()
    {

        GameObject[] Array = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject el in Array)
        {
            // The name must be 20 to 83 characters long, so it is strictly longer than the prefix.
            if (el.name.Length < 84
                && el.name.Length > "analiz_plits_pillar".Length
                && el.name.Substring(0, "analiz_plits_pillar".Length) == "analiz_plits_pillar")
            {
                List<string> strAll = el.transform.GetChild(0).name.Split((char.Parse("§"))).ToList();

                Quaternion Rot = el.transform.localRotation;
                Vector3 posAll = el.transform.position;

                float maxRow = float.Parse(strAll[21]);


                int arm_wall_optim = 0;
                PrimitiveType objPrimitive = PrimitiveType.Cylinder;
                if (ArmWallOptim.isOn)
                {
                    objPrimitive = PrimitiveType.Cube;
                    arm_wall_optim = 1;
                }
                if (!ArmWallOptim.isOn)
                {
                    objPrimitive = PrimitiveType.Cylinder;
                    arm_wall_optim = 2;
                }

                float WPan = el.transform.localScale.x;
                float HPan = el.transform.localScale.y;
                float LPan = el.transform.localScale.z;

                // Example: WPan 1 gives (int)(1 / 0.333) = 3 bars plus the closing bar; HPan 6
                // gives (int)(6 / 5.99) = 1 row plus the top bar.
                float step = (332 + 1) / 1000f;
                float step1 = (5989 + 1) / 1000f;

                int gorizstr = (int)(WPan / step);
                int vertstr = (int)(HPan / step1);

                float protectionslab = (float.Parse(ConcreteCoverInput.text) - 5) / 1000;
                float protectionslab1 = protectionslab;

                float compression = GetRebarStrength();
                float expansion = GetConcreteStrength();



                float vol_panel = WPan * LPan;

                // Same structure as the panel formula with different constants; the same three
                // diameter cases follow.
                float delta = ((((Math.Abs(maxRow) * 5.472f) * 8.176f) - ((vol_panel * expansion)))) * 9f / compression;

                float Dmin = int.Parse(DminWall.options[DminWall.value].text.Trim());
                float Dhor = int.Parse(DminWallhor.options[DminWallhor.value].text.Trim());


                float diam = 14;//Диаметр арматуры в панели
                if (delta >= 10)
                {
                    float pr = (delta / WPan) / 0.008f;
                    diam = ComputeRebarDiameter(pr);
                    if (diam < Dmin)//Проверка мин диаметра арматуры плиты
                    {
                        diam = Dmin;
                    }

                }
                if (delta < 8)//Проверка мин диаметра арматуры плиты
                {
                    diam = Dmin;
                }



                List<GameObject> ListRebar = new List<GameObject> { };
                el.transform.localRotation = Quaternion.Euler(0, 0, 0);//ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!ВНИМАНИЕ!!!!!!!!!!!!
                float posY = ((diam / 2) + (delta / 2)) / 1000;
                float hight_str = HPan + (diam / 2) * 1.8f;
                for (int i = 0; i < gorizstr; i++)
                {
                    GameObject panV = GameObject.CreatePrimitive(objPrimitive);
                    panV.name = ((int)diam).ToString() + "§корд_г0_" + hight_str;
                    panV.transform.position = new Vector3(posAll.x - (WPan / 2) + ((float.Parse(ConcreteCoverInput.text) / 1000)) + (step * i), posAll.y - (posY), posAll.z - (LPan / 2) + (protectionslab1));
                    panV.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                    panV.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    panV.GetComponent<Renderer>().material = RebarMat;
                    panV.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                    ListRebar.Add(panV);
                    panV.transform.SetParent(el.transform);
                }
                GameObject pan_h1 = GameObject.CreatePrimitive(objPrimitive);
                pan_h1.name = ((int)diam).ToString() + "§корд_г1_" + hight_str;
                pan_h1.transform.position = new Vector3(posAll.x + (WPan / 2) - ((float.Parse(ConcreteCoverInput.text) / 1000)), posAll.y - (posY), posAll.z - (LPan / 2) + (protectionslab1));
                pan_h1.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                pan_h1.transform.localRotation = Quaternion.Euler(0, 0, 0);
                pan_h1.GetComponent<Renderer>().material = RebarMat;
                pan_h1.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                ListRebar.Add(pan_h1);
                pan_h1.transform.SetParent(el.transform);


                for (int i = 0; i < gorizstr; i++)
                {
                    GameObject panV_2 = GameObject.CreatePrimitive(objPrimitive);
                    panV_2.name = ((int)diam).ToString() + "§корд_г2_" + hight_str;
                    panV_2.transform.position = new Vector3(posAll.x - (WPan / 2) + ((float.Parse(ConcreteCoverInput.text) / 1000)) + (step * i), posAll.y - (posY), posAll.z + (LPan / 2) - protectionslab1);
                    panV_2.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                    panV_2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    panV_2.GetComponent<Renderer>().material = RebarMat;
                    panV_2.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                    ListRebar.Add(panV_2);
                    panV_2.transform.SetParent(el.transform);
                }
                GameObject pan_h2 = GameObject.CreatePrimitive(objPrimitive);
                pan_h2.name = ((int)diam).ToString() + "§корд_г3_" + hight_str;
                pan_h2.transform.position = new Vector3(posAll.x + (WPan / 2) - ((float.Parse(ConcreteCoverInput.text) / 1000)), posAll.y - (posY), posAll.z + (LPan / 2) - protectionslab1);
                pan_h2.transform.localScale = new Vector3(diam / 1000, ((HPan) / arm_wall_optim) + (posY * 2), diam / 1000);
                pan_h2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                pan_h2.GetComponent<Renderer>().material = RebarMat;
                pan_h2.GetComponent<Renderer>().material.color = GetLayerColor((int)diam);
                ListRebar.Add(pan_h2);
                pan_h2.transform.SetParent(el.transform);


                // The spacing becomes even again: with vertstr 1, step1 equals HPan, so only row 0
                // and the top bar are made.
                step1 = HPan / vertstr;
                protectionslab = (float.Parse(ConcreteCoverInput.text) - 5) / 1000;
                protectionslab1 = protectionslab;





                float Dhor1 = Dhor;

                // The inner face bars are inset by the cover plus Dhor1, both in mm, in metres.
                float mathR = (float.Parse(ConcreteCoverInput.text) + Dhor1) / 1000;


                for (int i = 0; i < vertstr; i++)
                {
                    GameObject panH1 = GameObject.CreatePrimitive(objPrimitive);
                    panH1.name = ((int)Dhor1).ToString() + "§кор_в0_" + WPan;
                    // Rows sit mathR in from the positive-z face. Example: cover 30 and Dhor 10
                    // give 0.04, so with LPan 0.2 the row is at z + 0.06.
                    panH1.transform.localPosition = new Vector3(posAll.x, posAll.y - (HPan / 2) + protectionslab1 + (step1 * i), posAll.z + (LPan / 2) - mathR);
                    panH1.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                    panH1.transform.localRotation = Quaternion.Euler(90, 90, 0);
                    panH1.GetComponent<Renderer>().material = RebarMat;
                    panH1.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                    ListRebar.Add(panH1);
                    panH1.transform.SetParent(el.transform);               
                }

                GameObject panH2 = GameObject.CreatePrimitive(objPrimitive);
                panH2.name = ((int)Dhor1).ToString() + "§кор_в1_" + WPan;
                panH2.transform.localPosition = new Vector3(posAll.x, posAll.y + (HPan / 2) - protectionslab1, posAll.z + (LPan / 2) - mathR);
                panH2.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                panH2.transform.localRotation = Quaternion.Euler(90, 90, 0);
                panH2.GetComponent<Renderer>().material = RebarMat;
                panH2.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                ListRebar.Add(panH2);
                panH2.transform.SetParent(el.transform);



                for (int i = 0; i < vertstr; i++)
                {
                    GameObject panG1 = GameObject.CreatePrimitive(objPrimitive);
                    panG1.name = ((int)Dhor1).ToString() + "§кор_в3_" + WPan;
                    // Mirrored on the negative-z face: mathR in from that face, at z - 0.06 in the
                    // same example.
                    panG1.transform.localPosition = new Vector3(posAll.x, posAll.y - (HPan / 2) + protectionslab1 + (step1 * i), posAll.z - (LPan / 2) + mathR);
                    panG1.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                    panG1.transform.localRotation = Quaternion.Euler(90, 90, 0);
                    panG1.GetComponent<Renderer>().material = RebarMat;
                    panG1.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                    ListRebar.Add(panG1);
                    panG1.transform.SetParent(el.transform);
                }
                GameObject panG2 = GameObject.CreatePrimitive(objPrimitive);
                panG2.name = ((int)Dhor1).ToString() + "§кор_в4_" + WPan;
                panG2.transform.localPosition = new Vector3(posAll.x, posAll.y + (HPan / 2) - protectionslab1, posAll.z - (LPan / 2) + mathR);
                panG2.transform.localScale = new Vector3(Dhor1 / 1000, WPan / arm_wall_optim, Dhor1 / 1000);
                panG2.transform.localRotation = Quaternion.Euler(90, 90, 0);
                panG2.GetComponent<Renderer>().material = RebarMat;
                panG2.GetComponent<Renderer>().material.color = GetLayerColor((int)Dhor1);
                ListRebar.Add(panG2);
                panG2.transform.SetParent(el.transform);



                // Here '§' is the separator. Example: HPan 3 and gorizstr 9 give 3 * 9 * 6.3 =
                // 170.1 for the second field.
                string ConstructorName = (diam / 1000).ToString() + "§"  + ((HPan * gorizstr) * 6.3f).ToString() + "§" + (Dhor1 / 1000).ToString() + "§" + (WPan * vertstr * 6.3f).ToString();


                CombineInstance[] combine = new CombineInstance[ListRebar.Count];
                for (int i = 0; i < ListRebar.Count; i++)
                {
                    MeshFilter meshFilters = ListRebar[i].GetComponent<MeshFilter>();

                    Color[] colors = new Color[meshFilters.mesh.vertices.Length];
                    for (int x = 0; x < meshFilters.mesh.vertices.Length; x++)
                    {
                        colors[x] = ListRebar[i].GetComponent<Renderer>().material.color;
                    }

                    combine[i].mesh = meshFilters.mesh;
                    combine[i].transform = meshFilters.transform.localToWorldMatrix;
                    combine[i].mesh.colors = colors;
                }
                GameObject model_rebar = new GameObject(ConstructorName);


                model_rebar.AddComponent<MeshRenderer>().material = RebarMat;

                MeshFilter filter = model_rebar.AddComponent(typeof(MeshFilter)) as MeshFilter;
                filter.mesh = new Mesh();
                filter.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                model_rebar.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
                // Layer 17 sets pillar cages apart from panel cages, which use layer 9, for
                // anything that filters by layer.
                model_rebar.layer = 17;
                model_rebar.AddComponent<BoxCollider>();
                model_rebar.transform.SetParent(el.transform);
                el.transform.localRotation = Rot;

                foreach (GameObject obj in ListRebar)
                {
                    Destroy(obj);
                }
            }
        }

    }

    private sealed partial class NullWaitIterator : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// 0 before start, 1 after the first wait, 2 after the snapping pass, and -1 while a step
        /// runs.
        /// </summary>
        private int stepIndex;
        private object currentValue;
        public RebarCageBuilder Owner;

        [System.Diagnostics.DebuggerHidden]
        public NullWaitIterator(int state)
        {
            stepIndex = state;
        }

        [System.Diagnostics.DebuggerHidden]
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Runs over three resumes: wait 0.1 s; move children and wait another 0.1 s; then set the
        /// slider and end.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            RebarCageBuilder owner = Owner;
            switch (stepIndex)
            {
                case 0:
                    stepIndex = -1;
                    currentValue = new WaitForSeconds(0.1f);
                    stepIndex = 1;
                    return true;
                case 1:
                    {
                        stepIndex = -1;
                        // maxHY is BoundBox's centre y and minHy is its top face, centre plus half
                        // height; minHy sets the height of the reference points.
                        float maxHY = owner.BoundBox.transform.position.y;
                        float BounDHaight = owner.BoundBox.transform.localScale.y;
                        float minHy = maxHY + BounDHaight / 2;

                        // Collects every direct child of every object named ConstBase.pylon or
                        // ConstBase.slab; these are the objects that may be moved.
                        List<GameObject> ListRebar = new List<GameObject>();
                        foreach (GameObject el in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
                        {
                            if (el.name == ConstBase.pylon)
                            {
                                foreach (Transform child in el.transform)
                                {
                                    ListRebar.Add(child.gameObject);
                                }
                            }
                            if (el.name == ConstBase.slab)
                            {
                                foreach (Transform child in el.transform)
                                {
                                    ListRebar.Add(child.gameObject);
                                }
                            }
                        }
                        // A second scan finds the ConstBase.op outlines, and each one is tested
                        // against every collected child.
                        foreach (GameObject el in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
                        {
                            if (el.name == ConstBase.op)
                            {
                                for (int i = 0; i < ListRebar.Count; i++)
                                {
                                    // The outline is rebuilt in world xz from the op mesh's
                                    // vertices for each child. The mesh needs at least three
                                    // vertices, since the first three are read by index.
                                    List<Vector2> NewPoint = new List<Vector2>();
                                    MeshFilter mesh11 = el.GetComponent<MeshFilter>();
                                    Matrix4x4 toWorld = el.transform.localToWorldMatrix;
                                    foreach (var ver in mesh11.mesh.vertices)
                                    {
                                        var pos = toWorld.MultiplyPoint3x4(ver);
                                        NewPoint.Add(new Vector2(pos.x, pos.z));
                                    }
                                    // Only children whose xz position owner.InPoly places inside
                                    // the outline are moved.
                                    if (owner.InPoly(NewPoint, new Vector2(ListRebar[i].transform.position.x, ListRebar[i].transform.position.z)))
                                    {
                                        // Distances run from the child to the first three outline
                                        // points, each raised to minHy plus half the child's
                                        // height, so the vertical gap counts as well as the
                                        // horizontal one.
                                        List<float> minmicdist = new List<float>();
                                        minmicdist.Add(Vector3.Distance(ListRebar[i].transform.position,
                                            new Vector3(NewPoint[0].x, minHy + ListRebar[i].transform.localScale.y / 2, NewPoint[0].y)));
                                        minmicdist.Add(Vector3.Distance(ListRebar[i].transform.position,
                                            new Vector3(NewPoint[1].x, minHy + ListRebar[i].transform.localScale.y / 2, NewPoint[1].y)));
                                        minmicdist.Add(Vector3.Distance(ListRebar[i].transform.position,
                                            new Vector3(NewPoint[2].x, minHy + ListRebar[i].transform.localScale.y / 2, NewPoint[2].y)));
                                        float minlendist = minmicdist.Min();

                                        // The child jumps to the xz of the nearest of those three
                                        // points and keeps its own y. Example: distances 2, 1 and
                                        // 3 move it to point 1. If two points tie, both match and
                                        // the later one wins.
                                        for (int j = 0; j < minmicdist.Count; j++)
                                        {
                                            if (Vector3.Distance(ListRebar[i].transform.position,
                                                new Vector3(NewPoint[j].x, minHy + ListRebar[i].transform.localScale.y / 2, NewPoint[j].y))
                                                == minlendist)
                                            {
                                                ListRebar[i].transform.position = new Vector3(NewPoint[j].x, ListRebar[i].transform.position.y, NewPoint[j].y);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        currentValue = new WaitForSeconds(0.1f);
                        stepIndex = 2;
                        return true;
                    }
                case 2:
                    stepIndex = -1;
                    // The slider moves to 0.2 once the move pass is done, and this resume ends the
                    // coroutine.
                    owner.LoadRangeSlider.SetValues(0f, 0.2f);
                    return false;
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
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return currentValue; }
        }
    }
}
