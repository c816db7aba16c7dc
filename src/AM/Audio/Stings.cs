/*
 * Static shortcuts that forward sting play and stop requests to the shared StingManager instance.
 */
using UnityEngine;
using FMODUnity;

namespace AM.Audio
{
    public class Stings : MonoBehaviour
    {
        public static void Play(Sting sting)
        {
            StingManager.instance.PlaySting(sting);
        }


        public static void Stop(Sting sting)
        {
            StingManager.instance.StopSting(sting);
        }
    }
}
