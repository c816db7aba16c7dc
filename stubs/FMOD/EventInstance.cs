// Stand-in for FMOD Studio's EventInstance and ParameterInstance (1.10 API): state kept in a table, no sound.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    public struct EventInstance : IEquatable<EventInstance>
    {
        internal class State
        {
            public string path;
            public bool playing;
            public bool paused;
            public bool released;
            public IntPtr userData;
            public EVENT_CALLBACK callback;
            public EVENT_CALLBACK_TYPE callbackMask;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        // Live instances by handle. Handles are never reused, even across Engine.Reset.
        internal static readonly Dictionary<IntPtr, State> table = new Dictionary<IntPtr, State>();
        static long s_nextHandle;

        public IntPtr handle;

        internal static EventInstance Create(string path)
        {
            EventInstance instance = new EventInstance();
            instance.handle = new IntPtr(++s_nextHandle);
            table[instance.handle] = new State { path = path };
            return instance;
        }

        State state
        {
            get
            {
                State s;
                table.TryGetValue(handle, out s);
                return s;
            }
        }

        // Stand-in only: the event path this instance was created from (null once released).
        public string path
        {
            get
            {
                State s = state;
                return s == null ? null : s.path;
            }
        }

        public bool isValid()
        {
            return state != null;
        }

        /// <summary>
        /// The instance counts as playing at once, with no sound, and stays so until stop; FMOD
        /// passes through STARTING and ends an event on its own when its timeline finishes.
        /// </summary>
        public RESULT start()
        {
            State s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.playing = true;
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored: ALLOWFADEOUT stops at once here, where FMOD would report STOPPING
        /// while fadeouts play. A released instance leaves the table now.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            State s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.playing = false;
            if (s.released)
            {
                table.Remove(handle);
            }
            return RESULT.OK;
        }

        // As in FMOD, a released instance that is still playing lives on until it stops.
        public RESULT release()
        {
            State s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.released = true;
            if (!s.playing)
            {
                table.Remove(handle);
            }
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            State s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            State s = state;
            paused = s != null && s.paused;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            State s = this.state;
            // Only PLAYING or STOPPED is reported; FMOD can also report STARTING, SUSTAINING or
            // STOPPING. An invalid handle gives STOPPED along with the error.
            state = s != null && s.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        // Every parameter name is accepted: there are no event descriptions to check it against.
        public RESULT setParameterValue(string name, float value)
        {
            State s = state;
            if (s == null || name == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = new ParameterInstance();
            if (state == null || name == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            instance.handle = handle;
            instance.name = name;
            return RESULT.OK;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask)
        {
            State s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.callback = callback;
            s.callbackMask = callbackmask;
            return RESULT.OK;
        }

        public RESULT setUserData(IntPtr userdata)
        {
            State s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.userData = userdata;
            return RESULT.OK;
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            State s = state;
            userdata = s == null ? IntPtr.Zero : s.userData;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        // Calls the TIMELINE_MARKER callback, if one is registered, with a native marker record
        // that lives for the duration of the call. Returns whether a callback ran.
        internal bool FireTimelineMarker(string name, int position)
        {
            State s = state;
            if (s == null || s.callback == null || (s.callbackMask & EVENT_CALLBACK_TYPE.TIMELINE_MARKER) == 0)
            {
                return false;
            }
            IntPtr text = Marshal.StringToCoTaskMemUTF8(name ?? "");
            IntPtr record = Marshal.AllocHGlobal(Marshal.SizeOf<TIMELINE_MARKER_PROPERTIES>());
            try
            {
                TIMELINE_MARKER_PROPERTIES properties = new TIMELINE_MARKER_PROPERTIES();
                properties.name = new StringWrapper(text);
                properties.position = position;
                Marshal.StructureToPtr(properties, record, false);
                s.callback(EVENT_CALLBACK_TYPE.TIMELINE_MARKER, this, record);
            }
            finally
            {
                Marshal.FreeHGlobal(record);
                Marshal.FreeCoTaskMem(text);
            }
            return true;
        }

        public bool Equals(EventInstance other)
        {
            return handle == other.handle;
        }

        public override bool Equals(object obj)
        {
            return obj is EventInstance && Equals((EventInstance)obj);
        }

        public override int GetHashCode()
        {
            return handle.GetHashCode();
        }

        public static bool operator ==(EventInstance a, EventInstance b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(EventInstance a, EventInstance b)
        {
            return a.handle != b.handle;
        }
    }

    // A parameter of one event instance, by name. A default one is invalid: setValue fails.
    public struct ParameterInstance
    {
        public IntPtr handle;
        internal string name;

        public RESULT setValue(float value)
        {
            EventInstance instance = new EventInstance();
            instance.handle = handle;
            return instance.setParameterValue(name, value);
        }

        public RESULT getValue(out float value)
        {
            value = 0f;
            EventInstance.State s;
            if (name == null || !EventInstance.table.TryGetValue(handle, out s))
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }
    }
}
