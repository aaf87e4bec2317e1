/// <summary>
/// One moment point written to a compute buffer: the value, then x and z. Three floats, the
/// 12-byte stride that CreateMomentBuffer gives the buffer.
/// </summary>
public struct MomentData
{
    public float value;
    public float x;
    public float z;
}
