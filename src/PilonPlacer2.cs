/*
 * Places pilons along architectural walls over a slab outline and hands each accepted one to the
 * Builder as a beam with rebar. RunPlacement resets the placed list and the minimum spacing, first
 * tries the slab's corners, then tries a shuffled grid of sample points over the slab's bounding
 * box. Each candidate is snapped to the nearest architectural wall, then rejected if it lies
 * closer than the minimum spacing to an earlier pilon or a bearing wall. Accepted pilons are slid
 * to fit inside their wall and recorded, so later candidates are checked against them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PilonPlacer2 : MonoBehaviour
{
    public GameObject pilonPrefab;
    public List<GameObject> architecturalWalls;
    public List<GameObject> bearingWalls;
    public float desiredDistance = 4f;
    public float tolerancePercent = 15f;
    public float step = 0.5f;
    public List<Vector3> slabPoints;
    public float pilonThickness = 0.2f;
    public float pilonLength = 1f;
    private List<Vector3> placedPilons = new List<Vector3>();
    public ModelManager Builder;
    private float dMin;
    #region metoda1
    Bounds GetSlabBounds()
    {
        // Starts from the first slab point, so slabPoints must not be empty or the indexer throws.
        Bounds bounds = new Bounds(slabPoints[0], Vector3.zero);
        foreach (var p in slabPoints)
        {
            bounds.Encapsulate(p);
        }
        return bounds;
    }
    List<Vector3> GenerateSamplePoints()
    {
        Bounds bounds = GetSlabBounds();
        List<Vector3> points = new List<Vector3>();
        // Sample points lie on a grid at y = 0 over the slab's XZ box. For example, x from 0 to 2
        // with step 0.5 visits 0, 0.5, 1, 1.5 and 2, as far as float addition reaches 2 exactly.
        // step must be positive, or the loops never end.
        for (float x = bounds.min.x; x <= bounds.max.x; x += step)
        {
            for (float z = bounds.min.z; z <= bounds.max.z; z += step)
            {
                points.Add(new Vector3(x, 0, z));
            }
        }
        return points;
    }
    void ShufflePoints(List<Vector3> points)
    {
        // Fisher–Yates shuffle: the integer Random.Range excludes its upper bound, so r lies in
        // 0..i. This gives random spacing order instead of a sweep along the grid.
        for (int i = points.Count - 1; i > 0; i--)
        {
            int r = Random.Range(0, i + 1);
            Vector3 tmp = points[i];
            points[i] = points[r];
            points[r] = tmp;
        }
    }
    List<Vector3> GetConvexCorners(List<Vector3> polygon)
    {
        List<Vector3> convexCorners = new List<Vector3>();
        for (int i = 0; i < polygon.Count; i++)
        {
            Vector3 prev = polygon[(i - 1 + polygon.Count) % polygon.Count];
            Vector3 curr = polygon[i];
            Vector3 next = polygon[(i + 1) % polygon.Count];

            Vector3 dirPrev = (prev - curr).normalized;
            Vector3 dirNext = (next - curr).normalized;

            // Vector3.Angle gives an unsigned 0–180° angle between the two edge directions. A
            // right-angle corner gives 90° and is kept. A straight-through vertex gives 180° and
            // is also kept. Only spikes sharper than 30° are dropped.
            float angle = Vector3.Angle(dirPrev, dirNext);

            // Konvexní roh → tam chceme sloupy
            if (angle > 30f)
            {
                convexCorners.Add(curr);
            }
        }
        return convexCorners;
    }
    bool IsValidPosition(Vector3 candidate, out float minDistFound)
    {
        minDistFound = float.PositiveInfinity;
        foreach (var existing in placedPilons)
        {
            // Spacing between pilons is measured in XZ only, so height differences do not count.
            float dist = Vector2.Distance(new Vector2(candidate.x, candidate.z), new Vector2(existing.x, existing.z));
            if (dist < minDistFound) minDistFound = dist;
            // Returns at the first violation, so minDistFound then holds only the smallest
            // distance seen so far.
            if (dist < dMin) return false;
        }

        foreach (var wall in bearingWalls)
        {
            // Bearing walls are measured in 3D to their collider. A wall with no collider yields
            // infinity and never blocks a candidate.
            var dist = DistanceToWall(candidate, wall);
            if (dist < minDistFound) minDistFound = dist;
            if (dist < dMin) return false;
        }
        return true;
    }
    Vector3 AlignPositionToArchitecturalWall(Vector3 pilonPos, out Quaternion pilonRotation, out GameObject wallThatPilonBelongs)
    {
        float bestDist = Mathf.Infinity;
        Vector3 bestPos = pilonPos;
        pilonRotation = Quaternion.identity;
        wallThatPilonBelongs = null;
        foreach (var wall in architecturalWalls)
        {
            Collider wallCollider = wall.GetComponent<Collider>();
            if (wallCollider != null)
            {
                // Snaps the candidate onto the closest point of the nearest collider. Walls
                // without a collider are ignored, and if none qualify the wall stays null.
                Vector3 closestPoint = wallCollider.ClosestPoint(pilonPos);
                float dist = Vector3.Distance(pilonPos, closestPoint);

                if (dist < bestDist)
                {
                    bestDist = dist;
                    bestPos = closestPoint;
                    pilonRotation = wall.transform.rotation;
                    wallThatPilonBelongs = wall;
                }
            }
        }
        return bestPos;

    }
    void SpawnPilonForPosition(Vector3 pos, Quaternion rotation, GameObject wall)
    {
        // Candidates with no matching wall are dropped without being recorded.
        if (wall == null) return;
        Transform wallTransform = wall.GetComponent<Transform>();
        Vector3 wallCenter = wallTransform.position;
        float halfLength = wallTransform.localScale.x;

        Vector3 wallDir = wallTransform.right;
        
        // The wall ends lie localScale.x / 2 on either side of the wall's centre, along its right
        // axis.
        Vector3 wallStart = wallCenter - wallDir * (halfLength / 2.0f);
        Vector3 wallEnd = wallCenter + wallDir * (halfLength / 2.0f);
        // hlavní rovina stěny v XZ

        Vector3 pos2D = new Vector3(pos.x, 0, pos.z);
        
        Vector3 start2D = new Vector3(wallStart.x, 0, wallStart.z);
        Vector3 end2D = new Vector3(wallEnd.x, 0, wallEnd.z);
        
        Vector3 lineDir = (end2D - start2D).normalized;
        Vector3 projToLine = Vector3.Project(pos2D - start2D, lineDir) + start2D;
        float startDist = Vector3.Distance(projToLine, start2D);
        float endDist = Vector3.Distance(projToLine, end2D);

        // Slides the pilon along the wall so its full length stays within the wall. For example,
        // with pilonLength 1 and startDist 0.2, it moves 0.3 toward the far end.
        if (startDist < pilonLength / 2.0f)
        {
            projToLine += lineDir * (pilonLength / 2.0f - startDist);
        }
        else if (endDist < pilonLength / 2.0f)
        {
            projToLine -= lineDir * (pilonLength / 2.0f - endDist);
        }
        // Height is taken from the wall's centre.
        pos = new Vector3(projToLine.x, wallTransform.position.y, projToLine.z);
        
        // The name is a fixed prefix, a timestamp and a random number from 1 to 9998.
        // DestroyUnlistedPilons relies on this prefix.
        string name = BarKeys.StringTable.pz() + System.DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1,9999).ToString();
        float yaw = Quaternion.LookRotation(wallDir).eulerAngles.y;
        // The base height passed is the wall's centre y minus half its localScale.y. Yaw is the
        // wall direction's heading turned by 90°.
        Builder.CreateBeamWithRebar(
            name,
            pos.x,
            pos.z,
            (pos.y - wallTransform.localScale.y/2f),
            pilonLength, //Sloupík délky 1 m
            pilonThickness, 
            wallTransform.localScale.y, //Šířka prvku.
            0.02f, 
            yaw+90, //základní rotace
            6f, 
            0.02f, 
            0.006f,
            0.2f,
            -370f
            
        );
        // Records the adjusted position, so spacing checks for later candidates use where the
        // pilon actually went.
        placedPilons.Add(pos);
    }
    float DistanceToWall(Vector3 candidate, GameObject wall)
    {
        Collider wallCollider = wall.GetComponent<Collider>();
        if (wallCollider != null)
        {
            Vector3 closestPoint = wallCollider.ClosestPoint(candidate);
            return Vector3.Distance(candidate, closestPoint);
        }
        return Mathf.Infinity;
    }
    void PlaceCornerPilons()
    {
        foreach (var sample in GetConvexCorners(slabPoints))
        {
            Vector3 candidate = sample;
            Quaternion pilonRotation;
            GameObject architecturalWall;
            candidate = AlignPositionToArchitecturalWall(candidate, out pilonRotation, out architecturalWall);
            float minDist;
            if (IsValidPosition(candidate, out minDist))
                SpawnPilonForPosition(candidate, pilonRotation, architecturalWall);
        }
    }
    void LookRandomLocation(List<Vector3> origonalPositions)
    {
        foreach (var sample in origonalPositions)
        {
            Vector3 candidate = sample;
            Quaternion pilonRotation;
            GameObject architecturalWall;
            candidate = AlignPositionToArchitecturalWall(candidate, out pilonRotation, out architecturalWall);
            float minDist;
            if (IsValidPosition(candidate, out minDist))
                SpawnPilonForPosition(candidate, pilonRotation, architecturalWall);
        }
    }
    public void DestroyUnlistedPilons(List<GameObject> newPilons)
    {
        HashSet<GameObject> keep = new HashSet<GameObject>(newPilons);

        // Scans every active GameObject in the scene.
        foreach (var p in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Destroys any object not in newPilons whose name is 13 to 39 characters long and
            // starts with the 12-character pilon prefix.
            if (!keep.Contains(p) && p.name.Length > 12 && p.name.Length<40 && p.name.Substring(0,12)== BarKeys.StringTable.pz())
            {
                UnityEngine.Object.Destroy(p);
            }
        }
    }
    public void RunPlacement()
    {
        // Clears earlier results so a repeated run does not space against old pilons.
        placedPilons = new List<Vector3>();
        // dMin must be set before any placement, since IsValidPosition reads it. For example, 4 ×
        // (1 − 15/100) = 3.4.
        dMin = desiredDistance * (1f-tolerancePercent/100f);
        PlaceCornerPilons();
        List<Vector3> samplePoints = GenerateSamplePoints();
        ShufflePoints(samplePoints);
        LookRandomLocation(samplePoints);
    }
    #endregion
}
