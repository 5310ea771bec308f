/*
 * Keeps the UIScale user setting between 0.75 and 2.0, changes it in fixed steps, and lets dialogs
 * read it through COFEUCDialogFactory.
 */
using System.Windows;
using NorvaVia.IO.COFE.Dialogs;
using NorvaVia.UserControls;


namespace Explorer
{
    public static class UIScaleHelper
    {
        public static double
            MaxValue = 2.0,
            MinValue = 0.75;


        public static void HookDialogFactoryLibrary()
        {
            // The setting is read on each call, so dialogs get the current scale.
            COFEUCDialogFactory.GetUIScaleFunc = () =>
                {
                    return NorvaVia.Properties.Settings.Default.UIScale;
                };
        }

        public static bool CanZoomIn() { return NorvaVia.Properties.Settings.Default.UIScale < MaxValue; }
        public static bool CanZoomOut() { return NorvaVia.Properties.Settings.Default.UIScale > MinValue; }

        public static void Zoom(double delta)
        {
            // Delta is in thousandths, so ZoomIn's 100 adds 0.1. From 1.95 this gives 2.05, which
            // is clamped to 2.0. From 0.8, ZoomOut gives 0.7, which is clamped to 0.75.
            double zoom = NorvaVia.Properties.Settings.Default.UIScale + delta / 1000.0;

            if (zoom > MaxValue) zoom = MaxValue;
            if (zoom < MinValue) zoom = MinValue;
            NorvaVia.Properties.Settings.Default.UIScale = zoom;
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
            NorvaVia.Properties.Settings.Default.UIScale = 1.0;
        }

    }
}
