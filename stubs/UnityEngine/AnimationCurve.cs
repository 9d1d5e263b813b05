// Stand-in for the engine's curves (UnityEngine): AnimationCurve, Keyframe; flat (zero-tangent) Hermite between keys, clamped outside them.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;
        /// <summary>
        /// Unity's Keyframe also carries in and out tangents, which cannot be set here.
        /// </summary>
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        List<Keyframe> m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = new List<Keyframe>(keys ?? new Keyframe[0]);
            m_keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            int n = m_keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_keys[0].value;
            if (time <= m_keys[0].time) return m_keys[0].value;
            if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;

            int i = 1;
            while (m_keys[i].time < time) i++;
            Keyframe a = m_keys[i - 1], b = m_keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h01 = -2f * s3 + 3f * s2;
            return h00 * a.value + h01 * b.value;
        }
    }
}
