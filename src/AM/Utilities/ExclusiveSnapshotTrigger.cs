/*
 * Keeps a single trigger emitter current across all instances through a static field. Entering a
 * trigger stops the current emitter, plays this trigger's own emitter and records it as current.
 * Re-entering while its own emitter is current does nothing.
 */
using UnityEngine;
using FMODUnity;


namespace AM.Utilities
{
    public class ExclusiveSnapshotTrigger : MonoBehaviour
    {
        public StudioEventEmitter _eventEmitter;
        public static StudioEventEmitter currentEventEmitter { get; set; }


        void OnTriggerEnter(Collider other)
        {
            if (currentEventEmitter != _eventEmitter)
            {
                if (currentEventEmitter != null)
                {
                    currentEventEmitter.Stop();
                }

                if (_eventEmitter != null)
                {
                    _eventEmitter.Play();
                }

                currentEventEmitter = _eventEmitter;
            }
        }
    }
}
