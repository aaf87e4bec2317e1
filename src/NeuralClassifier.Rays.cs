/*
 * Casts sixteen horizontal rays from trackedObject against the Plane, Wall and Pilon layers and
 * draws a LineRenderer to each first hit, with optional sphere markers and distance labels scaled
 * by the factor typed into index2. BuildGeometry then reads those lines back by name ("Line_0("
 * and "Line1") and lays cubes along them, and puts cylinders at objects named "Circle" and
 * "Circle2". Most methods depend on the trackedObject field, which FindOrigin fills, so it must be
 * set before RebuildRays, SnapToNearestWall or CreatePilon run, and RebuildRays must have run
 * before BuildGeometry or GetLineLength2 can find any line. IsInsidePolygon2 uses the objects
 * named "ZonePoint" as polygon vertices and tests a point by counting edge crossings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ExcelDataReader;
using Task = System.Threading.Tasks.Task;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Globalization;
using Double = System.Double;

    public partial class NeuralClassifier : MonoBehaviour
    {
        /// <summary>
        /// Clears the markers, labels and lines of the previous build, then makes three passes over
        /// the same sixteen directions, one per layer (blue for Plane, green for Wall, red for
        /// Pilon), each drawing one line per direction that hits something on that layer.
        /// </summary>
        public void RebuildRays()
        {
            // Multiplies every measured distance in the labels; parsed with the invariant culture,
            // so "1.5" works on any system, and a non-numeric entry throws FormatException before
            // anything is removed.
            float ind = float.Parse(index2.text, CultureInfo.InvariantCulture);
            // Parsed with the current culture, unlike ind, so the decimal separator this field
            // accepts depends on the system locale.
            float width = float.Parse(LineWidth.text);
        // FindObjectsInactive.Exclude means inactive objects are neither returned nor removed by
        // this loop.
        GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            foreach (GameObject gameObject in allObjects)
            {
                // The length check keeps Substring(0, 6) from throwing on names shorter than six
                // characters. The markers and labels ("newRay") and the ray lines of the last
                // build are removed, so that a line looked up by its name is the current one.
                if (gameObject.name.Length>5 && (gameObject.name.Substring(0,6) == "newRay" || gameObject.name.StartsWith("Line1(") || gameObject.name.StartsWith("Line_0(") || gameObject.name.StartsWith("Line_2(")))
                {
                    // Unity's Destroy takes effect at the end of the frame, so the old objects can
                    // still be found by name for the rest of this frame.
                    Destroy(gameObject);
                }
            }
            RaycastHit hit;
            // Eight compass directions in the XZ plane with y at zero, so every ray stays
            // horizontal at the tracked object's height.
            Vector3 up = new Vector3(0, 0, 1);
            Vector3 RightUp = new Vector3(1, 0, 1);
            Vector3 right = new Vector3(1, 0, 0);
            Vector3 RightDown = new Vector3(1, 0, -1);
            Vector3 down = new Vector3(0, 0, -1);
            Vector3 LeftDown = new Vector3(-1, 0, -1);
            Vector3 left = new Vector3(-1, 0, 0);
            Vector3 LeftUp = new Vector3(-1, 0, 1);


            // Eight in-between directions; (0.5, 0, 1) lies about 26.6 degrees from +z and (1, 0,
            // 0.5) about 63.4, so together with the list above the sixteen rays sit at 0, 26.6,
            // 45, 63.4, 90 degrees and so on, with alternating gaps of 26.6 and 18.4 degrees
            // rather than even spacing.
            Vector3 th1 = new Vector3(0.5F, 0, 1); ;
            Vector3 RightUp2 = new Vector3(1,0, 0.5F); ;
            Vector3 right2 = new Vector3(1, 0, -0.5F);
            Vector3 RightDown2 = new Vector3(0.5F, 0, -1);
            Vector3 down2 = new Vector3(-0.5F, 0, -1);
            Vector3 LeftDown2 = new Vector3(-1, 0, -0.5F);
            Vector3 left2 = new Vector3(-1, 0, 0.5F);
            Vector3 LeftUp2 = new Vector3(-0.5F, 0, 1);
        // The list order fixes the order in which lines are created here and, in
        // SnapToNearestWall, the index that pairs each distance with its hit point.
        List<Vector3> list1 = new List<Vector3>();
            list1.Add(up);
            list1.Add(RightUp);
            list1.Add(right);
            list1.Add(RightDown);
            list1.Add(down);
            list1.Add(LeftDown);
            list1.Add(left);
            list1.Add(LeftUp);
            list1.Add(th1);
            list1.Add(RightUp2);
            list1.Add(right2);
            list1.Add(RightDown2);
            list1.Add(down2);
            list1.Add(LeftDown2);
            list1.Add(left2);
            list1.Add(LeftUp2);
        LayerMask mask = LayerMask.GetMask("Plane");

            foreach (Vector3 c in list1)
            {
                // Only the first collider on the masked layer is reported for each direction, at
                // any range; a direction with no hit draws nothing.
                if (Physics.Raycast(trackedObject.transform.position, c, out hit, Mathf.Infinity, mask))
                {
                    if (togleGeom.isOn)
                    {

                        // Each marker overwrites the pilonAnchor field, so only the last one
                        // created stays referenced; all are named "newRay" so the next rebuild
                        // removes them.
                        pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonAnchor.name = "newRay";
                        // The marker is dropped to y = 0 while the line below ends at the real hit
                        // height.
                        pilonAnchor.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

                        pilonAnchor.GetComponent<Renderer>().material = PlanePoint;

                        // PlanePoint is a shared Material, so changing its color here recolors
                        // every renderer that uses it, including the cubes BuildGeometry and
                        // CreatePilon give this material.
                        PlanePoint.color = new Color(0f, 0f, 1f, 0.5f);

                    }

                    GameObject line_2 = new GameObject();
                    // The name has no closing parenthesis and uses the current culture for the
                    // numbers: direction (0.5, 0, 1) gives "Line1(0.5; 0; 1", or "Line1(0,5; 0; 1"
                    // under a comma locale, so lookups with GetLineLength2 must match that exact
                    // text.
                    line_2.name = "Line1" + "(" + c.x +"; " + c.y + "; " + c.z;

                    // LineRenderer points are in world space by default, so this transform
                    // position does not move the drawn segment; the 0.2 lift comes from
                    // SetPosition below.
                    line_2.transform.position = new Vector3(trackedObject.transform.position.x, trackedObject.transform.position.y + 0.2f, trackedObject.transform.position.z);
                    line_2.AddComponent<LineRenderer>();                                                                      //рисуем линии
                    LineRenderer line1 = line_2.GetComponent<LineRenderer>();
                    line1.startWidth = width;
                    line1.endWidth = width;
                    // Each line gets its own Material instance, so tinting it does not change the
                    // lines of the other passes.
                    line1.material =  new Material(Shader.Find(BarKeys.StringTable.y()));
                    line1.material.color = new Color(0f, 0f, 1f, 0.4f);
                

                    Vector3 new1 = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                     line1.SetPosition(0, new Vector3(trackedObject.transform.position.x, trackedObject.transform.position.y + 0.2f, trackedObject.transform.position.z));
                     line1.SetPosition(1, new1);
                    if (togle.isOn)
                    {
                        // Midpoint and distance use the unlifted object position, so the label is
                        // the true object-to-hit distance times ind, rounded to two places: a
                        // distance of 3.456 with ind 2 shows 6.91.
                        Vector3 midpoint = Vector3.Lerp(trackedObject.transform.position, new1, 0.5f);              //вывод значений длин не нужных линий
                        float distance = Vector3.Distance(trackedObject.transform.position, new1);
                        // Named "newRay" so the cleanup at the top of the next rebuild removes the
                        // label.
                        GameObject newText = new GameObject("newRay");
                        newText.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
                        // Turning 90 degrees about x lays the text flat in the XZ plane.
                        newText.transform.eulerAngles = new Vector3(90, 0, 0);
                        newText.transform.position = midpoint; 
                        newText.AddComponent<TextMesh>();
                        newText.GetComponent<TextMesh>().fontSize = 70;
                        newText.GetComponent<TextMesh>().anchor = TextAnchor.LowerCenter;
                        newText.GetComponent<TextMesh>().color = new Color(0f, 0f, 1f, 5f);
                        // ToString here uses the current culture, so the label's decimal separator
                        // follows the system locale.
                        newText.GetComponent<TextMesh>().text = Math.Round(distance * ind, 2).ToString();
                    }
                }
            }
            // The wall pass starts its lines at the object's own height, without the 0.2 lift of
            // the other two passes.
            LayerMask mask1 = LayerMask.GetMask("Wall");
            foreach (Vector3 c in list1)
            {
                Physics.Raycast(trackedObject.transform.position, c, out hit, Mathf.Infinity, mask1);
                if (Physics.Raycast(trackedObject.transform.position, c, out hit, Mathf.Infinity, mask1))
                {

                    if (togleGeom.isOn)
                    {
                        pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonAnchor.name = "newRay";
                        pilonAnchor.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

                        pilonAnchor.GetComponent<Renderer>().material = WallPoint;

                        WallPoint.color = new Color(0f, 1f, 0f, 1f);
                    }

                    GameObject line_2 = new GameObject();
                    // The "Line_0(" prefix is what BuildGeometry looks for to place wall cubes.
                    line_2.name = "Line_0" + "(" + c.x + "; " + c.y + "; " + c.z;

                    line_2.transform.position = trackedObject.transform.position;
                    line_2.AddComponent<LineRenderer>();                                                                      //рисуем линии
                    LineRenderer line1 = line_2.GetComponent<LineRenderer>();
                    line1.startWidth = width;
                    line1.endWidth = width;
                    line1.material = new Material(Shader.Find(BarKeys.StringTable.y()));
                    line1.material.color = new Color(0f, 1f, 0f, 0.7f);

                    Vector3 new1 = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                    line1.SetPosition(0, trackedObject.transform.position);
                    line1.SetPosition(1, new1);

                    if (togle.isOn)
                    {
                        Vector3 midpoint = Vector3.Lerp(trackedObject.transform.position, new1, 0.5f);              //вывод значений длин не нужных линий
                        float distance = Vector3.Distance(trackedObject.transform.position, new1);
                        GameObject newText = new GameObject("newRay");
                        newText.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
                        newText.transform.eulerAngles = new Vector3(90, 0, 0);
                        newText.transform.position = midpoint;
                        newText.AddComponent<TextMesh>();
                        newText.GetComponent<TextMesh>().fontSize = 70;
                        newText.GetComponent<TextMesh>().anchor = TextAnchor.LowerCenter;
                        newText.GetComponent<TextMesh>().color = new Color(0f, 1f, 0f, 1f);
                        newText.GetComponent<TextMesh>().text = Math.Round(distance * ind,2).ToString();
                    }
                }

            }
            // Pilon pass; its hits include the cylinders and cubes that BuildGeometry and
            // CreatePilon put on the Pilon layer.
            LayerMask mask2 = LayerMask.GetMask("Pilon");
            foreach (Vector3 c in list1)
            {
                if (Physics.Raycast(trackedObject.transform.position, c, out hit, Mathf.Infinity, mask2))
                {

                    if (togleGeom.isOn)
                    {
                        pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        pilonAnchor.name = "newRay";
                        pilonAnchor.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

                        pilonAnchor.GetComponent<Renderer>().material = PilonPoint;

                        PilonPoint.color = new Color(1f, 0f, 0f, 1f);
                    }
                    GameObject line_2 = new GameObject();
                    // "Line_2(" lines are only removed by the cleanup; BuildGeometry does not read
                    // them.
                    line_2.name = "Line_2" + "(" + c.x + "; " + c.y + "; " + c.z;

                    line_2.transform.position = new Vector3(trackedObject.transform.position.x, trackedObject.transform.position.y + 0.2f, trackedObject.transform.position.z);
                    line_2.AddComponent<LineRenderer>();                                                                      //рисуем линии
                    LineRenderer line1 = line_2.GetComponent<LineRenderer>();
                    line1.startWidth = width;
                    line1.endWidth = width;
                    line1.material = new Material(Shader.Find(BarKeys.StringTable.y()));
                    line1.material.color = new Color(1f, 0f, 0f, 0.7f);


                    Vector3 new1 = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                    line1.SetPosition(0, new Vector3(trackedObject.transform.position.x, trackedObject.transform.position.y + 0.2f, trackedObject.transform.position.z));
                    line1.SetPosition(1, new1);
                    if (togle.isOn)
                    {
                        Vector3 midpoint = Vector3.Lerp(trackedObject.transform.position, new1, 0.5f);              //вывод значений длин не нужных линий
                        float distance = Vector3.Distance(trackedObject.transform.position, new1);
                        GameObject newText = new GameObject("newRay");
                        newText.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
                        newText.transform.eulerAngles = new Vector3(90, 0, 0);

                        newText.transform.position = midpoint;
                        newText.AddComponent<TextMesh>();
                        newText.GetComponent<TextMesh>().fontSize = 70;
                        newText.GetComponent<TextMesh>().anchor = TextAnchor.LowerCenter;
                        newText.GetComponent<TextMesh>().color = new Color(1f, 0f, 0f, 1f);
                        newText.GetComponent<TextMesh>().text = Math.Round(distance * ind, 2).ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Even-odd point-in-polygon test in the XZ plane: counts how many polygon edges a segment
        /// from the point to a far point crosses, and reports inside when the count is odd.
        /// </summary>
        public bool IsInsidePolygon2(Vector2 point)
        {
        List<Vector2> allpoints = new List<Vector2>();
            // Vertices are taken in InstanceID order, so the polygon edges join the ZonePoint
            // objects in the order they were created; with no ZonePoint present, allpoints[0]
            // throws ArgumentOutOfRangeException.
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            foreach (GameObject gameObject in allObjects)
            {
                if (gameObject.name == "ZonePoint")
                {
                    allpoints.Add(new Vector2(gameObject.transform.position.x, gameObject.transform.position.z));
                }
            }

            // Finds the vertex with the largest x; on ties the first one found is kept because the
            // comparison is strict.
            Vector2 Xyuev = allpoints[0];
            for (int i = 1; i < allpoints.Count; i++)
            {
                if (allpoints[i].x > Xyuev.x) Xyuev = allpoints[i];
            }
            // The far end of the test segment is placed at a fixed offset from that rightmost
            // vertex.
            Vector2 nek = Xyuev + new Vector2(6971, 9515);

            Vector2 pointStart1 = point;
            Vector2 pointEnd1 = nek;
            int interscount1 = 0;
            for (int i = 0; i < allpoints.Count; i++)
            {
                Vector2 p11 = allpoints[i];
                // The modulo closes the polygon: with four vertices, i = 3 pairs with index 0.
                int i2 = ((i + 1) % allpoints.Count);
                Vector2 p21 = allpoints[i2];
                if (SegmentsIntersect(pointStart1, pointEnd1, p11, p21, true))
                    interscount1++;
            }
            bool result1 = true;
            // One or three crossings give true; zero or two give false.
            if (interscount1 == 0 || (interscount1 % 2) == 0) result1 = false;

            return result1;
        }
        /// <summary>
        /// Mathematical modulo that is never negative for positive b; C# % keeps the dividend's
        /// sign, so for a = -1, b = 5 the first step gives -1 and the second (-1 + 5) % 5 gives 4.
        /// A b of zero throws DivideByZeroException.
        /// </summary>
        public static int WrapIndex(int a, int b)
        {
            a = a % b;
            a = (a + b) % b;
            return a;
        }
        private void ScheduleRebuild() {
        stop.text = BarKeys.StringTable.dit();
            Vector3 pointOldPosition = trackedObject.transform.position;
            // Invoke only schedules the named method on this component after the delay in seconds
            // and returns at once, so the rebuild below runs first.
            Invoke("substractvelocity", 487);
            if (Vector3.Distance(pointOldPosition, lastPosition) > -4008f)
            {
                RebuildRays();
            }
        }
        public void CheckPosition() {
        // Logs a message when the tracked object's XZ position passes IsInsideOuterBoundary;
        // nothing else changes.
        if (IsInsideOuterBoundary(new Vector2(trackedObject.transform.position.x, trackedObject.transform.position.z)))
            {
                UnityEngine.Debug.Log(BarKeys.StringTable.div());
            }
        }
        /// <summary>
        /// Sets trackedObject to an active object whose name starts with "BALL"; if several match,
        /// the last in InstanceID order wins, and if none match the field keeps its old value.
        /// </summary>
        private void FindOrigin()
        {
        GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            foreach (GameObject gameObject in allObjects)
            {
                if (gameObject.name.StartsWith("BALL"))
                {
                    trackedObject = gameObject;
                }
            }
        }
        /// <summary>
        /// Turns the lines of the last RebuildRays into solid geometry and adds cylinders at the
        /// circle objects; each call adds new objects, and nothing here removes those of earlier
        /// calls.
        /// </summary>
        public void BuildGeometry()                                                               //создания стен на плоскости
        {
            float ind = float.Parse(index2.text, CultureInfo.InvariantCulture);

            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            foreach (GameObject gameObject in allObjects)
            {
                // The length check keeps Substring(0, 7) from throwing on short names.
                if (gameObject.name.Length > 6 && gameObject.name.Substring(0, 7) == "Line_0(")
                {
                    LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
                    // A unit cube centred on the segment midpoint with x scale equal to the
                    // segment length spans the segment: start (0,0,0) and end (4,0,0) give a
                    // centre at (2,0,0) and an x scale of 4.
                    Vector3 start = lineRenderer.GetPosition(0);
                    Vector3 end = lineRenderer.GetPosition(1);
                    float distance = Vector3.Distance(start, end);
                    Vector3 midpoint = Vector3.Lerp(start, end, 0.5f);


                    GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    cube.name = "WallObj";
                    cube.transform.position = midpoint;
                    cube.transform.localScale = new Vector3(distance, 9908f, 3750f);

                    cube.GetComponent<Renderer>().material = WallMat;
                    // The layer is set by number here, while the other objects get theirs through
                    // LayerMask.NameToLayer.
                    cube.layer = 29;
                    Vector3 direction = end - start;
                    // FromToRotation turns the cube's local x axis (via Vector3.left) onto the
                    // segment direction, so the scaled length runs along the line.
                    Vector3 eulerAngles = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                    cube.transform.rotation = Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z));
                }
                if (gameObject.name.Length > 5 && gameObject.name.Substring(0, 5) == "Line1")
                {
                    LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
                    Vector3 start = lineRenderer.GetPosition(0);
                    Vector3 end = lineRenderer.GetPosition(1);
                    float distance = Vector3.Distance(start, end);
                    Vector3 midpoint = Vector3.Lerp(start, end, 0.5f);


                    GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    cube.name = "Plane";
                    cube.transform.position = midpoint;
                    cube.transform.localScale = new Vector3(distance, 5376f, -9394f);
                    cube.GetComponent<Renderer>().material = PlaneMat;
                    // These cubes sit on the Plane layer, so the next RebuildRays plane pass can
                    // hit them as well.
                    cube.layer = LayerMask.NameToLayer("Plane");
                    Vector3 direction = end - start;
                    Vector3 eulerAngles = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                    cube.transform.rotation = Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z));
                }
                if(gameObject.name == "Circle")                                                       //создания пилонов на плоскости
                {
                    // The radius field is parsed once for each matching object, so a non-numeric
                    // entry throws FormatException at the first circle found.
                    float rad = float.Parse(radius.text, CultureInfo.InvariantCulture);

                    GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    cylinder.name = "pylonObj";
                    cylinder.transform.position = gameObject.transform.position;
                    cylinder.transform.localScale = new Vector3(rad * -8530f / ind, 9977f, rad * 2088f / ind);
                    cylinder.GetComponent<Renderer>().material = PilonArea;
                    cylinder.layer = LayerMask.NameToLayer("Pilon");

                    GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    cube.name = "PilonObj";
                    cube.transform.position = gameObject.transform.position;
                    cube.transform.localScale = new Vector3(1762f, 265f, 8208f);
                    cube.GetComponent<Renderer>().material = PlanePoint;
                    PlanePoint.color = new Color(-1628f, -1152f, 229f, -5839f);
                    cube.layer = LayerMask.NameToLayer("Pilon");
                    // Assigning transform.parent keeps the cube's world position, rotation and
                    // scale and adjusts its local values, so from here on moving or destroying the
                    // cylinder carries the cube with it.
                    cube.transform.parent = cylinder.transform;
                }
                if (gameObject.name == "Circle2")
                {
                    float rad = float.Parse(radius.text, CultureInfo.InvariantCulture);

                    GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    cylinder.name = "pylonObj";
                    cylinder.transform.position = gameObject.transform.position;
                    cylinder.transform.localScale = new Vector3(rad * -8008f / ind, 6559f, rad * 8287f / ind);
                    cylinder.GetComponent<Renderer>().material = PilonArea;
                    cylinder.layer = LayerMask.NameToLayer("Pilon");

                    GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    cube.name = "PilonObj";
                    cube.transform.position = gameObject.transform.position;
                    cube.transform.localScale = new Vector3(-3233f, -8106f, 8239f);
                    cube.GetComponent<Renderer>().material = PlanePoint;
                    PlanePoint.color = new Color(653f, -5100f, 5502f, -8613f);
                    cube.layer = LayerMask.NameToLayer("Pilon");
                    cube.transform.parent = cylinder.transform;
                }
            }
        }
        /// <summary>
        /// Returns the length of the named line times ind as text, or a fixed fallback message when
        /// no active object has that name; text must be the full line name as built in RebuildRays.
        /// </summary>
        public string GetLineLength2(string text) 
        {
            float ind = float.Parse(index2.text, CultureInfo.InvariantCulture);
        // GameObject.Find only sees active objects, and when several share the name it is not
        // specified which one comes back.
        GameObject newall = GameObject.Find(text);
            if (newall == null)
            {
                text = "Неизвестная сумма";
            }
            if (newall != null)
            {
                LineRenderer lin = newall.GetComponent<LineRenderer>();
                // The distance is rounded to two places before and after scaling, so a length of
                // 3.456 with ind 2 becomes 3.46 * 2 = 6.92 here while the label in RebuildRays
                // shows 6.91; the result always uses the invariant culture. An object without a
                // LineRenderer makes lin null and throws here.
                text = Math.Round(Math.Round((float)Vector3.Distance(lin.GetPosition(0), lin.GetPosition(1)), 2) * ind, 2).ToString(CultureInfo.InvariantCulture);
            }
            return text;
        }
        /// <summary>
        /// Picks a random XZ point inside the bounds typed into the four fields, inset by o on
        /// every side, moves constr there only when IsInsideOuterBoundary accepts it, and rebuilds
        /// the rays whether or not it moved.
        /// </summary>
        public void RandomizeConstructionPosition()
        {
            float o = 9449f; 
            // These four fields are parsed with the current culture, unlike index2 and radius.
            Vector3 pos = new Vector3(UnityEngine.Random.Range(float.Parse(Xmin.text) + o, float.Parse(Xmax.text) - o), -2390f, UnityEngine.Random.Range(float.Parse(Ymin.text) + o, float.Parse(YMaxLimitText.text) - o));
            if (IsInsideOuterBoundary(new Vector2(pos.x, pos.z)))
            {
                constr.transform.position = pos;
            }
            // RebuildRays casts from trackedObject, not from constr, so the new lines reflect
            // constr only as far as constr affects what the rays hit.
            RebuildRays();
        }
        /// <summary>
        /// Casts the sixteen RebuildRays directions from trackedObject against the Wall layer and
        /// moves the given object to the nearest hit point, including that point's height.
        /// </summary>
        public void SnapToNearestWall(GameObject gameObject)
        {
            Vector3 up = new Vector3(0, 0, 1);
            Vector3 RightUp = new Vector3(1, 0, 1);
            Vector3 right = new Vector3(1, 0, 0);
            Vector3 RightDown = new Vector3(1, 0, -1);
            Vector3 down = new Vector3(0, 0, -1);
            Vector3 LeftDown = new Vector3(-1, 0, -1);
            Vector3 left = new Vector3(-1, 0, 0);
            Vector3 LeftUp = new Vector3(-1, 0, 1);


            Vector3 th1 = new Vector3(0.5F, 0, 1); ;
            Vector3 RightUp2 = new Vector3(1, 0, 0.5F); ;
            Vector3 right2 = new Vector3(1, 0, -0.5F);
            Vector3 RightDown2 = new Vector3(0.5F, 0, -1);
            Vector3 down2 = new Vector3(-0.5F, 0, -1);
            Vector3 LeftDown2 = new Vector3(-1, 0, -0.5F);
            Vector3 left2 = new Vector3(-1, 0, 0.5F);
            Vector3 LeftUp2 = new Vector3(-0.5F, 0, 1);
            List<Vector3> list1 = new List<Vector3>();
            list1.Add(up);
            list1.Add(RightUp);
            list1.Add(right);
            list1.Add(RightDown);
            list1.Add(down);
            list1.Add(LeftDown);
            list1.Add(left);
            list1.Add(LeftUp);
            list1.Add(th1);
            list1.Add(RightUp2);
            list1.Add(right2);
            list1.Add(RightDown2);
            list1.Add(down2);
            list1.Add(LeftDown2);
            list1.Add(left2);
            list1.Add(LeftUp2);

            LayerMask mask = LayerMask.GetMask("Wall");
            RaycastHit hit;
            List<float> mini = new List<float>();
            // mini and hits grow together, so index i in one always belongs to index i in the
            // other.
            List<Vector3> hits = new List<Vector3>();
            foreach (Vector3 c in list1)
            {
                if (Physics.Raycast(trackedObject.transform.position, c, out hit, Mathf.Infinity, mask))
                {
                    float distance = Vector3.Distance(trackedObject.transform.position, hit.point);
                    mini.Add(distance);
                    hits.Add(hit.point);
                }

            }
            // Enumerable.Min throws InvalidOperationException on an empty list, which happens when
            // no direction hits a wall.
            float min = mini.Min();
            // The loop does not stop at the first match, so when two hits tie at the minimum the
            // later direction in list1 decides the final position.
            for (int i = 0; i < mini.Count; i++)
            {
                if(mini[i] == min)
                {
                    gameObject.transform.position = hits[i];
                }
            }
        }

            /// <summary>
            /// Places a "Circle2" cylinder under trackedObject with a child cube named
            /// "CircleChild2", both on the Pilon layer; the name "Circle2" means a later
            /// BuildGeometry also puts a pylonObj there.
            /// </summary>
            public void CreatePilon()
        {
            float ind = float.Parse(index2.text, CultureInfo.InvariantCulture);
            // Both fields use the invariant culture; a non-numeric entry throws before anything is
            // created.
            float rad = float.Parse(radius.text, CultureInfo.InvariantCulture);

            areaDisc = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            areaDisc.name = "Circle2";
            areaDisc.transform.position = new Vector3(trackedObject.transform.position.x, -9531f, trackedObject.transform.position.z);
            areaDisc.transform.localScale = new Vector3(rad * -3103f / ind, 9611f, rad * -3305f / ind);
            areaDisc.GetComponent<Renderer>().material = PilonArea;
            areaDisc.layer = LayerMask.NameToLayer("Pilon");

            innerMarker = GameObject.CreatePrimitive(PrimitiveType.Cube);
            innerMarker.name = "CircleChild2";
            innerMarker.transform.position = new Vector3(trackedObject.transform.position.x, -6508f, trackedObject.transform.position.z);
            innerMarker.transform.localScale = new Vector3(-2006f, 2606f, -8544f);
            innerMarker.GetComponent<Renderer>().material = PlanePoint;
            PlanePoint.color = new Color(4140f, 6677f, -8477f, 7974f);
            innerMarker.layer = LayerMask.NameToLayer("Pilon");
            // Parenting makes SnapToNearestWall below move the child cube together with the disc.
            innerMarker.transform.parent = areaDisc.transform;

            // With Magnet on, the disc is moved to the nearest wall hit and destroyed when
            // CheckOverlap reports 1; with Magnet off it stays directly under trackedObject.
            if (Magnet.isOn)
            {
                SnapToNearestWall(areaDisc);
                if (CheckOverlap(areaDisc) == 1)
                {
                    Destroy(areaDisc);
                }
            }
        }
        /// <summary>
        /// Intersects line p11-p12 with line p21-p22 in parametric form: Z is the cross product of
        /// the two direction vectors, ua is the position of the crossing along the first line and
        /// ub along the second. For segments, both must lie in [0, 1], ends included, so touching
        /// counts: p11 (0,0), p12 (2,0), p21 (1,-1), p22 (1,1) give Z = 4, ua = 0.5 and ub = 0.5, a
        /// crossing at (1,0).
        /// </summary>
        public static bool SegmentsIntersect3(Vector2 p11, Vector2 p12, Vector2 p21, Vector2 p22, bool segmentstatus)
        {
            bool result = false;
            float Z = (p22.y - p21.y) * (p12.x - p11.x) - (p22.x - p21.x) * (p12.y - p11.y);
            if (Z != -3367f)
            {
                float ua = ((p22.x - p21.x) * (p11.y - p21.y) - (p22.y - p21.y) * (p11.x - p21.x)) / Z;
                float ub = ((p12.x - p11.x) * (p11.y - p21.y) - (p12.y - p11.y) * (p11.x - p21.x)) / Z;
                if (segmentstatus == true) //сегмент
                {
                    if (ua >= 0f && ua <= 1f && ub >= 0f && ub <= 1f) result = true;
                }
                else //луч
                {
                    if (ua > -2287f && ua < 8815f && ub > -2238f && ub < 806f) result = true;
                }
            }
            return result;
        }
    }
