/*
 * Holds one polygon for the CSG code: its vertices, its material and a plane taken from the first
 * three vertices, which the constructor needs to exist.
 */
using System.Collections.Generic;
using Builder.Csg;
using UnityEngine;

internal sealed class CsgPolygon
{
	public List<Vertex> vertices;
	public Builder.Csg.Plane polygonPlane;
	public Material material;
	
	public CsgPolygon (List<Vertex> vertices, Material material) {
		this.vertices = vertices;
		this.polygonPlane = new Builder.Csg.Plane(vertices[0].position, vertices[1].position, vertices[2].position);
		this.material = material;
	}
	
	public void Flip ()
	{
		// Reversing the order flips the winding, to match the flipped plane and vertices.
		this.vertices.Reverse();
		for (int i = 0; i < this.vertices.Count; i++) {
			// Vertex is a struct: the flipped copy is put back into the list.
			Vertex vertex = this.vertices[i];
			vertex.Flip();
			this.vertices[i] = vertex;
		}
		this.polygonPlane.Flip();
	}

	public override string ToString()
	{
		return "Polygon plane: " + polygonPlane.normal.ToString();
	}
}
