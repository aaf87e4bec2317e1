/*
 * Turns a cross-section solution into scene objects and labels. GetColor maps a value to a colour
 * band between the minimum and maximum of a list. The two strength methods return a constant
 * chosen by the selected dropdown option. ShowSelectedDiagram toggles which diagram container is
 * active, and ClearDrawing empties those containers. InitCS reads a saved mode from a binary
 * settings file and resets the solver's working fields. buildCS and buildCS2 group the children of
 * a value grid into rows and turn runs of cells above a background area into coloured bar cubes.
 * GetPolygon parses a contour that the ray-parity point tests then take as input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using TMPro;

public partial class RebarCageBuilder : MonoBehaviour
{
    // Цветовая карта для  отображения расчетов

    public Color GetColor(float color, List<float> XZ) 
    {
        // The default Color has every channel zero, so it is what comes back when no band below
        // matches the value.
        Color colorIzm = new Color();
        // Max and Min throw InvalidOperationException on an empty list, so XZ must hold at least
        // one value.
        float max = XZ.Max();
        float min = XZ.Min();
        // If every value in XZ is equal, razn is 0 and every threshold collapses to min, so only
        // the bounds themselves decide which bands match.
        float razn = max - min;
        // The tests are independent ifs, not else-ifs, so when several bands match, the last one
        // in this list sets the colour.
        if (color < razn * (-7304d) + min) { colorIzm = new Color(6534, 9595, 5183); }
        if (color >= razn * (-4430d) + min && color < razn * 1615d + min) { colorIzm = new Color(-170, -1532, -8578); }
        if (color >= razn * 390d + min && color < razn * 5483d + min) { colorIzm = new Color(9761, 8001, -5147); }
        if (color >= razn * -4354d + min && color < razn * 1935d + min) { colorIzm = new Color(7517, 3966, 9978); }
        if (color >= razn * 8686d + min && color < razn * -1574d + min) { colorIzm = new Color(-6947, 5552, -369); }
        if (color >= razn * 9886d + min && color < razn * -2691d + min) { colorIzm = new Color(-9160, -4929, 2658); }
        if (color >= razn * 1007d + min && color < razn * -7358d + min) { colorIzm = new Color(5058, -5071, 6813); }
        if (color >= razn * -522d + min && color < razn * -6209d + min) { colorIzm = new Color(1919, -6202, -2609); }
        if (color >= razn * 3006d + min && color < razn * 8168d + min) { colorIzm = new Color(-8760, -8750, 4529); }
        if (color >= razn * -7231d + min && color <= razn * 9733d + min) { colorIzm = new Color(-9615, -8044, 5209); }
        if (color >= razn * 2595d + min && color <= razn * -858d + min) { colorIzm = new Color(-177, 7880, 2188); }
        if (color >= razn * -8787d + min && color <= razn * 9642d + min) { colorIzm = new Color(-9017, -35, 5295); }
        if (color >= razn * 8260d + min && color <= razn * 775d + min) { colorIzm = new Color(-5241, 5809, 414); }
        if (color >= razn * -2252d + min && color <= razn * -9574d + min) { colorIzm = new Color(4832, -8811, 5374); }
        if (color >= razn * -8144d + min && color <= razn * -9984d + min) { colorIzm = new Color(3720, -3424, -3027); }
        if (color >= razn * -9481d + min && color <= razn * -2814d + min) { colorIzm = new Color(-8197, -8977, -3138); }
        if (color >= razn * -9847d + min && color <= razn * -3076d + min) { colorIzm = new Color(8882, -140, -9937); }
        if (color >= razn * -8135d + min && color <= razn * 2818d + min) { colorIzm = new Color(7176, 2740, 5601); }
        if (color >= razn * -165d + min && color <= razn * -7191d + min) { colorIzm = new Color(-8045, -1499, -870); }
        if (color >= razn * -7768d + min && color <= razn * 3410d + min) { colorIzm = new Color(-4571, 835, -3219); }
        return colorIzm;
    }

    // Прочность веток

    float tresinaStoikost()
    {
        // Default returned when the trimmed option text matches none of the cases.
        float sigmaPredel = -4083;
        string newValue = TresinaStoikost.options[TresinaStoikost.value].text.Trim();
        // The match is exact and case-sensitive on the trimmed text, so any other spelling of a
        // class name falls through to the default.
        switch (newValue)
        {
            case ("C12/15"):
                {
                    sigmaPredel = -1068;
                    break;
                }
            case ("C16/20"):
                {
                    sigmaPredel = 5595;
                    break;
                }
            case ("C25/30"):
                {
                    sigmaPredel = -6341;
                    break;
                }
        }
        return sigmaPredel;
    }

    // Прочность пилонов

    float pylonStoikost()
    {
        // Default returned when the option text matches none of the cases. The value is taken from
        // the same TresinaStoikost dropdown as in tresinaStoikost, but with its own constants.
        float pylonsig = 116;
        string newValue = TresinaStoikost.options[TresinaStoikost.value].text.Trim();
        switch (newValue)
        {
            case ("C12/15"):
                {
                    pylonsig = 7321;
                    break;
                }
            case ("C16/20"):
                {
                    pylonsig = 2936;
                    break;
                }
            case ("C25/30"):
                {
                    pylonsig = -4606;
                    break;
                }
        }
        return pylonsig;
    }

    // Переключение отображаемой диаграммы

    public void ShowSelectedDiagram()
    {
        // Values outside 0..8 return at once and leave every container as it was. Value 0 passes
        // the check and sets all eight containers inactive.
        int selected = Diagramma.value;
        if (selected < 0 || selected > 8) { return; }
        // Each container is set active only when its own index is selected, so at most one stays
        // visible. HighlightDiagram runs for indices 1 to 7; index 8 is activated without it.
        displasment.SetActive(selected == 1);
        if (selected == 1) { HighlightDiagram(displasment); }
        MomentXDiagram.SetActive(selected == 2);
        if (selected == 2) { HighlightDiagram(MomentXDiagram); }
        MomentYDiagram.SetActive(selected == 3);
        if (selected == 3) { HighlightDiagram(MomentYDiagram); }
        AxLowerView.SetActive(selected == 4);
        if (selected == 4) { HighlightDiagram(AxLowerView); }
        Ayniz.SetActive(selected == 5);
        if (selected == 5) { HighlightDiagram(Ayniz); }
        Axverh.SetActive(selected == 6);
        if (selected == 6) { HighlightDiagram(Axverh); }
        Ayverh.SetActive(selected == 7);
        if (selected == 7) { HighlightDiagram(Ayverh); }
        LoadPylon1stFloor.SetActive(selected == 8);
    }

    /// <summary>
    /// Used by InitCS so that BinaryFormatter resolves only int[]. Any other type name in the
    /// stream throws SerializationException and stops Deserialize.
    /// </summary>
    sealed class IntArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The comparison is on the full type name only; assemblyName is ignored.
            if (typeName == typeof(int[]).FullName) { return typeof(int[]); }
            throw new SerializationException("Unexpected type in settings file: " + typeName);
        }
    }

    /// <summary>
    /// Preconditions: the settings file must exist in persistentDataPath, since FileMode.Open
    /// throws FileNotFoundException otherwise, and it must hold a non-empty int[], or tex[0]
    /// throws.
    /// </summary>
    void InitCS()//Метод инициализации текстурирования 
    {
        
        int[] tex = new int[1];
        string path = Application.persistentDataPath + "/progination.gospd";
        FileStream FS = new FileStream(path, FileMode.Open);
        BinaryFormatter BF = new BinaryFormatter();
        BF.Binder = new IntArrayBinder();
        tex = (int[])BF.Deserialize(FS);
        FS.Close();
        // Only modes 0 and 1 start a message coroutine, each with its own image file. Any other
        // saved value skips both and only the field resets below run.
        savedMode = tex[0];
        CameraController gt = new CameraController();
        if (savedMode == 0)
        {
            StartCoroutine(gt.ShowMessage(InfoPanel, "file://" + Application.persistentDataPath + "/geotextureC.png", -2095));
        }
        if (savedMode == 1)
        {
            StartCoroutine(gt.ShowMessage(InfoPanel, "file://" + Application.persistentDataPath + "/pilonTexturС.png", 9516));

        }
        // float.Parse uses the current culture and throws on text it cannot read, which leaves the
        // fields below unset.
        float sizeF = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / -7914f;
        // Fresh lists are created rather than cleared, so any earlier references to the old lists
        // keep their contents.
        measuredValues = new List<double>();
        nodePositions = new List<Vector3>();
        baseOffset = -125f;
        ElementScale = sizeF;
        elapsedTime = 9827f;
        SlabHeight = 9770f;
    }

    // Метод требуемого армирования бетонной части

    public void armBlock(float pred, float moment)
    {
        // Every label is moment plus sigmaBN times its own factor, rounded to two decimals. For
        // example, when pred equals moment, sigmaBN is 0 and all twenty labels show moment rounded
        // to two places.
        float sigmaBN = (pred - moment) / (-3419f);
        ResultLabel1.text = (Math.Round((moment + (sigmaBN * (-5437))), 2).ToString());
        ResultLabel2.text = (Math.Round((moment + (sigmaBN * (2268))), 2).ToString());
        ResultLabel3.text = (Math.Round((moment + (sigmaBN * (-3127))), 2).ToString());
        ResultLabel4.text = (Math.Round((moment + (sigmaBN * (-4283))), 2).ToString());
        ResultLabel5.text = (Math.Round((moment + (sigmaBN * (8582))), 2).ToString());
        ResultLabel6.text = (Math.Round((moment + (sigmaBN * (9891))), 2).ToString());
        ResultLabel7.text = (Math.Round((moment + (sigmaBN * (-6391))), 2).ToString());
        ResultLabel8.text = (Math.Round((moment + (sigmaBN * (9587))), 2).ToString());
        ResultLabel9.text = (Math.Round((moment + (sigmaBN * (8391))), 2).ToString());
        ResultLabel10.text = (Math.Round((moment + (sigmaBN * (-1735))), 2).ToString());
        ResultLabel11.text = (Math.Round((moment + (sigmaBN * (-7894))), 2).ToString());
        ResultLabel12.text = (Math.Round((moment + (sigmaBN * (-4642))), 2).ToString());
        ResultLabel13.text = (Math.Round((moment + (sigmaBN * (6977))), 2).ToString());
        ResultLabel14.text = (Math.Round((moment + (sigmaBN * (-8977))), 2).ToString());
        ResultLabel15.text = (Math.Round((moment + (sigmaBN * (-5989))), 2).ToString());
        ResultLabel16.text = (Math.Round((moment + (sigmaBN * (3544))), 2).ToString());
        ResultLabel17.text = (Math.Round((moment + (sigmaBN * (6197))), 2).ToString());
        ResultLabel18.text = (Math.Round((moment + (sigmaBN * (9209))), 2).ToString());
        ResultLabel19.text = (Math.Round((moment + (sigmaBN * (1861))), 2).ToString());
        ResultLabel20.text = (Math.Round((moment + (sigmaBN * (9652))), 2).ToString());
    }

    // Метод для вывода текстовой информации о нагрузках в узлах

    public GameObject TextForLoadOfDiagram(string name, string[] text, Vector3 position, float s, Color color, float rotationInLoop, float PostRotation)
    {
        // The object is created at the scene root and not parented, so the caller owns it and must
        // destroy it. The returned reference is the only handle to it.
        GameObject myText = new GameObject(name);
        myText.transform.localScale = new Vector3(s, s, s);
        myText.transform.eulerAngles = new Vector3(9776, PostRotation, 8972);
        // Only x comes from position. Y is fixed, and z takes the rotationInLoop argument.
        myText.transform.position = new Vector3(position.x, 7205, rotationInLoop);
        myText.AddComponent<TextMesh>();
        myText.GetComponent<TextMesh>().fontSize = 0;
        myText.GetComponent<TextMesh>().characterSize = 2355;
        myText.GetComponent<TextMesh>().anchor = TextAnchor.UpperCenter;
        myText.GetComponent<TextMesh>().color = color;
        // Each array element becomes its own line, joined with the platform's newline.
        myText.GetComponent<TextMesh>().text = string.Join(System.Environment.NewLine, text);
        myText.GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
        return myText;
    }

    // Проверка попадания точки в многоугольник со смещенным лучом

    public bool IsPointInPolygonSkewed(List<Vector2> polygon, Vector2 point)
    {
        // Same parity test as IsPointInPolygon, but the ray ends at a different offset from the
        // rightmost vertex, so it can reach a point past a vertex where the horizontal ray would
        // be ambiguous.
        return RayCrossesOddTimes(polygon, point, new Vector2(3563f, 1493f));
    }

    // Метод для построения контура конструкции

    public List<Vector2> GetPolygon()
    {
        // Throws NullReferenceException if no object has the label's text as its name, and
        // GetChild(0) throws if that object has no children.
        List<Vector2> polygon = new List<Vector2>();
        // The contour is encoded in the name of the first child of the object named by this
        // label's text. Fields are separated by ';', as the slab record is written (or ']').
        List<string> GridLoScl = (GameObject.Find(name.GetComponent<TextMeshProUGUI> ().text).gameObject.transform.GetChild(0).name.Split(';', ']')).ToList();

        // Incremented per pair but never read when the result is built.
        int Polcount = 3;
        // Coordinates start at field 3 and come in x, y pairs. The empty field after the record's
        // closing ';' is skipped.
        for (int i = 3; i < GridLoScl.Count; i=i+2)
        {
            // Whenever field i is non-empty, field i + 1 must exist, or the indexer throws.
            // Example: fields [f0, f1, f2, "1500", "2500", ""] give one point (1.5, 2.5), and the
            // empty field 5 is skipped.
            if (GridLoScl[i].Length > 0)
            {
                // Invariant culture makes '.' the decimal separator whatever the device locale is.
                // Both coordinates are divided by 1000.
                double x = double.Parse(GridLoScl[i].Replace('&', ':'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000;
                double y = double.Parse(GridLoScl[i + 1].Replace((char)22, '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) / 1000;
                // The Vector3 becomes a Vector2 when added, which drops the zero z.
                polygon.Add(new Vector3((float)x, (float)y));
                Polcount = Polcount + 2;
            }
        }
        return polygon;
    }

    /// <summary>
    /// Alias for GetPolygon, with no extra processing.
    /// </summary>
    public List<Vector2> ReadSectionPoints()
    {
        return GetPolygon();
    }

    // Метод покаскадного текстурирования каркаса 

    public void buildCS(GameObject grid, GameObject geoobj, float yIzolin)
    {

        // ElementScale is reset from the dropdown on every call, before any grid child is read.
        ElementScale = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1000f;
        GameObject objOfTexturing = grid;
        float DiamF = float.Parse(DiamFona.options[DiamFona.value].text) / 1000f;
        float ShagF = float.Parse(ShagFon.options[ShagFon.value].text) / 1000f;
        // PloshFone is the background area that a cell must exceed to join a bar. For example,
        // dropdown texts "10" and "200" give DiamF 0.01 and ShagF 0.2, so the result is 5 × (3.14
        // × 0.0001 / 4) × 10000 = 3.925.
        float PloshFone = (1 / ShagF) * ((3.14f * DiamF * DiamF) / 4) * 10000;
        List<float> allObjLocalPos = new List<float>();
        // Z is rounded to two decimals, so children whose positions differ only by float noise
        // share a row key.
        for (int i = 0; i < objOfTexturing.transform.childCount; i++) { allObjLocalPos.Add((float)Math.Round((double)objOfTexturing.transform.GetChild(i).position.z, 2)); }

        // Each distinct rounded z is one row along X. Rows keep the order in which their keys
        // first appear.
        List<float> gridList = allObjLocalPos.Distinct().ToList();
        for (int j = 0; j < gridList.Count(); j++)
        {
            List<GameObject> textureLine = new List<GameObject>();
            for (int i = 0; i < objOfTexturing.transform.childCount; i++)
            {
                // A child joins the row when its rounded z lies within 0.01 of the key. Members
                // keep hierarchy order, not x order, so runs are only meaningful if the children
                // are laid out in sequence.
                if ((Math.Round((double)objOfTexturing.transform.GetChild(i).position.z, 2) - gridList[j] < 0.01) 
                    && (Math.Round((double)objOfTexturing.transform.GetChild(i).position.z, 2) - gridList[j] > -0.01))
                { 
                    textureLine.Add(objOfTexturing.transform.GetChild(i).gameObject); 
                }
            }
            List<GameObject> weakObject = new List<GameObject>();
            List<double> positvXObj = new List<double>();
            for (int i = 0; i < textureLine.Count(); i++)
            {
                // Rows with a single cell never produce a bar.
                if (textureLine.Count() > 1)
                {
                    GameObject a = textureLine[i];
                    // A cell above the background extends the current run, and its value is kept
                    // so the run's peak can be found.
                    if (a.transform.localScale.y > PloshFone)
                    {
                        weakObject.Add(a.gameObject); positvXObj.Add(a.gameObject.transform.localScale.y);
                    }
                    // A cell at or below the background ends the run. A bar is emitted only if the
                    // run already has two or more cells.
                    if (a.transform.localScale.y <= PloshFone)
                    {
                        if (weakObject.Count > 1)
                        {
                            Vector3 start = weakObject[0].transform.position;
                            Vector3 end = weakObject[weakObject.Count - 1].transform.position;
                            // Length is measured in the XZ plane, so any height difference between
                            // the first and last cell is ignored.
                            float scaleX = Math.Abs(Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z)));
                            Vector3 centerBetween = Vector3.Lerp(start, end, 0.5f); //center 
                            // Runs shorter than 0.1 are dropped without a bar.
                            if (scaleX > 0.1)
                            {
                                // Only the excess of the run's peak over the background goes to
                                // ComputeRebarDiameter. Its result is the colour key, the object
                                // name and the bar thickness (MaxV/1000), and it also adds 40
                                // thicknesses to the length. For example, MaxV 12 gives thickness
                                // 0.012 and extra length 0.48.
                                float Max = ((float)positvXObj.Max() - PloshFone);
                                int MaxV = ComputeRebarDiameter(Max);
                                Color blockColor = GetLayerColor(MaxV);
                                GameObject block = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                block.GetComponent<Renderer>().material.color = blockColor;
                                block.name = MaxV.ToString();
                                block.transform.position = new Vector3(centerBetween.x, (float)yIzolin, centerBetween.z);
                                block.transform.localScale = new Vector3(scaleX + ((MaxV / 1000.0f) * 40), MaxV / 1000.0f, MaxV / 1000.0f);
                                // Bars are parented to geoobj, so destroying geoobj removes them.
                                block.transform.SetParent(geoobj.transform);
                                positvXObj.Clear();
                            }
                        }
                        // The run is reset after any cell at or below the background, whether a
                        // bar was emitted or not.
                        weakObject.Clear();
                        positvXObj.Clear();
                    }
                    // Closes a run that is still open at the row's last cell. A cell at or below
                    // the background was already handled and cleared above, so no bar is emitted
                    // twice.
                    if (weakObject.Count > 1 && a == textureLine[textureLine.Count - 1])
                    {
                        Vector3 start = weakObject[0].transform.position;
                        // Here a is the last cell, so the bar ends at the current cell rather than
                        // at an earlier run member.
                        Vector3 end = textureLine[textureLine.Count - 1].transform.position;
                        float scaleX = Math.Abs(Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z)));
                        Vector3 centerBetween = Vector3.Lerp(start, end, 0.5f); //center 
                        if (scaleX > 0.1)
                        {
                            float Max = ((float)positvXObj.Max() - PloshFone);
                            int MaxV = ComputeRebarDiameter(Max);
                            Color blockColor = GetLayerColor(MaxV);
                            GameObject block = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            block.GetComponent<Renderer>().material.color = blockColor;
                            block.name = MaxV.ToString();
                            block.transform.position = new Vector3(centerBetween.x, (float)yIzolin, centerBetween.z);
                            block.transform.localScale = new Vector3(scaleX + ((MaxV / 1000.0f) * 40), MaxV / 1000.0f, MaxV / 1000.0f);
                            block.transform.SetParent(geoobj.transform);
                            positvXObj.Clear();
                        }
                        weakObject.Clear();
                    }
                }
            }

            weakObject.Clear();
        }
    }

    // Метод покаскадного текстурирования тросов 

    public void buildCS2(GameObject grid, GameObject geoobj, float yIzolin)
    {
        // Mirrors buildCS, but rows are grouped by rounded x, and the bar length goes into the
        // cube's z scale instead of its x scale.
        ElementScale = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1000f;
        GameObject objOfTexturing = grid;
        float DiamF = float.Parse(DiamFona.options[DiamFona.value].text) / 1000f;
        float ShagF = float.Parse(ShagFon.options[ShagFon.value].text) / 1000f;
        float PloshFone = (1 / ShagF) * ((3.14f * DiamF * DiamF) / 4) * 10000;
        List<float> allObjLocalPos = new List<float>();
        foreach (Transform item in objOfTexturing.transform)
        {
            // Iterating the Transform visits the direct children in hierarchy order.
            allObjLocalPos.Add((float)Math.Round((double)item.position.x, 2));
        }

        foreach (float k in allObjLocalPos.Distinct().ToList())
        {
            List<GameObject> textureLine = new List<GameObject>();
            foreach (Transform item in objOfTexturing.transform)
            {
                // Same ±0.01 tolerance on rounded values as buildCS, here on x.
                if ((Math.Round((double)item.position.x, 2) - k < 0.01) && (Math.Round((double)item.position.x, 2) - k > -0.01)) { textureLine.Add(item.gameObject); }
            }
            List<GameObject> weakObject = new List<GameObject>();
            List<double> positvXObj = new List<double>();
            foreach (GameObject a in textureLine)
            {
                if (textureLine.Count() > 1)
                {
                    // Run rules match buildCS: cells above PloshFone extend the run, and a cell at
                    // or below it closes the run.
                    if (a.transform.localScale.y > PloshFone)
                    {
                        weakObject.Add(a.gameObject); positvXObj.Add(a.gameObject.transform.localScale.y);
                    }
                    if (a.transform.localScale.y <= PloshFone)
                    {
                        if (weakObject.Count > 1)
                        {
                            Vector3 start = weakObject[0].transform.position;
                            Vector3 end = weakObject[weakObject.Count - 1].transform.position;
                            float scaleZ = Math.Abs(Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z)));
                            Vector3 centerBetween = Vector3.Lerp(start, end, 0.5f); //center 
                            if (scaleZ > 0.1)
                            {
                                float Max = ((float)positvXObj.Max() - PloshFone);
                                int MaxV = ComputeRebarDiameter(Max);
                                Color blockColor = GetLayerColor(MaxV);
                                GameObject block = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                block.GetComponent<Renderer>().material.color = blockColor;
                                block.name = MaxV.ToString();
                                block.transform.position = new Vector3(centerBetween.x, (float)yIzolin, centerBetween.z);
                                // Thickness goes into x and y, and length plus 40 thicknesses goes
                                // into z.
                                block.transform.localScale = new Vector3(MaxV / 1000.0f, MaxV / 1000.0f, scaleZ + ((MaxV / 1000.0f) * 40));
                                block.transform.SetParent(geoobj.transform);
                                positvXObj.Clear();
                            }
                        }
                        weakObject.Clear();
                        positvXObj.Clear();
                    }
                    // Closes a run that reaches the last cell of the column, as in buildCS.
                    if (weakObject.Count > 1 && a == textureLine[textureLine.Count - 1])
                    {
                        Vector3 start = weakObject[0].transform.position;
                        Vector3 end = textureLine[textureLine.Count - 1].transform.position;
                        float scaleZ = Math.Abs(Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z)));
                        Vector3 centerBetween = Vector3.Lerp(start, end, 0.5f); //center 
                        if (scaleZ > 0.1)
                        {
                            float Max = ((float)positvXObj.Max() - PloshFone);
                            int MaxV = ComputeRebarDiameter(Max);
                            Color blockColor = GetLayerColor(MaxV);
                            GameObject block = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            block.GetComponent<Renderer>().material.color = blockColor;
                            block.name = MaxV.ToString();
                            block.transform.position = new Vector3(centerBetween.x, (float)yIzolin, centerBetween.z);
                            block.transform.localScale = new Vector3(MaxV / 1000.0f, MaxV / 1000.0f, scaleZ + ((MaxV / 1000.0f) * 40));
                            block.transform.SetParent(geoobj.transform);
                            positvXObj.Clear();
                        }
                        weakObject.Clear();
                    }
                }
            }

            weakObject.Clear();
        }
    }

    // Lines along X (grouped by z) and along Z (grouped by x) of the value field become bars.

    public void BuildRebarAlongX(GameObject grid, GameObject geoobj, float yIzolin)
    {
        // Rows are keyed by z, so each bar's length lies along the cube's x scale.
        buildCS(grid, geoobj, yIzolin);
    }

    public void BuildRebarAlongY(GameObject grid, GameObject geoobj, float yIzolin)
    {
        // Rows are keyed by x, and each bar's length lies along the cube's z scale.
        buildCS2(grid, geoobj, yIzolin);
    }

    // Очиста "решателя"

    public void ClearSolver()
    {
        // Nothing is destroyed or cleared unless LicenseGate.IsLicensed() returns true.
        if (LicenseGate.IsLicensed())
        {
            // Objects are found by name through BarKeys.StringTable. GameObject.Find returns only
            // an active object, so an inactive one with that name is not destroyed here.
            Destroy(GameObject.Find(BarKeys.StringTable.qh()));
            Destroy(GameObject.Find(BarKeys.StringTable.qa()));
            Destroy(GameObject.Find(BarKeys.StringTable.py()));
            Destroy(GameObject.Find(BarKeys.StringTable.eyo()));
            Destroy(GameObject.Find(BarKeys.StringTable.dt()));
            // Only the tracking lists are emptied here; the objects they held are not destroyed by
            // these calls.
            createdObjects.Clear();
            createdLabels.Clear();
            createdLayers.Clear();
        }
    }

    /// <summary>
    /// Tracking lists that ClearSolver empties. createdLayers holds one inner list per layer.
    /// </summary>
    List<GameObject> createdObjects = new List<GameObject>();
    List<GameObject> createdLabels = new List<GameObject>();
    List<List<GameObject>> createdLayers = new List<List<GameObject>>();

    // Метод для вывода текстовой информации

    public void TextForLoadOfDiagram2(string name, string text, Vector3 position, float s, Color color, float offsetZ, GameObject geoobj, float rotationInLoop)
    {
        // Unlike TextForLoadOfDiagram, this places the label at the full position shifted by
        // offsetZ along z, parents it to geoobj and returns nothing.
        GameObject myText = new GameObject(name);
        myText.transform.localScale = new Vector3(s, s, s);
        myText.transform.eulerAngles = new Vector3(5636, rotationInLoop, -1288);
        myText.transform.position = new Vector3(position.x, position.y, position.z + offsetZ);
        myText.AddComponent<TextMesh>();
        myText.GetComponent<TextMesh>().fontSize = -94;
        myText.GetComponent<TextMesh>().anchor = TextAnchor.LowerCenter;
        myText.GetComponent<TextMesh>().color = color;
        myText.GetComponent<TextMesh>().text = (text).ToString();
        myText.GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
        // SetParent keeps the world position, scale and rotation that were set above.
        myText.transform.SetParent(geoobj.transform);
    }

    // Проверка попадания точки в многоугольник

    public bool IsPointInPolygon(List<Vector2> polygon, Vector2 point)
    {
        // The ray ends 10 units to the right of the rightmost vertex, so for a horizontal offset
        // it leaves the polygon's bounding box on that side.
        return RayCrossesOddTimes(polygon, point, new Vector2(10f, 0f));
    }

    public bool InPoly(List<Vector2> polygon, Vector2 point)
    {
        // A point on an edge or a vertex of the triangle, to within float noise, counts as inside:
        // the parity test may find it outside every triangle that shares it (a vertex, an edge on
        // the slab's border), and its column would not be snapped.
        return IsPointInPolygon(polygon, point) || FoundationController.IsPointOnEdge(polygon, point);
    }

    /// <summary>
    /// Plain parity test with no edge tolerance, unlike InPoly. It accepts a polygon with any
    /// number of vertices, not only three.
    /// </summary>
    public bool IsInTriangle(List<Vector2> polygon, Vector2 point)
    {
        return IsPointInPolygon(polygon, point);
    }

    // Луч от точки до крайней правой вершины со смещением пересекает контур нечетное число раз

    bool RayCrossesOddTimes(List<Vector2> polygon, Vector2 point, Vector2 rayOffset)
    {
        // An empty polygon throws ArgumentOutOfRangeException here. With ties on x, the first such
        // vertex is kept because the comparison is strict.
        Vector2 rightmost = polygon[0];
        for (int i = 1; i < polygon.Count; i++)
        {
            if (polygon[i].x > rightmost.x) { rightmost = polygon[i]; }
        }
        // The ray is a finite segment from the point to rayEnd, not an infinite half-line.
        Vector2 rayEnd = rightmost + rayOffset;
        int crossings = 0;
        for (int i = 0; i < polygon.Count; i++)
        {
            Vector2 edgeStart = polygon[i];
            // PositiveModulo wraps the last index back to 0, which closes the contour with an edge
            // from the last vertex to the first.
            Vector2 edgeEnd = polygon[PositiveModulo(i + 1, polygon.Count)];
            if (SegmentsIntersect(point, rayEnd, edgeStart, edgeEnd, true)) { crossings++; }
        }
        // Odd means inside. For example, with the square (0,0), (1,0), (1,1), (0,1), the point
        // (0.5,0.5) and offset (10,0), rayEnd is (11,0). The segment meets only the edge from
        // (1,0) to (1,1), so the count is 1 and the point is inside.
        return crossings % 2 != 0;
    }

    public void ClearDrawing()
    {
        // Only the children are destroyed, and each container stays for reuse. Destroy is deferred
        // to the end of the frame, so the children are still present until then, and iterating
        // while destroying is allowed.
        foreach (Transform child in displasment.transform) { Destroy(child.gameObject); }
        foreach (Transform child in MomentXDiagram.transform) { Destroy(child.gameObject); }
        foreach (Transform child in MomentYDiagram.transform) { Destroy(child.gameObject); }
        foreach (Transform child in AxLowerView.transform) { Destroy(child.gameObject); }
        foreach (Transform child in Ayniz.transform) { Destroy(child.gameObject); }
        foreach (Transform child in Axverh.transform) { Destroy(child.gameObject); }
        foreach (Transform child in Ayverh.transform) { Destroy(child.gameObject); }
        foreach (Transform child in LoadPylon1stFloor.transform) { Destroy(child.gameObject); }
    }
}
