using System;
using UnityEngine;

/// <summary>
/// The CPU counterpart of GpuPointTransformer: takes points and smoothness and returns as many
/// smoothed points. The four builders of FemNetController call it under four names.
/// </summary>
public class SmoothingSolver
{
    public float smoothness;
    public Vector3[] points;

    public Vector3[] Execute()
    {
        throw new NotImplementedException();
    }

    public Vector3[] bfm()
    {
        return Execute();
    }

    public Vector3[] SmoothBezier()
    {
        return Execute();
    }

    public Vector3[] Solve()
    {
        return Execute();
    }
}
