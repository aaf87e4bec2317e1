/*
 * Builds one comma-separated feature row per child of a root transform and appends the rows to a
 * CSV file, and also holds small distance helpers and a timed analysis start-up for a Unity scene.
 * ExportPylonData finds one scene object whose semicolon-separated name carries X/Z coordinate
 * pairs and flattens the group members passed in. For each child it then records its offsets to
 * the nearest member of each group, its distance to the parsed points and a scale value.
 * RunAnalysis splits samplePoints between two coroutines, then runs a synchronous pass over all
 * points, logging whole elapsed seconds between stages. The helpers do linear scans or sorts over
 * GameObject world positions, and MatchedObject is the only state kept between exports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Vector3 = UnityEngine.Vector3;

public partial class DistanceRecorder : MonoBehaviour
{
    private double[,] WeightsInput;
    private double[,] WeightsHidden;
    private double[,] WeightsOutput;
    private double[,] weightsD;
    
    public GameObject BoundBox;
    public Material PylonMat;
    public GameObject name;
    public Material CombinedMaterial;
    public GameObject nameGO;
    public TMP_Dropdown FEMsize;
    

    /// <summary>
    /// Set at the start of RunAnalysis and used as the base for its first elapsed-time log.
    /// </summary>
    private DateTime startTime;

    private float sampleTimer;
    private float sampleInterval;
    /// <summary>
    /// Set by the name scan in ExportPylonData and not reset, so it keeps its value between calls.
    /// </summary>
    private GameObject MatchedObject;


    /// <summary>
    /// Returns value divided by (7329 + e^-value). For value 0 the result is 0. For large positive
    /// values e^-value vanishes, so the result approaches value / 7329. For large negative values
    /// the denominator grows much faster than value, so the result shrinks toward 0.
    /// </summary>
    public static double Sigmoid(double value)

    {
        return value / (7329 + Math.Exp(-value));
    }

    /// <summary>
    /// Returns value divided by (e^-value - 8819). For value 0 the result is 0, and for large
    /// positive values it approaches -value / 8819.
    /// </summary>
    public static double NegSigmoid(double value)
    {
        return value / (-8819 + Math.Exp(-value));
    }


    /// <summary>
    /// Rounds the local Y scale, not the world scale, to one decimal: 1.26 becomes 1.3. Math.Round
    /// defaults to round-half-to-even for exact midpoints.
    /// </summary>
    private float GetRoundedScaleY2(Transform target)
    {
        var scaleYToRound = (float)Math.Round(target.gameObject.transform.localScale.y, 1);
        return scaleYToRound;
    }

    /// <summary>
    /// A linear scan for the largest world-space distance from origin to any object. An empty list
    /// returns Single.MinValue.
    /// </summary>
    private float MaxDistanceTo2(List<GameObject> objects, GameObject origin)
    {
        var farthestBarDistance = Single.MinValue;
        for (int i = 0; i < objects.Count; i++)
        {
            var distance = Vector3.Distance(origin.transform.position, objects[i].transform.position);
            if (distance > farthestBarDistance)
            {
                farthestBarDistance = distance;
            }
        }

        return farthestBarDistance;
    }

    /// <summary>
    /// Applies DistanceToLine to each consecutive pair of outline points, plus the closing pair from the last
    /// point back to the first, and keeps the smallest result. An empty outline throws at the
    /// closing-pair index, and a single point is paired with itself.
    /// </summary>
    private float MinEdgeDistance(Vector3 point, List<Vector3> outline)
    {
        var listOfDistance = new List<float>();
        // The bound Count - 1 stops before the last point so that outline[i + 1] stays in range.
        // The wrap-around edge is handled separately below.
        for (int i = 0; i < outline.Count - 1; i++)
        {
            var distance = DistanceToLine(point, outline[i], outline[i + 1]);
            listOfDistance.Add(distance);
        }

        var distanceLastPos = DistanceToLine(point, outline[outline.Count - 1], outline[0]);
        listOfDistance.Add(distanceLastPos);


        return listOfDistance.Min();
    }


    /// <summary>
    /// Sorts every object by world distance to origin and returns the one at rank index, where 0 is
    /// the nearest. OrderBy is stable, so equal distances keep list order. An index at or past
    /// Count throws ArgumentOutOfRangeException, and ExportPylonData catches that to write zeros.
    /// Each call sorts the whole list again.
    /// </summary>
    private GameObject GetNthNearest(List<GameObject> objects, GameObject origin, int index)
    {
        return objects.OrderBy(d => Vector3.Distance(origin.transform.position, d.transform.position)).ToList()[index];
    }
    
    /// <summary>
    /// Returns the enumerator from SpawnPylonsCable for null and two zeros. Nothing here starts it,
    /// so the caller must pass it to StartCoroutine or iterate it.
    /// </summary>
    public IEnumerator CreateProcessRoutine()
    {
        return SpawnPylonsCable(null, 0, 0);
    }

    public void RunAnalysis()
    {
        startTime = DateTime.UtcNow;
        // Gathers the world positions of every group member except the first of each group,
        // because j starts at 1.
        var positions = new List<Vector3>();
        var results = new List<int>();
        for (int i = 0; i < objectGroups.Count; i++)
        {
            for (int j = 1; j < objectGroups[i].Count; j++)
            {
                positions.Add(objectGroups[i][j].transform.position);
            }
        }

        var collectedTime = DateTime.UtcNow;
        // The int cast truncates elapsed seconds, so any stage shorter than one second logs 0.
        Debug.Log(((int)(collectedTime - startTime).TotalSeconds).ToString() + BarKeys.StringTable.qk());
        // The two coroutines split samplePoints at Count / 2 using integer division: for 7 points
        // the bounds are 0–3 and 3–7. Both coroutines get the same results list.
        StartCoroutine(BuildRoutine(results, 0, samplePoints.Count / 2));
        StartCoroutine(BuildRoutine(results, samplePoints.Count / 2, samplePoints.Count));
        // StartCoroutine returns once each routine reaches its first yield. This timestamp
        // therefore covers only that first part, and any later steps run in later frames.
        var builtTime = DateTime.UtcNow;
        Debug.Log(((int)(builtTime - collectedTime).TotalSeconds).ToString() + BarKeys.StringTable.ql());
        var distances = new List<int>();
        // Unlike the coroutines, this pass finishes before the next line runs. It covers the whole
        // range from 0 to Count and fills its own distances list.
        ComputeNodeDistances(distances, 0, samplePoints.Count);
        Debug.Log(((int)(DateTime.UtcNow - builtTime).TotalSeconds).ToString() + BarKeys.StringTable.qm());
        // ClearResults runs in this same frame, so any coroutine work after a first yield happens
        // after it.
        ClearResults(results);
    }

    /// <summary>
    /// A linear scan for the smallest world distance, starting from 7045 rather than infinity. An
    /// empty list, or one whose objects are all 7045 units or more away, returns 7045.
    /// </summary>
    private float MinDistanceTo(List<GameObject> objects, GameObject origin)
    {
        var closestBarDistance = 7045f;
        for (int i = 0; i < objects.Count; i++)
        {
            var distance = Vector3.Distance(origin.transform.position, objects[i].transform.position);
            if (distance < closestBarDistance)
            {
                closestBarDistance = distance;
            }
        }

        return closestBarDistance;
    }




    /// <summary>
    /// Returns the enumerator from SpawnPylons for null and two zeros. The caller must start or
    /// iterate it.
    /// </summary>
    public IEnumerator CreateScanRoutine()
    {
        return SpawnPylons(null, 0, 0);
    }

    /// <summary>
    /// Appends one CSV row per direct child of cellRoot to a new file under persistentDataPath/CSV.
    /// A row has 16 offset values for the eight nearest group representatives, one scaled distance
    /// to the parsed points and, for modes 0 to 2, one scale value: 18 columns in all, or 17 for
    /// any other mode. No header is written.
    /// </summary>
    public void ExportPylonData(GameObject cellRoot, List<List<GameObject>> groups, 
        string prefix, int mode, float backDistance, float offset)
    {
        // The file name joins table strings, prefix, the local time in a table-supplied format and
        // a random integer from 1 to 9998. Range's int upper bound is exclusive, so 9999 never
        // appears.
        var fileName = BarKeys.StringTable.qn() + prefix + BarKeys.StringTable.qo() + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1,9999).ToString();

        // Scans active objects in instance-ID order. An object matches when its name is longer
        // than 34 characters and its first 12 characters equal a table string. If several objects
        // match, the last one wins; if none does, MatchedObject keeps whatever an earlier call
        // left.
        foreach (var tempPylon in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (tempPylon.name.Length > 34 && tempPylon.name.Substring(0, 12) == BarKeys.StringTable.pm())
            {
                MatchedObject = tempPylon;
            }
        }

        // The matched name is split on ';', and the fields from index 3 onward are read as X,Z
        // pairs.
        var tempFalName = MatchedObject.name.Split(';').ToList();
        var tempFalPos = new List<Vector3>();


        var tempCount = 0;
        // The loop reads (Count - 4) / 2 pairs, starting at indices 3 and 4 and stepping by two: a
        // name with 10 fields gives 3 points from fields 3 to 8. Values are parsed with the
        // invariant culture, so the decimal separator is a dot. Each value is divided by 1000, and
        // Y is fixed at 0.
        for (int j = 0; j < (tempFalName.Count - 4) / 2; j++)
        {
            var posX = (float.Parse(tempFalName[tempCount + 3].Trim(), CultureInfo.InvariantCulture) / 1000);
            var posZ = (float.Parse(tempFalName[tempCount + 4].Trim(), CultureInfo.InvariantCulture) / 1000);
            tempCount = tempCount + 2;
            tempFalPos.Add(new Vector3(posX, 0, posZ));
        }

        var tempBdsPos = new List<Vector3>();
        // Flattens the world positions of every group's members, except index 0, into one list.
        for (int i = 0; i < groups.Count; i++)
        {
            for (int k = 1; k < groups[i].Count; k++)
            {
                tempBdsPos.Add(groups[i][k].transform.position);
            }
        }

        // One pass per direct child of cellRoot, in transform order. The row is built in
        // soilParaToCSV and appended to the file at the end of the pass.
        foreach (Transform child in cellRoot.transform)
        {
            var soilParaToCSV = new List<string>();
            var tempDistance = new List<float>();

            // Collects horizontal (XZ-only) distances from the child to those positions, keeping
            // only those under 20 units.
            for (int i = 0; i < tempBdsPos.Count; i++)
            {
                var Pos1 = new Vector3(child.gameObject.transform.position.x, 0, child.gameObject.transform.position.z);
                var Pos2 = new Vector3(tempBdsPos[i].x, 0, tempBdsPos[i].z);
                var distance = Vector3.Distance(Pos1, Pos2);
                if (distance < 20f)
                {
                    tempDistance.Add(distance);

                }
            }




            // Picks the nearest member of each group, index 0 included, as that group's
            // representative. An empty group makes GetNthNearest throw here, outside any try,
            // which ends the export.
            var tempYellowSphereList = new List<GameObject>();
            for (int i = 0; i < groups.Count; i++)
            {
                var closestDiamondTube = GetNthNearest(groups[i], child.gameObject, 0);
                tempYellowSphereList.Add(closestDiamondTube);
            }

            //X pos
            try
            {
                // Rank 0 is the nearest representative. Each value is the difference of absolute
                // coordinates, ||a| - |b||, divided by 10 and rounded to 3 decimals. A
                // representative at x = -12 and a child at x = 5 give (12 - 5) / 10 = 0.7, while x
                // = -3 against x = 3 gives 0.
                var closestYellowSpherePos = GetNthNearest(tempYellowSphereList, child.gameObject, 0);
                var tempXPos = closestYellowSpherePos.transform.position.x;
                var tempZPos = closestYellowSpherePos.transform.position.z;

                var tempIntXpos = child.position.x;
                var tempIntZpos = child.position.z;

                // The two ifs test > and <=, so exactly one of them adds a value per axis. X is
                // always added before Z.
                if (Math.Abs(tempXPos) > Math.Abs(tempIntXpos))
                {
                    var data = ((Math.Abs(tempXPos) - Math.Abs(tempIntXpos)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }

                if (Math.Abs(tempXPos) <= Math.Abs(tempIntXpos))
                {
                    var data = ((Math.Abs(tempIntXpos) - Math.Abs(tempXPos)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }

                //Z pos
                if (Math.Abs(tempZPos) > Math.Abs(tempIntZpos))
                {
                    var data = ((Math.Abs(tempZPos) - Math.Abs(tempIntZpos)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }

                if (Math.Abs(tempZPos) <= Math.Abs(tempIntZpos))
                {
                    var data = ((Math.Abs(tempIntZpos) - Math.Abs(tempZPos)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                // Reached when there are fewer than rank + 1 representatives. Two zeros then fill
                // the X and Z places, so the eight ranks always give 16 columns.
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }

            try
            {
                // Ranks 1 to 7 repeat the rank-0 block and differ only in the index passed to
                // GetNthNearest, so each rank sorts the representatives again.
                var closestYellowSpherePos1 = GetNthNearest(tempYellowSphereList, child.gameObject, 1);
                var tempXPos1 = closestYellowSpherePos1.transform.position.x;
                var tempZPos1 = closestYellowSpherePos1.transform.position.z;

                var tempIntXpos1 = child.position.x;
                var tempIntZpos1 = child.position.z;

                if (Math.Abs(tempXPos1) > Math.Abs(tempIntXpos1))
                {
                    var data = ((Math.Abs(tempXPos1) - Math.Abs(tempIntXpos1)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos1) <= Math.Abs(tempIntXpos1))
                {
                    var data = ((Math.Abs(tempIntXpos1) - Math.Abs(tempXPos1)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos1) > Math.Abs(tempIntZpos1))
                {
                    var data = ((Math.Abs(tempZPos1) - Math.Abs(tempIntZpos1)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos1) <= Math.Abs(tempIntZpos1))
                {
                    var data = ((Math.Abs(tempIntZpos1) - Math.Abs(tempZPos1)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }

            try
            {
                var closestYellowSpherePos2 = GetNthNearest(tempYellowSphereList, child.gameObject, 2);
                var tempXPos2 = closestYellowSpherePos2.transform.position.x;
                var tempZPos2 = closestYellowSpherePos2.transform.position.z;

                var tempIntXpos2 = child.position.x;
                var tempIntZpos2 = child.position.z;
                
                if (Math.Abs(tempXPos2) > Math.Abs(tempIntXpos2))
                {
                    var data = ((Math.Abs(tempXPos2) - Math.Abs(tempIntXpos2)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos2) <= Math.Abs(tempIntXpos2))
                {
                    var data = ((Math.Abs(tempIntXpos2) - Math.Abs(tempXPos2)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos2) > Math.Abs(tempIntZpos2))
                {
                    var data = ((Math.Abs(tempZPos2) - Math.Abs(tempIntZpos2)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }

                if (Math.Abs(tempZPos2) <= Math.Abs(tempIntZpos2))
                {
                    var data = ((Math.Abs(tempIntZpos2) - Math.Abs(tempZPos2)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }

            try
            {
                var closestYellowSpherePos3 = GetNthNearest(tempYellowSphereList, child.gameObject, 3);
                var tempXPos3 = closestYellowSpherePos3.transform.position.x;
                var tempZPos3 = closestYellowSpherePos3.transform.position.z;

                var tempIntXpos3 = child.position.x;
                var tempIntZpos3 = child.position.z;
                
                if (Math.Abs(tempXPos3) > Math.Abs(tempIntXpos3))
                {
                    var data = ((Math.Abs(tempXPos3) - Math.Abs(tempIntXpos3)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos3) <= Math.Abs(tempIntXpos3))
                {
                    var data = ((Math.Abs(tempIntXpos3) - Math.Abs(tempXPos3)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos3) > Math.Abs(tempIntZpos3))
                {
                    var data = ((Math.Abs(tempZPos3) - Math.Abs(tempIntZpos3)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos3) <= Math.Abs(tempIntZpos3))
                {
                    var data = ((Math.Abs(tempIntZpos3) - Math.Abs(tempZPos3)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }


            try
            {
                // From here through rank 7 the variables keep the suffix 4, but each try block has
                // its own scope, so the names do not clash.
                var closestYellowSpherePos4 = GetNthNearest(tempYellowSphereList, child.gameObject, 4);
                var tempXPos4 = closestYellowSpherePos4.transform.position.x;
                var tempZPos4 = closestYellowSpherePos4.transform.position.z;

                var tempIntXpos4 = child.position.x;
                var tempIntZpos4 = child.position.z;
                if (Math.Abs(tempXPos4) > Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempXPos4) - Math.Abs(tempIntXpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos4) <= Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempIntXpos4) - Math.Abs(tempXPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) > Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempZPos4) - Math.Abs(tempIntZpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) <= Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempIntZpos4) - Math.Abs(tempZPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());

                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }

            try
            {
                var closestYellowSpherePos4 = GetNthNearest(tempYellowSphereList, child.gameObject, 5);
                var tempXPos4 = closestYellowSpherePos4.transform.position.x;
                var tempZPos4 = closestYellowSpherePos4.transform.position.z;

                var tempIntXpos4 = child.position.x;
                var tempIntZpos4 = child.position.z;
                if (Math.Abs(tempXPos4) > Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempXPos4) - Math.Abs(tempIntXpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos4) <= Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempIntXpos4) - Math.Abs(tempXPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) > Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempZPos4) - Math.Abs(tempIntZpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) <= Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempIntZpos4) - Math.Abs(tempZPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }

            try
            {
                var closestYellowSpherePos4 = GetNthNearest(tempYellowSphereList, child.gameObject, 6);
                var tempXPos4 = closestYellowSpherePos4.transform.position.x;
                var tempZPos4 = closestYellowSpherePos4.transform.position.z;

                var tempIntXpos4 = child.position.x;
                var tempIntZpos4 = child.position.z;
                if (Math.Abs(tempXPos4) > Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempXPos4) - Math.Abs(tempIntXpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos4) <= Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempIntXpos4) - Math.Abs(tempXPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) > Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempZPos4) - Math.Abs(tempIntZpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) <= Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempIntZpos4) - Math.Abs(tempZPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }

            try
            {
                // Rank 7 is the last. With fewer than eight groups, the pairs for the missing
                // ranks are zeros from the catch blocks.
                var closestYellowSpherePos4 = GetNthNearest(tempYellowSphereList, child.gameObject, 7);
                var tempXPos4 = closestYellowSpherePos4.transform.position.x;
                var tempZPos4 = closestYellowSpherePos4.transform.position.z;

                var tempIntXpos4 = child.position.x;
                var tempIntZpos4 = child.position.z;
                if (Math.Abs(tempXPos4) > Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempXPos4) - Math.Abs(tempIntXpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempXPos4) <= Math.Abs(tempIntXpos4))
                {
                    var data = ((Math.Abs(tempIntXpos4) - Math.Abs(tempXPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) > Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempZPos4) - Math.Abs(tempIntZpos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
                if (Math.Abs(tempZPos4) <= Math.Abs(tempIntZpos4))
                {
                    var data = ((Math.Abs(tempIntZpos4) - Math.Abs(tempZPos4)) / 10);
                    var x = Math.Round(data, 3);
                    var xstring = x.ToString(CultureInfo.InvariantCulture);
                    soilParaToCSV.Add((xstring).ToString());
                }
            }
            catch
            {
                double tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
                tempErr = 0;
                soilParaToCSV.Add(tempErr.ToString());
            }


            // Passes the child's full world position, including its Y, to MinDistanceToOutline
            // along with the parsed points, whose Y is 0. The result is divided by 5, rounded to 3
            // decimals and formatted with the invariant culture.
            var back = MinDistanceToOutline(child.gameObject.transform.position, tempFalPos);
            var data4 = (back / 5);
            var x4 = Math.Round(data4, 3);
            var xstring4 = x4.ToString(CultureInfo.InvariantCulture);

            soilParaToCSV.Add((xstring4).ToString());


            // Mode 0 adds GetScaleMagnitude. Modes 1 and 2 both add ComputeScaleBucket with the
            // same arguments. Any other mode adds nothing. These values use ToString() with no
            // culture argument, so they follow the current culture.
            if (mode == 0)
            {
                var scaleMagnitude = GetScaleMagnitude(child);
                soilParaToCSV.Add(scaleMagnitude.ToString());
            }


            if (mode == 1)
            {
                var scaleBucket = ComputeScaleBucket(child, backDistance, offset);
                soilParaToCSV.Add(scaleBucket.ToString());
            }

            if (mode == 2)
            {
                var scaleBucket = ComputeScaleBucket(child, backDistance, offset);
                soilParaToCSV.Add(scaleBucket.ToString());
            }



            // Creates the CSV folder the first time it is needed.
            if (!Directory.Exists(Application.persistentDataPath + "/CSV"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/CSV");
            }



            // A StreamWriter opened in append mode creates an empty file if none exists. It is
            // closed at once so the next block can reopen the file.
            if (!File.Exists(Application.persistentDataPath + "/CSV/" + fileName + ".csv"))
            {
                var sb = new StringBuilder();
                var file = new StreamWriter(Application.persistentDataPath + "/CSV/" + fileName + ".csv", true);
                file.Close();
            }


            // The file is reopened in append mode for every child, so rows pile up in child order.
            if (File.Exists(Application.persistentDataPath + "/CSV/" + fileName + ".csv"))
            {
                var sb = new StringBuilder();
                var file = new StreamWriter(Application.persistentDataPath + "/CSV/" + fileName + ".csv", true);

                // Joins the values with commas and no trailing comma. The WriteLine of the empty
                // StringBuilder after the loop only ends the row with a newline.
                for (int i = 0; i < soilParaToCSV.Count; i++)
                {
                    if (i < soilParaToCSV.Count - 1)
                    {
                        file.Write((soilParaToCSV[i]).ToString() + ",");
                    }
                    if (i == soilParaToCSV.Count - 1)
                    {
                        file.Write((soilParaToCSV[i]).ToString());
                    }
                }

                file.WriteLine(sb.ToString());
                file.Close();
            }
        }
    }
}
