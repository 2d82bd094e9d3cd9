// Stand-in for Unity's UnityEngine.Screen, Resolution and SleepTimeout: a fixed portrait phone screen.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values, unlike Unity, which reports the real display.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;

        public static float dpi => 420f;

        public static Resolution currentResolution => new Resolution { width = 1080, height = 1920 };

        public static bool fullScreen { get; set; } = true;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
