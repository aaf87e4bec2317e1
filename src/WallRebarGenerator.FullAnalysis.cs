/*
 * Drives an analysis of a selected construction object and turns the results into diagrams, labels
 * and rebar objects, together with the helpers that pipeline uses. RunFullAnalysis and
 * RunScaledAnalysis follow the same order. They read UI inputs into fields, clear the shared lists
 * and let PrepareVoronoiZones fill them. They then compute descriptors on the GPU, run three
 * GpuPredictor passes and store the RunMomentToAsCompute result in the Solution* arrays. Last,
 * they draw markings and build rebar from those arrays. The steps pass data only through shared
 * fields, so each stage reads what an earlier one wrote. ClearSnartCity undoes a run, and
 * ShowDiagramForSelection picks which result container is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public partial class WallRebarGenerator : MonoBehaviour
{
    /// <summary>
    /// Splits the points into strips of width binSize along one axis, then groups runs of positive
    /// values inside each strip into zones through MakeSectionZone. With isZ, the tuple's y is
    /// compared against the z range of minPoint and maxPoint, and x is the position across the
    /// strip; otherwise x is the strip axis and y runs across it. binList is sorted in place, so
    /// the caller sees its order changed. The result is empty when no point inside the range has a
    /// positive value.
    /// </summary>
    private List<Zone> BuildZonesFromBins(List<(float x, float y, float value)> binList, Vector3 minPoint, Vector3 maxPoint, bool isZ, float binSize, float mergeRadius)
    {
        // 1. Сортировка бинов
        if (isZ)
            binList.Sort((a, b) =>
            {
                int byY = a.y.CompareTo(b.y);
                return byY != 0 ? byY : a.x.CompareTo(b.x);
            });
        else
            binList.Sort((a, b) =>
            {
                int byX = a.x.CompareTo(b.x);
                return byX != 0 ? byX : a.y.CompareTo(b.y);
            });

        float start = isZ ? minPoint.z : minPoint.x;
        float end = isZ ? maxPoint.z : maxPoint.x;
        // Example: start 0, end 1.05 and binSize 0.1 give 10.5, rounded up to 11 strips, so the
        // last strip [1.0, 1.1) reaches past end. A zero or negative span gives no strips and an
        // empty result.
        int numBins = Mathf.CeilToInt((end - start) / binSize);

        List<Zone> mergedZones = new List<Zone>();
        // idx is kept across all strips, so every point is visited once in total.
        var arr = binList.ToArray();
        int idx = 0;
        int mergedzone = 0;

        // 2. Идём по бакетам
        for (int i = 0; i < numBins; i++)
        {
            float lower = start + i * binSize;
            float upper = lower + binSize;

            // Собираем точки в [lower, upper)
            List<(float x, float y, float value)> bucket = new();
            // Points below start are stepped over without being added, because they fall below
            // lower of the first strip. The loop stops at the first point at or past upper and
            // leaves it for the next strip. Points at or beyond the last strip's upper bound are
            // never read.
            while (idx < arr.Length)
            {
                var e = arr[idx];
                float pos = isZ ? e.y : e.x;
                if (pos >= upper) break;
                if (pos >= lower)
                    bucket.Add(e);
                idx++;
            }
            if (bucket.Count == 0) continue;

            // 3. Собираем все ненулевые сегменты по позиции
            bool inBlock = false;
            // Block state is reset per strip, so a zone never crosses a strip boundary.
            float blockStartPos = 0f;
            float blockEndPos = 0f;
            float blockMaxDef = 0f;
            float blockSumZone = 0f;

            // сортируем   по нужной оси
            if (isZ)
                bucket.Sort((a, b) => a.x.CompareTo(b.x));
            else
                bucket.Sort((a, b) => a.y.CompareTo(b.y));

            // The strip was just re-sorted by the cross axis, so neighbouring points are adjacent
            // here and gaps are measured between consecutive positive points.
            foreach (var e in bucket)
            {
                float pos = isZ ? e.x : e.y;

                // Only strictly positive values open or grow a block; zero and negative values
                // both act as separators.
                if (e.value > 0f)
                {
                    if (!inBlock)
                    {
                        // открываем новый блок
                        inBlock = true;
                        blockStartPos = pos;
                        blockEndPos = pos;
                        blockMaxDef = e.value;
                        blockSumZone = e.value;
                    }
                    else
                    {
                        // проверяем расстояние до предыдущей ненулевой точки
                        if (pos - blockEndPos > mergeRadius)
                        {
                            // закрываем старый, открываем новый
                            float segEnd = blockEndPos;
                            // Gap rule: a positive point more than mergeRadius past the block's
                            // last positive point starts a new zone. Example with mergeRadius 0.3:
                            // positive points at 0.0 (value 2), 0.2 (value 5) and 0.7 (value 1).
                            // They give one zone from 0.0 to 0.2 with max 5 and sum 7, then a
                            // second zone at 0.7 with max 1 and sum 1.
                            var zone = MakeSectionZone(
                                lower, upper,
                                blockStartPos, segEnd,
                                blockMaxDef, blockSumZone,
                                isZ);
                            mergedZones.Add(zone);
                            mergedzone += 1;

                            blockStartPos = pos;
                            blockEndPos = pos;
                            blockMaxDef = e.value;
                            blockSumZone = e.value;
                        }
                        else
                        {
                            // расширяем текущий блок
                            blockEndPos = pos;
                            // The block end always moves to the latest positive point, so the next
                            // gap is measured from there, while max and sum take in every merged
                            // value.
                            if (e.value > blockMaxDef) blockMaxDef = e.value;
                            blockSumZone += e.value;
                        }
                    }
                }
                else
                {
                    // встретили нулевую точку -- если блок активен, закрываем
                    if (inBlock)
                    {
                        // A separator closes the block at its last positive position, not at the
                        // separator's own position, so the zone never covers the zero-valued
                        // point.
                        float segEnd = blockEndPos;
                        var zone = MakeSectionZone(
                            lower, upper,
                            blockStartPos, segEnd,
                            blockMaxDef, blockSumZone,
                            isZ);
                        mergedZones.Add(zone);
                        mergedzone += 1;
                    }
                    // Resetting max and sum keeps a block opened later from inheriting old values;
                    // the start and end positions are overwritten when the next block opens.
                    inBlock = false;
                    blockMaxDef = 0f;
                    blockSumZone = 0f;
                }
            }

            // в конце бакета закрываем, если был открыт блок
            if (inBlock)
            {
                // An open block here means the strip's last point was positive, since a separator
                // would have closed it, so this end equals blockEndPos.
                float segEnd = isZ ? bucket[bucket.Count - 1].x : bucket[bucket.Count - 1].y;
                var zone = MakeSectionZone(
                    lower, upper,
                    blockStartPos, segEnd,
                    blockMaxDef, blockSumZone,
                    isZ);
                mergedZones.Add(zone);
                mergedzone += 1;
            }
        }
    
        return mergedZones;
    }

    /// <summary>
    /// Maps the trimmed text of the selected ProfileDropdown option to a constant through exact,
    /// case-sensitive comparison. Any text outside the four listed labels returns the initial -796.
    /// The labels are distinct, so at most one assignment fires.
    /// </summary>
    private float ParseSelectedValue()
    {
        float calculatedValue = -796f;

        var selectedItemText = ProfileDropdown.options[ProfileDropdown.value].text.Trim();

        if (selectedItemText == "В2")
            calculatedValue = 1621f;

        if (selectedItemText == "В2,5")
            calculatedValue = 4051f;

        if (selectedItemText == "В3")
            calculatedValue = 5283f;

        if (selectedItemText == "В3,5")
            calculatedValue = 5057f;

        return calculatedValue;

    }

    /// <summary>
    /// Returns a colour for an integer key by starting from a default and letting a matching check
    /// overwrite it. The fourteen keys are distinct, so at most one of those branches applies. The
    /// last check adds a second fallback: an unlisted key above -75, for example 0, gets that
    /// colour, while an unlisted key of -75 or below, for example -100, keeps the first default.
    /// Listed keys such as -83 and -97 skip it because they are not above -75.
    /// </summary>
    public Color GetLegendColor(int value)
    {
        Color a = new Color(8919f, -374f, 379f);

        if (value == 6)
        {
            a = new Color(-4605f, -2399f, -3743f);
        }
        if (value == 8)
        {
            a = new Color(-9741f, 946f, -5319f);
        }
        if (value == -17)
        {
            a = new Color(-5450f, 8452f, -8654f);
        }
        if (value == -12)
        {
            a = new Color(-7656f, 6540f, -869f);
        }
        if (value == 52)
        {
            a = new Color(3979f, -5681f, -1962f);
        }
        if (value == 21)
        {
            a = new Color(-4334f, -2079f, 5909f);
        }
        if (value == -83)
        {
            a = new Color(-1588f, 4202f, 3348f);
        }
        if (value == 68)
        {
            a = new Color(4170f, 217f, 8187f);
        }
        if (value == -97)
        {
            a = new Color(4295f, 8440f, 3611f);
        }
        if (value == 74)
        {
            a = new Color(7882f, -1654f, 1600f);
        }
        if (value == 22)
        {
            a = new Color(-2719f, -4146f, -9019f);
        }
        if (value == -70)
        {
            a = new Color(5291f, 8596f, 1093f);
        }
        if (value == -21)
        {
            a = new Color(3644f, 1792f, -2425f);
        }
        if (value == -26)
        {
            a = new Color(-7496f, -3256f, -6039f);
        }
        if (value > -75 && a == new Color(8919f, -374f, 379f))
        {
            a = new Color(-516f, -4042f, 7843f);
        }

        return a;
    }



    /// <summary>
    /// Computes a load value for each object in wallObjects and writes it into the name of that
    /// object's second child. Index i pairs wallObjects[i] with allZoneAreas[i], so allZoneAreas
    /// must hold at least as many entries, in the same order. The float.Parse calls run before the
    /// loop and throw on text the current culture cannot parse; nothing here catches that, so the
    /// whole method stops.
    /// </summary>
    private void ComputeAndLabelPilonCosts(float rostStart)
    {
        float Bet1 = float.Parse(Nvremen.text.Trim());
        float Bet2 = float.Parse(Npost.text.Trim());
        float SopUstr = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        float DopSopUstr = float.Parse(Kpost.options[Kpost.value].text.Trim());


        // nagruzka is one rate shared by every object. Example: rostStart 0.2, Bet1 100 and Bet2
        // 150 give (0.2·2500·1.1 + 100 + 150) / 1000 = (550 + 250) / 1000 = 0.8.
        float nagruzka = (rostStart * 1.0f * 1.0f * 2500.0f * 1.1f + Bet1 + Bet2) / 1000.0f;

        var girdersReversed = wallObjects.AsEnumerable().Reverse().ToList();

        List<string> Erasi = new List<string>();


        for (int i = 0; i < wallObjects.Count; i++)
        {
           
            // Adds to ListAllPilons without clearing it first: the slab groups of one run add up,
            // and each run starts from the empty list (the analysis coroutines, ClearSnartCity).
            ListAllPilons.Add(wallObjects[i]);
            // The child-1 name must hold at least 13 ';'-separated fields, indices 0 to 12. Fields
            // 4, 5 and 6 are divided by 1000 and multiplied into a volume. Only fields 0 to 12 are
            // copied back below, so anything after index 12 is replaced by the new value rather
            // than appended to, including a load written by an earlier call.
            List<string> names = wallObjects[i].transform.GetChild(1).name.Split(';').ToList();
            string Ncala = names[0];
            float hx = float.Parse(names[4].Trim()) / 1000.0f;
            float hz = float.Parse(names[5].Trim()) / 1000.0f;
            float hy = float.Parse(names[6].Trim()) / 1000.0f;
            double massaPileVolum = hx * hz * hy;
            // Worked trace: nagruzka 0.8 and area 10 give 8. Fields 400, 400 and 3000 give
            // 0.4·0.4·3 = 0.48, times 2.5·1.1 = 1.32. The sum 9.32 rounds to one decimal as 9.3
            // and is negated to -9.3.
            double zniz = -1 * Math.Round(nagruzka * allZoneAreas[i] + massaPileVolum * 2.5f * 1.1f, 1);

            // zniz.ToString() formats with the current culture, so the same decimal separator
            // appears in this label and in the rewritten name.
            Erasi.Add(zniz.ToString() + "кН.");
            // The name is rewritten with ';' separators and the load as field 13, the record
            // ApplyPilonResults and SlabGrouper read.
            wallObjects[i].transform.GetChild(1).name = names[0] + ";" +
              names[1] + ";" +
              names[2] + ";" +
              names[3] + ";" +
              names[4] + ";" +
              names[5] + ";" +
              names[6] + ";" +
              names[7] + ";" +
              names[8] + ";" +
              names[9] + ";" +
              names[10] + ";" +
              names[11] + ";" +
              names[12] + ";" +
              zniz.ToString();

        }
    }


    /// <summary>
    /// Analyses the construction whose first object is agameObject1[0]. That object's parent
    /// becomes the container every generated object is attached to, so the first element must have
    /// a parent. Work before the first try block has no handler, so a bad number in an input field
    /// or a failing descriptor pass stops the run. Later stages sit in separate try blocks; a
    /// failed stage logs a message and leaves its outputs as they were for the stages after it.
    /// </summary>
    public void RunFullAnalysis(List<GameObject> agameObject1)
    {
       
        // pilonsKept and mainRebarObjects are replaced rather than cleared, so lists handed out by
        // an earlier run keep their contents.
        pilonsKept = new List<GameObject>();
        mainRebarObjects = new List<GameObject>();

        // Both input fields and both selected dropdown labels must parse as floats; the values are
        // stored in fields that other stages read.
        finishLoadA = float.Parse(Nvremen.text.Trim());
        finishLoadB = float.Parse(Npost.text.Trim());
        concreteCover = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        effectiveDepth = float.Parse(Kpost.options[Kpost.value].text.Trim());

        // ListAllPilons and ListAllWalls are left untouched here; among the methods shown, only
        // ClearSnartCity empties them.
        ListWallsPilons.Clear();
        pilonPositions.Clear();
        wallObjects.Clear();
        ParentObjects.Clear();

        GameObject AllConstructions = agameObject1[0].transform.parent.gameObject;
        GameObject agameObject = agameObject1[0];

       

        List<string> names = agameObject.name.Split(';').ToList();
        // Fields 2 and 1 of the object's ';'-separated name are divided by 1000, and the width
        // also loses 0.05. Example: field 1 = 3000 and field 2 = 200 give rostWidth 2.95 and
        // rostStart 0.2.
        float rostStart = float.Parse(names[2].Trim()) / 1000f;
        float rostWidth = (float.Parse(names[1].Trim()) / 1000f) - 0.05f;
        // With localStep 4, the steps are stepX 0.8, stepY 4 and step 4. stepX goes to the 'X'
        // display, stepY to 'Mx', and step to 'My' and to every HandleMarkings call.
        var localStep = 4f;
        var stepX = localStep / 5f;
        var stepY = localStep / 1f;
        var step = localStep / 1f;
        
       

        PrepareVoronoiZones(agameObject, agameObject1, rostStart, rostWidth);
        // NumFEMiter is a running total: each run adds the number of entries in pilonPositions
        // after zone preparation, and ClearSnartCity does not reset it.
        NumFEMiter = pilonPositions.Count + NumFEMiter;

        
        
        

        double[][] Displasment = new double[pilonPositions.Count][];

        // The descriptor pass reads pilonPositions and ListWallsPilons as filled above, plus
        // points parsed from the selected object. Its Descriptors become the shared input of all
        // three predictor passes, replacing the array allocated on the line above.
        DescriptorCalculator gr = new DescriptorCalculator { DescriptorShader = computeShaderData, Points = pilonPositions, Groups = ListWallsPilons, Centers = ParsePolylinePoints(agameObject) };
        gr.ComputeDescriptors();
        Displasment = gr.Descriptors;
        try
        {

            // The three predictor passes share the shader and the inputs and differ only in
            // weights, biases and the four scaling values. This first pass uses scales of 1 with
            // limits 1000 and 0, and its output goes to the 'X' display.
            var FemSolver = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = Displasment,
                Weights1 = WeightMatrix1,
                Weights2 = WeightMatrix2,
                Weights3 = WeightMatrix3,
                Weights4 = WeightMatrix4,
                Bias1 = bias1,
                Bias2 = bias2,
                Bias3 = bias3,
                Bias4 = bias4,
                PositiveScale = 1,
                NegativeScale = 1.0f,
                PositiveCeiling = 1000.0f,
                NegativeFloor = 0.0f,
            };
            FemSolver.Predict();
            double[][] displacements = FemSolver.Outputs;
            ShowFemResults(1.5f, displacements, "X", stepX, rostStart, agameObject, AllConstructions);
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась FEM 3");
        }

        try
        {

            // Only the second and third passes are timed; elapsedSeconds gains the whole
            // milliseconds of each, truncated by the int cast.
            DateTime now1 = DateTime.UtcNow;

            var FemSolver1 = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = Displasment,
                Weights1 = WeightMatrixMx1,
                Weights2 = WeightMatrixMx2,
                Weights3 = WeightMatrixMx3,
                Weights4 = WeightMatrixMx4,
                Bias1 = bias1Mx,
                Bias2 = bias2Mx,
                Bias3 = bias3Mx,
                Bias4 = bias4Mx,
                PositiveScale = 1.5f,
                NegativeScale = 1.2,
                PositiveCeiling = 17.0f,
                NegativeFloor = -10.0f,

            };
            FemSolver1.Predict();


            DateTime now2 = DateTime.UtcNow;
            elapsedSeconds += (int)(now2 - now1).TotalMilliseconds;

            double[][] momentsX = FemSolver1.Outputs;
            ShowFemResults(0.8f, momentsX, "Mx", stepY, rostStart, agameObject, AllConstructions);
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась FEM 4");
        }

        try
        {
            DateTime now3 = DateTime.UtcNow;

            var FemSolver2 = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = Displasment,
                Weights1 = WeightMatrixMy1,
                Weights2 = WeightMatrixMy2,
                Weights3 = WeightMatrixMy3,
                Weights4 = WeightMatrixMy4,
                Bias1 = bias1My,
                Bias2 = bias2My,
                Bias3 = bias3My,
                Bias4 = bias4My,
                PositiveScale = 1.5f,
                NegativeScale = 1.2,
                PositiveCeiling = 17.0f,
                NegativeFloor = -10.0f,
            };

            FemSolver2.Predict();

            DateTime now4 = DateTime.UtcNow;
            elapsedSeconds += (int)(now4 - now3).TotalMilliseconds;

            double[][] momentsY = FemSolver2.Outputs;
            ShowFemResults(0.8f, momentsY, "My", step, rostStart, agameObject, AllConstructions);
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась FEM 5");
        }

        try
        {
            // The five result arrays are reset to empty before the call, so if it throws, the
            // marking and rebar stages below get empty arrays instead of the previous run's
            // results.
            SolutionNizX = new double[0][];
            SolutionNizY = new double[0][];
            SolutionVerhX = new double[0][];
            SolutionVerhY = new double[0][];
            SolutionExtra = new double[0][];


            (double[][] XzMatrix, double[][] mxMatrix, double[][] myMatrix, double[][] AsMatrix, double[][] CracksMatrix) result9
                = RunMomentToAsCompute(ZoneMatrixA, ZoneMatrixB, GetSelectedModulus(), lateralLoadX, barSpacingX, rostStart - armDiameter * 2.0f, rostStart,
                1000.0f, 2039400.0f, 1.7f, 0.8f, 5f, 1.0f, GetSelectedModulus(), 0.0003f, momentFactor, 0.9f, lateralLoadY);
            // The tuple is stored in renamed slots: XzMatrix goes to SolutionNizX, mxMatrix to
            // SolutionNizY, myMatrix to SolutionVerhX, AsMatrix to SolutionVerhY and CracksMatrix
            // to SolutionExtra. The labels and toggles below follow the stored names.
            SolutionNizX = result9.XzMatrix;
            SolutionNizY = result9.mxMatrix;
            SolutionVerhX = result9.myMatrix;
            SolutionVerhY = result9.AsMatrix;
            SolutionExtra = result9.CracksMatrix;
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталось эластора 3");
        }

        try
        {
            // The cage receives crackWidth and crackDepth repeated as four pairs. Its colour key
            // is crackWidth·1000 truncated by the int cast, not rounded.
            if (FoundationToggle.isOn)
            {
                Color color = GetBarColor((int)(crackWidth * 1000.0f));

                mainRebarObjects = RebarGenerator.CreateMeshOfFloatingRebarCage(
               crackWidth,
               crackDepth,
               crackWidth,
               crackDepth,
               crackWidth,
               crackDepth,
               crackWidth,
               crackDepth,
               AllConstructions, 0.015f, color, RebarMat);



                PilonBuilder.PutOnParentObject(mainRebarObjects, AllConstructions.transform.position, AllConstructions);
            }
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась Arc 3");
        }

        try
        {
            // All five arrays are drawn with the same scale 2.8 and the same step. A throwing call
            // skips the calls after it in this block.
            HandleMarkings(2.8f, SolutionNizX, "Xz", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(2.8f, SolutionNizY, "mx", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(2.8f, SolutionVerhX, "my", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(2.8f, SolutionVerhY, "Axniz", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(2.8f, SolutionExtra, "Axverh", step, rostStart, agameObject, AllConstructions);



        }

        catch
        {
            Debug.Log("Информация почему-то не верлась гараничные");
        }

        try
        {

            // Worked value: crackWidth 0.012 and crackDepth 0.2 give 3.14·0.000144/4 = 0.00011304,
            // and dividing by 0.2 gives 0.0005652. A crackDepth of zero gives infinity rather than
            // an exception, since this is float division.
            float armaturaImm = 3.14f * crackWidth * crackWidth / 4f / crackDepth;

            // Each enabled toggle bins one stored array: the two X arrays with true, the two Y
            // arrays with false, and a last argument of 4, 3, 2 or 1 per call. The calls share one
            // try block, so an exception in an earlier call skips the later ones.
            if (BottomXToggle.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionNizX),
            0.1f,
            armaturaImm,
            true,
            fieldOffset,
            1.5f,
            edgeOffset,
            4
           );
            }

            if (BottomYToggle.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionNizY),
            0.1f,
            armaturaImm,
            false,
            fieldOffset,
            1.5f,
            edgeOffset,
            3
            );
            }

            if (AsVerhX.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionVerhX),
            0.1f,
            armaturaImm,
            true,
            fieldOffset,
            1.5f,
            edgeOffset,
            2
           );
            }

            if (AsVerhY.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionVerhY),
            0.1f,
            armaturaImm,
            false,
            fieldOffset,
            1.5f,
            edgeOffset,
            1
            );
            }

        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась арматура 10");
        }

        try
        {
            // The two checks are complementary, so exactly one branch runs. With the toggle on,
            // the list returned by WallTrimmer is attached to the construction; otherwise
            // pilonsKept itself is.
            if (TrimToggle.isOn)
            {
                List<GameObject> result9 = WallTrimmer.CreteFrameCageOfRebar(pilonsKept, AllConstructions);
                PilonBuilder.PutOnParentObject(result9, AllConstructions.transform.position, AllConstructions);
            }

            if (!TrimToggle.isOn)
            {
                PilonBuilder.PutOnParentObject(pilonsKept, AllConstructions.transform.position, AllConstructions);
            }

        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась арматура 11");
        }
    }

    /// <summary>
    /// Resets the analysis state and removes generated scene objects. Both try blocks swallow every
    /// exception without logging, so a failure inside one stops the rest of that block. The counter
    /// text and button state at the end are set outside both blocks and always run.
    /// </summary>
    public void ClearSnartCity()
    {
        try
        {
            ListWallsPilons.Clear();
            pilonPositions.Clear();
            wallObjects.Clear();
            ParentObjects.Clear();
            ListAllPilons.Clear();
            ListAllWalls.Clear();
        }
        catch
        {
        }

        try
        {            

            // FindObjectsByType with only a sort mode returns active objects, so generated objects
            // under an inactive parent are not found by this scan.
            GameObject[] objectsArray = FindObjectsByType<GameObject>(FindObjectsSortMode.InstanceID);
            foreach (var js in objectsArray)
            {
                // The same length filter, 12 to 39 characters, applies to all three prefixes.
                // Objects with the first prefix are destroyed whole, while the other two keep the
                // object and lose only children 1 and 2.
                if (js.name.Length < 40 && js.name.Length > 11 && js.name.StartsWith("GameСварка", StringComparison.Ordinal))
                {
                    Destroy(js);
                }

                if (js.name.Length < 40 && js.name.Length > 11 && js.name.StartsWith("GameПоперСече", StringComparison.Ordinal))
                {
                    // Destroy takes effect at the end of the frame, so removing child 1 does not
                    // shift child 2 into index 1 before the next call. GetChild throws on a
                    // missing index, so each child gets its own try, and one missing child does
                    // not skip the other.
                    try
                    {
                        Destroy(js.transform.GetChild(1).gameObject);

                    }
                    catch
                    {
                    }
                    try
                    {
                        Destroy(js.transform.GetChild(2).gameObject);

                    }
                    catch
                    {
                    }
                }

                if (js.name.Length < 40 && js.name.Length > 11 && js.name.StartsWith("GameАрмирование", StringComparison.Ordinal))
                {
                    try
                    {
                        Destroy(js.transform.GetChild(1).gameObject);

                    }
                    catch
                    {
                    }
                    try
                    {
                        Destroy(js.transform.GetChild(2).gameObject);

                    }
                    catch
                    {
                    }
                }

            }

            // Children are destroyed while their parent is enumerated; the deferred Destroy keeps
            // the enumeration intact. A null container field throws and ends the block, so the
            // containers after it keep their children.
            foreach (Transform child1 in displasment.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in MomentXDiagram.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in MomentYDiagram.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in CsmDiagram.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in AxLowerDiagram.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in Axverh.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in Ayniz.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in Ayverh.transform)
            {
                Destroy(child1.gameObject);

            }

            foreach (Transform child1 in Cracks.transform)
            {
                Destroy(child1.gameObject);

            }
        }
        catch
        {
        }

        NumFEM.text = "0";
        ClearButton.interactable = false;

    }

    /// <summary>
    /// Compares the trimmed label of the selected ProfileDropdown option exactly; an unmatched
    /// label returns 0. Both analysis methods pass this result twice to RunMomentToAsCompute.
    /// </summary>
    private float GetSelectedModulus()
    {
        float calculatedValue = 0.0f;

        var selectedItemText = ProfileDropdown.options[ProfileDropdown.value].text.Trim();

        if (selectedItemText == "B20 (М250)")
            calculatedValue = 50000.0f;

        if (selectedItemText == "B25 (М350)")
            calculatedValue = 43500.0f;

        if (selectedItemText == "B30 (М400)")
            calculatedValue = 35000.0f;

        if (selectedItemText == "B35 (М450)")
            calculatedValue = 47000.0f;

        return calculatedValue;

    }

    /// <summary>
    /// Shows at most one result container for the chosen Diagramma index and hides the others. 0
    /// hides all; 1 to 5 show displasment, MomentXDiagram, MomentYDiagram, CsmDiagram and
    /// AxLowerDiagram; 6 shows Ayniz, 7 Axverh, 8 Ayverh and 16 Cracks. Any other index matches no
    /// branch and leaves every container as it was.
    /// </summary>
    public void ShowDiagramForSelection()
    {
      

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

        if (Diagramma.value == 16)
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
    /// Runs the CSMain kernel of momentToAsComputeShader over n elements, where n is the shared
    /// length of Xz and mx. Throws ArgumentException when either input is null or the lengths
    /// differ. Every float parameter is set on the shader by name before dispatch. The Xz input is
    /// bound as 'SigmaArray', while the names 'Xz', 'mx' and 'my' go to new output buffers. Four
    /// outputs return through ToJaggedArray and the crack data through BuildCrackMatrix.
    /// </summary>
    public (double[][] held, double[][] mx, double[][] my, double[][] CSM, double[][] Cracks)
    ComputeMomentsOnGpu(double[][] Xz, double[][] mx, float Ry, float L_sw, float Rsw, float Ct, float bw, float det_L, float Fw, float Nc0, float Mc, float SectBet,
        float GammaUdl, float b, float s, float w_jet, float asw_7, float L_curd)
    {
        if (Xz == null || mx == null || Xz.Length != mx.Length)
            throw new System.ArgumentException("Массивы должны быть одинаковой длины");

        int n = Xz.Length;

        // буферы ввода
        var holdBuf = CreateMomentBuffer(Xz);
        var mxBuf = CreateMomentBuffer(mx);

        // буферы вывода
        var XzAsOut = new ComputeBuffer(n, -70);
        var mxAsOut = new ComputeBuffer(n, sizeof(float) * 21);
        var myAsOut = new ComputeBuffer(n, -38);
        var CSMAsOut = new ComputeBuffer(n, -37);
        var CracksOut = new ComputeBuffer(n, 59);

        int kernel = momentToAsComputeShader.FindKernel("CSMain");
        momentToAsComputeShader.SetBuffer(kernel, "SigmaArray", holdBuf);
        momentToAsComputeShader.SetBuffer(kernel, "mxArray", mxBuf);
        momentToAsComputeShader.SetBuffer(kernel, "Xz", XzAsOut);
        momentToAsComputeShader.SetBuffer(kernel, "mx", mxAsOut);
        momentToAsComputeShader.SetBuffer(kernel, "my", myAsOut);
        momentToAsComputeShader.SetBuffer(kernel, "CSM", CSMAsOut);
        momentToAsComputeShader.SetBuffer(kernel, "Cracks", CracksOut);

        // параметры
        momentToAsComputeShader.SetFloat("Ry", Ry);
        momentToAsComputeShader.SetFloat("L_sw", L_sw);
        momentToAsComputeShader.SetFloat("Rsw", Rsw);
        momentToAsComputeShader.SetFloat("Ct", Ct);
        momentToAsComputeShader.SetFloat("bw", bw);
        momentToAsComputeShader.SetFloat("det_L", det_L);
        momentToAsComputeShader.SetFloat("Fw", Fw);
        momentToAsComputeShader.SetFloat("Nc0", Nc0);
        momentToAsComputeShader.SetFloat("Mc", Mc);
        momentToAsComputeShader.SetFloat("SectBet", SectBet);
        momentToAsComputeShader.SetFloat("GammaUdl", GammaUdl);
        momentToAsComputeShader.SetFloat("b", b);
        momentToAsComputeShader.SetFloat("s", s);
        momentToAsComputeShader.SetFloat("w_jet", w_jet);
        momentToAsComputeShader.SetFloat("asw_7", asw_7);
        momentToAsComputeShader.SetFloat("L_curd", L_curd);

        // запускаем
        momentToAsComputeShader.GetKernelThreadGroupSizes(kernel, out uint tx, out _, out _);
        // Groups round up: n = 1000 with a thread group size of 64 gives 16 groups, which is 1024
        // threads, 24 past the last element.
        int groups = Mathf.CeilToInt(n / (float)tx);
        momentToAsComputeShader.Dispatch(kernel, groups, 1, 1);

        // читаем обратно
        var held_o = new ResultData[n];
        var mx_o = new ResultData[n];
        var my_o = new ResultData[n];
        var CSM_o = new ResultData[n];
        var Cracks_o = new CrackData[n];

        // GetData reads back synchronously and waits for the dispatch to finish, which is why the
        // buffers can be released right after these reads.
        XzAsOut.GetData(held_o);
        mxAsOut.GetData(mx_o);
        myAsOut.GetData(my_o);
        CSMAsOut.GetData(CSM_o);
        CracksOut.GetData(Cracks_o);

        // очистка
        holdBuf.Release();
        mxBuf.Release();
        XzAsOut.Release();
        mxAsOut.Release();
        myAsOut.Release();
        CSMAsOut.Release();
        CracksOut.Release();

        // возвращаем jagged-результаты
        var heldResult = ToJaggedArray(held_o);
        var mxResult = ToJaggedArray(mx_o);
        var myResult = ToJaggedArray(my_o);
        var csmResult = ToJaggedArray(CSM_o);
        var cracksResult = BuildCrackMatrix(Cracks_o);
        return (heldResult, mxResult, myResult, csmResult, cracksResult);
    }
    /// <summary>
    /// Runs the same stages in the same order as RunFullAnalysis, with different geometry and scale
    /// constants; the differences are noted where they occur. A change to the shared stages has to
    /// be made in both methods.
    /// </summary>
    public void RunScaledAnalysis(List<GameObject> agameObject1)
    {

        pilonsKept = new List<GameObject>();
        mainRebarObjects = new List<GameObject>();

        finishLoadA = float.Parse(Nvremen.text.Trim());
        finishLoadB = float.Parse(Npost.text.Trim());
        concreteCover = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
        effectiveDepth = float.Parse(Kpost.options[Kpost.value].text.Trim());

        ListWallsPilons.Clear();
        pilonPositions.Clear();
        wallObjects.Clear();
        ParentObjects.Clear();

        GameObject AllConstructions = agameObject1[0].transform.parent.gameObject;
        GameObject agameObject = agameObject1[0];

        List<string> names = agameObject.name.Split(';').ToList();
        float rostStart = float.Parse(names[2].Trim()) / 1000.0f;
        // Here 0.05 is added to the width instead of subtracted: field 1 = 3000 gives 3.05.
        float rostWidth = float.Parse(names[1].Trim()) / 1000.0f + 0.05f;
        // multiplier 80 gives localStep 16, and all three steps are 16 / 5 = 3.2.
        var multiplier = 80;
        var localStep = 0.2f * multiplier;
        var stepX = localStep / 5f;
        var stepY = localStep / 5f;
        var step = localStep / 5f;



        PrepareVoronoiZones(agameObject, agameObject1, rostStart, rostWidth);
        NumFEMiter = pilonPositions.Count + NumFEMiter;


        double[][] Displasment = new double[pilonPositions.Count][];

        DescriptorCalculator gr = new DescriptorCalculator { DescriptorShader = computeShaderData, Points = pilonPositions, Groups = ListWallsPilons, Centers = ParsePolylinePoints(agameObject) };
        gr.ComputeDescriptors();
        Displasment = gr.Descriptors;
        try
        {

            var FemSolver = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = Displasment,
                Weights1 = WeightMatrix1,
                Weights2 = WeightMatrix2,
                Weights3 = WeightMatrix3,
                Weights4 = WeightMatrix4,
                Bias1 = bias1,
                Bias2 = bias2,
                Bias3 = bias3,
                Bias4 = bias4,
                PositiveScale = 1,
                NegativeScale = 1.0f,
                PositiveCeiling = 1000.0f,
                NegativeFloor = 0.0f,
            };
            FemSolver.Predict();
            double[][] displacements = FemSolver.Outputs;
            ShowFemResults(1.5f, displacements, "X", stepX, rostStart, agameObject, AllConstructions);



        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась FEM 3");
        }

        try
        {

            DateTime now1 = DateTime.UtcNow;

            var FemSolver1 = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = Displasment,
                Weights1 = WeightMatrixMx1,
                Weights2 = WeightMatrixMx2,
                Weights3 = WeightMatrixMx3,
                Weights4 = WeightMatrixMx4,
                Bias1 = bias1Mx,
                Bias2 = bias2Mx,
                Bias3 = bias3Mx,
                Bias4 = bias4Mx,
                PositiveScale = 1.5f,
                NegativeScale = 1.2,
                PositiveCeiling = 17.0f,
                NegativeFloor = -10.0f,

            };
            FemSolver1.Predict();


            DateTime now2 = DateTime.UtcNow;
            elapsedSeconds += (int)(now2 - now1).TotalMilliseconds;

            double[][] momentsX = FemSolver1.Outputs;
            ShowFemResults(0.8f, momentsX, "Mx", stepY, rostStart, agameObject, AllConstructions);

        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась FEM 4");
        }

        try
        {
            DateTime now3 = DateTime.UtcNow;
            var FemSolver2 = new GpuPredictor
            {
                Shader = FEMnetV2,
                Inputs = Displasment,
                Weights1 = WeightMatrixMy1,
                Weights2 = WeightMatrixMy2,
                Weights3 = WeightMatrixMy3,
                Weights4 = WeightMatrixMy4,
                Bias1 = bias1My,
                Bias2 = bias2My,
                Bias3 = bias3My,
                Bias4 = bias4My,
                PositiveScale = 1.5f,
                NegativeScale = 1.2,
                PositiveCeiling = 17.0f,
                NegativeFloor = -10.0f,
            };

            FemSolver2.Predict();


            DateTime now4 = DateTime.UtcNow;
            elapsedSeconds += (int)(now4 - now3).TotalMilliseconds;

            double[][] momentsY = FemSolver2.Outputs;
            ShowFemResults(0.8f, momentsY, "My", step, rostStart, agameObject, AllConstructions);
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась FEM 5");
        }

        try
        {
            // The call below differs from RunFullAnalysis only in its eighth argument, 3166
            // instead of 1000; 0.3 · 0.001 equals the 0.0003 used there.
            SolutionNizX = new double[0][];
            SolutionNizY = new double[0][];
            SolutionVerhX = new double[0][];
            SolutionVerhY = new double[0][];
            SolutionExtra = new double[0][];


            (double[][] XzMatrix, double[][] mxMatrix, double[][] myMatrix, double[][] AsMatrix, double[][] CracksMatrix) result9
                = RunMomentToAsCompute(ZoneMatrixA, ZoneMatrixB, GetSelectedModulus(), lateralLoadX, barSpacingX, rostStart - armDiameter * 2.0f, rostStart,
                3166.0f, 2039400.0f, 1.7f, 0.8f, 5f, 1.0f, GetSelectedModulus(), 0.3f * 0.001f, momentFactor, 0.9f, lateralLoadY);
            SolutionNizX = result9.XzMatrix;
            SolutionNizY = result9.mxMatrix;
            SolutionVerhX = result9.myMatrix;
            SolutionVerhY = result9.AsMatrix;
            SolutionExtra = result9.CracksMatrix;


        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталось эластора 3");
        }

        try
        {
            if (FoundationToggle.isOn)
            {
                Color color = GetBarColor((int)(crackWidth * 1000.0f));

                mainRebarObjects = RebarGenerator.CreateMeshOfFloatingRebarCage(
               crackWidth,
               crackDepth,
               crackWidth,
               crackDepth,
               crackWidth,
               crackDepth,
               crackWidth,
               crackDepth,
               AllConstructions, 0.015f, color, RebarMat);



                PilonBuilder.PutOnParentObject(mainRebarObjects, AllConstructions.transform.position, AllConstructions);
            }
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась Arc 3");
        }

        try
        {
            // Scales differ from RunFullAnalysis: 8 for the first three arrays and 2.5 for the
            // last two, instead of 2.8 for all.
            HandleMarkings(8.0f, SolutionNizX, "Xz", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(8.0f, SolutionNizY, "mx", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(8.0f, SolutionVerhX, "my", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(2.5f, SolutionVerhY, "Axniz", step, rostStart, agameObject, AllConstructions);
            HandleMarkings(2.5f, SolutionExtra, "Axverh", step, rostStart, agameObject, AllConstructions);



        }

        catch
        {
            Debug.Log("Информация почему-то не верлась гараничные");
        }

        try
        {

            // Same formula as in RunFullAnalysis with a more precise π. With crackWidth 0.012 and
            // crackDepth 0.2, the result is about 0.00056549 rather than 0.0005652.
            float armaturaImm = 3.1415926535f * (crackWidth * crackWidth) / 4.0f / crackDepth;

            if (BottomXToggle.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionNizX),
            0.1f,
            armaturaImm,
            true,
            fieldOffset,
            1.5f,
            edgeOffset,
            4

           );
            }

            if (BottomYToggle.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionNizY),
            0.1f,
            armaturaImm,
            false,
            fieldOffset,
            1.5f,
            edgeOffset,
            3
            );
            }

            if (AsVerhX.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionVerhX),
            0.1f,
            armaturaImm,
            true,
            fieldOffset,
            1.5f,
            edgeOffset,
            2

           );
            }

            if (AsVerhY.isOn)
            {
                BinZonesFromMoments(
            AllConstructions,
            confirmRebar(SolutionVerhY),
            0.1f,
            armaturaImm,
            false,
            fieldOffset,
            1.5f,
            edgeOffset,
            1
            );
            }
        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась арматура 10");
        }

        try
        {
            if (TrimToggle.isOn)
            {
                List<GameObject> result9 = WallTrimmer.CreteFrameCageOfRebar(pilonsKept, AllConstructions);
                PilonBuilder.PutOnParentObject(result9, AllConstructions.transform.position, AllConstructions);
            }

            if (!TrimToggle.isOn)
            {
                PilonBuilder.PutOnParentObject(pilonsKept, AllConstructions.transform.position, AllConstructions);
            }

        }
        catch
        {
            Debug.Log("Информация почему-то не досчиталась арматура 11");
        }
    }

}
