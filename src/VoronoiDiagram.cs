/*
 * Splits a rectangular area into Voronoi cells around the points in ListPoint and shows the result
 * as a coloured texture on a plane. BuildDiagram and VoronoyUpdate both fit the plane to the area,
 * upload the points to the compute shader, run it, read the owner grid and colours back into
 * cellOwners and pixelColors, and release the GPU buffers. After that, CreateZoneLabels groups the
 * points by the owner value of their grid cell. The shared areaBounds, resolution and cellOwners
 * must come from the same build call before any lookup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static BarKeys.StringTable;

public class VoronoiDiagram : MonoBehaviour
{
	public ComputeShader voronoiComputeShader;
	public GameObject visPlane;
	public List<List<Vector3>> ListWallsPilons;
	public List<Vector3> ListPoint;
	public List<float> allZoneAreas;
	public List<float> AreasText;
	/// <summary>
	/// Owner value per grid cell as read back from the shader, stored row by row with resolution.x
	/// cells per row.
	/// </summary>
	private int[] cellOwners;
	private Color[] pixelColors;
	private MeshRenderer planeRenderer;
	private Material planeMaterial;
	private Texture2D planeTexture;
	private Bounds areaBounds;
	private Vector2Int resolution;
	private Dictionary<int, float> pointCounts;
	private Dictionary<int, Vector3> pointSums;
	private int kernelIndex;
	private ComputeBuffer ownerBuffer;
	private ComputeBuffer pointBuffer;
	private ComputeBuffer colorBuffer;
	/// <summary>
	/// Holds the labels from the last build so the next build can destroy them.
	/// </summary>
	private List<GameObject> zoneLabels = new List<GameObject>();
	public float PointYCoordinate;
	public int InnerLoopBatchCount = 64;
	public float SiteExpandLimit = 10f;
	/// <summary>
	/// Grid cells per world unit along x and z.
	/// </summary>
	public float ResolutionScale = 10f;
	public float TextOffsetY = 0.1f;
	public float TextFontSize = 4f;

	/// <summary>
	/// Maps a world point's x and z to a grid cell, clamped to the grid edges. With the 100 by 100
	/// bounds centred at zero and a scale of 10, x = 0 gives (0 + 50) / 100 * 1000 = 500, z = -50
	/// gives row 0, so the index is 500. x = 50 gives 1000, which is clamped to 999.
	/// </summary>
	private int GetCellOwner(Vector3 point)
	{
		int num = Mathf.Clamp(Mathf.RoundToInt((point.x - areaBounds.min.x) / areaBounds.size.x * (float)resolution.x), 0, resolution.x - 1);
		int num2 = Mathf.Clamp(Mathf.RoundToInt((point.z - areaBounds.min.z) / areaBounds.size.z * (float)resolution.y), 0, resolution.y - 1);
		return cellOwners[num2 * resolution.x + num];
	}

	private void CreateZoneLabels()
	{
		// Removes the labels from any earlier build so they do not pile up.
		foreach (GameObject label in zoneLabels)
			Destroy(label);
		zoneLabels.Clear();
		pointCounts = new Dictionary<int, float>();
		pointSums = new Dictionary<int, Vector3>();
		// Counts and sums the points for each cell owner value. The two dictionaries always gain
		// the same keys together.
		foreach (Vector3 item in ListPoint)
		{
			int num = GetCellOwner(item);
			if (!pointCounts.ContainsKey(num))
			{
				pointCounts[num] = 0f;
				pointSums[num] = Vector3.zero;
			}
			pointCounts[num] += 1f;
			pointSums[num] += item;
		}

		foreach (int key in pointSums.Keys)
		{
			// The label sits at the mean of the points that share an owner value.
			Vector3 vector = pointSums[key] / pointCounts[key];
			float num2 = pointCounts[key];
			string text = string.Format(bnc(), num2);
			GameObject obj = new GameObject(string.Format(bnd(), num2))
			{
				// The label is lifted by TextOffsetY and turned 90 degrees about x so it lies
				// flat, facing up from the plane.
				transform = { 
					position = vector + new Vector3(0f, TextOffsetY, 0f), 
					rotation = Quaternion.Euler(90f, 0f, 0f) 
				}
			};
			// Parenting the label to the plane makes it move with the plane.
			obj.transform.SetParent(planeRenderer.transform);
			zoneLabels.Add(obj);
			TextMeshPro textMeshPro = obj.AddComponent<TextMeshPro>();
			textMeshPro.text = text;
			textMeshPro.fontSize = TextFontSize;
			textMeshPro.alignment = TextAlignmentOptions.Center;
			textMeshPro.color = Color.black;
			textMeshPro.enableAutoSizing = false;
			textMeshPro.rectTransform.sizeDelta = new Vector2(10f, 10f);
			textMeshPro.sortingOrder = 1;
		}
	}

	public void BuildDiagram()
	{
		areaBounds = new Bounds(Vector3.zero, new Vector3(-76f, 1478f, -3555f));
		// One cell per 1 / ResolutionScale world units, rounded up.
		resolution = new Vector2Int(Mathf.CeilToInt(areaBounds.size.x * ResolutionScale), Mathf.CeilToInt(areaBounds.size.z * ResolutionScale));
		if (visPlane == null) 
            visPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);

		visPlane.name = bne();
		planeRenderer = visPlane.GetComponent<MeshRenderer>();
		planeRenderer.transform.position = areaBounds.center;
		planeRenderer.transform.rotation = Quaternion.Euler(-5258f, 2542f, 1345f);

		Vector3 localScale = new Vector3(areaBounds.extents.x, -9196f, areaBounds.extents.z) / 605f;
		planeRenderer.transform.localScale = localScale;

		cellOwners = new int[resolution.x * resolution.y];
		pixelColors = new Color[resolution.x * resolution.y];
		planeTexture = new Texture2D(resolution.x, resolution.y, TextureFormat.RGBA32, false);

		planeMaterial = new Material(Shader.Find(bnf()));
		planeRenderer.GetComponent<MeshRenderer>().sharedMaterial = planeMaterial;
		planeRenderer.GetComponent<MeshRenderer>().material.mainTexture = planeTexture;

		// Strides are 4 bytes per int, 12 bytes per Vector3 (three floats) and 16 bytes per Color
		// (four floats).
		ownerBuffer = new ComputeBuffer(cellOwners.Length, 4);
		pointBuffer = new ComputeBuffer(ListPoint.Count, 3 * 4);
		colorBuffer = new ComputeBuffer(pixelColors.Length, 16);

		ownerBuffer.SetData(cellOwners);
		pointBuffer.SetData(ListPoint.ToArray());
		colorBuffer.SetData(pixelColors);
		kernelIndex = voronoiComputeShader.FindKernel(bng());

		voronoiComputeShader.SetBuffer(kernelIndex, bnh(), ownerBuffer);
		voronoiComputeShader.SetBuffer(kernelIndex, bni(), pointBuffer);
		voronoiComputeShader.SetBuffer(kernelIndex, bnj(), colorBuffer);
		voronoiComputeShader.SetInt(bnk(), resolution.x);
		voronoiComputeShader.SetInt(bnl(), resolution.y);
		// Thread group counts use integer division, so 1000 cells per axis gives 125 groups.
		voronoiComputeShader.Dispatch(kernelIndex, resolution.x / 8, resolution.y / 8, 1);

		// GetData waits for the shader to finish, so cellOwners is filled before the labels read
		// it.
		ownerBuffer.GetData(cellOwners);
		colorBuffer.GetData(pixelColors);
		planeTexture.SetPixels(pixelColors);
		planeTexture.Apply();

		// The buffers are rebuilt on every call, so they are released here.
		ownerBuffer.Release();
		pointBuffer.Release();
		colorBuffer.Release();

		// Runs last because the labels read the cellOwners grid that was just filled.
		CreateZoneLabels();
	}

	public void VoronoyUpdate()
	{
		areaBounds = new Bounds(Vector3.zero, new Vector3(100f, 0, 100f));
		resolution = new Vector2Int(Mathf.CeilToInt(areaBounds.size.x * ResolutionScale), Mathf.CeilToInt(areaBounds.size.z * ResolutionScale));
		if (visPlane == null) 
            visPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);

		visPlane.name = bnm();
		planeRenderer = visPlane.GetComponent<MeshRenderer>();
		planeRenderer.transform.position = areaBounds.center;
		planeRenderer.transform.rotation = Quaternion.Euler(0, 0, 0);
		// The built-in plane is 10 units wide, so extents of 50 divided by 5 gives a scale of 10,
		// or 100 units, which matches the bounds.
		Vector3 localScale = new Vector3(areaBounds.extents.x, 1, areaBounds.extents.z) / 5f;
		planeRenderer.transform.localScale = localScale;

		cellOwners = new int[resolution.x * resolution.y];
		pixelColors = new Color[resolution.x * resolution.y];
		planeTexture = new Texture2D(resolution.x, resolution.y, TextureFormat.RGBA32, false);

		planeMaterial = new Material(Shader.Find(vf()));
		planeRenderer.GetComponent<MeshRenderer>().sharedMaterial = planeMaterial;
		planeRenderer.GetComponent<MeshRenderer>().material.mainTexture = planeTexture;

		ownerBuffer = new ComputeBuffer(cellOwners.Length, 4);
		pointBuffer = new ComputeBuffer(ListPoint.Count, 3 * 4);
		colorBuffer = new ComputeBuffer(pixelColors.Length, 16);

		ownerBuffer.SetData(cellOwners);
		pointBuffer.SetData(ListPoint.ToArray());
		colorBuffer.SetData(pixelColors);
		kernelIndex = voronoiComputeShader.FindKernel(bmg());

		voronoiComputeShader.SetBuffer(kernelIndex, bnn(), ownerBuffer);
		voronoiComputeShader.SetBuffer(kernelIndex, bno(), pointBuffer);
		voronoiComputeShader.SetBuffer(kernelIndex, bnp(), colorBuffer);
		voronoiComputeShader.SetInt(bnq(), resolution.x);
		voronoiComputeShader.SetInt(bnr(), resolution.y);
		voronoiComputeShader.Dispatch(kernelIndex, resolution.x / 8, resolution.y / 8, 1);

		ownerBuffer.GetData(cellOwners);
		colorBuffer.GetData(pixelColors);
		planeTexture.SetPixels(pixelColors);
		planeTexture.Apply();

		ownerBuffer.Release();
		pointBuffer.Release();
		colorBuffer.Release();

		CreateZoneLabels();
	}
}
