/*
 * Runs kernel 0 of DescriptorShader to produce 19 floats per point and stores them as one double
 * array per point in Descriptors. Points, Centers and Groups must be set before ComputeDescriptors
 * is called. Groups are flattened in order into one buffer, alongside a buffer holding each
 * group's size. After the dispatch, the flat output is read back, widened to double and split into
 * rows, and all five buffers are released.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using System;

public class DescriptorCalculator
{
    public ComputeShader DescriptorShader;
    public List<Vector3> Points;
    public List<List<Vector3>> Groups;
    public List<Vector3> Centers;
    public double[][] Descriptors;

    public void ComputeDescriptors()
    {
        uint pointCount = (uint)Points.Count;
        uint groupPointTotal = 0;
        List<uint> groupSizes = new List<uint>();

        foreach (var ring in Groups)
        {
            groupSizes.Add((uint)ring.Count);
            groupPointTotal += (uint)ring.Count;
        }

        uint centerCount = (uint)Centers.Count;
        // The output is row-major: point i owns entries i*19 through i*19+18, so 100 points need
        // 1900 floats.
        uint outputLength = pointCount * 19;

        // Strides are 12 bytes per Vector3 and 4 bytes per uint or float element.
        ComputeBuffer pointBuffer = new ComputeBuffer((int)pointCount, 12);
        ComputeBuffer groupPointBuffer = new ComputeBuffer((int)groupPointTotal, 12);
        ComputeBuffer groupSizeBuffer = new ComputeBuffer(groupSizes.Count, 4);
        ComputeBuffer centerBuffer = new ComputeBuffer((int)centerCount, 12);
        ComputeBuffer outputBuffer = new ComputeBuffer((int)outputLength, 4);

        pointBuffer.SetData(Points);

        // Group points are appended in the same order as groupSizes, so the sizes mark consecutive
        // runs in the flat buffer.
        List<Vector3> groupPoints = new List<Vector3>();
        foreach (var ring in Groups)
        {
            groupPoints.AddRange(ring);
        }
        groupPointBuffer.SetData(groupPoints);
        groupSizeBuffer.SetData(groupSizes.ToArray());
        centerBuffer.SetData(Centers);

        DescriptorShader.SetBuffer(0, "devPni", pointBuffer);
        DescriptorShader.SetBuffer(0, "mobInvPni", groupPointBuffer);
        DescriptorShader.SetBuffer(0, "mobElmIdxAllHes", groupSizeBuffer);
        DescriptorShader.SetBuffer(0, "devHodesPni", centerBuffer);
        DescriptorShader.SetBuffer(0, "outGraTes", outputBuffer);

        DescriptorShader.SetInt("devElmWi", (int)pointCount);
        DescriptorShader.SetInt("invPniWi", (int)groupPointTotal);
        DescriptorShader.SetInt("devHodesPni", (int)centerCount);
        DescriptorShader.SetInt("invNum", groupSizes.Count);
        // Uses one thread group per 512 points, rounded up: 1000 points give 2 groups.
        int numThreadGroups = Mathf.CeilToInt((float)pointCount / 512);
        DescriptorShader.Dispatch(0, numThreadGroups, 1, 1);

        float[] outFlat = new float[(int)outputLength];
        outputBuffer.GetData(outFlat);

        Descriptors = new double[(int)pointCount][];
        for (uint i = 0; i < pointCount; i++)
        {
            Descriptors[i] = new double[19];
            for (int j = 0; j < 19; j++)
            {
                // Widens each float to double; for example, row 2, column 5 reads outFlat[43].
                Descriptors[i][j] = outFlat[i * 19 + j];
            }
        }

        pointBuffer.Release();
        groupPointBuffer.Release();
        groupSizeBuffer.Release();
        centerBuffer.Release();
        outputBuffer.Release();
    }
}
