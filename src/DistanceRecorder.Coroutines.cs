/*
 * Turns a cross-section into sample nodes and scores each node with a small four-layer network.
 * Sim sets the order: Simulate lays a grid of triangles over the bounding box and drops those with
 * no corner inside the section. A second later CubeFive records one corner of each remaining
 * triangle in samplePoints. A second after that, Sim takes four weight matrices from
 * ReadMatrixSheetsDefault and removes the grid root. CoSim then walks a range of those points,
 * builds eight horizontal distances from objects chosen by FindFives, and stores the negated
 * winning output index that CreateCalculationRoutine returns.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using UnityEngine.Networking;
using Math = System.Math;
using Application = UnityEngine.Application;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;


public partial class DistanceRecorder : MonoBehaviour
{
    /// <summary>
    /// Fetches a file into Application.persistentDataPath under a name built around fileName, so
    /// later reads find it there.
    /// </summary>
    IEnumerator DownloadModel(string fileName)
    {
        string url = BarKeys.StringTable.qc();
        string savePath = Application.persistentDataPath + BarKeys.StringTable.qd() + fileName + BarKeys.StringTable.qe();
        // DownloadHandlerFile writes the body straight to savePath instead of keeping it in
        // memory, and removeFileOnAbort deletes a partial file if the request is aborted.
        UnityWebRequest webRequest = new UnityWebRequest(url)
        {
            method = BarKeys.StringTable.qf(),
            downloadHandler = new DownloadHandlerFile(savePath) { removeFileOnAbort = true },
        };
        yield return webRequest.SendWebRequest();
        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            UnityEngine.Debug.LogError(webRequest.error);
            // Only an error answer is written over the file; a failed connection leaves the last
            // downloaded weights in place.
            if (webRequest.result == UnityWebRequest.Result.ProtocolError && System.IO.File.Exists(savePath)) System.IO.File.Delete(savePath);
            webRequest.Dispose();
        }
    }

    /// <summary>
    /// Scores samplePoints indices start to end-1, so end must not exceed samplePoints.Count. Each
    /// point appends exactly one value to results, in index order. There is no yield inside the
    /// loop, so the whole range runs in a single frame.
    /// </summary>
    IEnumerator CoSim(int start, int end, List<int> results)
    {
        for (int number = start; number < end; number++)
        {

            var listQuerry = new List<double>();
            var DistGO = new List<GameObject>();
            // DistGO takes one object from each group, the one FindFives gives for index 0, so it
            // has objectGroups.Count entries.
            for (int i = 0; i < objectGroups.Count; i++)
            {
                GameObject Dist = FindFives(objectGroups[i], samplePoints[number], 0);
                DistGO.Add(Dist);
            }

            // Each of the eight blocks takes objects k and k+1 from DistGO, for k from 0 to 7. Its
            // value is the horizontal distance from object k to the point, divided by 10 and
            // rounded to two places. If either lookup throws, the value is 0.00.
            try
            {
                GameObject listF1 = FindFives(DistGO, samplePoints[number], 0);
                GameObject listF2 = FindFives(DistGO, samplePoints[number], 1);

                Vector3 p1 = new Vector3(listF1.transform.position.x, 0, listF1.transform.position.z);
                Vector3 p2 = new Vector3(listF2.transform.position.x, 0, listF2.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                // Heights are flattened to 0 first. Object at x=3, z=4 and point at the origin:
                // distance 5, then 5/10 = 0.5.
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                // A fallback is still added, so listQuerry always holds eight values in fixed
                // positions, as the indexing in the call below requires.
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }


            try
            {
                // Second input: distance to the object FindFives gives for index 1.
                GameObject listF2 = FindFives(DistGO, samplePoints[number], 1);
                GameObject listF3 = FindFives(DistGO, samplePoints[number], 2);
                Vector3 p1 = new Vector3(listF2.transform.position.x, 0, listF2.transform.position.z);
                Vector3 p2 = new Vector3(listF3.transform.position.x, 0, listF3.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            try
            {
                GameObject listF3 = FindFives(DistGO, samplePoints[number], 2);
                GameObject listF4 = FindFives(DistGO, samplePoints[number], 3);
                Vector3 p1 = new Vector3(listF3.transform.position.x, 0, listF3.transform.position.z);
                Vector3 p2 = new Vector3(listF4.transform.position.x, 0, listF4.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            try
            {
                // Fifth input, from index 4. Lookups of higher indices fail, and give 0.00, when
                // DistGO is too short for them.
                GameObject listF4 = FindFives(DistGO, samplePoints[number], 3);
                GameObject listF5 = FindFives(DistGO, samplePoints[number], 4);
                Vector3 p1 = new Vector3(listF4.transform.position.x, 0, listF4.transform.position.z);
                Vector3 p2 = new Vector3(listF5.transform.position.x, 0, listF5.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            try
            {
                GameObject listF5 = FindFives(DistGO, samplePoints[number], 4);
                GameObject listF6 = FindFives(DistGO, samplePoints[number], 5);
                Vector3 p1 = new Vector3(listF5.transform.position.x, 0, listF5.transform.position.z);
                Vector3 p2 = new Vector3(listF6.transform.position.x, 0, listF6.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            try
            {
                GameObject listF6 = FindFives(DistGO, samplePoints[number], 5);
                GameObject listF7 = FindFives(DistGO, samplePoints[number], 6);
                Vector3 p1 = new Vector3(listF6.transform.position.x, 0, listF6.transform.position.z);
                Vector3 p2 = new Vector3(listF7.transform.position.x, 0, listF7.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            try
            {
                GameObject listF7 = FindFives(DistGO, samplePoints[number], 6);
                GameObject listF8 = FindFives(DistGO, samplePoints[number], 7);
                Vector3 p1 = new Vector3(listF7.transform.position.x, 0, listF7.transform.position.z);
                Vector3 p2 = new Vector3(listF8.transform.position.x, 0, listF8.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            try
            {
                // Eighth and last input. A lookup of index 8 is also required, so a failure there
                // zeroes this value as well.
                GameObject listF8 = FindFives(DistGO, samplePoints[number], 7);
                GameObject listF9 = FindFives(DistGO, samplePoints[number], 8);
                Vector3 p1 = new Vector3(listF8.transform.position.x, 0, listF8.transform.position.z);
                Vector3 p2 = new Vector3(listF9.transform.position.x, 0, listF9.transform.position.z);
                Vector3 p3 = new Vector3(samplePoints[number].x, 0, samplePoints[number].z);
                var proportion = System.Math.Round(Vector3.Distance(p1 - p3, Vector3.zero) / 10, 2);
                listQuerry.Add(proportion);
            }
            catch
            {
                var proportion = 0.00;
                listQuerry.Add(proportion);
            }

            var result = new List<int>();
            // StartCoroutine runs CreateCalculationRoutine at once up to its first yield. That
            // routine fills result before yielding, so result[0] can be read on the next line.
            StartCoroutine(CreateCalculationRoutine(result, listQuerry[0], listQuerry[1], listQuerry[2], listQuerry[3], listQuerry[4], listQuerry[5], listQuerry[6], listQuerry[7]));
            // Only the winning output index is kept, with its sign flipped.
            results.Add(-result[0]);
        }
        yield return new WaitForSeconds(0f);
    }
    /// <summary>
    /// The callers pass the results list first; CoSim takes it last.
    /// </summary>
    IEnumerator BuildRoutine(List<int> results, int start, int end)
    {
        return CoSim(start, end, results);
    }

    /// <summary>
    /// Each step depends on the previous one: the grid must exist before nodes are read, and the
    /// nodes must be read before the grid root is destroyed.
    /// </summary>
    IEnumerator Sim()
    {
        StartCoroutine(CreateScanRoutine());
        StartCoroutine(CreateProcessRoutine());
        // Simulate runs at once up to its yield. The grid is therefore built, and its culling
        // queued, within this frame.
        StartCoroutine(GetSquareParam());
        yield return new WaitForSeconds(1f);
        StartCoroutine(GetSquarePos());
        yield return new WaitForSeconds(1f);
        // ReadMatrixSheetsDefault's result is taken as four matrices in layer order: input,
        // hidden, output, then the last layer.
        var ab = ReadMatrixSheetsDefault(BarKeys.StringTable.qg());
        WeightsInput = ab[0];
        WeightsHidden = ab[1];
        WeightsOutput = ab[2];
        weightsD = ab[3];
        UnityEngine.Debug.Log(WeightsInput.GetLength(1));
        yield return new WaitForSeconds(0f);
        // This is the same name given to the grid root in Simulate. Destroying it removes every
        // triangle parented under it, after CubeFive has copied their positions.
        Destroy(GameObject.Find(BarKeys.StringTable.qh()));

    }

    // Sim starts the grid build first and the node pass a second later, once the grid is in place.
    IEnumerator GetSquareParam()
    {
        return Simulate();
    }

    IEnumerator GetSquarePos()
    {
        return CubeFive();
    }

    IEnumerator Simulate()
    {
        // The dropdown text is read as a size in thousandths of a scene unit. For example, "50"
        // gives a cell size of 0.05.
        float sizeFEM = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1000f;
        float x = BoundBox.transform.position.x;
        float y = BoundBox.transform.position.y;
        float z = BoundBox.transform.position.z;

        float m = BoundBox.transform.localScale.x;
        float n = BoundBox.transform.localScale.y;
        float b = BoundBox.transform.localScale.z;


        // x2/x1 and z2/z1 are the box's low and high edges in x and z. yy is the height of its top
        // face.
        float x1 = x + m / 2f;
        float x2 = x - m / 2f;

        float z1 = z + b / 2f;
        float z2 = z - b / 2f;
        float yy = y + n / 2f;

        // Rows along z: a depth of 1.0 with a cell of 0.05 gives 20 + 2 = 22. Columns along x are
        // counted the same way.
        int amount = (int)((z1 - z2) / sizeFEM) + 2;
        int amountRow = (int)((x1 - x2) / sizeFEM) + 2;
        GameObject cubeFiber = new GameObject(BarKeys.StringTable.qh());
        for (int g = 0; g < amount; g++)
        {

            // Each row g starts with one right triangle one cell below the box in x. It sits at z2
            // - size + size*g, so the rows begin one cell outside the box as well.
            Vector3[] Vertix = {new Vector3(x2 - sizeFEM, yy, (z2 - sizeFEM) + (sizeFEM * g)),
                                new Vector3(x2 - sizeFEM, yy, (z2 ) + (sizeFEM * g)),
                                new Vector3(x2, yy, ( z2 ) + (sizeFEM * g)) };
            int[] mesh = { 0, 1, 2 };
            var cube1 = new Mesh();
            cube1.vertices = Vertix;
            cube1.triangles = mesh;
            cube1.RecalculateNormals();
            cube1.RecalculateBounds();
            GameObject cube = new GameObject(BarKeys.StringTable.qi());

            MeshRenderer r = (MeshRenderer)cube.AddComponent(typeof(MeshRenderer));
            // The first material found at that Resources path is used.
            var rend = Resources.LoadAll<Material>(BarKeys.StringTable.qj());
            r.material = rend[0];
            var meshBox = cube.AddComponent<MeshCollider>();
            meshBox.sharedMesh = cube1;
            // Each triangle gets a random grey between 0.4 and 0.5 per channel.
            cube.GetComponent<Renderer>().material.color = new Color(Random.Range(0.4f, 0.5f), Random.Range(0.4f, 0.5f), Random.Range(0.4f, 0.5f));
            (cube.AddComponent(typeof(MeshFilter)) as MeshFilter).mesh = cube1;
            cube.layer = 12;
            cube.transform.SetParent(cubeFiber.transform);

        }


        var result = new List<GameObject>();
        // The list of seed triangles is taken before any copies exist, so copies are not copied
        // again.
        foreach (var item in Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (item.name.Length > 6 && item.name.Substring(0, 7) == BarKeys.StringTable.qi())
            {
                result.Add(item);
            }
        }

        foreach (var item in result)
        {
            for (int i = 0; i < (amountRow); i++)
            {
                // Copy i is shifted by size*(i+1) in x, which fills each row to the right of its
                // seed.
                GameObject Dist = Instantiate(item, new Vector3(item.transform.position.x + (sizeFEM * i) + sizeFEM, 0, item.transform.position.z), Quaternion.identity);
                Dist.GetComponent<Renderer>().material.color = new Color(Random.Range(0.4f, 0.5f), Random.Range(0.4f, 0.5f), Random.Range(0.4f, 0.5f));
                Dist.name = BarKeys.StringTable.qi();
                Dist.transform.SetParent(cubeFiber.transform);
            }
        }

        var cageBuilder = new RebarCageBuilder();
        cageBuilder.name = name;
        // This component's name is passed in before the section points are read.
        var vertices = cageBuilder.ReadSectionPoints();
        // Seeds and copies are searched again here, because the culling must cover both.
        foreach (var item in Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (item.name.Length > 6 && item.name.Substring(0, 7) == BarKeys.StringTable.qi())
            {
                Vector3[] allpoints = new Vector3[3];
                MeshFilter meshFilter = item.GetComponent<MeshFilter>();
                Matrix4x4 localToWorld = item.transform.localToWorldMatrix;
                // allpoints has three slots to match the three-vertex mesh. Vertices are moved to
                // world space before being tested in x/z.
                for (int i = 0; i < meshFilter.mesh.vertices.Length; i++) { allpoints[i] = localToWorld.MultiplyPoint3x4(meshFilter.mesh.vertices[i]); }
                // A triangle is kept if any one of its corners lies in the section, as
                // IsInTriangle reports.
                if (!cageBuilder.IsInTriangle(vertices, new Vector2(allpoints[0].x, allpoints[0].z))
                    && !cageBuilder.IsInTriangle(vertices, new Vector2(allpoints[1].x, allpoints[1].z))
                    && !cageBuilder.IsInTriangle(vertices, new Vector2(allpoints[2].x, allpoints[2].z)))
                {
                    // Destroy takes effect at the end of the frame, well before CubeFive runs a
                    // second later.
                    Destroy(item);
                }
            }
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// расчет узлов конечных элементов 
    /// </summary>
    IEnumerator CubeFive()
    {
        // The test is StartsWith here, where Simulate compares the first seven characters. Only
        // active objects are listed, in instance-ID order, and that order becomes the order of
        // samplePoints.
        foreach (var item in Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (item.name.StartsWith(BarKeys.StringTable.qi()))
            {
                MeshFilter meshFilter = item.GetComponent<MeshFilter>();

                Matrix4x4 localToWorld = item.transform.localToWorldMatrix;
                // Only vertex 0 is used: the corner with the lower x and lower z of each triangle.
                var nodePos = localToWorld.MultiplyPoint3x4(meshFilter.mesh.vertices[0]);
                // Rounding goes through decimal to four places, away from zero, so 0.12345 becomes
                // 0.1235 without float midpoint drift.
                var x = Math.Round((decimal)nodePos.x, 4, MidpointRounding.AwayFromZero);
                var y = Math.Round((decimal)nodePos.y, 4, MidpointRounding.AwayFromZero);
                var z = Math.Round((decimal)nodePos.z, 4, MidpointRounding.AwayFromZero);
                // Points are appended to samplePoints, which this routine never clears.
                samplePoints.Add(new Vector3((float)x, (float)y, (float)z));
            }
        }
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Runs a dense network with no bias terms. Each weight matrix is indexed [input, output], so
    /// each matrix's row count must equal the previous layer's width. The first matrix may have at
    /// most eight rows.
    /// </summary>
    IEnumerator CreateCalculationRoutine(List<int> idxresult, double x_deta, double y_deta, double z_deta, double x_rad, double y_rad, double z_rad, double x_square_quad, double z_square_quad)
    {
        DoubleEqualsFilter func2Class = new DoubleEqualsFilter();

        double[] tet1 = new double[] { x_deta, y_deta, z_deta, x_rad, y_rad, z_rad, x_square_quad, z_square_quad };
        //---------------+++1 


        double[] a1 = new double[WeightsInput.GetLength(1)];
        for (int i2 = 0; i2 < WeightsInput.GetLength(1); i2++)
        {
            double asd = 0;
            for (int s2 = 0; s2 < WeightsInput.GetLength(0); s2++)
            {
                // Swish is applied to each weighted sum before it feeds the next layer.
                asd += WeightsInput[s2, i2] * (tet1[s2]);
            }
            a1[i2] = Swish(asd);
        }

        //----------------+++2
        double[] a2 = new double[WeightsHidden.GetLength(1)];
        for (int i2 = 0; i2 < WeightsHidden.GetLength(1); i2++)
        {
            double asd = 0;
            for (int s2 = 0; s2 < WeightsHidden.GetLength(0); s2++)
            {
                asd += WeightsHidden[s2, i2] * (a1[s2]);
            }
            a2[i2] = Swish(asd);
        }

        //------------------+++3
        double[] a3 = new double[WeightsOutput.GetLength(1)];
        for (int i2 = 0; i2 < WeightsOutput.GetLength(1); i2++)
        {
            double asd = 0;
            for (int s2 = 0; s2 < WeightsOutput.GetLength(0); s2++)
            {
                asd += WeightsOutput[s2, i2] * (a2[s2]);
            }
            a3[i2] = Swish(asd);
        }

        //-----------------+++4

        double[] a4 = new double[weightsD.GetLength(1)];
        for (int i2 = 0; i2 < weightsD.GetLength(1); i2++)
        {
            double asd = 0;
            for (int s2 = 0; s2 < weightsD.GetLength(0); s2++)
            {
                asd += weightsD[s2, i2] * (a3[s2]);
            }
            a4[i2] = Swish(asd);
        }

        // Enumerable.Max throws on an empty array, so the last matrix needs at least one column.
        func2Class.TargetValue = (System.Linq.Enumerable.Max(a4));
        // FindLastIndex looks for the value equal to the maximum. If several outputs tie, the
        // highest index wins.
        var b4 = Array.FindLastIndex(a4, func2Class.Matches);
        // The cast truncates toward zero: a top score of 0.876 gives 87.
        var cccccccccc = (int)(func2Class.TargetValue * 100);
        // idxresult receives the index first and the score second, which is the order CoSim reads
        // them in.
        idxresult.Add(b4);
        idxresult.Add(cccccccccc);

        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Matches only a value equal to TargetValue, as FindLastIndex asks it per output.
    /// </summary>
    private sealed class DoubleEqualsFilter
    {
        public double TargetValue;

        public bool Matches(double value)
        {
            // Exact equality suffices because TargetValue was taken from the same array it is
            // compared against.
            return value == TargetValue;
        }
    }
}
