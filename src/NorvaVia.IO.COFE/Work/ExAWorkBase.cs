using System;
using System.IO;
using System.IO.Tools;
using System.Threading;

namespace NorvaVia.IO.COFE
{
    public enum TransferMode { Copy, Move }

    /// <summary>The answer to an overwrite prompt.</summary>
    public enum OverwriteMode { Overwrite, DoNothing }

    /// <summary>A work over COFE entries: what it works on (Source), the entry now at hand, and where it goes.</summary>
    public interface IExAWork : IWork
    {
        IFileSystemInfoExA CurrentSource { get; }
        IFileSystemInfoExA[] Source { get; }
        IDirectoryInfoExA Target { get; }
    }

    /// <summary>Reads entries out of a lister's folder (an archive) into files on disk (DiscoveredEntries).</summary>
    public interface IDiscoverWork : IExAWork
    {
        FileSystemInfoEx[] DiscoveredEntries { get; }
        DirectoryInfoEx DiscoveredEntriesBaseDirectory { get; }
        void Cleanup();
    }

    /// <summary>Writes files on disk (SourceEntries, under SourceEntriesBaseDirectory) into a lister's folder (an archive).</summary>
    public interface ITransferWork : IExAWork
    {
        FileSystemInfoEx[] SourceEntries { get; set; }
        DirectoryInfoEx SourceEntriesBaseDirectory { get; set; }
    }

    /// <summary>
    /// Base of the works: Start runs DoWork, reporting the start, then the end with the result
    /// (failed once ReportFailed was called or DoWork threw, aborted once cancelled, else successful);
    /// everything reported goes to the Logger too.
    /// </summary>
    public abstract class ExAWorkBase : IExAWork
    {
        WorkResultType _result = WorkResultType.None;
        string _lastMessage = "", _lastLoggedFile;
        int _total, _completed;
        bool _cancelRequested;
        OverwriteMode? _answerToAll;
        ICustomProgressDialog _progressDialog;

        public ExAWorkBase(int id)
        {
            ID = id;
            Title = "";
            Logger = new NullWorkLogger();
        }

        public ExAWorkBase(int id, IFileSystemInfoExA[] items)
            : this(id)
        {
            Source = items;
        }

        protected abstract void DoWork();

        public int ID { get; private set; }
        public string Title { get; protected set; }
        public WorkType WorkType { get; protected set; }
        public WorkStatusType WorkStatus { get; protected set; }
        public WorkResultType WorkResult { get { return _result; } }
        public bool Aborted { get; protected set; }
        public IWorkLogger Logger { get; set; }
        public IFileSystemInfoExA CurrentSource { get; protected set; }
        public IFileSystemInfoExA[] Source { get; protected set; }
        public IDirectoryInfoExA Target { get; protected set; }

        public event WorkStartEventHandler WorkStart;
        public event WorkProgressEventHandler WorkProgress;
        public event WorkMessageEventHandler WorkMessage;
        public event WorkFinishedEventHandler WorkFinished;

        public void Start()
        {
            ReportStart();
            try
            {
                DoWork();
            }
            catch (Exception ex)
            {
                ReportFailed(ex.Message);
            }
            CheckCancel();
            if (_result == WorkResultType.None && Aborted)
                finish(WorkResultType.Aborted, "Aborted.");
            ReportCompleted();
            WorkStatus = _result == WorkResultType.Successful ? WorkStatusType.Completed :
                _result == WorkResultType.Failed ? WorkStatusType.Failed : WorkStatusType.Aborted;
            Logger.Log(_result + ": " + _lastMessage);
            WorkFinishedEventHandler handler = WorkFinished;
            if (handler != null) handler(this, new WorkFinishedEventArgs(ID, _result, _lastMessage));
        }

        #region Report
        /// <summary>Marks the work as running and raises WorkStart, once.</summary>
        protected void ReportStart()
        {
            if (WorkStatus == WorkStatusType.Working) return;
            WorkStatus = WorkStatusType.Working;
            Logger.Log("Start: " + Title);
            WorkStartEventHandler handler = WorkStart;
            if (handler != null) handler(this, new WorkStartEventArgs(ID));
        }

