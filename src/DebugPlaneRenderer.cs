/*
 * Draws a set of XZ points with colours into a square texture on the GPU and shows it on a plane
 * prefab placed over the points' bounding rectangle. RenderField finds the XZ bounds, maps each
 * point into pixel coordinates, uploads points and colours to the CSMain kernel and dispatches it
 * into a cleared RenderTexture. CreateDebugPlane then places and scales a prefab instance, copies
 * the RenderTexture into a Texture2D and assigns that as the plane's main texture, because
 * RenderField releases the render texture as soon as CreateDebugPlane returns.
 */
using ExcelDataReader;
using System.IO;
using UnityEngine;

public class DebugPlaneRenderer : MonoBehaviour
{
    public GameObject debugPlanePrefab;
    /// <summary>
    /// Divided by the larger XZ extent and multiplied by resolution-1 to give the shader's _Scale,
    /// which expresses this distance in pixels.
    /// </summary>
    public float maxDistance;

    void CreateDebugPlane(RenderTexture outputRenderTexture, float minX, float maxX, float minZ, float maxZ, float offsetY, string name, Transform root)
    {
        // 创建显示输出图像的平面对象
        if (debugPlanePrefab == null)
        {
            Debug.LogError("DebugPlanePrefab 未赋值");
            return;
        }
        // Centres the plane on the bounding rectangle at height offsetY and turns it 180 degrees
        // about Y.
        GameObject debugPlane = Instantiate(debugPlanePrefab, new Vector3((minX + maxX) / 2, offsetY, (minZ + maxZ) / 2), Quaternion.Euler(0, 180, 0));
        debugPlane.name = name;
        debugPlane.layer = LayerMask.NameToLayer("Target");

        // 计算缩放比例
        float scaleX = (maxX - minX) / 10;
        float scaleZ = (maxZ - minZ) / 10;
        debugPlane.transform.localScale = new Vector3(scaleX, 1, scaleZ);
        debugPlane.transform.SetParent(root.transform);
        Renderer renderer = debugPlane.GetComponent<Renderer>();

        if (renderer != null)
        {
            // Reading renderer.material gives this renderer its own material instance, so the
            // texture change does not reach the prefab's shared material.
            Material material = renderer.material;

            if (material == null)
            {
                material = new Material(Shader.Find("Unlit/Texture"));
                renderer.material = material;
            }

            material.mainTexture = outputRenderTexture;

            // 读取 RenderTexture 数据到 Texture2D 对象
            Texture2D outputTexture = new Texture2D((int)outputRenderTexture.width, (int)outputRenderTexture.height, TextureFormat.RGBA32, false);
            RenderTexture.active = outputRenderTexture;
            outputTexture.ReadPixels(new Rect(0, 0, (int)outputRenderTexture.width, (int)outputRenderTexture.height), 0, 0);
            outputTexture.Apply();
            RenderTexture.active = null;
            // 将结果图像数据应用到 Plane
            material.mainTexture = outputTexture;
        }
        else
        {
            Debug.LogError("Mesh关联的游戏对象缺少渲染器组件（Renderer）");
        }

    }

    public void RenderField(Vector3[] points, Color[] colors, GameObject render, ComputeShader computeShader, int resolution, string name, float offsetY, Transform root)
    {
        // Each point needs a matching colour; on a mismatch nothing is dispatched and no plane is
        // created.
        if (points.Length != colors.Length)
        {
            Debug.LogError("Points and Colors arrays must have the same length.");
            return;
        }
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minZ = float.MaxValue;
        float maxZ = float.MinValue;

        //寻找边界
        foreach (var point in points)
        {
            if (point.x < minX) minX = point.x;
            if (point.x > maxX) maxX = point.x;
            if (point.z < minZ) minZ = point.z;
            if (point.z > maxZ) maxZ = point.z;
        }

        // A zero extent on an axis would make the mapping below divide by zero, so that axis is
        // widened to one unit.
        if (Mathf.Approximately(maxX, minX))
            maxX = minX + 1;
        if (Mathf.Approximately(maxZ, minZ))
            maxZ = minZ + 1;

        Vector2[] mappedPoints = new Vector2[points.Length];
        float scaleX = (maxX - minX) / (resolution - 1);
        float scaleZ = (maxZ - minZ) / (resolution - 1);
        float scale = maxDistance / Mathf.Max(maxX - minX, maxZ - minZ) * (resolution - 1);
        for (int i = 0; i < points.Length; i++)
        {
            // Maps each point into pixel space 0..resolution-1; with resolution 256, a point
            // halfway along x gets mappedX 127.5.
            float mappedX = ((points[i].x - minX) / (maxX - minX)) * (resolution - 1);
            float mappedZ = ((points[i].z - minZ) / (maxZ - minZ)) * (resolution - 1);
            mappedPoints[i] = new Vector2(mappedX, mappedZ);
        }

        // 创建输出TEXTURE
        RenderTexture outputRenderTexture = new RenderTexture(resolution, resolution, 0, RenderTextureFormat.ARGB32);
        outputRenderTexture.enableRandomWrite = true;
        outputRenderTexture.Create();
        RenderTexture.active = outputRenderTexture;
        // GL.Clear acts on the active render target, so the new texture is made active and cleared
        // to transparent black before the kernel writes to it.
        GL.Clear(true, true, new Color(0, 0, 0, 0));
        RenderTexture.active = null;

        // 创建一个ComputeBuffer来传递mapped数据到GPU
        int ColorBufferSizeInBytes = 4 * sizeof(float);
        var kernel = computeShader.FindKernel("CSMain");

        computeShader.SetTexture(kernel, "Result", outputRenderTexture);
        computeShader.SetInt("_Resolution", resolution);
        computeShader.SetInt("_PointCount", mappedPoints.Length);
        computeShader.SetFloat("_Scale", scale);

        // Each element is one Vector2 of two floats, 8 bytes.
        var inBuffer = new ComputeBuffer(mappedPoints.Length, sizeof(float) * 2);
        inBuffer.SetData(mappedPoints);
        computeShader.SetBuffer(kernel, "mappedPoints", inBuffer);

        // 创建一个ComputeBuffer来传递colors数据到GPU
        var colorBuffer = new ComputeBuffer(colors.Length, ColorBufferSizeInBytes);
        colorBuffer.SetData(colors);
        computeShader.SetBuffer(kernel, "colors", colorBuffer);

        // 计算Dispatch调用的线程组数量
        computeShader.Dispatch(kernel, resolution / 16, resolution / 16, 1);

        // 创建关键高标线平面
        CreateDebugPlane(outputRenderTexture, minX, maxX, minZ, maxZ, offsetY, name, root);

        // 释放ComputeBuffer内存
        inBuffer.Release();
        colorBuffer.Release();
        outputRenderTexture.Release();
        Destroy(outputRenderTexture);
        outputRenderTexture = null;
    }
}
