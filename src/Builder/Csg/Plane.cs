/*
 * Splits polygons against a plane for the BSP code. Each vertex is sorted as in front, behind or
 * on the plane, and the polygon as a whole goes to one of four lists or is cut in two.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Builder.Csg
{
	internal sealed class Plane
	{
		/// <summary>
		/// Front and Back are bit flags, so OR-ing the vertex types yields Spanning exactly when
		/// vertices lie on both sides; Coplanar, being zero, changes nothing.
		/// </summary>
		[System.Flags]
		private enum EPolygonType {
			Coplanar = 0,
			Front = 1,
			Back = 2,
			Spanning = 3,
		};
		
		public Vector3 normal;
		public float distance;
		
		public Plane () {
			this.normal = Vector3.zero;
			this.distance = 0;
		}

		public Plane (Vector3 a, Vector3 b, Vector3 c) {
			// The normal keeps the cross product's length, so signed distances measured against it
			// scale with the triangle's size.
			this.normal = Vector3.Cross(b - a, c - a);
			this.distance = Vector3.Dot(this.normal, a);
		}

		public bool IsValid() => normal.magnitude > 0;

		public void Flip ()
		{
			this.normal *= -1;
			this.distance *= -1;
		}

		public void SplitPolygon (CsgPolygon polygon,
			List<CsgPolygon> coplanarFront, List<CsgPolygon> coplanarBack,
			List<CsgPolygon> front, List<CsgPolygon> back) {
			EPolygonType polygonType = EPolygonType.Coplanar;
			List<EPolygonType> types = new List<EPolygonType>();
			for (int i = 0; i < polygon.vertices.Count; i++) {
				float t = Vector3.Dot(this.normal, polygon.vertices[i].position) - this.distance;
				EPolygonType type = (t < -1e-05f) ? EPolygonType.Back : ((t > 1e-05f) ? EPolygonType.Front : EPolygonType.Coplanar);
				polygonType |= type;
				types.Add(type);
			}
			switch(polygonType)
			{
				case EPolygonType.Coplanar:
					// A polygon facing the same way as the plane goes to coplanarFront, and
					// otherwise to coplanarBack.
					if(Vector3.Dot(this.normal, polygon.polygonPlane.normal) > 0) coplanarFront.Add(polygon); else coplanarBack.Add(polygon);
					break;
				case EPolygonType.Front:
					front.Add(polygon);
					break;
				case EPolygonType.Back:
					back.Add(polygon);
					break;
				case EPolygonType.Spanning:
					var f = new List<Vertex>();
					var b = new List<Vertex>();
					for (int i = 0; i < polygon.vertices.Count; i++) {
						var j = (i + 1) % polygon.vertices.Count;
						var ti = types[i];
						var tj = types[j];
						var vi = polygon.vertices[i];
						var vj = polygon.vertices[j];
						if (ti != EPolygonType.Back) f.Add(vi);
						if (ti != EPolygonType.Front) b.Add(vi);
						if ((ti | tj) == EPolygonType.Spanning) {
							// Fraction along the edge where it crosses the plane: with vi at
							// signed distance 2 and vj at -1, t = -2 / -3 = 2/3 of the way to vj.
							float t = (this.distance - Vector3.Dot(this.normal, vi.position)) / Vector3.Dot(this.normal, vj.position - vi.position);
							var v = VertexUtility.Mix(vi, vj, t);
							f.Add(v);
							b.Add(v);
						}
					}
					if (f.Count >= 3) front.Add(new CsgPolygon(f, polygon.material));
					if (b.Count >= 3) back.Add(new CsgPolygon(b, polygon.material));
					break;
			}
		}
	}
}
