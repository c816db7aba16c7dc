// Stand-in for UnityEngine's ParticleSystem: playing state only, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [System.NonSerialized] private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
