// Replacement for RGSamples.GlassEffect (a WPF glass sample library): holds only the members called.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace RGSamples
{
    public static class GlassEffect
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int Left, Right, Top, Bottom;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        /// <summary>
        /// Extends the window frame over the whole client area (glass) or back to the frame;
        /// before the window has a handle it waits for SourceInitialized. Nothing without DWM.
        /// </summary>
        public static void SetIsEnabled(Window window, bool value)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            if (new WindowInteropHelper(window).Handle == IntPtr.Zero)
                window.SourceInitialized += (sender, e) => extendFrame(window, value);
            else
                extendFrame(window, value);
        }

        private static void extendFrame(Window window, bool value)
        {
            try
            {
                bool enabled;
                if (DwmIsCompositionEnabled(out enabled) != 0 || !enabled)
                    return;
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
                int size = value ? -1 : 0;
                MARGINS margins = new MARGINS { Left = size, Right = size, Top = size, Bottom = size };
                if (value)
                {
                    window.Background = Brushes.Transparent;
                    source.CompositionTarget.BackgroundColor = Colors.Transparent;
                }
                DwmExtendFrameIntoClientArea(source.Handle, ref margins);
            }
            catch (DllNotFoundException)
            {
                // Windows before Vista has no DWM.
            }
        }
    }
}
