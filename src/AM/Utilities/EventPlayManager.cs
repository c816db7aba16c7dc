/*
 * Reference-counts play and stop requests for one emitter so that overlapping requesters share a
 * single playing instance. RequestPlay starts the emitter only from the stopped state, RequestStop
 * schedules a delayed stop once the count falls to zero, and Update carries out that stop.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

namespace AM.Utilities
{
    /// <summary>
    /// Stops multiple instances of the same sound playing by counting requests to play and stop
    /// </summary>
    public class EventPlayManager : MonoBehaviour
    {
        public static List<EventPlayManager> all = new List<EventPlayManager>();

        [SerializeField]
        public StudioEventEmitter _eventPlayer;

        [SerializeField]
        public float _stopDelay;


        enum CurrentMode
        {
            Play,
            WaitingForStop,
            Stop
        }

        private CurrentMode m_currentMode = CurrentMode.Stop;
        private float m_stopTime;
        private int m_lastPlayFrame;

        private int m_triggerCount;


        void Awake()
        {
            all.Add(this);
        }

        void OnDestroy()
        {
            all.Remove(this);
        }

        public void ResetManager ()
        {
            m_triggerCount = 0;
        }

        void Update()
        {
            if (m_currentMode == CurrentMode.WaitingForStop)
            {
                if (Time.time >= m_stopTime)
                {
                    _eventPlayer.Stop();
                    m_currentMode = CurrentMode.Stop;
                }
            }
        }

        public void RequestPlay ()
        {
            m_triggerCount++;
            m_lastPlayFrame = Time.frameCount;

            // If a stop is pending, the emitter is still playing, so switching back to Play
            // cancels the stop without restarting it.
            if (m_currentMode != CurrentMode.Play && m_currentMode == CurrentMode.Stop)
            {
                _eventPlayer.Play();
            }

            m_currentMode = CurrentMode.Play;

        }

        public void RequestStop ()
        {
            m_triggerCount--;

            // Example: two plays then two stops take the count 1, 2, 1, 0, and only the second
            // stop schedules one; with _stopDelay 0.5 and Time.time 10 the emitter stops at 10.5.
            // A stop in the same frame as the last play schedules nothing.
            if (m_triggerCount == 0 && m_currentMode == CurrentMode.Play && m_lastPlayFrame != Time.frameCount)
            {
                m_currentMode = CurrentMode.WaitingForStop;
                m_stopTime = Time.time + _stopDelay;
            }
        }
    }
}
