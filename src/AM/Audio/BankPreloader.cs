/*
 * Loads and unloads FMOD banks by a day ID, through static calls that find a single component in
 * the scene and act on its serialized list of bank loaders. LoadBanks and UnloadBanks look up that
 * component lazily and do nothing when none exists.
 */
using FMODUnity;
using UnityEngine;

namespace AM.Audio
{
    /// <summary>
    /// Preloads a list of FMOD banks at runtime
    /// </summary>
    public class BankPreloader : MonoBehaviour
    {

        private static BankPreloader s_instance;

        private static BankPreloader instance
        {
            get
            {
                // The lookup repeats on every access while nothing is cached; if the search result
                // has no first element, the indexer throws, an error is logged and null is
                // returned.
                if (s_instance == null)
                {
                    try
                    {
                        s_instance = Utility.FindObjectsOfTypeAll<BankPreloader>()[0];

                    }
                    catch
                    {
                        Debug.LogError("No Audio Preloader found.");
                    }

                }
                return s_instance;
            }
        }

        [System.Serializable]
        public class BankPreloadItem
        {
            public string dayID;
            public StudioBankLoader bank;
        }

        public BankPreloadItem[] _preloadBanks = new BankPreloadItem[0];

        public static void LoadBanks(string dayID)
        {
            if (instance != null)
            {
                instance.DoLoadBanks(dayID);
            }
        }

        public static void UnloadBanks(string dayID)
        {
            if (instance != null)
            {
                instance.DoUnloadBanks(dayID);
            }
        }

        void DoLoadBanks(string dayID)
        {
            // Every entry whose dayID matches is loaded, so several banks can share one day; with
            // no match nothing happens.
            for (int i = 0; i < _preloadBanks.Length; i++)
            {
                if (_preloadBanks[i].dayID == dayID)
                {
                    _preloadBanks[i].bank.Load();
                }
            }
        }

        void DoUnloadBanks (string dayID)
        {
            for (int i = 0; i < _preloadBanks.Length; i++)
            {
                if (_preloadBanks[i].dayID == dayID)
                {
                    _preloadBanks[i].bank.Unload();
                }
            }
        }
    }
}
