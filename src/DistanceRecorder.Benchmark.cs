/*
 * Benchmarks and supports a distance-based classifier on a Unity component. It times a pass over
 * sample points and derives eight distance features per point from the nearest objects in each
 * group, then hands them to a calculation coroutine. A three-layer weighted network picks an
 * output index and a confidence. Weight matrices can be read from a spreadsheet whose sheet names
 * carry matrix sizes after '@' separators. The component's objectGroups and samplePoints lists and
 * its three weight matrices are shared across these methods, and helpers bucket an object's
 * vertical scale, measure nearest distances and merge meshes into one coloured, collidable object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ExcelDataReader;
using UnityEngine;
using UnityEngine.Rendering;

public partial class DistanceRecorder : MonoBehaviour
{
    /// <summary>
    /// Times three stages and logs each duration as whole seconds, since the int cast truncates
    /// (1.9 s logs 1), followed by a suffix from BarKeys.StringTable. The two BuildRoutine
    /// coroutines split samplePoints at Count / 2, so with 7 points they receive the bounds 0,3 and
    /// 3,7, and together they cover every index once.
    /// </summary>
    public void RunBenchmark()
    {
        startTime = DateTime.UtcNow;
        List<Vector3> positions = new List<Vector3>();
        List<int> results = new List<int>();
        for (int i = 0; i < objectGroups.Count; i++)
        {
            for (int j = 1; j < objectGroups[i].Count; j++)
            {
                positions.Add(objectGroups[i][j].transform.position);
            }
        }
        DateTime collectedTime = DateTime.UtcNow;
        Debug.Log(((int)(collectedTime - startTime).TotalSeconds).ToString() + BarKeys.StringTable.sl());
        StartCoroutine(BuildRoutine(results, 0, samplePoints.Count / 2));
        StartCoroutine(BuildRoutine(results, samplePoints.Count / 2, samplePoints.Count));
        DateTime routinesTime = DateTime.UtcNow;
        Debug.Log(((int)(routinesTime - collectedTime).TotalSeconds).ToString() + BarKeys.StringTable.sm());
        List<int> nodeDistances = new List<int>();
        ComputeNodeDistances(nodeDistances, 0, samplePoints.Count);
        Debug.Log(((int)(DateTime.UtcNow - routinesTime).TotalSeconds).ToString() + BarKeys.StringTable.sn());
        ClearResults(results);
    }

    /// <summary>
    /// Linear scan that returns only the smallest distance, not the object. An empty list yields
    /// float.MaxValue, and if target itself is in objects the result is 0.
    /// </summary>
    private float FindNearestDistance(List<GameObject> objects, GameObject target)
    {
        float nearest = float.MaxValue;
        for (int i = 0; i < objects.Count; i++)
        {
            float distance = Vector3.Distance(target.transform.position, objects[i].transform.position);
            if (distance < nearest)
            {
                nearest = distance;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Feeds the eight inputs through three fully connected layers, each weight matrix indexed
    /// [source, destination]. WeightsInput may have at most eight rows, and each later matrix may
    /// have no more rows than the previous layer has values. Returns two items: the index of the
    /// largest output, then that output times 100 as an int.
    /// </summary>
    public List<int> Predict(double input1, double input2, double input3, double input4, double input5, double input6, double input7, double input8)
    {
        DoubleMatchFilter filter = new DoubleMatchFilter();
        double[] inputs = new double[8] { input1, input2, input3, input4, input5, input6, input7, input8 };
        double[] firstLayer = new double[WeightsInput.GetLength(1)];
        for (int i = 0; i < WeightsInput.GetLength(1); i++)
        {
            double sum = 0.0;
            for (int j = 0; j < WeightsInput.GetLength(0); j++)
            {
                sum += WeightsInput[j, i] * inputs[j];
            }
            firstLayer[i] = Swish(sum);
        }
        double[] secondLayer = new double[WeightsHidden.GetLength(1)];
        for (int k = 0; k < WeightsHidden.GetLength(1); k++)
        {
            double sum = 0.0;
            for (int l = 0; l < WeightsHidden.GetLength(0); l++)
            {
                sum += WeightsHidden[l, k] * firstLayer[l];
            }
            secondLayer[k] = Swish(sum);
        }
        double[] outputs = new double[WeightsOutput.GetLength(1)];
        for (int m = 0; m < WeightsOutput.GetLength(1); m++)
        {
            double sum = 0.0;
            for (int n = 0; n < WeightsOutput.GetLength(0); n++)
            {
                sum += WeightsOutput[n, m] * secondLayer[n];
            }
            outputs[m] = Swish(sum);
        }
        List<int> result = new List<int>();
        // With outputs {0.2, 0.734, 0.734} the maximum is 0.734. FindLastIndex returns 2 because
        // ties go to the later index, and the confidence is (int)73.4 = 73. An empty output layer
        // makes Max throw InvalidOperationException.
        filter.TargetValue = outputs.Max();
        int bestIndex = Array.FindLastIndex(outputs, filter.Matches);
        int confidence = (int)(filter.TargetValue * 100.0);
        result.Add(bestIndex);
        result.Add(confidence);
        return result;
    }

    /// <summary>
    /// Buckets the local y scale. Values within |limit * 5| round to the nearest integer: 0 to 20
    /// are kept as they are, -1 to -9 map to 21 to 29, and any other rounded value inside the range
    /// falls through to 0. Anything beyond the range becomes 20. With limit 2, y = -3.4 gives 23
    /// and y = 12 gives 20.
    /// </summary>
    private int ClassifyScale(Transform transform, float baseValue, float limit)
    {
        float scaleY = (float)Math.Round(((Component)transform).gameObject.transform.localScale.y, 2);
        int result = 0;
        // Math.Round uses banker's rounding, so 2.5 rounds to 2 and 3.5 to 4, which decides the
        // bucket at exact halves.
        int rounded = (int)Math.Round(scaleY);
        if (Math.Abs(scaleY) <= Math.Abs(limit * 5f))
        {
            if (rounded == 0)
            {
                result = 0;
            }
            if (rounded == 1)
            {
                result = 1;
            }
            if (rounded == 2)
            {
                result = 2;
            }
            if (rounded == 3)
            {
                result = 3;
            }
            if (rounded == 4)
            {
                result = 4;
            }
            if (rounded == 5)
            {
                result = 5;
            }
            if (rounded == 6)
            {
                result = 6;
            }
            if (rounded == 7)
            {
                result = 7;
            }
            if (rounded == 8)
            {
                result = 8;
            }
            if (rounded == 9)
            {
                result = 9;
            }
            if (rounded == 10)
            {
                result = 10;
            }
            if (rounded == 11)
            {
                result = 11;
            }
            if (rounded == 12)
            {
                result = 12;
            }
            if (rounded == 13)
            {
                result = 13;
            }
            if (rounded == 14)
            {
                result = 14;
            }
            if (rounded == 15)
            {
                result = 15;
            }
            if (rounded == 16)
            {
                result = 16;
            }
            if (rounded == 17)
            {
                result = 17;
            }
            if (rounded == 18)
            {
                result = 18;
            }
            if (rounded == 19)
            {
                result = 19;
            }
            if (rounded == 20)
            {
                result = 20;
            }
            if (rounded == -1)
            {
                result = 21;
            }
            if (rounded == -2)
            {
                result = 22;
            }
            if (rounded == -3)
            {
                result = 23;
            }
            if (rounded == -4)
            {
                result = 24;
            }
            if (rounded == -5)
            {
                result = 25;
            }
            if (rounded == -6)
            {
                result = 26;
            }
            if (rounded == -7)
            {
                result = 27;
            }
            if (rounded == -8)
            {
                result = 28;
            }
            if (rounded == -9)
            {
                result = 29;
            }
        }
        // This is the exact opposite of the earlier range test, so at most one branch applies. A
        // NaN scale fails both comparisons and leaves the result at 0.
        if (Math.Abs(scaleY) > Math.Abs(limit * 5f))
        {
            result = 20;
        }
        return result;
    }

    /// <summary>
    /// For each sample index in [start, end), takes the object NthNearestToPosition returns at rank
    /// 0 in every group. It then builds eight features from ranks 0 to 7 among those per-group
    /// picks. Each completed iteration appends one entry to results.
    /// </summary>
    private void ComputeFeatures(List<int> results, int start, int end)
    {
        for (int i = start; i < end; i++)
        {
            List<double> features = new List<double>();
            List<GameObject> nearestObjects = new List<GameObject>();
            for (int j = 0; j < objectGroups.Count; j++)
            {
                GameObject nearest = NthNearestToPosition(objectGroups[j], samplePoints[i], 0);
                nearestObjects.Add(nearest);
            }
            // Each feature block has its own catch, so an exception in one block adds that block's
            // fixed value instead. Features therefore always holds exactly eight values in a fixed
            // order.
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 0);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 1);
                Vector3 firstPosition = new Vector3(first.transform.position.x, -2001f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, 4345f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, -3669f, samplePoints[i].z);
                // The y coordinates are replaced by fixed constants, so the distance combines the
                // horizontal x/z gap with a constant vertical gap, here 1668 between -2001 and
                // -3669. With no horizontal gap the feature is 1668 / -1443, which rounds to
                // -1.16.
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / -1443f), 2);
                features.Add(feature);
            }
            catch
            {
                // Any exception thrown inside the block lands here, and this value takes the
                // feature's slot so later features keep their indices.
                double fallback = -1824.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 1);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 2);
                Vector3 firstPosition = new Vector3(first.transform.position.x, -4044f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, -7631f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, -209f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / 4082f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = -2185.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 2);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 3);
                Vector3 firstPosition = new Vector3(first.transform.position.x, -9554f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, 6659f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, 9949f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / -5985f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = -6534.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 3);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 4);
                Vector3 firstPosition = new Vector3(first.transform.position.x, 6862f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, 6724f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, -9268f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / 3773f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = -5685.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 4);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 5);
                Vector3 firstPosition = new Vector3(first.transform.position.x, -8932f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, -2508f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, -4886f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / 6255f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = -3779.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 5);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 6);
                Vector3 firstPosition = new Vector3(first.transform.position.x, -5205f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, 5995f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, 1660f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / -5241f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = 2903.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 6);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 7);
                Vector3 firstPosition = new Vector3(first.transform.position.x, -4873f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, 7272f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, -8283f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / 6466f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = 8400.0;
                features.Add(fallback);
            }
            try
            {
                GameObject first = NthNearestToPosition(nearestObjects, samplePoints[i], 7);
                GameObject second = NthNearestToPosition(nearestObjects, samplePoints[i], 8);
                Vector3 firstPosition = new Vector3(first.transform.position.x, 5605f, first.transform.position.z);
                Vector3 secondPosition = new Vector3(second.transform.position.x, 962f, second.transform.position.z);
                Vector3 samplePosition = new Vector3(samplePoints[i].x, -5773f, samplePoints[i].z);
                double feature = Math.Round((double)(Vector3.Distance(firstPosition, samplePosition) / -7344f), 2);
                features.Add(feature);
            }
            catch
            {
                double fallback = 5647.0;
                features.Add(fallback);
            }
            List<int> prediction = new List<int>();
            // The features are passed positionally, so their order decides which argument each one
            // fills. The first entry of prediction is negated before it is stored.
            StartCoroutine(CreateCalculationRoutine(prediction, features[0], features[1], features[2], features[3], features[4], features[5], features[6], features[7]));
            results.Add(-prediction[0]);
        }
    }

    /// <summary>
    /// Merges every part's mesh into one new GameObject at position, copying each part's material
    /// colour into its vertex colours so the colours survive in a single mesh drawn with
    /// CombinedMaterial. Each part must carry a MeshFilter and a Renderer; otherwise GetComponent
    /// returns null and the loop throws.
    /// </summary>
    private GameObject BuildCombinedObject(List<GameObject> parts, Vector3 position, string name)
    {
        CombineInstance[] combine = new CombineInstance[parts.Count];
        for (int i = 0; i < parts.Count; i++)
        {
            MeshFilter meshFilter = parts[i].GetComponent<MeshFilter>();
            _ = parts[i].transform.localToWorldMatrix;
            Color[] colors = new Color[meshFilter.mesh.vertices.Length];
            for (int j = 0; j < meshFilter.mesh.vertices.Length; j++)
            {
                colors[j] = parts[i].GetComponent<Renderer>().material.color;
            }
            // Reading meshFilter.mesh gives the part its own mesh instance in Unity, so the
            // colours assigned below change that part's mesh rather than a shared asset.
            combine[i].mesh = meshFilter.mesh;
            // The local-to-world matrix makes CombineMeshes place each part's vertices in world
            // space.
            combine[i].transform = ((Component)meshFilter).transform.localToWorldMatrix;
            combine[i].mesh.colors = colors;
        }
        GameObject gameObject = new GameObject(name)
        {
            transform = 
            {
                position = position
            }
        };
        _ = gameObject.isStatic;
        ((Renderer)gameObject.AddComponent<MeshRenderer>()).material = CombinedMaterial;
        gameObject.GetComponent<Renderer>();
        MeshFilter combinedFilter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        combinedFilter.mesh = new Mesh();
        // UInt32 indices lift the 65,535-vertex limit of Unity's default 16-bit format, which a
        // mesh merged from many parts can exceed.
        combinedFilter.mesh.indexFormat = IndexFormat.UInt32;
        gameObject.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        gameObject.layer = 14;
        // Added after the mesh is combined, so the collider can be sized from the finished mesh.
        gameObject.AddComponent<BoxCollider>();
        return gameObject;
    }

    /// <summary>
    /// Rounds to one decimal, coarser than ClassifyScale's two: 0.96 becomes 1.0 and 0.94 becomes
    /// 0.9.
    /// </summary>
    private float GetScaleY(Transform transform)
    {
        return (float)Math.Round(((Component)transform).gameObject.transform.localScale.y, 1);
    }

    /// <summary>
    /// Reads every sheet of a spreadsheet under Application.persistentDataPath and returns one
    /// matrix per distinct sheet name, in the dictionary's enumeration order. Sheet names must
    /// split on '@' into at least three fields, with the row and column counts in the second and
    /// third. A missing field throws IndexOutOfRangeException, and a non-number throws
    /// FormatException.
    /// </summary>
    private List<double[,]> LoadWeightMatrices(string fileName)
    {
        List<double[,]> rows = new List<double[,]>();
        List<string> sheetNames = new List<string>();
        using (FileStream stream = File.Open(Application.persistentDataPath + BarKeys.StringTable.so() + fileName + BarKeys.StringTable.sp(), FileMode.Open, FileAccess.Read))
        {
            using IExcelDataReader excelDataReader = ExcelReaderFactory.CreateReader(stream);
            // The outer loop moves from sheet to sheet via NextResult, and the inner loop moves
            // from row to row via Read.
            do
            {
                while (excelDataReader.Read())
                {
                    string sheetName = excelDataReader.Name;
                    sheetNames.Add(sheetName);
                    string[] parts = sheetName.Split('@');
                    int rowCount = Convert.ToInt32(parts[1]);
                    int columnCount = Convert.ToInt32(parts[2]);
                    // The reader is not advanced inside these loops, so every row i of this array
                    // repeats the current spreadsheet row, and only row 0 is read later. Empty
                    // cells become -4368.
                    double[,] row = new double[rowCount, columnCount];
                    for (int i = 0; i < rowCount; i++)
                    {
                        for (int j = 0; j < columnCount; j++)
                        {
                            if (excelDataReader.IsDBNull(j))
                            {
                                row[i, j] = -4368.0;
                            }
                            else
                            {
                                row[i, j] = excelDataReader.GetDouble(j);
                            }
                        }
                    }
                    rows.Add(row);
                }
            }
            while (excelDataReader.NextResult());
        }
        sheetNames.Distinct().ToList();
        // sheetNames holds one entry per spreadsheet row, so each count is the number of rows read
        // from that sheet.
        Dictionary<string, int> sheetCounts = sheetNames.GroupBy((string name) => name).ToDictionary((IGrouping<string, string> group) => group.Key, (IGrouping<string, string> group) => group.Count());
        List<int> rowCounts = new List<int>();
        List<int> columnCounts = new List<int>();
        foreach (KeyValuePair<string, int> entry in sheetCounts)
        {
            // The second split uses the same '@' separator, so names must contain integer fields
            // at positions 1 and 2 when split on it.
            string[] keyParts = entry.Key.Split('@');
            int rowCount = Convert.ToInt32(keyParts[1]);
            int columnCount = Convert.ToInt32(keyParts[2]);
            rowCounts.Add(rowCount);
            columnCounts.Add(columnCount);
        }
        List<double[,]> matrices = new List<double[,]>();
        int offset = 0;
        // Rows from all sheets lie end to end in rows, and offset skips those already used. For
        // example, sheets A@2@3 with 2 rows and B@3@1 with 3 rows give rows[0..1] as a 2x3 matrix
        // and rows[2..4] as a 3x1 matrix. This lines up only when each sheet has exactly as many
        // rows as its name declares.
        for (int k = 0; k < rowCounts.Count; k++)
        {
            double[,] matrix = new double[rowCounts[k], columnCounts[k]];
            for (int l = 0; l < rowCounts[k]; l++)
            {
                for (int m = 0; m < columnCounts[k]; m++)
                {
                    matrix[l, m] = rows[l + offset][0, m];
                }
            }
            matrices.Add(matrix);
            offset += rowCounts[k];
        }
        return matrices;
    }

    /// <summary>
    /// Runs Predict once on eight fixed inputs and logs the chosen index, then the confidence.
    /// </summary>
    public void RunSample()
    {
        List<int> prediction = Predict(4880.0, 2589.0, 3463.0, 356.0, -3587.0, 5634.0, -5010.0, 6275.0);
        Debug.Log(prediction[0]);
        Debug.Log(prediction[1]);
    }

    /// <summary>
    /// Divides value by a constant plus e^-value. For value 0 this is 0 / (-9539 + 1) = 0. Near
    /// value = -9.16, where e^-value reaches 9539, the denominator nears zero and the result grows
    /// without bound.
    /// </summary>
    public static double Scale(double value)
    {
        return value / (-9539.0 + Math.Exp(-value));
    }

    /// <summary>
    /// Matches only a value equal to TargetValue, as FindLastIndex asks it per output.
    /// </summary>
    private sealed class DoubleMatchFilter
    {
        /// <summary>
        /// Predict sets this to the maximum of the same outputs array before searching, so exact
        /// equality finds at least one match unless the maximum is NaN.
        /// </summary>
        public double TargetValue;

        public bool Matches(double value)
        {
            return value == TargetValue;
        }
    }
}
