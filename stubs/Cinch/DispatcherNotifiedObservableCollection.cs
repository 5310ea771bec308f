// Replacement for Cinch.DispatcherNotifiedObservableCollection of the MVVM library Cinch: holds only the members called.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace Cinch
{
    /// <summary>
    /// An ObservableCollection whose change events are raised on the dispatcher thread it was
    /// created on, so items can be added from worker threads while the UI is bound to it.
    /// </summary>
    public class DispatcherNotifiedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            OnDispatcher(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            OnDispatcher(() => base.OnPropertyChanged(e));
        }

        /// <summary>Runs raise on the dispatcher thread and waits for it (Mono's Dispatcher.Invoke never returns, so BeginInvoke and a wait).</summary>
        private void OnDispatcher(Action raise)
        {
            if (_dispatcher.CheckAccess())
            {
                raise();
                return;
            }
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { try { raise(); } finally { done.Set(); } }));
                done.WaitOne();
            }
        }
    }
}
