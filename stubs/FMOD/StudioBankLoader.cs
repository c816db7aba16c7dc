// Stand-in for FMOD for Unity's StudioBankLoader: loads and unloads its banks through RuntimeManager.
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    public class StudioBankLoader : MonoBehaviour
    {
        public List<string> Banks = new List<string>();

        public void Load()
        {
            for (int i = 0; i < Banks.Count; i++)
            {
                RuntimeManager.LoadBank(Banks[i]);
            }
        }

        public void Unload()
        {
            for (int i = 0; i < Banks.Count; i++)
            {
                RuntimeManager.UnloadBank(Banks[i]);
            }
        }
    }
}
