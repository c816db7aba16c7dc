// Stand-in for FMOD for Unity's RuntimeManager: instances, VCAs and banks kept as plain state, no sound.
using System.Collections.Generic;
using FMOD.Studio;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        // Stand-in only: loaded banks by name, with their load count (a bank unloads at 0).
        public static readonly Dictionary<string, int> loadedBanks = new Dictionary<string, int>();

        // Stand-in only: the live event instances (created and not yet released and stopped).
        public static List<EventInstance> instances
        {
            get
            {
                List<EventInstance> list = new List<EventInstance>();
                foreach (System.IntPtr handle in EventInstance.table.Keys)
                {
                    EventInstance instance = new EventInstance();
                    instance.handle = handle;
                    list.Add(instance);
                }
                return list;
            }
        }

        public static EventInstance CreateInstance(string path)
        {
            return EventInstance.Create(path);
        }

        public static VCA GetVCA(string path)
        {
            VCA vca = new VCA();
            vca.path = path;
            return vca;
        }

        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            int count;
            loadedBanks.TryGetValue(bankName, out count);
            loadedBanks[bankName] = count + 1;
        }

        public static void UnloadBank(string bankName)
        {
            int count;
            if (!loadedBanks.TryGetValue(bankName, out count))
            {
                return;
            }
            if (count <= 1)
            {
                loadedBanks.Remove(bankName);
            }
            else
            {
                loadedBanks[bankName] = count - 1;
            }
        }

        public static bool HasBankLoaded(string loadedBank)
        {
            return loadedBanks.ContainsKey(loadedBank);
        }

        // Stand-in only: playback has passed a timeline marker on this instance. Calls its
        // TIMELINE_MARKER callback, if registered; returns whether one ran.
        public static bool FireTimelineMarker(EventInstance instance, string name, int position = 0)
        {
            return instance.FireTimelineMarker(name, position);
        }

        // Stand-in only: forget every instance, bank, VCA volume and the emitters' shared lists.
        // Registered with UnityEngine.Engine.onReset.
        public static void Reset()
        {
            EventInstance.table.Clear();
            VCA.volumes.Clear();
            loadedBanks.Clear();
            StudioEventEmitter.ResetShared();
        }

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.Engine.onReset += Reset;
        }
#pragma warning restore CA2255
    }
}
