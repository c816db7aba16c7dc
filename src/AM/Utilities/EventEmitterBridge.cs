/*
 * Plays a StudioEventEmitter found by its GameObject name from anywhere, through a static registry
 * filled in Awake and emptied on destroy. Lookup compares the hash of the requested name with the
 * hash stored in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

namespace AM.Utilities
{
    /// <summary>
    /// A lazy replacement for BoltFlowBridge that makes me feel bad.
    /// </summary>
    [RequireComponent(typeof(StudioEventEmitter))]
    public class EventEmitterBridge : MonoBehaviour
    {
        private static List<EventEmitterBridge> s_all = new List<EventEmitterBridge>();

        public int eventID { get; set; }

        [SerializeField]
        public StudioEventEmitter _eventEmitter;

        void Awake()
        {
            if (!s_all.Contains(this))
            {
                s_all.Add(this);
            }

            eventID = gameObject.name.GetHashCode();

            // The required component means this lookup finds the emitter on the same GameObject,
            // replacing any value set in the inspector.
            _eventEmitter = GetComponent<StudioEventEmitter>();
        }

        void OnDestroy()
        {
            s_all.Remove(this);
        }

        public static void FindAndPlay (string target)
        {
            DoFindAndPlay(target, Vector3.zero, false);
        }
        public static void FindAndPlay(string target, Vector3 position)
        {
            DoFindAndPlay(target, position, true);
        }

        private static void DoFindAndPlay(string target, Vector3 position, bool moveItem)
        {
            int targetHash = target.GetHashCode();

            for (int i = 0; i < s_all.Count; i++)
            {
                if (s_all[i].eventID == targetHash)
                {
                    // The position overload moves the emitter's GameObject before playing; only
                    // the first registered match plays, and an error is logged when none matches.
                    if (moveItem)
                    {
                        s_all[i].transform.position = position;
                    }
                    s_all[i]._eventEmitter.Play();
                    return;
                }
            }

            Debug.LogError("Could not find EventEmitterBridge with name of " + target);
        }
    }
}
