using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Tools;
using System.Linq;
using SevenZip;

namespace NorvaVia.IO.COFE.SevenZip.Work
{
    /// <summary>Extracts an archive, or a folder inside one, to a new temp folder: DiscoveredEntries are its contents there.</summary>
    public class SevenZipDiscoverWork : ExAWorkBase, IDiscoverWork
    {
        string _tempPath;

        public SevenZipDiscoverWork(int id) : base(id) { }

        public IFileSystemInfoExA SourceEntry
        {
            // Setting SourceEntry leaves Source with exactly this one entry.
            get { return Source[0]; }
            set { Source = new IFileSystemInfoExA[] { value }; CurrentSource = value; Title = "Extract " + value.Label; }
        }

        public FileSystemInfoEx[] DiscoveredEntries { get; private set; }
        public DirectoryInfoEx DiscoveredEntriesBaseDirectory { get; private set; }

        protected override void DoWork()
        {
            // The cast fails when the entry is not inside a 7-Zip archive.
            SevenZipInfoExA archive = (SevenZipInfoExA)COFETools.getDirectoryRoot(SourceEntry, true);
            // An empty relative path means the whole archive is extracted, otherwise only that
            // path.
            string relativePath = (SourceEntry as IVirtualFileSystemInfoExA).RelativePath.Trim('\\', '/');
            // Every run gets a new temp folder, which Cleanup removes.
            _tempPath = COFETools.NewTempPath();
            ReportStart();
            using (SevenZipExtractor extractor = new SevenZipExtractor(archive.RootFile.FullName, SevenZipDirectoryLister.getPassword(archive)))
            {
                if (relativePath == "") extractor.ExtractArchive(_tempPath);
                else extractor.ExtractFiles(_tempPath, relativePath);
            }
            DirectoryInfoEx folder = new DirectoryInfoEx(Path.Combine(_tempPath, relativePath.Replace('\\', Path.DirectorySeparatorChar)));
            // Made in case extraction wrote nothing there, so the enumeration below does not fail
            // on an empty folder.
            Directory.CreateDirectory(folder.FullName);
            // A folder's entries are taken below its parent, so that they keep the folder's name.
            DiscoveredEntriesBaseDirectory = relativePath == "" ? folder : new DirectoryInfoEx(Path.GetDirectoryName(folder.FullName));
            DiscoveredEntries = folder.EnumerateFileSystemInfos("*").ToArray();
            ReportCompleted();
        }

        public void Cleanup()
        {
            // Removes the whole temp folder with all it holds; it does nothing before DoWork or
            // when called again.
            if (_tempPath != null && Directory.Exists(_tempPath)) Directory.Delete(_tempPath, true);
        }
    }

    /// <summary>Adds files on disk (SourceEntries) into an archive folder (Destination), asking before replacing an entry.</summary>
    public class SevenZipTransferWork : ExAWorkBase, ITransferWork
    {
        public SevenZipTransferWork(int id) : base(id) { }

        public IDirectoryInfoExA Destination { get { return Target; } set { Target = value; } }
        public TransferMode TransferMode { get; set; }
        public FileSystemInfoEx[] SourceEntries { get; set; }
        public DirectoryInfoEx SourceEntriesBaseDirectory { get; set; }

        protected override void DoWork()
        {
            SevenZipInfoExA archive = (SevenZipInfoExA)COFETools.getDirectoryRoot(Destination, true);
            string folder = (Destination as IVirtualFileSystemInfoExA).RelativePath;
            Title = "Add to " + archive.Label;
            ReportStart();
            Dictionary<string, string> files = new Dictionary<string, string>();
            List<FileSystemInfoEx> put = new List<FileSystemInfoEx>();
            for (int i = 0; i < SourceEntries.Length; i++)
            {
                FileSystemInfoEx entry = SourceEntries[i];
                // The path below the base folder: base "C:\in" and entry "C:\in\sub\a.txt" give
                // "sub\a.txt"; every entry must lie under SourceEntriesBaseDirectory.
                string relativePath = entry.FullName.Substring(SourceEntriesBaseDirectory.FullName.Length).Trim(Path.DirectorySeparatorChar, '\\');
                IFileSystemInfoExA existing = Destination[relativePath];
                // Any answer but Overwrite skips the entry: it is neither added nor passed on for
                // removal.
                if (existing != null && AskOverwrite(entry, existing) != OverwriteMode.Overwrite)
                    continue;
                CheckCancel();
                // An abort here returns before the archive is written, so the archive and the
                // sources stay as they were.
                if (Aborted) return;
                SevenZipDirectoryLister.addTree(files, Path.Combine(folder, relativePath), entry.FullName);
                put.Add(entry);
                ReportProgress(SourceEntries.Length, i + 1, entry.FullName);
            }
            // All files are written in one putFiles call after the loop; when everything was
            // skipped the archive is not touched.
            if (files.Count > 0)
                SevenZipDirectoryLister.Instance.putFiles(archive, files);
            // Only the entries actually added are passed, so skipped ones are never removed.
            TransferWorkExA.removeSources(TransferMode, put);
            ReportCompleted();
        }
    }

    /// <summary>Tests each selected archive; a damaged one fails the work with a message.</summary>
    public class SevenZipTestWork : ExAWorkBase
    {
        public SevenZipTestWork(int id, IFileSystemInfoExA[] items) : base(id, items)
        {
            WorkType = WorkType.Assessment;
            Title = COFETools.FormatString("Test {0}", items);
        }

        protected override void DoWork()
        {
            ReportStart();
            // Several items of one archive test it once, as Distinct goes by parse name; items not
            // in a 7-Zip archive are left out.
            SevenZipInfoExA[] archives = Source.Select(item => COFETools.getDirectoryRoot(item, true) as SevenZipInfoExA).Where(a => a != null).Distinct().ToArray();
            for (int i = 0; i < archives.Length; i++)
            {
                CurrentSource = archives[i];
                // A damaged archive is reported and the loop goes on with the next one.
                using (SevenZipExtractor extractor = new SevenZipExtractor(archives[i].RootFile.FullName, SevenZipDirectoryLister.getPassword(archives[i])))
                    if (!extractor.Check())
                        ReportFailed(archives[i].Name + " is damaged or its password is wrong.");
                    else
                        ReportMessage(archives[i].Name + " is OK.");
                ReportProgress(archives.Length, i + 1, archives[i].ParseName);
            }
            ReportCompleted();
        }
    }
}
