/// <summary>
/// One crack point read back from a compute buffer: the crack mask, then x and z. Three floats, so
/// the 12-byte stride of the buffers and the shaders' struct.
/// </summary>
public struct CrackData
{
    public float mask;
    public float x;
    public float z;
}
