/*
 * Brings a window to the front by making it topmost for a moment.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;


namespace Explorer
{
    public static class WindowActivateHelper
    {
        public static void ActivateWindow(Window window)
        {
            window.Topmost = true;
            window.Activate();
            // Topmost is cleared at Background priority, after any pending higher-priority work,
            // so the window does not stay above others.
            window.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        new ThreadStart(delegate { window.Topmost = false; }));
        }
    }
}
