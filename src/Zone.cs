/// <summary>
/// A rectangle of slab reinforcement in plan: its x and z ranges, and the largest and the summed
/// steel area of the bins it took in (WallRebarGenerator.MakeSectionZone fills every field).
/// </summary>
public struct Zone
{
    public float xStart;
    public float xEnd;
    public float zStart;
    public float zEnd;
    public float maxAs;
    public float sumAs;
}
