/*
 * Switches groups of event emitters on and off by name, addressed through a container's GameObject
 * name. Each container registers itself in a static list on Awake and leaves it on destroy.
 * ActivateBatch scans that list for a container whose stored ID matches, then applies the named
 * batch.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace AM.Utilities
{
    /// <summary>
    /// Batches event emitters so we can process them as a group, basically allows us to switch events without needing to reload the banks 
    /// </summary>
    public class EventEmitterBatchContainer : MonoBehaviour
    {
        [System.Serializable]
        public class EmitterBatch
        {
            public string name;
            public List<StudioEventEmitter> enable = new List<StudioEventEmitter>();

            public List<StudioEventEmitter> disable = new List<StudioEventEmitter>();

            public void Activate()
            {
                for (int i = 0; i < enable.Count; i++)
                {
                    enable[i].enabled = true;
                }

                // Disabling runs after enabling, so an emitter listed in both lists ends up
                // disabled.
                for (int i = 0; i < disable.Count; i++)
                {
                    disable[i].enabled = false;
                }
            }
        }


        public List<EmitterBatch> batches = new List<EmitterBatch>();


        public int eventID { get; set; }

        private static List<EventEmitterBatchContainer> s_all = new List<EventEmitterBatchContainer>();


        private void Awake()
        {
            if (!s_all.Contains(this))
            {
                s_all.Add(this);
            }

            // The name is hashed once here, so renaming the GameObject later does not change how
            // ActivateBatch finds it.
            eventID = gameObject.name.GetHashCode();
        }

        private void OnDestroy()
        {
            s_all.Remove(this);
        }

        public static void ActivateBatch (string containerName, string batchName)
        {
            int containerHash = containerName.GetHashCode();

            for (int i = 0; i < s_all.Count; i++)
            {
                // If a matching container has no batch of that name, the scan goes on to later
                // containers with the same ID; only the first batch found is activated.
                if (s_all[i].eventID == containerHash)
                {
                    for (int j = 0; j < s_all[i].batches.Count; j++)
                    {
                        if (s_all[i].batches[j].name == batchName)
                        {
                            s_all[i].batches[j].Activate();
                            return;
                        }
                    }
                }
            }

            Debug.LogError("Could not find emitter batch with name of " + containerName  + "and batchName of " + batchName);
        }
    }



}
