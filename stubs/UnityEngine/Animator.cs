// Stand-in for UnityEngine.Animator: parameters, and one state per layer 0 named after the last trigger
// or Play, whose normalizedTime runs 0 → past 1 over its length (1 s unless SetStateLength). No clips.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;
        internal float m_length;
        internal float m_speed;

        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return m_length; } }
        public float speed { get { return m_speed; } }
        public int shortNameHash { get { return Animator.StringToHash(m_name); } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_name); } }

        public bool IsName(string name)
        {
            return name == m_name || name == "Base Layer." + m_name;
        }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        public RuntimeAnimatorController runtimeAnimatorController;

        // State lengths set by SetStateLength (lists, so Instantiate copies them).
        [SerializeField] List<string> m_lengthNames = new List<string>();
        [SerializeField] List<float> m_lengths = new List<float>();

        [NonSerialized] Dictionary<int, float> m_floats = new Dictionary<int, float>();
        [NonSerialized] Dictionary<int, int> m_ints = new Dictionary<int, int>();
        [NonSerialized] Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        [NonSerialized] List<int> m_triggers = new List<int>();
        [NonSerialized] string m_state = "";
        [NonSerialized] float m_time;
        [NonSerialized] string m_pending;
        [NonSerialized] float m_pendingTime;

        static Animator()
        {
            Engine.onAfterUpdate.Add(AdvanceAll);
        }

        /// <summary>Unity's hash of a state or parameter name (CRC32 of the UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = (int)~crc;
            s_names[hash] = name;
            return hash;
        }

        static string NameOf(int hash)
        {
            return s_names.TryGetValue(hash, out string n) ? n : hash.ToString();
        }

        /// <summary>Stand-in only: the length in seconds of the state with that name (default 1 s).</summary>
        public void SetStateLength(string state, float seconds)
        {
            int i = m_lengthNames.IndexOf(state);
            if (i >= 0)
                m_lengths[i] = seconds;
            else
            {
                m_lengthNames.Add(state);
                m_lengths.Add(seconds);
            }
        }

        float LengthOf(string state)
        {
            int i = m_lengthNames.IndexOf(state);
            return i >= 0 ? m_lengths[i] : 1f;
        }

        // ---- parameters ----

        public void SetFloat(string name, float value) { m_floats[StringToHash(name)] = value; }
        /// <summary>
        /// Any name or id is taken and kept, since there is no controller to check it against.
        /// Unity instead warns when the controller lacks the parameter.
        /// </summary>
        public void SetFloat(int id, float value) { m_floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return m_floats.TryGetValue(id, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { m_ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return m_ints.TryGetValue(id, out int v) ? v : 0; }
        public void SetBool(string name, bool value) { m_bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_bools.TryGetValue(id, out bool v) && v; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id)
        {
            if (!m_triggers.Contains(id))
                m_triggers.Add(id);
        }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_triggers.Remove(id); }

        // ---- states ----

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // layer is ignored here: one state stands for every layer, where Unity plays the state
            // on the layer given.
            if (float.IsNegativeInfinity(normalizedTime) && stateName == (m_pending ?? m_state))
                return;
            m_pending = stateName;
            m_pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(NameOf(stateNameHash), layer, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            // The transition duration is ignored, so the state switches at once. In Unity,
            // CrossFade blends from the current state over normalizedTransitionDuration.
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(NameOf(stateHashName), layer, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored, so every layer reports the same single state.
            float length = LengthOf(m_state);
            return new AnimatorStateInfo { m_name = m_state, m_length = length, m_normalizedTime = m_time / length, m_speed = speed };
        }

        /// <summary>Stand-in only: the look-at target and weight given in this frame's IK pass (weight 0 when none).</summary>
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            this.lookAtPosition = lookAtPosition;
        }

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            // bodyWeight, headWeight, eyesWeight and clampWeight are ignored, and no bone is
            // turned. Only the overall weight is kept, for reading back through lookAtWeight.
            lookAtWeight = weight;
        }

        /// <summary>Starts a pending Play or trigger, then moves the state's time on.</summary>
        void Advance()
        {
            if (m_pending != null)
            {
                m_state = m_pending;
                m_time = m_pendingTime * LengthOf(m_state);
                m_pending = null;
                return;
            }
            if (m_triggers.Count > 0)
            {
                // A trigger here jumps straight to the state of the same name, at most one trigger
                // per frame. In Unity a trigger only feeds the controller's transitions and names
                // no state.
                m_state = NameOf(m_triggers[0]);
                m_triggers.RemoveAt(0);
                m_time = 0f;
                return;
            }
            // AnimatePhysics advances by Time.deltaTime here, like Normal. Unity steps such an
            // animator in the physics loop instead.
            m_time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
        }

        /// <summary>The IK pass (every layer taken as IK-enabled): look-at is set afresh by OnAnimatorIK on this object.</summary>
        void IKPass()
        {
            lookAtWeight = 0f;
            foreach (Behaviour b in GetComponents<Behaviour>())
                if (b.isActiveAndEnabled)
                    Messages.Send(b, "OnAnimatorIK", 0);
        }

        static void AdvanceAll()
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
                if (a.isActiveAndEnabled)
                {
                    a.Advance();
                    a.IKPass();
                }
        }
    }
}
