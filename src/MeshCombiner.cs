using UnityEngine;

/// <summary>
/// Boolean operations on the meshes of scene objects.
/// </summary>
internal static class MeshCombiner
{
	/// <summary>
	/// lhs minus rhs. Both meshes are taken in world space, and the result keeps one index list
	/// per material.
	/// </summary>
	internal static CsgMeshBuilder crd(GameObject lhs, GameObject rhs)
	{
		return new CsgMeshBuilder(BspNode.Subtract(new BspNode(new CsgMeshBuilder(lhs).ToPolygons()), new BspNode(new CsgMeshBuilder(rhs).ToPolygons())).AllPolygons());
	}
}
