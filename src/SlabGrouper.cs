/*
 * Sorts the active scene objects into slabs, walls and supports by a 12-character name prefix, and
 * reads each one's geometry from semicolon-separated numbers in its name. GroupSlabs then matches
 * every slab with the supports and walls whose top lies within a tolerance of the slab's underside
 * and whose plan position falls inside the slab outline. The point test is a ray-casting check in
 * IsPointInPolygon. The result holds one list per slab, with the slab object first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SlabGrouper : MonoBehaviour
{
    public List<List<GameObject>> SlabSupports;

    public float Tolerance = 50f;


    /// <summary>
    /// Ray casting: counts how many outline edges cross a horizontal ray running right from the
    /// point, and an odd count means inside. Points exactly on an edge may land on either side.
    /// </summary>
    private bool IsPointInPolygon(Vector2 point, Vector2[] pts)
    {
        // Ensure we have at least 3 vertices for a valid polygon
        if (pts == null || pts.Length < 3)
            return false;

        bool inside = false;

        int count = pts.Length;

        // The loop pairs each vertex with the one before it, so the closing edge from the last
        // vertex to the first is tested too.
        int j = count - 1;  // Last vertex is the 'previous' one to the first

        for (int i = 0; i < count; i++)
        {
            // Check if the edge (j -> i) crosses the horizontal ray to the right of the point
            if ((pts[i].y > point.y) != (pts[j].y > point.y) &&
                (point.x < (pts[j].x - pts[i].x) * (point.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x))
            {
                // Example: for the square (0,0),(10,0),(10,10),(0,10) and point (5,5), only the
                // right edge crosses to the right (x=10), so there is one toggle and the point is
                // inside.
                inside = !inside;
            }
            j = i;  // Move to the next vertex
        }

        return inside;
    }

    private class SlabOutline
    {
        public GameObject Slab;
        public float BaseHeight;
        public float Thickness;
        public Vector2[] Outline;
    }

    /// <summary>
    /// Returns null if the name has too few fields or a field fails float.Parse, and callers skip
    /// null. float.Parse uses the current culture's decimal separator.
    /// </summary>
    private SlabOutline ExtractPolygon(GameObject polygon)
    {
        try
        {
            List<string> parts = polygon.name.Split(';').ToList();

            // id;BaseHeight;Thickness;x;y;x;y;...

            float PolyLB = float.Parse(parts[1].Trim());
            float Height = float.Parse(parts[2].Trim());

            var pts = new List<Vector2>();

            // The bound Count - 1 stops at the last complete x;y pair, so a trailing unpaired
            // value is ignored. Fewer than three pairs still parses, but the point test then
            // always returns false.
            for (int i = 3; i < parts.Count - 1; i += 2)
            {
                float x = float.Parse(parts[i].Trim());
                float y = float.Parse(parts[i + 1].Trim());
                pts.Add(new Vector2(x, y));
            }


            return new SlabOutline()
            {
                Slab = polygon,
                BaseHeight = PolyLB,
                Thickness = Height,
                Outline = pts.ToArray(),
            };
        }
        catch
        {
            return null;
        }
    }


    private class WallData
    {
        public GameObject WallObject;
        public float WallBaseHeight;
        public float WallThickness;
        public float WallHeight;
        public Vector2 CornerA;
        public Vector2 CornerB;
    }


    /// <summary>
    /// Needs at least eight fields; anything after index 7 is ignored. Any parse or index failure
    /// yields null.
    /// </summary>
    private WallData ExtractWall(GameObject line)
    {
        try
        {
            List<string> parts = line.name.Split(';').ToList();

            // id;BaseHeight;Thickness;Height;p1(x,y);p2(x,y)

            float wallLB = float.Parse(parts[1].Trim());
            float thickness = float.Parse(parts[2].Trim());
            float height = float.Parse(parts[3].Trim());
            
            float x1 = float.Parse(parts[4].Trim());
            float y1 = float.Parse(parts[5].Trim());
            float x2 = float.Parse(parts[6].Trim());
            float y2 = float.Parse(parts[7].Trim());


            return new WallData()
            {
                WallObject = line,
                WallBaseHeight = wallLB,
                WallThickness = thickness,
                WallHeight = height,

                CornerA = new Vector2(x1, y1),
                CornerB = new Vector2(x2, y2),
            };
        }
        catch
        {
            return null;
        }
    }


    private class Support
    {
        public GameObject SupportObject;
        public float PositionX;
        public float PositionY;
        public float Start;
        public float Length;
    }


    /// <summary>
    /// Fields 4 and 5 are skipped; only X, Y, Start and the field at index 6 are read.
    /// </summary>
    private Support ExtractSupport(GameObject line)
    {
        try
        {
            List<string> parts = line.name.Split(';').ToList();

            // id;X;Y;Start;..;..;Length

            float p1X = float.Parse(parts[1].Trim());
            float p1Y = float.Parse(parts[2].Trim());
            float StartDY = float.Parse(parts[3].Trim());
            float ObjSize = float.Parse(parts[6].Trim());

            return new Support()
            {
                SupportObject = line,
                PositionX = p1X,
                PositionY = p1Y,
                Start = StartDY,
                Length = ObjSize,
            };
        }
        catch
        {
            return null;
        }
    }




    /// <summary>
    /// StDis is the largest allowed gap between the top of a support or wall and the slab
    /// underside.
    /// </summary>
    public List<List<GameObject>> GroupSlabs(float StDis)
    {
        // Find all walls and slabs in the scene
        GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        List<SlabOutline> allSlabsHeights = new List<SlabOutline>();

        var PolyList = new List<Support>();
        var allLines = new List<WallData>();

        foreach (GameObject obj in allObjects)
        {
            // Names shorter than 12 characters are skipped, so Substring cannot throw.
            if (obj.name.Length >= 12)
            {
                string prefix = obj.name.Substring(0, 12);

                // The prefix is compared with keys from BarKeys.StringTable, and the first match
                // decides the kind. An object that fails to parse is dropped silently.
                if (prefix == BarKeys.StringTable.pm())
                {
                    SlabOutline newSlab = ExtractPolygon(obj);
                    if (newSlab != null) allSlabsHeights.Add(newSlab);
                }

                else if (prefix == BarKeys.StringTable.qb())
                {
                    WallData wallPoly = ExtractWall(obj);
                    if (wallPoly != null) allLines.Add(wallPoly);
                }

                else if (prefix == BarKeys.StringTable.pz())
                {
                    var support = ExtractSupport(obj);
                    if (support != null) PolyList.Add(support);
                }
            }
        }


        // Parallel processing for faster execution
        var result = new List<List<GameObject>>(allSlabsHeights.Count);

        // Each slab is handled on its own task, so the outer lists come out in completion order,
        // not scene order.
        System.Threading.Tasks.Parallel.ForEach(allSlabsHeights, slab =>
        {
            // Example: BaseHeight 300 and Thickness 20 give h = 280. A support with Start 0 and
            // Length 275 is 5 away, so it passes when StDis = 10.
            float h = slab.BaseHeight - slab.Thickness;
            var relevantSupports = new List<GameObject>();
            // The slab object always comes first, so every inner list has at least one entry, even
            // with no matches.
            relevantSupports.Add(slab.Slab);

            foreach (var polyObj in PolyList)
            {
                // Start + Length is the support's top. Only its single X/Y point is checked
                // against the outline.
                if (Mathf.Abs(polyObj.Start + polyObj.Length - h) <= StDis)
                {
                    Vector2 p1 = new Vector2(polyObj.PositionX, polyObj.PositionY);
                    if (IsPointInPolygon(p1, slab.Outline))
                    {
                        lock (relevantSupports)
                        {
                            relevantSupports.Add(polyObj.SupportObject);
                        }
                    }
                }
            }


            foreach (var line in allLines)
            {
                if (Mathf.Abs(line.WallBaseHeight + line.WallHeight - h) <= StDis)
                {
                    bool inp1 = IsPointInPolygon(line.CornerA, slab.Outline);
                    bool inp2 = IsPointInPolygon(line.CornerB, slab.Outline);

                    // A wall is kept only if both end points are inside the outline. A wall that
                    // crosses the slab edge is left out.
                    if (inp1 && inp2)
                    {
                        lock (relevantSupports)
                        {
                            relevantSupports.Add(line.WallObject);
                        }
                    }
                }
            }


            // The lock is needed because List.Add is not thread-safe and many tasks add to result
            // at the same time.
            lock (result)
            {
                result.Add(relevantSupports);
            }

        });

        return result;
    }
}