        protected void ReportProgress(int total, int completed, string file)
        {
            _total = total;
            _completed = completed;
            if (!string.IsNullOrEmpty(file) && file != _lastLoggedFile)
                Logger.Log(_lastLoggedFile = file);
            WorkProgressEventHandler handler = WorkProgress;
            if (handler != null) handler(this, new WorkProgressEventArgs(ID, file, total, completed));
        }

        protected void ReportProgress(int total, int completed) { ReportProgress(total, completed, null); }

        protected void ReportProgress(string file) { ReportProgress(_total, _completed, file); }

        protected void ReportMessage(string message)
        {
            _lastMessage = message;
            Logger.Log(message);
            WorkMessageEventHandler handler = WorkMessage;
            if (handler != null) handler(this, new WorkMessageEventArgs(ID, message));
        }

        /// <summary>The work ends as failed with this message (the first failure reported stands).</summary>
        protected void ReportFailed(string message)
        {
            if (_result == WorkResultType.None) finish(WorkResultType.Failed, message);
            else Logger.Log(message);
        }

        /// <summary>The work ends as successful, unless it already failed or was aborted.</summary>
        protected void ReportCompleted()
        {
            if (_result == WorkResultType.None) _result = WorkResultType.Successful;
        }

        void finish(WorkResultType result, string message)
        {
            _result = result;
            _lastMessage = message;
        }
        #endregion

        #region Pause, cancel, overwrite
        /// <summary>Waits while the work is paused.</summary>
        protected void CheckPause()
        {
            while (WorkStatus == WorkStatusType.Paused && !_cancelRequested)
                Thread.Sleep(100);
        }

        /// <summary>Takes a cancel asked for (an overwrite prompt answered Cancel): Aborted is set from here on.</summary>
        protected void CheckCancel()
        {
            if (_cancelRequested) Aborted = true;
        }

        /// <summary>Asks through WorkSpawnerExA.WorkOverwriteExA whether dest may be replaced by src.</summary>
        protected OverwriteMode AskOverwrite(IFileSystemInfoExA src, IFileSystemInfoExA dest)
        {
            if (_answerToAll.HasValue) return _answerToAll.Value;
            WorkOverwriteEventArgsExA args = new WorkOverwriteEventArgsExA(src, dest);
            WorkSpawnerExA.OnWorkOverwrite(this, args);
            return answer(args.Overwrite, args.ApplyToAll, args.Cancel);
        }

        /// <summary>Asks through WorkSpawner.WorkOverwrite, for entries on disk.</summary>
        protected OverwriteMode AskOverwrite(FileSystemInfoEx src, FileSystemInfoEx dest)
        {
            if (_answerToAll.HasValue) return _answerToAll.Value;
            WorkOverwriteEventArgs args = new WorkOverwriteEventArgs(src, dest);
            WorkSpawner.OnWorkOverwrite(this, args);
            return answer(args.Overwrite, args.ApplyToAll, args.Cancel);
        }

        protected OverwriteMode AskOverwrite(FileSystemInfoEx src, IFileSystemInfoExA dest)
        {
            return AskOverwrite(FileSystemInfoExA.wrap(src), dest);
        }

        OverwriteMode answer(bool overwrite, bool applyToAll, bool cancel)
        {
            if (cancel)
            {
                _cancelRequested = true;
                return OverwriteMode.DoNothing;
            }
            OverwriteMode mode = overwrite ? OverwriteMode.Overwrite : OverwriteMode.DoNothing;
            if (applyToAll) _answerToAll = mode;
            return mode;
        }
        #endregion

        #region Progress dialog
        /// <summary>A progress window to fill in: setting it ties the work's reports, and its result, to it.</summary>
        public ICustomProgressDialog ProgressDialog
        {
            get { return _progressDialog; }
            set
            {
                _progressDialog = value;
                if (value != null) attachProgressDialogEvents();
            }
        }

        protected virtual void attachProgressDialogEvents()
        {
            ICustomProgressDialog dialog = ProgressDialog;
            dialog.Title = Title;
            WorkProgress += (o, e) =>
            {
                dialog.TotalItems = e.Total;
                dialog.ItemsCompleted = e.Completed;
                if (!string.IsNullOrEmpty(e.File)) dialog.Source = e.File;
            };
            WorkMessage += (o, e) => { dialog.SubMessage = e.Message; };
            WorkFinished += (o, e) => { dialog.Message = e.Result + " " + e.Message; };
        }
        #endregion
    }
}
