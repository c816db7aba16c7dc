/*
 * Instance methods that forward sting play and stop requests to the static Stings helper.
 */
using UnityEngine;
using AM.Audio;
using FMODUnity;


public class StingBridge : MonoBehaviour
{
    public void Play(Sting sting)
    {
        Stings.Play(sting);
    }


    public void Stop(Sting sting)
    {
        Stings.Stop(sting);
    }
}
