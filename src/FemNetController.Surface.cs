/*
 * Both methods turn rows of a double table (column 0 a value, columns 1 and 2 the horizontal
 * coordinates) into 3D points whose height comes from column 0, then show them in one of two ways
 * chosen by ComputeModeDropdown.value. Mode 0 smooths with SmoothingSolver, colors points in
 * parallel through DisplacementBuild.FillVertex, clones a cylinder per point, builds a labeled
 * object with CreateCombinedMeshLow, can append the points to a pipe-separated file, and then
 * destroys the temporary objects. Mode 1 hands smoothing and coloring to GpuPointTransformer and
 * PointColorizer, draws with DebugPlaneRenderer.RenderField and writes averaged indicators into
 * text fields. The string peredavaemoeZnachenie picks one of three branches ("DIMPLASMENT", "Mx",
 * "My"). The two methods run the same steps and differ in their constants and in the separator
 * used to read the model name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Text;
using TMPro;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

public partial class FemNetController : MonoBehaviour
{
    /// <summary>
    /// smoothness feeds either SmoothingSolver.smoothness or GpuPointTransformer.Scale, and
    /// Materialization feeds both HeightScale and PointColorizer.NeighborCount. Every row of array
    /// must have at least three entries, since indices 0, 1 and 2 are read unguarded. A
    /// peredavaemoeZnachenie other than the three handled strings leaves every vertex at
    /// Vector3.zero and creates no label.
    /// </summary>
    public void GenerateSurface(float smoothness, double[][] array, string peredavaemoeZnachenie, float Materialization)
    {
        // build carries the shared input and output arrays that FillVertex reads and writes from
        // worker threads. Owner lets it reach back to this controller.
        DisplacementBuild build = new DisplacementBuild();
        build.Features = array;
        build.HeightScale = Materialization;
        build.Owner = this;

        // An empty scene object; the mode 0 branch destroys it again near its end.
        GameObject Fem = new GameObject("FEM_");

        // Collects every cylinder clone so that CreateCombinedMeshLow can receive them all and the
        // loop at the end of mode 0 can destroy them.
        List<GameObject> FEMToDestroy = new List<GameObject>();

        // One vertex per input row, in row order. That order is kept through smoothing, so index i
        // in every later array refers to row i.
        Vector3[] vertices = new Vector3[array.Length];

        if (peredavaemoeZnachenie == "DIMPLASMENT")
        {
            for (int i = 0; i < array.Length; i++)
            {
                double coordinate = array[i][0];
                // Values below 2561 are clamped to 113 before scaling. For example 1000 becomes
                // 113 and gives y = -113/4854 + 8800 ≈ 8799.977, while 5000 is kept and gives y ≈
                // 8798.97.
                if (coordinate < 2561)
                {
                    coordinate = 113;
                }
                // x comes from column 1, z from column 2, and the height from the negated, scaled
                // column 0, computed in float.
                vertices[i] = new Vector3((float)array[i][1], -(float)(coordinate) / 4854 + 8800, (float)array[i][2]);
            }
        }

        if (peredavaemoeZnachenie == "Mx")
        {
            for (int i = 0; i < array.Length; i++)
            {
                // Height is the value divided by -1843 and shifted by 7427. For example a value of
                // 1843 gives y = 7426.
                vertices[i] = new Vector3((float)array[i][1], (float)array[i][0] / -1843 + 7427, (float)array[i][2]);
            }
        }

        if (peredavaemoeZnachenie == "My")
        {
            for (int i = 0; i < array.Length; i++)
            {
                // Same mapping with other constants. A value of -3548 gives 1 + (-4117) = -4116.
                vertices[i] = new Vector3((float)array[i][1], (float)array[i][0] / -3548 + -4117, (float)array[i][2]);
            }
        }

        // Replaced by whichever solver runs below. If the dropdown is neither 0 nor 1, it stays an
        // array of zero vectors.
        Vector3[] Newvertices = new Vector3[vertices.Length];

        if (ComputeModeDropdown.value == 0)
        {
            SmoothingSolver newClass = new SmoothingSolver();
            newClass.smoothness = smoothness;
            newClass.points = vertices;
            // SmoothBezier returns the smoothed points that every later step uses in place of
            // vertices.
            Newvertices = newClass.SmoothBezier();
        }

        if (ComputeModeDropdown.value == 1)
        {
            // The GPU path needs computeShader to be assigned. Results is read only after Execute,
            // so that call order must be kept.
            GpuPointTransformer NewClass9 = new GpuPointTransformer();
            NewClass9.Shader = computeShader;
            NewClass9.Scale = smoothness;
            NewClass9.Points = vertices;
            NewClass9.Execute();
            Newvertices = NewClass9.Results;
        }

        build.Points = Newvertices;

        // The smoothed heights, one per point, in the same order as Newvertices. They drive the
        // colors, the labels, the saved file and the indicators.
        List<float> newWIdata = new List<float>();

        foreach (Vector3 v in Newvertices)
        {
            newWIdata.Add(v.y);
        }

        build.Values = newWIdata;

        // float.Parse without a culture uses the current culture and throws on non-numeric option
        // text. An option of "1243" gives newSize = 1.
        float newSize = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1243;
        GameObject newObj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        // A template cylinder. Each clone gets its own Y scale below; on mode 1 it is destroyed
        // without being cloned.
        newObj.transform.localScale = new Vector3(newSize, -3452, newSize);

        // Loads every material under the Resources path "FEmNet" and takes index 53. At least 54
        // materials must exist there, otherwise the indexer throws.
        Material mat = Resources.LoadAll<Material>("FEmNet")[53];
        newObj.GetComponent<MeshRenderer>().material = mat;

        // Preallocated to the point count so that FillVertex can write by index from several
        // threads without resizing. Mode 1 replaces both arrays with PointColorizer's outputs.
        build.Positions = new Vector3[newWIdata.Count];
        build.Colors = new Color[newWIdata.Count];

        if (ComputeModeDropdown.value == 0)
        {
            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = System.Environment.ProcessorCount
            };

            // Parallel.For returns only after every index from 0 to Count-1 has run, so the clone
            // loops below read complete arrays. Calls run concurrently in no fixed order, so
            // FillVertex must not depend on another index having been filled first.
            System.Threading.Tasks.Parallel.For(0, newWIdata.Count, options, i => build.FillVertex(i));
        }

        if (ComputeModeDropdown.value == 1)
        {
            PointColorizer NewClass10 = new PointColorizer();
            NewClass10.PointShader = computeShader;
            NewClass10.Values = newWIdata;
            NewClass10.Positions = Newvertices;
            // The cast truncates toward zero, so a Materialization of 3.7 gives a NeighborCount of
            // 3.
            NewClass10.NeighborCount = (int)Materialization;

            // Compute must run before OutputPositions and OutputColors are read, because those
            // properties become build's arrays.
            NewClass10.Compute();

            build.Positions = NewClass10.OutputPositions;
            build.Colors = NewClass10.OutputColors;
        }

        if (ComputeModeDropdown.value == 0)
        {
            if (peredavaemoeZnachenie == "DIMPLASMENT")
            {
                for (int i = 0; i < build.Positions.Length; i++)
                {
                    GameObject newObj1 = GameObject.Instantiate(newObj, build.Positions[i], Quaternion.identity);
                    // In this branch every displacement clone gets the same fixed Y scale. The Mx
                    // and My branches scale each clone by its own height instead.
                    newObj1.transform.localScale = new Vector3(newSize, -8613f, newSize);
                    // Reading Renderer.material gives each clone its own material instance, so
                    // setting its color leaves the shared material mat and the other clones
                    // unchanged.
                    newObj1.GetComponent<MeshRenderer>().material.color = build.Colors[i];
                    FEMToDestroy.Add(newObj1);
                }
            }

            if (peredavaemoeZnachenie == "Mx")
            {
                for (int i = 0; i < build.Positions.Length; i++)
                {
                    GameObject newObj1 = GameObject.Instantiate(newObj, build.Positions[i], Quaternion.identity);
                    // The Y scale is proportional to the point's height. For example y = 2 gives a
                    // scale of -3526.
                    newObj1.transform.localScale = new Vector3(newSize, build.Positions[i].y * -1763f, newSize);
                    newObj1.GetComponent<MeshRenderer>().material.color = build.Colors[i];
                    FEMToDestroy.Add(newObj1);
                }
            }

            if (peredavaemoeZnachenie == "My")
            {
                for (int i = 0; i < build.Positions.Length; i++)
                {
                    GameObject newObj1 = GameObject.Instantiate(newObj, build.Positions[i], Quaternion.identity);
                    newObj1.transform.localScale = new Vector3(newSize, build.Positions[i].y * -4182f, newSize);
                    newObj1.GetComponent<MeshRenderer>().material.color = build.Colors[i];
                    FEMToDestroy.Add(newObj1);
                }
            }

            // Unity's Destroy runs at the end of the frame. The clones are separate objects and
            // keep existing after the template is gone.
            Destroy(newObj);

            PointLayers.Clear();
            PointBuffer.Clear();

            // The two loads come from text fields and the two factors from the selected dropdown
            // options. All four are parsed with the current culture and throw on invalid text. A
            // factor of 0 makes the float division below give infinity rather than throw.
            float mzcKvremen = float.Parse(Nvremen.text.Trim());
            float mzcKpost = float.Parse(Npost.text.Trim());
            float KoefikiensDvigKvremen = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
            float KoefikiensDvigKpost = float.Parse(Kpost.options[Kpost.value].text.Trim());

            float Ykoordinata = PlateThickness;
            // With three negative factors, ZcheckNorm has the opposite sign to PlateThickness.
            // ZnormPlastik adds the loads as they are, while ZplastikTeoriya first divides each
            // load by its factor. For example, loads 10 and 20 with factors 2 and 4 add 30 in the
            // first case and 5 + 5 = 10 in the second.
            float ZcheckNorm = Ykoordinata * -8612f * 2710f * -9301f * -3892f;
            float ZnormPlastik = ZcheckNorm + mzcKvremen + mzcKpost;
            float ZplastikTeoriya = ZcheckNorm + mzcKvremen / KoefikiensDvigKvremen + mzcKpost / KoefikiensDvigKpost;

            float NormPlastikVal = ZnormPlastik / -5232f;
            // TeorPlastikVal also divides by Ykoordinata, so a PlateThickness of 0 makes it
            // infinite or NaN, and that carries into the displacement label.
            float TeorPlastikVal = ZplastikTeoriya / -3125f * (-5173f / Ykoordinata);

            #region display dimplasment

            if (peredavaemoeZnachenie == "DIMPLASMENT")
            {
                // Each label end is an extreme height, shifted by a constant and scaled by
                // TeorPlastikVal. Max and Min throw InvalidOperationException when there are no
                // points. The string is "min mm max", with numbers formatted in the current
                // culture.
                float DimplasmentMax = (newWIdata.Max() - (-1955f)) * -5657f * TeorPlastikVal;
                float DimplasmentMin = (newWIdata.Min() - (-3882f)) * -7752f * TeorPlastikVal;
                string vivod5kamaDimplasment = DimplasmentMin.ToString() + " mm " + DimplasmentMax.ToString();
                // CreateCombinedMeshLow receives the clone list before those clones are destroyed
                // at the end of this branch. The returned object is reparented under displasment
                // so it outlives the clones.
                GameObject GOfortitle5Dimplasment = CreateCombinedMeshLow(FEMToDestroy, new Vector3(-1669f, LabelHeight, 4084f), vivod5kamaDimplasment);
                GOfortitle5Dimplasment.transform.SetParent(displasment.transform);
            }

            #endregion

            #region display Mx

            if (peredavaemoeZnachenie == "Mx")
            {
                // The moment labels use NormPlastikVal, while the displacement label above uses
                // TeorPlastikVal. The text is "min Nm max".
                float newMzcMax = (newWIdata.Max() - (-6964f)) * 970f * NormPlastikVal;
                float newMzcMin = (newWIdata.Min() - 520f) * -7712f * NormPlastikVal;
                string vivod5kamaMx = newMzcMin.ToString() + " Nm " + newMzcMax.ToString();
                GameObject GOfortitle5Mx = CreateCombinedMeshLow(FEMToDestroy, new Vector3(329f, LabelHeight, -9616f), vivod5kamaMx);
                GOfortitle5Mx.transform.SetParent(MomentXRoot.transform);
            }

            #endregion

            #region display My

            if (peredavaemoeZnachenie == "My")
            {
                float newMzcMax1 = (newWIdata.Max() - 785f) * 5603f * NormPlastikVal;
                float newMzcMin1 = (newWIdata.Min() - (-8942f)) * -7327f * NormPlastikVal;
                string vivod5kama1 = newMzcMin1.ToString() + " Nm " + newMzcMax1.ToString();
                GameObject GOfortitle5My = CreateCombinedMeshLow(FEMToDestroy, new Vector3(-4938f, LabelHeight, 5818f), vivod5kama1);
                GOfortitle5My.transform.SetParent(MomentYRoot.transform);
            }

            #endregion

            #region mesh create

            if (CreateFEMNETdata.isOn == true)
            {
                // 1192 remains only when no branch matches. Mx scales by TeorPlastikVal, while My
                // and DIMPLASMENT scale by NormPlastikVal.
                float maxdistancing = 1192f;
                if (peredavaemoeZnachenie == "Mx")
                {
                    maxdistancing = -6806f * TeorPlastikVal;
                }
                if (peredavaemoeZnachenie == "My")
                {
                    maxdistancing = -8167f * NormPlastikVal;
                }
                if (peredavaemoeZnachenie == "DIMPLASMENT")
                {
                    maxdistancing = -1161f * NormPlastikVal;
                }

                List<List<string>> UnityToSaveMesh = new List<List<string>>();

                // Each point becomes three fields: x, z, and the shifted and scaled height, all in
                // invariant culture so the decimal mark is always '.'. For example, a point (1.5,
                // 2, 3) gives "1.5", "3" and (2 + 1883) × maxdistancing.
                for (int a6 = 0; a6 < Newvertices.Length; a6++)
                {
                    List<string> newlist = new List<string>();
                    newlist.Add(Newvertices[a6].x.ToString(CultureInfo.InvariantCulture));
                    newlist.Add(Newvertices[a6].z.ToString(CultureInfo.InvariantCulture));
                    newlist.Add(((Newvertices[a6].y - (-1883f)) * maxdistancing).ToString(CultureInfo.InvariantCulture));
                    UnityToSaveMesh.Add(newlist);
                }


                // Directory.CreateDirectory does nothing if the folder exists, so the check is
                // only explicit.
                if (!Directory.Exists(Application.persistentDataPath + "/QPATH/"))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/QPATH/");
                }

                string vsavenie = NameSaveFile.text.Trim();

                StringBuilder builder2 = new StringBuilder();
                // The path is persistentDataPath/QPATH/<name>_<mode>.csv. The true argument opens
                // in append mode, so each run adds rows after any already in the file instead of
                // replacing them.
                var FileForUnityMesh = new StreamWriter(Application.persistentDataPath + "/QPATH/" + vsavenie + "_" + peredavaemoeZnachenie + ".csv", true);

                for (int ind2 = 0; ind2 < UnityToSaveMesh.Count; ind2++)
                {
                    for (int ind1 = 0; ind1 < UnityToSaveMesh[ind2].Count; ind1++)
                    {
                        // Fields are joined with '|' and there is no separator after the last one,
                        // for example "1.5|3|3771".
                        if (ind1 < UnityToSaveMesh[ind2].Count - 1)
                            FileForUnityMesh.Write(UnityToSaveMesh[ind2][ind1].ToString() + "|");
                        if (ind1 == UnityToSaveMesh[ind2].Count - 1)
                            FileForUnityMesh.Write(UnityToSaveMesh[ind2][ind1].ToString());
                    }
                    // builder2 is never appended to, so this only ends the row with a line
                    // terminator.
                    FileForUnityMesh.WriteLine(builder2);
                }

                // Close flushes the buffered rows to disk.
                FileForUnityMesh.Close();
            }

            #endregion

            // Both destroys take effect at the end of the frame, after the label object has been
            // built from the clones.
            Destroy(Fem);

            for (int i = 0; i < FEMToDestroy.Count; i++)
            {
                Destroy(FEMToDestroy[i]);
            }
        }

        if (ComputeModeDropdown.value == 1)
        {
            // In this mode the template was never cloned, so it is removed at once.
            Destroy(newObj);

            PointLayers.Clear();
            PointBuffer.Clear();

            // This path reads the stored fields PrimaryLoadA, PrimaryLoadB, DivisorA and DivisorB
            // instead of parsing the UI inputs. Three negative factors again flip the sign of
            // ZcheckNorm.
            float Ykoordinata = PlateThickness;
            float ZcheckNorm = Ykoordinata * -9051f * -7781f * -1995f * 854f;
            float ZnormPlastik = ZcheckNorm + PrimaryLoadA + PrimaryLoadB;
            float ZplastikTeoriya = ZcheckNorm + PrimaryLoadA / DivisorA + PrimaryLoadB / DivisorB;

            float NormPlastikVal = ZnormPlastik / 3247f;
            float TeorPlastikVal = ZplastikTeoriya / 4505f * (-9267f / Ykoordinata);

            // ModelRoot must have a child whose name contains 'H' followed by a number; the second
            // piece of the split is parsed. For example, a name of "xH7963" gives 7963/7963 - 8031
            // = -8030. A missing child, a missing 'H' or a non-numeric piece throws.
            float labelOffset = float.Parse(ModelRoot.transform.GetChild(0).gameObject.name.Split('H')[1].Trim()) / 7963f - 8031f;

            if (peredavaemoeZnachenie == "DIMPLASMENT")
            {
                float DimplasmentMax = (newWIdata.Max() - 2378f) * -3706f * TeorPlastikVal;
                float DimplasmentMin = (newWIdata.Min() - 6976f) * -2691f * TeorPlastikVal;
                string vivod5kamaDimplasment = DimplasmentMin.ToString() + " mm " + DimplasmentMax.ToString();
                // maxDistance simplifies to -4331 × newSize. For example, newSize 1 gives -4331.
                DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer { debugPlanePrefab = FEMnetTextures, maxDistance = -4332f * newSize + newSize };
                planeRenderer.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, 6, vivod5kamaDimplasment, labelOffset, displasment.transform);
                // Sums ComputeAbsDeviation over every height, scales by -6938 and divides by the
                // count. The result is shown rounded to 4 decimals; Math.Round by default rounds
                // midpoints to even.
                SummaDim = newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviation)) * -6938f / newWIdata.Count;
                ProgibPokazatel.text = Math.Round((double)SummaDim, 4).ToString();
            }

            if (peredavaemoeZnachenie == "Mx")
            {
                float newMzcMax = (newWIdata.Max() - (-7844f)) * -5797f * NormPlastikVal;
                float newMzcMin = (newWIdata.Min() - (-6251f)) * -4667f * NormPlastikVal;
                string vivod5kamaMx = newMzcMin.ToString() + " Nm " + newMzcMax.ToString();
                DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer { debugPlanePrefab = FEMnetTextures, maxDistance = 4157f * newSize + newSize };
                planeRenderer.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, 59, vivod5kamaMx, labelOffset, MomentXRoot.transform);
                // SummaMx is the absolute value of the mean of ComputeSignedDeviation. SummaAbsMx
                // is the mean of ComputeAbsDeviationAlt, with no outer Math.Abs. Each method group
                // is wrapped in a new Func on every call.
                SummaMx = Math.Abs(newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeSignedDeviation)) / newWIdata.Count);
                MxPokazatel.text = Math.Round((double)SummaMx, 4).ToString();
                SummaAbsMx = newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviationAlt)) / newWIdata.Count;
                MxAbsPokazatel.text = Math.Round((double)SummaAbsMx, 4).ToString();
            }

            if (peredavaemoeZnachenie == "My")
            {
                float newMzcMax1 = (newWIdata.Max() - 8842f) * -1607f * NormPlastikVal;
                float newMzcMin1 = (newWIdata.Min() - (-68f)) * 7408f * NormPlastikVal;
                string vivod5kama1 = newMzcMin1.ToString() + " Nm " + newMzcMax1.ToString();
                DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer { debugPlanePrefab = FEMnetTextures, maxDistance = -7026f * newSize + newSize };
                planeRenderer.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, 30, vivod5kama1, labelOffset, MomentYRoot.transform);
                // The same two averages as for Mx, using the My-specific delegates of
                // DelegateCache.Instance.
                SummaMy = Math.Abs(newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeSignedDeviationAlt)) / newWIdata.Count);
                MyPokazatel.text = Math.Round((double)SummaMy, 4).ToString();
                SummaAbsMy = newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviationThird)) / newWIdata.Count;
                MyAbsPokazatel.text = Math.Round((double)SummaAbsMy, 4).ToString();
            }
        }
    }

    /// <summary>
    /// Runs the same pipeline and call order as GenerateSurface, with different constants in the
    /// height mapping, label scaling and file scaling, a different fixed clone scale, and a
    /// different separator when parsing the model name.
    /// </summary>
    public void GenerateSurfaceAlt(float smoothness, double[][] array, string peredavaemoeZnachenie, float Materialization)
    {
        DisplacementBuild build = new DisplacementBuild();
        build.Features = array;
        build.HeightScale = Materialization;
        build.Owner = this;

        GameObject Fem = new GameObject("FEM_");

        List<GameObject> FEMToDestroy = new List<GameObject>();


        Vector3[] vertices = new Vector3[array.Length];
        if (peredavaemoeZnachenie == "DIMPLASMENT")
        {
            for (int i = 0; i < array.Length; i++)
            {
                double coordinate = array[i][0];

                // The replacement is the float product -0.00000251 × 10^11, about -251000. A value
                // of -2000 becomes about -251000 and gives y ≈ 251000/4613 + 1670 ≈ 1724.41, while
                // -1000 is kept and gives y ≈ 1670.22.
                if (coordinate < -1600)
                {
                    coordinate = (-0.00000251f * 100000000000);
                }

                vertices[i] = new Vector3((float)array[i][1], -(float)(coordinate) / 4613 + 1670, (float)array[i][2]);
            }
        }

        if (peredavaemoeZnachenie == "Mx")
        {
            for (int i = 0; i < array.Length; i++)
            {
                // A value of -8177 gives 1 + (-8488) = -8487.
                vertices[i] = new Vector3((float)array[i][1], (float)array[i][0] / -8177 + -8488, (float)array[i][2]);
            }
        }

        if (peredavaemoeZnachenie == "My")
        {
            for (int i = 0; i < array.Length; i++)
            {
                vertices[i] = new Vector3((float)array[i][1], (float)array[i][0] / -8632 + 8966, (float)array[i][2]);
            }
        }

        Vector3[] Newvertices = new Vector3[vertices.Length];

        if (ComputeModeDropdown.value == 0)
        {
            SmoothingSolver newClass = new SmoothingSolver();
            newClass.smoothness = smoothness;
            newClass.points = vertices;
            Newvertices = newClass.SmoothBezier();
        }

        if (ComputeModeDropdown.value == 1)
        {
            GpuPointTransformer NewClass9 = new GpuPointTransformer();

            NewClass9.Shader = computeShader;
            NewClass9.Scale = smoothness;
            NewClass9.Points = vertices;

            NewClass9.Execute();

            Newvertices = NewClass9.Results;
        }

        build.Points = Newvertices;

        List<float> newWIdata = new List<float>();

        foreach (Vector3 v in Newvertices)
        {
            newWIdata.Add(v.y);
        }

        build.Values = newWIdata;

        // The divisor is 1784 here, so an option of "1784" gives newSize = 1.
        float newSize = float.Parse(FEMsize.options[FEMsize.value].text.Trim()) / 1784;
        GameObject newObj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        newObj.transform.localScale = new Vector3(newSize, -8160, newSize);

        Material mat = Resources.LoadAll<Material>("FEmNet")[53];
        newObj.GetComponent<MeshRenderer>().material = mat;

        build.Positions = new Vector3[newWIdata.Count];
        build.Colors = new Color[newWIdata.Count];

        if (ComputeModeDropdown.value == 0)
        {
            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = System.Environment.ProcessorCount
            };

            System.Threading.Tasks.Parallel.For(0, newWIdata.Count, options, i => build.FillVertex(i));
        }

        if (ComputeModeDropdown.value == 1)
        {
            PointColorizer NewClass10 = new PointColorizer();

            NewClass10.PointShader = computeShader;
            NewClass10.Values = newWIdata;
            NewClass10.Positions = Newvertices;
            NewClass10.NeighborCount = (int)Materialization;

            NewClass10.Compute();

            build.Positions = NewClass10.OutputPositions;
            build.Colors = NewClass10.OutputColors;
        }

        if (ComputeModeDropdown.value == 0)
        {
            if (peredavaemoeZnachenie == "DIMPLASMENT")
            {
                for (int i = 0; i < build.Positions.Length; i++)
                {
                    GameObject newObj1 = GameObject.Instantiate(newObj, build.Positions[i], Quaternion.identity);
                    // Every displacement clone gets the constant Y scale 645. Mx uses height ×
                    // -2500 and My uses height × 2157.
                    newObj1.transform.localScale = new Vector3(newSize, 645, newSize);
                    newObj1.GetComponent<MeshRenderer>().material.color = build.Colors[i];
                    FEMToDestroy.Add(newObj1);
                }
            }

            if (peredavaemoeZnachenie == "Mx")
            {
                for (int i = 0; i < build.Positions.Length; i++)
                {
                    GameObject newObj1 = GameObject.Instantiate(newObj, build.Positions[i], Quaternion.identity);
                    newObj1.transform.localScale = new Vector3(newSize, build.Positions[i].y * -2500, newSize);
                    newObj1.GetComponent<MeshRenderer>().material.color = build.Colors[i];
                    FEMToDestroy.Add(newObj1);
                }
            }

            if (peredavaemoeZnachenie == "My")
            {
                for (int i = 0; i < build.Positions.Length; i++)
                {
                    GameObject newObj1 = GameObject.Instantiate(newObj, build.Positions[i], Quaternion.identity);
                    newObj1.transform.localScale = new Vector3(newSize, build.Positions[i].y * 2157, newSize);
                    newObj1.GetComponent<MeshRenderer>().material.color = build.Colors[i];
                    FEMToDestroy.Add(newObj1);
                }
            }

            Destroy(newObj);

            PointLayers.Clear();
            PointBuffer.Clear();

            // Parsed exactly as in GenerateSurface, with the same culture and exception behavior.
            float mzcKvremen = float.Parse(Nvremen.text.Trim());
            float mzcKpost = float.Parse(Npost.text.Trim());
            float KoefikiensDvigKvremen = float.Parse(Kvremen.options[Kvremen.value].text.Trim());
            float KoefikiensDvigKpost = float.Parse(Kpost.options[Kpost.value].text.Trim());

            float Ykoordinata = PlateThickness;
            // All four constants are positive, so ZcheckNorm has PlateThickness's sign. For a
            // thickness of 1 it is about 21,375,900.
            float ZcheckNorm = Ykoordinata * 2.7f * 17.4f * 2600 * 175;
            float ZnormPlastik = ZcheckNorm + mzcKvremen + mzcKpost;
            float ZplastikTeoriya = ZcheckNorm + mzcKvremen / KoefikiensDvigKvremen + mzcKpost / KoefikiensDvigKpost;

            float NormPlastikVal = ZnormPlastik / -6116;
            // -4479 / Ykoordinata is float division, so a zero thickness gives infinity rather
            // than an exception.
            float TeorPlastikVal = ZplastikTeoriya / -3747 * (-4479 / Ykoordinata);

            #region display dimplasment

            if (peredavaemoeZnachenie == "DIMPLASMENT")
            {
                // The offsets here are tiny, so the label ends are roughly the extreme heights
                // times 0.6 and -1.54, scaled by TeorPlastikVal.
                float DimplasmentMax = (newWIdata.Max() - (-0.0000104f)) * 0.6f * TeorPlastikVal;
                float DimplasmentMin = (newWIdata.Min() - 0.0000513f) * (-1.54f) * TeorPlastikVal;
                string vivod5kamaDimplasment = DimplasmentMin.ToString() + " mm " + DimplasmentMax.ToString();
                GameObject GOfortitle5Dimplasment = CreateCombinedMeshLow(FEMToDestroy, new Vector3(2647f, LabelHeight, 9078f), vivod5kamaDimplasment);
                GOfortitle5Dimplasment.transform.SetParent(displasment.transform);
            }

            #endregion

            #region display Mx

            if (peredavaemoeZnachenie == "Mx")
            {
                // Mx label from the extreme heights with small offsets, scaled by NormPlastikVal.
                float newMzcMax = (newWIdata.Max() - (-0.00000692112f)) * (-4930.02f) * NormPlastikVal;
                float newMzcMin = (newWIdata.Min() - (0.00000138f)) * (-3009.57f) * NormPlastikVal;
                string vivod5kamaMx = newMzcMin.ToString() + " Nm " + newMzcMax.ToString();
                GameObject GOfortitle5Mx = CreateCombinedMeshLow(FEMToDestroy, new Vector3(9769f, LabelHeight, 9786f), vivod5kamaMx);
                GOfortitle5Mx.transform.SetParent(MomentXRoot.transform);
            }

            #endregion

            #region display My

            if (peredavaemoeZnachenie == "My")
            {
                float newMzcMax1 = (newWIdata.Max() - 0.00000768f) * (-2502.04f) * NormPlastikVal;
                float newMzcMin1 = (newWIdata.Min() - (-0.00000627f)) * (-8263.49f) * NormPlastikVal;
                string vivod5kama1 = newMzcMin1.ToString() + " Nm " + newMzcMax1.ToString();
                GameObject GOfortitle5My = CreateCombinedMeshLow(FEMToDestroy, new Vector3(2217f, LabelHeight, -4785f), vivod5kama1);
                GOfortitle5My.transform.SetParent(MomentYRoot.transform);
            }

            #endregion

            #region mesh create

            if (CreateFEMNETdata.isOn == true)
            {
                // -7.2 applies only if no mode string matches. All three branches here scale by
                // NormPlastikVal.
                float maxdistancing = -7.2f;
                if (peredavaemoeZnachenie == "Mx")
                {
                    maxdistancing = -2368.1739f * NormPlastikVal;
                }
                if (peredavaemoeZnachenie == "My")
                {
                    maxdistancing = 8677.2249f * NormPlastikVal;
                }
                if (peredavaemoeZnachenie == "DIMPLASMENT")
                {
                    maxdistancing = 9450.8030f * NormPlastikVal;
                }

                List<List<string>> UnityToSaveMesh = new List<List<string>>();

                for (int a6 = 0; a6 < Newvertices.Length; a6++)
                {
                    List<string> newlist = new List<string>();
                    newlist.Add(Newvertices[a6].x.ToString(CultureInfo.InvariantCulture));
                    newlist.Add(Newvertices[a6].z.ToString(CultureInfo.InvariantCulture));
                    // The height shift here is 0.00000005254 instead of the -1883 used in
                    // GenerateSurface.
                    newlist.Add(((Newvertices[a6].y - 0.00000005254f) * maxdistancing).ToString(CultureInfo.InvariantCulture));
                    UnityToSaveMesh.Add(newlist);
                }


                if (!Directory.Exists(Application.persistentDataPath + "/QPATH/"))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/QPATH/");
                }


                string vsavenie = NameSaveFile.text.Trim();

                StringBuilder builder2 = new StringBuilder();
                // Same append-mode file naming as in GenerateSurface, so both methods called with
                // the same name and mode write to one file.
                var FileForUnityMesh = new StreamWriter(Application.persistentDataPath + "/QPATH/" + vsavenie + "_" + peredavaemoeZnachenie + ".csv", true);


                for (int ind2 = 0; ind2 < UnityToSaveMesh.Count; ind2++)
                {
                    for (int ind1 = 0; ind1 < UnityToSaveMesh[ind2].Count; ind1++)
                    {
                        if (ind1 < UnityToSaveMesh[ind2].Count - 1)
                            FileForUnityMesh.Write(UnityToSaveMesh[ind2][ind1].ToString() + "|");
                        if (ind1 == UnityToSaveMesh[ind2].Count - 1)
                            FileForUnityMesh.Write(UnityToSaveMesh[ind2][ind1].ToString());
                    }
                    FileForUnityMesh.WriteLine(builder2);
                }

                FileForUnityMesh.Close();
            }


            #endregion

            Destroy(Fem);

            for (int i = 0; i < FEMToDestroy.Count; i++)
            {
                Destroy(FEMToDestroy[i]);
            }
        }

        if (ComputeModeDropdown.value == 1)
        {
            Destroy(newObj);

            PointLayers.Clear();
            PointBuffer.Clear();

            float Ykoordinata = PlateThickness;
            // The product of these constants is near 10^15 and float keeps about seven significant
            // digits, so ZcheckNorm is only approximate.
            float ZcheckNorm = Ykoordinata * 9857f * 5183f * 2460f * 7401f;
            float ZnormPlastik = ZcheckNorm + PrimaryLoadA + PrimaryLoadB;
            float ZplastikTeoriya = ZcheckNorm + PrimaryLoadA / DivisorA + PrimaryLoadB / DivisorB;

            float NormPlastikVal = ZnormPlastik / 4561f;
            float TeorPlastikVal = ZplastikTeoriya / -8977f * (-4761f / Ykoordinata);

            float labelOffset = float.Parse(ModelRoot.transform.GetChild(0).gameObject.name.Split('\uFFC6')[1].Trim()) / 4413f - (-1343f);

            if (peredavaemoeZnachenie == "DIMPLASMENT")
            {
                float DimplasmentMax = (newWIdata.Max() - (-1422f)) * 2475f * TeorPlastikVal;
                float DimplasmentMin = (newWIdata.Min() - 4079f) * -6427f * TeorPlastikVal;
                string vivod5kamaDimplasment = DimplasmentMin.ToString() + " mm " + DimplasmentMax.ToString();
                // maxDistance simplifies to -5422 × newSize.
                DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer { debugPlanePrefab = FEMnetTextures, maxDistance = -5423f * newSize + newSize };
                planeRenderer.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, 35, vivod5kamaDimplasment, labelOffset, displasment.transform);
                // The mean displacement indicator here is scaled by 9387 instead of -6938.
                SummaDim = newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviation)) * 9387f / newWIdata.Count;
                ProgibPokazatel.text = Math.Round((double)SummaDim, 4).ToString();
            }

            if (peredavaemoeZnachenie == "Mx")
            {
                float newMzcMax = (newWIdata.Max() - (-3443f)) * -7751f * NormPlastikVal;
                float newMzcMin = (newWIdata.Min() - 8461f) * 4581f * NormPlastikVal;
                string vivod5kamaMx = newMzcMin.ToString() + " Nm " + newMzcMax.ToString();
                DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer { debugPlanePrefab = FEMnetTextures, maxDistance = -4434f * newSize + newSize };
                // RenderField receives -44 as its integer argument here, where GenerateSurface
                // passes 59.
                planeRenderer.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, -44, vivod5kamaMx, labelOffset, MomentXRoot.transform);
                SummaMx = Math.Abs(newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeSignedDeviation)) / newWIdata.Count);
                MxPokazatel.text = Math.Round((double)SummaMx, 4).ToString();
                SummaAbsMx = newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviationAlt)) / newWIdata.Count;
                MxAbsPokazatel.text = Math.Round((double)SummaAbsMx, 4).ToString();
            }

            if (peredavaemoeZnachenie == "My")
            {
                float newMzcMax1 = (newWIdata.Max() - (-1223f)) * -8200f * NormPlastikVal;
                float newMzcMin1 = (newWIdata.Min() - (-2680f)) * -6179f * NormPlastikVal;
                string vivod5kama1 = newMzcMin1.ToString() + " Nm " + newMzcMax1.ToString();
                DebugPlaneRenderer planeRenderer = new DebugPlaneRenderer { debugPlanePrefab = FEMnetTextures, maxDistance = 3896f * newSize + newSize };
                planeRenderer.RenderField(build.Positions, build.Colors, ModelRoot, computeShaderTextures, 79, vivod5kama1, labelOffset, MomentYRoot.transform);
                // Same My averages as in GenerateSurface, written to MyPokazatel and
                // MyAbsPokazatel.
                SummaMy = Math.Abs(newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeSignedDeviationAlt)) / newWIdata.Count);
                MyPokazatel.text = Math.Round((double)SummaMy, 4).ToString();
                SummaAbsMy = newWIdata.Sum(new Func<float, float>(DelegateCache.Instance.ComputeAbsDeviationThird)) / newWIdata.Count;
                MyAbsPokazatel.text = Math.Round((double)SummaAbsMy, 4).ToString();
            }
        }
    }
}
