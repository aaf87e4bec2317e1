/*
 * Builds an area heat map of zones on a flat plane. Every point in each inner list of
 * ListWallsPilons becomes a Voronoi site, and a parallel job gives each texture pixel over the
 * bounding box of ListPoint the index of its nearest site within SiteExpandLimit. Pixels are then
 * grouped by the list their site came from, so each list is one zone; pixels inside the ListPoint
 * contour add to that zone's area and centroid. Each zone is coloured by where its area falls
 * between the smallest and largest zone area, and a TextMeshPro label with the area is placed at
 * its centroid. SetupVisualization must run before ComputeVoronoiZones because it sets the bounds
 * and texture size and creates the collections that the later two methods clear, fill and read.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Jobs;

public class VoronoiVisualizer : MonoBehaviour
{
    // Здесь твои точки, например:
    public List<List<Vector3>> ListWallsPilons; // Предположим, они уже заполнены.
    /// <summary>
    /// Read only in x and z: it gives the map bounds in SetupVisualization and is the polygon for
    /// the inside test, with its last vertex joined back to the first.
    /// </summary>
    public List<Vector3> ListPoint;            // Внешняя стена (замкнутый контур)

    // Высота, на которой будет размещён слой + карта
    public float PointYCoordinate;

    // Сам плейн (Quad/Plane) и параметры материала
    public GameObject visPlane;
    /// <summary>
    /// A non-null value marks that an earlier setup exists, so SetupVisualization destroys that
    /// plane, material and texture first.
    /// </summary>
    private MeshRenderer visRenderer;
    public Material material;
    private Texture2D visTexture2D;

    // Границы зоны (для того, чтобы Voronoi мир->карта) 
    private Bounds bounds;

    // Размеры Voronoi-карты в пикселях
    private Vector2Int voronoiTextureSize;

    // Массивы для расчётов
    private int[] voronoiMap = new int[0];
    /// <summary>
    /// Starts empty so ReallocateIfDifferentSize can read Length on the first call.
    /// </summary>
    private Color[] textureColours = new Color[0];

    /// <summary>
    /// Number of pixel indices each worker takes per batch when the job is scheduled.
    /// </summary>
    public int InnerLoopBatchCount = 64;
    /// <summary>
    /// World-unit radius: a pixel farther than this from every site gets -1 and is drawn
    /// transparent.
    /// </summary>
    public float SiteExpandLimit = 10f;

    // Чтобы масштабировать ресолюшн в соотношении к размеру зоны
    public float ResolutionScale = 10f;

    // Пример, где хранить площади
    private Dictionary<int, float> zoneAreas;
    private Dictionary<int, Vector3> labelPositions;
    public List<float> allZoneAreas;

    // Смещение текста по Y (чтобы «лепились» над поверхностью)
    public float TextOffsetY = 0.1f;
    // Размер шрифта
    public float TextFontSize = 4f;
    /// <summary>
    /// Rebuilt on each update with one area per labelled zone, in ListWallsPilons order.
    /// </summary>
    public List<float> AreasText;

    public Shader SCMshader;


    public void VoronoyUpdate()
    {
        SetupVisualization();
        ComputeVoronoiZones();
        CreateAreaLabels();
    }


    /// <summary>
    /// One Execute per pixel; the map is row-major, so index = y * width + x.
    /// </summary>
    private struct RenderVoronoi : IJobParallelFor
    {
        [ReadOnly] public int2 resolution;
        [ReadOnly] public float2 cellsMinWs;
        [ReadOnly] public float2 cellsMaxWs;
        [ReadOnly] public NativeArray<float2> sites;
        [ReadOnly] public float ExpandLimit;

        [WriteOnly] public NativeArray<int> VoronoiMap;

        public void Execute(int pixelIndex)
        {
            // Example with width 4: index 9 gives x = 9 % 4 = 1, y = 9 / 4 = 2.
            var pixel = new float2(pixelIndex % resolution.x, pixelIndex / resolution.x);
            // Normalises to [0, 1); this samples a pixel's lower corner, so the last column maps
            // to (w-1)/w and the bounds' max edge is never reached.
            pixel.x /= resolution.x;
            pixel.y /= resolution.y;

            // обратно в WS (мир-координаты)
            pixel = math.lerp(cellsMinWs, cellsMaxWs, pixel);

            // Starting at the limit means only sites strictly nearer than it can win; on equal
            // distance the earlier site is kept because the test is strict.
            float minDistance = ExpandLimit;
            int voronoiIndex = -1;

            // Ищем ближайший site
            for (int i = 0; i < sites.Length; ++i)
            {
                var spawn = sites[i];
                float distance = math.distance(spawn, pixel);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    voronoiIndex = i;
                }
            }

            // Stays -1 when there are no sites or none lies within the limit.
            VoronoiMap[pixelIndex] = voronoiIndex;
        }
    }


    private void ComputeVoronoiZones()
    {
        // 1. Собираем sites (как обычно)
        var voronoiSitePositions = new List<Vector3>();
        // Maps a flat site index to its zone, the position of its list. Example: lists of 3 and 2
        // points give sites 0–2 zone 0 and sites 3–4 zone 1. An empty list still advances iZone,
        // so zone ids stay equal to list positions, which CreateAreaLabels relies on.
        var spawnPointPilonToZone = new Dictionary<int, int>();

        int iZone = 0;
        foreach (var spawnPointPilons in ListWallsPilons)
        {
            foreach (var PilonNew in spawnPointPilons)
            {
                voronoiSitePositions.Add(PilonNew);
                spawnPointPilonToZone[voronoiSitePositions.Count - 1] = iZone;
            }

            iZone++;
        }

        // 2. Подготавливаем карту и массивы
        ReallocateIfDifferentSize(ref this.voronoiMap, voronoiTextureSize.x * voronoiTextureSize.y);

        // Sites are projected onto the x–z plane; TempJob memory is released by the Dispose calls
        // at the end.
        var sites = new NativeArray<float2>(voronoiSitePositions.Count, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        for (var i = 0; i < voronoiSitePositions.Count; i++)
        {
            sites[i] = new float2(voronoiSitePositions[i].x, voronoiSitePositions[i].z);
        }

        var voronoiMap = new NativeArray<int>(this.voronoiMap.Length, Allocator.TempJob, NativeArrayOptions.ClearMemory);
        var renderVoronoiJob = new RenderVoronoi
        {
            resolution = new int2(voronoiTextureSize.x, voronoiTextureSize.y),
            cellsMinWs = new float2(bounds.min.x, bounds.min.z),
            cellsMaxWs = new float2(bounds.max.x, bounds.max.z),
            sites = sites,
            ExpandLimit = SiteExpandLimit,
            VoronoiMap = voronoiMap,
        };
        // Complete blocks until every pixel is written, so the copy below reads finished data.
        renderVoronoiJob.Schedule(this.voronoiMap.Length, InnerLoopBatchCount).Complete();
        voronoiMap.CopyTo(this.voronoiMap);

        ReallocateIfDifferentSize(ref textureColours, this.voronoiMap.Length);
        zoneAreas.Clear();
        labelPositions.Clear();
        allZoneAreas.Clear();

        var areaSum = new Dictionary<int, float>();
        var coordSum = new Dictionary<int, Vector3>();

        // World area of one pixel. Example: bounds 20 × 10 with a 200 × 100 texture gives 0.1 ×
        // 0.1 = 0.01.
        var areaResolution = bounds.size.x / voronoiTextureSize.x *
                             (bounds.size.z / voronoiTextureSize.y);

        for (var pixelIndex = 0; pixelIndex < this.voronoiMap.Length; pixelIndex++)
        {
            var site = this.voronoiMap[pixelIndex];
            if (site < 0) continue;

            // Each site index below the site count has an entry, so this lookup cannot miss.
            var spawnPointId = spawnPointPilonToZone[site];

            var pixelCoord = new float2(pixelIndex % voronoiTextureSize.x,
                pixelIndex / voronoiTextureSize.x);
            pixelCoord.x /= voronoiTextureSize.x;
            pixelCoord.y /= voronoiTextureSize.y;
            pixelCoord = math.lerp(new float2(bounds.min.x, bounds.min.z),
                new float2(bounds.max.x, bounds.max.z),
                pixelCoord);

            var worldPos = new Vector3(pixelCoord.x, PointYCoordinate, pixelCoord.y);

            // Only pixels whose sample point lies inside the outer contour count toward a zone's
            // area and centroid.
            if (PointInListExterior(ListPoint, pixelCoord))
            {
                if (!areaSum.ContainsKey(spawnPointId))
                {
                    areaSum[spawnPointId] = 0;
                    coordSum[spawnPointId] = Vector3.zero;
                }

                areaSum[spawnPointId] += areaResolution;
                coordSum[spawnPointId] += worldPos;
            }
        }

        // Keys are copied to a list because coordSum is written inside the loop, and changing a
        // dictionary while enumerating its keys throws.
        foreach (var id in coordSum.Keys.ToList())
        {
            // Entries are created only right before an area is added, so each one is positive
            // here.
            if (areaSum[id] > 0)
            {
                // areaSum / areaResolution is the pixel count, so this turns the coordinate sum
                // into the mean position. Example: area 0.5 with 0.01 per pixel gives 50 pixels.
                coordSum[id] /= areaSum[id] / areaResolution;
                allZoneAreas.Add(areaSum[id]);
                zoneAreas[id] = areaSum[id];
                labelPositions[id] = coordSum[id];
            }
        }

        // A second pass is needed because GetHeatColor needs allZoneAreas complete for its minimum
        // and maximum.
        for (var pixelIndex = 0; pixelIndex < this.voronoiMap.Length; pixelIndex++)
        {
            var site = this.voronoiMap[pixelIndex];
            var spawnPointId = site >= 0 ? spawnPointPilonToZone[site] : -1;
            Color col;

            var pixelCoord = new float2(pixelIndex % voronoiTextureSize.x,
                pixelIndex / voronoiTextureSize.x);
            pixelCoord.x /= voronoiTextureSize.x;
            pixelCoord.y /= voronoiTextureSize.y;
            pixelCoord = math.lerp(new float2(bounds.min.x, bounds.min.z),
                new float2(bounds.max.x, bounds.max.z),
                pixelCoord);

            if (site >= 0 && PointInListExterior(ListPoint, pixelCoord))
            {
                // The same test added this zone in the first pass, so zoneAreas has the key.
                col = GetHeatColor(zoneAreas[spawnPointId], allZoneAreas);
            }
            else
            {
                col = new Color(0, 0, 0, 0);
            }

            textureColours[pixelIndex] = col;
        }

        // SetupVisualization already made a texture of this size, so this only runs if the size
        // changed in between.
        if (visTexture2D == null ||
            visTexture2D.width != voronoiTextureSize.x || visTexture2D.height != voronoiTextureSize.y)
        {
            visTexture2D = new Texture2D(voronoiTextureSize.x, voronoiTextureSize.y, TextureFormat.ARGB32, false);
            visTexture2D.filterMode = FilterMode.Point;
            if (material != null)
            {
                material.mainTexture = visTexture2D;
            }
        }

        // SetPixels lays pixels out left to right, bottom to top, which matches the row-major
        // pixelIndex order used above.
        visTexture2D.SetPixels(textureColours);
        // Apply uploads the pixels to the GPU; without it the texture would not show the new
        // colours.
        visTexture2D.Apply();

        voronoiMap.Dispose();
        sites.Dispose();

        // Emptied so CreateAreaLabels fills it fresh.
        AreasText.Clear();
    }



    
    // Функция для расчёта итогового Color на основе величины area
    // area: реальная площадь (м²) зоны
    public Color GetHeatColor(float area, List<float> allZoneAreas)
    {
        // The default Color is all zeros. It is returned when no band matches; when every zone has
        // the same area, diff is 0 and only the last band, closed at its top, matches.
        Color resultColor = new Color();

        // LINQ Max and Min throw on an empty list; here the list holds at least the area being
        // coloured.
        float Amax = allZoneAreas.Max();
        float Amin = allZoneAreas.Min();
        float diff = Amax - Amin;

        // Twenty bands, each 5% of the range above Amin, run from blue through cyan, green and
        // yellow to red. Example: Amin 10, Amax 30, diff 20; area 21 is at least 21 and below 22,
        // so it gets (85, 255, 0).
        if (area < diff * 0.05 + Amin)
        {
            resultColor = new Color(0f / 255, 13f / 255, 255f / 255);
        }
        else if (area >= diff * 0.05 + Amin && area < diff * 0.1 + Amin)
        {
            resultColor = new Color(0f / 255, 64f / 255, 255f / 255);
        }
        else if (area >= diff * 0.1 + Amin && area < diff * 0.15 + Amin)
        {
            resultColor = new Color(0f / 255, 119f / 255, 255f / 255);
        }
        else if (area >= diff * 0.15 + Amin && area < diff * 0.2 + Amin)
        {
            resultColor = new Color(0f / 255, 170f / 255, 255f / 255);
        }
        else if (area >= diff * 0.2 + Amin && area < diff * 0.25 + Amin)
        {
            resultColor = new Color(0f / 255, 225f / 255, 255f / 255);
        }
        else if (area >= diff * 0.25 + Amin && area < diff * 0.3 + Amin)
        {
            resultColor = new Color(0f / 255, 255f / 255, 234f / 255);
        }
        else if (area >= diff * 0.3 + Amin && area < diff * 0.35 + Amin)
        {
            resultColor = new Color(0f / 255, 255f / 255, 179f / 255);
        }
        else if (area >= diff * 0.35 + Amin && area < diff * 0.4 + Amin)
        {
            resultColor = new Color(0f / 255, 255f / 255, 128f / 255);
        }
        else if (area >= diff * 0.4 + Amin && area < diff * 0.45 + Amin)
        {
            resultColor = new Color(0f / 255, 255f / 255, 72f / 255);
        }
        else if (area >= diff * 0.45 + Amin && area < diff * 0.5 + Amin)
        {
            resultColor = new Color(0f / 255, 255f / 255, 21f / 255);
        }
        else if (area >= diff * 0.5 + Amin && area < diff * 0.55 + Amin)
        {
            resultColor = new Color(34f / 255, 255f / 255, 0f / 255);
        }
        else if (area >= diff * 0.55 + Amin && area < diff * 0.6 + Amin)
        {
            resultColor = new Color(85f / 255, 255f / 255, 0f / 255);
        }
        else if (area >= diff * 0.6 + Amin && area < diff * 0.65 + Amin)
        {
            resultColor = new Color(140f / 255, 255f / 255, 0f / 255);
        }
        else if (area >= diff * 0.65 + Amin && area < diff * 0.7 + Amin)
        {
            resultColor = new Color(191f / 255, 255f / 255, 0f / 255);
        }
        else if (area >= diff * 0.7 + Amin && area < diff * 0.75 + Amin)
        {
            // Жёлтый
            resultColor = new Color(247f / 255, 255f / 255, 0f / 255);
        }
        else if (area >= diff * 0.75 + Amin && area < diff * 0.8 + Amin)
        {
            resultColor = new Color(255f / 255, 213f / 255, 0f / 255);
        }
        else if (area >= diff * 0.8 + Amin && area < diff * 0.85 + Amin)
        {
            resultColor = new Color(255f / 255, 157f / 255, 0f / 255);
        }
        else if (area >= diff * 0.85 + Amin && area < diff * 0.9 + Amin)
        {
            resultColor = new Color(255f / 255, 106f / 255, 0f / 255);
        }
        else if (area >= diff * 0.9 + Amin && area < diff * 0.95 + Amin)
        {
            resultColor = new Color(255f / 255, 51f / 255, 0f / 255);
        }

        else if (area >= diff * 0.95 + Amin && area <= diff * 1.05 + Amin)
        {
            resultColor = new Color(255f / 255, 0f / 255, 0f / 255);
        }

        return resultColor;
    }
    
    
    
    
    
    // Функция, которая проверяет, находится ли точка position внутри многоугольника polygon
    bool PointInListExterior(List<Vector3> polygon, float2 position)
    {
        int vertexCount = polygon.Count;
        // Even-odd ray casting in the x–z plane; position.y holds the world z. An empty polygon
        // returns false.
        bool inside = false;

        // Перебираем рёбра многоугольника
        for (int i = 0, j = vertexCount - 1; i < vertexCount; j = i++)
        {
            // Converting Vector3 to Vector2 by using .x and .z properties
            float xi = polygon[i].x;
            // j starts at the last vertex, so the first edge tested joins the last vertex back to
            // the first.
            float zi = polygon[i].z;
            float xj = polygon[j].x;
            float zj = polygon[j].z;

            // Проверяем, пересекает ли луч (из точки (position) вправо) ребро (i-j)
            // Примечание: этот участок стандартного алгоритма Raycast
            if (((zi > position.y) != (zj > position.y)) &&
                (position.x < ((xj - xi) * (position.y - zi) / (zj - zi) + xi)))
            {
                // Each crossing flips the state, so an odd count means inside; the z test above
                // ensures zj ≠ zi, so the division never divides by zero.
                inside = !inside;
            }
        }

        return inside;
    }


    /// <summary>
    /// Keeps the old array and its contents when the size matches; callers overwrite each element.
    /// </summary>
    private static void ReallocateIfDifferentSize<T>(ref T[] prev, int size)
    {
        if (prev.Length != size)
        {
            prev = new T[size];
        }
    }
    
    
    /// <summary>
    /// Runs the same three steps as VoronoyUpdate.
    /// </summary>
    public void UpdateVoronoi()
    {
        SetupVisualization();
        ComputeVoronoiZones();
        CreateAreaLabels();
    }

    /// <summary>
    /// Each call creates a new texture, material and plane, and destroys those the last call made.
    /// </summary>
    private void SetupVisualization()
    {
        // 1) Определяем рамки из ListPoint
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minZ = float.MaxValue;
        float maxZ = float.MinValue;

        foreach (var wallPoint in ListPoint)
        {
            if (wallPoint.x < minX) minX = wallPoint.x;
            if (wallPoint.x > maxX) maxX = wallPoint.x;
            if (wallPoint.z < minZ) minZ = wallPoint.z;
            if (wallPoint.z > maxZ) maxZ = wallPoint.z;
        }

        // Bounds lie flat at PointYCoordinate, spanning the contour's x and z extremes.
        Vector3 min = new Vector3(minX, PointYCoordinate, minZ);
        Vector3 max = new Vector3(maxX, PointYCoordinate, maxZ);
        bounds = new Bounds();
        bounds.SetMinMax(min, max);

        // Example: a 20 × 10 contour with ResolutionScale 10 gives a 200 × 100 texture.
        voronoiTextureSize = new Vector2Int(
            Mathf.CeilToInt((maxX - minX) * ResolutionScale),
            Mathf.CeilToInt((maxZ - minZ) * ResolutionScale)
        );

        int MAX_TEXTURE_SIZE = 8192;
        // Clamping to at least 1 keeps the divisions by texture width and height in the pixel
        // maths away from zero.
        voronoiTextureSize.x = Mathf.Clamp(voronoiTextureSize.x, 1, MAX_TEXTURE_SIZE);
        voronoiTextureSize.y = Mathf.Clamp(voronoiTextureSize.y, 1, MAX_TEXTURE_SIZE);

        // The plane the last call made goes, and its labels (its children) with it, and its
        // material and texture; a scene's own material is left.
        if (visRenderer != null)
        {
            Destroy(visRenderer.gameObject);
            Destroy(material);
            Destroy(visTexture2D);
        }

        this.visTexture2D = new Texture2D(voronoiTextureSize.x, voronoiTextureSize.y, TextureFormat.ARGB32, false);
        visTexture2D.filterMode = FilterMode.Point;

        material = new Material(SCMshader);

        // Flips the texture on both axes; the plane below is also turned 180° about Y.
        material.mainTextureScale = new Vector2(-1, -1);
        material.mainTexture = visTexture2D;

        visPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        visPlane.name = "SCM_ZonesVoronoi_Layer";
        visRenderer = visPlane.GetComponent<MeshRenderer>();

        visRenderer.transform.position = bounds.center;
        visRenderer.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        // Unity's built-in Plane is 10 × 10 units, so scaling by extents / 5 makes it cover the
        // full bounds.
        var scale = new Vector3(bounds.extents.x, 1f, bounds.extents.z) / 5;
        visRenderer.transform.localScale = scale;
        visPlane.GetComponent<MeshRenderer>().sharedMaterial = material;

        // New collections on each setup; ComputeVoronoiZones clears them and CreateAreaLabels
        // reads them.
        zoneAreas = new Dictionary<int, float>();
        labelPositions = new Dictionary<int, Vector3>();

        allZoneAreas = new List<float>();
        AreasText = new List<float>();
    }
    
    
    private void CreateAreaLabels()
    {
        // The Select index is the zone id, numbered the same way as spawnPointPilonToZone.
        foreach (var (wallPoints, idx) in ListWallsPilons.Select((wallPoints, idx) => (wallPoints, idx)))
        {
            var zoneId = idx;

            // A zone with no pixel inside the contour has no centroid and gets no label.
            if (!labelPositions.ContainsKey(zoneId))
            {
                Debug.LogWarning($"Zone {zoneId} has no label position");
                continue;
            }

            float area = zoneAreas[zoneId];
            AreasText.Add(area);

            Vector3 position = labelPositions[zoneId];

            string areaString = $"{area:F2} m²"; // или через area.ToString("0.00")

            // Создаём GameObject с TextMeshPro
            GameObject textGO = new GameObject($"ZoneArea_{area:F2} m²");
            // Lifted by TextOffsetY so the text sits just above the coloured plane.
            textGO.transform.position = position + new Vector3(0f, TextOffsetY, 0f);
            // Turning 90° about X lays the text flat, facing up.
            textGO.transform.rotation = Quaternion.Euler(90, 0, 0);

            // As a child of the plane, the label is destroyed with it on the next setup.
            textGO.transform.SetParent(visPlane.transform);

            TextMeshPro textComp = textGO.AddComponent<TextMeshPro>();
            textComp.text = areaString;
            textComp.fontSize = TextFontSize;
            textComp.alignment = TextAlignmentOptions.Center;
            textComp.color = Color.black;
            textComp.enableAutoSizing = false;
            // Text box of 10 × 10 world units; with auto sizing off, TextFontSize alone sets the
            // text size.
            textComp.rectTransform.sizeDelta =
                new Vector2(10f, 10f);

            textComp.sortingOrder = 1;
        }
    }
}
