// Stand-in for UnityEngine's Gradient (engine is absent): colour and alpha keys over 0..1, blended linearly; a new gradient is white.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            if (Locate(m_ColorKeys, k => k.time, time, out int c0, out int c1, out float cf))
                c = Color.LerpUnclamped(m_ColorKeys[c0].color, m_ColorKeys[c1].color, cf);
            c.a = Locate(m_AlphaKeys, k => k.time, time, out int a0, out int a1, out float af)
                ? Mathf.LerpUnclamped(m_AlphaKeys[a0].alpha, m_AlphaKeys[a1].alpha, af) : 1f;
            return c;
        }

        // The keys around time and the fraction between them (the end key alone outside the keys); false if there are none.
        private static bool Locate<T>(T[] keys, Func<T, float> keyTime, float time, out int i0, out int i1, out float f)
        {
            int n = keys.Length, i = 0;
            while (i < n && keyTime(keys[i]) <= time) i++;
            i0 = Math.Max(i - 1, 0);
            i1 = Math.Min(i, n - 1);
            float t0 = n > 0 ? keyTime(keys[i0]) : 0f, t1 = n > 0 ? keyTime(keys[i1]) : 0f;
            f = t1 > t0 ? (time - t0) / (t1 - t0) : 0f;
            return n > 0;
        }
    }
}
