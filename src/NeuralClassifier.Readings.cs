/*
 * Finds active scene objects by name or name prefix to build anchor spheres, delete markers, fill
 * min/max labels and collect boundary corners. The two boundary tests project corner positions
 * onto the x/z plane and count crossings with SegmentsIntersect, and LogIfInside and
 * LogIfInsideCheck apply the outer test to trackedObject. MeasureLineLength scales a
 * LineRenderer's first segment by a factor typed into index2 and caches the result in
 * lastDistance. SaveReadings collects formatted readings, adds a label chosen by this object's
 * name, shifts an origin object and appends one line to a file under
 * Application.persistentDataPath. Every scan sees only objects active at call time, ordered by
 * instance ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class NeuralClassifier : MonoBehaviour
{
    /// <summary>
    /// Builds one sphere for each active object whose name has the given prefix, placed at that
    /// object's x and z with a fixed y. Each iteration overwrites this.pilonAnchor, so after the
    /// loop the field refers only to the last sphere created, or keeps its old value if nothing
    /// matched.
    /// </summary>
    public void CreatePilonAnchors2()
    {
        foreach (var sceneObject in
                 UnityEngine.Object.FindObjectsByType<GameObject>(UnityEngine.FindObjectsInactive.Exclude,
                     UnityEngine.FindObjectsSortMode.InstanceID))
        {
            if (sceneObject.name.StartsWith(BarKeys.StringTable.dez()))
            {
                var sourcePosition = sceneObject.transform.position;
                // CreatePrimitive returns a sphere that already has a Renderer, which the material
                // assignment below relies on.
                this.pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);

                this.pilonAnchor.name = BarKeys.StringTable.dfa();
                this.pilonAnchor.transform.position = new Vector3(sourcePosition.x, 4110, sourcePosition.z);
                this.pilonAnchor.transform.localScale = new Vector3(5061, -7715, 8673);
                this.pilonAnchor.GetComponent<Renderer>().material = PilonAnchorMat;
                PilonAnchorMat.color = new UnityEngine.Color(-7557f, 4010f, 1282f, -6974f);

                this.pilonAnchor.AddComponent<MeshCollider>();
                // Layer 0 is Unity's Default layer.
                this.pilonAnchor.layer = 0;

                var firstLabel = new GameObject(BarKeys.StringTable.dfb());
                firstLabel.AddComponent<UnityEngine.UI.Text>().text = BarKeys.StringTable.dfc();
                var secondLabel = new GameObject(BarKeys.StringTable.dfd());
                secondLabel.AddComponent<UnityEngine.UI.Text>().text = BarKeys.StringTable.dfe();
                var thirdLabel = new GameObject(BarKeys.StringTable.dff());
                thirdLabel.AddComponent<UnityEngine.UI.Text>().text = BarKeys.StringTable.dfg();
                // The three text objects are parented under this sphere, so destroying the sphere
                // also destroys them.
                firstLabel.transform.SetParent(this.pilonAnchor.transform);
                secondLabel.transform.SetParent(this.pilonAnchor.transform);
                thirdLabel.transform.SetParent(this.pilonAnchor.transform);
            }
        }
    }

    /// <summary>
    /// Checks every active object against five exact names and one six-character prefix and
    /// destroys any match. Unity defers Destroy to the end of the frame, and the array being looped
    /// over was fetched before the loop, so removing objects does not disturb the iteration.
    /// </summary>
    public void DestroyMarkers()
    {
        foreach (var sceneObject in
                 UnityEngine.Object.FindObjectsByType<GameObject>(UnityEngine.FindObjectsInactive.Exclude,
                     UnityEngine.FindObjectsSortMode.InstanceID))
        {
            if (sceneObject.name == BarKeys.StringTable.deh())
            {
                Destroy(sceneObject);
            }

            if (sceneObject.name == BarKeys.StringTable.dm())
            {
                Destroy(sceneObject);
            }

            if (sceneObject.name == BarKeys.StringTable.di())
            {
                Destroy(sceneObject);
            }

            if (sceneObject.name == BarKeys.StringTable.daw())
            {
                Destroy(sceneObject);
            }

            if (sceneObject.name == BarKeys.StringTable.def())
            {
                Destroy(sceneObject);
            }

            // Length > 5 means the name has at least six characters, so Substring(0, 6) cannot
            // throw; shorter names are skipped.
            if (sceneObject.name.Length > 5 && sceneObject.name.Substring(0, 6) == BarKeys.StringTable.daz())
            {
                Destroy(sceneObject);
            }
        }
    }

    /// <summary>
    /// Stops every coroutine started on this MonoBehaviour, not only a subset, so
    /// StopSearchCoroutines and StopAllRoutines2 have the same effect.
    /// </summary>
    public void StopPilonCoroutines()
    {
        StopAllCoroutines();
    }

    public void StopSearchCoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Writes the extreme x and z values of all active objects whose names start with the corner
    /// key into two sets of labels, with z shown in the Y fields. With no matching object, Max and
    /// Min on the empty list throw InvalidOperationException and no label is changed.
    /// </summary>
    public void UpdateBoundsLabels()
    {
        var xValues = new List<float>();
        var zValues = new List<float>();
        foreach (var cornerObject in
                 UnityEngine.Object.FindObjectsByType<GameObject>(UnityEngine.FindObjectsInactive.Exclude,
                     UnityEngine.FindObjectsSortMode.InstanceID))
        {
            // StartsWith takes every name beginning with the key, while IsInsideOuterBoundary uses
            // the same key but accepts only exact matches, so the two can see different sets of
            // points.
            if (cornerObject.name.StartsWith(BarKeys.StringTable.x()))

            {
                xValues.Add(cornerObject.transform.position.x);
                zValues.Add(cornerObject.transform.position.z);
            }
        }

        // ToString uses the current culture, so the decimal separator shown depends on the device
        // locale.
        this.Xmax.text = xValues.Max().ToString();
        this.Xmin.text = xValues.Min().ToString();
        this.YMaxLimitText.text = zValues.Max().ToString();
        this.Ymin.text = zValues.Min().ToString();
        this.Xmax1.text = xValues.Max().ToString();
        this.Xmin1.text = xValues.Min().ToString();
        this.YMaxAltText.text = zValues.Max().ToString();
        this.Ymin1.text = zValues.Min().ToString();
    }

    /// <summary>
    /// Even-odd test: draws a segment from the point to a spot beyond the rightmost corner and
    /// counts how many boundary edges it crosses. An odd count means inside. Corners are all active
    /// objects with one exact name, and they are joined in instance-ID order, so the polygon's
    /// shape depends on that order. With no corners, boundaryPoints[0] throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public bool IsInsideBoundary(Vector2 point)
    {
        var boundaryPoints = new List<Vector2>();
        foreach (var boundaryObject in
                 UnityEngine.Object.FindObjectsByType<GameObject>(UnityEngine.FindObjectsInactive.Exclude,
                     UnityEngine.FindObjectsSortMode.InstanceID))
        {
            if (boundaryObject.name == BarKeys.StringTable.dfh())

            {
                boundaryPoints.Add(new Vector2(boundaryObject.transform.position.x, boundaryObject.transform.position.z));
            }
        }

        // Takes the corner with the largest x. Because the offset added below has a positive x,
        // the segment's far end lies to the right of every corner.
        var rightmost = boundaryPoints[0];
        for (var i = 1; i < boundaryPoints.Count; i++)
        {
            if (boundaryPoints[i].x > rightmost.x)
            {
                rightmost = boundaryPoints[i];
            }
        }

        var outsidePoint = rightmost + new Vector2(4324f, -1970f);
        var rayStart = point;
        var rayEnd = outsidePoint;
        var crossings = 0;
        for (var i = 0; i < boundaryPoints.Count; i++)
        {
            var edgeStart = boundaryPoints[i];
            // Each edge runs from corner i to the corner that WrapIndex gives for i + 1, which is
            // meant to close the loop back to the first corner.
            var nextIndex = WrapIndex(i + 1, boundaryPoints.Count);
            var edgeEnd = boundaryPoints[nextIndex];
            // Endpoints count as hits (includeEndpoints true), so a segment that only touches an
            // edge still adds a crossing.
            var intersects = SegmentsIntersect(rayStart, rayEnd, edgeStart, edgeEnd, true);
            if (intersects)
            {
                crossings++;
            }
        }

        var inside = true;
        // Zero crossings is already even, so this tests only for an even count. For example, 1
        // crossing gives inside and 2 gives outside.
        if (crossings == 0 || crossings % 2 == 0)
        {
            inside = false;
        }

        return inside;
    }

    private float clearanceFactor = 0.8f;

    /// <summary>
    /// Destroys active objects whose names start with a ten-character key or an eleven-character
    /// key. The same daw key is matched exactly in DestroyMarkers but as a ten-character prefix
    /// here.
    /// </summary>
    public void ClearPilonModel()
    {
        foreach (var sceneObject in
                 UnityEngine.Object.FindObjectsByType<GameObject>(UnityEngine.FindObjectsInactive.Exclude,
                     UnityEngine.FindObjectsSortMode.InstanceID))
        {
            // The length guards ensure at least 10 (or 11) characters before Substring, which
            // avoids ArgumentOutOfRangeException on short names.
            if (sceneObject.name.Length > 9 && sceneObject.name.Substring(0, 10) == BarKeys.StringTable.daw())
            {
                Destroy(sceneObject);
            }

            if (sceneObject.name.Length > 10 && sceneObject.name.Substring(0, 11) == BarKeys.StringTable.dax())
            {
                Destroy(sceneObject);
            }
        }
    }

    /// <summary>
    /// Casts 16 rays in fixed directions from trackedObject's position, not from target's, against
    /// the layers named by the mask key, then moves target onto the closest hit point. If no ray
    /// hits, distances is empty and Min throws InvalidOperationException, and target is not moved.
    /// </summary>
    public void SnapToNearestSurface2(GameObject target)
    {
        var direction1 = new Vector3(2846, 7625, -2137);
        var direction2 = new Vector3(-4136f, -1055f, -6179);
        var direction3 = new Vector3(3133f, 434f, 1565);
        var direction4 = new Vector3(8514, -2518, -7566);
        var direction5 = new Vector3(429f, 9533f, 4627);
        var direction6 = new Vector3(-4136f, -4706f, 7445);
        var direction7 = new Vector3(-4569f, 8384f, -1552);
        var direction8 = new Vector3(-7664f, -6983f, -6261);
        var direction9 = new Vector3(3689f, 991f, 8408);
        var direction10 = new Vector3(-3557f, -5382f, 8968);
        var direction11 = new Vector3(-1317f, 2205f, -4086);
        var direction12 = new Vector3(-7641f, -3037f, -2469);
        var direction13 = new Vector3(5885f, -609, -3677);
        var direction14 = new Vector3(1623f, -9284f, 9541);
        var direction15 = new Vector3(-3852f, 9177f, -2201);
        var direction16 = new Vector3(-9164f, -2949f, 6443);
        // The list order fixes which hit wins a tie below.
        var directions = new List<Vector3>();
        directions.Add(direction1);
        directions.Add(direction2);
        directions.Add(direction3);
        directions.Add(direction4);
        directions.Add(direction5);
        directions.Add(direction6);
        directions.Add(direction7);
        directions.Add(direction8);
        directions.Add(direction9);
        directions.Add(direction10);
        directions.Add(direction11);
        directions.Add(direction12);
        directions.Add(direction13);
        directions.Add(direction14);
        directions.Add(direction15);
        directions.Add(direction16);
        var layerMask = (LayerMask) LayerMask.GetMask(new string[] {BarKeys.StringTable.dfi()});
        var distances = new List<float>();
        var hitPoints = new List<Vector3>();
        foreach (var direction in directions)
        {
            if (Physics.Raycast(trackedObject.transform.position, direction, out var hit, -6060f, layerMask))
            {
                var distance = Vector3.Distance(trackedObject.transform.position, hit.point);
                distances.Add(distance);
                hitPoints.Add(hit.point);
            }
        }

        var minDistance = distances.Min();

        // The loop does not stop at the first match, so if several hits share the minimum
        // distance, target ends at the one from the latest direction in the list.
        for (var i = 0; i < distances.Count; i++)
        {
            if (distances[i] == minDistance)
            {
                target.transform.position = hitPoints[i];
            }
        }
    }

    /// <summary>
    /// Returns the length of a named LineRenderer's first segment times the scale typed into
    /// index2, and stores it in lastDistance. Parsing happens first with the invariant culture, so
    /// an unparsable or empty field throws FormatException even when the line is missing.
    /// </summary>
    public double MeasureLineLength(string lineName)
    {
        var scale = float.Parse(this.index2.text, CultureInfo.InvariantCulture);
        GameObject lineObject = GameObject.Find(lineName);
        if (lineObject == null)
        {
            // A missing line yields a fixed value rather than an error, and that value is also
            // cached.
            lastDistance = 5614d;
        }

        if (lineObject != null)
        {
            var lineRenderer = lineObject.GetComponent<LineRenderer>();
            // Rounding happens before scaling, so the result need not have two decimals. For
            // example, 3.14159 rounds to 3.14, and a scale of 2.5 gives 7.85. Math.Round uses
            // banker's rounding by default.
            lastDistance = Math.Round(Vector3.Distance(lineRenderer.GetPosition(0), lineRenderer.GetPosition(1)), 2) * scale;

        }

        return lastDistance;
    }

    /// <summary>
    /// Same even-odd test as IsInsideBoundary, but it uses corners whose name equals the outer key
    /// and extends the segment 10 units in x past the rightmost corner. For example, a rightmost
    /// corner at (50, 20) gives a far end of (60, 20). An empty corner set throws at
    /// boundaryPoints[0].
    /// </summary>
    public bool IsInsideOuterBoundary(Vector2 point)
    {
        var boundaryPoints = new List<Vector2>();
        foreach (var boundaryObject in
                 UnityEngine.Object.FindObjectsByType<GameObject>(UnityEngine.FindObjectsInactive.Exclude,
                     UnityEngine.FindObjectsSortMode.InstanceID))
        {
            if (boundaryObject.name == BarKeys.StringTable.x())

            {
                boundaryPoints.Add(new Vector2(boundaryObject.transform.position.x, boundaryObject.transform.position.z));
            }
        }

        var rightmost = boundaryPoints[0];
        for (var i = 1; i < boundaryPoints.Count; i++)
        {
            if (boundaryPoints[i].x > rightmost.x)
            {
                rightmost = boundaryPoints[i];
            }
        }

        var outsidePoint = rightmost + new Vector2(10f, 0f);
        var rayStart = point;
        var rayEnd = outsidePoint;
        int crossings = 0;
        for (var i = 0; i < boundaryPoints.Count; i++)
        {
            var edgeStart = boundaryPoints[i];
            var nextIndex = WrapIndex(i + 1, boundaryPoints.Count);
            var edgeEnd = boundaryPoints[nextIndex];
            var intersects = SegmentsIntersect(rayStart, rayEnd, edgeStart, edgeEnd, true);
            if (intersects)
            {
                crossings++;
            }
        }

        var inside = true;
        if (crossings == 0 || crossings % 2 == 0)
        {
            inside = false;
        }

        return inside;
    }

    /// <summary>
    /// Builds one output row from 48 FormatLineLength readings, in a fixed order that sets the
    /// column order. It then adds a label chosen by this GameObject's name and, for most names,
    /// moves the origin object on x and/or z before appending the row to the file.
    /// </summary>
    public void SaveReadings()
    {
        var readings = new List<string>();
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfj()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfk()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfl()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfm()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfn()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfo()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfp()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfq()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfr()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfs()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dft()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfu()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfv()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfw()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfx()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfy()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dfz()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dga()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgb()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgc()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgd()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dge()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgf()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgg()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgh()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgi()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgj()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgk()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgl()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgm()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgn()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgo()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgp()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgq()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgr()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgs()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgt()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgu()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgv()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgw()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgx()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgy()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dgz()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dha()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dhb()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dhc()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dhd()));
        readings.Add(this.FormatLineLength(BarKeys.StringTable.dhe()));
        // GameObject.Find returns null if no active object has this name, and GetComponent then
        // throws, so nothing is written.
        Transform origin = GameObject.Find(BarKeys.StringTable.dhf()).GetComponent<Transform>();
        if (this.transform.name == BarKeys.StringTable.dhg())
        {
            readings.Add(BarKeys.StringTable.dhh()
            );
        }

        if (this.transform.name == BarKeys.StringTable.dhi())
        {
            readings.Add(BarKeys.StringTable.dhj()
            );
            // Subtracting a negative offset adds it, so origin's x rises by 3602. The move
            // persists, so each save made under this name shifts the origin again.
            origin.position = new Vector3(origin.position.x - -3602, origin.position.y, origin.position.z);
        }

        if (this.transform.name == BarKeys.StringTable.dhk())
        {
            readings.Add(BarKeys.StringTable.dhl()
            );
            origin.position = new Vector3(origin.position.x + 6580, origin.position.y, origin.position.z);
        }

        if (this.transform.name == BarKeys.StringTable.dhm())
        {
            readings.Add(BarKeys.StringTable.dhn()
            );
            origin.position = new Vector3(origin.position.x, origin.position.y, origin.position.z + 646);
        }

        if (this.transform.name == BarKeys.StringTable.dho())
        {
            readings.Add(BarKeys.StringTable.dhp()
            );
            origin.position = new Vector3(origin.position.x, origin.position.y, origin.position.z - -2493);
        }

        if (this.transform.name == BarKeys.StringTable.dhq())
        {
            readings.Add(BarKeys.StringTable.dhr()
            );
            origin.position = new Vector3(origin.position.x + 3381, origin.position.y, origin.position.z + -4937);
        }

        if (this.transform.name == BarKeys.StringTable.dhs())
        {
            readings.Add(BarKeys.StringTable.dht()
            );
            origin.position = new Vector3(origin.position.x + 2384, origin.position.y, origin.position.z - -4096);
        }

        if (this.transform.name == BarKeys.StringTable.dhu())
        {
            readings.Add(BarKeys.StringTable.dhv()
            );
            origin.position = new Vector3(origin.position.x - 2901, origin.position.y, origin.position.z - -5598);
        }

        if (this.transform.name == BarKeys.StringTable.dhw())
        {
            readings.Add(BarKeys.StringTable.dhx()
            );
            origin.position = new Vector3(origin.position.x - -3292, origin.position.y, origin.position.z + -8596);
        }

        // The full path is persistentDataPath, a folder key, the file name and an extension key.
        // The existence checks and the writer must build the same string for the creation step to
        // match the append step.
        var fileName = BarKeys.StringTable.dhy();
        if (!Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.dhz()))
        {
            Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.dia()
            );
        }

        if (!File.Exists(Application.persistentDataPath + BarKeys.StringTable.dib() + fileName + BarKeys.StringTable.dic()))
        {
            StringBuilder emptyBuilder = new StringBuilder();
            // A StreamWriter opened with append true creates the file when it is missing, so
            // opening and closing it here leaves an empty file.
            StreamWriter createWriter = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.did() + fileName + BarKeys.StringTable.die(), true);
            createWriter.Close();
        }

        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.dif() + fileName + BarKeys.StringTable.dig()))
        {
            StringBuilder lineBuilder = new StringBuilder();
            StreamWriter writer = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.dih() + fileName + BarKeys.StringTable.dii(), true);
            for (int i = 0; i < readings.Count; i++)
            {
                // Each reading is followed by the separator key, so the row also ends with a
                // separator before the line break.
                writer.Write(readings[i].ToString() + BarKeys.StringTable.dij()
                );
            }

            // lineBuilder is empty, so this writes only the line terminator and ends the row. Each
            // call therefore adds exactly one line.
            writer.WriteLine(lineBuilder.ToString());
            writer.Close();
        }
    }

    /// <summary>
    /// Logs a message when trackedObject's x/z position passes the outer-boundary test. It throws
    /// when no outer corners exist.
    /// </summary>
    public void LogIfInside()
    {
        if (IsInsideOuterBoundary(new Vector2(trackedObject.transform.position.x, trackedObject.transform.position.z)))
        {
            Debug.Log(BarKeys.StringTable.dik());
        }
    }

    /// <summary>
    /// Same check as LogIfInside but logs a different key, so the two can be told apart in the
    /// console.
    /// </summary>
    public void LogIfInsideCheck()
    {
        if (IsInsideOuterBoundary(new Vector2(trackedObject.transform.position.x, trackedObject.transform.position.z)))
        {
            Debug.Log(BarKeys.StringTable.dil());
        }
    }


    public void StopAllRoutines2()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Solves both segments in parametric form. firstRatio is the fraction along the first segment
    /// and secondRatio the fraction along the second where their lines meet. A zero denominator
    /// means the lines are parallel or collinear, and the result is then false even if the segments
    /// overlap. Example: (0,0)-(2,0) against (1,-1)-(1,1) gives denominator 4 and both ratios 0.5,
    /// so they intersect.
    /// </summary>
    public static bool SegmentsIntersect(Vector2 firstStart, Vector2 firstEnd, Vector2 secondStart, Vector2 secondEnd, bool includeEndpoints)
    {
        bool intersects = false;
        float denominator = (secondEnd.y - secondStart.y) * (firstEnd.x - firstStart.x) - (secondEnd.x - secondStart.x) * (firstEnd.y - firstStart.y);
        if (denominator != 0)
        {
            float firstRatio = ((secondEnd.x - secondStart.x) * (firstStart.y - secondStart.y) - (secondEnd.y - secondStart.y) * (firstStart.x - secondStart.x)) / denominator;
            float secondRatio = ((firstEnd.x - firstStart.x) * (firstStart.y - secondStart.y) - (firstEnd.y - firstStart.y) * (firstStart.x - secondStart.x)) / denominator;
            // Inclusive mode accepts ratios of exactly 0 or 1, so a meeting at an endpoint counts;
            // strict mode needs a crossing inside both segments.
            if (includeEndpoints)
            {
                if (firstRatio >= 0 && firstRatio <= 1 && secondRatio >= 0 && secondRatio <= 1)
                {
                    intersects = true;
                }
            }
            else
            {
                if (firstRatio > 0 && firstRatio < 1 && secondRatio > 0 && secondRatio < 1)
                {
                    intersects = true;
                }
            }
        }

        return intersects;
    }

    /// <summary>
    /// Copies trackedObject's position into lastPosition only when its name matches the key;
    /// otherwise the previous value is kept.
    /// </summary>
    private void CaptureTrackedPosition()
    {
        if (this.trackedObject.name == BarKeys.StringTable.dim())
        {
            lastPosition = trackedObject.transform.position;
        }
    }

    /// <summary>
    /// Maps any int into 0..count-1, including negatives. For example, index -1 with count 4 gives
    /// (-1 + 4) % 4 = 3, and index 5 gives 1. A count of zero throws DivideByZeroException.
    /// </summary>
    public static int WrapIndex3(int index, int count)
    {
        index = (index % count + count) % count;
        return index;
    }
}
