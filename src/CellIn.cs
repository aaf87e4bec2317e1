/// <summary>
/// One input point of the zone binning kernel: the steel area, then x and z. Three floats, the
/// 12-byte stride the binning buffers use.
/// </summary>
public struct CellIn
{
    public float AreaSteel;
    public float x;
    public float z;
}
