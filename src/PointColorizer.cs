/*
 * Sends per-point values and positions to the CSMain kernel of PointShader and reads back a
 * position and a colour for each point. Compute uploads Values and the x, y and z columns of
 * Positions as separate float buffers, and passes NeighborCount and the largest and smallest value
 * as shader constants. After the dispatch it copies each returned PointData into OutputPositions
 * and OutputColors. Positions is expected to have as many entries as Values, since every buffer is
 * sized from Values.Count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PointColorizer{
    public ComputeShader PointShader;
    public List<float> Values;
    public Vector3[] Positions;
    public int NeighborCount;
    public Vector3[] OutputPositions;
    public Color[] OutputColors;
    private ComputeBuffer pointBuffer;
    private ComputeBuffer valueBuffer;
    private ComputeBuffer xBuffer;
    private ComputeBuffer yBuffer;
    private ComputeBuffer zBuffer;
    
    /// <summary>
    /// Matches the 28-byte element layout of pointBuffer: a Vector3 followed by four floats, which
    /// is the 7*4 stride.
    /// </summary>
    private struct PointData {
        public Vector3 position;
        public float colR;
        public float colG;
        public float colB;
        public float colA;
    }
    
    public void Compute() {
        int count = Values.Count;
        OutputPositions = new Vector3[count];
        OutputColors = new Color[count];
        pointBuffer = new ComputeBuffer(count, 7*4);
        valueBuffer = new ComputeBuffer(count, 4);
        xBuffer = new ComputeBuffer(count, 4);
        yBuffer = new ComputeBuffer(count, 4);
        zBuffer = new ComputeBuffer(count, 4);
        //transfer data to GPU buffer
        valueBuffer.SetData(Values.ToArray());
        xBuffer.SetData(floatColumn(Positions, 'x'));
        yBuffer.SetData(floatColumn(Positions, 'y'));
        zBuffer.SetData(floatColumn(Positions, 'z'));
        
        int kernel = PointShader.FindKernel("CSMain");
        PointShader.SetBuffer(kernel, "devProKostyx", pointBuffer);
        PointShader.SetBuffer(kernel, "proTkisAppll", valueBuffer);
        PointShader.SetBuffer(kernel, "mobXInvBuffer", xBuffer);
        PointShader.SetBuffer(kernel, "mobYInvBuffer", yBuffer);
        PointShader.SetBuffer(kernel, "mobZInvBuffer", zBuffer);
        PointShader.SetInt("devProWi", NeighborCount);
        // LINQ Max and Min throw on an empty list, so Compute needs at least one value.
        PointShader.SetFloat("proKontyrIn", Values.Max());
        PointShader.SetFloat("proKontyrOut", Values.Min());
        
    // Uses one thread group per 512 points, rounded up: 1000 points give 2 groups.
    int groupSize = Mathf.CeilToInt(count / 512.0f);
        PointShader.Dispatch(kernel, groupSize, 1, 1);

        PointData[] results = new PointData[count];
        pointBuffer.GetData(results);
        for (int p = 0; p < count; p++)
        {
            OutputPositions[p] = results[p].position;
            // The three-argument Color constructor sets alpha to 1, so the colA read back from the
            // GPU is not kept.
            OutputColors[p] = new Color(results[p].colR, results[p].colG, results[p].colB) ;
        }
        
        pointBuffer.Release();
        valueBuffer.Release();
        xBuffer.Release();
        yBuffer.Release();
        zBuffer.Release();
    }
    
    /// <summary>
    /// Copies one component of each vector into a new array; any character other than 'x', 'y' or
    /// 'z' leaves the array all zeros.
    /// </summary>
    private float[] floatColumn(Vector3[] vectorArray,char columnName)
    {
        float[] column = new float[vectorArray.Length];
        for (int i = 0; i < vectorArray.Length; i++)
        {
            switch (columnName){
                case 'x':
                    column[i] = vectorArray[i].x;
                    break;
                case 'y':
                    column[i] = vectorArray[i].y;
                    break;
                case 'z':
                    column[i] = vectorArray[i].z;
                    break;
            }
        }
        return column;
    }
}
