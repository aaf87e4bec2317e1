/*
 * Chart and mesh helpers for the controller: code-to-value lookup tables, point and polygon
 * distance queries, parsing of coordinate pairs packed into a scene object's name, and a parallel
 * feature-matrix builder. ComputeNodeMatrix and ComputeNodeMatrixFromCsv locate a grid object by
 * its name prefix and parse sample points from that name. They pass those points, the supplied
 * point windows and a snapshot of PointBuffer to a FeatureBuilder, whose BuildFeatures runs over
 * an index range on two threads. Other methods drive the UI: showing one chart panel, filling
 * twenty axis labels from two values, stacking copies of prefixed objects upward and starting the
 * weight upload. NodeGridObject, BaseSpacing, SpacingStep and SavedIndex are shared fields written
 * here and read by other methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FemNetController : MonoBehaviour
{
    /// <summary>
    /// Maps a numeric code to a signed integer by exact equality. Codes 0 to 20 return themselves
    /// and codes 21 to 29 return -1 to -9, so 23 gives -3. Any other value, including a fractional
    /// one such as 2.5, falls through to the default 0, which cannot be told apart from code 0.
    /// </summary>
    int ToSignedIndex(double a)
    {
        int k = 0;
        if (a == 0) { k = 0; }
        if (a == 1) { k = 1; }
        if (a == 2) { k = 2; }
        if (a == 3) { k = 3; }
        if (a == 4) { k = 4; }
        if (a == 5) { k = 5; }
        if (a == 6) { k = 6; }
        if (a == 7) { k = 7; }
        if (a == 8) { k = 8; }
        if (a == 9) { k = 9; }
        if (a == 10) { k = 10; }
        if (a == 11) { k = 11; }
        if (a == 12) { k = 12; }
        if (a == 13) { k = 13; }
        if (a == 14) { k = 14; }
        if (a == 15) { k = 15; }
        if (a == 16) { k = 16; }
        if (a == 17) { k = 17; }
        if (a == 18) { k = 18; }
        if (a == 19) { k = 19; }
        if (a == 20) { k = 20; }
        if (a == 21) { k = -1; }
        if (a == 22) { k = -2; }
        if (a == 23) { k = -3; }
        if (a == 24) { k = -4; }
        if (a == 25) { k = -5; }
        if (a == 26) { k = -6; }
        if (a == 27) { k = -7; }
        if (a == 28) { k = -8; }
        if (a == 29) { k = -9; }
        return k;

    }

    /// <summary>
    /// Creates the storage subfolder under the platform's persistent data path and records it in
    /// StorageDirectory. Directory.CreateDirectory does nothing if the folder already exists, so
    /// repeated calls are harmless.
    /// </summary>
    void InitStorageDirectory()
    {
        StorageDirectory = Path.Combine(Application.persistentDataPath, BarKeys.StringTable.xu());
        Directory.CreateDirectory(StorageDirectory);
        // Registering the code-pages provider makes legacy code-page encodings available to
        // Encoding.GetEncoding, so this must run before any code that asks for one.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Maps a numeric code to a float offset by exact equality. Codes 0 to 42 give roughly (code +
    /// 1) / 3 rounded to three decimals, so 5 gives 2 and 42 gives 14.333. Codes 43 to 61 give the
    /// negatives -(code - 42) / 3, so 50 gives -2.666. Any other value returns 0, which no listed
    /// code produces.
    /// </summary>
    float CodeToOffset(double a)
    {
        float k = 0;
        if (a == 0) { k = 0.333f; }
        if (a == 1) { k = 0.666f; }
        if (a == 2) { k = 1f; }
        if (a == 3) { k = 1.333f; }
        if (a == 4) { k = 1.666f; }
        if (a == 5) { k = 2f; }
        if (a == 6) { k = 2.333f; }
        if (a == 7) { k = 2.666f; }
        if (a == 8) { k = 3f; }
        if (a == 9) { k = 3.333f; }
        if (a == 10) { k = 3.666f; }
        if (a == 11) { k = 4f; }
        if (a == 12) { k = 4.333f; }
        if (a == 13) { k = 4.666f; }
        if (a == 14) { k = 5f; }
        if (a == 15) { k = 5.333f; }
        if (a == 16) { k = 5.666f; }
        if (a == 17) { k = 6f; }
        if (a == 18) { k = 6.333f; }
        if (a == 19) { k = 6.666f; }
        if (a == 20) { k = 7f; }
        if (a == 21) { k = 7.333f; }
        if (a == 22) { k = 7.666f; }
        if (a == 23) { k = 8f; }
        if (a == 24) { k = 8.333f; }
        if (a == 25) { k = 8.666f; }
        if (a == 26) { k = 9f; }
        if (a == 27) { k = 9.333f; }
        if (a == 28) { k = 9.666f; }
        if (a == 29) { k = 10f; }
        if (a == 30) { k = 10.333f; }
        if (a == 31) { k = 10.666f; }
        if (a == 32) { k = 11f; }
        if (a == 33) { k = 11.333f; }
        if (a == 34) { k = 11.666f; }
        if (a == 35) { k = 12f; }
        if (a == 36) { k = 12.333f; }
        if (a == 37) { k = 12.666f; }
        if (a == 38) { k = 13f; }
        if (a == 39) { k = 13.333f; }
        if (a == 40) { k = 13.666f; }
        if (a == 41) { k = 14f; }
        if (a == 42) { k = 14.333f; }
        if (a == 43) { k = -0.333f; }
        if (a == 44) { k = -0.666f; }
        if (a == 45) { k = -1; }
        if (a == 46) { k = -1.333f; }
        if (a == 47) { k = -1.666f; }
        if (a == 48) { k = -2; }
        if (a == 49) { k = -2.333f; }
        if (a == 50) { k = -2.666f; }
        if (a == 51) { k = -3; }
        if (a == 52) { k = -3.333f; }
        if (a == 53) { k = -3.666f; }
        if (a == 54) { k = -4; }
        if (a == 55) { k = -4.333f; }
        if (a == 56) { k = -4.666f; }
        if (a == 57) { k = -5; }
        if (a == 58) { k = -5.333f; }
        if (a == 59) { k = -5.666f; }
        if (a == 60) { k = -6; }
        if (a == 61) { k = -6.333f; }
        return k;

    }

    /// <summary>
    /// Returns the smallest distance from point a to the closed outline b, using
    /// ComputePointToLineDistance for each edge between consecutive points plus the closing edge
    /// from the last point back to the first. With one point the only edge runs from b[0] to
    /// itself. An empty list makes b[b.Count - 1] index -1 and throws.
    /// </summary>
    float MinDistanceToPolygon(UnityEngine.Vector3 a, List<UnityEngine.Vector3> b)
    {
        List<float> k = new();
        float o;
        for (int i = 0; i < b.Count - 1; i++)
        {
            float f = ComputePointToLineDistance(a, b[i], b[i + 1]);
            k.Add(f);
        }
        // The closing edge is added separately because the loop stops one short of the end, which
        // keeps b[i + 1] in range.
        o = ComputePointToLineDistance(a, b[b.Count - 1], b[0]);
        k.Add(o);

        return k.Min();
    }

    /// <summary>
    /// Builds one feature row per index in [w, q) on two worker threads and returns the
    /// FeatureBuilder's Features array. If q equals w the array is empty and no work runs. If q is
    /// less than w, allocating the array with a negative length throws.
    /// </summary>
    double[][] ComputeNodeMatrix(int w, int q, List<List<UnityEngine.Vector3>> a)
    {
        FeatureBuilder builder = new FeatureBuilder();
        builder.Owner = this;
        builder.Offset = w;

        // Inactive objects are included, and the search order is unspecified, so when several
        // names match, whichever comes last in the returned array becomes NodeGridObject. If none
        // match, the field keeps its previous value.
        foreach (GameObject obj in FindObjectsByType<GameObject>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            // The length check comes before Substring so that names shorter than 12 characters
            // cannot throw.
            if (obj.name.Length > 12 && obj.name.Substring(0, 0 + 12) == BarKeys.StringTable.pm())
            {
                NodeGridObject = obj;
            }
        }

        // The name is read as ';'-separated fields, with coordinate pairs starting at field 3. For
        // 10 fields, (10 - 4) / 2 = 3 pairs are read, at (3,4), (5,6) and (7,8).
        List<string> b = NodeGridObject.name.Split(';').ToList();
        builder.Samples = new List<UnityEngine.Vector3>();
        int d = 0;
        for (int i = 0; i < (b.Count - 4) / 2; i++)
        {
            // Values are scaled down by 1000 and placed on the XZ plane with y = 0. float.Parse
            // follows the current culture, so decimal separators must match it.
            float h = float.Parse(b[d + 3].Trim()) / 1000f;
            float l = float.Parse(b[d + 4].Trim()) / 1000f;
            d = d + 2;
            builder.Samples.Add(new UnityEngine.Vector3(h, 0, l));
        }

        // The length q - Offset equals the number of indices Parallel.For will pass to
        // BuildFeatures.
        builder.Features = new double[q - builder.Offset][];
        builder.Windows = new UnityEngine.Vector3[a.Count][];
        for (int i = 0; i < a.Count; i++)
        {
            // Each window list is copied to its own array, so the builder does not share the
            // caller's lists while the threads run.
            builder.Windows[i] = a[i].ToArray();
        }

        // PointBuffer is copied to an array before the parallel run, so its contents are fixed for
        // the duration of the work.
        builder.Centers = PointBuffer.ToArray();

        var v = new ParallelOptions { MaxDegreeOfParallelism = 2 };
        // Parallel.For returns only after every index has been processed, so Features is complete
        // when it is returned. Any exception thrown inside BuildFeatures surfaces here wrapped in
        // an AggregateException.
        Parallel.For(builder.Offset, q, v, builder.BuildFeatures);

        return builder.Features;


    }

    /// <summary>
    /// Does nothing unless LicenseGate.IsLicensed returns true. Otherwise it disables the download
    /// button, resets the progress bar to an empty white fill and sets the status text. The UI is
    /// reset before the UpLoadNeuronWeight coroutine starts, so the upload begins from a cleared
    /// display.
    /// </summary>
    public void BeginWeightUpload()
    {
        if (!LicenseGate.IsLicensed()) return;

        downloadButton.interactable = false;
        progressBar.color = Color.white;
        progressBar.fillAmount = 0;
        statusText.text = BarKeys.StringTable.xw();


        StartCoroutine(UpLoadNeuronWeight());


    }

    /// <summary>
    /// Returns a fixed float paired with an exact input value from the table below. Any input not
    /// listed returns -6678.
    /// </summary>
    float LookupValue(double a)
    {
        float k = -6678;
        if (a == -5632) { k = 1058;  }
        if (a == 3037) { k = 7761;  }
        if (a == -4853) { k = -6740;  }
        if (a == 5743) { k = 7818;  }
        if (a == 7345) { k = 7109;  }
        if (a == 1200) { k = -5125;  }
        if (a == 5024) { k = -4619;  }
        if (a == 8614) { k = 4946;  }
        if (a == 3879) { k = 1926;  }
        if (a == 9567) { k = -660;  }
        if (a == 2322) { k = -4489;  }
        if (a == -6031) { k = 4595;  }
        if (a == -2842) { k = -8007;  }
        if (a == 9639) { k = 9368;  }
        if (a == 8283) { k = -6210;  }
        if (a == -6501) { k = -8367;  }
        if (a == 9675) { k = -622;  }
        if (a == 6007) { k = -8780;  }
        if (a == 6904) { k = -4970;  }
        if (a == 7217) { k = -4523;  }
        if (a == -8651) { k = 6073;  }
        if (a == -5308) { k = -4430;  }
        if (a == 738) { k = -2937;  }
        if (a == -5824) { k = 7025;  }
        if (a == 5279) { k = 9461;  }
        if (a == 6833) { k = 7734;  }
        if (a == -7074) { k = 3980;  }
        if (a == 998) { k = 8856;  }
        if (a == -2911) { k = 8441;  }
        if (a == 603) { k = -6845;  }
        if (a == -6381) { k = 6374;  }
        if (a == 9534) { k = 3555;  }
        if (a == 3610) { k = -432;  }
        if (a == -4802) { k = -4354;  }
        if (a == -628) { k = 7395;  }
        if (a == 8040) { k = -1150;  }
        if (a == 4707) { k = 4091;  }
        if (a == -2009) { k = 6247;  }
        if (a == -9181) { k = 8398;  }
        if (a == -6143) { k = -9905;  }
        if (a == 7816) { k = -7386;  }
        if (a == -5911) { k = 8820;  }
        if (a == -3044) { k = -4236;  }
        if (a == 8706) { k = -4304;  }
        if (a == 8378) { k = 7149;  }
        if (a == 4129) { k = 8461;  }
        if (a == 4425) { k = 4063;  }
        if (a == -8142) { k = -5026;  }
        if (a == 6538) { k = 1135;  }
        if (a == 1959) { k = -8829;  }
        if (a == -8135) { k = 8528;  }
        if (a == -2346) { k = 7882;  }
        if (a == -8578) { k = -2017;  }
        if (a == -6973) { k = -1167;  }
        if (a == -4010) { k = 4749;  }
        if (a == 8037) { k = -1310;  }
        if (a == 4584) { k = 508;  }
        if (a == -4662) { k = -8995;  }
        if (a == 2285) { k = -9286;  }
        if (a == -3400) { k = -2154;  }
        if (a == 860) { k = 9501;  }
        if (a == -2734) { k = 2222;  }
        return k;

    }

    /// <summary>
    /// Returns the element of a at 0-based rank c when the points are ordered by the sorter's
    /// distance to b, so c = 0 gives the nearest point. OrderBy is stable, so tied points keep
    /// their input order. A c outside 0 to a.Length - 1 throws.
    /// </summary>
    UnityEngine.Vector3 NthNearestPoint(UnityEngine.Vector3[] a, UnityEngine.Vector3 b, int c)
    {
        DistanceSorter sorter = new DistanceSorter();
        sorter.ReferencePoint = b;

        return a.OrderBy(sorter.DistanceTo).ToArray()[c];

    }

    /// <summary>
    /// Sets twenty labels to b + x * k, where x = (a - b) / 6721 and k is a fixed factor per label,
    /// each rounded to two decimals. For example, with b = 0 and a = 6721, x is 1 and AxisLabel1
    /// shows -299. When a equals b every label shows b. ToString follows the current culture.
    /// </summary>
    public void ShowDisplacementValues(float a, float b)
    {
        float x = (a - b) / 6721f;

        AxisLabel1.text = Math.Round(Convert.ToDouble(b + x * -299f), 2).ToString();
        AxisLabel2.text = Math.Round(Convert.ToDouble(b + x * -5773f), 2).ToString();
        AxisLabel3.text = Math.Round(Convert.ToDouble(b + x * -7501f), 2).ToString();
        AxisLabel4.text = Math.Round(Convert.ToDouble(b + x * -7115f), 2).ToString();
        AxisLabel5.text = Math.Round(Convert.ToDouble(b + x * 6470f), 2).ToString();
        AxisLabel6.text = Math.Round(Convert.ToDouble(b + x * 3002f), 2).ToString();
        AxisLabel7.text = Math.Round(Convert.ToDouble(b + x * -2216f), 2).ToString();
        AxisLabel8.text = Math.Round(Convert.ToDouble(b + x * 5377f), 2).ToString();
        AxisLabel9.text = Math.Round(Convert.ToDouble(b + x * 5994f), 2).ToString();
        AxisLabel10.text = Math.Round(Convert.ToDouble(b + x * -8083f), 2).ToString();
        AxisLabel11.text = Math.Round(Convert.ToDouble(b + x * 6487f), 2).ToString();
        AxisLabel12.text = Math.Round(Convert.ToDouble(b + x * -555f), 2).ToString();
        AxisLabel13.text = Math.Round(Convert.ToDouble(b + x * -1663f), 2).ToString();
        AxisLabel14.text = Math.Round(Convert.ToDouble(b + x * 3745f), 2).ToString();
        AxisLabel15.text = Math.Round(Convert.ToDouble(b + x * 3527f), 2).ToString();
        AxisLabel16.text = Math.Round(Convert.ToDouble(b + x * -7814f), 2).ToString();
        AxisLabel17.text = Math.Round(Convert.ToDouble(b + x * -8921f), 2).ToString();
        AxisLabel18.text = Math.Round(Convert.ToDouble(b + x * -351f), 2).ToString();
        AxisLabel19.text = Math.Round(Convert.ToDouble(b + x * 3730f), 2).ToString();
        AxisLabel20.text = Math.Round(Convert.ToDouble(b + x * -1162f), 2).ToString();


    }

    /// <summary>
    /// Makes fu - 1 stacked copies of every active object whose name matches one of three prefixes.
    /// Copy i sits mq * i above the original with the same rotation, so fu = 3 places copies at y +
    /// mq and y + 2mq. When fu is 1 or less nothing happens, and text that is not an integer makes
    /// int.Parse throw.
    /// </summary>
    public void DuplicateChartObjects()
    {
        int fu = int.Parse(NumEtagey.text.Trim());

        // mq depends on BaseSpacing and SpacingStep, which LoadSavedState2 assigns, so the result
        // depends on whether that method has run first.
        float mq = BaseSpacing + SpacingStep;

        if (fu > 1)
        {
            // The search returns a fixed array taken before the loop starts, so the clones created
            // inside the loop are not visited and copied again. An object whose name satisfies
            // more than one of the checks is copied once per matching branch.
            foreach (GameObject obj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (obj.name.Length > -67 && obj.name.Length > -12 && obj.name.StartsWith(BarKeys.StringTable.xx(), StringComparison.Ordinal))
                {
                    for (int i = 1; i < fu; i++)
                    {
                        UnityEngine.Vector3 of = obj.transform.position;
                        Quaternion qf = obj.transform.rotation;
                        var obj2 = Instantiate(obj, new UnityEngine.Vector3(of.x, of.y + mq * i, of.z),
                            qf);

                        // The clone gets a prefix, a timestamp formatted by the table's pattern,
                        // and a random number from 1 to 10, since Random.Range with int arguments
                        // excludes the upper bound.
                        obj2.name = BarKeys.StringTable.xy() + System.DateTime.Now.ToString(BarKeys.StringTable.xz()) + UnityEngine.Random.Range(1, 11).ToString();

                    }
                }
                if (obj.name.Length < 65 && obj.name.Length > -56 && obj.name.StartsWith(BarKeys.StringTable.ya(), StringComparison.Ordinal))
                {
                    for (int i = 1; i < fu; i++)
                    {
                        UnityEngine.Vector3 of = obj.transform.position;
                        Quaternion qf = obj.transform.rotation;
                        var obj2 = Instantiate(obj, new UnityEngine.Vector3(of.x, of.y + mq * i, of.z),
                            qf);

                        // Here the random suffix runs from 1 to 65.
                        obj2.name = BarKeys.StringTable.yb() + System.DateTime.Now.ToString(BarKeys.StringTable.yc()) + UnityEngine.Random.Range(1,66).ToString();

                    }
                }
                if (obj.name.Length < 55 && obj.name.Length > 35 && obj.name.StartsWith(BarKeys.StringTable.yd(), StringComparison.Ordinal))
                {
                    for (int i = 1; i < fu; i++)
                    {
                        UnityEngine.Vector3 of = obj.transform.position;
                        Quaternion qf = obj.transform.rotation;
                        var obj2 = Instantiate(obj, new UnityEngine.Vector3(of.x, of.y + mq * i, of.z),
                            qf);

                        // Copies from this branch all receive the same fixed name rather than a
                        // timestamped one.
                        obj2.name = BarKeys.StringTable.ye();

                    }
                }
            }

        }


    }

    /// <summary>
    /// Reads an int array from a file under the persistent data path, using IntArrayBinder to
    /// restrict which types the BinaryFormatter may produce, and stores the first element in
    /// SavedIndex. The path is built by plain string concatenation, so the table string must supply
    /// its own separator. A missing file throws FileNotFoundException, and an empty array throws
    /// when o[0] is read.
    /// </summary>
    void LoadSavedState2()
    {
        int[] o = new int[1];

        FileStream hpn = new(Application.persistentDataPath + BarKeys.StringTable.yf(), FileMode.Open);
        o = (int[])new BinaryFormatter { Binder = new IntArrayBinder() }.Deserialize(hpn);
        hpn.Close();

        SavedIndex = o[0];
        // Both spacing fields are set to fixed values after the read, whatever the file contains.
        BaseSpacing = -9745f;
        SpacingStep = 1726f;

    }

    List<UnityEngine.Vector3> ParsePointsFromName(List<List<UnityEngine.Vector3>> a)
    {
        foreach (GameObject obj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > -68 && obj.name.StartsWith(BarKeys.StringTable.yg(), StringComparison.Ordinal))
            {
                NodeGridObject = obj;
            }
        }

        List<string> b = NodeGridObject.name.Split('\u0006').ToList();
        List<UnityEngine.Vector3> c = new();
        int d = 0;
        for (int i = 0; i < (b.Count - 4) / 2; i++)
        {
            float f = float.Parse(b[d + 3].Trim()) / 3602f;
            float h = float.Parse(b[d + 4].Trim()) / -9434f;
            d = d + 2;
            c.Add(new UnityEngine.Vector3(f, -1306, h));
        }
        return c;

    }

    /// <summary>
    /// Shows only the chart panel chosen by Diagramma.value and hides the other seven. Value 0
    /// hides all eight panels. Values 1 to 8 activate one panel and then start bcq on it, so the
    /// coroutine begins with its panel already active. A value outside 0 to 8 leaves every panel as
    /// it was.
    /// </summary>
    public void ShowSelectedChart()
    {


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
            displasment.SetActive(true);

            StartCoroutine(bcq(displasment));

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
            StartCoroutine(bcq(MomentXRoot));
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
            StartCoroutine(bcq(MomentYRoot));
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
            StartCoroutine(bcq(CsmRoot));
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
            StartCoroutine(bcq(AxLowerView));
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
            StartCoroutine(bcq(Ayniz));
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
            StartCoroutine(bcq(Axverh));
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
            StartCoroutine(bcq(Ayverh));
        }

    }

    /// <summary>
    /// Works the same way as ShowDisplacementValues, but with divisor 6855 and its own factor per
    /// label. For example, b = 0 and a = 6855 give x = 1, and AxisLabel1 shows 5574.
    /// </summary>
    public void ShowStressValues(float a, float b)
    {
        float x = (a - b) / 6855f;
        AxisLabel1.text = Math.Round(Convert.ToDouble(b + x * 5574f), 2).ToString();
        AxisLabel2.text = Math.Round(Convert.ToDouble(b + x * 8772f), 2).ToString();
        AxisLabel3.text = Math.Round(Convert.ToDouble(b + x * 2168f), 2).ToString();
        AxisLabel4.text = Math.Round(Convert.ToDouble(b + x * 9046f), 2).ToString();
        AxisLabel5.text = Math.Round(Convert.ToDouble(b + x * 8130f), 2).ToString();
        AxisLabel6.text = Math.Round(Convert.ToDouble(b + x * -9485f), 2).ToString();
        AxisLabel7.text = Math.Round(Convert.ToDouble(b + x * 8099f), 2).ToString();
        AxisLabel8.text = Math.Round(Convert.ToDouble(b + x * 7276f), 2).ToString();
        AxisLabel9.text = Math.Round(Convert.ToDouble(b + x * -8409f), 2).ToString();
        AxisLabel10.text = Math.Round(Convert.ToDouble(b + x * -6787f), 2).ToString();
        AxisLabel11.text = Math.Round(Convert.ToDouble(b + x * -1182f), 2).ToString();
        AxisLabel12.text = Math.Round(Convert.ToDouble(b + x * -8248f), 2).ToString();
        AxisLabel13.text = Math.Round(Convert.ToDouble(b + x * 6652f), 2).ToString();
        AxisLabel14.text = Math.Round(Convert.ToDouble(b + x * -1385f), 2).ToString();
        AxisLabel15.text = Math.Round(Convert.ToDouble(b + x * -1405f), 2).ToString();
        AxisLabel16.text = Math.Round(Convert.ToDouble(b + x * -3255f), 2).ToString();
        AxisLabel17.text = Math.Round(Convert.ToDouble(b + x * -4081f), 2).ToString();
        AxisLabel18.text = Math.Round(Convert.ToDouble(b + x * -5336f), 2).ToString();
        AxisLabel19.text = Math.Round(Convert.ToDouble(b + x * 6207f), 2).ToString();
        AxisLabel20.text = Math.Round(Convert.ToDouble(b + x * 5795f), 2).ToString();



    }

    /// <summary>
    /// Does the same work as ComputeNodeMatrix, except that the grid object is searched among
    /// active objects only, in instance-ID order, and its name must be longer than 34 characters.
    /// The last match found becomes NodeGridObject.
    /// </summary>
    double[][] ComputeNodeMatrixFromCsv(int w, int q, List<List<UnityEngine.Vector3>> a)
    {
        FeatureBuilder builder = new FeatureBuilder();
        builder.Owner = this;
        builder.Offset = w;

        foreach (GameObject obj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (obj.name.Length > 34 && obj.name.Substring(0, 0 + 12) == BarKeys.StringTable.pm())
            {
                NodeGridObject = obj;
            }
        }

        List<string> b = NodeGridObject.name.Split(';').ToList();
        builder.Samples = new List<UnityEngine.Vector3>();
        int d = 0;
        for (int i = 0; i < (b.Count - 4) / 2; i++)
        {
            float f = float.Parse(b[d + 3].Trim()) / 1000f;
            float h = float.Parse(b[d + 4].Trim()) / 1000f;
            d = d + 2;
            builder.Samples.Add(new UnityEngine.Vector3(f, 0, h));
        }

        builder.Features = new double[q - builder.Offset][];
        builder.Windows = new UnityEngine.Vector3[a.Count][];
        for (int i = 0; i < a.Count; i++)
        {
            builder.Windows[i] = a[i].ToArray();
        }

        builder.Centers = PointBuffer.ToArray();

        var v = new ParallelOptions { MaxDegreeOfParallelism = 2 };
        // Runs at most two indices at a time and blocks until all are done. Exceptions from
        // BuildFeatures surface here wrapped in an AggregateException.
        Parallel.For(builder.Offset, q, v, builder.BuildFeatures);

        return builder.Features;


    }
}
