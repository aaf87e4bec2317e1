using System;
using UnityEngine;

/// <summary>
/// The CPU counterpart of GpuPointTransformer: takes points and smoothness and returns as many
/// smoothed points. The four builders of FemNetController call it under four names.
/// Each point keeps its x and z; its y becomes the Gaussian-weighted mean of the y of the points
/// within three times smoothness of it in plan, smoothness being the spread (sigma) in metres.
/// </summary>
public class SmoothingSolver
{
    public float smoothness;
    public Vector3[] points;

    public Vector3[] Execute()
    {
        Vector3[] result = new Vector3[points.Length];
        float reach = 3f * smoothness;
        for (int i = 0; i < points.Length; i++)
        {
            double sum = 0;
            double weights = 0;
            for (int j = 0; j < points.Length; j++)
            {
                float dx = points[j].x - points[i].x;
                float dz = points[j].z - points[i].z;
                float d2 = dx * dx + dz * dz;
                if (d2 > reach * reach) continue;
                double w = d2 == 0 ? 1 : Math.Exp(-d2 / (2.0 * smoothness * smoothness));
                sum += w * points[j].y;
                weights += w;
            }
            // The point itself always counts, so a smoothness of 0 leaves y as it was.
            result[i] = new Vector3(points[i].x, (float)(sum / weights), points[i].z);
        }
        return result;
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
