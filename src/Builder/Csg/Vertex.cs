using UnityEngine;

namespace Builder.Csg
{
	/// <summary>
	/// One mesh vertex as the CSG code carries it: the position, the normal and the first UV
	/// set. A struct, so every polygon holds its own copies and flipping one leaves the others.
	/// </summary>
	internal struct Vertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector2 uv;

		/// <summary>
		/// Turns the normal round, for a polygon whose winding is reversed.
		/// </summary>
		public void Flip()
		{
			this.normal *= -1;
		}
	}
}
