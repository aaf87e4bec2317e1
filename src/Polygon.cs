using System;
using System.Collections.Generic;

public class Polygon
{
    public System.Drawing.PointF[] Points; // list of vertices
    // returns true if the signed area of the polygon path is negative
    public bool IsClockwise()
    {
        // The unit square listed (0,0),(1,0),(1,1),(0,1) has a signed area of -1, so this returns
        // true for that order.
        return SignedArea() < 0;
    }

    // returns true if the given point is inside the polygon
    // see http://en.wikipedia.org/wiki/Point_in_polygon
    public bool ContainsPoint(float x, float y)
    {
        // Sums the signed angles each edge subtends at (x, y). The sum is about ±2π inside and
        // about 0 outside, so any magnitude above 1e-6 counts as inside.
        int last = this.Points.Length - 1;
        float angleSum = Angle(this.Points[last].X, this.Points[last].Y, x, y, this.Points[0].X, this.Points[0].Y);
        for (int i = 0; i < last; ++i)
        {
            angleSum += Angle(this.Points[i].X, this.Points[i].Y, x, y, this.Points[i + 1].X, this.Points[i + 1].Y);
        }
        return Math.Abs(angleSum) > 0.000001f;
    }

    // finds an ear of the polygon
    private void FindEar(ref int first, ref int middle, ref int next)
    {
        int count = this.Points.Length;
        // Takes the lowest-index vertex that qualifies as an ear's first corner. If none
        // qualifies, the loop exits with first equal to count, and Points[first] in RemoveEar
        // throws IndexOutOfRangeException.
        for (first = 0; first < count; ++first)
        {
            middle = (first + 1) % count;
            next = (middle + 1) % count;

            if (IsEar(this.Points, first, middle, next))
            {
                return;
            }
        }
    }

    public void EnsureClockwise()
    {
        if (!IsClockwise())
            Array.Reverse(Points);
    }

    // triangulates the polygon
    public List<Triangle2> Triangulate()
    {
        // Works on a copy, so EnsureClockwise and RemovePoint leave this.Points untouched. n input
        // points yield n-2 triangles, and fewer than three points throw.
        var points = new System.Drawing.PointF[this.Points.Length];
        Array.Copy(this.Points, points, this.Points.Length);
        var p = new Polygon(points);
        // IsEar rejects a vertex with a positive angle, so the path must be in this orientation
        // for convex corners to qualify.
        p.EnsureClockwise();
        var triangles = new List<Triangle2>();
        // remove ears one by one
        while (p.Points.Length > 3)
        {
            p.RemoveEar(triangles);
        }
        // add the last triangle
        triangles.Add(new Triangle2(p.Points[0], p.Points[1], p.Points[2]));
        return triangles;
    }

    // returns the signed area of the polygon path
    private float SignedArea()
    {
        int count = this.Points.Length;
        // The extra slot repeats Points[0], so the last edge closes the path.
        var points = new System.Drawing.PointF[count + 1];
        this.Points.CopyTo(points, 0);
        points[count] = this.Points[0];
        float result = 0;
        for (int i = 0; i < count; ++i)
        {
            result +=
                (points[i + 1].X - points[i].X) *
                (points[i + 1].Y + points[i].Y) / 2;
        }
        return result;
    }

    // returns a positive value if ABC bend counterclockwise, negative if clockwise
    // returns zero if all three points on the same line
    // see also http://stackoverflow.com/questions/1560492/how-to-tell-whether-a-point-is-to-the-right-or-left-side-of-a-line
    public static float Cross(float ax, float ay, float bx, float by, float cx, float cy)
    {
        // This is the Z component of BA × BC. For example, A(0,0), B(1,0), C(1,1) gives -1.
        float x1 = ax - bx;
        float y1 = ay - by;
        float x2 = cx - bx;
        float y2 = cy - by;
        return (x1 * y2 - y1 * x2);
    }

    // returns the dot product of the vectors BA and BC
    private static float Dot(float ax, float ay, float bx, float by, float cx, float cy)
    {
        float x1 = ax - bx;
        float y1 = ay - by;
        float x2 = cx - bx;
        float y2 = cy - by;
        return (x1 * x2 + y1 * y2);
    }

    // returns the signed angle ABC, positive if ABC bend left, negative if right
    public static float Angle(float ax, float ay, float bx, float by, float cx, float cy)
    {
        float dot = Dot(ax, ay, bx, by, cx, cy);
        return (float)Math.Atan2(Cross(ax, ay, bx, by, cx, cy), dot);
    }

    // checks if the vertices first, middle and next form an ear of the polygon
    private static bool IsEar(System.Drawing.PointF[] points, int first, int middle, int next)
    {
        // After EnsureClockwise, a positive angle marks a reflex middle vertex, which cannot be an
        // ear.
        if (Angle(points[first].X, points[first].Y, points[middle].X, points[middle].Y, points[next].X, points[next].Y) > 0)
            return false;
        var triangle = new Triangle2(points[first], points[middle], points[next]);
        // Another vertex inside the candidate triangle would leave an overlapping triangle, so it
        // disqualifies the ear.
        for (int i = 0; i < points.Length; i++)
        {
            if (i != first && i != middle && i != next && triangle.ContainsPoint(points[i].X, points[i].Y))
                return false;
        }

        return true;
    }

    public Polygon()
    {
    }

    // constructor from array of points
    public Polygon(System.Drawing.PointF[] points)
    {
        this.Points = points;
    }

    // removes a single ear from the polygon
    // triangle ABC defines an ear of the polygon
    // and gets pushed to the triangles list
    private void RemoveEar(List<Triangle2> triangles)
    {
        int first = 0, middle = 0, next = 0;
        this.FindEar(ref first, ref middle, ref next);
        triangles.Add(new Triangle2(this.Points[first], this.Points[middle], this.Points[next]));
        this.RemovePoint(middle);
    }

    // removes point #index from the path
    private void RemovePoint(int index)
    {
        // Shifts the tail down one slot and keeps the order. For example, removing index 2 of 5
        // points keeps indices 0, 1, 3 and 4.
        var remaining = new System.Drawing.PointF[this.Points.Length - 1];
        Array.Copy(this.Points, 0, remaining, 0, index);
        Array.Copy(this.Points, index + 1, remaining, index,
            this.Points.Length - index - 1);
        this.Points = remaining;
    }


}
