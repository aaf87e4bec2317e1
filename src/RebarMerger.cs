/*
 * Combines many rebar GameObjects into one GameObject whose single mesh holds world-transformed
 * positions, normals and per-vertex colors, copied into place by a compute shader. Each merge
 * first sums bar lengths per distinct y scale to build the new object's name. It then works out
 * vertex and index offsets per source, packs CPU arrays, uploads them to ComputeBuffers,
 * dispatches two kernels once per source, and reads the result back into a mesh with 32-bit
 * indices. The merged object gets rebarMat, a MeshFilter and a BoxCollider under the given panel,
 * and the source objects are then destroyed. MergeRebarMeshes makes vertices relative to glpos,
 * MergeRebarMeshesCompact keeps them in world coordinates with its own string keys, and two
 * wrappers forward to MergeRebarMeshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the shader and material used by every merge; it keeps no state between calls, so each
/// merge builds and releases its own buffers.
/// </summary>
public class RebarMerger : MonoBehaviour
{
    /// <summary>
    /// Must provide the two kernels looked up by name in each merge; group counts are computed for
    /// 128 elements per group.
    /// </summary>
    public ComputeShader mergeShader;
    /// <summary>
    /// Field order and types must stay as they are: three, three and four floats make the 40-byte
    /// stride used for both vertex buffers, and that stride has to match the element layout the
    /// kernels read.
    /// </summary>
    struct VertexData
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;
    }
    /// <summary>
    /// Assigned to the renderer of every merged object, whatever materials the sources had.
    /// </summary>
    public Material rebarMat;
    /// <summary>
    /// Needs mergeShader assigned and panl non-null. Objects in mgs without a MeshFilter or mesh
    /// add no geometry but are still destroyed at the end. glpos is both the merged object's world
    /// position and the origin subtracted from every vertex, so the mesh renders where the sources
    /// were.
    /// </summary>
    public GameObject MergeRebarMeshes(List<GameObject> mgs, Vector3 glpos, GameObject panl)
    {
        // Each entry is a pair [y scale, x or z scale times multiplier]; one source can add zero,
        // one or two pairs.
        List<List<float>> linegj = new List<List<float>>();//直径 线长度
        List<float> dicd = new List<float>();//所有直径数值
        for (int i = 0; i < mgs.Count; i++)
        {
            // An exception from one object only drops its share of the name; the loop goes on with
            // the next object.
            try
            {
                MeshFilter sourceFilter = mgs[i].GetComponent<MeshFilter>();
                if (sourceFilter == null || sourceFilter.sharedMesh == null)
                    continue;
                string meshName = sourceFilter.sharedMesh.name;
                int multiplier = 1;
                // Only names longer than 7 characters can get multiplier 2. The next check runs
                // afterwards, so a name matching both prefixes ends with 1.
                if (meshName.Length > 7 && meshName.StartsWith(BarKeys.StringTable.dyt()))
                {
                    multiplier = 2;
                }
                if (meshName.Length > 3 && meshName.StartsWith(BarKeys.StringTable.dyu()))
                {
                    multiplier = 1;
                }
                // The y scale is treated as the bar thickness, and x and z each count as a length
                // only when larger than y. Example: scale (2, 0.02, 0.02) with multiplier 2 adds
                // [0.02, 4]; z equals y, so it adds nothing.
                float size = mgs[i].transform.localScale.x;
                float size2 = mgs[i].transform.localScale.y;
                float size3 = mgs[i].transform.localScale.z;
                if (size > size2)
                {
                    List<float> dic = new List<float>() { size2, size * multiplier };
                    linegj.Add(dic);
                    dicd.Add(size2);
                }
                if (size3 > size2)
                {
                    List<float> dic = new List<float>() { size2, size3 * multiplier };
                    linegj.Add(dic);
                    dicd.Add(size2);
                }
            }
            catch
            {
            }
        }
        // Totals are grouped by exact float equality on the y scale. Example: pairs [0.02, 4],
        // [0.02, 1.5] and [0.016, 3] give two segments, 0.02 with 5.5 and 0.016 with 3.
        List<float> diameters = dicd.Distinct().ToList();
        string newnm = BarKeys.StringTable.hh();
        for (int a = 0; a < diameters.Count; a++)
        {
            float diameter = diameters[a];
            float totalLength = linegj.Where(b => b[0] == diameter).Sum(b => b[1]);
            // One segment is appended per distinct y scale, so the name grows with the number of
            // different thicknesses.
            newnm += diameter.ToString() + BarKeys.StringTable.dyv() + totalLength.ToString() + BarKeys.StringTable.cwi();
        }
        int count = mgs.Count;

        // 构建所有 MeshFilter 的数组
        MeshFilter[] filters = new MeshFilter[count];
        // Index i in filters, counts and offsets always lines up with mgs[i]; the per-object
        // dispatch later relies on this.
        for (int i = 0; i < count; i++)
        {
            filters[i] = mgs[i].GetComponent<MeshFilter>();
        }

        int totalVertices = 0;        // 合并后顶点总数
        int totalIndices = 0;       // 合并后索引总数
        int[] vertexCounts = new int[count];  // 每个物体的顶点数
        int[] indexCounts = new int[count];   // 每个物体的索引数
                                      // 收集所有 CPU 侧顶点/法线/颜色/索引
        List<VertexData> vertexList = new List<VertexData>();
        List<int> indexList = new List<int>();

        // 用于记录每个物体在子缓冲中的偏移
        int[] vertexOffsets = new int[count];
        int[] indexOffsets = new int[count];
        // 1. 计算总数量和各自偏移量
        for (int i = 0; i < count; i++)
        {
            // A source without a mesh gets zero counts and keeps offset 0 from array
            // initialization; the dispatch loop skips it, so that offset is never used.
            if (filters[i] == null || filters[i].sharedMesh == null)
            {
                vertexCounts[i] = 0;
                indexCounts[i] = 0;
                continue;
            }
            Mesh mesh = filters[i].sharedMesh;

            int vCount = mesh.vertexCount;
            // Only submesh 0 is counted, which keeps these totals equal to what the collection
            // loop appends.
            int iCount = (int)mesh.GetIndices(0).Length;

            // Offsets are prefix sums taken before the current counts are added. Example: vertex
            // counts 24, 0 and 36 give offsets 0, 0 and 24, and a total of 60.
            vertexOffsets[i] = totalVertices;
            indexOffsets[i] = totalIndices;

            vertexCounts[i] = vCount;
            indexCounts[i] = iCount;

            totalVertices += vCount;
            totalIndices += iCount;
        }
        // 2. 逐个物体收集数据
        for (int i = 0; i < count; i++)
        {
            // Runs in the same order and with the same skip rule as the counting loop, so object
            // i's vertices fill exactly [offset, offset + count) of vertexList.
            if (filters[i] == null || filters[i].sharedMesh == null)
                continue;
            Mesh mesh = filters[i].sharedMesh;

            int vCount = mesh.vertexCount;
            int iCount = (int)mesh.GetIndices(0).Length;
            // 世界矩阵（位置、旋转、缩放一次性变换）
            Matrix4x4 wMat = mgs[i].transform.localToWorldMatrix;

            Vector3[] lPos = mesh.vertices;
            Vector3[] lNrm = mesh.normals;
            // Missing normals are recalculated on the shared mesh itself, so every object using
            // that mesh has them afterwards.
            if (lNrm == null || lNrm.Length == 0)
            {
                mesh.RecalculateNormals();
                lNrm = mesh.normals;
            }

            Color[] cols = mesh.colors;
            // A color array of the wrong length is replaced whole by the material color, which
            // requires a Renderer on the object.
            if (cols == null || cols.Length != vCount)
            {
                // 没有顶点色就用物体材质颜色
                cols = Enumerable
                    .Repeat(mgs[i].GetComponent<Renderer>().material.color, vCount)
                    .ToArray();
            }

            int[] indices = mesh.GetIndices(0); // 这里为了简化，只取了0子集
            for (int v = 0; v < vCount; v++)
            {
                Vector3 worldPos = wMat.MultiplyPoint3x4(lPos[v]);
                // MultiplyVector applies rotation and scale without translation, and the result is
                // not renormalized.
                Vector3 worldNrm = wMat.MultiplyVector(lNrm[v]);
                vertexList.Add(new VertexData
                {
                    position = worldPos,
                    normal = worldNrm,
                    color = cols[v],
                });
            }
            // Indices are appended as stored, still counting from each source mesh's own first
            // vertex; the per-object offsets reach the kernels as parameters.
            indexList.AddRange(indices);
        }
        VertexData[] vertexArray = vertexList.ToArray();
        int[] indexArray = indexList.ToArray();
        // 4. 创建并填充 GPU Buffers
        ComputeBuffer vertexBuffer = new ComputeBuffer(totalVertices, 40);  // sizeof(VertexData)=3*4 + 3*4 + 4*4=40
        ComputeBuffer indexBuffer = new ComputeBuffer(totalIndices, 4);
        // One int per source, read by the kernels through the mesh index set in the dispatch loop.
        ComputeBuffer vertexOffsetBuffer = new ComputeBuffer(count, 4); // vertexOffsets
        ComputeBuffer indexOffsetBuffer = new ComputeBuffer(count, 4); // indexOffsets

        vertexBuffer.SetData(vertexArray);
        indexBuffer.SetData(indexArray);
        vertexOffsetBuffer.SetData(vertexOffsets);
        indexOffsetBuffer.SetData(indexOffsets);
        // 5. 输出合并后 Buffer
        ComputeBuffer mergedVertexBuffer = new ComputeBuffer(totalVertices, 40);
        ComputeBuffer mergedIndexBuffer = new ComputeBuffer(totalIndices, 4);
        // 找到 mergeShader 中的两个核函数
        int mergeVertKernel = mergeShader.FindKernel(BarKeys.StringTable.fzz());
        int mergeIndKernel = mergeShader.FindKernel(BarKeys.StringTable.gaa());

        // 共享缓冲在各个核函数里都要 SetBuffer
        mergeShader.SetBuffer(mergeVertKernel, BarKeys.StringTable.gab(), vertexBuffer);
        mergeShader.SetBuffer(mergeVertKernel, BarKeys.StringTable.gac(), mergedVertexBuffer);
        mergeShader.SetBuffer(mergeVertKernel, BarKeys.StringTable.gad(), vertexOffsetBuffer);

        mergeShader.SetBuffer(mergeIndKernel, BarKeys.StringTable.gae(), indexBuffer);
        mergeShader.SetBuffer(mergeIndKernel, BarKeys.StringTable.gaf(), mergedIndexBuffer);
        mergeShader.SetBuffer(mergeIndKernel, BarKeys.StringTable.gag(), indexOffsetBuffer);

        // 6. 依次调度，每次传入 meshIndex 和顶点/索引数
        for (int i = 0; i < count; i++)
        {
            int vCount = vertexCounts[i];
            int iCount = indexCounts[i];
            if (vCount == 0 && iCount == 0)
                continue;
            // 顶点复制用到的 shader 参数
            mergeShader.SetInt(BarKeys.StringTable.gah(), i);
            mergeShader.SetInt(BarKeys.StringTable.gai(), vCount);

            // 索引复制用到的 shader 参数
            mergeShader.SetInt(BarKeys.StringTable.gaj(), iCount);

            // 偏移量
            int offV = vertexOffsets[i];
            int offI = indexOffsets[i];
            mergeShader.SetInt(BarKeys.StringTable.gak(), offV);
            mergeShader.SetInt(BarKeys.StringTable.gal(), offI);
            // 顶点核函数
            if (vCount > 0)
            {
                // One group per 128 elements, rounded up: 300 vertices give ceil(2.34) = 3 groups,
                // and the last group has 84 threads past the end, which is why the count is passed
                // along.
                int groupsV = Mathf.CeilToInt(vCount / 128f);
                mergeShader.Dispatch(mergeVertKernel, groupsV, 1, 1);
            }
            // 索引核函数
            if (iCount > 0)
            {
                int groupsI = Mathf.CeilToInt(iCount / 128f);
                mergeShader.Dispatch(mergeIndKernel, groupsI, 1, 1);
            }
        }
        // 7. 从 GPU 读回合并后的顶点/索引
        VertexData[] mDs = new VertexData[totalVertices];
        int[] indDs = new int[totalIndices];
        // GetData waits until all queued dispatches have finished, so the CPU stalls here on the
        // GPU.
        mergedVertexBuffer.GetData(mDs);
        mergedIndexBuffer.GetData(indDs);
        // 8. 创建并填充 CPU Mesh
        vertexBuffer.Release();
        indexBuffer.Release();
        vertexOffsetBuffer.Release();
        indexOffsetBuffer.Release();
        mergedVertexBuffer.Release();
        mergedIndexBuffer.Release();

        Mesh mergedMesh = new Mesh();
        // UInt32 lets the merged mesh address more than 65535 vertices, a limit the combined bars
        // can pass.
        mergedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        Vector3[] verts = new Vector3[totalVertices];
        Vector3[] nrms = new Vector3[totalVertices];
        Color[] cors = new Color[totalVertices];
        // 按行展开写入 Mesh
        for (int v = 0; v < totalVertices; v++)
        {
            // Subtracting glpos makes positions local to the merged object, which is placed at
            // glpos with no rotation and unit scale.
            verts[v] = mDs[v].position - glpos;
            nrms[v] = mDs[v].normal;
            cors[v] = mDs[v].color;
        }
        mergedMesh.SetVertices(verts);
        mergedMesh.SetNormals(nrms);
        mergedMesh.SetColors(cors);
        // 把索引写入 Mesh（UInt32 格式）
        mergedMesh.SetIndices(indDs, MeshTopology.Triangles, 0, true);
        mergedMesh.RecalculateBounds();
        GameObject merged = new GameObject(newnm);
        merged.transform.position = glpos;
        // Passing true keeps the world position glpos while the object moves under the panel.
        merged.transform.SetParent(panl.transform, true);
        // 1. 渲染材质
        MeshRenderer meshRenderer = merged.AddComponent<MeshRenderer>();
        meshRenderer.material = this.rebarMat;
        // 2. 给它加 MeshFilter，并把 merged 挂进去
        MeshFilter mergedFilter = merged.AddComponent<MeshFilter>();
        mergedFilter.sharedMesh = mergedMesh;
        // 3. 给它加 Box Collider
        BoxCollider boxCollider = merged.AddComponent<BoxCollider>();
        // Sources are destroyed only after their data is in the merged mesh. Destroy takes effect
        // at the end of the frame, and callers must not use the list entries afterwards.
        for (int i = 0; i < mgs.Count; i++)
        {
            MeshFilter mf = mgs[i].GetComponent<MeshFilter>();

            if (mf != null && mf.mesh != null)
            {
                UnityEngine.Object.Destroy(mf.mesh);
            }
            UnityEngine.Object.Destroy(mgs[i]);
        }
        return merged;
    }

    // MergeRebarMeshes under the names WallRebarGenerator calls it by.

    public GameObject PutOnParentObject(List<GameObject> mgs, Vector3 glpos, GameObject panl)
    {
        return MergeRebarMeshes(mgs, glpos, panl);
    }

    /// <summary>
    /// Arguments and result pass straight through, so behavior changes belong in MergeRebarMeshes.
    /// </summary>
    public GameObject McStart(List<GameObject> mgs, Vector3 glpos, GameObject panl)
    {
        return MergeRebarMeshes(mgs, glpos, panl);
    }

    /// <summary>
    /// Does the same merge as MergeRebarMeshes with its own string-table keys, except that vertex
    /// positions are not offset by glpos.
    /// </summary>
    public GameObject MergeRebarMeshesCompact(List<GameObject> mgs, Vector3 glpos, GameObject panl)
    {
        List<List<float>> linegj = new List<List<float>>();//直径 线长度
        List<float> dicd = new List<float>();//所有直径数值
        for (int i = 0; i < mgs.Count; i++)
        {
            try
            {
                MeshFilter sourceFilter = mgs[i].GetComponent<MeshFilter>();
                if (sourceFilter == null || sourceFilter.sharedMesh == null)
                    continue;
                string meshName = sourceFilter.sharedMesh.name;
                int multiplier = 1;
                // Same prefix rule as in MergeRebarMeshes: only names longer than 7 characters can
                // get 2, and the later check wins when both prefixes match.
                if (meshName.Length > 7 && meshName.StartsWith(BarKeys.StringTable.gam()))
                {
                    multiplier = 2;
                }
                if (meshName.Length > 3 && meshName.StartsWith(BarKeys.StringTable.gan()))
                {
                    multiplier = 1;
                }
                float size = mgs[i].transform.localScale.x;
                float size2 = mgs[i].transform.localScale.y;
                float size3 = mgs[i].transform.localScale.z;
                // Same scale rule: y is the thickness, and x or z count as a length only when
                // larger than y.
                if (size > size2)
                {
                    List<float> dic = new List<float>() { size2, size * multiplier };
                    linegj.Add(dic);
                    dicd.Add(size2);
                }
                if (size3 > size2)
                {
                    List<float> dic = new List<float>() { size2, size3 * multiplier };
                    linegj.Add(dic);
                    dicd.Add(size2);
                }
            }
            catch
            {
            }
        }
        // Grouping and name building match MergeRebarMeshes, using this method's separator and
        // terminator keys.
        List<float> diameters = dicd.Distinct().ToList();
        string newnm = BarKeys.StringTable.gao();
        for (int a = 0; a < diameters.Count; a++)
        {
            float diameter = diameters[a];
            float totalLength = linegj.Where(b => b[0] == diameter).Sum(b => b[1]);
            newnm += diameter.ToString() + BarKeys.StringTable.gap() + totalLength.ToString() + BarKeys.StringTable.gaq();
        }
        int count = mgs.Count;

        // 构建所有 MeshFilter 的数组
        MeshFilter[] filters = new MeshFilter[count];
        for (int i = 0; i < count; i++)
        {
            filters[i] = mgs[i].GetComponent<MeshFilter>();
        }

        int totalVertices = 0;        // 合并后顶点总数
        int totalIndices = 0;       // 合并后索引总数
        int[] vertexCounts = new int[count];  // 每个物体的顶点数
        int[] indexCounts = new int[count];   // 每个物体的索引数
                                      // 收集所有 CPU 侧顶点/法线/颜色/索引
        List<VertexData> vertexList = new List<VertexData>();
        List<int> indexList = new List<int>();

        // 用于记录每个物体在子缓冲中的偏移
        int[] vertexOffsets = new int[count];
        int[] indexOffsets = new int[count];
        // 1. 计算总数量和各自偏移量
        for (int i = 0; i < count; i++)
        {
            if (filters[i] == null || filters[i].sharedMesh == null)
            {
                vertexCounts[i] = 0;
                indexCounts[i] = 0;
                continue;
            }
            Mesh mesh = filters[i].sharedMesh;

            int vCount = mesh.vertexCount;
            int iCount = (int)mesh.GetIndices(0).Length;

            // Offsets are prefix sums computed before the current counts are added, as in
            // MergeRebarMeshes.
            vertexOffsets[i] = totalVertices;
            indexOffsets[i] = totalIndices;

            vertexCounts[i] = vCount;
            indexCounts[i] = iCount;

            totalVertices += vCount;
            totalIndices += iCount;
        }
        // 2. 逐个物体收集数据
        for (int i = 0; i < count; i++)
        {
            if (filters[i] == null || filters[i].sharedMesh == null)
                continue;
            Mesh mesh = filters[i].sharedMesh;

            int vCount = mesh.vertexCount;
            int iCount = (int)mesh.GetIndices(0).Length;
            // 世界矩阵（位置、旋转、缩放一次性变换）
            Matrix4x4 wMat = mgs[i].transform.localToWorldMatrix;

            Vector3[] lPos = mesh.vertices;
            Vector3[] lNrm = mesh.normals;
            if (lNrm == null || lNrm.Length == 0)
            {
                mesh.RecalculateNormals();
                lNrm = mesh.normals;
            }

            Color[] cols = mesh.colors;
            // A color array of the wrong length falls back to the renderer's material color for
            // every vertex.
            if (cols == null || cols.Length != vCount)
            {
                // 没有顶点色就用物体材质颜色
                cols = Enumerable
                    .Repeat(mgs[i].GetComponent<Renderer>().material.color, vCount)
                    .ToArray();
            }

            int[] indices = mesh.GetIndices(0); // 这里为了简化，只取了0子集
            for (int v = 0; v < vCount; v++)
            {
                Vector3 worldPos = wMat.MultiplyPoint3x4(lPos[v]);
                Vector3 worldNrm = wMat.MultiplyVector(lNrm[v]);
                vertexList.Add(new VertexData
                {
                    position = worldPos,
                    normal = worldNrm,
                    color = cols[v],
                });
            }
            // Indices stay local to each source mesh; the offsets are passed to the kernels per
            // dispatch.
            indexList.AddRange(indices);
        }
        VertexData[] vertexArray = vertexList.ToArray();
        int[] indexArray = indexList.ToArray();
        // 4. 创建并填充 GPU Buffers
        ComputeBuffer vertexBuffer = new ComputeBuffer(totalVertices, 40);  // sizeof(VertexData)=3*4 + 3*4 + 4*4=40
        ComputeBuffer indexBuffer = new ComputeBuffer(totalIndices, 4);
        ComputeBuffer vertexOffsetBuffer = new ComputeBuffer(count, 4); // vertexOffsets
        ComputeBuffer indexOffsetBuffer = new ComputeBuffer(count, 4); // indexOffsets

        vertexBuffer.SetData(vertexArray);
        indexBuffer.SetData(indexArray);
        vertexOffsetBuffer.SetData(vertexOffsets);
        indexOffsetBuffer.SetData(indexOffsets);
        // 5. 输出合并后 Buffer
        ComputeBuffer mergedVertexBuffer = new ComputeBuffer(totalVertices, 40);
        ComputeBuffer mergedIndexBuffer = new ComputeBuffer(totalIndices, 4);
        // 找到 mergeShader 中的两个核函数
        int mergeVertKernel = mergeShader.FindKernel(BarKeys.StringTable.gar());
        int mergeIndKernel = mergeShader.FindKernel(BarKeys.StringTable.gas());

        // 共享缓冲在各个核函数里都要 SetBuffer
        mergeShader.SetBuffer(mergeVertKernel, BarKeys.StringTable.gat(), vertexBuffer);
        mergeShader.SetBuffer(mergeVertKernel, BarKeys.StringTable.gau(), mergedVertexBuffer);
        mergeShader.SetBuffer(mergeVertKernel, BarKeys.StringTable.gav(), vertexOffsetBuffer);

        mergeShader.SetBuffer(mergeIndKernel, BarKeys.StringTable.gaw(), indexBuffer);
        mergeShader.SetBuffer(mergeIndKernel, BarKeys.StringTable.gax(), mergedIndexBuffer);
        mergeShader.SetBuffer(mergeIndKernel, BarKeys.StringTable.gay(), indexOffsetBuffer);

        // 6. 依次调度，每次传入 meshIndex 和顶点/索引数
        for (int i = 0; i < count; i++)
        {
            int vCount = vertexCounts[i];
            int iCount = indexCounts[i];
            if (vCount == 0 && iCount == 0)
                continue;
            // 顶点复制用到的 shader 参数
            mergeShader.SetInt(BarKeys.StringTable.gaz(), i);
            mergeShader.SetInt(BarKeys.StringTable.gba(), vCount);

            // 索引复制用到的 shader 参数
            mergeShader.SetInt(BarKeys.StringTable.gbb(), iCount);

            // 偏移量
            int offV = vertexOffsets[i];
            int offI = indexOffsets[i];
            mergeShader.SetInt(BarKeys.StringTable.gbc(), offV);
            mergeShader.SetInt(BarKeys.StringTable.gbd(), offI);
            // 顶点核函数
            if (vCount > 0)
            {
                // Same rounding as before: 128 indices give one group, and 129 give two.
                int groupsV = Mathf.CeilToInt(vCount / 128f);
                mergeShader.Dispatch(mergeVertKernel, groupsV, 1, 1);
            }
            // 索引核函数
            if (iCount > 0)
            {
                int groupsI = Mathf.CeilToInt(iCount / 128f);
                mergeShader.Dispatch(mergeIndKernel, groupsI, 1, 1);
            }
        }
        // 7. 从 GPU 读回合并后的顶点/索引
        VertexData[] mDs = new VertexData[totalVertices];
        int[] indDs = new int[totalIndices];
        // Readback waits for all dispatches; the CPU arrays hold the full merged data before the
        // buffers are released.
        mergedVertexBuffer.GetData(mDs);
        mergedIndexBuffer.GetData(indDs);
        // 8. 创建并填充 CPU Mesh
        vertexBuffer.Release();
        indexBuffer.Release();
        vertexOffsetBuffer.Release();
        indexOffsetBuffer.Release();
        mergedVertexBuffer.Release();
        mergedIndexBuffer.Release();

        Mesh mergedMesh = new Mesh();
        mergedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        Vector3[] verts = new Vector3[totalVertices];
        Vector3[] nrms = new Vector3[totalVertices];
        Color[] cors = new Color[totalVertices];
        // 按行展开写入 Mesh
        for (int v = 0; v < totalVertices; v++)
        {
            // Unlike MergeRebarMeshes, glpos is not subtracted here, so mesh coordinates equal the
            // world coordinates computed from the source transforms.
            verts[v] = mDs[v].position;
            nrms[v] = mDs[v].normal;
            cors[v] = mDs[v].color;
        }
        mergedMesh.SetVertices(verts);
        mergedMesh.SetNormals(nrms);
        mergedMesh.SetColors(cors);
        // 把索引写入 Mesh（UInt32 格式）
        mergedMesh.SetIndices(indDs, MeshTopology.Triangles, 0, true);
        mergedMesh.RecalculateBounds();
        GameObject merged = new GameObject(newnm);
        merged.transform.position = glpos;
        // The world position glpos is kept when the object is parented under the panel.
        merged.transform.SetParent(panl.transform, true);
        // 1. 渲染材质
        MeshRenderer meshRenderer = merged.AddComponent<MeshRenderer>();
        meshRenderer.material = this.rebarMat;
        // 2. 给它加 MeshFilter，并把 merged 挂进去
        MeshFilter mergedFilter = merged.AddComponent<MeshFilter>();
        mergedFilter.sharedMesh = mergedMesh;
        // 3. 给它加 Box Collider
        BoxCollider boxCollider = merged.AddComponent<BoxCollider>();
        // Sources are destroyed after the merged object is complete, with the same end-of-frame
        // timing as in MergeRebarMeshes.
        for (int i = 0; i < mgs.Count; i++)
        {
            MeshFilter mf = mgs[i].GetComponent<MeshFilter>();

            if (mf != null && mf.mesh != null)
            {
                UnityEngine.Object.Destroy(mf.mesh);
            }
            UnityEngine.Object.Destroy(mgs[i]);
        }
        // The returned object is the only place the merged geometry remains once the sources are
        // gone.
        return merged;
    }
}
