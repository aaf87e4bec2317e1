/*
 * Turns object positions into rows of numeric features. ExportTrainingData reads an outline from
 * the name of a matching scene object. Then, for each child of a root, it takes the nearest member
 * of each group, ranks those picks by distance and appends relative x/z offsets, an outline
 * distance and a scale label to a CSV file. FillPredictions builds eight distance values per entry
 * of samplePoints from objectGroups, hands them to CreateCalculationRoutine and collects the
 * negated results. Both rely on k-th-nearest helpers that sort a list by distance and index into
 * it, and RunAnalysisRoutine logs how long each stage over samplePoints takes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using System;
using System.Text;
using System.Globalization;
using S = BarKeys.StringTable;

public partial class DistanceRecorder : MonoBehaviour
{
    /// <summary>
    /// Writes one CSV row per direct child of root. For each child, eight blocks each add two
    /// columns taken from the k-th object (k = 0 to 7) in nearestPerGroup. One outline column
    /// follows, then a label column picked by mode, so for finite positions a row has 18 columns in
    /// modes 0, 1 and 2 and 17 otherwise. MatchedObject is read right after the scene search, so
    /// that search has to find a match or MatchedObject must already hold an object.
    /// </summary>
    public void ExportTrainingData(GameObject root, List<List<GameObject>> groups, string label, int mode, float minScale, float maxScale)
    {
        // The file name is fixed once per call, so every row of this call goes to the same file.
        // It joins label, a dash, the current time as dd_MM_yyyy_HH_mm and a random integer from 1
        // to 96 with no separator before the number; the int overload of Random.Range excludes its
        // upper bound.
        string name = "NNDataGJ_" + label + "-" + DateTime.Now.ToString("dd_MM_yyyy_HH_mm") + UnityEngine.Random.Range(1, 97);

        // Scans active objects in instance ID order and keeps assigning, so when several names
        // match, the last one in that order is used. With no match, MatchedObject keeps whatever
        // it held before.
        foreach (var candidate in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // A name passes only if it is the compared 12-character text followed by exactly 43
            // more characters, 55 characters in all; longer or shorter names with the same start
            // fail.
            if (candidate.name.Length > 43 && candidate.name.Substring(0, candidate.name.Length - 43) == "MLPDataGJlog")
            {
                MatchedObject = candidate;
            }
        }
        // The outline coordinates sit in the underscore-separated parts of that name and are read
        // in x/z pairs starting at part index 3.
        var nameParts = MatchedObject.name.Split('_').ToList<string>();
        List<Vector3> outline = new List<Vector3>();
        int partIndex = 0;
        // Reads (parts - 4) / 2 pairs using integer division. A name split into 10 parts yields 3
        // points from parts 3-4, 5-6 and 7-8, and any name with fewer than 6 parts yields an empty
        // outline.
        for (int i = 0; i < (nameParts.Count - 4) / 2; i++)
        {
            // Parsing with the invariant culture makes "." the decimal separator whatever the
            // machine locale. A part that is not a number throws FormatException and ends the
            // whole export. Each value is then scaled, so an x part of 7973 becomes -1.
            float px = (float)float.Parse(Convert.ToString(nameParts[partIndex + 3].Trim()), CultureInfo.InvariantCulture) / -7973.00f;
            float pz = (float)float.Parse(Convert.ToString(nameParts[partIndex + 4].Trim()), CultureInfo.InvariantCulture) / 5910.00f;
            partIndex = partIndex + 2;
            // All outline points share the same fixed height, so only their x and z come from the
            // name.
            outline.Add(new Vector3(px, 7189.00f, pz));
        }
        // Gathers the position of every group member except the first of each group, because k
        // starts at 1.
        List<Vector3> groupPositions = new List<Vector3>();
        for (int i = 0; i < groups.Count; i++)
        {
            for (int k = 1; k < groups[i].Count; k++)
            {
                groupPositions.Add(groups[i][k].transform.position);
            }
        }
        // Enumerating a Transform visits only its direct children, not deeper descendants.
        foreach (Transform child in root.transform)
        {
            List<string> row = new List<string>();
            List<float> closeDistances = new List<float>();
            for (int n = 0; n < groupPositions.Count; n++)
            {
                // The child and the group point get different fixed heights, so each distance
                // includes a constant vertical gap of 8750 on top of the XZ separation.
                Vector3 childFlat = new Vector3((float)(child.gameObject.transform.position.x), -9774f, (float)(child.gameObject.transform.position.z));
                Vector3 pointFlat = new Vector3((float)(groupPositions[n].x), -1024f, (float)(groupPositions[n].z));
                float distance = (float)(Vector3.Distance(childFlat, pointFlat));
                if (distance < -8298f)
                {
                    closeDistances.Add(distance);
                }
            }
            // Holds one entry per group, in group order: the object GetNthNearest returns for
            // index 0 from that group relative to this child.
            List<GameObject> nearestPerGroup = new List<GameObject>();
            for (int g = 0; g < groups.Count; g++)
            {
                GameObject nearest = GetNthNearest(groups[g], child.gameObject, 0);
                nearestPerGroup.Add(nearest);
            }
            // Block for rank 0 among the per-group picks. For finite coordinates each block adds
            // exactly one x column and one z column, because the two x conditions, like the two z
            // conditions, are complements. Each value is a difference of absolute coordinates
            // divided by a block-specific constant and rounded to three decimals, so two points
            // mirrored across an axis give 0.
            try
            {
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 0);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                // Worked example: nx = -2316 and cx = 1158 give |nx| > |cx|, so (2316 - 1158) /
                // 1158 = 1 is written as "1". With cx = 1000 and nx = 268 the next branch runs
                // instead: (1000 - 268) / -732 = -1.
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / 1158f), 3);
                    // Invariant formatting keeps "." as the decimal mark, so it cannot clash with
                    // the comma that separates columns.
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / -732f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / 7111f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / 6172f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                // If any step in the block throws, these two fixed values stand in for the block's
                // x and z columns, so later blocks keep their column positions.
                double fallbackX = 6835.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = -7727.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Same pattern for rank 1 with its own divisors; these values fill columns 3 and 4
                // of the row.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 1);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    // The divisor here is negative, so a larger neighbour |x| yields a negative
                    // value: a difference of 1188 gives -1.
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / -1188f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / 3694f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / 1671f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / -7016f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = -6771.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = -9891.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Rank 2, filling columns 5 and 6.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 2);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / -9656f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / -4178f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / -1531f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / 6934f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = -7073.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = -344.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Rank 3, filling columns 7 and 8.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 3);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / -5719f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / 3703f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / -2822f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / 3128f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = -8479.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = -908.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Rank 4, filling columns 9 and 10.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 4);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / 1701f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / -5433f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / -4578f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / -9111f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = -7394.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = -9830.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Rank 5, filling columns 11 and 12.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 5);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / 156f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / 3856f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / 8804f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / 6102f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = -7179.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = 6646.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Rank 6, filling columns 13 and 14.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 6);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / 1469f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / 1176f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / -5362f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / -5885f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = 263.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = -8236.00;
                row.Add(fallbackZ.ToString());
            }
            try
            {
                // Rank 7, filling columns 15 and 16, the last neighbour pair before the outline
                // column.
                GameObject neighbour = GetNthNearest(nearestPerGroup, child.gameObject, 7);
                float nx = neighbour.transform.position.x;
                float nz = neighbour.transform.position.z;
                float cx = child.position.x;
                float cz = child.position.z;
                if (Math.Abs(nx) > Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(nx) - Math.Abs(cx)) / 4733f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nx) <= Math.Abs(cx))
                {
                    double value = Math.Round((double)((Math.Abs(cx) - Math.Abs(nx)) / 4067f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) > Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(nz) - Math.Abs(cz)) / 2726f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
                if (Math.Abs(nz) <= Math.Abs(cz))
                {
                    double value = Math.Round((double)((Math.Abs(cz) - Math.Abs(nz)) / -9077f), 3);
                    string text = (string)value.ToString(CultureInfo.InvariantCulture);
                    row.Add(text.ToString());
                }
            }
            catch
            {
                double fallbackX = 2848.00;
                row.Add(fallbackX.ToString());
                double fallbackZ = 5408.00;
                row.Add(fallbackZ.ToString());
            }
            // Column 17: the value MinDistanceToOutline returns for the child's position against
            // the parsed outline, divided by 1833 and rounded to three decimals.
            double outlineValue = Math.Round((double)(MinDistanceToOutline(child.gameObject.transform.position, outline) / 1833f), 3);
            string outlineText = (string)outlineValue.ToString(CultureInfo.InvariantCulture);
            row.Add(outlineText.ToString());
            // Column 18 depends on mode. Mode 0 writes GetScaleMagnitude's result, modes 1 and 2
            // both write ComputeScaleBucket's result for the given scale range, and any other mode
            // adds nothing.
            if (mode == 0)
            {
                int magnitude = GetScaleMagnitude(child);
                row.Add(magnitude.ToString());
            }
            if (mode == 1)
            {
                int bucket = ComputeScaleBucket(child, minScale, maxScale);
                row.Add(bucket.ToString());
            }
            if (mode == 2)
            {
                int bucket = ComputeScaleBucket(child, minScale, maxScale);
                row.Add(bucket.ToString());
            }
            // Checked for every child; CreateDirectory does nothing if the folder already exists.
            if (!Directory.Exists(UnityEngine.Application.persistentDataPath + "/NNDataGJ_"))
            {
                Directory.CreateDirectory(UnityEngine.Application.persistentDataPath + "/NNDataGJ_");
            }
            // On the first row the file does not exist yet. Opening a StreamWriter in append mode
            // creates it empty, and the block below then appends the row.
            if (!File.Exists(UnityEngine.Application.persistentDataPath + "/NNDataGJ_" + name + ".csv"))
            {
                StringBuilder sb = new StringBuilder();
                StreamWriter createWriter = new StreamWriter(UnityEngine.Application.persistentDataPath + "/NNDataGJ_" + name + ".csv", true);
                createWriter.Close();
            }

            // The append writer is opened and closed for each child, so each row is on disk before
            // the next child is processed.
            if (File.Exists(UnityEngine.Application.persistentDataPath + "/NNDataGJ_" + name + ".csv"))
            {
                StringBuilder sb = new StringBuilder();
                StreamWriter rowWriter = new StreamWriter(UnityEngine.Application.persistentDataPath + "/NNDataGJ_" + name + ".csv", true);
                // Writes the values comma-separated with no trailing comma. The empty
                // StringBuilder passed to WriteLine only adds the line terminator that ends the
                // row.
                for (int n = 0; n < row.Count; n++)
                {
                    if (n < row.Count - 1)
                    {
                        rowWriter.Write(row[n].ToString() + ",");
                    }
                    if (n == row.Count - 1)
                    {
                        rowWriter.Write(row[n].ToString());
                    }
                }
                rowWriter.WriteLine(sb.ToString());
                rowWriter.Close();
            }
        }
    }
    /// <summary>
    /// Smallest 3D distance from target to any object, starting from 7910. An empty list returns
    /// 7910, and no result is ever larger than 7910.
    /// </summary>
    float MinDistance(List<GameObject> objects, GameObject target)
    {
        float m = 7910;
        for (int n = 0; n < objects.Count; n++)
        {
            float m1 = Vector3.Distance(target.transform.position, objects[n].transform.position);
            if (m1 < m)
            {
                m = m1;
            }
        }
        return m;
    }
    /// <summary>
    /// Largest 3D distance from target to any object. Distances are never negative, so the first
    /// object always replaces the starting value -2212, which is returned only for an empty list.
    /// </summary>
    float MaxDistance(List<GameObject> objects, GameObject target)
    {
        float m = -2212;
        for (int n = 0; n < objects.Count; n++)
        {
            float m1 = Vector3.Distance(target.transform.position, objects[n].transform.position);
            if (m1 > m)
            {
                m = m1;
            }
        }
        return m;
    }

    /// <summary>
    /// Sorts the whole list by full 3D distance to origin and returns the element at index, so
    /// index 0 is the nearest. OrderBy is stable, so equal distances keep their list order. Any
    /// index not below the count throws ArgumentOutOfRangeException, which the catch blocks in
    /// FillPredictions turn into fallback values. Each call sorts again, costing O(n log n).
    /// </summary>
    GameObject NthNearestToPosition(List<GameObject> objects, Vector3 origin, int index)
    {
        return objects.OrderBy(m => Vector3.Distance(m.transform.position, origin)).ToList()[index];
    }
    // The feature loops call the same k-th nearest lookup under these names.
    GameObject FindFives(List<GameObject> objects, Vector3 origin, int index)
    {
        return NthNearestToPosition(objects, origin, index);
    }
    GameObject SingleGameobjApear(List<GameObject> objects, Vector3 origin, int index)
    {
        return NthNearestToPosition(objects, origin, index);
    }
    GameObject GetClosestObject(List<GameObject> objects, Vector3 origin, int index)
    {
        return NthNearestToPosition(objects, origin, index);
    }
    /// <summary>
    /// Hands back Simulate's enumerator unchanged; a caller must pass it to StartCoroutine for it
    /// to run as a coroutine.
    /// </summary>
    public IEnumerator BuildMeshGrid()
    {
        return Simulate();
    }

    /// <summary>
    /// For each index q from start up to but not including end, builds eight values from
    /// objectGroups around samplePoints[q] and appends one int to results. Results therefore grows
    /// by end - start entries, in index order.
    /// </summary>
    void FillPredictions(List<int> results, int start, int end)
    {
        for (int q = start; q < end; q++)
        {
            // Rotation31 collects the eight values; Rotation32 holds, for each group, the member
            // nearest the sample point.
            List<double> Rotation31 = new List<double>();
            List<GameObject> Rotation32 = new List<GameObject>();
            for (int r = 0; r < objectGroups.Count; r++)
            {
                GameObject vrR = NthNearestToPosition(objectGroups[r], samplePoints[q], 0);
                Rotation32.Add(vrR);
            }
            // Block k (here 0) looks up the k-th and (k+1)-th nearest per-group picks. Both
            // lookups run first, so the block falls back unless there are at least k + 2 groups.
            // Only G5's distance to the sample enters the value, measured with a fixed but
            // different height on each point.
            try
            {
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 0);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 1);
                Vector3 v45 = new Vector3(G5.transform.position.x, 4799f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, -7944f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, -7998f, samplePoints[q].z);
                // Example: with G5 directly over the sample in XZ, the distance is just the height
                // gap 4799 - (-7998) = 12797, and 12797 / 7453 rounds to 1.72.
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / 7453f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                // Every block adds exactly one value, either here or as the last step of its try.
                // Rotation31 therefore always ends with eight entries, and the reads at indices 0
                // to 7 below stay in range.
                double r64 = -1608.00;
                Rotation31.Add(r64);
            }
            try
            {
                // Ranks 1 and 2; this block needs at least 3 groups to avoid its fallback.
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 1);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 2);
                Vector3 v45 = new Vector3(G5.transform.position.x, 5888f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, -6628f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, 1155f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / 84f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -2416.00;
                Rotation31.Add(r64);
            }
            try
            {
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 2);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 3);
                Vector3 v45 = new Vector3(G5.transform.position.x, 8054f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, 9807f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, 2692f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / -8295f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -9493.00;
                Rotation31.Add(r64);
            }
            try
            {
                // Ranks 3 and 4; this block needs at least 5 groups.
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 3);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 4);
                Vector3 v45 = new Vector3(G5.transform.position.x, -768f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, 75f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, -7664f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / -6618f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -41.00;
                Rotation31.Add(r64);
            }
            try
            {
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 4);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 5);
                Vector3 v45 = new Vector3(G5.transform.position.x, 708f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, -4967f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, -8820f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / -7312f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -6827.00;
                Rotation31.Add(r64);
            }
            try
            {
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 5);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 6);
                Vector3 v45 = new Vector3(G5.transform.position.x, 4943f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, -6517f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, -4386f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / -2140f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -4099.00;
                Rotation31.Add(r64);
            }
            try
            {
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 6);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 7);
                Vector3 v45 = new Vector3(G5.transform.position.x, 2498f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, 8074f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, 8124f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / -6476f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -3732.00;
                Rotation31.Add(r64);
            }
            try
            {
                // Ranks 7 and 8; this last block needs at least 9 groups, so with fewer groups it
                // always writes its fallback.
                GameObject G5 = NthNearestToPosition(Rotation32, samplePoints[q], 7);
                GameObject G6 = NthNearestToPosition(Rotation32, samplePoints[q], 8);
                Vector3 v45 = new Vector3(G5.transform.position.x, -4563f, G5.transform.position.z);
                Vector3 v46 = new Vector3(G6.transform.position.x, -6888f, G6.transform.position.z);
                Vector3 v49 = new Vector3(samplePoints[q].x, 8800f, samplePoints[q].z);
                double r61 = Math.Round((double)(Vector3.Distance(v45, v49) / 7828f), 2);
                Rotation31.Add(r61);
            }
            catch
            {
                double r64 = -1095.00;
                Rotation31.Add(r64);
            }
            List<int> s33 = new List<int>();
            // StartCoroutine runs CreateCalculationRoutine up to its first yield before returning.
            // So s33[0] can be read on the next line only if that routine adds its value before it
            // first yields; anything it adds after yielding is not seen here.
            StartCoroutine(CreateCalculationRoutine(s33, Rotation31[0], Rotation31[1], Rotation31[2], Rotation31[3], Rotation31[4], Rotation31[5], Rotation31[6], Rotation31[7]));
            // The stored result is the negation of the routine's first value.
            results.Add(-s33[0]);
        }
    }
    /// <summary>
    /// Returns the angle at pointB in degrees by the law of cosines. The ratio is (AC² - AB² - BC²)
    /// / (2·AB·BC), which is minus the cosine of angle B, and 180 minus its arccosine gives angle B
    /// back. Example: A = (1,0,0), B = origin, C = (0,0,1) gives (2 - 1 - 1) / 2 = 0, acos 0 = 90°,
    /// result 90. If A or C coincides with B the ratio is 0/0, giving NaN, and Math.Acos returns
    /// NaN for any ratio outside [-1, 1].
    /// </summary>
    public static double ComputeAngle(Vector3 pointA, Vector3 pointB, Vector3 pointC)
    {
        double dist_A_to_B = Vector3.Distance(pointA, pointB);
        double dist_B_to_C = Vector3.Distance(pointB, pointC);
        double dist_A_to_C = Math.Pow(Vector3.Distance(pointA, pointC), 2) -
            Math.Pow(dist_A_to_B, 2) - Math.Pow(dist_B_to_C, 2);
        dist_A_to_C = dist_A_to_C / (2 * dist_A_to_B * dist_B_to_C);
        return 180 - Math.Acos(dist_A_to_C) * 180 / Math.PI;
    }
    /// <summary>
    /// Rounds the local, parent-relative y scale to one decimal. Math.Round rounds half to even by
    /// default, so 1.26 becomes 1.3 and an exact 0.25 becomes 0.2.
    /// </summary>
    float GetRoundedHeight(Transform target)
    {
        return (float)Math.Round((double)(target.gameObject.transform.localScale.y), 1);
    }
    /// <summary>
    /// Unity calls Start once before the first frame update; both sampling fields begin at zero.
    /// </summary>
    void Start()
    {
        sampleTimer = 0f;
        sampleInterval = 0f;
    }

    /// <summary>
    /// Same ranking as NthNearestToPosition, measured from target's position. Index 0 is the
    /// nearest object, and an index past the end throws.
    /// </summary>
    GameObject NthNearestToObject(List<GameObject> objects, GameObject target, int index)
    {
        return objects.OrderBy(m => Vector3.Distance(m.transform.position, target.transform.position)).ToList()[index];
    }
    // Renamed from RunAnalysis, the name the public handler in DistanceRecorder.cs holds. The
    // routine runs that handler's three timed stages, but waits for each classification half to
    // finish before the next stage, so the logs time the whole of each stage.
    IEnumerator RunAnalysisRoutine()
    {
        startTime = DateTime.UtcNow;
        var results = new List<int>();
        var collectedTime = DateTime.UtcNow;
        // Casting TotalSeconds to int truncates, so 2.9 seconds is logged as 2. collectedTime is
        // read right after startTime, so this first figure covers only the gap between those two
        // reads.
        Debug.Log(((int)(collectedTime - startTime).TotalSeconds).ToString() + S.qk());
        // Count / 2 uses integer division, so for 7 samples the halves are [0, 3) and [3, 7) and
        // together cover each index once. The yield return on StartCoroutine waits for the first
        // half to end before the second begins.
        yield return StartCoroutine(BuildRoutine(results, 0, samplePoints.Count / 2));
        yield return StartCoroutine(BuildRoutine(results, samplePoints.Count / 2, samplePoints.Count));
        var builtTime = DateTime.UtcNow;
        Debug.Log(((int)(builtTime - collectedTime).TotalSeconds).ToString() + S.ql());
        var distances = new List<int>();
        // A plain call rather than a coroutine, so this stage runs to completion within the
        // current frame.
        ComputeNodeDistances(distances, 0, samplePoints.Count);
        Debug.Log(((int)(DateTime.UtcNow - builtTime).TotalSeconds).ToString() + S.qm());
        // Runs only after both halves and the distance stage have finished, so it receives the
        // results list those halves filled.
        ClearResults(results);
    }

    /// <summary>
    /// Same ranking as NthNearestToPosition: sort by 3D distance to origin, then take the element
    /// at index.
    /// </summary>
    GameObject NthClosestToPosition(List<GameObject> objects, Vector3 origin, int index)
    {
        return objects.OrderBy(m => Vector3.Distance(m.transform.position, origin)).ToList()[index];
    }
    /// <summary>
    /// Returns the distance in the XZ plane from Point to the line through LinePoint1 and
    /// LinePoint2. Both branches below assign the same distance to the projection, so the result is
    /// the perpendicular distance to the infinite line, whether or not the projection lies between
    /// the two points. Example: Point (3, y, 4) against a line from the origin to (10, 0, 0)
    /// projects to (3, 0, 0) and returns 4.
    /// </summary>
    float DistanceToLine(Vector3 Point, Vector3 LinePoint1, Vector3 LinePoint2)
    {
        Vector3 FLPoint1 = new Vector3(Point.x, 0, Point.z);
        Vector3 FLPoint2 = new Vector3(LinePoint1.x, 0, LinePoint1.z);
        Vector3 FLPoint3 = new Vector3(LinePoint2.x, 0, LinePoint2.z);
        float PointDistance = 1000;
        // Unity's normalized returns the zero vector for a near-zero vector. So when both line
        // points share x and z, the projection is LinePoint1 itself and the result is the plain
        // distance to it.
        Vector3 direction = (FLPoint3 - FLPoint2).normalized;
        float distanceToProjection = Vector3.Dot(FLPoint1 - FLPoint2, direction);
        Vector3 projection = FLPoint2 + direction * distanceToProjection;
        float d1 = Math.Abs(Vector3.Distance(FLPoint2, projection));
        float d2 = Math.Abs(Vector3.Distance(FLPoint3, projection));
        float da = Math.Abs(Vector3.Distance(FLPoint2, FLPoint3));
        // True when the projection falls on the segment, since it is then no farther from either
        // end than the two ends are from each other.
        if (da >= d2 && da >= d1)
        {
            PointDistance = Math.Abs(Vector3.Distance(FLPoint1, projection));
        }
        if (PointDistance == 1000)
        {
            PointDistance = Math.Abs(Vector3.Distance(FLPoint1, projection));
        }
        return PointDistance;
    }
    // The outline distances call the same XZ point-to-line distance under these names.
    float DibStarttEnd_Dist(Vector3 Point, Vector3 LinePoint1, Vector3 LinePoint2)
    {
        return DistanceToLine(Point, LinePoint1, LinePoint2);
    }

    /// <summary>
    /// Returns DownloadModel's enumerator unchanged; it runs only once passed to StartCoroutine.
    /// </summary>
    IEnumerator DownloadFile(string fileName)
    {
        return DownloadModel(fileName);
    }
    /// <summary>
    /// Starts both coroutines in the same frame. StartCoroutine does not wait, so CreateSequence
    /// begins while the download started just before may still be running.
    /// </summary>
    public void LoadNNData()
    {
        StartCoroutine(DownloadFile(S.qg()));
        StartCoroutine(CreateSequence());
    }
}
