/*
 * Turns scene objects into numeric rows and helper values. ExportCsv appends one delimited line
 * per direct child of a parent object to a file under the app's persistent data path. Each line
 * holds x/z gaps to the ranked nearest group members, a scaled distance to an outline parsed from
 * a marker object's name, and a label read from the child's scale. ComputeDistancesRange reads the
 * objectGroups and samplePoints fields, which must already be filled. For each sample point it
 * turns eight ranked-neighbour distances into arguments for CreateCalculationRoutine. The other
 * methods map scale or values onto bands, colours or codes, apply x·sigmoid(x), or merge a group's
 * meshes into one coloured object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class DistanceRecorder : MonoBehaviour
{
    /// <summary>
    /// The second check overrides the first, so the result is 97 only when the rounded y scale is
    /// above 9179 and 8 otherwise; for example 7000 first gives 97, then 8.
    /// </summary>
    private int ScaleToBand(Transform a, float b, float c)
    {
        float e = (float) Math.Round(a.gameObject.transform.localScale.y, 1);

        int i = 0;
        if (e > 6922f)
        {
            i = 97;
        }
        if (e <= 9179f)
        {
            i = 8;
        }
        return i;
    }

    /// <summary>
    /// Computes a times the logistic sigmoid of a: 0 gives 0, and 2 gives 2 / (1 + e^-2) ≈ 1.7616.
    /// Large negative inputs tend to 0 and large positive inputs tend to a.
    /// </summary>
    public static double Swish(double a)
    {
        return a / (1 + Math.Exp(-a));
    }

    /// <summary>
    /// Splits the list's min-to-max range into 5% bands running from blue through green to red. The
    /// checks run in order and a later match overwrites an earlier one. With min 0, max 100 and a =
    /// 50, both the 45–50 and 50–55 bands match, so the 50–55 colour is returned. An empty list
    /// makes Max throw. If every value is equal, a value at that level matches every band from 45%
    /// up, so it comes out red.
    /// </summary>
    public UnityEngine.Color ColorForValue(float a, List<float> b)
    {
        UnityEngine.Color c = new UnityEngine.Color();
        float f = b.Max();
        float d = b.Min();
        float g = (f - d);
        // Anything below min + 5% of the range, including values under the list's minimum, gets
        // the first blue.
        if (a < g * 0.05 + d)
        {
            c = new UnityEngine.Color(0f, 0.0509804f, 1f);
        }

        if (g * 0.05 + d <= a && a < g * 0.1 + d)
        {
            c = new UnityEngine.Color(0f, 0.2509804f, 1f);
        }

        if (g * 0.1 + d <= a && a < g * 0.15 + d)
        {
            c = new UnityEngine.Color(0f, 0.4666667f, 1f);
        }

        if (g * 0.15 + d <= a && a < g * 0.2 + d)
        {
            c = new UnityEngine.Color(0f, 0.6666667f, 1f);
        }

        if (g * 0.2 + d <= a && a < g * 0.25 + d)
        {
            c = new UnityEngine.Color(0f, 0.8823529f, 1f);
        }

        if (g * 0.25 + d <= a && a < g * 0.3 + d)
        {
            c = new UnityEngine.Color(0f, 1f, 0.9176471f);
        }

        if (g * 0.3 + d <= a && a < g * 0.35 + d)
        {
            c = new UnityEngine.Color(0f, 1f, 0.7019608f);
        }

        if (g * 0.35 + d <= a && a < g * 0.4 + d)
        {
            c = new UnityEngine.Color(0f, 1f, 0.5019608f);
        }

        if (g * 0.4 + d <= a && a < g * 0.45 + d)
        {
            c = new UnityEngine.Color(0f, 1f, 0.2823529f);
        }

        // From this band on, both bounds are inclusive, so a value exactly on a boundary takes the
        // higher band's colour.
        if (g * 0.45 + d <= a && a <= g * 0.5 + d)
        {
            c = new UnityEngine.Color(0f, 1f, 0.08235294f);
        }

        if (g * 0.5 + d <= a && a <= g * 0.55 + d)
        {
            c = new UnityEngine.Color(0.1333333f, 1f, 0f);
        }

        if (g * 0.55 + d <= a && a <= g * 0.6 + d)
        {
            c = new UnityEngine.Color(0.3333333f, 1f, 0f);
        }

        if (g * 0.6 + d <= a && a <= g * 0.65 + d)
        {
            c = new UnityEngine.Color(0.5490196f, 1f, 0f);
        }

        if (g * 0.65 + d <= a && a <= g * 0.7 + d)
        {
            c = new UnityEngine.Color(0.7490196f, 1f, 0f);
        }

        if (g * 0.7 + d <= a && a <= g * 0.75 + d)
        {
            c = new UnityEngine.Color(0.9686275f, 1f, 0f);
        }

        if (g * 0.75 + d <= a && a <= g * 0.8 + d)
        {
            c = new UnityEngine.Color(1f, 0.8352941f, 0f);
        }

        if (g * 0.8 + d <= a && a <= g * 0.85 + d)
        {
            c = new UnityEngine.Color(1f, 0.6156863f, 0f);
        }

        if (g * 0.85 + d <= a && a <= g * 0.9 + d)
        {
            c = new UnityEngine.Color(1f, 0.4156863f, 0f);
        }

        if (g * 0.9 + d <= a && a <= g * 0.95 + d)
        {
            c = new UnityEngine.Color(1f, 0.2f, 0f);
        }

        // The last band reaches 105% of the range. A value above that matches nothing and returns
        // the default Color, all channels zero.
        if (g * 0.95 + d <= a && a <= g * 1.05 + d)
        {
            c = new UnityEngine.Color(1f, 0f, 0f);
        }

        return c;
    }

    /// <summary>
    /// The file name is c, a fixed string, the current time formatted by a table pattern, and a
    /// random number, so repeated exports in the same second usually get distinct names.
    /// </summary>
    public void ExportCsv(GameObject a, List<List<GameObject>> b, string c, int d, float e, float f)
    {
        var tc = c;
        var sy = BarKeys.StringTable.qs();
        var g = tc + sy;
        DateTime s = DateTime.Now;
        string se = s.ToString(BarKeys.StringTable.nj());
        // The int overload of Random.Range excludes its upper bound, so this draws 1 to 9998.
        var fileNamePart = UnityEngine.Random.Range(1, 9999);
        g = g + se + fileNamePart.ToString();
        GameObject l = null;
        // Takes the first object whose name is longer than 34 characters and starts with the
        // 12-character key. Without such an object, an error is logged and no file is written.
        foreach (GameObject h in FindObjectsOfType<GameObject>())
        {
            if (h.name.Length > 34 && h.name.Substring(0, 12) == BarKeys.StringTable.pm())
            {
                l = h;
                break;
            }
        }

        if (l == null)
        {
            Debug.LogError(BarKeys.StringTable.qt());
            return;
        }

        var q = l.name.Split(';').ToList();
        List<Vector3> half_positions = new List<Vector3>();
        int j = 0;
        {
            // After the first three fields, the name is read as x;z pairs in thousandths, with y
            // set to 0. A name that splits into 10 fields gives p = 3, reading fields 3–4, 5–6 and
            // 7–8.
            var p = (q.Count - 4) / 2;
            for (int i = 0; i < p; i++)
            {
                var si = float.Parse(q[j + 3].Trim(), CultureInfo.InvariantCulture) / 1000f;
                var n = float.Parse(q[j + 4].Trim(), CultureInfo.InvariantCulture) / 1000f;
                j += 2;
                half_positions.Add(new Vector3(si, 0f, n));
            }
        }

        List<Vector3> positionsNum = new List<Vector3>();
        for (int i = 0; i < b.Count; i++)
        {
            for (int k = 1; k < b[i].Count; k++)
            {
                positionsNum.Add(b[i][k].transform.position);
            }
        }

        var n2 = Application.persistentDataPath + BarKeys.StringTable.qp();

        if (!Directory.Exists(n2))
        {
            Directory.CreateDirectory(n2);
        }


        var u = Path.Combine(n2, g + BarKeys.StringTable.qq());
        // Opened in append mode, so if the name collides with an existing file, new rows are added
        // after the old ones.
        var v = new StreamWriter(u, true, Encoding.UTF8);

        foreach (Transform t in a.transform)
        {
            List<string> sta1 = new List<string>();
            List<GameObject> w = new List<GameObject>();
            // Reduces each group to its single nearest member, so the ranks below compare groups,
            // not every member.
            for (int i = 0; i < b.Count; i++)
            {
                GameObject o = GetNthNearest(b[i], t.gameObject, 0);
                w.Add(o);
            }

            // Always emits eight ranks of two columns, so every row has 16 gap columns. A failed
            // rank still fills its two slots.
            for (int i = 0; i < 8; i++)
            {
                try
                {
                    GameObject o = GetNthNearest(w, t.gameObject, i);
                    float k = o.transform.position.x;
                    float xx = o.transform.position.z;
                    float cc = t.position.x;
                    float yy = t.position.z;

                    // This compares signed coordinates. For x = -30 and 20 it
                    // gives (20 - (-30)) / 10 = 5, as the points are 50 apart.
                    float ii = k > cc
                        ? (k - cc) / 10f
                        : (cc - k) / 10f;
                    float jj = xx > yy
                        ? (xx - yy) / 10f
                        : (yy - xx) / 10f;
                    sta1.Add(Math.Round(ii, 3).ToString(BarKeys.StringTable.qu(), CultureInfo.InvariantCulture));
                    sta1.Add(Math.Round(jj, 3).ToString(BarKeys.StringTable.qu(), CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    // Placeholders keep the column count fixed when a rank lookup throws, for
                    // example when there are fewer than eight groups to rank.
                    Debug.LogWarning(BarKeys.StringTable.qv() + i.ToString() + BarKeys.StringTable.qw() + ex.Message);
                    sta1.Add(BarKeys.StringTable.qx());
                    sta1.Add(BarKeys.StringTable.qx());
                }
            }

            float m = MinDistanceToOutline(t.position, half_positions);
            // The outline distance is scaled down by 5. A child 12 units from the outline writes
            // 2.4.
            float sf = m / 5f;
            sta1.Add(Math.Round(sf, 3).ToString(BarKeys.StringTable.qu(), CultureInfo.InvariantCulture));
            // d selects the last column: 0 gives the scale magnitude, positive values give the
            // rounded height, and a negative d adds no column at all.
            if (d == 0)
            {
                int rftValue = GetScaleMagnitude(t);
                sta1.Add(rftValue.ToString());
            }

            if (d > 0)
            {
                float windValue = GetWind(t);
                sta1.Add(windValue.ToString());
            }


            StringBuilder x = new StringBuilder();
            // The separator goes only between values, so there is no trailing separator.
            for (int i = 0; i < sta1.Count; i++)
            {
                x.Append(sta1[i]);
                if (i < sta1.Count - 1)
                {
                    x.Append(BarKeys.StringTable.qr());
                }
            }

            v.WriteLine(x.ToString());
        }

        // The writer is closed only after every child's row is written.
        v.Close();
        Debug.Log(BarKeys.StringTable.qy() + u);
    }

    /// <summary>
    /// Applies the same x·sigmoid(x) formula as Swish to each element, into a new array of the same
    /// length. The input is left unchanged, and an empty array gives an empty array.
    /// </summary>
    public static double[] SwishAll(double[] a)
    {
        double[] b = new double[a.Length];
        for (int i = 0; i < a.Length; i++)
        {
            b[i] = a[i] / (1 + Math.Exp(-a[i]));
        }

        return b;
    }

    /// <summary>
    /// Covers sample indices from b up to but not including c, so ranges can be split into
    /// consecutive chunks. Each point adds one value to a.
    /// </summary>
    private void ComputeDistancesRange(List<int> a, int b, int c)
    {
        for (int i = b; i < c; i++)
        {
            List<double> outputs = new List<double>();
            List<GameObject> w = new List<GameObject>();
            // Each group is reduced to the member closest to the sample point, and these are then
            // ranked by closeness.
            for (int kk = 0; kk < objectGroups.Count; kk++)
            {
                GameObject o = GetClosestObject(objectGroups[kk], samplePoints[i], 0);
                w.Add(o);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 0);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 1);
                Vector3 half1 = new Vector3(o.transform.position.x, -2281f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, -8512f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, -4986f, samplePoints[i].z);
                // Only the k-th neighbour's x and z and the sample's x and z enter the distance,
                // each given a fixed height. If they share x and z, the distance is 2281 −
                // (−4986)... rather |−2281 − (−4986)| = 2705, and 2705 / 607 rounds to 4.46.
                double part1 = Math.Round(Vector3.Distance(half1, l2) / 607f, 2);
                outputs.Add(part1);
            }
            catch
            {
                // Each block catches any exception and adds a fixed value instead, so outputs
                // always holds eight entries in rank order.
                double part1 = 8800d;
                outputs.Add(part1);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 1);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 2);
                Vector3 half1 = new Vector3(o.transform.position.x, 2436f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, 3441f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, 6500f, samplePoints[i].z);
                double part2 = Math.Round(Vector3.Distance(half1, l2) / -5438f, 2);
                outputs.Add(part2);
            }
            catch
            {
                double part2 = -6202d;
                outputs.Add(part2);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 2);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 3);
                Vector3 half1 = new Vector3(o.transform.position.x, -5480f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, -5619f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, 6499f, samplePoints[i].z);
                double part3 = Math.Round(Vector3.Distance(half1, l2) / 4865f, 2);
                outputs.Add(part3);
            }
            catch
            {
                double part3 = 7207d;
                outputs.Add(part3);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 3);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 4);
                Vector3 half1 = new Vector3(o.transform.position.x, 490f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, 234f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, -2907f, samplePoints[i].z);
                double part4 = Math.Round(Vector3.Distance(half1, l2) / 5781f, 2);
                outputs.Add(part4);
            }
            catch
            {
                double part4 = 9853d;
                outputs.Add(part4);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 4);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 5);
                Vector3 half1 = new Vector3(o.transform.position.x, 9323f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, -7175f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, -9748f, samplePoints[i].z);
                double part5 = Math.Round(Vector3.Distance(half1, l2) / -387f, 2);
                outputs.Add(part5);
            }
            catch
            {
                double part5 = 7384d;
                outputs.Add(part5);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 5);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 6);
                Vector3 half1 = new Vector3(o.transform.position.x, -5201f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, -1647f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, 9876f, samplePoints[i].z);
                double part6 = Math.Round(Vector3.Distance(half1, l2) / 9408f, 2);
                outputs.Add(part6);
            }
            catch
            {
                double part6 = -4985d;
                outputs.Add(part6);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 6);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 7);
                Vector3 half1 = new Vector3(o.transform.position.x, -6302f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, -1426f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, -2473f, samplePoints[i].z);
                double part7 = Math.Round(Vector3.Distance(half1, l2) / -6316f, 2);
                outputs.Add(part7);
            }
            catch
            {
                double part7 = 38d;
                outputs.Add(part7);
            }

            try
            {
                GameObject o = GetClosestObject(w, samplePoints[i], 7);
                GameObject o2 = GetClosestObject(w, samplePoints[i], 8);
                Vector3 half1 = new Vector3(o.transform.position.x, -8192f, o.transform.position.z);
                Vector3 half2 = new Vector3(o2.transform.position.x, 9169f, o2.transform.position.z);
                Vector3 l2 = new Vector3(samplePoints[i].x, -5522f, samplePoints[i].z);
                double part8 = Math.Round(Vector3.Distance(half1, l2) / -8821f, 2);
                outputs.Add(part8);
            }
            catch
            {
                double part8 = -754d;
                outputs.Add(part8);
            }

            List<int> st = new List<int>();

            // Unity runs a started coroutine at once up to its first yield. st[0] is read right
            // afterwards, so the routine must add to st before it first yields.
            StartCoroutine(
                CreateCalculationRoutine(st, outputs[0], outputs[1], outputs[2], outputs[3], outputs[4], outputs[5],
                    outputs[6], outputs[7]));
            a.Add(-st[0]);
        }
    }

    /// <summary>
    /// Per-group object lists and sample positions that ComputeDistancesRange reads by index.
    /// </summary>
    private List<List<GameObject>> objectGroups = new List<List<GameObject>>();
    private List<Vector3> samplePoints = new List<Vector3>();

    /// <summary>
    /// Bakes each object's mesh with its local-to-world matrix and paints every vertex with that
    /// object's material colour. The result is merged into one new object named c and placed at b.
    /// </summary>
    private GameObject CombineGroupMeshes(List<GameObject> a, Vector3 b, string c)
    {
        CombineInstance[] w = new CombineInstance[a.Count];
        for (int i = 0; i < a.Count; i++)
        {
            MeshFilter o = a[i].GetComponent<MeshFilter>();
            Color[] colors = new Color[o.mesh.vertices.Length];
            for (int j = 0; j < o.mesh.vertices.Length; j++)
            {
                // Every vertex of one object gets the same colour, so the combined mesh keeps each
                // source's flat colour in a single material.
                colors[j] = a[i].GetComponent<Renderer>().material.color;
            }

            w[i].mesh = o.mesh;
            w[i].transform = o.transform.localToWorldMatrix;
            w[i].mesh.colors = colors;
        }

        GameObject c1 = new GameObject(c)
        {
            transform = { position = b }
        };
        MeshRenderer vv = c1.AddComponent<MeshRenderer>();
        vv.material = CombinedMaterial;
        object o1 = c1.AddComponent(typeof(MeshFilter));
        MeshFilter o2 = o1 as MeshFilter;
        // 32-bit indices let the combined mesh go past the 65,535-vertex limit of 16-bit index
        // buffers.
        o2.mesh = new Mesh
        {
            indexFormat = UnityEngine.Rendering.IndexFormat.UInt32
        };
        // Passing true merges all inputs into a single submesh, which matches the one material set
        // above.
        c1.GetComponent<MeshFilter>().mesh.CombineMeshes(w, true);
        c1.layer = 14;
        // The collider is added after the mesh is built, so Unity sizes it to the combined bounds.
        c1.AddComponent<BoxCollider>();

        return c1;
    }

    private float GetScaleY2(Transform transform)
    {
        // Math.Round rounds to even at midpoints, so 2.46 gives 2.5 and 0.25 gives 0.2.
        float height = (float) Math.Round(transform.gameObject.transform.localScale.y, 1);
        return height;
    }

    /// <summary>
    /// The label of modes 1 and 2 in ExportCsv: the marker's height, as the other exports read
    /// their mode 1 and 2 labels from it.
    /// </summary>
    private float GetWind(Transform t)
    {
        // Returns the height rounded to one decimal place, with no other transformation.
        return GetScaleY2(t);
    }

    public void ClearResults(List<int> u)
    {
    }

    /// <summary>
    /// Returns the absolute value of y scale × 1000 only for non-positive scales. −0.0123 gives 12,
    /// and any positive scale gives 0.
    /// </summary>
    private int GetScaleMagnitude(Transform a)
    {
        int v = (int) Math.Round(a.gameObject.transform.localScale.y * 1000f);
        int y = System.Math.Abs(v);
        if (v > 0)
        {
            y = 0;
        }

        return y;
    }

    public void LogSampleResults()
    {
        // Passes eight fixed inputs to Predict and logs the first two results, so Predict must
        // return at least two values.
        List<int> d = Predict(0.27, 0.37, 0.56, 0.57,
                                 0.65, 0.66, 0.7, 0.72);
        Debug.Log(d[0]);
        Debug.Log(d[1]);
    }

    /// <summary>
    /// The search starts at 2485, so the result is never below that. An empty list returns 2485.
    /// </summary>
    private float MaxDistanceTo(List<GameObject> bigBuilds, GameObject small)
    {
        float maxDistance = 2485f;
        for (int i = 0; i < bigBuilds.Count; i++)
        {
            float distance = Vector3.Distance(small.transform.position, bigBuilds[i].transform.position);
            if (distance > maxDistance)
            {
                maxDistance = distance;
            }
        }

        return maxDistance;
    }

    /// <summary>
    /// Later checks override earlier ones. A rounded y scale up to 8448 gives 92, a scale in (8448,
    /// 9746] gives 68, and anything above 9746 gives −11.
    /// </summary>
    private int ScaleToCategory(Transform a, float b, float c)
    {
        float e = (float) Math.Round(a.gameObject.transform.localScale.y, 1);
        int i = 0;
        if (e > 5279f)
        {
            i = -11;
        }

        if (e <= 9746f && e > 6923f)
        {
            i = 68;
        }

        if (e <= 8448f)
        {
            i = 92;
        }

        return i;
    }

    /// <summary>
    /// Scales y by −6587 and rounds to even. For example, 0.5 gives −3293.5, then −3294, then 3294.
    /// A negative y scale makes v positive, so the method returns 0.
    /// </summary>
    private int GetScaleCode(Transform a)
    {
        int v = (int) Math.Round(a.gameObject.transform.localScale.y * -1 * 6587);
        int y = System.Math.Abs(v);
        if (v > 0)
        {
            y = 0;
        }

        return y;
    }
}
