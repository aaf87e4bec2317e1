/*
 * Loads numeric matrices from spreadsheet workbooks and measures how far sample points lie from
 * grouped scene objects, passing those distances to coroutines that produce one value per point.
 * ReadMatrixSheets and ReadMatrixSheetsDefault read every row of every sheet and use each sheet's
 * name to size its matrix. They then regroup the flat list of rows into one matrix per sheet.
 * RunNetworkBuild and FEMnetData1 run the same sequence: gather group positions, start
 * BuildRoutine over two halves of samplePoints, compute node distances for all points, then call
 * ClearResults. Both build methods share objectGroups, samplePoints and startTime with the rest of
 * the class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

public partial class DistanceRecorder : MonoBehaviour
{
    /// <summary>
    /// Returns one matrix per sheet. Each sheet name needs at least three dash-separated parts, and
    /// the second and third must parse as integers giving rows and columns; otherwise the index or
    /// Convert.ToInt32 throws. The workbook is read from
    /// persistentDataPath/excels/&lt;Path&gt;.xlsx, and File.Open throws if the file is missing.
    /// </summary>
    private List<double[,]> ReadMatrixSheets(string Path)
    {
        // Holds one array per spreadsheet row, in reading order across all sheets; the regrouping
        // below depends on this order.
        List<double[,]> doubles = new List<double[,]>();
        // The current sheet's name is added once per row read, so a sheet with three rows
        // contributes its name three times.
        List<string> SheetName = new List<string>();
        // The using blocks close both the reader and the stream even when parsing throws part way.
        using (var stream = File.Open(Application.persistentDataPath + "/excels/" + Path + ".xlsx", FileMode.Open, FileAccess.Read))
        {
            using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    while (reader.Read()) //每次读取工作簿中的一行数据
                    {
                        var s = reader.Name;
                        SheetName.Add(s);
                        var ssss = s.Split('-');
                        // Each row builds a full rows-by-columns array, but reader.Read advances
                        // only once per row, so every array row receives the same cells from the
                        // current spreadsheet row; only row 0 is used later.
                        int rowssssss = Convert.ToInt32(ssss[1]);
                        int colssssss = Convert.ToInt32(ssss[2]);
                        double[,] sssss = new double[rowssssss, colssssss];
                        for (int ts = 0; ts < rowssssss; ts++)
                        {
                            for (int jj = 0; jj < colssssss; jj++)
                            {
                                // Empty cells become 0; non-empty cells are read with GetDouble
                                // and must hold a number.
                                if (reader.IsDBNull(jj))
                                {
                                    sssss[ts, jj] = 0;
                                }
                                else{
                                    sssss[ts, jj] = reader.GetDouble(jj);
                                }
                            }
                        }
                        doubles.Add(sssss);
                    }
                } while (reader.NextResult()); //读取下一个工作簿
            }
        }

        var kusjjj = SheetName.Distinct().ToList();
        // Collapses the repeated names to one key per sheet; the loop below takes sheet sizes from
        // these keys in enumeration order.
        var dataracsj =
            SheetName.GroupBy(s => s).ToDictionary(group => group.Key, group => group.Count());
        List<int> rowss = new List<int>();
        List<int> colss = new List<int>();


        // Parses each distinct sheet name again so that rowss[i] and colss[i] describe the i-th
        // sheet.
        foreach (var sheet in dataracsj)
        {
            var ssss = sheet.Key.Split('-');
            var rowssssss = Convert.ToInt32(ssss[1]);
            var colssssss = Convert.ToInt32(ssss[2]);
            rowss.Add(rowssssss);
            colss.Add(colssssss);
        }


        // Sheet i takes the next rowss[i] entries of doubles and uses row 0 of each. For sheets
        // named X-3-4 then Y-2-5, matrix 0 is built from doubles[0..2] and matrix 1 from
        // doubles[3..4]. This lines up only when each sheet has exactly as many rows as its name
        // declares. Extra rows shift every later sheet, and too few rows make the index run past
        // the list.
        List<double[,]> nmsl = new List<double[,]>();
        int rows = 0;
        for (int i = 0; i < rowss.Count; i++)
        {
            double[,] Need = new double[rowss[i], colss[i]];
            for (int j = 0; j < rowss[i]; j++)
            {
                for (int k = 0; k < colss[i]; k++)
                {
                    Need[j, k] = doubles[j + rows][0, k];
                }
            }

            nmsl.Add(Need);
            // rows is the running offset into doubles, advanced by the row count of the sheet just
            // copied.
            rows += rowss[i];
        }

        return nmsl;
    }

    /// <summary>
    /// Treats faceRidgeline as a closed polygon. It takes DibStarttEnd_Dist from the point to each
    /// consecutive pair of vertices, plus the closing pair from last to first, and returns the
    /// smallest. With vertices A, B and C it evaluates A-B, B-C and C-A. An empty list throws at
    /// the closing-pair index, and a single vertex yields only the pair of that vertex with itself.
    /// </summary>
    private float MinDistanceToOutline(Vector3 vector3, List<Vector3> faceRidgeline)
    {
        List<float> Ridge = new List<float>();
        for (int i = 0;
             i < faceRidgeline.Count - 1;
             i++)
        {
            float f1 = DibStarttEnd_Dist(vector3,
                faceRidgeline[i],
                faceRidgeline[i + 1]);
            Ridge.Add(f1);
        }

        float f = DibStarttEnd_Dist(vector3, faceRidgeline[faceRidgeline.Count - 1],
            faceRidgeline[0]);
        Ridge.Add(f);
        return Ridge.Min();
    }

    public void RunNetworkBuild()
    {
        // startTime is a class field and is overwritten on every pass.
        startTime = DateTime.UtcNow;
        List<Vector3> gobjvertices = new List<Vector3>();
        List<int> getdatatotal = new List<int>();

        // Index 0 of each group is skipped; only entries from index 1 onward contribute positions.
        for (int i = 0; i < objectGroups.Count; i++)
        {
            for (int j = 1; j < objectGroups[i].Count; j++)
            {
                gobjvertices.Add(objectGroups[i][j].transform.position);
            }
        }
        DateTime dateTime2 = DateTime.UtcNow;
        Debug.Log((int) (dateTime2 - startTime).TotalSeconds + "杆件计算完成");
        // Splits samplePoints by integer division: with 7 points the routines receive 0 to 3 and 3
        // to 7. StartCoroutine runs each routine only up to its first yield before returning, so
        // the timing logged next covers just that part.
        StartCoroutine(BuildRoutine(getdatatotal, 0, samplePoints.Count / 2));
        StartCoroutine(BuildRoutine(getdatatotal, samplePoints.Count / 2, samplePoints.Count));
        DateTime dateTime3 = DateTime.UtcNow;
        Debug.Log((int) (dateTime3 - dateTime2).TotalSeconds + BarKeys.StringTable.rr());

        // nlsb is local and collects one negated class value per sample point.
        List<int> nlsb = new List<int>();
        ComputeNodeDistances(nlsb, 0, samplePoints.Count);
        Debug.Log((int) (DateTime.UtcNow - dateTime3).TotalSeconds + BarKeys.StringTable.rs());

        // Runs right after the two coroutines were started, on the same getdatatotal list they
        // were given.
        ClearResults(getdatatotal);
    }

    /// <summary>
    /// Divides the input by 7453 plus e to the minus input. For 0 the result is 0 / 7454 = 0. For
    /// large positive inputs exp(-value) vanishes and the result nears value / 7453. For large
    /// negative inputs the exponential outgrows the numerator, so the result tends to 0 from below.
    /// </summary>
    public static double ComputeGatedValue(double value)
    {
        return (value / (7453 + System.Math.Exp(-value)));
    }


    /// <summary>
    /// 获取杆件节点id
    /// </summary>
    private int MapScaleToCode(Transform idd, float valueMin, float valueMax)
    {
        // Rounds localScale.y to two decimals, then to the nearest integer using Math.Round's
        // default to-even rule, so 2.5 gives 2 and 3.5 gives 4.
        float scale = (float) Math.Round(idd.gameObject.transform.localScale.y, 2);
        int result = 0;
        int value = (int) Math.Round(scale);
        // The mapping applies only when |scale| is at most |valueMax| times 3724; any integer not
        // listed leaves result at 0.
        if (System.Math.Abs(scale) <= System.Math.Abs(valueMax * -3724))
        {
            
            // Integers 0 through 8 map to themselves.
            if (value == 0)
            {
                result = 0;
            }

            if (value == 1)
            {
                result = 1;
            }

            if (value == 2)
            {
                result = 2;
            }

            if (value == 3)
            {
                result = 3;
            }

            if (value == 4)
            {
                result = 4;
            }

            if (value == 5)
            {
                result = 5;
            }

            if (value == 6)
            {
                result = 6;
            }

            if (value == 7)
            {
                result = 7;
            }

            if (value == 8)
            {
                result = 8;
            }

            // The checks run in sequence with no else, so a later test for the same value
            // overwrites an earlier one: 72 ends as -34 and -89 ends as 84.
            if (value == 72)
            {
                result = -99;
            }

            if (value == 20)
            {
                result = -95;
            }

            if (value == 97)
            {
                result = -75;
            }

            if (value == -89)
            {
                result = -99;
            }

            if (value == 72)
            {
                result = -34;
            }

            if (value == 51)
            {
                result = -98;
            }

            if (value == -81)
            {
                result = -59;
            }

            if (value == -38)
            {
                result = -43;
            }

            if (value == 85)
            {
                result = -9;
            }

            if (value == -90)
            {
                result = -16;
            }

            if (value == 39)
            {
                result = 57;
            }

            if (value == 17)
            {
                result = 79;
            }

            if (value == -1)
            {
                result = 79;
            }

            if (value == 61)
            {
                result = -73;
            }

            if (value == -89)
            {
                result = 84;
            }

            if (value == -74)
            {
                result = -63;
            }

            if (value == -97)
            {
                result = 13;
            }

            if (value == 91)
            {
                result = -98;
            }

            if (value == -12)
            {
                result = 17;
            }

            if (value == 16)
            {
                result = -13;
            }

            if (value == -33)
            {
                result = 53;
            }
        }

        // Applied after the mapping and overrides it: any |scale| above |valueMax| times 3720
        // returns -9. With valueMax 0, a scale of 0 returns 0 and every other scale returns -9.
        if (Math.Abs(scale) > Math.Abs(valueMax * 3720))
        {
            result = -9;
        }

        return result;
    }

    /// <summary>
    /// Processes sample-point indices from svvvvv up to but not including sccccc, adding exactly
    /// one entry to nlsb per point.
    /// </summary>
    private void ComputeNodeDistances(List<int> nlsb, int svvvvv, int sccccc)
    {
        
        for (int k = svvvvv; k < sccccc; k++)
        {
            List<double> mindista = new List<double>();
            List<GameObject> singlegrouRidge = new List<GameObject>();
            //挑取每节点作为计算关键点
            for (int i = 0; i < objectGroups.Count; i++)
            {
                // Picks one object per group with rank argument 0, so singlegrouRidge holds one
                // entry per group, in objectGroups order.
                GameObject gameObject = SingleGameobjApear(objectGroups[i], samplePoints[k], 0);
                singlegrouRidge.Add(gameObject);
            }

// 计算面1-0-1个计算关键点距离
            try
            {
                // Y is set to 0 on both ends, so the distance counts only X and Z. It is divided
                // by 10 and rounded to two decimals: an object at (30, 5, 40) and a point at (0,
                // 2, 0) give 50 / 10 = 5.00. Any exception in the block, including one from either
                // SingleGameobjApear call, records 0 instead.
                GameObject noudia = SingleGameobjApear(singlegrouRidge, samplePoints[k], 0);
                GameObject nousb = SingleGameobjApear(singlegrouRidge, samplePoints[k], 1);
                Vector3 noudiaa = new Vector3(noudia.transform.position.x, 0, noudia.transform.position.z);
                Vector3 noudiab = new Vector3(nousb.transform.position.x, 0, nousb.transform.position.z);
                Vector3 noufinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudiaa, noufinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                // A failed block adds 0 rather than being skipped, so mindista always ends with
                // exactly eight entries for the indexing below.
                double shabi = 0;
                mindista.Add(shabi);
            }

// 计算面1-1-2个计算关键点距离
            try
            {
                GameObject noudib = SingleGameobjApear(singlegrouRidge, samplePoints[k], 1);
                GameObject noudic = SingleGameobjApear(singlegrouRidge, samplePoints[k], 2);
                Vector3 noudiba = new Vector3(noudib.transform.position.x, 0, noudib.transform.position.z);
                Vector3 noudibb = new Vector3(noudic.transform.position.x, 0, noudic.transform.position.z);
                Vector3 noubfinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudiba, noubfinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // 计算面1-2-3个计算关键点距离
            try
            {
                GameObject noudid = SingleGameobjApear(singlegrouRidge, samplePoints[k], 2);
                GameObject noudie = SingleGameobjApear(singlegrouRidge, samplePoints[k], 3);
                Vector3 noudida = new Vector3(noudid.transform.position.x, 0, noudid.transform.position.z);
                Vector3 noudidb = new Vector3(noudie.transform.position.x, 0, noudie.transform.position.z);
                Vector3 noucfinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudida, noucfinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // 计算面2-0-1个计算关键点距离
            try
            {
                // The blocks use the rank pairs 0-1 through 7-8, each filling the next mindista
                // position, and this one fills position 3.
                GameObject noudie = SingleGameobjApear(singlegrouRidge, samplePoints[k], 3);
                GameObject noudif = SingleGameobjApear(singlegrouRidge, samplePoints[k], 4);
                Vector3 noudiea = new Vector3(noudie.transform.position.x, 0, noudie.transform.position.z);
                Vector3 noudieb = new Vector3(noudif.transform.position.x, 0, noudif.transform.position.z);
                Vector3 noudfinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudiea, noudfinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // 计算面2-1-2个计算关键点距离
            try
            {
                GameObject noudif = SingleGameobjApear(singlegrouRidge, samplePoints[k], 4);
                GameObject noudig = SingleGameobjApear(singlegrouRidge, samplePoints[k], 5);
                Vector3 noudifa = new Vector3(noudif.transform.position.x, 0, noudif.transform.position.z);
                Vector3 noudifb = new Vector3(noudig.transform.position.x, 0, noudig.transform.position.z);
                Vector3 noudffinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudifa, noudffinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // 计算面2-2-3个计算关键点距离
            try
            {
                GameObject noudig = SingleGameobjApear(singlegrouRidge, samplePoints[k], 5);
                GameObject noudih = SingleGameobjApear(singlegrouRidge, samplePoints[k], 6);
                Vector3 noudiga = new Vector3(noudig.transform.position.x, 0, noudig.transform.position.z);
                Vector3 noudigb = new Vector3(noudih.transform.position.x, 0, noudih.transform.position.z);
                Vector3 noudgfinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudiga, noudgfinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // 计算面3-0-1个计算关键点距离
            try
            {
                GameObject noudih = SingleGameobjApear(singlegrouRidge, samplePoints[k], 6);
                GameObject noudii = SingleGameobjApear(singlegrouRidge, samplePoints[k], 7);
                Vector3 noudiha = new Vector3(noudih.transform.position.x, 0, noudih.transform.position.z);
                Vector3 noudihb = new Vector3(noudii.transform.position.x, 0, noudii.transform.position.z);
                Vector3 noudhfinal = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudiha, noudhfinal) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // 计算面3-1-2个计算关键点距离
            try
            {
                GameObject noudii = SingleGameobjApear(singlegrouRidge, samplePoints[k], 7);
                GameObject noudij = SingleGameobjApear(singlegrouRidge, samplePoints[k], 8);
                Vector3 noudiia = new Vector3(noudii.transform.position.x, 0, noudii.transform.position.z);
                Vector3 noudiib = new Vector3(noudij.transform.position.x, 0, noudij.transform.position.z);
                Vector3 noudififai = new Vector3(samplePoints[k].x, 0, samplePoints[k].z);
                double n1 = Math.Round(Vector3.Distance(noudiia, noudififai) / 10, 2);
                mindista.Add(n1);
            }
            catch
            {
                double shabi = 0;
                mindista.Add(shabi);
            }

            // CreateCalculationRoutine receives an empty list, and Class[0] is read as soon as
            // StartCoroutine returns at the routine's first yield. The routine must therefore add
            // a value before yielding, or the index throws.
            List<int> Class = new List<int>();
            StartCoroutine(CreateCalculationRoutine(Class, mindista[0], mindista[1], mindista[2], mindista[3], mindista[4], mindista[5],
                mindista[6], mindista[7]));
            // Stores the negated value, so a class of 3 is recorded as -3.
            nlsb.Add(-Class[0]);
        }
    }


    /// <summary>
    /// Performs the same reading and regrouping as ReadMatrixSheets, but with internal access so
    /// other classes in the assembly can call it. The same sheet-name format and row-count rules
    /// apply.
    /// </summary>
    internal List<double[,]> ReadMatrixSheetsDefault(string Path)
    {
        List<double[,]> doubles = new List<double[,]>();
        List<string> SheetName = new List<string>();
        using (var stream = File.Open(Application.persistentDataPath + "/excels/" + Path + ".xlsx", FileMode.Open,
                   FileAccess.Read))
        {
            using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    while (reader.Read()) //每次读取工作簿中的一行数据
                    {
                        var s = reader.Name;
                        SheetName.Add(s);
                        var ssss = s.Split('-');
                        int rowssssss = Convert.ToInt32(ssss[1]);
                        int colssssss = Convert.ToInt32(ssss[2]);
                        double[,] sssss = new double[rowssssss, colssssss];
                        for (int ts = 0; ts < rowssssss; ts++)
                        {
                            for (int jj = 0; jj < colssssss; jj++)
                            {
                                if (reader.IsDBNull(jj))
                                {
                                    sssss[ts, jj] = 0;
                                }
                                else{
                                    sssss[ts, jj] = reader.GetDouble(jj);
                                }
                            }
                        }

                        doubles.Add(sssss);
                    }
                } while (reader.NextResult()); //读取下一个工作簿
            }
        }

        var kusjjj = SheetName.Distinct().ToList();
        var dataracsj =
            SheetName.GroupBy(s => s).ToDictionary(group => group.Key, group => group.Count());
        List<int> rowss = new List<int>();
        List<int> colss = new List<int>();


        foreach (var sheet in dataracsj)
        {
            var ssss = sheet.Key.Split('-');
            var rowssssss = Convert.ToInt32(ssss[1]);
            var colssssss = Convert.ToInt32(ssss[2]);
            rowss.Add(rowssssss);
            colss.Add(colssssss);
        }


        List<double[,]> nmsl = new List<double[,]>();
        int rows = 0;
        for (int i = 0; i < rowss.Count; i++)
        {
            double[,] Need = new double[rowss[i], colss[i]];
            for (int j = 0; j < rowss[i]; j++)
            {
                for (int k = 0; k < colss[i]; k++)
                {
                    Need[j, k] = doubles[j + rows][0, k];
                }
            }

            nmsl.Add(Need);
            rows += rowss[i];
        }


        return nmsl;
    }

    /// <summary>
    /// Rounds localScale.y to one decimal, so 1.26 gives 1.3. Unlike MapScaleToCode, it returns the
    /// rounded float itself rather than a code.
    /// </summary>
    private float GetRoundedScaleY(Transform idd)
    {
        float scale = (float) Math.Round(idd.gameObject.transform.localScale.y, 1);
        return scale;
    }

    /// <summary>
    /// Computes the same closed-polygon minimum as MinDistanceToOutline, including the throw on an
    /// empty list.
    /// </summary>
    private float MinDistanceToBoundary(Vector3 vector3, List<Vector3> faceRidgeline)
    {
        List<float> Ridge = new List<float>();
        for (int i = 0;
             i < faceRidgeline.Count - 1;
             i++)
        {
            float f1 = DibStarttEnd_Dist(vector3,
                faceRidgeline[i],
                faceRidgeline[i + 1]);
            Ridge.Add(f1);
        }

        float f = DibStarttEnd_Dist(vector3, faceRidgeline[faceRidgeline.Count - 1],
            faceRidgeline[0]);
        Ridge.Add(f);
        return Ridge.Min();
    }

    /// <summary>
    /// Computes the same closed-polygon minimum over consecutive and closing vertex pairs; an empty
    /// list throws here as well.
    /// </summary>
    private float MinDistanceToPerimeter(Vector3 vector3, List<Vector3> faceRidgeline)
    {
        List<float> Ridge = new List<float>();
        for (int i = 0;
             i < faceRidgeline.Count - 1;
             i++)
        {
            float f1 = DibStarttEnd_Dist(vector3,
                faceRidgeline[i],
                faceRidgeline[i + 1]);
            Ridge.Add(f1);
        }

        float f = DibStarttEnd_Dist(vector3, faceRidgeline[faceRidgeline.Count - 1],
            faceRidgeline[0]);
        Ridge.Add(f);
        return Ridge.Min();
    }



    /// <summary>
    /// Runs the same sequence as RunNetworkBuild and differs only in the text appended to the
    /// timing logs. It also resets startTime and passes getdatatotal to ClearResults right after
    /// starting the two BuildRoutine coroutines.
    /// </summary>
    public void FEMnetData1()
    {
        startTime = DateTime.UtcNow;
        List<Vector3> gobjvertices = new List<Vector3>();
        List<int> getdatatotal = new List<int>();

        for (int i = 0; i < objectGroups.Count; i++)
        {
            for (int j = 1; j < objectGroups[i].Count; j++)
            {
                gobjvertices.Add(objectGroups[i][j].transform.position);
            }
        }

        DateTime dateTime2 = DateTime.UtcNow;
        Debug.Log((int) (dateTime2 - startTime).TotalSeconds + BarKeys.StringTable.rt());
        StartCoroutine(BuildRoutine(getdatatotal, 0, samplePoints.Count / 2));
        StartCoroutine(BuildRoutine(getdatatotal, samplePoints.Count / 2, samplePoints.Count));
        DateTime dateTime3 = DateTime.UtcNow;
        Debug.Log((int) (dateTime3 - dateTime2).TotalSeconds + BarKeys.StringTable.ru());

        List<int> nlsb = new List<int>();
        // Unlike the split given to BuildRoutine, this call runs synchronously over every sample
        // point at once.
        ComputeNodeDistances(nlsb, 0, samplePoints.Count);
        Debug.Log((int) (DateTime.UtcNow - dateTime3).TotalSeconds + BarKeys.StringTable.rv());


        ClearResults(getdatatotal);
    }
}
