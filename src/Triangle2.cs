/// <summary>
/// Polygon holding exactly the three given vertices, in the order passed.
/// </summary>
public class Triangle2 : Polygon
{
    public Triangle2(System.Drawing.PointF pointA, System.Drawing.PointF pointB, System.Drawing.PointF pointC)
    {
        Points = new System.Drawing.PointF[] { pointA, pointB, pointC };
    }
}
