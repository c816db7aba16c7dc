// Stand-in for FMOD for Unity's StudioListener: a component the game only finds and enables.
using UnityEngine;

namespace FMODUnity
{
    public class StudioListener : MonoBehaviour
    {
    }
}
