// Stand-in for UnityEngine's AudioListener and AudioSource: plain state, no sound.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static AudioListener()
        {
            Engine.onReset.Add(() =>
            {
                pause = false;
                volume = 1f;
            });
        }

        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] private bool m_Playing;

        // Playing from Play until Stop (there are no clips to run out).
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
