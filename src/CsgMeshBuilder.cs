/*
 * Converts between a Unity mesh with its materials and lists of CSG polygons. Vertices sit in one
 * list, with one index list per material at the same position as that material. A mesh or a
 * polygon list fills them, and ToPolygons or BuildMesh read them back out.
 */
using System.Collections.Generic;
using System.Linq;
using Builder.Csg; // Import the Vertex class from Builder.Csg namespace
using UnityEngine;
using UnityEngine.Rendering;

internal sealed class CsgMeshBuilder
{
	private List<Vertex> vertices;
	private List<Material> materials;
	private List<List<int>> indicesPerMaterial;
	
	public CsgMeshBuilder(GameObject gameObject) : this(gameObject.GetComponent<MeshFilter>()?.sharedMesh, gameObject.GetComponent<MeshRenderer>()?.sharedMaterials, gameObject.GetComponent<Transform>()) {}
	
	internal CsgMeshBuilder(List<CsgPolygon> polygons)
	{
		vertices = new List<Vertex>();
		var materialToIndicesMap = new Dictionary<Material, List<int>>();
		int index = 0;
		for(int i = 0; i < polygons.Count; i++)
		{
			var polygon = polygons[i];
			List<int> indices;
			if(!materialToIndicesMap.TryGetValue(polygon.material, out indices))
			{
				materialToIndicesMap.Add(polygon.material, indices = new List<int>());
			}
			// Fan-triangulates each polygon and gives every triangle its own three vertex copies:
			// a quad yields triangles (0,1,2) and (0,2,3), six vertices and indices 0 to 5.
			for(int j = 2; j < polygon.vertices.Count; j++)
			{
				vertices.Add(polygon.vertices[0]);
				indices.Add(index++);
				vertices.Add(polygon.vertices[j - 1]);
				indices.Add(index++);
				vertices.Add(polygon.vertices[j]);
				indices.Add(index++);
			}
		}
		
		// The dictionary's Keys and Values enumerate in matching order, so materials[i] belongs to
		// indicesPerMaterial[i].
		materials = materialToIndicesMap.Keys.ToList();
		indicesPerMaterial = materialToIndicesMap.Values.ToList();
	}
	
	internal List<CsgPolygon> ToPolygons()
	{
		var result = new List<CsgPolygon>();
		for(int mat = 0, numMats = indicesPerMaterial.Count; mat < numMats; mat++)
		{
			var indices = indicesPerMaterial[mat];
			// Each consecutive triple of indices becomes one triangle carrying that submesh's
			// material.
			for(int i = 0, numInd = indices.Count; i < numInd; i += 3)
			{
				var verts = new List<Vertex>();
				verts.Add(this.vertices[indices[i]]);
				verts.Add(this.vertices[indices[i + 1]]);
				verts.Add(this.vertices[indices[i + 2]]);
				result.Add(new CsgPolygon(verts, this.materials[mat]));
			}
		}
		return result;
	}
	
	public List<Material> Materials { get { return this.materials; } }
	
	/// <summary>
	/// Builds a new Mesh on each read.
	/// </summary>
	public Mesh Mesh => BuildMesh(this);
	
	public CsgMeshBuilder(Mesh mesh, Material[] materials, Transform transform)
	{
		if (mesh == null) 
		{
			throw new System.ArgumentNullException("mesh");
		}
		if(transform == null)
		{
			throw new System.ArgumentNullException("transform");
		}
		
		// Vertices are moved into world space through the transform.
		vertices = VertexUtility.GetVertices(mesh).Select(v => VertexUtility.TransformToWorld(transform, v)).ToList();
		this.materials = new List<Material>(materials);
		this.indicesPerMaterial = new List<List<int>>();
		for(int i = 0, n = mesh.subMeshCount; i < n; ++i)
		{
			// Only triangle submeshes are read; the others are skipped.
			if (mesh.GetTopology(i) != MeshTopology.Triangles) continue;
			var indices = new List<int>();
			mesh.GetIndices(indices, i);
			this.indicesPerMaterial.Add(indices);
		}
	}
	
	
	
	public static Mesh BuildMesh(CsgMeshBuilder models)
	{
		var m = new Mesh();
		
		VertexUtility.SetMesh(m, models.vertices);
		
		m.subMeshCount = models.indicesPerMaterial.Count;
		
		for(int i = 0, n = m.subMeshCount; i < n; ++i)
		{
			// Each index list becomes submesh i, with bounds recomputed and no base vertex offset.
			m.SetIndices(models.indicesPerMaterial[i], MeshTopology.Triangles, i, true, 0);
		}
		
		return m;
	}
}
