namespace ProceduralPrimitivesUtil
{
    /// <summary>
    /// How Sphere closes a cut between cutFrom and cutTo: not at all, with flat caps, or with cones
    /// to the centre.
    /// </summary>
    public enum SphereCutOption
    {
        None,
        HemiSphere,
        SphericalSector
    }
}
