// Stand-in for the Unity engine: Graphics, GL, Gizmos and the immediate-mode GUI, which draw
// nothing; ComputeShader and ComputeBuffer, which keep their values and data but run no kernel;
// ScreenCapture, which writes a blank image of the screen's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Graphics
    {
        // The engine takes at most 1023 instances a call.
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices)
        {
            if (matrices.Count > 1023) throw new ArgumentOutOfRangeException("count", "Count must be in the range of 0 to 1023.");
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static bool wireframe { get; set; }
        // Clearing the active render texture sets the colour it holds (see Texture2D.ReadPixels).
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.fill = backgroundColor;
        }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class GUIContent
    {
        public static GUIContent none => new GUIContent();
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            fontSize = other.fontSize;
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
        }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; } = new GUIStyle { normal = new GUIStyleState { textColor = new Color(0.9f, 0.9f, 0.9f, 1f) } };
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
    }

    public enum ComputeBufferType { Default = 0, Raw = 1, Append = 2, Counter = 4, Constant = 8, Structured = 16 }

    // It keeps the bytes given to SetData and hands them back to GetData. No kernel writes to it.
    public sealed class ComputeBuffer
    {
        byte[] data;
        readonly int stride;
        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }
        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length compute buffer", nameof(count));
            if (stride <= 0) throw new ArgumentException("Attempting to create a compute buffer with a negative or null stride", nameof(stride));
            this.stride = stride;
            data = new byte[(long)count * stride];
        }
        public void Release() => data = null;

        public void SetData<T>(List<T> source) where T : struct => SetData(source.ToArray());
        public void SetData(Array source)
        {
            if (data == null) throw new ObjectDisposedException(nameof(ComputeBuffer));
            long bytes = (long)source.Length * Marshal.SizeOf(source.GetType().GetElementType());
            if (bytes > data.Length) throw new ArgumentException("SetData: the data is larger than the compute buffer.");
            GCHandle h = GCHandle.Alloc(source, GCHandleType.Pinned);
            try { Marshal.Copy(h.AddrOfPinnedObject(), data, 0, (int)bytes); }
            finally { h.Free(); }
        }
        public void GetData(Array destination)
        {
            if (data == null) throw new ObjectDisposedException(nameof(ComputeBuffer));
            long bytes = Math.Min((long)destination.Length * Marshal.SizeOf(destination.GetType().GetElementType()), data.Length);
            GCHandle h = GCHandle.Alloc(destination, GCHandleType.Pinned);
            try { Marshal.Copy(data, 0, h.AddrOfPinnedObject(), (int)bytes); }
            finally { h.Free(); }
        }
    }

    // It keeps what is set on it; Dispatch runs no kernel (the stand-in has no GPU).
    public sealed class ComputeShader : Object
    {
        readonly List<string> kernels = new List<string>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<(int, string), object> kernelValues = new Dictionary<(int, string), object>();
        public int FindKernel(string name)
        {
            int i = kernels.IndexOf(name);
            if (i < 0) { kernels.Add(name); i = kernels.Count - 1; }
            return i;
        }
        public void SetInt(string name, int val) => values[name] = val;
        public void SetFloat(string name, float val) => values[name] = val;
        public void SetVector(string name, Vector4 val) => values[name] = val;
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => kernelValues[(kernelIndex, name)] = buffer;
        public void SetTexture(int kernelIndex, string name, Texture texture) => kernelValues[(kernelIndex, name)] = texture;
        // The project's kernels run 64 threads a group along x (WallRebarGenerator.cs:300 and the
        // comments next to each call); the stand-in has no kernel files to read the size from.
        public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z) { x = 64; y = 1; z = 1; }
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            // A compute shader asset holds at least its first kernel, which code may dispatch as 0
            // without FindKernel (DescriptorCalculator).
            if (kernelIndex < 0 || kernelIndex >= Math.Max(kernels.Count, 1)) throw new ArgumentException("Kernel index (" + kernelIndex + ") out of range");
        }
    }

    public static class ScreenCapture
    {
        // A blank (black) image the size of the screen.
        public static void CaptureScreenshot(string filename)
        {
            int w = Screen.width, h = Screen.height;
            var pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.black;
            File.WriteAllBytes(filename, ImageFiles.Png(w, h, pixels));
        }
    }
}
