using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Tools;
using System.Linq;
using NorvaVia.IO.COFE.Work;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// Copies or moves entries into a folder. An entry of a provider's folder (an archive, a folder
    /// in it) is read out first by the provider's discover work; a provider's folder as destination
    /// is written by its transfer work; otherwise entries are copied on disk, or put into a virtual
    /// folder by its lister, asking before an existing entry is replaced. A move removes the
    /// sources it moved from disk; entries of a lister's folder stay there.
    /// </summary>
    public class TransferWorkExA : ExAWorkBase
    {
        TransferMode _mode;

        public TransferWorkExA(int id, IFileSystemInfoExA[] items, IDirectoryInfoExA dest, TransferMode mode)
            : base(id, items)
        {
            _mode = mode;
            Target = dest;
            WorkType = mode == TransferMode.Move ? WorkType.Move : WorkType.Copy;
            CurrentSource = items.Length > 0 ? items[0] : dest;
            Title = COFEWorkTools.FormatCaption(mode == TransferMode.Move ? "Move {0}" : "Copy {0}", items) + " to " + dest.Label;
        }

        protected override void DoWork()
        {
            // As the shell refuses: no folder goes into itself or one of its own subfolders.
            IFileSystemInfoExA outer = Source.FirstOrDefault(item => item is IDirectoryInfoExA &&
                SevenZip.SevenZipDirectoryLister.isAtOrUnder(FileSystemInfoExA.NormalizePath(Target.ParseName), FileSystemInfoExA.NormalizePath(item.ParseName)));
            if (outer != null)
            {
                ReportFailed(outer.ParseName + ": the destination folder is the folder itself or inside it.");
                return;
            }
            ITransferWork transfer = WorkSpawnerExA.QueryTransferWork(Target, _mode);
            List<FileSystemInfoEx> plainEntries = new List<FileSystemInfoEx>();
            for (int i = 0; i < Source.Length; i++)
            {
                IFileSystemInfoExA item = Source[i];
                CheckPause();
                CheckCancel();
                if (Aborted) return;
                CurrentSource = item;
                IDiscoverWork discover = WorkSpawnerExA.QueryDiscoverWork(item);
                if (discover != null && !run(discover)) return;
                if (transfer != null)
                {
                    if (discover == null) plainEntries.Add(toEx(item.FullName));
                    else if (!run(WorkSpawnerExA.QueryTransferWork(Target, _mode), discover.DiscoveredEntries, discover.DiscoveredEntriesBaseDirectory)) return;
                }
                else if (discover == null)
                    put(item, Target, false);
                else
                {
                    // An archive gives its contents; a folder inside one comes with its own name.
                    IDirectoryInfoExA toDir = (item is IFileBasedFS) ? Target : Target.CreateDirectory(item.Name);
                    foreach (FileSystemInfoEx entry in discover.DiscoveredEntries)
                        put(FileSystemInfoExA.wrap(entry), toDir, true);
                }
                if (discover != null) discover.Cleanup();
                ReportProgress(Source.Length, i + 1, item.ParseName);
            }
            if (plainEntries.Count > 0)
                run(transfer, plainEntries.ToArray(), new DirectoryInfoEx(Path.GetDirectoryName(plainEntries[0].FullName)));
        }

        /// <summary>Puts item into toDir; a discovered item (read out to disk) is asked about with its files on disk.</summary>
        void put(IFileSystemInfoExA item, IDirectoryInfoExA toDir, bool discovered)
        {
            CheckPause();
            CheckCancel();
            if (Aborted) return;
            if (item is IFileBasedFS) item = (item as IFileBasedFS).RootFile;
            CurrentSource = item;
            ReportProgress(item.ParseName);
            bool virtualDest = toDir is IVirtualFileSystemInfoExA;
            IFileSystemInfoExA existing = find(toDir, item.Name);
            if (existing != null && (discovered && !virtualDest ?
                AskOverwrite(toEx(item.FullName), toEx(existing.FullName)) : AskOverwrite(item, existing)) != OverwriteMode.Overwrite)
                return;
            bool removeSource = _mode == TransferMode.Move && !(item is IVirtualFileSystemInfoExA);
            if (item is IDirectoryInfoExA && !virtualDest)
            {
                IDirectoryInfoExA dir = (existing as IDirectoryInfoExA) ?? toDir.CreateDirectory(item.Name);
                foreach (IFileSystemInfoExA sub in (item as IDirectoryInfoExA).EnumerateFileSystemInfos("*").ToArray())
                    put(sub, dir, discovered);
                if (removeSource && !Directory.EnumerateFileSystemEntries(item.FullName).Any()) item.Delete();
            }
            else if (removeSource && !virtualDest)
            {
                string destPath = Path.Combine(toDir.FullName, item.Name);
                if (existing != null) File.Delete(destPath);
                File.Move(item.FullName, destPath);
            }
            else
            {
                COFETools.Copy(item, toDir, true);
                if (removeSource) item.Delete();
            }
        }

        /// <summary>A move removes its sources (files, folder trees on disk) once a transfer work put them into the archive.</summary>
        internal static void removeSources(TransferMode mode, IEnumerable<FileSystemInfoEx> sources)
        {
            if (mode == TransferMode.Move)
                foreach (FileSystemInfoEx source in sources.ToArray()) source.Delete();
        }

        /// <summary>Runs a provider's work inside this one, passing on its reports and its end.</summary>
        bool run(IExAWork work)
        {
            string message = "";
            work.WorkProgress += (o, e) => ReportProgress(e.Total, e.Completed, e.File);
            work.WorkMessage += (o, e) => ReportMessage(e.Message);
            work.WorkFinished += (o, e) => { message = e.Message; };
            work.Start();
            if (work.Aborted) Aborted = true;
            if (work.WorkResult == WorkResultType.Failed) ReportFailed(message);
            return work.WorkResult == WorkResultType.Successful;
        }

        bool run(ITransferWork work, FileSystemInfoEx[] entries, DirectoryInfoEx baseDirectory)
        {
            work.SourceEntries = entries;
            work.SourceEntriesBaseDirectory = baseDirectory;
            return run(work);
        }

        static FileSystemInfoEx toEx(string path)
        {
            return Directory.Exists(path) ? (FileSystemInfoEx)new DirectoryInfoEx(path) : new FileInfoEx(path);
        }

        /// <summary>The entry named name in dir, or null.</summary>
        static IFileSystemInfoExA find(IDirectoryInfoExA dir, string name)
        {
            if (!(dir is IVirtualFileSystemInfoExA))
            {
                string path = Path.Combine(dir.FullName, name);
                return File.Exists(path) ? new FileInfoExA(path) : Directory.Exists(path) ? (IFileSystemInfoExA)new DirectoryInfoExA(path) : null;
            }
            return dir[name];
        }
    }
}
