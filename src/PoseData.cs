/*
 * Holds a position, scale and rotation, and Matrix builds the matching translate-rotate-scale
 * matrix each time it is read.
 */
using UnityEngine;

public class PoseData
{
    public Vector3 Position;
    public Vector3 Scale;
    public Quaternion Rotation;

    public Matrix4x4 Matrix => Matrix4x4.TRS(Position, Rotation, Scale);

    public PoseData(Vector3 position, Vector3 scale, Quaternion rotation)
    {
        Position = position;
        Scale = scale;
        Rotation = rotation;
    }
}
