/*
 * Lists the contents of an archive or archive folder as ordinary file-system entries under a base
 * directory, then extracts them there with Cake3. DoWork first walks every descendant and builds
 * DiscoveredEntries from the paths the items will have once extracted, counting files and folders.
 * It then runs a CakdirWorkItem with a matching include pattern and the password the lister
 * already uses. Extraction progress, messages and errors are relayed to the work base, and pause,
 * cancel and abort are checked on each progress event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Threading;
using NorvaVia.Translation;
using Cake3;
using Cake3.Queue;
using NorvaVia.IO.COFE.Archive.IO.Lister;

namespace NorvaVia.IO.COFE
{
    public class ArchiveDiscoverWork : ExAWorkBase, IDiscoverWork
    {
        /// <summary>
        /// Set only by the DiscoveredEntriesBaseDirectory setter; when false, DoWork replaces
        /// _baseDir with the archive's temp path.
        /// </summary>
        private bool _customBaseDir;
        private DirectoryInfoEx _baseDir;

        public ArchiveDiscoverWork(int id)
            : base(id)
        {
            DiscoveredEntries = null;
        }

        private int dirCount, fileCount;
        protected override void DoWork()
        {
            if (!(SourceEntry is ArchiveInfoExA) && !(SourceEntry is ArchiveDirectoryInfoExA)) throw new ArgumentException("SourceEntry is not archive/archive directory.");

            IVirtualDirectoryInfoExA sourceVDir = SourceEntry as IVirtualDirectoryInfoExA;
            ArchiveInfoExA archive = COFETools.getDirectoryRoot(sourceVDir, true) as ArchiveInfoExA;

            // Without a custom base, items are extracted (with their paths) into the archive's temporary path.
            if (!_customBaseDir) _baseDir = new DirectoryInfoEx(archive.TempPath);

            dirCount = 0; fileCount = 0;
            List<FileSystemInfoEx> discoveredItems = new List<FileSystemInfoEx>();
            foreach (IFileSystemInfoExA treeitem in (sourceVDir as IDirectoryInfoExA).EnumerateFileSystemInfos("*", SearchOptionEx.AllDirectories)) {
                // A file-based entry, such as a nested archive, takes the temp path of the file it
                // is backed by rather than its own.
                string tempitemFullName = (treeitem is IFileBasedFS) ? 
                    (((IFileBasedFS)treeitem).RootFile as VirtualFileSystemInfoExA).TempPath : (treeitem as VirtualFileSystemInfoExA).TempPath;
                // Maps the path into the custom base: archive temp path T and base B turn
                // T\d\f.txt into B\d\f.txt.
                if (_customBaseDir) tempitemFullName = tempitemFullName.Replace(archive.TempPath, _baseDir.FullName);
                // A file-based entry counts as a file only when its backing file is already on
                // disk; otherwise it is handled as a folder.
                if (treeitem is IFileInfoExA || (treeitem is IFileBasedFS && FileEx.Exists(tempitemFullName)))
                {
                    fileCount++;
                    // Counts cover the whole tree, but without LookupSubDirs only direct children
                    // of the source are added to the result.
                    if (LookupSubDirs || treeitem.Parent.Equals(sourceVDir))
                        discoveredItems.Add(new FileInfoEx(tempitemFullName));
                }
                else
                {
                    dirCount++;
                    if (LookupSubDirs || treeitem.Parent.Equals(sourceVDir))
                        discoveredItems.Add(new DirectoryInfoEx(tempitemFullName));
                }
                ReportProgress(tempitemFullName);
            }

            // Published before extraction starts, so the listed entries may not exist on disk
            // until the work item completes.
            DiscoveredEntries = discoveredItems.ToArray();


            // A whole archive extracts everything; a folder extracts only its subtree, e.g.
            // RelativePath d\s gives d\s\*.
            string includedCrit = "*";
            if (sourceVDir is ArchiveDirectoryInfoExA)
                includedCrit = PathEx.Combine((sourceVDir as ArchiveDirectoryInfoExA).RelativePath, "*");
            ExtractOptions extractOptions = new ExtractOptions(archive.embeddedArchive.FullName,
                _baseDir.FullName,
                new String[] { includedCrit }, true, true);

            extractOptions.password = ArchiveDirectoryLister.Instance.getCakdir(archive).ExtractOptions.password;
            CakdirWorkItem workItem = new CakdirWorkItem(extractOptions);
            workItem.OnMessage += new MessageEventHandler((o, e) =>
            {
                ReportMessage(e.Message);
            });
            int completed = 0;
            String lastFileName = "";
            workItem.OnProgress += new ProgressEventHandler((o, e) =>
            {
                // completed rises once per new file name, so repeated events for one file count
                // once; fileCount from the walk serves as the total.
                if (lastFileName != e.Filename) completed++;
                lastFileName = e.Filename;
                ReportProgress(fileCount, completed, e.Filename);
                CheckPause();
                CheckCancel();
                if (Aborted) workItem.Abort();
                });
            workItem.OnError += new Cake3.ErrorEventHandler((o, e) =>
            {
                ReportFailed(e.Error.ErrorDescription);
            });

            workItem.Start();
            // Polls every two seconds and leaves the loop only when the item reaches Completed or
            // Aborted.
            while (workItem.Status != CakdirWorkItem.WorkItemStatus.Completed && workItem.Status != CakdirWorkItem.WorkItemStatus.Aborted)
            {
                Thread.Sleep(2000);
            }
            if (workItem.Status == CakdirWorkItem.WorkItemStatus.Aborted)
                ReportFailed("User Abort.");
            else if (workItem.Success)
                ReportMessage("Success.");
            else ReportFailed("Error when extracting.");


        }


        public void Cleanup()
        {
            
        }


        public bool LookupSubDirs
        {
            get;
            set;
        }

        public bool IsTempFiles { get { return true; } }


        public IFileSystemInfoExA SourceEntry { get; set; }

        public FileSystemInfoEx[] DiscoveredEntries { get; private set; }

        public DirectoryInfoEx DiscoveredEntriesBaseDirectory
        {
            get
            {
                return _baseDir;
            }
            set
            {
                // A base is accepted only when it is a file-system directory and SourceEntry is
                // already an archive root, so SourceEntry must be set first. Anything else clears
                // the custom base.
                if (value != null && value.IsFileSystem && SourceEntry is ArchiveInfoExA)
                {
                    _baseDir = value;
                    _customBaseDir = true;
                }
                else
                {
                    _baseDir = null;
                    _customBaseDir = false;
                }
            }
        }
    }
}
