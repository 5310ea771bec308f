/*
 * Presents a running work object as a notification item and keeps the item's header, hint text,
 * progress and mode in step with that work. The constructor derives the header and icon from the
 * kind of work, then subscribes four handlers that update state as the work starts, reports
 * messages and progress, and finishes. The command list holds one open command per qualifying part
 * of a multi-part custom command work, then a general open command, then the base class's
 * commands. The default action either shows the log of a failed work or opens its result, and
 * items compare by ID.
 */
using NorvaVia.UserControls.MVVM.Command.Model;
using NorvaVia.UserControls.MVVM.Notification.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using System.Windows.Input;
using System.Windows;
using System.IO.Tools;
using NorvaVia.Translation;
using NorvaVia.Converters;
using NorvaVia.UserControls.Logic.Tools.IconExtractor;
using NorvaVia.IO.COFE.Command;
namespace NorvaVia.IO.COFE.UserControls.MVVM.Model {
    public class WorkNotificationModel : NotificationItemModel<IWork> {
        public WorkNotificationModel(IWork work)
            : base(work) {
            initWork(work);
        }

        /// <summary>
        /// Builds a placeholder with no work behind it, so no handlers are attached and the
        /// work-based commands cannot run.
        /// </summary>
        public WorkNotificationModel()
            : base(null) {
            Header = "Dummy";
        }

        private void initWork(IWork work) {
            Header = work.Title;
            ID = work.ID;

            HintTitle = work.Title;
            HintMessage = "";
            // Each branch below replaces the title-based header. For example, an IExAWork with
            // three sources gets Texts.strItems formatted with "3" in place of the current
            // source's label.
            if (work is IExWork)
                Header = (work as IExWork).Source.Label;
            else if (work is IExAWork) {
                var exawork = work as IExAWork;
                Header = (work as IExAWork).CurrentSource.Label;
                if ((exawork.Source != null && exawork.Source.Length>1))
                    Header = string.Format(Texts.strItems, exawork.Source.Length.ToString() );

            } else
                Header = "Undefined";
            // The icon is looked up from the first character of this runtime type's full name, at
            // small size.
            var ie = new ExIconExtractor();
            Icon = ie.GetFileBasedFSBitmap(
                this.GetType().ToString().Substring(0, 1),
                IconSize.small);

            PercentCompleted = 0;


            // Handlers are attached last, after the header and progress already have their
            // starting values.
            attachEvents(work);
        }

        private void attachEvents(IWork work) {
            work.WorkProgress += new WorkProgressEventHandler(work_WorkProgress);
            work.WorkMessage += new WorkMessageEventHandler(work_WorkMessage);
            work.WorkFinished += new WorkFinishedEventHandler(work_WorkFinished);
            work.WorkStart += new WorkStartEventHandler(work_WorkStart);
        }

        /// <summary>
        /// Removes the same four handlers that attachEvents adds; subscribing twice without this
        /// would make each event update the item twice.
        /// </summary>
        private void detachEvents(IWork work) {
            work.WorkProgress -= work_WorkProgress;
            work.WorkMessage -= work_WorkMessage;
            work.WorkFinished -= work_WorkFinished;
            work.WorkStart -= work_WorkStart;
        }

        void work_WorkStart(object sender, WorkStartEventArgs e) {

            IsActive = true;
            NotificationMode = NotificationMode.DEFAULT;
            NotifyCommandsChanged();
        }

        /// <summary>
        /// Only success clears IsActive. On failure the item stays active and shows WARNING if the
        /// sender was aborted, or ERROR otherwise, which requires the sender to be an IWork.
        /// </summary>
        void work_WorkFinished(object sender, WorkFinishedEventArgs e) {
            if (e.Success) {
                NotificationMode = NotificationMode.COMPLETE;
                IsActive = false;
            } else
                if ((sender as IWork).Aborted)
                    NotificationMode = NotificationMode.WARNING;
                else
                    NotificationMode = NotificationMode.ERROR;
            NotifyCommandsChanged();
        }

        void work_WorkMessage(object sender, WorkMessageEventArgs e) {
            HintMessage = e.Message;
        }


        void work_WorkProgress(object sender, WorkProgressEventArgs e) {
            if (!string.IsNullOrEmpty(e.File))
                HintMessage = PathEx.GetFileName(e.File);

            // Progress is read from the wrapped work itself rather than from the event arguments,
            // then narrowed to ushort.
            PercentCompleted = (ushort)EmbeddedNotificationItem.PercentCompleted;
        }

