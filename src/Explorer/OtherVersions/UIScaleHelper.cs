/*
 * Keeps the UI scale in application settings, which the dialog factory reads through a hooked
 * delegate. Zoom turns a raw delta into a small step and clamps the result to 0.75–2.0. ZoomIn and
 * ZoomOut step by 0.10, and ResetZoom sets the scale to 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO.Tools;

using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Dialogs;
using NorvaVia.Dialogs;
using NorvaVia.UserControls;

namespace Explorer
{
    public static class UIScaleHelper
    {
        public static void HookDialogFactoryLibrary()
        {
            // The lambda reads the setting on every call, so later scale changes reach new dialogs
            // without hooking again.
            COFEUCDialogFactory.GetUIScaleFunc = () => NorvaVia.Properties.Settings.Default.UIScale;
        }
        public  static  bool CanZoomIn() { return NorvaVia.Properties.Settings.Default.UIScale < MaxValue; }
        public static bool CanZoomOut() { return NorvaVia.Properties.Settings.Default.UIScale > MinValue; }
        public static double MaxValue = 2.00f;
        public static double MinValue = 0.75f;
        public static void Zoom(double delta)
        {
            // The delta is divided by 1000: a delta of 120 adds 0.12, so 1.00 becomes 1.12, while
            // 1.95 plus 0.12 is clamped down to 2.00.
            double result = NorvaVia.Properties.Settings.Default.UIScale+(delta / 10f) / 100f;
            if (result > MaxValue) result = MaxValue;
            if (result < MinValue) result = MinValue;
            NorvaVia.Properties.Settings.Default.UIScale = result;
        }
        public static void ZoomIn() { NorvaVia.Properties.Settings.Default.UIScale += 0.10; }
        public static void ZoomOut() { NorvaVia.Properties.Settings.Default.UIScale -= 0.10; }
        public static void ResetZoom() { NorvaVia.Properties.Settings.Default.UIScale = 1f; }
    }
}
