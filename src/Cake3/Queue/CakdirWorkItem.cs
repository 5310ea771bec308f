using System.Threading;

namespace Cake3.Queue
{
    /// <summary>
    /// One extract or add job run on its own thread; its Cakdir3's events are raised from that
    /// thread with this item as sender.
    /// </summary>
    public class CakdirWorkItem
    {
        public enum WorkItemStatus { Ready, Working, Completed, Aborted }

        private readonly Cakdir3 cakdir;
        /// <summary>The folder inside the archive an add job puts its files in; null for an extract job.</summary>
        private readonly string archiveFolder;
        private volatile WorkItemStatus status = WorkItemStatus.Ready;

        public event ProgressEventHandler OnProgress;
        public event MessageEventHandler OnMessage;
        public event ErrorEventHandler OnError;

        public CakdirWorkItem(ExtractOptions options)
            : this(new Cakdir3(options.archiveName) { ExtractOptions = options }, null)
        {
        }

        public CakdirWorkItem(AddOptions options, string archiveFolder)
            : this(new Cakdir3(options.archiveName) { AddOptions = options }, archiveFolder ?? "")
        {
        }

        private CakdirWorkItem(Cakdir3 cakdir, string archiveFolder)
        {
            this.cakdir = cakdir;
            this.archiveFolder = archiveFolder;
            cakdir.OnProgress += (s, e) => { if (OnProgress != null) OnProgress(this, e); };
            cakdir.OnMessage += (s, e) => { if (OnMessage != null) OnMessage(this, e); };
            cakdir.OnError += (s, e) => { if (OnError != null) OnError(this, e); };
        }

        public WorkItemStatus Status { get { return status; } }
        /// <summary>Set when Status becomes Completed: true when the job did all its work.</summary>
        public bool Success { get; private set; }

        public void Start()
        {
            status = WorkItemStatus.Working;
            new Thread(() =>
            {
                Success = archiveFolder == null ? cakdir.Extract() : cakdir.Add(archiveFolder);
                status = !Success && cakdir.Aborted ? WorkItemStatus.Aborted : WorkItemStatus.Completed;
            }) { IsBackground = true }.Start();
        }

        /// <summary>Stops the job before its next step (it may be called from its own events); Status then becomes Aborted.</summary>
        public void Abort()
        {
            cakdir.Abort();
        }
    }
}