        /// <summary>
        /// IExAWork is tested first, so an object implementing both interfaces yields its current
        /// source rather than its Source.
        /// </summary>
        private static object getSource(IWork work) {
            if (work is IExAWork)
                return (work as IExAWork).CurrentSource;
            else
                if (work is IExWork)
                    return (work as IExWork).Source;
            return null;
        }
        private static object getTarget(IWork work) {
            if (work is IExAWork)
                return (work as IExAWork).Target;
            else
                if (work is IExWork)
                    return (work as IExWork).Target;
            return null;
        }

        /// <summary>
        /// The target takes priority; the source is opened only when there is no target, and
        /// nothing happens when both are null.
        /// </summary>
        public void Open() {

            object target = getTarget(EmbeddedWork);
            object source = getSource(EmbeddedWork);

            if (target != null)
                ApplicationCommands.New.Execute(target, null);
            else
                if (source != null)
                    ApplicationCommands.New.Execute(source, null);
        }

        public void ViewLog() {
            // Only a file-based logger with an existing log file leads to anything; the file is
            // then started through the shell.
            if (EmbeddedWork.Logger is FileWorkLogger) {
                string logFileName = (EmbeddedWork.Logger as FileWorkLogger).LogFileName;
                if (File.Exists(logFileName))
                    System.Diagnostics.Process.Start(logFileName);
            }
        }

        //=====================override===============
        public override IEnumerable<GenericCommandModel> GetCommands() {
            #region custom command section
            if (EmbeddedWork is CustomCommandWork) {
                CustomCommandWork[] ccws = (EmbeddedWork as CustomCommandWork).Details as CustomCommandWork[];
                // Per-part commands appear only when the details form a CustomCommandWork array
                // with at least two entries.
                if (ccws != null && ccws.Length > 1)
                    foreach (var detail in ccws)
                        if ((detail.IsExWork && ((detail as IExAWork).Source != null || (detail as IExAWork).CurrentSource != null)) ||
                            (detail.IsTransferWork && ((detail as IExAWork).Source != null || (detail as IExAWork).Target != null))
                            ) {
                            // Ex work shows its current source; any other part shows its Target,
                            // or its Source when Target is null.
                            object sourceTarget = detail.IsExWork ? (detail as IExAWork).CurrentSource : detail.Target == null ? (detail as IExAWork).Source : detail.Target;
                            // The label is the part's title, plus " - " and the translated path
                            // title when a source or target exists.
                            string display = detail.Title + (sourceTarget != null ? " - " + new IO.COFE.DataSources.COFEPathTranslator(sourceTarget.ToString()).Title : "");
                            yield return new GenericCommandModel(display) {
                                Command = ApplicationCommands.New,
                                CommandParameter = detail.Target == null ? (detail as IExAWork).Source : detail.Target,
                                CommandTarget = detail.IsTransferWork ? (detail as IExAWork).Target : (detail as IExAWork).CurrentSource,
                                Header = detail.Title,
                            };
                        }
            }
            #endregion

            // The label is computed lazily: the "{0}" placeholder is removed from the localized
            // text and the rest is trimmed.
            yield return new GenericCommandModel(() => Texts.strOpenItem.Replace("{0}", "").Trim()) {
                Command = new SmartCommand((x) => Open()),
            };

            foreach (var x in base.GetCommands())
                yield return x;
        }

        /// <summary>
        /// Failed work whose status is NOT_SUPPORTED or COMPLETE opens its log; in every other case
        /// the result is opened.
        /// </summary>
        public override void DoWork() {
            if ((EmbeddedWork.WorkStatus == WorkStatusType.NOT_SUPPORTED || EmbeddedWork.WorkStatus == WorkStatusType.COMPLETE) && EmbeddedWork.WorkResult == WorkResultType.FAILED)
                this.ViewLog();
            else
                this.Open();
        }
        //===================================

        public IWork EmbeddedWork {
            get {
                return EmbeddedNotificationItem;
            }
        }
        /// <summary>
        /// Equality and the hash code both rest on ID alone, so two items wrapping the same work
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is WorkNotificationModel)
                return this.ID == (obj as WorkNotificationModel).ID;
            return false;
        }

        public override int GetHashCode() {
            return this.ID;
        }

    }
}
