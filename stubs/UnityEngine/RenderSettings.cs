// Stand-in for UnityEngine's RenderSettings (fog, ambient light, skybox): plain static state, back to defaults on Engine.Reset.
namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    /// <summary>
    /// Unlike Unity's RenderSettings, it has no fog on/off switch, fogDensity or ambientIntensity.
    /// </summary>
    public static class RenderSettings
    {
        static RenderSettings()
        {
            Engine.onReset.Add(Reset);
            Reset();
        }

        public static Material skybox { get; set; }
        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }
        public static UnityEngine.Rendering.AmbientMode ambientMode { get; set; }

        private static void Reset()
        {
            skybox = null;
            fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1,
        Flat = 3,
        Custom = 4
    }
}
