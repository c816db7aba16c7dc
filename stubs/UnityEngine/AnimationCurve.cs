// Stand-in for UnityEngine.AnimationCurve and Keyframe: Hermite evaluation with tangents, clamped past the ends.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
            m_keys = new Keyframe[0];
        }

        /// <summary>A copy of the keys, sorted by time; setting copies too.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length
        {
            get { return m_keys.Length; }
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            foreach (Keyframe k in m_keys)
                if (k.time == key.time)
                    return -1;
            Keyframe[] all = new Keyframe[m_keys.Length + 1];
            m_keys.CopyTo(all, 0);
            all[m_keys.Length] = key;
            keys = all;
            return Array.IndexOf(m_keys, key);
        }

        public float Evaluate(float time)
        {
            int n = m_keys.Length;
            if (n == 0)
                return 0f;
            if (time <= m_keys[0].time)
                return m_keys[0].value;
            // Times before the first key and after the last give those keys' values, as Unity's
            // default ClampForever wrap modes do. This stub has no preWrapMode or postWrapMode, so
            // a curve can't loop or ping-pong.
            if (time >= m_keys[n - 1].time)
                return m_keys[n - 1].value;
            int i = 0;
            while (time > m_keys[i + 1].time)
                i++;
            Keyframe k0 = m_keys[i], k1 = m_keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            // Unweighted cubic Hermite between the two keys. Unity's keyframe weights
            // (weightedMode, inWeight, outWeight) are not modeled here.
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
