// Replacement for the work (background job) interface of the shell library DirectoryInfoEx:
// System.IO.Tools IWork, its events and enums, the members the code calls.
namespace System.IO.Tools
{
    public enum WorkType { Unknown, Copy, Move, Delete, Assessment, Custom }
    public enum WorkStatusType { Ready, Working, Paused, Completed, Failed, Aborted }
    public enum WorkResultType { None, Successful, Failed, Aborted }

    public class WorkStartEventArgs : EventArgs
    {
        public int ID { get; private set; }
        public WorkStartEventArgs(int id) { ID = id; }
    }

    public class WorkProgressEventArgs : EventArgs
    {
        public int ID { get; private set; }
        public string File { get; private set; }
        public int Total { get; private set; }
        public int Completed { get; private set; }
        public WorkProgressEventArgs(int id, string file, int total, int completed) { ID = id; File = file; Total = total; Completed = completed; }
    }

    public class WorkMessageEventArgs : EventArgs
    {
        public int ID { get; private set; }
        public string Message { get; private set; }
        public WorkMessageEventArgs(int id, string message) { ID = id; Message = message; }
    }

    public class WorkFinishedEventArgs : EventArgs
    {
        public int ID { get; private set; }
        public WorkResultType Result { get; private set; }
        public string Message { get; private set; }
        public WorkFinishedEventArgs(int id, WorkResultType result, string message) { ID = id; Result = result; Message = message; }
    }

    public delegate void WorkStartEventHandler(object sender, WorkStartEventArgs e);
    public delegate void WorkProgressEventHandler(object sender, WorkProgressEventArgs e);
    public delegate void WorkMessageEventHandler(object sender, WorkMessageEventArgs e);
    public delegate void WorkFinishedEventHandler(object sender, WorkFinishedEventArgs e);

    /// <summary>Records what a work reports.</summary>
    public interface IWorkLogger
    {
        void Log(string message);
    }

    /// <summary>A background job: started by WorkSpawner, it reports its start, progress, messages and end.</summary>
    public interface IWork
    {
        int ID { get; }
        string Title { get; }
        WorkType WorkType { get; }
        WorkStatusType WorkStatus { get; }
        WorkResultType WorkResult { get; }
        bool Aborted { get; }
        IWorkLogger Logger { get; set; }
        event WorkStartEventHandler WorkStart;
        event WorkProgressEventHandler WorkProgress;
        event WorkMessageEventHandler WorkMessage;
        event WorkFinishedEventHandler WorkFinished;
        /// <summary>Runs the work on the calling thread (WorkSpawner.Start gives it its own), raising its events.</summary>
        void Start();
    }
}
