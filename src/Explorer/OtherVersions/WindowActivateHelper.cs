/*
 * Brings a window to the front by making it topmost and activating it. It then clears Topmost at
 * Background priority, once pending work is done, so the window ends up in front but not always on
 * top.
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
            window.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() => { window.Topmost = false; }));
           
        }
    }
}
