/*
 * Scatters mesh instances through a tapered tornado volume and animates them swirling each frame,
 * drawing them with GPU instancing. A batch builder calls draw once per instance. Draw picks a
 * random height, radius and angle, records the point in three parallel lists and appends a
 * transform to the current batch. Update computes a target position per instance from time, its
 * phase offset and its spawn height, then eases each transform toward that target. Finally it
 * submits every batch with Graphics.DrawMeshInstanced.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
/// <summary>
/// Mutable holder for one instance; the matrix is rebuilt from the current fields each time it is
/// read, so changing Position moves the drawn instance.
/// </summary>
public class InstanceTransform 
    {
        public Vector3 Position;
        public Vector3 Scale;
        public Quaternion Rotation;
        public Matrix4x4 TransformMatrix => Matrix4x4.TRS(Position, Rotation, Scale);

        public InstanceTransform(Vector3 a, Vector3 b, Quaternion c)
        {
            Position = a;
            Scale = b;
            Rotation = c;
        }
    }
public class TornadoInstancer : MonoBehaviour
{
    public int instance;
    
    List<List<InstanceTransform>> block = new List<List<InstanceTransform>>();
    public Vector3 maxPos;
    public Mesh objMesh;
    public Material objMat;
    
    // 用于存储每个实例的位置
    List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// Per-instance phase in radians between 0 and 2π, so instances do not move in step.
    /// </summary>
    List<float> positionOffsets = new List<float>(); // 用于控制动画的偏移
    /// <summary>
    /// Overwritten every frame in Update; positions keeps the spawn point, whose y is the base
    /// height for the animation.
    /// </summary>
    List<Vector3> positionsNext = new List<Vector3>(); // 每个实例的目标位置
    /// <summary>
    /// Lerp factor per second toward the target; at 0.1 and 60 fps each frame closes about 0.17% of
    /// the remaining gap.
    /// </summary>
    public float positionChangeSpeed = 0.1f;
    public float axisWaveAmplitude = 1f;
    public float axisWaveFrequency = 1f;
    

    // 模拟龙卷风的高度和位置变化
    public float radiusOfTornadoBase; // 龙卷风底部的半径
    public float radiusOfTornadoTop; // 龙卷风顶端的半径
    public float heightOfTornado; // 龙卷风的高度范围
    public float tornadoSpeed; // 龙卷风的旋转速度

    void draw(List<InstanceTransform> blockList,  int j)
    {
        // 重新计算位置（龙卷风模拟）
        float height = Random.Range(0, heightOfTornado);
        // Radius changes linearly from base to top with height, then is scaled by 0.5 to 1.5; for
        // example base 4, top 2 and halfway up gives 3 before scaling.
        float radius = Mathf.Lerp(radiusOfTornadoBase, radiusOfTornadoTop, height / heightOfTornado) * Random.Range(0.5f, 1.5f);
        float angle = Random.Range(0f, 2 * Mathf.PI);

        float x = radius * Mathf.Cos(angle) + Random.Range(-radius * 0.5f, radius * 0.5f);
        float z = radius * Mathf.Sin(angle) + Random.Range(-radius * 0.5f, radius * 0.5f);
        // x and z jitter by up to half the radius and y by up to one unit, so points spill outside
        // the ideal shape.
        float y = height + Random.Range(-1f, 1f);

        Vector3 add = new Vector3(x, y, z);
        positions.Add(add);
        positionsNext.Add(add);
        positionOffsets.Add(Random.Range(0f, 2 * Mathf.PI)); 
        // Random.Range with integer arguments excludes the upper bound, so each rotation angle is
        // a whole number of degrees from 0 to 89.
        blockList.Add(new InstanceTransform(add, new Vector3(0.008f, 0.008f, 0.008f), Quaternion.Euler(Random.Range(0, 90), Random.Range(0, 90), Random.Range(0, 90))));
    }  

    public void BuildBatchesSmall()
    {
        int i = 0;
        List<InstanceTransform> currentList = new List<InstanceTransform>();
        for (int j = 0; j < instance; j++)
        {
            draw(currentList, j);
            i++;
            // Closes a batch after 23 instances; the last, possibly empty, batch is added after
            // the loop.
            if (i >= 23)
            {
                block.Add(currentList);
                currentList = CreateBatch();
                i = 0;
            }
        }
        block.Add(currentList);
    }

    // Start is called before the first frame update
    public void Start()
    {
        int i = 0;
        List<InstanceTransform> currentList = new List<InstanceTransform>();
        for (int j = 0; j < instance; j++)
        {
            draw(currentList, j);
            i++;
            // Graphics.DrawMeshInstanced accepts at most 1023 matrices per call, so batches stop
            // at that size; the block[i / 1023][i % 1023] lookup in Update follows this split.
            if (i >= 1023)
            {
                block.Add(currentList);
                currentList = CreateBatch();
                i= 0;
            }
        }
        block.Add(currentList);
    }

    List<InstanceTransform> CreateBatch()
    {
        return new List<InstanceTransform>();
    }

    void DrawBatches()
    {
        foreach(var list in block)
        {
            // The matrix list is rebuilt from the current transforms on every call, so position
            // changes made in Update are drawn in the same frame.
            Graphics.DrawMeshInstanced(objMesh, 0,objMat, list.Select(l=>l.TransformMatrix).ToList());
        }
    }

    // Update is called once per frame
    public void Update()
    {
        float time = Time.time * tornadoSpeed;
        
        for (int i = 0; i < positions.Count; i++)
        {
            
            // 根据新的高度获取新的半径
            float height = positions[i].y;
            
            // 让龙卷风效果更自然，每个粒子的相位偏移不同
            float newHeight = height + Mathf.Sin(time + positionOffsets[i]) * 1f;  // 高度范围稍微变化
            // Random.Range makes the target radius vary by up to 20% each frame, and the slow Lerp
            // toward the target smooths that jitter.
            float newRadius = Mathf.Lerp(radiusOfTornadoBase, radiusOfTornadoTop, newHeight / heightOfTornado) * Random.Range(0.8f, 1.2f);

            // The angle advances with time and is twisted by spawn height, so instances near the
            // top lead by about one full turn.
            float newAngle = time + positionOffsets[i] + (height / heightOfTornado) * 2 * Mathf.PI;  // 旋转角度基于时间计算

            // 计算波动轴的影响
            float newheight = Mathf.Sin((newHeight+time)*axisWaveFrequency) * axisWaveAmplitude;
            // The sine and cosine terms shift the whole column sideways as a wave moving with
            // height and time, sized by axisWaveAmplitude.
            float newWidth = Mathf.Cos((newHeight + time) * axisWaveFrequency) * axisWaveAmplitude;


            float newX =  newRadius * Mathf.Cos(newAngle)  + newheight+ Random.Range(-newRadius*0.5f, newRadius * 0.5f);
            float newZ = newRadius * Mathf.Sin(newAngle) + newWidth + Random.Range(-newRadius * 0.5f, newRadius * 0.5f);
            // y is the spawn height bobbing by up to one unit on a sine of the phase-shifted time.
            float newY = newHeight;//龙卷风有实际高度与动画高度
            Vector3  newadd = new Vector3(newX, newY, newZ);
            positionsNext[i] = newadd;
        }
        for(int i=0;i<positions.Count;i++)
        {
            // Instance i lives in batch i / 1023 at slot i % 1023; for example, instance 1500 is
            // slot 477 of batch 1.
            block[i / 1023][i % 1023].Position = Vector3.Lerp(block[i / 1023][i % 1023].Position, positionsNext[i], positionChangeSpeed * Time.deltaTime);

        }

        // 使用 DrawMeshInstanced 渲染多个实例
        DrawBatches();

    }

    public void BuildBatchesTiny()
    {
        int i = 0;
        List<InstanceTransform> currentList = new List<InstanceTransform>();
        for (int j = 0; j < instance; j++)
        {
            draw(currentList, j);
            i++;
            // Closes a batch after 42 instances instead of 1023.
            if (i >= 42)
            {
                block.Add(currentList);
                currentList = CreateBatch();
                i = 0;
            }
        }
        block.Add(currentList);
    }
}
