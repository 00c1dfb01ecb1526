// Stand-in for UnityEngine.Screen (Unity engine): a 1920x1080 desktop; the values set are kept.
namespace UnityEngine
{
    public static class Screen
    {
        private static readonly Resolution Desktop = new Resolution { width = 1920, height = 1080 };
        private static int _width = 1920;
        private static int _height = 1080;

        public static int width => _width;
        public static int height => _height;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // As Unity: in a window this is the desktop's resolution.
        public static Resolution currentResolution => fullScreen ? new Resolution { width = _width, height = _height } : Desktop;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
            fullScreen = fullscreen;
        }
    }
}
