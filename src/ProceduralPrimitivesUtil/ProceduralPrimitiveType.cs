namespace ProceduralPrimitivesUtil
{
    /// <summary>
    /// The shapes ProceduralPrimitiveFactory.CreatePrimitive can add; the object is named after the
    /// member.
    /// </summary>
    public enum ProceduralPrimitiveType
    {
        Plane,
        Circle,
        Ring,
        Triangle,
        Trapezoid,
        ChamferPlane,
        Capsule,
        Prism,
        ChamferBox,
        ChamferCylinder,
        DoubleSphere,
        Arrow,
        Box,
        Sphere,
        Cylinder,
        Cone,
        Tube,
        RectTube,
        Torus,
        Pyramid
    }
}
