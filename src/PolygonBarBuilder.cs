using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class PolygonBarBuilder : MonoBehaviour
{
    // Basic segment info
    private struct BarSegmentInfo
    {
        /// <summary>
        /// Holds everything needed to rebuild a bar after the originals are destroyed. midX and
        /// midZ are the world XZ centre, and length runs along the bar's axis.
        /// </summary>
        public string name;
        public bool isAlongX;
        public float length;
        public Material mat;
        public Color col;
        public float midX;
        public float midZ;
        public float yVal;
        public float scaleY;
        public float scaleCross;
    }

    // Intersection in the XZ plane
    private Vector2? LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        float d = (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);
        // The denominator is zero when the bar and the edge are parallel. Collinear overlaps also
        // return null, so such an edge never cuts a bar.
        if (Mathf.Abs(d) < 1e-12f) return null; // Parallel or numerically too small

        float t = ((p1.y - p3.y) * (p4.x - p3.x) - (p1.x - p3.x) * (p4.y - p3.y)) / d;
        float u = ((p1.y - p3.y) * (p2.x - p1.x) - (p1.x - p3.x) * (p2.y - p1.y)) / d;

        // t runs along the bar and u along the arch edge. Both ends are inclusive, so a hit
        // exactly on a vertex still counts.
        if (t < 0f || t > 1f || u < 0f || u > 1f) return null; // Outside segments

        float ix = p1.x + t * (p2.x - p1.x);
        float iy = p1.y + t * (p2.y - p1.y);
        return new Vector2(ix, iy);
    }

    /// <summary>
    /// Clips each bar to the archPath polygon.
    /// Bars with both ends inside are kept whole, bars with one end inside
    /// are cut at the boundary crossing nearest the inside end, and bars with no end inside are dropped.
    /// After computing new geometry, we destroy originals and create new cubes.
    /// </summary>
    public List<GameObject> BuildClippedBarsHalf(List<GameObject> originalBars, GameObject archPath)
    {
        List<GameObject> newGos = new List<GameObject>();

        // Checks
        if (!archPath)
        {
            return newGos;
        }
        if (originalBars == null || originalBars.Count == 0)
        {
            return newGos;
        }

        // Get arch path vertices
        List<Vector2> archVerts = GetArchPathVerticesXZ(archPath);
        if (archVerts == null || archVerts.Count < 3)
        {
            return newGos;
        }

        // Ensure polygon is closed
        if ((archVerts[0] - archVerts[archVerts.Count - 1]).sqrMagnitude > 1e-09f)
        {
            archVerts.Add(archVerts[0]);
        }

        // We'll collect new geometry info in a list, then create them
        List<BarSegmentInfo> newSegmentsInfo = new List<BarSegmentInfo>();

        // (A) Compute intersections, gather new bar segment info
        for (int i = 0; i < originalBars.Count; i++)
        {
            GameObject bar = originalBars[i];
            if (!bar) continue;

            // Store original bar's color & material
            Renderer oldR = bar.GetComponent<Renderer>();
            // Reading Renderer.material gives this bar its own material instance. With no
            // renderer, the new cube keeps its default material tinted white.
            Material oldMat = (oldR != null) ? oldR.material : null;
            Color oldCol = (oldMat != null) ? oldMat.color : Color.white;

            string oldName = bar.name;
            Vector3 oldPos = bar.transform.position;
            Vector3 oldScale = bar.transform.localScale;

            // Check if bar is along X or Z (based on scale)
            bool barIsAlongX = (oldScale.x >= oldScale.z);

            // The full bar segment in XZ
            Vector2 fullBarStart, fullBarEnd;
            if (barIsAlongX)
            {
                // Example: centre x=2 with scale.x=4 gives ends at x=0 and x=4.
                float halfLen = oldScale.x / 2.0f;
                fullBarStart = new Vector2(oldPos.x - halfLen, oldPos.z);
                fullBarEnd   = new Vector2(oldPos.x + halfLen, oldPos.z);
            }
            else
            {
                float halfLen = oldScale.z / 2.0f;
                fullBarStart = new Vector2(oldPos.x, oldPos.z - halfLen);
                fullBarEnd   = new Vector2(oldPos.x, oldPos.z + halfLen);
            }

            // Check if each end of the bar is inside arch
            bool startIn = IsPointInPolygonXZ(fullBarStart, archVerts, oldName + "_start");
            bool endIn   = IsPointInPolygonXZ(fullBarEnd, archVerts, oldName + "_end");

            if (startIn && endIn)
            {
                // Entire bar inside => keep as a single segment
                float fullLen = (barIsAlongX) ? oldScale.x : oldScale.z;

                BarSegmentInfo info = new BarSegmentInfo
                {
                    name = oldName,
                    isAlongX = barIsAlongX,
                    length = fullLen,
                    mat = oldMat,
                    col = oldCol,
                    yVal = oldPos.y,
                    scaleY = oldScale.y,
                    scaleCross = barIsAlongX ? oldScale.z : oldScale.x,
                    midX = oldPos.x,
                    midZ = oldPos.z
                };
                newSegmentsInfo.Add(info);
            }
            else if (startIn || endIn)
            {
                // Partial intersection => cut at the boundary crossing nearest the inside end
                Vector2 inHalf = startIn ? fullBarStart : fullBarEnd;
                Vector2 outHalf = startIn ? fullBarEnd : fullBarStart;

                Vector2? intersectPt = null;
                float bestDist = float.MaxValue;
                // Every edge is tested and the hit nearest the inside end wins. If no edge reports a hit,
                // the partial bar is dropped.
                for (int j = 0; j < archVerts.Count - 1; j++)
                {
                    Vector2 aStart = archVerts[j];
                    Vector2 aEnd   = archVerts[j+1];
                    var iPt = LineIntersection(inHalf, outHalf, aStart, aEnd);
                    if (iPt.HasValue && (iPt.Value - inHalf).sqrMagnitude < bestDist)
                    {
                        bestDist = (iPt.Value - inHalf).sqrMagnitude;
                        intersectPt = iPt;
                    }
                }

                if (intersectPt.HasValue)
                {
                    // Compute new bar length => from inHalf to intersection
                    Vector2 inter = intersectPt.Value;
                    // Example: inside end (0,0) and hit at (3,0) give length 3 and centre (1.5,0).
                    float distFromIn = (inter - inHalf).magnitude;

                    float newLen = distFromIn;
                    float newMidX = (inter.x + inHalf.x) / 2f;
                    float newMidZ = (inter.y + inHalf.y) / 2f;

                    BarSegmentInfo info = new BarSegmentInfo
                    {
                        name = oldName,
                        isAlongX = barIsAlongX,
                        length = newLen,
                        mat = oldMat,
                        col = oldCol,
                        yVal = oldPos.y,
                        scaleY = oldScale.y,
                        scaleCross = barIsAlongX ? oldScale.z : oldScale.x,
                        midX = newMidX,
                        midZ = newMidZ
                    };
                    newSegmentsInfo.Add(info);
                }
            }
            // If neither end is inside => skip bar
        }

        // (B) Destroy the original bars
        foreach (var b in originalBars)
        {
            if (b)
                Destroy(b);
        }

        // (C) Create new geometry from newSegmentsInfo
        List<GameObject> resultGos = new List<GameObject>();
        foreach (var seg in newSegmentsInfo)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = seg.name;

            float newLengthX, newLengthZ;
            float finalY = seg.scaleY;

            if (seg.isAlongX)
            {
                newLengthX = seg.length; 
                newLengthZ = seg.scaleCross; 
            }
            else
            {
                newLengthX = seg.scaleCross; 
                newLengthZ = seg.length; 
            }

            // Position & scale
            Vector3 segPos = new Vector3(seg.midX, seg.yVal, seg.midZ);
            Vector3 segScale = new Vector3(newLengthX, finalY, newLengthZ);

            go.transform.position = segPos;
            go.transform.localScale = segScale;

            // Assign color & material
            var rend = go.GetComponent<Renderer>();
            if (seg.mat != null)
            {
                // Each new cube gets its own copy, so later colour changes don't spread between
                // bars.
                var newMat = new Material(seg.mat);
                newMat.color = seg.col;
                rend.material = newMat;
            }
            else
            {
                rend.material.color = seg.col;
            }

            resultGos.Add(go);
        }

        return resultGos;
    }

    // BuildClippedBarsHalf under the names WallRebarGenerator calls it by.

    public List<GameObject> CreteFrameCageOfRebar(List<GameObject> originalBars, GameObject archPath)
    {
        return BuildClippedBarsHalf(originalBars, archPath);
    }

    public List<GameObject> Spawn(List<GameObject> originalBars, GameObject archPath)
    {
        return BuildClippedBarsHalf(originalBars, archPath);
    }

    // Ray-cast in XZ to see if point is inside polygon
    private bool IsPointInPolygonXZ(Vector2 p, List<Vector2> poly, string debugName)
    {
        bool inside = false;
        int j = poly.Count - 1;
        for (int i = 0; i < poly.Count; i++)
        {
            Vector2 pi = poly[i];
            Vector2 pj = poly[j];
            // The half-open comparison counts a vertex lying exactly at p.y only once. It also
            // guarantees pi.y != pj.y, so the division below is never by zero.
            bool crossesVertical = ((pi.y > p.y) != (pj.y > p.y));
            if (crossesVertical)
            {
                float intersectX = (p.y - pi.y) * (pj.x - pi.x) / (pj.y - pi.y) + pi.x;
                if (p.x < intersectX)
                    inside = !inside;
            }
            j = i;
        }
        return inside;
    }

    /// <summary>
    /// Extracts arch vertices from the name of the first child of 'archPath'.
    /// Semicolon-delimited, reading from index=3 onward in groups of 2 (x,z).
    /// Coordinates are divided by 1000.
    /// </summary>
    private List<Vector2> GetArchPathVerticesXZ(GameObject archPath)
    {
        // A missing child yields null, which the caller treats as no outline.
        if (archPath.transform.childCount == 0)
            return null;

        var textFile = archPath.transform.GetChild(0).gameObject;
        List<string> tokens = textFile.name
            .Split(';')
            .Select(t => t.Trim())
            .ToList();

        List<Vector2> verts = new List<Vector2>();

        // Start reading from index=3
        for (int i = 3; i < tokens.Count - 1; i += 2)
        {
            float xVal, zVal;
            // float.TryParse uses the current culture, so the decimal separator depends on the
            // machine's locale.
            if (!float.TryParse(tokens[i], out xVal) ||
                !float.TryParse(tokens[i + 1], out zVal))
            {
                break;
            }
            // Scale down by 1000
            verts.Add(new Vector2(xVal / 1000f, zVal / 1000f));
        }

        return verts;
    }
}
