using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Tools;
using NorvaVia.IO.COFE.Work;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// Makes the works of a lister's folders: each answers null for entries that are not its own,
    /// so the next provider can answer.
    /// </summary>
    public interface ICustomWorkProviderExA
    {
        IDiscoverWork QueryDiscoverWork(IFileSystemInfoExA source);
        ITransferWork QueryTransferWork(IDirectoryInfoExA dest, TransferMode transferMode);
        IExAWork QueryCustomWork(int id, string workName, IFileSystemInfoExA[] items);
    }

    public class WorkOverwriteEventArgsExA : EventArgs
    {
        public IFileSystemInfoExA SrcEntry { get; private set; }
        public IFileSystemInfoExA DestEntry { get; private set; }
        /// <summary>The answer: replace DestEntry (true unless a handler says otherwise).</summary>
        public bool Overwrite { get; set; }
        public bool ApplyToAll { get; set; }
        public bool Cancel { get; set; }
        public WorkOverwriteEventArgsExA(IFileSystemInfoExA srcEntry, IFileSystemInfoExA destEntry) { SrcEntry = srcEntry; DestEntry = destEntry; Overwrite = true; }
    }

    public delegate void WorkOverwriteEventHandlerExA(object sender, WorkOverwriteEventArgsExA args);

    /// <summary>
    /// Spawns the works over COFE entries into WorkSpawner (WorkSpawner.Start(id) runs one): copy and
    /// move, reading out of and writing into the registered providers' folders, and custom works.
    /// </summary>
    public static class WorkSpawnerExA
    {
        static List<ICustomWorkProviderExA> _providers = new List<ICustomWorkProviderExA>();
        [ThreadStatic]
        static Action<IWork> _spawned;

        /// <summary>Makes the logger of each work spawned with createLogger.</summary>
        public static IWorkLoggerFactory WorkLoggerFactory = new DefaultWorkLoggerFactory();

        /// <summary>Raised on the work's thread when a target entry exists; the handler answers in the args.</summary>
        public static event WorkOverwriteEventHandlerExA WorkOverwriteExA;

        /// <summary>Adds a lister's work provider; a provider already registered is not added again.</summary>
        public static void RegisterProvider(ICustomWorkProviderExA provider)
        {
            lock (_providers)
                if (!_providers.Contains(provider))
                    _providers.Add(provider);
        }

        static ICustomWorkProviderExA[] providers
        {
            get { lock (_providers) return _providers.ToArray(); }
        }

        public static int SpawnCopyWork(IFileSystemInfoExA[] items, IDirectoryInfoExA dest, bool createLogger)
        {
            return spawn(id => new TransferWorkExA(id, items, dest, TransferMode.Copy), createLogger);
        }

        public static int SpawnMoveWork(IFileSystemInfoExA[] items, IDirectoryInfoExA dest, bool createLogger)
        {
            return spawn(id => new TransferWorkExA(id, items, dest, TransferMode.Move), createLogger);
        }

        /// <summary>The work a provider makes for this name ("test"); NotSupportedException when none does.</summary>
        public static int SpawnCustomWork(string workName, IFileSystemInfoExA[] items, bool createLogger)
        {
            return spawn(id =>
            {
                IWork work = providers.Select(p => p.QueryCustomWork(id, workName, items)).FirstOrDefault(w => w != null);
                if (work == null) throw new NotSupportedException(workName);
                return work;
            }, createLogger);
        }

        static int spawn(Func<int, IWork> newWork, bool createLogger)
        {
            return WorkSpawner.Spawn(id =>
            {
                IWork work = newWork(id);
                if (createLogger) work.Logger = WorkLoggerFactory.CreateWorkLogger(work);
                if (_spawned != null) _spawned(work);
                return work;
            });
        }

        /// <summary>
        /// Runs command; each work it spawns (on this thread) is handed to spawned before anything
        /// can start it, so handlers attached there miss none of its events.
        /// </summary>
        public static void WatchSpawn(Action command, Action<IWork> spawned)
        {
            Action<IWork> outer = _spawned;
            _spawned = spawned;
            try { command(); }
            finally { _spawned = outer; }
        }

        internal static IDiscoverWork QueryDiscoverWork(IFileSystemInfoExA source)
        {
            return providers.Select(p => p.QueryDiscoverWork(source)).FirstOrDefault(w => w != null);
        }

        internal static ITransferWork QueryTransferWork(IDirectoryInfoExA dest, TransferMode transferMode)
        {
            return providers.Select(p => p.QueryTransferWork(dest, transferMode)).FirstOrDefault(w => w != null);
        }

        internal static void OnWorkOverwrite(object sender, WorkOverwriteEventArgsExA args)
        {
            WorkOverwriteEventHandlerExA handler = WorkOverwriteExA;
            if (handler != null) handler(sender, args);
        }
    }
}
