/*
 * Paints a top-down zone map over the outline in ListPoint. Each texel of a texture is assigned to
 * the nearest vertex of the polygons in ListWallsPilons, so each polygon claims a Voronoi-style
 * region, and only texels inside the outline count toward it. CreateCanvas derives world bounds
 * and texture size from the outline and builds a fresh plane, material and texture. ComputeZones
 * then fills the texture and the per-polygon area and centroid dictionaries, and CreateAreaLabels
 * puts an area label at each centroid under the plane. The three public rebuild methods run
 * exactly this order, since each step reads the bounds, size, dictionaries and plane the earlier
 * ones create.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public class VoronoiZoneMap : MonoBehaviour {
    /// <summary>
    /// Reallocates only when the length differs and otherwise keeps the old contents; ComputeZones
    /// overwrites every element, so stale values never show.
    /// </summary>
    private static void EnsureSize<T>(ref T[] array, int size) {
        if (array.Length != size) {
            array = new T[size];
        }
    }

    /// <summary>
    /// Same sequence as VoronoyUpdate and RebuildAll; each call replaces the plane and its labels,
    /// so labels from earlier calls do not pile up.
    /// </summary>
    public void RefreshOverlay() {
        this.CreateCanvas();
        this.ComputeZones();
        this.CreateAreaLabels();
    }

    public void VoronoyUpdate() {
        this.CreateCanvas();
        this.ComputeZones();
        this.CreateAreaLabels();
    }

    private void ComputeZones() {
        // All polygon vertices are flattened into one site list, and sitePolyIndex maps a flat
        // site index back to its polygon's index, which is the zone id used below. Example:
        // polygons of 4 and 3 vertices give sites 0–3 in zone 0 and sites 4–6 in zone 1.
        List<Vector3> sites = new List<Vector3>();
        Dictionary<int, int> sitePolyIndex = new Dictionary<int, int>();
        int polyIndex = 0;
        foreach (List<Vector3> poly in this.ListWallsPilons) {
            foreach (Vector3 item in poly) {
                sites.Add(item);
                sitePolyIndex[sites.Count - 1] = polyIndex;
            }
            polyIndex++;
        }
        VoronoiZoneMap.EnsureSize<int>(ref this.cellSites, this.textureSize.x * this.textureSize.y);
        VoronoiZoneMap.EnsureSize<Color>(ref this.pixels, this.textureSize.x * this.textureSize.y);
        // These collections are created by CreateCanvas, which must have run before this method.
        this.zoneAreas.Clear();
        this.zoneCentroids.Clear();
        this.allZoneAreas.Clear();
        Dictionary<int, float> polyArea = new Dictionary<int, float>();
        Dictionary<int, Vector3> polyCentroidAccum = new Dictionary<int, Vector3>();
        // World area covered by one texel. Example: bounds 20 by 10 on a 200 by 100 texture gives
        // 0.1 × 0.1 = 0.01.
        float cellArea = this.zoneBounds.size.x / (float)this.textureSize.x * (this.zoneBounds.size.z / (float)this.textureSize.y);
        // Texels are independent, so the nearest-site search runs in parallel. Each iteration
        // writes only its own cellSites slot, and the shared per-zone totals are updated under the
        // lock on polyArea, which also guards polyCentroidAccum.
        Parallel.For(0, this.cellSites.Length, delegate (int j) {
            float2 cellPos;
            // Row-major texel index to grid cell, then to 0..1, then to world XZ; the texture's y
            // axis maps to world z. Example: width 200, j = 401 gives cell (1, 2), which becomes
            // (0.005, 0.02) of the bounds when height is 100.
            cellPos.x = (float)(j % this.textureSize.x);
            cellPos.y = (float)(j / this.textureSize.x);
            cellPos.x /= (float)this.textureSize.x;
            cellPos.y /= (float)this.textureSize.y;
            cellPos = math.lerp(new float2(this.zoneBounds.min.x, this.zoneBounds.min.z), new float2(this.zoneBounds.max.x, this.zoneBounds.max.z), cellPos);
            // Starting from SiteExpandLimit leaves any texel farther than that from every vertex
            // unassigned (-1), and the colouring pass paints it transparent. The strict < keeps
            // the lowest-indexed site on ties.
            float bestDistance = this.SiteExpandLimit;
            int bestSite = -1;
            for (int k = 0; k < sites.Count; k++) {
                float distance = math.distance(new float2(sites[k].x, sites[k].z), cellPos);
                if (distance < bestDistance) {
                    bestDistance = distance;
                    bestSite = k;
                }
            }
            this.cellSites[j] = bestSite;
            if (bestSite != -1) {
                int key = sitePolyIndex[bestSite];
                Vector3 cellPoint = new Vector3(cellPos.x, this.PointYCoordinate, cellPos.y);
                // Only texels inside the outline add to a zone. The colouring pass repeats this
                // test, so every coloured texel's zone has an entry in zoneAreas.
                if (this.IsInsidePolygon(this.ListPoint, cellPos)) {
                    lock (polyArea) {
                        if (!polyArea.ContainsKey(key)) {
                            polyArea[key] = 0f;
                            polyCentroidAccum[key] = Vector3.zero;
                        }
                        polyArea[key] += cellArea;
                        polyCentroidAccum[key] += cellPoint;
                    }
                }
            }
        });
        foreach (int zone in polyCentroidAccum.Keys.ToList<int>()) {
            if (polyArea[zone] > 0f) {
                // Dividing area by cellArea recovers the texel count, so the summed positions
                // become their mean. Example: 50 texels at 0.01 each give area 0.5, and the sum is
                // divided by 50.
                polyCentroidAccum[zone] /= polyArea[zone] / cellArea;
                this.allZoneAreas.Add(polyArea[zone]);
                this.zoneAreas[zone] = polyArea[zone];
                this.zoneCentroids[zone] = polyCentroidAccum[zone];
            }
        }
        for (int i = 0; i < this.cellSites.Length; i++) {
            int site = this.cellSites[i];
            int zone = (site == -1) ? -1 : sitePolyIndex[site];
            Color color;
            float2 pos;
            pos.x = (float)(i % this.textureSize.x);
            pos.y = (float)(i / this.textureSize.x);
            pos.x /= (float)this.textureSize.x;
            pos.y /= (float)this.textureSize.y;
            pos = math.lerp(new float2(this.zoneBounds.min.x, this.zoneBounds.min.z), new float2(this.zoneBounds.max.x, this.zoneBounds.max.z), pos);
            // Texels with no site within reach or outside the outline get zero alpha, so the plane
            // shows nothing there.
            if (site == -1 || !this.IsInsidePolygon(this.ListPoint, pos)) {
                color = new Color(0f, 0f, 0f, 0f);
            } else {
                color = this.GetZoneColor(this.zoneAreas[zone], this.allZoneAreas);
            }
            this.pixels[i] = color;
        }
        // The texture is recreated only when its size no longer matches textureSize; otherwise the
        // one CreateCanvas bound to the material is reused.
        if (this.zoneTexture == null || this.zoneTexture.width != this.textureSize.x || this.zoneTexture.height != this.textureSize.y) {
            this.zoneTexture = new Texture2D(this.textureSize.x, this.textureSize.y, TextureFormat.ARGB32, false) {
                filterMode = FilterMode.Point
            };
            if (this.planeMaterial != null) {
                this.planeMaterial.mainTexture = this.zoneTexture;
            }
        }
        this.zoneTexture.SetPixels(this.pixels);
        // Apply uploads the pixels to the GPU; SetPixels alone only changes the CPU-side copy.
        this.zoneTexture.Apply();
    }

    private void CreateCanvas() {
        // Bounds come only from the outline's X and Z extent; Y is fixed to PointYCoordinate
        // below.
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minZ = float.MaxValue;
        float maxZ = float.MinValue;
        foreach (Vector3 vector in this.ListPoint) {
            if (vector.x < minX) {
                minX = vector.x;
            }
            if (vector.x > maxX) {
                maxX = vector.x;
            }
            if (vector.z < minZ) {
                minZ = vector.z;
            }
            if (vector.z > maxZ) {
                maxZ = vector.z;
            }
        }
        Vector3 minCorner = new Vector3(minX, this.PointYCoordinate, minZ);
        Vector3 maxCorner = new Vector3(maxX, this.PointYCoordinate, maxZ);
        this.zoneBounds = default(Bounds);
        this.zoneBounds.SetMinMax(minCorner, maxCorner);
        // Texels per world unit is ResolutionScale. Example: an outline 12.3 wide at scale 10
        // gives ceil(123.0) = 123 texels, and each axis is clamped to 1..8192.
        this.textureSize = new Vector2Int(Mathf.CeilToInt((maxX - minX) * this.ResolutionScale), Mathf.CeilToInt((maxZ - minZ) * this.ResolutionScale));
        int maxSize = 8192;
        this.textureSize.x = Mathf.Clamp(this.textureSize.x, 1, maxSize);
        this.textureSize.y = Mathf.Clamp(this.textureSize.y, 1, maxSize);
        // The plane the last call made goes, and its labels (its children) with it; a scene's own
        // visPlane is left.
        if (this.planeRenderer != null) {
            Destroy(this.planeRenderer.gameObject);
        }
        if (this.planeMaterial != null) {
            Destroy(this.planeMaterial);
        }
        if (this.zoneTexture != null) {
            Destroy(this.zoneTexture);
        }
        this.zoneTexture = new Texture2D(this.textureSize.x, this.textureSize.y, TextureFormat.ARGB32, false) {
            filterMode = FilterMode.Point
        };
        // The scale of (-1, -1) mirrors the texture on both axes so it lines up with the plane's
        // UV layout.
        this.planeMaterial = new Material(Shader.Find(BarKeys.StringTable.bnu())) {
            mainTextureScale = new Vector2(-1f, -1f),
            mainTexture = this.zoneTexture
        };
        this.visPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        this.visPlane.name = BarKeys.StringTable.bnm();
        this.planeRenderer = this.visPlane.GetComponent<MeshRenderer>();
        this.planeRenderer.transform.position = this.zoneBounds.center;
        this.planeRenderer.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        // Unity's built-in plane is 10 units across, so extents / 5 equals size / 10. Example:
        // bounds 40 wide have extents 20, giving scale 4 and a 40-unit plane.
        Vector3 localScale = new Vector3(this.zoneBounds.extents.x, 1f, this.zoneBounds.extents.z) / 5f;
        this.planeRenderer.transform.localScale = localScale;
        this.planeRenderer.GetComponent<MeshRenderer>().sharedMaterial = this.planeMaterial;
        // Fresh collections on each rebuild, so no areas or centroids carry over from a previous
        // outline.
        this.zoneAreas = new Dictionary<int, float>();
        this.zoneCentroids = new Dictionary<int, Vector3>();
        this.allZoneAreas = new List<float>();
        this.AreasText = new List<float>();
    }

    public void RebuildAll() {
        this.CreateCanvas();
        this.ComputeZones();
        this.CreateAreaLabels();
    }

    private void CreateAreaLabels() {
        // Pairs each polygon with its index, which is its zone id in zoneAreas and zoneCentroids.
        foreach (Pair<List<Vector3>, int> pair in this.ListWallsPilons.Select((List<Vector3> poly, int idx) => new Pair<List<Vector3>, int>(poly, idx))) {
            int zone = pair.Second;
            if (!this.zoneCentroids.ContainsKey(zone)) {
                // A polygon whose sites claimed no texel inside the outline has no centroid and
                // gets no label.
                Debug.LogWarning(string.Format(BarKeys.StringTable.bnv(), zone));
            } else {
                float area = this.zoneAreas[zone];
                // AreasText gains one entry per labelled polygon, in ListWallsPilons order.
                this.AreasText.Add(area);
                Vector3 centroid = this.zoneCentroids[zone];
                string text = string.Format(BarKeys.StringTable.bnc(), area);
                GameObject gameObject = new GameObject(string.Format(BarKeys.StringTable.bnd(), area)) {
                    // The label floats TextOffsetY above the centroid, and the 90° X rotation lays
                    // it flat so it reads from above.
                    transform = {
                        position = centroid + new Vector3(0f, this.TextOffsetY, 0f),
                        rotation = Quaternion.Euler(90f, 0f, 0f)
                    }
                };
                // SetParent keeps the world position by default, and parenting makes the label go
                // when the plane is destroyed.
                gameObject.transform.SetParent(this.visPlane.transform);
                TextMeshPro textMeshPro = gameObject.AddComponent<TextMeshPro>();
                textMeshPro.text = text;
                textMeshPro.fontSize = this.TextFontSize;
                textMeshPro.alignment = TextAlignmentOptions.Center;
                textMeshPro.color = Color.black;
                textMeshPro.enableAutoSizing = false;
                textMeshPro.rectTransform.sizeDelta = new Vector2(10f, 10f);
                textMeshPro.sortingOrder = 1;
            }
        }
    }

    /// <summary>
    /// areas must not be empty, as Max and Min throw on an empty list. An area above min + 1.05 ×
    /// range matches no band and returns default(Color), which is fully transparent.
    /// </summary>
    public Color GetZoneColor(float area, List<float> areas) {
        Color color = default(Color);
        float max = areas.Max();
        float min = areas.Min();
        float range = max - min;
        // Twenty bands, each 5% of the range above min. The last band reaches 1.05 so that max
        // itself is coloured. Example: min 2, max 12, area 6.3 is 43% of the way up and falls in
        // the 40–45% band. If all areas are equal, only the last band (closed at its top) matches.
        if (area < range * 0.05 + min) {
            color = new Color(0f, 0.05098039f, 1f);
        } else if (range * 0.05 + min <= area && area < range * 0.1 + min) {
            color = new Color(0f, 0.2509804f, 1f);
        } else if (range * 0.1 + min <= area && area < range * 0.15 + min) {
            color = new Color(0f, 0.46666667f, 1f);
        } else if (range * 0.15 + min <= area && area < range * 0.2 + min) {
            color = new Color(0f, 0.6666667f, 1f);
        } else if (range * 0.2 + min <= area && area < range * 0.25 + min) {
            color = new Color(0f, 0.88235295f, 1f);
        } else if (range * 0.25 + min <= area && area < range * 0.3 + min) {
            color = new Color(0f, 1f, 0.91764706f);
        } else if (range * 0.3 + min <= area && area < range * 0.35 + min) {
            color = new Color(0f, 1f, 0.7019608f);
        } else if (range * 0.35 + min <= area && area < range * 0.4 + min) {
            color = new Color(0f, 1f, 0.5019608f);
        } else if (range * 0.4 + min <= area && area < range * 0.45 + min) {
            color = new Color(0f, 1f, 0.28235295f);
        } else if (range * 0.45 + min <= area && area < range * 0.5 + min) {
            color = new Color(0f, 1f, 0.08235294f);
        } else if (range * 0.5 + min <= area && area < range * 0.55 + min) {
            color = new Color(0.13333334f, 1f, 0f);
        } else if (range * 0.55 + min <= area && area < range * 0.6 + min) {
            color = new Color(0.33333334f, 1f, 0f);
        } else if (range * 0.6 + min <= area && area < range * 0.65 + min) {
            color = new Color(0.54901963f, 1f, 0f);
        } else if (range * 0.65 + min <= area && area < range * 0.7 + min) {
            color = new Color(0.7490196f, 1f, 0f);
        } else if (range * 0.7 + min <= area && area < range * 0.75 + min) {
            color = new Color(0.96862745f, 1f, 0f);
        } else if (range * 0.75 + min <= area && area < range * 0.8 + min) {
            color = new Color(1f, 0.8352941f, 0f);
        } else if (range * 0.8 + min <= area && area < range * 0.85 + min) {
            color = new Color(1f, 0.6156863f, 0f);
        } else if (range * 0.85 + min <= area && area < range * 0.9 + min) {
            color = new Color(1f, 0.41568628f, 0f);
        } else if (range * 0.9 + min <= area && area < range * 0.95 + min) {
            color = new Color(1f, 0.2f, 0f);
        } else if (range * 0.95 + min <= area && area <= range * 1.05 + min) {
            color = new Color(1f, 0f, 0f);
        }
        return color;
    }

    /// <summary>
    /// Even-odd ray casting in the XZ plane, where point.y holds the z coordinate. An empty polygon
    /// never toggles and returns false.
    /// </summary>
    private bool IsInsidePolygon(List<Vector3> polygon, float2 point) {
        int count = polygon.Count;
        bool inside = false;
        int i = 0;
        int j = count - 1;
        while (i < count) {
            float x = polygon[i].x, z = polygon[i].z;
            float x2 = polygon[j].x, z2 = polygon[j].z;
            // An edge counts only if it straddles the point's z and crosses to the point's right.
            // Horizontal edges fail the first test, so the division never sees z2 == z.
            if ((z > point.y) != (z2 > point.y) && point.x < (x2 - x) * (point.y - z) / (z2 - z) + x) {
                inside = !inside;
            }
            // Pairs each vertex with the previous one, starting with the edge from the last vertex
            // to the first.
            j = i++;
        }
        return inside;
    }

    public int InnerLoopBatchCount = 64;

    /// <summary>
    /// Each inner list is one polygon whose vertices act as sites; its index is the zone id.
    /// </summary>
    public List<List<Vector3>> ListWallsPilons;

    /// <summary>
    /// The outline polygon: it sets the canvas bounds and clips which texels count.
    /// </summary>
    public List<Vector3> ListPoint;

    public float PointYCoordinate;

    /// <summary>
    /// Largest world distance from a texel to its nearest site for the texel to be assigned.
    /// </summary>
    public float SiteExpandLimit = 10f;

    public float ResolutionScale = 10f;

    /// <summary>
    /// Replaced on every CreateCanvas call; area labels are parented to it.
    /// </summary>
    public GameObject visPlane;

    public float TextOffsetY = 0.1f;

    public float TextFontSize = 4f;

    private MeshRenderer planeRenderer;

    private Material planeMaterial;

    private Texture2D zoneTexture;

    private Bounds zoneBounds;

    private Vector2Int textureSize;

    private Dictionary<int, float> zoneAreas;

    private Dictionary<int, Vector3> zoneCentroids;

    /// <summary>
    /// Areas of all non-empty zones; GetZoneColor takes its min and max as the colour scale.
    /// </summary>
    public List<float> allZoneAreas;

    public List<float> AreasText;

    /// <summary>
    /// Per texel, row-major, the index of its nearest site, or -1 when none is within
    /// SiteExpandLimit.
    /// </summary>
    private int[] cellSites = new int[0];

    private Color[] pixels = new Color[0];
}
