// Stand-in for UnityEngine.Time: simulated clocks moved by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // Moves by the simulated step, not by wall-clock time as in Unity.
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
