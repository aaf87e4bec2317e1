/*
 * Runs the structural calculation behind FEMnetData1 and the scene bookkeeping around it. A run
 * checks the progress bar colour and the licence gate, parses the UI fields, and takes the first
 * active object with the model name prefix as ModelRoot. It then reads slab data from that
 * object's first child's name. When exactly one such object exists, it builds the node buffers,
 * turns them into a descriptor matrix on the CPU or a compute shader, feeds the wind model through
 * BridgeDataRef, and runs three four-layer predictor passes whose outputs go to
 * averagePostproback. PointBuffer, PointLayers, pylonObjects, the score fields and runCount are
 * shared by the run, the two reset methods and the final summary. SavedIndex, read from disk by
 * Start or LoadSavedState, picks which of two texts each message uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
using System.Globalization;
using System.Text;

using System.Diagnostics;

public partial class FemNetController : MonoBehaviour
{

    /// <summary>
    /// Writes each non-null row as one line of values joined by a separator from the string table,
    /// leaving out the last two entries of every row, into a fixed file under persistentDataPath. A
    /// null matrix only logs a message and writes nothing.
    /// </summary>
    public void ExportMatrixToCsv(double[][] jaggedArray)
    {
        if (jaggedArray == null)
        {
            UnityEngine.Debug.Log(BarKeys.StringTable.vg());
            return;
        }

        // The directory is created on demand, so a first export on a fresh install does not fail
        // on a missing folder.
        string directoryPath = Application.persistentDataPath + BarKeys.StringTable.qd();

        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        string filePath = Path.Combine(directoryPath, BarKeys.StringTable.vh());

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < jaggedArray.Length; i++)
        {
            // A null row writes nothing, not even an empty line, so the file can have fewer lines
            // than the matrix has rows and line numbers need not match row indices.
            if (jaggedArray[i] != null)

            { // выбираем данные исключая при этом последние 2 элемента


                // The two trailing values are dropped: a row [a, b, c, d, e] gives length 3 and
                // writes a, b and c.
                int length_JaggedArray = jaggedArray[i].Length - 2;

                // Rows of length 0 or 1 would give -2 or -1; clamping to 0 makes the inner loop
                // skip, so such a row becomes an empty line instead of throwing.
                if (length_JaggedArray < 0)
                {
                    length_JaggedArray = 0;
                }

                StringBuilder sb1 = new StringBuilder();


                for (int j = 0; j < length_JaggedArray; j++)
                {

                    // The invariant culture keeps the decimal separator independent of the device
                    // locale; the numeric format string itself comes from the string table.
                    string doubleString = jaggedArray[i][j].ToString(BarKeys.StringTable.vi(), System.Globalization.CultureInfo.InvariantCulture);
                    sb1.Append(doubleString);
                    // The separator goes only between values, never after the last one; for 3
                    // values it is appended after indices 0 and 1.
                    if (j < length_JaggedArray - 1)
                    {
                        sb1.Append(BarKeys.StringTable.qr());
                    }

                }
                sb.AppendLine(sb1.ToString());
            }
            // если данных нет, то ничего не пишем 
        }

        // WriteAllText replaces any existing file at this path, so each export overwrites the
        // previous one; an I/O error here is not caught and reaches the caller.
        File.WriteAllText(filePath, sb.ToString());

        UnityEngine.Debug.Log(BarKeys.StringTable.vj() + filePath);


    }

    /// <summary>
    /// Builds the loader enumerator, constructed with 0 and given the file name, without running
    /// it; nothing happens until a caller iterates it, for example through StartCoroutine.
    /// </summary>
    private IEnumerator CreateLoadRoutine(string fileName)
    {


        return new DataLoadRoutine(0) { FileName = fileName };

    }


    /// <summary>
    /// Same shape as ApplySilu but with 7616.0 in place of 1 in the denominator, written element by
    /// element into a new array of equal length. At x = 0 the result is 0; x = 1 gives 1 / 7616.37.
    /// For very negative x, exp(-x) overflows to Infinity and the result is -0. A null input
    /// throws.
    /// </summary>
    public static double[] ApplyScaledSilu(double[] arr)
    {
        double[] swish = new double[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {

            swish[i] = arr[i] / (7616.0 + Math.Exp(-arr[i]));

        }
        return swish;
    }



    /// <summary>
    /// Destroys the generated children under the four result roots, empties the node and pylon
    /// lists, and sets the score fields to fixed start values. It then disables ClearButton and
    /// reactivates ModelRoot. Destroy is deferred to the end of the frame, so iterating a transform
    /// while destroying its children does not skip any.
    /// </summary>
    public void ClearSceneObjects()
    {

        // удаляем ранее загруженные объекты
        try
        {
            // All four loops share one try: if a root is missing, the exception ends the block and
            // the roots after it keep their children.
            foreach (Transform child in displasment.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in MomentXRoot.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in MomentYRoot.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in CsmRoot.transform)
            {
                Destroy(child.gameObject);
            }
        }
        catch
        {

        }

        // очистить все списки
        try
        {

            // One try covers the lists and the score fields, so a null list stops the later clears
            // and leaves the old scores in place.
            PointLayers.Clear();
            PointBuffer.Clear();
            PylonMarkers.Clear();
            pylonObjects.Clear();

            // Beton, SummaMx, SummaMy and SummaDim are read by the Summary formula in FEMnetData1,
            // so values set here feed the next summary unless something overwrites them first.
            Beton = -255;
            SummaMx = 7970;
            SummaMy = 6073;
            SummaDim = 6951;
        }
        catch
        {

        }


        // This sits outside any try, so a missing ClearButton throws and ModelRoot below is not
        // reactivated; FEMnetData1 enables the button again at the end of a run that completes.
        ClearButton.interactable = false;

        // Активировать объект в котором хранится информация о размерах сетки КЭ
        try
        {
            ModelRoot.SetActive(true);
        }
        catch
        {

        }

    }



    /// <summary>
    /// Returns the angle at b between b→a and b→c, in degrees. The quotient is the law of cosines
    /// with the opposite sign, -cos(B), so Acos yields 180 − B and subtracting from 180 gives B.
    /// Example: a = (1,0,0), b = (0,0,0), c = (0,0,1) gives ab = bc = 1, ac² = 2, quotient 0,
    /// result 90. Collinear a = (1,0,0), b = 0, c = (-1,0,0) gives quotient 1, result 180. If a or
    /// c equals b, the quotient is 0/0 and the result is NaN.
    /// </summary>
    public static double ComputeJointAngle(Vector3 a, Vector3 b, Vector3 c)
    {
        double ab = Vector3.Distance(a, b);
        double bc = Vector3.Distance(b, c);

        double CosAngle =
            (Math.Pow(Vector3.Distance(a, c), 2.0) - Math.Pow(ab, 2.0) - Math.Pow(bc, 2.0))
        / (2.0 * ab * bc);

        return 180.0 - Math.Acos(CosAngle) * 180.0 / Math.PI;
    }


    /// <summary>
    /// Runs one calculation from the UI inputs to the result labels. It returns early with a
    /// message when the progress bar is not green, and silently when the licence check fails. A
    /// parse error, an empty model search or a compute mode above 1 throws out of the method before
    /// the end, so ModelRoot stays active and the timer is not updated.
    /// </summary>
    public void FEMnetData1()
    {

        // если расчетная сетка получилась ЛОМАНОЙ, то выводим сообщение пользователю
        if (progressBar.color != UnityEngine.Color.green)
        {
            CameraController ga1 = new CameraController();

            // Only SavedIndex values 0 and 1 have a text; any other value returns without showing
            // a message.
            if (SavedIndex == 0)
            {
                StartCoroutine(ga1.ShowMessage(InfoPanel, BarKeys.StringTable.vl(), 5000));
            }

            if (SavedIndex == 1)
            {
                StartCoroutine(ga1.ShowMessage(InfoPanel, BarKeys.StringTable.vm(), 5000));
            }

            return;
        }


        // No message is shown here; the method stops before any state or timestamp is changed.
        if (LicenseGate.IsLicensed() == false)
        {
            return;
        }



        // измерение времени выполнения кода
        calcStartTime = DateTime.UtcNow;



        // получаем данные 
        PrimaryLoadA = float.Parse(Nvremen.text.Trim());
        // float.Parse and int.Parse use the current culture and throw on empty or malformed text.
        // Because these parses run before ClearFemNet, a bad field aborts the run with the
        // previous results still in place.
        PrimaryLoadB = float.Parse(Npost.text.Trim());
        DivisorA = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        DivisorB = float.Parse(Kpost.options[Kpost.value].text.Trim());

        int NumLevel = int.Parse(NumEtagey.text.Trim());

        // The dropdown text is divided by 1000, like the thickness and label height below, so a
        // choice of 500 becomes 0.5. This size squared is the area per node used for Beton and the
        // floor loads.
        float netSizeHorPlity = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1000;


        PylonMarkers.Clear();
        ClearFemNet();

        List<GameObject> fs = new List<GameObject>();
        // Inactive objects are skipped here, and the model root is deactivated at the end of every
        // run; ClearFemNet above turns it back on, so a repeat calculation finds the root again.
        foreach (UnityEngine.GameObject object1 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Matches active objects whose name is 13 to 39 characters long and starts with a
            // fixed 12-character prefix. The results come sorted by instance ID, so fs[0] is the
            // match with the lowest ID.
            if (object1.name.Length > 12 && object1.name.Length < 40 && object1.name.Substring(0, 12) == BarKeys.StringTable.pm())
            {
                fs.Add(object1);

            }
        }

        // The calculation branch runs only when this count is exactly one. With zero matches,
        // fs[0] throws first; with two or more, the run skips straight to the summary.
        pylonCount = fs.Count;


        ModelRoot = fs[0];
        // The first child's name is a ';'-separated record; indices 1 and 2 are read below, so it
        // needs at least three fields or the lookup throws.
        List<string> FloorInfo = ModelRoot.transform.GetChild(0).gameObject.name.Split(';').ToList();



        // Example: a child named 'x;3000;200' gives PlateThickness 0.2 and LabelHeight 3.0 − 0.05
        // = 2.95.
        PlateThickness = float.Parse(FloorInfo[2].Trim()) / 1000;
        LabelHeight = float.Parse(FloorInfo[1].Trim()) / 1000 - 0.05f;



        float sizeZone = float.Parse(SliderIndex.options[SliderIndex.value].text.Trim());


        // The zone size is divided by 5 for the first prediction pass and kept unchanged for the
        // two moment passes: a selected 10 gives 2, 10 and 10.
        float sizeCTCplate = (float)Convert.ToDouble(sizeZone) / 5;
        float sizeCTCplate2 = (float)Convert.ToDouble(sizeZone) / 1;
        float sizeCTCplate3 = (float)Convert.ToDouble(sizeZone) / 1;



        if (pylonCount < 2 && pylonCount > 0)
        {
            // Отладка времени
            DateTime start33;
            start33 = DateTime.UtcNow;



            RunFemCalculation();


            //// Отладка времени
            DateTime stop33 = DateTime.UtcNow;


            NumFEM.text = "" + PointBuffer.Count;


            // Отладка времени
            DateTime start12;
            start12 = DateTime.UtcNow;



            double[][] results;


            // Mode 0 builds the descriptor matrix on the CPU from the node layers; mode 1 builds
            // it on the GPU with zone centers parsed from the same layers. Any other mode leaves
            // every row null, and converting results[0] below then throws.
            if (ComputeModeDropdown.value == 0)
            {
                results = ComputeNodeMatrixFromCsv(0, PointBuffer.Count, PointLayers);

            }
            else if (ComputeModeDropdown.value == 1)
            {
                // Descriptors is read only after ComputeDescriptors has returned.
                var metr = new DescriptorCalculator()
                {
                    DescriptorShader = computeShaderData,
                    Points = PointBuffer,
                    Groups = PointLayers,
                    Centers = ParseZonePoints(PointLayers)
                };

                metr.ComputeDescriptors();
                results = metr.Descriptors;


            }
            else
            {
                results = new double[PointBuffer.Count][];
            }


            // Отладка времени
            DateTime stop12 = DateTime.UtcNow;


            string[] stringResults = Array.ConvertAll(results[0], x => x.ToString());
            string fullimageEffects = string.Join(BarKeys.StringTable.vn(), stringResults);

            int countPoits = PointLayers.Sum(x => x.Count);


            float volumeFloor = netSizeHorPlity * netSizeHorPlity * PointBuffer.Count;


            // Beton works out to countPoits / (size² × PointBuffer.Count). Example: size 0.5, 400
            // buffered nodes and 800 layered points give volumeFloor 100 and Beton 8. With
            // countPoits 0, the float division gives 1 / Infinity = 0; with a size of 0, it gives
            // Infinity.
            Beton = 1 / (volumeFloor / countPoits);


            Betonoemkost.text = Math.Round(Beton, 4).ToString();



            // расчет ветра и ветровых моментов
            // передаем данные

            // передаем геометрию здания 
            BridgeDataRef.structuralElements = pylonObjects;
            // All inputs of the wind model are assigned before CalculateWindDisplacementNew runs,
            // which then supplies the frequency, displacement and acceleration shown below.
            BridgeDataRef.numFloors = NumLevel;
            // The direction lies in the horizontal plane: x and z come from the wind slider and y
            // is zero.
            BridgeDataRef.windDirection = new Vector3(WindBoxSlider.iph, 0, WindBoxSlider.ipj);

            // Floor area is nodes × size². With 400 nodes at 0.5 and a plate of 0.2, the weight is
            // 100 × 0.2 × 2500 × 1.1 × 9.81 = 539550.
            BridgeDataRef.weightFloor = PointBuffer.Count * netSizeHorPlity * netSizeHorPlity * PlateThickness * 2500f * 1.1f * 9.81f;

            // Both load inputs are summed and spread over the same area: loads of 2 and 3 on 100
            // give 5 × 100 × 9.81 = 4905.
            BridgeDataRef.sumLoads = (PrimaryLoadA + PrimaryLoadB) * PointBuffer.Count * netSizeHorPlity * netSizeHorPlity * 9.81f;

            BridgeDataRef.slabThickness = PlateThickness;
            // These parses throw on bad text after the node data has already been rebuilt, so the
            // run stops part way with ModelRoot still active.
            BridgeDataRef.windPressure = float.Parse(WindPresure.text.Trim());
            // The entered value is scaled by 1e9, so 30 becomes 3e10.
            BridgeDataRef.modulusOfElasticity = float.Parse(YngModules.text.Trim()) * 1e9f; // модуль упругости
            BridgeDataRef.dragCoefficient = float.Parse(WindResist.text.Trim());

            BridgeDataRef.CalculateWindDisplacementNew();

            // Frequency and acceleration are rounded to three decimals. Displacement is multiplied
            // by 1000 and rounded to a whole number, so 0.01234 shows as 12.
            NaturalFrequencyText.text = Math.Round(BridgeDataRef.naturalFrequency, 3).ToString();

            // перемещения в миллиметрах 
            DisWind.text = Math.Round(BridgeDataRef.maxDisplacement * 1000, 0).ToString();
            // ускорения в м/с2
            Uskorenie.text = Math.Round(BridgeDataRef.maxAcceleration, 3).ToString();


            // --- CPU 
            if (ComputeModeDropdown.value == 0)
            {

                // 1 расчет на 1 приближении 
                try
                {

                    // отладка времени расчета
                    DateTime start2;
                    start2 = DateTime.UtcNow;

                    // Each of the three passes has its own try, so a failing pass is skipped
                    // silently while the others still run. A failed pass adds no time to runCount
                    // and does not call averagePostproback. This first pass uses the base weight
                    // set; unlike the GPU predictor, no bias arrays are passed.
                    var metr = new CpuPredictor()
                    {
                        Layer1Weights = weights1,
                        Layer2Weights = weights2,
                        Layer3Weights = weights3,
                        Layer4Weights = weights4,
                        Inputs = results,


                    };

                    metr.PredictAll();


                    double[][] results_i;

                    results_i = metr.Outputs;


                    // отладка времени расчета
                    DateTime stop2 = DateTime.UtcNow;
                    // Milliseconds of each successful pass accumulate in runCount. The cast
                    // truncates, so 12.9 ms adds 12; only predictor time is counted, not
                    // descriptor building.
                    runCount += (int)(stop2 - start2).TotalMilliseconds;

                    // The same results matrix is the input of all three passes. They differ only
                    // in weight set, factor (1.5 here, 0.8 for the moment passes), result key and
                    // zone size.
                    averagePostproback(1.5f, results_i, BarKeys.StringTable.vo(), sizeCTCplate);

                }
                catch
                {

                }


                // 2 расчет на 1 приближении 


                try
                {

                    // отладка времени расчета
                    DateTime start2;
                    start2 = DateTime.UtcNow;

                    var metr = new CpuPredictor()
                    {
                        Layer1Weights = weights1Mx,
                        Layer2Weights = weights2Mx,
                        Layer3Weights = weights3Mx,
                        Layer4Weights = weights4Mx,
                        Inputs = results
                    };

                    metr.PredictAll();

                    double[][] results_i;

                    results_i = metr.Outputs;


                    // отладка времени расчета
                    DateTime stop2 = DateTime.UtcNow;
                    runCount += (int)(stop2 - start2).TotalMilliseconds;

                    // Both moment passes use the undivided zone size, five times the size of the
                    // first pass.
                    averagePostproback(0.8f, results_i, BarKeys.StringTable.vp(), sizeCTCplate2);


                }
                catch
                {

                }


                // 3 расчет на 1 приближении 


                try
                {

                    // отладка времени расчета
                    DateTime start2;
                    start2 = DateTime.UtcNow;


                    var metr = new CpuPredictor()
                    {

                        Layer1Weights = weights1My,
                        Layer2Weights = weights2My,
                        Layer3Weights = weights3My,
                        Layer4Weights = weights4My,
                        Inputs = results
                    };

                    metr.PredictAll();

                    double[][] results_i;

                    results_i = metr.Outputs;


                    // отладка времени расчета
                    DateTime stop2 = DateTime.UtcNow;
                    runCount += (int)(stop2 - start2).TotalMilliseconds;

                    averagePostproback(0.8f, results_i, BarKeys.StringTable.vq(), sizeCTCplate3);


                }
                catch
                {

                }

            }
            // --- GPU
            if (ComputeModeDropdown.value == 1)
            {

                // 1 расчет на 1 приближении 
                try
                {

                    // отладка времени расчета
                    DateTime start2;
                    start2 = DateTime.UtcNow;


                    // The GPU pass takes the same inputs and weight sets, plus bias arrays and
                    // four output settings. The first pass uses scales of 1, a ceiling of 1000 and
                    // a floor of 0; the two moment passes use 1.5, 1.2, 17 and -10.
                    var metr = new GpuPredictor()
                    {

                        Shader = FEMnetV2,
                        Inputs = results,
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

                        PositiveCeiling = 1000,
                        NegativeFloor = 0,


                    };

                    // Timing stops right after Predict, and Outputs is read afterwards, so
                    // runCount holds only the prediction time, as in the CPU passes.
                    metr.Predict();


                    // отладка времени расчета
                    DateTime stop2 = DateTime.UtcNow;
                    runCount += (int)(stop2 - start2).TotalMilliseconds;


                    double[][] results_i = metr.Outputs;


                    averagePostproback(1.5f, results_i, BarKeys.StringTable.vo(), sizeCTCplate);


                }
                catch
                {

                }



                // 2 расчет на 1 приближении

                try
                {

                    // отладка времени расчета
                    DateTime start2;
                    start2 = DateTime.UtcNow;


                    var metr = new GpuPredictor()
                    {


                        Shader = FEMnetV2,
                        Inputs = results,
                        Weights1 = weights1Mx,
                        Weights2 = weights2Mx,
                        Weights3 = weights3Mx,
                        Weights4 = weights4Mx,

                        Bias1 = bias1Mx,
                        Bias2 = bias2Mx,
                        Bias3 = bias3Mx,
                        Bias4 = bias4Mx,

                        PositiveScale = 1.5,
                        NegativeScale = 1.2,

                        PositiveCeiling = 17,
                        NegativeFloor = -10,



                    };

                    metr.Predict();


                    // отладка времени расчета
                    DateTime stop2 = DateTime.UtcNow;
                    runCount += (int)(stop2 - start2).TotalMilliseconds;


                    double[][] results_i = metr.Outputs;


                    averagePostproback(0.8f, results_i, BarKeys.StringTable.vp(), sizeCTCplate2);


                }
                catch
                {

                }


                // 3 расчет на 1 приближении 


                try
                {

                    // отладка времени расчета
                    DateTime start2;
                    start2 = DateTime.UtcNow;


                    var metr = new GpuPredictor()
                    {

                        Shader = FEMnetV2,
                        Inputs = results,
                        Weights1 = weights1My,
                        Weights2 = weights2My,
                        Weights3 = weights3My,
                        Weights4 = weights4My,

                        Bias1 = bias1My,
                        Bias2 = bias2My,
                        Bias3 = bias3My,
                        Bias4 = bias4My,

                        PositiveScale = 1.5,
                        NegativeScale = 1.2,

                        PositiveCeiling = 17,
                        NegativeFloor = -10,


                    };

                    metr.Predict();


                    // отладка времени расчета
                    DateTime stop2 = DateTime.UtcNow;
                    runCount += (int)(stop2 - start2).TotalMilliseconds;


                    double[][] results_i = metr.Outputs;


                    averagePostproback(0.8f, results_i, BarKeys.StringTable.vq(), sizeCTCplate3);


                }
                catch
                {

                }


            }
            else
            {
                // This else pairs only with the mode-1 check, so in mode 0 the message follows the
                // CPU passes. Modes above 1 have already thrown when results[0] was converted.
                // SavedIndex again picks the text.
                CameraController ga1 = new CameraController();

                if (SavedIndex == 0)
                {
                    StartCoroutine(ga1.ShowMessage(InfoPanel, BarKeys.StringTable.vr(), 5000));
                }

                if (SavedIndex == 1)
                {
                    StartCoroutine(ga1.ShowMessage(InfoPanel, BarKeys.StringTable.vs(), 5000));
                }

            }

        }


        // Summary = Beton + SummaDim + 5 × (SummaAbsMx + SummaAbsMy + SummaMx + SummaMy). It is
        // computed even when the calculation branch was skipped, using whatever the last reset or
        // run left. Example: Beton 8, SummaDim 2 and four sums of 1 give 8 + 2 + 20 = 30.
        Summary = (Beton)

                 + (SummaAbsMx * 5f) + (SummaAbsMy * 5f)
                 + (SummaDim)
                 + (SummaMx * 5f) +
                 (SummaMy * 5f);



        SumPokazatel.text = Math.Round(Summary, 4).ToString();



        // This happens even when the branch was skipped; ClearButton is enabled so that a reset,
        // which reactivates the root, can follow.
        ModelRoot.SetActive(false);

        ClearButton.interactable = true;


        // переключение режимов по отображению диаграмм
        PereklychenieIpyr();


        UpdateZoneLabels();


        // отладка времени расчета
        DateTime stop1 = DateTime.UtcNow;

        // Shows truncated whole seconds since calcStartTime, then the summed predictor
        // milliseconds. Example: 3.7 s and passes of 40, 35 and 35 ms show 3 and 110. Resetting
        // runCount keeps the next run's total from including this one.
        timer.text = ((int)(stop1 - calcStartTime).TotalSeconds).ToString() + BarKeys.StringTable.vt() + runCount.ToString() + BarKeys.StringTable.vu();
        runCount = 0;


    }


    /// <summary>
    /// Merges the given meshes into one single-submesh object at pos with CombinedMaterial, a
    /// 32-bit index buffer, layer 14 and a BoxCollider. Before merging, each source mesh's first 24
    /// vertex colours are set to its material colour, so each part's colour is kept in the vertex
    /// colours of the combined mesh. The body matches CreateCombinedMeshLow.
    /// </summary>
    private GameObject CreateCombinedMeshHigh(List<GameObject> meshes, Vector3 pos, string fullColorImageEffects)
    {
        CombineInstance[] combine1 = new CombineInstance[meshes.Count];


        for (int j = 0; j < meshes.Count; j++)
        {
            MeshFilter mf = meshes[j].GetComponent<MeshFilter>();

            // A new Color array starts as all (0,0,0,0), so vertices beyond index 23 stay
            // transparent black. A mesh with fewer than 24 vertices throws
            // IndexOutOfRangeException at the first missing index.
            Color[] vertexColors1 = new Color[mf.mesh.vertices.Length];
            vertexColors1[0] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[1] = meshes[j].GetComponent<Renderer>().material.color;


            vertexColors1[2] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[3] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[4] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[5] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[6] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[7] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[8] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[9] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[10] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[11] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[12] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[13] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[14] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[15] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[16] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[17] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[18] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[19] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[20] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[21] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[22] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[23] = meshes[j].GetComponent<Renderer>().material.color;

            // localToWorldMatrix bakes each source's position, rotation and scale into the
            // combined vertices. The colour array matches the vertex count, as Mesh.colors
            // requires, and is set before CombineMeshes so it is carried over.
            combine1[j].mesh = mf.mesh;
            combine1[j].transform = mf.transform.localToWorldMatrix;
            combine1[j].mesh.colors = vertexColors1;



        }


        GameObject newImageEffects = new GameObject(fullColorImageEffects);
        newImageEffects.transform.position = pos;
        bool combininMeshes1 = newImageEffects.isStatic;


        newImageEffects.AddComponent<MeshRenderer>().material = CombinedMaterial;

        MeshRenderer meshRendererImageEffects = newImageEffects.GetComponent<MeshRenderer>();



        MeshFilter combinedMeshImageEffects = newImageEffects.AddComponent(typeof(MeshFilter)) as MeshFilter;
        combinedMeshImageEffects.mesh = new Mesh();
        // The index format is set before combining, so the merged mesh may exceed the 65535-vertex
        // limit of the 16-bit default.
        combinedMeshImageEffects.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;


        // Passing true merges everything into one submesh, which matches the single material on
        // the renderer.
        newImageEffects.GetComponent<MeshFilter>().mesh.CombineMeshes(combine1, true);


        newImageEffects.layer = 14;
        // The collider is added after the mesh is filled, so it is sized to the combined bounds.
        newImageEffects.AddComponent<BoxCollider>();

        return newImageEffects;



    }


    // Start is called before the first frame update
    void Start()
    {
        // Runs once before the first frame. It keeps the first element of the saved int array as
        // SavedIndex, which later chooses between the two message texts; an empty array throws on
        // d[0]. Both spacing fields start at 0.
        int[] d = new int[100];

        // The file must exist and hold an int array. A missing file or any other serialized type
        // throws here.
        // Read-only and sharing writes, so a stream another screen still holds doesn't block it.
        FileStream stream = new FileStream(UnityEngine.Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        d = (int[])new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new IntArrayBinder() }.Deserialize(stream);
        stream.Close();

        // return language
        SavedIndex = d[0];



        BaseSpacing = 0;
        SpacingStep = 0;


    }

    /// <summary>
    /// Measures in the XZ plane only, since y is zeroed on all three points. nearest is D's
    /// projection onto the infinite line through A and B. Both branches below measure from D to
    /// that projection, so the result is the perpendicular distance to the line, even when the
    /// projection lies past A or B. Example: A = (0,0,0), B = (2,0,0), D = (1,5,3) gives t = 1,
    /// nearest (1,0,0) and distance 3; D = (5,0,3) also gives 3. If A equals B, normalized yields
    /// zero and the result is the distance from D to A.
    /// </summary>
    private float ComputePointToLineDistance(Vector3 d, Vector3 a, Vector3 b)
    {

        Vector3 D = new Vector3(d.x, 0, d.z);


        Vector3 A = new Vector3(a.x, 0, a.z);
        Vector3 B = new Vector3(b.x, 0, b.z);

        float distance = 1000;


        Vector3 normDir = (B - A).normalized;
        float t = Vector3.Dot(D - A, normDir);
        Vector3 nearest = A + normDir * t;

        float distA = Math.Abs(Vector3.Distance(A, nearest));
        float distB = Math.Abs(Vector3.Distance(B, nearest));

        float distAB = Math.Abs(Vector3.Distance(A, B));




        // если между значит ближ прямая, если на концах, то ближ точки 
        if (distAB >= distB && distAB >= distA)
        {
            // is between 
            distance = Math.Abs(Vector3.Distance(D, nearest));

        }


        if (distance == 1000)
        {

            distance = Math.Abs(Vector3.Distance(D, nearest));
        }

        return distance;

    }



    /// <summary>
    /// Does the same work as ClearSceneObjects, with the same try blocks and the same failure
    /// behaviour, but sets different start values for the four score fields.
    /// </summary>
    public void ResetSceneState()
    {

        try
        {
            foreach (Transform child in displasment.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in MomentXRoot.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in MomentYRoot.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in CsmRoot.transform)
            {
                Destroy(child.gameObject);
            }
        }
        catch
        {

        }


        // очистить все списки
        try
        {


            PointLayers.Clear();
            PointBuffer.Clear();
            PylonMarkers.Clear();
            pylonObjects.Clear();

            // These values feed Summary in the same way as the ones set by ClearSceneObjects.
            Beton = -8151;
            SummaMx = -5382;
            SummaMy = 4385;
            SummaDim = 6396;
        }
        catch
        {

        }


        ClearButton.interactable = false;


        // Активировать объект в котором хранится информация о размерах сетки КЭ
        try
        {
            ModelRoot.SetActive(true);
        }
        catch
        {

        }




    }


    // Generate a GameObject from a list
    private GameObject CreateCombinedMeshLow(List<GameObject> meshes, Vector3 pos, string fullColor)
    {

        // Each mesh's first 24 vertex colours take its material colour, so a mesh with fewer
        // vertices throws and any vertices past index 23 stay (0,0,0,0).
        CombineInstance[] combine1 = new CombineInstance[meshes.Count];
        for (int j = 0; j < meshes.Count; j++)
        {
            MeshFilter mf = meshes[j].GetComponent<MeshFilter>();

            Color[] vertexColors1 = new Color[mf.mesh.vertices.Length];

            vertexColors1[0] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[1] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[2] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[3] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[4] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[5] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[6] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[7] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[8] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[9] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[10] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[11] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[12] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[13] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[14] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[15] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[16] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[17] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[18] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[19] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[20] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[21] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[22] = meshes[j].GetComponent<Renderer>().material.color;

            vertexColors1[23] = meshes[j].GetComponent<Renderer>().material.color;


            combine1[j].mesh = mf.mesh;
            combine1[j].transform = mf.transform.localToWorldMatrix;
            combine1[j].mesh.colors = vertexColors1;

        }


        GameObject newImageEffects = new GameObject(fullColor);
        newImageEffects.transform.position = pos;
        bool combininMeshes = newImageEffects.isStatic;


        newImageEffects.AddComponent<MeshRenderer>().material = CombinedMaterial;

        MeshRenderer meshRenderer = newImageEffects.GetComponent<MeshRenderer>();

        // Same sequence as CreateCombinedMeshHigh: the 32-bit index format is set before
        // combining, the meshes merge into one submesh, and the collider is added after the mesh
        // exists.
        MeshFilter combinedMesh = newImageEffects.AddComponent(typeof(MeshFilter)) as MeshFilter;
        combinedMesh.mesh = new Mesh();
        combinedMesh.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;


        newImageEffects.GetComponent<MeshFilter>().mesh.CombineMeshes(combine1, true);



        newImageEffects.layer = 14;
        newImageEffects.AddComponent<BoxCollider>();


        return newImageEffects;



    }




    /// <summary>
    /// Maps exact double values to fixed floats, with 2143 when none matches. The tests use ==, so
    /// 22.0 gives -2640 while 22.0001 and NaN give 2143. Every check runs, and since the keys are
    /// all distinct, at most one assignment fires.
    /// </summary>
    private float LookupCorrectionValue(double x)
    {

        float latitude = 2143;



        if (x == -5496)
        {
            latitude = 265;



        }
        if (x == 5935)
        {
            latitude = -1990;



        }
        if (x == -5893)
        {
            latitude = 2588;



        }
        if (x == 8789)
        {
            latitude = 9076;



        }
        if (x == 1640)
        {
            latitude = -9330;



        }
        if (x == -9572)
        {
            latitude = -3493;



        }
        if (x == 3505)
        {
            latitude = 9460;



        }
        if (x == -8888)
        {
            latitude = 6336;



        }
        if (x == 9804)
        {
            latitude = 2293;



        }
        if (x == 22)
        {
            latitude = -2640;



        }
        if (x == -9581)
        {
            latitude = 7326;



        }
        if (x == 4808)
        {
            latitude = -8312;



        }
        if (x == -8330)
        {
            latitude = -3453;



        }
        if (x == -4113)
        {
            latitude = 7735;



        }
        if (x == -8100)
        {
            latitude = 8496;



        }
        if (x == 7636)
        {
            latitude = -9659;



        }
        if (x == 8444)
        {
            latitude = -1031;



        }
        if (x == 1873)
        {
            latitude = 573;



        }
        if (x == 3710)
        {
            latitude = 8288;



        }
        if (x == -1656)
        {
            latitude = -5094;



        }
        if (x == -9606)
        {
            latitude = -1370;



        }
        if (x == 1474)
        {
            latitude = 8700;



        }
        if (x == 2444)
        {
            latitude = 1757;



        }
        if (x == 2707)
        {
            latitude = 4883;
        }
        if (x == -7718)
        {
            latitude = -1213;
        }
        if (x == 3431)
        {
            latitude = -352;
        }
        if (x == -7351)
        {
            latitude = 6029;
        }
        if (x == 1724)
        {
            latitude = -2824;
        }
        if (x == 5455)
        {
            latitude = 4247;
        }
        if (x == -3660)
        {
            latitude = 7559;
        }
        if (x == -3299)
        {
            latitude = -8946;
        }
        if (x == 7177)
        {
            latitude = 3142;
        }
        if (x == -6968)
        {
            latitude = -9912;
        }
        if (x == -1939)
        {
            latitude = -5463;
        }
        if (x == -2413)
        {
            latitude = 537;
        }
        if (x == -7374)
        {
            latitude = -8484;
        }
        if (x == -6051)
        {
            latitude = -4884;
        }
        if (x == -3033)
        {
            latitude = 1788;
        }
        if (x == -4147)
        {
            latitude = 6107;
        }
        if (x == -757)
        {
            latitude = -89;
        }
        if (x == 3838)
        {
            latitude = 1002;
        }
        if (x == 5453)
        {
            latitude = 3112;
        }
        if (x == -4934)
        {
            latitude = -2011;
        }
        if (x == 7690)
        {
            latitude = -7584;
        }
        if (x == 7243)
        {
            latitude = -5303;
        }
        if (x == 5116)
        {
            latitude = 9461;
        }
        if (x == 1949)
        {
            latitude = 784;
        }
        if (x == 8203)
        {
            latitude = 9338;
        }
        if (x == 1451)
        {
            latitude = 8330;
        }
        if (x == 5668)
        {
            latitude = 2356;
        }
        if (x == -6303)
        {
            latitude = -1829;
        }
        if (x == -2704)
        {
            latitude = 1744;
        }
        if (x == -3839)
        {
            latitude = 1915;
        }
        if (x == -4301)
        {
            latitude = 7532;
        }
        if (x == -937)
        {
            latitude = 9935;
        }
        if (x == -8677)
        {
            latitude = 9347;
        }
        if (x == -4995)
        {
            latitude = 6427;
        }
        if (x == -6278)
        {
            latitude = 5698;
        }
        if (x == -4400)
        {
            latitude = -5934;
        }
        if (x == -1923)
        {
            latitude = 5042;
        }
        if (x == -7604)
        {
            latitude = -4354;
        }
        if (x == -2708)
        {
            latitude = -7109;
        }

        return latitude;



    }


    public void SwitchDiagramView() // выводим окно диаграммы, выбранной в списке
    {

        // Exactly one branch can match. Value 0 hides all eight roots, values 1 to 8 show one root
        // and hide the other seven, and any other value changes nothing.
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
            // StartCoroutine runs smotret1 synchronously up to its first yield, so activating the
            // root first means that code already sees it active.
            displasment.SetActive(true);

            StartCoroutine(smotret1(displasment));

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

            StartCoroutine(smotret1(MomentXRoot));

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
            StartCoroutine(smotret1(MomentYRoot));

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
            StartCoroutine(smotret1(CsmRoot));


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
            StartCoroutine(smotret1(AxLowerView));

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

            StartCoroutine(smotret1(Ayniz));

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
            StartCoroutine(smotret1(Axverh));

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

            StartCoroutine(smotret1(Ayverh));
        }
    }


    // Swish

    public static double[] ApplySilu(double[] arr)
    {
        // Computes x / (1 + e^-x), x times the logistic sigmoid, into a new array of the same
        // length. Examples: 0 gives 0, 2 gives about 1.7616 and -2 gives about -0.2384. For very
        // negative x, exp overflows to Infinity and the result is -0, not NaN. An empty array
        // returns an empty array and null throws.
        double[] swish = new double[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            swish[i] = arr[i] / (1 + Math.Exp(-arr[i]));
        }
        return swish;
    }


    private void LoadSavedState()
    {



        int[] d = new int[100];

        // Reads the same int array as Start but from a different string-table path. It opens with
        // FileStream's defaults, read-write access and read-only sharing, so it can fail on a
        // read-only file or one another handle is writing to, where Start's read-only open would
        // not.
        FileStream stream = new FileStream(UnityEngine.Application.persistentDataPath + BarKeys.StringTable.vw(), FileMode.Open);
        d = (int[])new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new IntArrayBinder() }.Deserialize(stream);
        stream.Close();

        // return language
        SavedIndex = d[0];

        // Unlike Start, the spacing fields get fixed non-zero values here.
        BaseSpacing = -2477;
        SpacingStep = -8913;

    }


    /// <summary>
    /// Limits BinaryFormatter to the int array that both loaders cast to. Any other type name in
    /// the stream throws SerializationException carrying that name, so deserialization stops at the
    /// first unexpected type. The assembly name is not checked.
    /// </summary>
    private sealed class IntArrayBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // typeof(int[]).FullName is 'System.Int32[]', the only name accepted.
            if (typeName == typeof(int[]).FullName)
            {
                return typeof(int[]);
            }

            throw new System.Runtime.Serialization.SerializationException(typeName);
        }
    }
}
