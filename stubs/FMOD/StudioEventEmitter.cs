// Stand-in for FMOD for Unity's StudioEventEmitter, with this game's additions (shared parameters, pausable list, hooks).
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>
    /// Only the object start, destroy, enable and disable events exist in this stub, so an emitter
    /// here can never be played or stopped by a trigger, collision or mouse event, all of which
    /// FMOD for Unity's enum also offers.
    /// </summary>
    public enum EmitterGameEvent
    {
        None,
        ObjectStart,
        ObjectDestroy,
        ObjectEnable,
        ObjectDisable
    }

    public class EventRefAttribute : PropertyAttribute
    {
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef]
        public string Event = "";
        public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
        public EmitterGameEvent StopEvent = EmitterGameEvent.None;
        public bool AllowFadeout = true;

        // Game addition: a parameter value shared by every emitter, pushed by AM.FMODBridge.
        public class ParameterContainer
        {
            public string name;
            public float value;
            public List<StudioEventEmitter> emitters = new List<StudioEventEmitter>();

            public ParameterContainer(string name, float value)
            {
                this.name = name;
                this.value = value;
            }
        }

        // Game additions. A new instance takes every shared value and its emitter joins each container.
        public static List<ParameterContainer> sharedParameters = new List<ParameterContainer>();
        // Emitters GameManager pauses and resumes: those marked pausable, once they have made an instance.
        public static List<StudioEventEmitter> pausableEmitters = new List<StudioEventEmitter>();
        // Raised when Play creates an instance.
        public static Action<StudioEventEmitter> onInstanceCreated;
        // Raised by GameManager when the player ends; emitters marked stopOnPlayerEnd stop.
        public static Action<GameObject> onPlayerEnd;

        // Game additions, per emitter (inspector): gameplay emitters are pausable, the menu's are not.
        public bool pausable;
        public bool stopOnPlayerEnd;

        EventInstance instance;

        public EventInstance EventInstance
        {
            get { return instance; }
        }

        public static int GetSharedParamIndex(string name)
        {
            for (int i = 0; i < sharedParameters.Count; i++)
            {
                if (sharedParameters[i].name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        internal static void ResetShared()
        {
            sharedParameters.Clear();
            pausableEmitters.Clear();
            onInstanceCreated = null;
            onPlayerEnd = null;
        }

        void Start()
        {
            HandleGameEvent(EmitterGameEvent.ObjectStart);
        }

        void OnEnable()
        {
            // Removing the handler before adding it keeps at most one subscription per emitter,
            // even if OnEnable runs twice without OnDisable in between.
            onPlayerEnd -= PlayerEnded;
            onPlayerEnd += PlayerEnded;
            HandleGameEvent(EmitterGameEvent.ObjectEnable);
        }

        void OnDisable()
        {
            onPlayerEnd -= PlayerEnded;
            HandleGameEvent(EmitterGameEvent.ObjectDisable);
        }

        // As in FMOD, a destroyed emitter's instance is released; it lives on while it plays.
        void OnDestroy()
        {
            HandleGameEvent(EmitterGameEvent.ObjectDestroy);
            pausableEmitters.Remove(this);
            for (int i = 0; i < sharedParameters.Count; i++)
            {
                sharedParameters[i].emitters.Remove(this);
            }
            if (instance.isValid())
            {
                instance.release();
            }
        }

        void PlayerEnded(GameObject player)
        {
            if (stopOnPlayerEnd)
            {
                Stop();
            }
        }

        void HandleGameEvent(EmitterGameEvent gameEvent)
        {
            if (PlayEvent == gameEvent)
            {
                Play();
            }
            if (StopEvent == gameEvent)
            {
                Stop();
            }
        }

        public void Play()
        {
            if (string.IsNullOrEmpty(Event))
            {
                return;
            }
            if (!instance.isValid())
            {
                // FMOD for Unity's Play also attaches a 3D event's instance to the emitter's game
                // object so that it follows it; this stub gives the new instance no position at
                // all.
                instance = RuntimeManager.CreateInstance(Event);
                for (int i = 0; i < sharedParameters.Count; i++)
                {
                    instance.setParameterValue(sharedParameters[i].name, sharedParameters[i].value);
                    if (!sharedParameters[i].emitters.Contains(this))
                    {
                        sharedParameters[i].emitters.Add(this);
                    }
                }
                if (pausable && !pausableEmitters.Contains(this))
                {
                    pausableEmitters.Add(this);
                }
                if (onInstanceCreated != null)
                {
                    onInstanceCreated(this);
                }
            }
            instance.start();
        }

        public void Stop()
        {
            if (instance.isValid())
            {
                instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
                instance.release();
                instance = new EventInstance();
            }
        }

        public bool IsPlaying()
        {
            PLAYBACK_STATE state;
            return instance.getPlaybackState(out state) == FMOD.RESULT.OK && state != PLAYBACK_STATE.STOPPED;
        }

        public void SetParameter(string name, float value)
        {
            if (instance.isValid())
            {
                instance.setParameterValue(name, value);
            }
        }
    }
}
