/*
 * Combines the meshes of several wall GameObjects into one mesh on a new GameObject, using a
 * compute shader to fill the merged buffers. Each merge method reads every wall's scale to build a
 * name. It lays the walls' vertices out in world space and records per-wall vertex and index
 * offsets as running totals. It then uploads everything, dispatches a vertex kernel and an index
 * kernel once per wall, reads the results back and builds the mesh. Finally it destroys the source
 * walls. The three merge methods run the same steps and differ only in which string table entries
 * supply the prefix, separators and shader names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WallMerger : MonoBehaviour
{
    /// <summary>
    /// Must contain the kernels that each merge method looks up by name; every buffer and int those
    /// methods set goes to this shader.
    /// </summary>
    public ComputeShader wallMergeShader;
    /// <summary>
    /// Put on the merged object's MeshRenderer; a wall's own material only contributes its colour,
    /// and only when that wall's mesh has no per-vertex colours.
    /// </summary>
    public Material wallRebarMat;

    /// <summary>
    /// The name WallRebarGenerator merges a wall's bars under; the work is MergeWalls'.
    /// </summary>
    public GameObject Combine(List<GameObject> walls, Vector3 position, GameObject parent)
    {
        return MergeWalls(walls, position, parent);
    }

    /// <summary>
    /// Returns null for a null or empty list. Otherwise it returns the new merged GameObject and
    /// destroys every non-null wall in the list, including walls with no mesh, whose geometry is
    /// simply left out.
    /// </summary>
    public GameObject MergeWalls(List<GameObject> walls, Vector3 position, GameObject parent)
    {
        if (walls == null || walls.Count == 0) return null;
        // Each entry is (height, length) for one wall; heights keeps only the distinct heights,
        // for naming.
        var sizes = new List<(float, float)>();
        var heights = new HashSet<float>();
        foreach (var wall in walls)
        {
            var filter = wall ? wall.GetComponent<MeshFilter>() : null;
            if (filter && filter.sharedMesh)
            {
                float scaleX = wall.transform.localScale.x, scaleY = wall.transform.localScale.y, scaleZ = wall.transform.localScale.z;
                // A mesh whose name starts with this prefix counts twice toward the length, so a
                // scale.x of 3 is recorded as 6.
                int multiplier = filter.sharedMesh.name.StartsWith(BarKeys.StringTable.gul()) ? 2 : 1;
                // X is the length whenever it exceeds Y, and Z only otherwise: scale (4, 1, 0.2)
                // records (1, 4), and scale (2, 1, 5) records (1, 2). A wall exceeding Y on
                // neither axis adds nothing to the name but is still merged.
                if (scaleX > scaleY)
                {
                    sizes.Add((scaleY, scaleX * multiplier));
                    heights.Add(scaleY);
                }
                else if (scaleZ > scaleY)
                {
                    sizes.Add((scaleY, scaleZ * multiplier));
                    heights.Add(scaleY);
                }
            }
        }

        // Builds one segment per distinct height from that height and the summed lengths of walls
        // at about that height. Heights are kept by exact float equality but summed with
        // Mathf.Approximately, so two nearly equal heights give two segments that each include
        // both walls' lengths. Example: scales (4, 1, 0.2) and (3, 1, 0.2) give one height, 1,
        // with a total of 7.
        string mergedName = string.Join(BarKeys.StringTable.gum(), heights.Select(height => string.Format((BarKeys.StringTable.guj()), height, sizes.Where(size => Mathf.Approximately(size.Item1, height)).Sum(size => size.Item2)))) + BarKeys.StringTable.gun();
        int wallCount = walls.Count;
        // Parallel to walls by index. An entry is null where the wall is destroyed or has no
        // MeshFilter, and each later loop skips those indices.
        var filters = new MeshFilter[wallCount];
        for (int i = 0; i < wallCount; i++)
            filters[i] = walls[i] ? walls[i].GetComponent<MeshFilter>() : null;

        var vertexCounts = new int[wallCount];
        var indexCounts = new int[wallCount];
        var vertexOffsets = new int[wallCount];
        var indexOffsets = new int[wallCount];
        int totalVertices = 0, totalIndices = 0;
        // Offsets are running totals over walls that have a mesh; other walls keep count 0 and
        // offset 0. With meshes of 24, none and 8 vertices, vertexOffsets are 0, 0, 24 and
        // totalVertices is 32.
        for (int i = 0; i < wallCount; i++)
        {
            if (filters[i] && filters[i].sharedMesh)
            {
                vertexOffsets[i] = totalVertices;
                indexOffsets[i] = totalIndices;
                vertexCounts[i] = filters[i].sharedMesh.vertexCount;
                // Only submesh 0 is counted and copied, so indices of any other submesh are not
                // part of the merged mesh.
                indexCounts[i] = filters[i].sharedMesh.GetIndices(0).Length;
                totalVertices += vertexCounts[i];
                totalIndices += indexCounts[i];
            }
        }

        var vertexData = new List<WallVertexData>(totalVertices);
        var indexData = new List<int>(totalIndices);
        // Walls are appended in the same order the offsets were summed, so each wall's vertices
        // start at its vertexOffsets entry in vertexData.
        for (int i = 0; i < wallCount; i++)
        {
            var filter = filters[i];
            if (!filter || !filter.sharedMesh) continue;
            var mesh = filter.sharedMesh;
            var meshVertices = mesh.vertices;
            var meshNormals = mesh.normals;
            // RecalculateNormals writes into the shared mesh, so every other object using that
            // mesh also gets the new normals.
            if (meshNormals == null || meshNormals.Length == 0)
            {
                mesh.RecalculateNormals();
                meshNormals = mesh.normals;
            }

            // Per-vertex colours are used only when there is exactly one per vertex. Otherwise
            // every vertex takes the material colour, which requires a Renderer with a material on
            // the wall.
            var meshColors = (mesh.colors != null && mesh.colors.Length == mesh.vertexCount) ? mesh.colors : Enumerable.Repeat(filter.GetComponent<Renderer>().sharedMaterial.color, mesh.vertexCount).ToArray();
            var meshIndices = mesh.GetIndices(0);
            // Positions go into world space through the wall's full transform. Normals go through
            // MultiplyVector, which applies rotation and scale but no translation, and they are
            // not normalised here.
            var localToWorld = walls[i].transform.localToWorldMatrix;
            for (int v = 0; v < mesh.vertexCount; v++)
                vertexData.Add(new WallVertexData { position = localToWorld.MultiplyPoint3x4(meshVertices[v]), normal = localToWorld.MultiplyVector(meshNormals[v]), color = meshColors[v] });
            // Indices are appended as each mesh stores them, relative to that mesh's own first
            // vertex. The offsets reach the shader through the offset buffers and the per-wall
            // ints set below.
            indexData.AddRange(meshIndices);
        }

        // The 40-byte stride matches WallVertexData: two Vector3s of 12 bytes and a Color of 16.
        // When no wall has a mesh both totals are 0, and Unity refuses to create a ComputeBuffer
        // with a count of 0.
        var vertexInput = new ComputeBuffer(totalVertices, 10 * 4);
        var indexInput = new ComputeBuffer(totalIndices, 4);
        var vertexOffsetBuffer = new ComputeBuffer(wallCount, 4);
        var indexOffsetBuffer = new ComputeBuffer(wallCount, 4);
        // The output buffers are the same size as the inputs, so the merged mesh has exactly
        // totalVertices vertices and totalIndices indices.
        var vertexOutput = new ComputeBuffer(totalVertices, 10 * 4);
        var indexOutput = new ComputeBuffer(totalIndices, 4);
        vertexInput.SetData(vertexData);
        indexInput.SetData(indexData);
        vertexOffsetBuffer.SetData(vertexOffsets);
        indexOffsetBuffer.SetData(indexOffsets);
        // The vertex kernel gets the vertex input, output and vertex offsets; the index kernel
        // gets the index input, output and index offsets.
        int vertexKernel = wallMergeShader.FindKernel(BarKeys.StringTable.guo());
        int indexKernel = wallMergeShader.FindKernel(BarKeys.StringTable.gup());
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.guq(), vertexInput);
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gur(), vertexOutput);
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gus(), vertexOffsetBuffer);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gut(), indexInput);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.guu(), indexOutput);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.guv(), indexOffsetBuffer);
        // Dispatches one pair of kernels per wall, skipping walls without a mesh. The ints are set
        // before each Dispatch because a dispatch uses the values that are current when it is
        // issued.
        for (int i = 0; i < wallCount; i++)
        {
            if (vertexCounts[i] == 0 && indexCounts[i] == 0) continue;
            wallMergeShader.SetInt(BarKeys.StringTable.guw(), i);
            wallMergeShader.SetInt(BarKeys.StringTable.gux(), vertexCounts[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.guy(), indexCounts[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.guz(), vertexOffsets[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gva(), indexOffsets[i]);
            // The thread-group count is the element count divided by 128, rounded up, so 300
            // vertices give 3 groups.
            if (vertexCounts[i] > 0)
                wallMergeShader.Dispatch(vertexKernel, Mathf.CeilToInt(vertexCounts[i] / 128f), 1, 1);
            if (indexCounts[i] > 0)
                wallMergeShader.Dispatch(indexKernel, Mathf.CeilToInt(indexCounts[i] / 128f), 1, 1);
        }

        var mergedVertices = new WallVertexData[totalVertices];
        var mergedIndices = new int[totalIndices];
        // GetData waits for the dispatched work to finish before copying the results back to the
        // CPU.
        vertexOutput.GetData(mergedVertices);
        indexOutput.GetData(mergedIndices);
        // All six buffers are created per call and released here, once their data has been read
        // back.
        vertexInput.Release();
        indexInput.Release();
        vertexOffsetBuffer.Release();
        indexOffsetBuffer.Release();
        vertexOutput.Release();
        indexOutput.Release();
        var positions = new Vector3[totalVertices];
        var normals = new Vector3[totalVertices];
        var colors = new Color[totalVertices];
        // Splits the interleaved structs into the separate arrays that the Mesh setters take.
        for (int i = 0; i < totalVertices; i++)
        {
            positions[i] = mergedVertices[i].position;
            normals[i] = mergedVertices[i].normal;
            colors[i] = mergedVertices[i].color;
        }

        // 32-bit indices let the merged mesh exceed 65535 vertices, which combining many walls can
        // reach.
        var mergedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
        mergedMesh.SetVertices(positions);
        mergedMesh.SetNormals(normals);
        mergedMesh.SetColors(colors);
        mergedMesh.SetIndices(mergedIndices, MeshTopology.Triangles, 0);
        // Bounds are recalculated after all vertex data is set, so the BoxCollider added below
        // sees the merged extent.
        mergedMesh.RecalculateBounds();
        var merged = new GameObject(mergedName);
        merged.transform.position = position;
        // worldPositionStays keeps the object at the position set above after reparenting.
        if (parent) merged.transform.SetParent(parent.transform, true);
        merged.AddComponent<MeshFilter>().sharedMesh = mergedMesh;
        merged.AddComponent<MeshRenderer>().sharedMaterial = wallRebarMat;
        // Added after the MeshFilter holds the merged mesh, so Unity fits the box to that mesh's
        // bounds.
        merged.AddComponent<BoxCollider>();
        // Destroy is deferred to the end of the frame, so the walls still exist when this method
        // returns. Reading .mesh returns the filter's own mesh instance, copying the shared mesh
        // if there is none yet; that instance is destroyed, not the shared asset.
        foreach (var wall in walls)
        {
            if (wall)
            {
                var wallFilter = wall.GetComponent<MeshFilter>();
                if (wallFilter && wallFilter.mesh) Destroy(wallFilter.mesh);
                Destroy(wall);
            }
        }

        return merged;
    }

    /// <summary>
    /// Runs the same steps as MergeWalls. The doubling prefix, the name's separator and suffix, the
    /// kernel names and the buffer and int names come from other string table entries, while the
    /// segment format is the same guj entry.
    /// </summary>
    public GameObject MergeWallsAlternate(List<GameObject> walls, Vector3 position, GameObject parent)
    {
        if (walls == null || walls.Count == 0) return null;
        var sizes = new List<(float, float)>();
        var heights = new HashSet<float>();
        foreach (var wall in walls)
        {
            var filter = wall ? wall.GetComponent<MeshFilter>() : null;
            if (filter && filter.sharedMesh)
            {
                float scaleX = wall.transform.localScale.x, scaleY = wall.transform.localScale.y, scaleZ = wall.transform.localScale.z;
                // A mesh name starting with this prefix doubles the recorded length, just as in
                // MergeWalls.
                int multiplier = filter.sharedMesh.name.StartsWith(BarKeys.StringTable.gvb()) ? 2 : 1;
                // Same axis choice: X wins whenever it exceeds Y, Z is used only otherwise, and a
                // wall with neither is merged but left out of the name.
                if (scaleX > scaleY)
                {
                    sizes.Add((scaleY, scaleX * multiplier));
                    heights.Add(scaleY);
                }
                else if (scaleZ > scaleY)
                {
                    sizes.Add((scaleY, scaleZ * multiplier));
                    heights.Add(scaleY);
                }
            }
        }

        // Joins the per-height segments with this method's separator and appends its suffix.
        // Heights still match by exact equality in the set and by Mathf.Approximately in the sum.
        string mergedName = string.Join(BarKeys.StringTable.gvc(), heights.Select(height => string.Format((BarKeys.StringTable.guj()), height, sizes.Where(size => Mathf.Approximately(size.Item1, height)).Sum(size => size.Item2)))) + BarKeys.StringTable.gvd();
        int wallCount = walls.Count;
        // Indexed like walls; null entries mark walls that every later loop skips.
        var filters = new MeshFilter[wallCount];
        for (int i = 0; i < wallCount; i++)
            filters[i] = walls[i] ? walls[i].GetComponent<MeshFilter>() : null;

        var vertexCounts = new int[wallCount];
        var indexCounts = new int[wallCount];
        var vertexOffsets = new int[wallCount];
        var indexOffsets = new int[wallCount];
        int totalVertices = 0, totalIndices = 0;
        // Each wall's offset is the sum of the counts of earlier walls that have meshes, and only
        // submesh 0 is counted.
        for (int i = 0; i < wallCount; i++)
        {
            if (filters[i] && filters[i].sharedMesh)
            {
                vertexOffsets[i] = totalVertices;
                indexOffsets[i] = totalIndices;
                vertexCounts[i] = filters[i].sharedMesh.vertexCount;
                indexCounts[i] = filters[i].sharedMesh.GetIndices(0).Length;
                totalVertices += vertexCounts[i];
                totalIndices += indexCounts[i];
            }
        }

        var vertexData = new List<WallVertexData>(totalVertices);
        var indexData = new List<int>(totalIndices);
        for (int i = 0; i < wallCount; i++)
        {
            var filter = filters[i];
            if (!filter || !filter.sharedMesh) continue;
            var mesh = filter.sharedMesh;
            var meshVertices = mesh.vertices;
            var meshNormals = mesh.normals;
            // Missing normals are recalculated in place on the shared mesh, which every other user
            // of that mesh also sees.
            if (meshNormals == null || meshNormals.Length == 0)
            {
                mesh.RecalculateNormals();
                meshNormals = mesh.normals;
            }

            // Falls back to the material colour unless there is exactly one colour per vertex.
            var meshColors = (mesh.colors != null && mesh.colors.Length == mesh.vertexCount) ? mesh.colors : Enumerable.Repeat(filter.GetComponent<Renderer>().sharedMaterial.color, mesh.vertexCount).ToArray();
            var meshIndices = mesh.GetIndices(0);
            // World-space positions; normals pick up rotation and scale but not translation.
            var localToWorld = walls[i].transform.localToWorldMatrix;
            for (int v = 0; v < mesh.vertexCount; v++)
                vertexData.Add(new WallVertexData { position = localToWorld.MultiplyPoint3x4(meshVertices[v]), normal = localToWorld.MultiplyVector(meshNormals[v]), color = meshColors[v] });
            indexData.AddRange(meshIndices);
        }

        // Same 40-byte vertex stride; both totals must be above zero for these buffers to be
        // created.
        var vertexInput = new ComputeBuffer(totalVertices, 10 * 4);
        var indexInput = new ComputeBuffer(totalIndices, 4);
        var vertexOffsetBuffer = new ComputeBuffer(wallCount, 4);
        var indexOffsetBuffer = new ComputeBuffer(wallCount, 4);
        var vertexOutput = new ComputeBuffer(totalVertices, 10 * 4);
        var indexOutput = new ComputeBuffer(totalIndices, 4);
        vertexInput.SetData(vertexData);
        indexInput.SetData(indexData);
        vertexOffsetBuffer.SetData(vertexOffsets);
        indexOffsetBuffer.SetData(indexOffsets);
        // Looks kernels up by this method's own names, so wallMergeShader must define these too.
        int vertexKernel = wallMergeShader.FindKernel(BarKeys.StringTable.gve());
        int indexKernel = wallMergeShader.FindKernel(BarKeys.StringTable.gvf());
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gvg(), vertexInput);
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gvh(), vertexOutput);
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gvi(), vertexOffsetBuffer);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gvj(), indexInput);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gvk(), indexOutput);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gvl(), indexOffsetBuffer);
        // One pair of dispatches per wall with a mesh, using ceil(count / 128) groups after that
        // wall's ints are set.
        for (int i = 0; i < wallCount; i++)
        {
            if (vertexCounts[i] == 0 && indexCounts[i] == 0) continue;
            wallMergeShader.SetInt(BarKeys.StringTable.gvm(), i);
            wallMergeShader.SetInt(BarKeys.StringTable.gvn(), vertexCounts[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gvo(), indexCounts[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gvp(), vertexOffsets[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gvq(), indexOffsets[i]);
            if (vertexCounts[i] > 0)
                wallMergeShader.Dispatch(vertexKernel, Mathf.CeilToInt(vertexCounts[i] / 128f), 1, 1);
            if (indexCounts[i] > 0)
                wallMergeShader.Dispatch(indexKernel, Mathf.CeilToInt(indexCounts[i] / 128f), 1, 1);
        }

        var mergedVertices = new WallVertexData[totalVertices];
        var mergedIndices = new int[totalIndices];
        // A blocking readback, after which the six buffers are released.
        vertexOutput.GetData(mergedVertices);
        indexOutput.GetData(mergedIndices);
        vertexInput.Release();
        indexInput.Release();
        vertexOffsetBuffer.Release();
        indexOffsetBuffer.Release();
        vertexOutput.Release();
        indexOutput.Release();
        var positions = new Vector3[totalVertices];
        var normals = new Vector3[totalVertices];
        var colors = new Color[totalVertices];
        for (int i = 0; i < totalVertices; i++)
        {
            positions[i] = mergedVertices[i].position;
            normals[i] = mergedVertices[i].normal;
            colors[i] = mergedVertices[i].color;
        }

        // 32-bit indices allow more than 65535 merged vertices.
        var mergedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
        mergedMesh.SetVertices(positions);
        mergedMesh.SetNormals(normals);
        mergedMesh.SetColors(colors);
        mergedMesh.SetIndices(mergedIndices, MeshTopology.Triangles, 0);
        mergedMesh.RecalculateBounds();
        var merged = new GameObject(mergedName);
        merged.transform.position = position;
        // The merged mesh's vertices are already in world space, as built above.
        if (parent) merged.transform.SetParent(parent.transform, true);
        merged.AddComponent<MeshFilter>().sharedMesh = mergedMesh;
        merged.AddComponent<MeshRenderer>().sharedMaterial = wallRebarMat;
        merged.AddComponent<BoxCollider>();
        // Destroys every non-null wall at frame end, along with each wall filter's own mesh
        // instance.
        foreach (var wall in walls)
        {
            if (wall)
            {
                var wallFilter = wall.GetComponent<MeshFilter>();
                if (wallFilter && wallFilter.mesh) Destroy(wallFilter.mesh);
                Destroy(wall);
            }
        }

        return merged;
    }

    /// <summary>
    /// Runs the same sequence again with its own prefix and shader names. The separator and suffix
    /// are both cwi, so the name ends with the same string that joins its segments.
    /// </summary>
    public GameObject MergeWallsCompact(List<GameObject> walls, Vector3 position, GameObject parent)
    {
        if (walls == null || walls.Count == 0) return null;
        var sizes = new List<(float, float)>();
        var heights = new HashSet<float>();
        foreach (var wall in walls)
        {
            var filter = wall ? wall.GetComponent<MeshFilter>() : null;
            if (filter && filter.sharedMesh)
            {
                float scaleX = wall.transform.localScale.x, scaleY = wall.transform.localScale.y, scaleZ = wall.transform.localScale.z;
                // A name starting with this prefix doubles the recorded length.
                int multiplier = filter.sharedMesh.name.StartsWith(BarKeys.StringTable.dyt()) ? 2 : 1;
                // Picks the length from X if it exceeds Y, otherwise from Z if that exceeds Y;
                // otherwise the wall is not recorded.
                if (scaleX > scaleY)
                {
                    sizes.Add((scaleY, scaleX * multiplier));
                    heights.Add(scaleY);
                }
                else if (scaleZ > scaleY)
                {
                    sizes.Add((scaleY, scaleZ * multiplier));
                    heights.Add(scaleY);
                }
            }
        }

        // With two heights 1 and 2 this gives segment, cwi, segment, cwi.
        string mergedName = string.Join(BarKeys.StringTable.cwi(), heights.Select(height => string.Format((BarKeys.StringTable.guj()), height, sizes.Where(size => Mathf.Approximately(size.Item1, height)).Sum(size => size.Item2)))) + BarKeys.StringTable.cwi();
        int wallCount = walls.Count;
        var filters = new MeshFilter[wallCount];
        for (int i = 0; i < wallCount; i++)
            filters[i] = walls[i] ? walls[i].GetComponent<MeshFilter>() : null;

        var vertexCounts = new int[wallCount];
        var indexCounts = new int[wallCount];
        var vertexOffsets = new int[wallCount];
        var indexOffsets = new int[wallCount];
        int totalVertices = 0, totalIndices = 0;
        // Running totals give each wall with a mesh its start in the merged vertex and index
        // arrays.
        for (int i = 0; i < wallCount; i++)
        {
            if (filters[i] && filters[i].sharedMesh)
            {
                vertexOffsets[i] = totalVertices;
                indexOffsets[i] = totalIndices;
                vertexCounts[i] = filters[i].sharedMesh.vertexCount;
                indexCounts[i] = filters[i].sharedMesh.GetIndices(0).Length;
                totalVertices += vertexCounts[i];
                totalIndices += indexCounts[i];
            }
        }

        var vertexData = new List<WallVertexData>(totalVertices);
        var indexData = new List<int>(totalIndices);
        for (int i = 0; i < wallCount; i++)
        {
            var filter = filters[i];
            if (!filter || !filter.sharedMesh) continue;
            var mesh = filter.sharedMesh;
            var meshVertices = mesh.vertices;
            var meshNormals = mesh.normals;
            // Recalculating here changes the shared mesh's normals for every object using it.
            if (meshNormals == null || meshNormals.Length == 0)
            {
                mesh.RecalculateNormals();
                meshNormals = mesh.normals;
            }

            // Per-vertex colours are kept only at one per vertex; otherwise the Renderer's
            // material colour fills in.
            var meshColors = (mesh.colors != null && mesh.colors.Length == mesh.vertexCount) ? mesh.colors : Enumerable.Repeat(filter.GetComponent<Renderer>().sharedMaterial.color, mesh.vertexCount).ToArray();
            var meshIndices = mesh.GetIndices(0);
            var localToWorld = walls[i].transform.localToWorldMatrix;
            for (int v = 0; v < mesh.vertexCount; v++)
                vertexData.Add(new WallVertexData { position = localToWorld.MultiplyPoint3x4(meshVertices[v]), normal = localToWorld.MultiplyVector(meshNormals[v]), color = meshColors[v] });
            indexData.AddRange(meshIndices);
        }

        // The 40-byte stride must stay equal to the size of WallVertexData.
        var vertexInput = new ComputeBuffer(totalVertices, 10 * 4);
        var indexInput = new ComputeBuffer(totalIndices, 4);
        var vertexOffsetBuffer = new ComputeBuffer(wallCount, 4);
        var indexOffsetBuffer = new ComputeBuffer(wallCount, 4);
        var vertexOutput = new ComputeBuffer(totalVertices, 10 * 4);
        var indexOutput = new ComputeBuffer(totalIndices, 4);
        vertexInput.SetData(vertexData);
        indexInput.SetData(indexData);
        vertexOffsetBuffer.SetData(vertexOffsets);
        indexOffsetBuffer.SetData(indexOffsets);
        // These kernel names must exist in wallMergeShader, just as those of the other two methods
        // must.
        int vertexKernel = wallMergeShader.FindKernel(BarKeys.StringTable.gvr());
        int indexKernel = wallMergeShader.FindKernel(BarKeys.StringTable.gvs());
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gvt(), vertexInput);
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gvu(), vertexOutput);
        wallMergeShader.SetBuffer(vertexKernel, BarKeys.StringTable.gvv(), vertexOffsetBuffer);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gvw(), indexInput);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gvx(), indexOutput);
        wallMergeShader.SetBuffer(indexKernel, BarKeys.StringTable.gvy(), indexOffsetBuffer);
        // Each dispatch reads the per-wall ints set just before it.
        for (int i = 0; i < wallCount; i++)
        {
            if (vertexCounts[i] == 0 && indexCounts[i] == 0) continue;
            wallMergeShader.SetInt(BarKeys.StringTable.gvz(), i);
            wallMergeShader.SetInt(BarKeys.StringTable.gwa(), vertexCounts[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gwb(), indexCounts[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gwc(), vertexOffsets[i]);
            wallMergeShader.SetInt(BarKeys.StringTable.gwd(), indexOffsets[i]);
            if (vertexCounts[i] > 0)
                wallMergeShader.Dispatch(vertexKernel, Mathf.CeilToInt(vertexCounts[i] / 128f), 1, 1);
            if (indexCounts[i] > 0)
                wallMergeShader.Dispatch(indexKernel, Mathf.CeilToInt(indexCounts[i] / 128f), 1, 1);
        }

        var mergedVertices = new WallVertexData[totalVertices];
        var mergedIndices = new int[totalIndices];
        // Waits for the GPU, then copies both outputs back before releasing the buffers.
        vertexOutput.GetData(mergedVertices);
        indexOutput.GetData(mergedIndices);
        vertexInput.Release();
        indexInput.Release();
        vertexOffsetBuffer.Release();
        indexOffsetBuffer.Release();
        vertexOutput.Release();
        indexOutput.Release();
        var positions = new Vector3[totalVertices];
        var normals = new Vector3[totalVertices];
        var colors = new Color[totalVertices];
        for (int i = 0; i < totalVertices; i++)
        {
            positions[i] = mergedVertices[i].position;
            normals[i] = mergedVertices[i].normal;
            colors[i] = mergedVertices[i].color;
        }

        // Same 32-bit index format, triangle topology and bounds recalculation as the other merge
        // methods.
        var mergedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
        mergedMesh.SetVertices(positions);
        mergedMesh.SetNormals(normals);
        mergedMesh.SetColors(colors);
        mergedMesh.SetIndices(mergedIndices, MeshTopology.Triangles, 0);
        mergedMesh.RecalculateBounds();
        var merged = new GameObject(mergedName);
        merged.transform.position = position;
        if (parent) merged.transform.SetParent(parent.transform, true);
        merged.AddComponent<MeshFilter>().sharedMesh = mergedMesh;
        merged.AddComponent<MeshRenderer>().sharedMaterial = wallRebarMat;
        merged.AddComponent<BoxCollider>();
        foreach (var wall in walls)
        {
            if (wall)
            {
                var wallFilter = wall.GetComponent<MeshFilter>();
                if (wallFilter && wallFilter.mesh) Destroy(wallFilter.mesh);
                Destroy(wall);
            }
        }

        return merged;
    }

    /// <summary>
    /// The 10 * 4 stride in each merge method assumes this field order and this 40-byte size.
    /// </summary>
    struct WallVertexData
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;
    }
}
