/*
 * Keeps the user interface scale stored in settings between 0.75 and 2, changing it by wheel delta
 * or by fixed steps.
 */
using MediaPlayer.Properties;


namespace MediaPlayer
{
    public static class UIScaleHelper
    {
        public static double MaxValue = 2;
        public static double MinValue = 0.75;
        public static bool CanZoomIn()
        {
            return Settings.Default.UIScale < MaxValue;
        }
        public static bool CanZoomOut()
        {
            return Settings.Default.UIScale > MinValue;
        }
        public static void Zoom(double delta)
        {
            // Delta is divided by 1000: ZoomIn's 100 adds 0.1, so 1.95 becomes 2.05 and is clamped
            // to MaxValue 2.
            double newUIScale = Settings.Default.UIScale + delta / 1000f;
            if (newUIScale > MaxValue)
                newUIScale = MaxValue;
            if (newUIScale < MinValue)
                newUIScale = MinValue;

            Settings.Default.UIScale = newUIScale;
        }

        public static void ZoomIn()
        {
            Zoom(100);
        }

        public static void ZoomOut()
        {
            Zoom(-100);
        }

        public static void ResetZoom()
        {
            Settings.Default.UIScale = 1.0;
        }
    }
}
