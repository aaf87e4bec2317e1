/*
 * Builds and combines binary space partitioning trees of polygons. Build keeps polygons coplanar
 * with each node's plane at that node and passes front and back ones down to child nodes. ClipTo
 * and ClipPolygons cut away polygons lying inside another tree's solid, Invert swaps inside and
 * outside, and Subtract chains these calls in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Builder.Csg;

internal sealed class BspNode {

	public List<CsgPolygon> polygons;
	public BspNode frontNode;
	public BspNode backNode;
	public Plane plane;
	public BspNode(List<CsgPolygon> polygons) { Build(polygons); }

	public void Invert() {
		if (plane == null) return;
		foreach (var p in polygons) p.Flip();
		plane.Flip();
		if (frontNode != null) frontNode.Invert();
		if (backNode != null) backNode.Invert();
		var temp = frontNode;
		frontNode = backNode;
		backNode = temp;
	}

	public List<CsgPolygon> ClipPolygons(List<CsgPolygon> polygons) {
		if (plane == null || !plane.IsValid()) return polygons;
		var frontPolygons = new List<CsgPolygon>();
		var backPolygons = new List<CsgPolygon>();
		foreach (var polygon in polygons) {
			// Coplanar polygons facing the plane's way join the front list, and the others join
			// the back list.
			plane.SplitPolygon(polygon, frontPolygons, backPolygons, frontPolygons, backPolygons);
		}
		if (frontNode != null) frontPolygons = frontNode.ClipPolygons(frontPolygons);
		// With no back child, polygons behind the plane are cleared as lying inside the solid;
		// with no front child, front polygons are all kept.
		if (backNode != null) backPolygons = backNode.ClipPolygons(backPolygons);
		else backPolygons.Clear();
		frontPolygons.AddRange(backPolygons);
		return frontPolygons;
	}

	public BspNode() {
		frontNode = null;
		backNode = null;
	}

	public List<CsgPolygon> AllPolygons() {
		List<CsgPolygon> frontPolygons;
		List<CsgPolygon> backPolygons;
		List<CsgPolygon> result = new List<CsgPolygon>(polygons);

		frontPolygons = frontNode?.AllPolygons() ?? new List<CsgPolygon>();
		backPolygons = backNode?.AllPolygons() ?? new List<CsgPolygon>();
		result.AddRange(frontPolygons);
		result.AddRange(backPolygons);
		return result;
	}

	public static BspNode Subtract(BspNode a, BspNode b)
	{
		BspNode a1 = a.Clone();
		BspNode b1 = b.Clone();
		// Computes a minus b as the inverse of (inverted a joined with b); the final Invert turns
		// the joined tree back.
		a1.Invert();
		a1.ClipTo(b1);
		b1.ClipTo(a1);
		// Inverting, clipping and inverting b1 again removes its polygons lying on a1's faces, so
		// shared faces are not kept twice.
		b1.Invert();
		b1.ClipTo(a1);
		b1.Invert();
		a1.Build(b1.AllPolygons());
		a1.Invert();
		return new BspNode(a1.AllPolygons());
	}
	
	/// <summary>
	/// The new node refers to the same polygon list, plane and children; nothing below it is
	/// duplicated.
	/// </summary>
	public BspNode Clone() { return new BspNode(this.polygons, this.plane, this.frontNode, this.backNode); }

	public void Build(List<CsgPolygon> polygons) {
		if (this.polygons == null) this.polygons = new List<CsgPolygon>();
		if (polygons.Count < 1) return;
		if (plane == null || !plane.IsValid()) { plane = new Plane(); plane.normal = polygons[0].polygonPlane.normal; plane.distance = polygons[0].polygonPlane.distance; }
		if (this.polygons == null) this.polygons = new List<CsgPolygon>();
		var frontPolygons = new List<CsgPolygon>();
		var backPolygons = new List<CsgPolygon>();

		foreach (var polygon in polygons) {
			// Polygons coplanar with the plane stay in this node whichever way they face.
			plane.SplitPolygon(polygon, this.polygons, this.polygons, frontPolygons, backPolygons);
		}

		if (frontPolygons.Count > 0) {
			if (frontNode == null) frontNode = new BspNode();
			frontNode.Build(frontPolygons);
		}

		if (backPolygons.Count > 0) {
			if (backNode == null) backNode = new BspNode();
			backNode.Build(backPolygons);
		}
	}

	public BspNode(List<CsgPolygon> polygons, Plane plane, BspNode front, BspNode back) {
		this.polygons = polygons;
		this.plane = plane;
		this.frontNode = front;
		this.backNode = back;
	}
	
	public void ClipTo(BspNode bsp) {
		this.polygons = bsp.ClipPolygons(this.polygons);
		if(this.frontNode != null) {
			this.frontNode.ClipTo(bsp);
		}
		if (this.backNode != null) {
			this.backNode.ClipTo(bsp);
		}
	}
}
