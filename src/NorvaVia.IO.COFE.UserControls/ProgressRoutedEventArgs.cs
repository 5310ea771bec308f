using System;
using System.IO.Tools;
using System.Windows;

namespace NorvaVia.IO.COFE.UserControls
{
    public delegate void ProgressRoutedEventHandler(object sender, ProgressRoutedEventArgs e);

    /// <summary>
    /// One progress report of an operation (ID). It is a plain EventArgs, so the view models that
    /// group the reports load without WPF (under Mono too); WPF routes a report as ProgressEvent,
    /// carried by a RoutedProgressEventArgs, and each handler receives the report itself.
    /// </summary>
    public class ProgressRoutedEventArgs : EventArgs
    {
        public static RoutedEvent ProgressEvent { get { return RoutedProgressEventArgs.ProgressEvent; } }

        public ProgressRoutedEventArgs(uint id, string text, WorkType work, WorkStatusType workStatus, WorkResultType workResult)
        {
            ID = id;
            Text = text;
            Work = work;
            WorkStatus = workStatus;
            WorkResult = workResult;
        }

        public uint ID { get; private set; }
        public string Text { get; private set; }
        public WorkType Work { get; private set; }
        public WorkStatusType WorkStatus { get; private set; }
        public WorkResultType WorkResult { get; private set; }

        /// <summary>
        /// Runs command (a command of the window); each work it spawns reports to handler, from the
        /// work's thread, its start (its title), progress, messages and end (with its result).
        /// </summary>
        public static void ReportWorks(Action command, ProgressRoutedEventHandler handler)
        {
            WorkSpawnerExA.WatchSpawn(command, work =>
            {
                Action<string> report = text => handler(work, new ProgressRoutedEventArgs((uint)work.ID, text, work.WorkType, work.WorkStatus, work.WorkResult));
                work.WorkStart += (o, e) => report(work.Title);
                work.WorkProgress += (o, e) => report(e.Completed + "/" + e.Total + " " + e.File);
                work.WorkMessage += (o, e) => report(e.Message);
                work.WorkFinished += (o, e) => report(e.Result + " " + e.Message);
            });
        }
    }

    /// <summary>
    /// A progress report raised on an element (UIElement.RaiseEvent); it bubbles to the handlers
    /// of ProgressRoutedEventArgs.ProgressEvent.
    /// </summary>
    public class RoutedProgressEventArgs : RoutedEventArgs
    {
        internal static readonly RoutedEvent ProgressEvent = EventManager.RegisterRoutedEvent("Progress",
            RoutingStrategy.Bubble, typeof(ProgressRoutedEventHandler), typeof(RoutedProgressEventArgs));

        public RoutedProgressEventArgs(ProgressRoutedEventArgs progress) : base(ProgressEvent)
        {
            Progress = progress;
        }

        public ProgressRoutedEventArgs Progress { get; private set; }

        /// <summary>A handler raising each report on element, on the element's (UI) thread.</summary>
        public static ProgressRoutedEventHandler RaiseOn(UIElement element)
        {
            return (o, e) => element.Dispatcher.BeginInvoke(new Action(() => element.RaiseEvent(new RoutedProgressEventArgs(e))));
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((ProgressRoutedEventHandler)genericHandler)(genericTarget, Progress);
        }
    }
}
