// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine is absent): keys with tangents, evaluated by cubic Hermite interpolation, clamped outside the keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } }
        public float value { get { return m_Value; } }
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        // Sorted by time; assigning null clears the curve.
        public Keyframe[] keys
        {
            set
            {
                m_Keys.Clear();
                if (value == null) return;
                m_Keys.AddRange(value.OrderBy(k => k.time)); // stable: equal times keep their order
            }
        }

        // Inserts the key in time order; returns its index, or -1 if a key already has that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        // Adds a key with smooth tangents: the slope through its neighbours (or to its only neighbour).
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i < 0) return -1;
            int prev = i > 0 ? i - 1 : i, next = i < m_Keys.Count - 1 ? i + 1 : i;
            float tangent = 0f;
            if (prev != next)
            {
                float dt = m_Keys[next].time - m_Keys[prev].time;
                tangent = (m_Keys[next].value - m_Keys[prev].value) / dt;
            }
            m_Keys[i] = new Keyframe(time, value, tangent, tangent);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int lo = 0, hi = n - 1; // find the segment lo..lo+1 with keys[lo].time <= time < keys[lo+1].time
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (m_Keys[mid].time <= time) lo = mid; else hi = mid;
            }
            Keyframe k0 = m_Keys[lo], k1 = m_Keys[hi];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value; // stepped
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
