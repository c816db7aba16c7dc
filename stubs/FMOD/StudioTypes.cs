// Stand-in for FMOD Studio's small types (enums, callback delegate, marker properties, VCA): no sound.
using System;
using System.Collections.Generic;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>
    /// FMOD also has SUSTAINING, STARTING and STOPPING; this stub never reports them.
    /// </summary>
    public enum PLAYBACK_STATE
    {
        PLAYING = 0,
        STOPPED = 2
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        DESTROYED = 0x00000002,
        TIMELINE_MARKER = 0x00000800,
        TIMELINE_BEAT = 0x00001000
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, EventInstance instance, IntPtr parameters);

    public struct TIMELINE_MARKER_PROPERTIES
    {
        public StringWrapper name;
        public int position;
    }

    // A VCA by path; its volume is kept per path (1 until set).
    public struct VCA
    {
        internal static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

        internal string path;

        public RESULT setVolume(float volume)
        {
            if (path == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            volumes[path] = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = 0f;
            if (path == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (!volumes.TryGetValue(path, out volume))
            {
                volume = 1f;
            }
            return RESULT.OK;
        }
    }
}
