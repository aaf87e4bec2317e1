/*
 * Builds a four-layer reinforcing bar cage inside a foundation object, with each bar a scaled cube
 * GameObject. BuildRebarCageAlt reads the outline from the name of the object's first child and
 * closes the polygon. It takes the bottom and top heights from the renderer's world bounds and
 * then calls PlaceRebarLayer once per layer. PlaceRebarLayer sweeps parallel lines across the
 * outline's bounding box at the given pitch and asks GetClippedSegments which stretches of each
 * line lie inside the polygon. It trims each stretch by the cover offset and creates one cube per
 * stretch. CreateMeshOfFloatingRebarCage and Spawn pass their arguments straight through.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using BriefFiniteElementNet.Elements;
using BriefFiniteElementNet;
using TMPro;

/// <summary>
/// Holds no fields, so each call works only on its arguments and the foundation object it is given.
/// </summary>
public class RebarGenerator3 : MonoBehaviour
{
    /// <summary>
    /// 실제 잘려진 선분 구간을 반환
    /// </summary>
    List<(float, float)> GetClippedSegments(List<Vector2> polygon, Vector2 fixedPt1, Vector2 fixedPt2)
    {
        // Two points with equal y mean a horizontal scan line whose crossings are x values;
        // otherwise the line is taken as vertical at fixedPt1.x with y crossings, so callers must
        // pass points that share one coordinate.
        bool isFixedY = Math.Abs(fixedPt1.y - fixedPt2.y) < 1e-9f;
        List<float> intersections = new List<float>();

        // Only edges from point i to point i+1 are tested, so the polygon must already repeat its
        // first point at the end for the closing edge to count.
        for (int i = 0; i < polygon.Count - 1; i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[i + 1];

            if (isFixedY)
            {
                float fixedY = fixedPt1.y;
                // An edge counts when the scan line lies between its endpoints, with both ends
                // included.
                if ((a.y <= fixedY && b.y >= fixedY) || (a.y >= fixedY && b.y <= fixedY))
                {
                    float denom = b.y - a.y;
                    // An edge lying along the scan line has no single crossing point and is
                    // skipped.
                    if (Math.Abs(denom) < 1e-12f) continue;
                    float t = (fixedY - a.y) / denom;
                    float x = a.x + t * (b.x - a.x);
                    intersections.Add(x);
                }
            }
            else
            {
                float fixedX = fixedPt1.x;
                if ((a.x <= fixedX && b.x >= fixedX) || (a.x >= fixedX && b.x <= fixedX))
                {
                    float denom = b.x - a.x;
                    if (Math.Abs(denom) < 1e-12f) continue;
                    float t = (fixedX - a.x) / denom;
                    float y = a.y + t * (b.y - a.y);
                    intersections.Add(y);
                }
            }
        }

        // After sorting, crossings are paired as entry and exit by the even-odd rule. A square
        // from 0 to 2 crossed at y=1 gives [0,2] and the stretch (0,2), while a notched outline
        // giving [0,1,3,4] yields (0,1) and (3,4); an odd leftover crossing stays unpaired.
        intersections.Sort();
        List<(float, float)> raw = new List<(float, float)>();
        for (int i = 0; i < intersections.Count - 1; i += 2)
        {
            float s = intersections[i];
            float e = intersections[i + 1];
            if (e > s) raw.Add((s, e));
        }

        // Each inside stretch is clamped to the span between the two given points, and a stretch
        // that vanishes is marked (0,0) so the filter below drops it.
        if (isFixedY)
        {
            float xMin = Mathf.Min(fixedPt1.x, fixedPt2.x);
            float xMax = Mathf.Max(fixedPt1.x, fixedPt2.x);
            for (int i = 0; i < raw.Count; i++)
            {
                float s = Mathf.Max(raw[i].Item1, xMin);
                float e = Mathf.Min(raw[i].Item2, xMax);
                if (e <= s) raw[i] = (0f, 0f);
                else raw[i] = (s, e);
            }
            raw = raw.Where(x => x.Item2 > x.Item1).ToList();
        }
        else
        {
            float yMin = Mathf.Min(fixedPt1.y, fixedPt2.y);
            float yMax = Mathf.Max(fixedPt1.y, fixedPt2.y);
            for (int i = 0; i < raw.Count; i++)
            {
                float s = Mathf.Max(raw[i].Item1, yMin);
                float e = Mathf.Min(raw[i].Item2, yMax);
                if (e <= s) raw[i] = (0f, 0f);
                else raw[i] = (s, e);
            }
            raw = raw.Where(x => x.Item2 > x.Item1).ToList();
        }

        return raw;
    }

    /// <summary>
    /// Returns null when the object has no child. The first child's name is split on ';' and read
    /// from the fourth token on as x,y pairs divided by 1000, so tokens "1500;2000" give (1.5, 2).
    /// A trailing unpaired token is ignored, and any token float.Parse cannot read throws.
    /// </summary>
    List<Vector2> GetContourPoints(GameObject floorObj)
    {
        if (floorObj.transform.childCount == 0) return null;

        GameObject contourObj = floorObj.transform.GetChild(0).gameObject;
        List<string> tokens = contourObj.name.Split(';').Select(s => s.Trim()).ToList();

        int i = 3;
        List<Vector2> contourPoints = new List<Vector2>();
        while (i < tokens.Count - 1)
        {
            float xVal = float.Parse(tokens[i]) / 1000f;
            float yVal = float.Parse(tokens[i + 1]) / 1000f;
            contourPoints.Add(new Vector2(xVal, yVal));

            i += 2;
        }

        return contourPoints;
    }

    private enum RebarDirection { X, Z }
    /// <summary>
    /// Holds one bar's data from the parallel pass, so that GameObjects are created afterwards in a
    /// single sequential loop.
    /// </summary>
    struct BarSegmentInfo
    {
        public Vector3 pos;
        public Vector3 scale;
        public string name;
    }

    void PlaceRebarLayer(
        List<GameObject> foundationRebarObjs,
        Transform parentTransform,
        List<Vector2> foundationPolygon,
        float offsetY,
        float diameter,
        float pitch,
        RebarDirection direction,
        float offset,
        Material material)
    {
        float minX = foundationPolygon.Min(p => p.x);
        float maxX = foundationPolygon.Max(p => p.x);
        float minZ = foundationPolygon.Min(p => p.y);
        float maxZ = foundationPolygon.Max(p => p.y);

        // Bars run from the low edge of the bounding box at every pitch step: a 2.0 span at pitch
        // 0.3 gives floor(6.67)+1 = 7 lines, at 0, 0.3, …, 1.8.
        int n = (direction == RebarDirection.X)
            ? Mathf.FloorToInt((maxZ - minZ) / pitch) + 1
            : Mathf.FloorToInt((maxX - minX) / pitch) + 1;

        List<BarSegmentInfo> infos = new List<BarSegmentInfo>();
        object lockObj = new object();

        // Scan lines are independent of each other; results are added under lockObj, so their
        // order in infos, and thus the order of the created objects, can differ between runs.
        Parallel.For(0, n, i =>
        {
            if (direction == RebarDirection.X)
            {
                float z = minZ + i * pitch;
                // The scan line reaches 10 past the bounding box, so the clamp in
                // GetClippedSegments never shortens the polygon's own stretches.
                var segs = GetClippedSegments(
                    foundationPolygon,
                    new Vector2(minX - 10f, z),
                    new Vector2(maxX + 10f, z)
                );
                foreach (var (segMin, segMax) in segs)
                {
                    // Pulls both ends in by the cover offset; a stretch no longer than twice the
                    // offset yields no bar.
                    float rawMin = segMin + offset;
                    float rawMax = segMax - offset;
                    if (rawMax <= rawMin) continue;

                    float length = rawMax - rawMin;
                    float cx = 0.5f * (rawMin + rawMax);

                    // The name is the diameter in thousandths, rounded, so 0.016 becomes "16"; the
                    // bar is centred on its stretch at height offsetY.
                    var info = new BarSegmentInfo
                    {
                        name = Mathf.RoundToInt(diameter * 1000f).ToString(),
                        pos = new Vector3(cx, offsetY, z),
                        scale = new Vector3(length, diameter, diameter)
                    };
                    lock (lockObj) infos.Add(info);
                }
            }
            else
            {
                // Z bars mirror the X case: a fixed x per line, a vertical scan, and length put on
                // the z scale.
                float x = minX + i * pitch;
                var segs = GetClippedSegments(
                    foundationPolygon,
                    new Vector2(x, minZ - 10f),
                    new Vector2(x, maxZ + 10f)
                );
                foreach (var (segMin, segMax) in segs)
                {
                    float rawMin = segMin + offset;
                    float rawMax = segMax - offset;
                    if (rawMax <= rawMin) continue;

                    float length = rawMax - rawMin;
                    float cz = 0.5f * (rawMin + rawMax);

                    var info = new BarSegmentInfo
                    {
                        name = Mathf.RoundToInt(diameter * 1000f).ToString(),
                        pos = new Vector3(x, offsetY, cz),
                        scale = new Vector3(diameter, diameter, length)
                    };
                    lock (lockObj) infos.Add(info);
                }
            }
        });

        // Objects are created only here, outside Parallel.For, since Unity's object API is meant
        // to be used from the main thread.
        foreach (var info in infos)
        {
            // A unit cube scaled (length, diameter, diameter) is a bar of the computed length; the
            // mergers read that scale back (y the diameter, x or z the length).
            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = info.name;
            // World position is kept, but localScale is relative to the parent, so a scaled
            // foundation also scales its bars.
            go.transform.SetParent(parentTransform, true);
            go.transform.position = info.pos;
            go.transform.localScale = info.scale;
            go.GetComponent<Renderer>().material = material;
            foundationRebarObjs.Add(go);
        }
    }

    /// <summary>
    /// 파운데이션 돌출부에 2 방향으로 철근을 배근
    /// </summary>
    public List<GameObject> BuildRebarCageAlt(
        float d11, float s11,
        float d12, float s12,
        float d21, float s21,
        float d22, float s22,
        GameObject foundationObj,
        float offset = 0.015f,
        Color? color = null,
        Material material = null)
    {
        // 1) 생성된 철근을 추적할 리스트
        List<GameObject> foundationRebarObjs = new List<GameObject>();

        if (foundationObj == null)
        {
            return foundationRebarObjs;
        }

        // 2) 폴리곤 꼭짓점 가져오기
        List<Vector2> foundationPolygon = GetContourPoints(foundationObj);
        // Fewer than two points cannot form an edge, so an empty list is returned.
        if (foundationPolygon == null || foundationPolygon.Count < 2) return foundationRebarObjs;

        // Appends the first point when the outline is not already closed, because
        // GetClippedSegments reads only consecutive pairs.
        if ((foundationPolygon[0] - foundationPolygon[foundationPolygon.Count - 1]).sqrMagnitude > 1e-9f)
        {
            foundationPolygon.Add(foundationPolygon[0]);
        }

        var renderer = foundationObj.GetComponent<Renderer>();
        if (renderer == null) return foundationRebarObjs;
        var bounds = renderer.bounds;
        // Uses world-space bounds, so the layer heights below are world heights.
        float minY = bounds.center.y - bounds.extents.y;
        float maxY = bounds.center.y + bounds.extents.y;

        // The lower Z layer sits one X-bar diameter above the lower X layer, and the upper Z layer
        // sits one diameter below the upper X layer. With bounds y from 0 to 1, offset 0.015 and
        // d11 0.016, the lower levels are 0.015 and 0.031.
        float lowerX_y = minY + offset;
        float lowerZ_y = minY + offset + d11;

        float upperX_y = maxY - offset;
        float upperZ_y = maxY - offset - d21;

        if (material == null)
        {
            // A default material is built only when the caller gives none.
            material = new Material(Shader.Find(BarKeys.StringTable.vf()));
        }

        // A given colour is applied to a new copy, so the material passed in stays unchanged.
        if (color.HasValue)
        {
            material = new Material(material)
            {
                color = color.Value
            };
        }


        // Layers are placed as lower X, lower Z, upper X, then upper Z, and all of them append to
        // the same returned list.
        PlaceRebarLayer(
            foundationRebarObjs,
            foundationObj.transform,
            foundationPolygon,
            offsetY: lowerX_y,
            diameter: d11,
            pitch: s11,
            direction: RebarDirection.X,
            offset: offset,
            material
        );

        PlaceRebarLayer(
            foundationRebarObjs,
            foundationObj.transform,
            foundationPolygon,
            offsetY: lowerZ_y,
            diameter: d12,
            pitch: s12,
            direction: RebarDirection.Z,
            offset: offset,
            material
        );

        PlaceRebarLayer(
            foundationRebarObjs,
            foundationObj.transform,
            foundationPolygon,
            offsetY: upperX_y,
            diameter: d21,
            pitch: s21,
            direction: RebarDirection.X,
            offset: offset,
            material
        );

        PlaceRebarLayer(
            foundationRebarObjs,
            foundationObj.transform,
            foundationPolygon,
            offsetY: upperZ_y,
            diameter: d22,
            pitch: s22,
            direction: RebarDirection.Z,
            offset: offset,
           material
        );

        return foundationRebarObjs;
    }

    /// <summary>
    /// BuildRebarCageAlt under the names WallRebarGenerator calls it by.
    /// </summary>
    public List<GameObject> CreateMeshOfFloatingRebarCage(
        float d11, float s11,
        float d12, float s12,
        float d21, float s21,
        float d22, float s22,
        GameObject foundationObj,
        float offset = 0.015f,
        Color? color = null,
        Material material = null)
    {
        return BuildRebarCageAlt(d11, s11, d12, s12, d21, s21, d22, s22, foundationObj, offset, color, material);
    }

    /// <summary>
    /// Also forwards to BuildRebarCageAlt with the same argument order and defaults.
    /// </summary>
    public List<GameObject> Spawn(
        float d11, float s11,
        float d12, float s12,
        float d21, float s21,
        float d22, float s22,
        GameObject foundationObj,
        float offset = 0.015f,
        Color? color = null,
        Material material = null)
    {
        return BuildRebarCageAlt(d11, s11, d12, s12, d21, s21, d22, s22, foundationObj, offset, color, material);
    }
}
