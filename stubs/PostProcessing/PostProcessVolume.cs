// Stand-in for Unity's Post Processing Stack v2 volume (UnityEngine.Rendering.PostProcessing.PostProcessVolume): plain weight, nothing is rendered.
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float weight = 1f;
    }
}
