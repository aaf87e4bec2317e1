// Stand-in for the Unity engine's package Unity.Mathematics.
// Only what src/ calls: float2, int2 and the math functions lerp, distance (with dot, length) and round.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y) { this.x = x; this.y = y; }

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator +(float2 a, float b) => new float2(a.x + b, a.y + b);
        public static float2 operator +(float a, float2 b) => new float2(a + b.x, a + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator -(float2 a, float b) => new float2(a.x - b, a.y - b);
        public static float2 operator -(float a, float2 b) => new float2(a - b.x, a - b.y);
        public static float2 operator *(float2 a, float2 b) => new float2(a.x * b.x, a.y * b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator *(float a, float2 b) => new float2(a * b.x, a * b.y);
        public static float2 operator /(float2 a, float2 b) => new float2(a.x / b.x, a.y / b.y);
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
        public static float2 operator /(float a, float2 b) => new float2(a / b.x, a / b.y);
    }

    [Serializable]
    public struct int2
    {
        public int x;
        public int y;

        public int2(int x, int y) { this.x = x; this.y = y; }
    }

    public static class math
    {
        // Element-wise x + s * (y - x), as the package defines it.
        public static float2 lerp(float2 x, float2 y, float2 s) => x + s * (y - x);

        public static float dot(float2 x, float2 y) => x.x * y.x + x.y * y.y;
        public static float length(float2 x) => (float)Math.Sqrt(dot(x, x));
        public static float distance(float2 x, float2 y) => length(y - x);

        // System.Math.Round, so halves go to the even neighbour, as in the package.
        public static double round(double x) => Math.Round(x);
    }
}
