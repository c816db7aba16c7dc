/*
 * Plays and stops named audio stings, each of which pairs a Sting value with a set of FMOD Studio
 * event emitters. Every request goes through one shared manager, which finds the first matching
 * entry and starts or stops every emitter in it. The manager registers itself as the shared
 * instance in Awake, and before that the instance getter searches the loaded objects.
 * ShudderGeneric also drives the camera proxy's shudder emitter, on top of any entry set up for
 * it. A lookup that finds nothing logs an error and does nothing else.
 */
using UnityEngine;
using AM.Audio;
using AM.DaySystem;
using FMODUnity;
using System;

namespace AM.Audio
{
    public class StingManager : MonoBehaviour
    {
        static StingManager s_instance { get; set; }
        public static StingManager instance
        {
            get
            {
                // Covers calls made before any manager's Awake by taking the first manager found.
                // If the lookup throws, as indexing an empty result does, the error is logged and
                // null is returned.
                if (s_instance == null)
                {
                    try
                    {
                        s_instance = Utility.FindObjectsOfTypeAll<StingManager>()[0];
                    }
                    catch
                    {
                        Debug.LogError("No Sting Manager found in any loaded scenes.");
                    }
                }

                return s_instance;
            }
            set
            {
                s_instance = value;
            }
        }


        /// <summary>
        /// One inspector entry: a sting value and the emitters it starts and stops together.
        /// </summary>
        [Serializable]
        public class AudioSting
        {
            [AlphabeticalEnum]
            public Sting sting;
            public StudioEventEmitter[] eventEmitters;


            public void Play()
            {
                // If the emitter array is unassigned or empty, the problem is only logged and
                // nothing plays.
                if (NullCheck())
                    NoEmittersError();
                else
                    PlayEmitters();
            }


            public void Stop()
            {
                if (NullCheck())
                    NoEmittersError();
                else
                    StopEmitters();
            }


            void PlayEmitters()
            {
                // Null slots are skipped, and an exception from one emitter is swallowed so the
                // rest of the array still plays.
                for (int i = 0; i < eventEmitters.Length; i++)
                {
                    if (eventEmitters[i] != null)
                    {
                        try
                        {
                            eventEmitters[i].Play();
                        }
                        catch { }
                    }
                }
            }


            void StopEmitters()
            {
                // Follows the same rules as PlayEmitters: null slots are skipped and per-emitter
                // exceptions are ignored.
                for (int i = 0; i < eventEmitters.Length; i++)
                {
                    if (eventEmitters[i] != null)
                    {
                        try
                        {
                            eventEmitters[i].Stop();
                        }
                        catch { }
                    }
                }
            }


            bool NullCheck()
            {
                return eventEmitters == null || eventEmitters.Length == 0;
            }


            void NoEmittersError()
            {
                Debug.LogError("No event emitters attached to AudioSting " + sting);
            }
        }


        public AudioSting[] _audioStings;


        void Awake()
        {
            // The last manager to wake becomes the shared instance and replaces any earlier one.
            instance = this;
        }


        public void PlaySting(Sting sting)
        {
            // Goes through the shared instance rather than this object, so a call made on a second
            // manager uses the registered manager's entries.
            instance.DoPlaySting(sting);
        }


        /// <summary>
        /// For ShudderGeneric, the camera shudder emitter is played first. The list lookup still
        /// runs afterwards, so a list entry for that sting also plays.
        /// </summary>
        void DoPlaySting(Sting sting)
        {
            //Special Cases
            if (sting == AM.Audio.Sting.ShudderGeneric && PlayerProxy.cameraProxy._shudderEmitter != null)
                PlayerProxy.cameraProxy._shudderEmitter.Play();

            //Standard process
            AudioSting audioSting = GetSting(sting);
            if (audioSting != null) audioSting.Play();
        }


        public void StopSting(Sting sting)
        {
            instance.DoStopSting(sting);
        }


        /// <summary>
        /// Mirrors DoPlaySting, stopping the camera shudder emitter as well as any list entry.
        /// </summary>
        void DoStopSting(Sting sting)
        {
            //Special Cases
            if (sting == AM.Audio.Sting.ShudderGeneric && PlayerProxy.cameraProxy._shudderEmitter != null)
                PlayerProxy.cameraProxy._shudderEmitter.Stop();

            //Standard process
            AudioSting audioSting = GetSting(sting);
            if (audioSting != null) audioSting.Stop();
        }


        AudioSting GetSting(Sting sting)
        {
            AudioSting audioSting = null;

            if (_audioStings == null)
            {
                Debug.LogError("No Audio Stings are assigned to the active Sting Manager component.");
            }
            else
            {
                // Scans the list in order and takes the first entry whose sting matches, so later
                // duplicates are never reached.
                for (int i = 0; i < _audioStings.Length; i++)
                {
                    if (_audioStings[i].sting == sting)
                    {
                        audioSting = _audioStings[i];
                        break;
                    }
                }

                // A missing sting is logged only when DayManager.showDebug is on. Otherwise the
                // method returns null without any message.
                if (audioSting == null && DayManager.showDebug)
                    Debug.LogError("Audio Sting " + sting + " not found.");
            }

            return audioSting;
        }
    }
}
