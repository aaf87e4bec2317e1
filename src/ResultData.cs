/// <summary>
/// One result point read back from a compute buffer: the value, then x and z. Three floats, so the
/// 12-byte stride of the buffers and the shaders' struct.
/// </summary>
public struct ResultData
{
    public float value;
    public float x;
    public float z;
}
