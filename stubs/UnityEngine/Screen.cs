// Stand-in for Unity's Screen: the size in pixels (the host or tests set it) and the rotation settings.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        public static bool autorotateToLandscapeLeft { get; set; }

        public static bool autorotateToLandscapeRight { get; set; }

        public static bool autorotateToPortrait { get; set; }

        public static bool autorotateToPortraitUpsideDown { get; set; }
    }
}
