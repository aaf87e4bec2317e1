using System.Collections.Generic;
using UnityEngine;

namespace Builder.Csg
{
	/// <summary>
	/// Moves vertices between a Mesh and the CSG code.
	/// </summary>
	internal static class VertexUtility
	{
		/// <summary>
		/// Every vertex of the mesh, in index order. A mesh without normals or UVs gives zeros there.
		/// </summary>
		public static IEnumerable<Vertex> GetVertices(Mesh mesh)
		{
			Vector3[] positions = mesh.vertices;
			Vector3[] normals = mesh.normals;
			Vector2[] uvs = mesh.uv;
			for (int i = 0; i < positions.Length; i++)
			{
				Vertex vertex = new Vertex();
				vertex.position = positions[i];
				vertex.normal = i < normals.Length ? normals[i] : Vector3.zero;
				vertex.uv = i < uvs.Length ? uvs[i] : Vector2.zero;
				yield return vertex;
			}
		}

		/// <summary>
		/// The vertex in world space: the position through the whole transform, the normal through
		/// its rotation.
		/// </summary>
		public static Vertex TransformToWorld(Transform transform, Vertex vertex)
		{
			vertex.position = transform.TransformPoint(vertex.position);
			vertex.normal = transform.TransformDirection(vertex.normal);
			return vertex;
		}

		/// <summary>
		/// Empties the mesh and writes the vertices into it; the index lists are set by the caller.
		/// </summary>
		public static void SetMesh(Mesh mesh, List<Vertex> vertices)
		{
			Vector3[] positions = new Vector3[vertices.Count];
			Vector3[] normals = new Vector3[vertices.Count];
			Vector2[] uvs = new Vector2[vertices.Count];
			for (int i = 0; i < vertices.Count; i++)
			{
				positions[i] = vertices[i].position;
				normals[i] = vertices[i].normal;
				uvs[i] = vertices[i].uv;
			}
			mesh.Clear();
			mesh.vertices = positions;
			mesh.normals = normals;
			mesh.uv = uvs;
		}

		/// <summary>
		/// The point at fraction t from a to b, where an edge crosses a splitting plane.
		/// </summary>
		public static Vertex Mix(Vertex a, Vertex b, float t)
		{
			Vertex vertex = new Vertex();
			vertex.position = a.position + (b.position - a.position) * t;
			vertex.normal = a.normal + (b.normal - a.normal) * t;
			vertex.uv = a.uv + (b.uv - a.uv) * t;
			return vertex;
		}
	}
}
