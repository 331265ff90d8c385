// Stand-in for UnityEngine's Mathf (engine is absent): float math helpers with Unity's semantics, and a deterministic 2D gradient noise for PerlinNoise.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = 0.0174532924f;
        public const float Rad2Deg = 57.29578f;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        /// <summary>
        /// An empty array makes LINQ's Max throw here, unlike Unity, which returns 0 for no values.
        /// </summary>
        public static float Max(params float[] values) { return System.Linq.Enumerable.Max(values); }

        // Rounding to nearest uses round-half-to-even, as Unity's does.
        public static float Round(float f) { return (float)Math.Round(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + Math.Sign(target - current) * maxDelta;
        }

        public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }

        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Math.Abs(t - length);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }

        // Smooth gradient noise on the plane, about 0..1 (clamped), the same for the same inputs; 0.5 at integer points.
        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor(x), fy = Math.Floor(y);
            int ix = (int)(long)fx, iy = (int)(long)fy;
            double dx = x - fx, dy = y - fy;
            double u = Fade(dx), v = Fade(dy);
            double n00 = Grad(ix, iy, dx, dy), n10 = Grad(ix + 1, iy, dx - 1, dy);
            double n01 = Grad(ix, iy + 1, dx, dy - 1), n11 = Grad(ix + 1, iy + 1, dx - 1, dy - 1);
            double nx0 = n00 + (n10 - n00) * u, nx1 = n01 + (n11 - n01) * u;
            double n = nx0 + (nx1 - nx0) * v; // within about +-0.71
            // Uses this file's own hash and scaling, so values differ from Unity's noise at the
            // same inputs, and the result is clamped to 0..1 while Unity's can stray a little
            // outside that range.
            return Clamp01((float)(0.5 + n * 0.7));
        }

        private static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }

        // Dot of the offset with one of 8 unit gradients picked by hashing the lattice point.
        private static double Grad(int ix, int iy, double dx, double dy)
        {
            uint h = unchecked((uint)ix * 0x8DA6B343u ^ (uint)iy * 0xD8163841u);
            h ^= h >> 15; h = unchecked(h * 0x2C1B3C6Du); h ^= h >> 12; h = unchecked(h * 0x297A2D39u); h ^= h >> 15;
            double angle = (h & 7) * (Math.PI / 4.0);
            return Math.Cos(angle) * dx + Math.Sin(angle) * dy;
        }
    }
}
