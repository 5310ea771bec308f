// Replacement for System.IO.Tools.WorkSpawner, the overwrite prompt's event and the work loggers of
// the shell library DirectoryInfoEx: the members the code calls.
using System.Collections.Concurrent;
using System.Threading;

namespace System.IO.Tools
{
    public class WorkOverwriteEventArgs : EventArgs
    {
        public FileSystemInfoEx SrcEntry { get; private set; }
        public FileSystemInfoEx DestEntry { get; private set; }
        /// <summary>The answer: replace DestEntry (true unless a handler says otherwise).</summary>
        public bool Overwrite { get; set; }
        public bool ApplyToAll { get; set; }
        public bool Cancel { get; set; }
        public WorkOverwriteEventArgs(FileSystemInfoEx srcEntry, FileSystemInfoEx destEntry) { SrcEntry = srcEntry; DestEntry = destEntry; Overwrite = true; }
    }

    public delegate void WorkOverwriteEventHandler(object sender, WorkOverwriteEventArgs args);

    /// <summary>Keeps the spawned works by id and runs them on their own threads.</summary>
    public static class WorkSpawner
    {
        static int _lastID;
        static ConcurrentDictionary<int, IWork> _works = new ConcurrentDictionary<int, IWork>();

        public static ConcurrentDictionary<int, IWork> Works { get { return _works; } }

        /// <summary>Raised on the work's thread when a work's target exists; the handler answers in the args.</summary>
        public static event WorkOverwriteEventHandler WorkOverwrite;

        /// <summary>Makes a work with a new id (newWork gets the id) and keeps it; returns the id.</summary>
        public static int Spawn(Func<int, IWork> newWork)
        {
            int id = Interlocked.Increment(ref _lastID);
            _works[id] = newWork(id);
            return id;
        }

        public static void Start(int id)
        {
            new Thread(_works[id].Start) { IsBackground = true, Name = "Work " + id }.Start();
        }

        public static void OnWorkOverwrite(IWork sender, WorkOverwriteEventArgs args)
        {
            WorkOverwriteEventHandler handler = WorkOverwrite;
            if (handler != null) handler(sender, args);
        }
    }

    public class NullWorkLogger : IWorkLogger
    {
        public void Log(string message) { }
    }

    /// <summary>Appends each line, with its time, to the file LogFileName.</summary>
    public class FileWorkLogger : IWorkLogger
    {
        public string LogFileName { get; private set; }

        public FileWorkLogger(string logFileName) { LogFileName = logFileName; }

        public void Log(string message)
        {
            lock (this)
                File.AppendAllText(LogFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
