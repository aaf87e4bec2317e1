using UnityEngine;

/// <summary>
/// One sub-cube of a shattered object: its centre and the impulse it gets. Six floats, the
/// 24-byte stride of ShatterEffect's compute buffer.
/// </summary>
public struct CubeData
{
    public Vector3 position;
    public Vector3 impulse;
}
