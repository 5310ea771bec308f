/*
 * Adds the chosen source files and folders into a file-based destination such as an archive, then
 * tells watchers about the new entries. DoWork checks the destination type and then runs
 * checkOverwrite, compress and the watcher notifications in that order. checkOverwrite rebuilds
 * the shared srcList from SourceEntries, keeping only entries that are new or that the user agreed
 * to overwrite. compress reads that list, so it must run after checkOverwrite. ArchiveTransferWork
 * implements compress by starting one Cake3 add job for the whole list and polling it until it
 * completes or is aborted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Tools;

namespace NorvaVia.IO.COFE
{
    public abstract class FileBasedTransferWorkBase : ExAWorkBase, ITransferWork
    {
        /// <summary>
        /// Filled by checkOverwrite and read by compress and DoWork, so it only holds the sources
        /// that survived the overwrite prompt.
        /// </summary>
        public List<FileSystemInfoEx> srcList = new List<FileSystemInfoEx>();
        public abstract void compress(List<FileSystemInfoEx> srcList);

        public bool PreferLookupSubDirs { get { return false; } }
        public FileSystemInfoEx[] SourceEntries { get; set; }
        public DirectoryInfoEx SourceEntriesBaseDirectory { get; set; }
        public IDirectoryInfoExA Destination { get; set; }
        public TransferMode TransferMode { get; set; }

        public FileBasedTransferWorkBase(int id)
            : base(id)
        {
        }

        public bool IsCleanUpRequired { get { return true; } }

        protected override void DoWork()
        {
            // The destination passes if it is a file-based entry itself or if its root implements
            // IFileBasedFS; otherwise nothing is touched and ArgumentException is thrown.
            if (!(Destination is FileBasedInfoExA) &&
                !(Destination is FileBasedDirectoryInfoExA) &&
                !(COFETools.getDirectoryRoot(Destination, true) is IFileBasedFS)
                )
                throw new ArgumentException("Destination is not Archive/ArchiveDirectory!");

            checkOverwrite();

            compress(srcList);

            // Watchers are notified for the entries put into the archive; one the user chose to
            // skip is not reported as added.
            foreach (var entry in srcList)
            {
                // The relative path under SourceEntriesBaseDirectory is appended to Destination's
                // parse name. A source docs\a.txt is therefore reported as docs\a.txt inside the
                // destination. This runs after compress returns, whatever its outcome.
                string relativePath = IOTools.GetRelativePath(entry, SourceEntriesBaseDirectory);
                string destPath = PathEx.Combine(Destination.ParseName, relativePath);
                var item = FileSystemInfoExA.FromStringParse(destPath);
                FileSystemWatcherLibrary.notify(this, ModifiedAction.maAdded, item);
            }
        }

        /// <summary>
        /// Virtual so subclasses can change how existing destination entries are handled; it clears
        /// srcList first, so each call starts over.
        /// </summary>
        protected virtual void checkOverwrite()
        {
            IDirectoryInfoExA root;

            root = COFETools.getDirectoryRoot(Destination, true);

            int hash = root.GetHashCode();

            srcList.Clear();
            foreach (var entry in SourceEntries)
            {
                var relativePath = IOTools.GetRelativePath(entry, SourceEntriesBaseDirectory);
                var searchPath = (entry is FileInfoEx) ? entry.FullName : PathEx.Combine(entry.FullName, "*");
                
                // The destination is looked up at the same relative path the entry will be added
                // to, so a non-null result means a name clash.
                IFileSystemInfoExA item = Destination[relativePath];
                if (item != null)
                {

                    // Overwrite keeps the entry and DoNothing drops it. Any other answer throws
                    // NotImplementedException, leaving srcList only partly built.
                    switch (AskOverwrite(entry, item))
                    {
                        case OverwriteMode.Overwrite:
                            srcList.Add(entry);
                            break;
                        case OverwriteMode.DoNothing:
                            continue;
                        default: throw new NotImplementedException("OverwriteMode");
                    }
                }
                else
                    srcList.Add(entry);
            }
        }
    }

    public class ArchiveTransferWork : FileBasedTransferWorkBase
    {
        public ArchiveTransferWork(int id)
            : base(id)
        {
        }

        public override void compress(List<FileSystemInfoEx> srcList)
        {
            // Requires the destination's root to be an ArchiveInfoExA, since it is dereferenced on
            // the next line.
            var root = COFETools.getDirectoryRoot(Destination, true) as ArchiveInfoExA;
            int hash = root.GetHashCode();

            // Folders are passed as FullName\* so their contents are added, while files go by full
            // name. For example, C:\src\pics becomes C:\src\pics\*.
            var fileArr = srcList.Select(fsi => ((fsi is DirectoryInfoEx) ? PathEx.Combine(fsi.FullName, "*") : fsi.FullName));
            // The archive path, the password from the root's Cakdir and the same base folder
            // DoWork uses for relative paths all come from the destination and the sources.
            // dialogless keeps the add from showing its own UI.
            var options = new Cake3.AddOptions(
                root.embeddedArchive.FullName,
                fileArr.ToArray(), 9, Cake3.AddOptions.folderMode.fmCompress,
                ArchiveDirectoryLister.Instance.getCakdir(root).AddOptions.password, true)
            {
                baseFolder = SourceEntriesBaseDirectory.FullName,
                addMode = Cake3.AddOptions.updateMode.amUpdate,
                addFolder = Cake3.AddOptions.folderMode.fmCompress,
                dialogless = true
            };

            // Entries go under Destination's path inside the archive, so Destination must be an
            // IVirtualDirectoryInfoExA.
            var workItem = new Cake3.Queue.CakdirWorkItem(options, (Destination as IVirtualDirectoryInfoExA).RelativePath);
            workItem.OnMessage += (object o, Cake3.MessageEventArgs e) => { ReportMessage(e.Message); };
            // Pause and cancel are only checked when progress arrives. Once Aborted is set, the
            // job is aborted, which ends the polling loop below.
            workItem.OnProgress += (object o, Cake3.ProgressEventArgs e) =>
            {
                ReportProgress(e.Total, e.Completed, e.Filename);
                CheckPause();
                CheckCancel();
                if (Aborted)
                    workItem.Abort();
            };
            workItem.OnError += (object o, Cake3.ErrorEventArgs e) => { ReportFailed(e.Error.ErrorDescription); };
            workItem.Start();

            // Blocks this thread and checks every two seconds, so completion can be noticed up to
            // two seconds late.
            while (!((workItem.Status == Cake3.Queue.CakdirWorkItem.WorkItemStatus.Completed) || (workItem.Status == Cake3.Queue.CakdirWorkItem.WorkItemStatus.Aborted)))
                System.Threading.Thread.Sleep(2000);

            // On success the archive is marked changed, its expanded cache is dropped, and sources
            // are removed according to TransferMode. An abort or an unsuccessful job is only
            // reported as failed.
            if (workItem.Status == Cake3.Queue.CakdirWorkItem.WorkItemStatus.Aborted)
                ReportFailed("User Abort.");
            else if (workItem.Success)
            {
                root.AlertModified(ModifiedAction.maChanged);
                SevenZip.SevenZipDirectoryLister.removeExpanded(root);
                TransferWorkExA.removeSources(TransferMode, srcList);
                ReportMessage("Success.");
            }
            else
                ReportFailed("Error when adding.");
        }
    }
}
