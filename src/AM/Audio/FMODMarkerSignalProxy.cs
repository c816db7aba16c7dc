/*
 * Attaches an FMOD timeline callback to the event instances of chosen emitters and reacts to the
 * markers they reach. Start records the component as the static instance and subscribes to emitter
 * instance creation. When a listed emitter creates its instance, SetCallback pins a fresh
 * TimelineInfo, stores its handle as the instance's user data and registers the static callback.
 * The callback runs from FMOD, maps the instance back to its composition through the static
 * instance, and frees the pinned handle when FMOD reports the instance destroyed.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace AM.Audio
{
    /// <summary>
    /// Class for capturing FMOD timeline marker events
    /// </summary> 
    internal class FMODMarkerSignalProxy : MonoBehaviour
    {

        private static FMODMarkerSignalProxy s_instance;

        private TimelineInfo m_timelineInfo;

        [System.Serializable]
        public class DynamicComposition
        {
            public string name;
            public StudioEventEmitter eventEmitter;

            /// <summary>
            /// The delegate is created once and held here, so the object handed to FMOD stays
            /// referenced for as long as the composition lives.
            /// </summary>
            private EVENT_CALLBACK m_beatCallback;

            public EVENT_CALLBACK beatCallback
            {
                get
                {
                    if (m_beatCallback == null)
                    {
                        m_beatCallback = new EVENT_CALLBACK(BeatEventCallback);
                    }
                    return m_beatCallback;
                }

                set
                {
                    if (m_beatCallback == null)
                    {
                        m_beatCallback = new EVENT_CALLBACK(BeatEventCallback);
                    }
                    m_beatCallback = value;
                }
            }
        }
        [SerializeField]
        public bool _showDebug;
        
        // FMOD
        [Space]
        [SerializeField]
        public List<DynamicComposition> _dynamicCompositions = new List<DynamicComposition>();


        void Start()
        {
            // The static instance must be set before any marker arrives, because the callback and
            // GetDynamicComposition both read it.
            s_instance = this;
            StudioEventEmitter.onInstanceCreated += EventInstanceCreationListener;
        }

        private void EventInstanceCreationListener (StudioEventEmitter eventEmitter)
        {
            // Only the first composition using this emitter gets the callback; emitters not in the
            // list are ignored.
            for (int i = 0; i < _dynamicCompositions.Count; i++)
            {
                if (_dynamicCompositions[i].eventEmitter == eventEmitter)
                {
                    SetCallback(_dynamicCompositions[i]);
                    return;
                }
            }
        }

        private void SetCallback (DynamicComposition dynamicComposition)
        {
            // Each new instance gets its own pinned object, whose handle is released only by the
            // DESTROYED branch of the callback.
            GCHandle timelineHandle = GCHandle.Alloc(new TimelineInfo(), GCHandleType.Pinned);
            dynamicComposition.eventEmitter.EventInstance.setUserData(GCHandle.ToIntPtr(timelineHandle));
            dynamicComposition.eventEmitter.EventInstance.setCallback(
            dynamicComposition.beatCallback,
            EVENT_CALLBACK_TYPE.TIMELINE_MARKER | EVENT_CALLBACK_TYPE.TIMELINE_BEAT | EVENT_CALLBACK_TYPE.DESTROYED);
        }


        [StructLayout(LayoutKind.Sequential)]
        private class TimelineInfo
        {
            public int currentMusicBar = 0;
            public StringWrapper lastMarker = new StringWrapper();
        };

        /// <summary>
        /// The attribute marks this static method as a native callback for AOT builds; FMOD passes
        /// the callback type, the instance and a type-specific parameter pointer.
        /// </summary>
        [MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
        static FMOD.RESULT BeatEventCallback(EVENT_CALLBACK_TYPE type, EventInstance instance, IntPtr parameterPtr)
        {
            IntPtr timelineInfoPtr;
            FMOD.RESULT result = instance.getUserData(out timelineInfoPtr);

            // User data that cannot be read or is zero means no TimelineInfo was attached, so the
            // call is ignored; beat callbacks have no branch here and also just return OK.
            if (result == FMOD.RESULT.OK && timelineInfoPtr != IntPtr.Zero)
            {
                GCHandle timelineHandle = GCHandle.FromIntPtr(timelineInfoPtr);

                if (type == EVENT_CALLBACK_TYPE.TIMELINE_MARKER)
                {
                    // A marker from an instance that no composition owns is acknowledged and
                    // otherwise ignored.
                    DynamicComposition dynamicComposition = GetDynamicComposition(instance);

                    if (dynamicComposition == null)
                    {
                        return FMOD.RESULT.OK;
                    }

                    var parameter = (TIMELINE_MARKER_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(TIMELINE_MARKER_PROPERTIES));
                    if (s_instance._showDebug)
                    {
                        Debug.Log("Marker/" + dynamicComposition.name);
                    }

                    Debug.LogError("Redundant Bolt signal being called");
                }
                else if (type == EVENT_CALLBACK_TYPE.DESTROYED)
                {
                    // The instance is gone, so its pinned TimelineInfo is released.
                    timelineHandle.Free();
                }
            }
            return FMOD.RESULT.OK;
        }

        public static DynamicComposition GetDynamicComposition (FMOD.Studio.EventInstance instance)
        {
            // Matching compares native handles, so it finds the composition whose emitter
            // currently holds this instance; every listed composition needs an assigned emitter,
            // and null comes back when none matches.
            for (int i = 0; i < s_instance._dynamicCompositions.Count; i++)
            {
                if (s_instance._dynamicCompositions[i].eventEmitter.EventInstance.handle == instance.handle)
                {
                    return s_instance._dynamicCompositions[i];
                }
            }
            return null;
        }
    }
}
