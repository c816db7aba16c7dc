// Stand-in for UnityEngine's Screen, Resolution, Cursor and CursorLockMode: plain state for a 1920x1080 display, back to defaults on Engine.Reset.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        // Ascending, the display's native size last.
        private static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1280, height = 800, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1680, height = 1050, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        private static int s_Width;
        private static int s_Height;
        private static bool s_FullScreen;

        static Screen()
        {
            Engine.onReset.Add(Reset);
            Reset();
        }

        private static void Reset()
        {
            s_Width = 1920;
            s_Height = 1080;
            s_FullScreen = true;
        }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
            set { s_FullScreen = value; }
        }

        public static Resolution[] resolutions
        {
            get { return (Resolution[])s_Resolutions.Clone(); }
        }

        public static Resolution currentResolution
        {
            get { return s_Resolutions[s_Resolutions.Length - 1]; }
        }

        /// <summary>
        /// Takes effect at once; Unity applies a resolution switch only after the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            s_FullScreen = fullscreen;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        static Cursor()
        {
            Engine.onReset.Add(() =>
            {
                lockState = CursorLockMode.None;
                visible = true;
            });
        }

        /// <summary>
        /// Locked leaves visible as set here; in Unity a locked cursor is hidden whatever visible
        /// says.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
