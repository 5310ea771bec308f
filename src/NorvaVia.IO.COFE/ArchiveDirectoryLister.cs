/*
 * Lists and edits archive files as folders through Cake3's Cakdir3 and a SevenZipCompressor. Reads
 * go through contentsOf, which uses the one shared Cakdir3 of each archive path and lists again
 * only when the file's write time or length has changed; SevenZipDirectoryLister helpers then turn
 * that flat listing into folder contents or existence checks. Writes (add, modify) use a fresh
 * Cakdir3 or compressor, borrow the password from the shared Cakdir3's ExtractOptions, then
 * refresh the archive file and call removeExpanded. Register plugs the lister and
 * ArchiveWorkProvider into their libraries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cake3;
using SevenZip;
using NorvaVia.IO.COFE.SevenZip;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// Serves archive files as folders through the Cake3 kit, one Cakdir3 per archive file (it keeps
    /// the archive's password and its last listing): lists, parses paths inside an archive, expands
    /// entries to their temp paths, creates archives by extension, puts, deletes and renames entries.
    /// </summary>
    public class ArchiveDirectoryLister : IDirectoryLister
    {
        /// <summary>
        /// The instance that Register installs and that contentsOf asks for Cakdir3s.
        /// </summary>
        public static ArchiveDirectoryLister Instance = new ArchiveDirectoryLister();

        /// <summary>
        /// Keyed by the archive file's full path, ignoring case, so two spellings of one path share
        /// one Cakdir3 and its password.
        /// </summary>
        static Dictionary<string, Cakdir3> cakdirs = new Dictionary<string, Cakdir3>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>The write time and length of each archive file when its Cakdir3 last listed it.</summary>
        static Dictionary<Cakdir3, Tuple<DateTime, long>> listed = new Dictionary<Cakdir3, Tuple<DateTime, long>>();

        /// <summary>
        /// Set only after both registrations, so later calls to Register do nothing.
        /// </summary>
        static bool _registered = false;
        public static void Register()
        {
            if (!_registered)
            {
                DirectoryListerLibrary.Register(Instance);
                WorkSpawnerExA.RegisterProvider(ArchiveWorkProvider.Instance);
                _registered = true;
            }
        }

        #region Statics
        /// <summary>The Cakdir3 of the archive's file, made once.</summary>
        public Cakdir3 getCakdir(ArchiveInfoExA archive)
        {
            string path = archive.RootFile.FullName;
            lock (cakdirs)
            {
                Cakdir3 cakdir;
                // Lookup and insert happen under one lock, so two threads asking for the same path
                // get the same Cakdir3.
                if (!cakdirs.TryGetValue(path, out cakdir))
                    cakdirs[path] = cakdir = new Cakdir3(path);
                return cakdir;
            }
        }

        /// <summary>Runs a Cakdir3 job; IOException with the error it raised when the job fails.</summary>
        static void run(Cakdir3 cakdir, Func<Cakdir3, bool> job)
        {
            // Kept when the job returns false without raising OnError.
            string error = "failed";
            // Each OnError overwrites error, so the message thrown is the last one raised during
            // the job.
            Cake3.ErrorEventHandler handler = (s, e) => error = e.Error.ErrorDescription;
            cakdir.OnError += handler;
            // The finally removes the handler even when the job throws, so handlers do not pile up
            // on a shared Cakdir3.
            try
            {
                if (!job(cakdir)) throw new IOException(cakdir.ArchiveName + ": " + error);
            }
            finally { cakdir.OnError -= handler; }
        }

        /// <summary>The archive's entries, listed again once the archive file changed.</summary>
        static List<ContentType> contentsOf(ArchiveInfoExA archive)
        {
            Cakdir3 cakdir = Instance.getCakdir(archive);
            // Listing and reading Archive_Contents for one archive happen under its Cakdir3's
            // lock.
            lock (cakdir)
            {
                FileInfo file = new FileInfo(cakdir.ArchiveName);
                // A missing file records length -1, so it never matches the state of an existing
                // file, even an empty one; an add that grows the file from 1200 to 1350 bytes
                // forces a new listing.
                Tuple<DateTime, long> state = Tuple.Create(file.LastWriteTimeUtc, file.Exists ? file.Length : -1);
                Tuple<DateTime, long> last;
                // Tuples compare by value; the first call for a Cakdir3 has no entry and always
                // lists.
                if (!listed.TryGetValue(cakdir, out last) || !last.Equals(state))
                {
                    cakdir.InternalList = true;
                    run(cakdir, c => c.List("*"));
                    // Recorded only after run succeeded; when it throws, nothing is stored and the
                    // next call lists again.
                    listed[cakdir] = state;
                }
                return cakdir.Archive_Contents;
            }
        }

        /// <summary>Adds a file or folder on disk under archiveFolder, its path inside taken below baseFolder.</summary>
        void add(ArchiveInfoExA archive, string archiveFolder, string baseFolder, string file)
        {
            // A new Cakdir3 carries the AddOptions, so the shared one keeps its ExtractOptions and
            // listing.
            Cakdir3 cakdir = new Cakdir3(archive.RootFile.FullName);
            cakdir.AddOptions = new AddOptions(cakdir.ArchiveName, new string[] { file }, 5, AddOptions.folderMode.fmCompress,
                getCakdir(archive).ExtractOptions.password, true) { baseFolder = baseFolder };
            run(cakdir, c => c.Add(SevenZipDirectoryLister.normalize(archiveFolder)));
            // After the refresh the file's write time or length differs, so the next contentsOf
            // lists the archive again.
            archive.RootFile.Refresh();
            SevenZipDirectoryLister.removeExpanded(archive);
        }

        /// <summary>Renames (or, for null, deletes) entries given by their index in the listing.</summary>
        static void modify(ArchiveInfoExA archive, Dictionary<int, string> names)
        {
            // Keys are positions in the contentsOf listing taken just before; a null value deletes
            // that entry.
            new SevenZipCompressor().ModifyArchive(archive.RootFile.FullName, names);
            archive.RootFile.Refresh();
            SevenZipDirectoryLister.removeExpanded(archive);
        }
        #endregion

        #region IDirectoryLister Members
        public IEnumerable<FileSystemInfoExA> List(IVirtualDirectoryInfoExA parent, bool refresh)
        {
            // listFolder gets selectors for an entry's name and folder flag, the folder's relative
            // path, and factories for folder and file items.
            return SevenZipDirectoryLister.listFolder(contentsOf(CAKETools.getArchiveRoot(parent)), ct => ct.fileName, ct => ct.folder, parent.RelativePath,
                name => new ArchiveDirectoryInfoExA(parent, name), ct => new ArchiveFileInfoExA(parent, ct));
        }

        public bool Exists(IVirtualFileSystemInfoExA item)
        {
            ArchiveInfoExA archive = CAKETools.getArchiveRoot(item);
            // A missing archive file gives false before any listing is tried.
            return archive.RootFile.Exists && SevenZipDirectoryLister.entryExists(contentsOf(archive), ct => ct.fileName, ct => ct.folder, item);
        }

        /// <summary>Extracts the entry (a folder with its tree, the archive with all) so that it lies at its TempPath.</summary>
        public void Expand(IVirtualFileSystemInfoExA item)
        {
            ArchiveInfoExA archive = CAKETools.getArchiveRoot(item);
            string path = SevenZipDirectoryLister.normalize(item.RelativePath);
            Cakdir3 cakdir = new Cakdir3(archive.RootFile.FullName);
            // An empty path means the archive itself, so the mask "*" extracts every entry into
            // the archive's TempPath.
            cakdir.ExtractOptions = new ExtractOptions(cakdir.ArchiveName, archive.TempPath, new string[] { path == "" ? "*" : path }, true, true)
                { password = getCakdir(archive).ExtractOptions.password };
            run(cakdir, c => c.Extract());
            // A folder with no entries extracts nothing, so its temp folder is created here.
            if (item is IDirectoryInfoExA) Directory.CreateDirectory(item.TempPath);
        }

        public IVirtualFileSystemInfoExA CreateFile(IVirtualFileSystemInfoExA parent, string name)
        {
            // Only builds the item; nothing is written into the archive.
            return new ArchiveFileInfoExA(Path.Combine(parent.ParseName, name), Path.Combine(parent.RelativePath, name), DateTime.Now, 0, 0);
        }

        public IVirtualDirectoryInfoExA CreateDirectory(IVirtualDirectoryInfoExA parent, string dir)
        {
            // The folder is created in an empty staging folder and added with the stage as
            // baseFolder, so dir "new" under parent "docs" lands as docs\new; the stage is deleted
            // in every case.
            string stage = COFETools.NewTempPath();
            try
            {
                add(CAKETools.getArchiveRoot(parent), parent.RelativePath, stage, Directory.CreateDirectory(Path.Combine(stage, dir)).FullName);
            }
            finally { Directory.Delete(stage, true); }
            return new ArchiveDirectoryInfoExA(parent, dir);
        }

        /// <summary>Creates an empty archive (zip, 7z) named dir in parent; null for other types.</summary>
        public IVirtualDirectoryInfoExA CreateVirtualDirectory(IDirectoryInfoExA parent, string dir, string type)
        {
            // "ZIP" becomes "zip"; a name "a" becomes "a.zip", while "a.ZIP" keeps its own
            // extension.
            type = type.ToLowerInvariant();
            if (type != "zip" && type != "7z") return null;
            if (!dir.EndsWith("." + type, StringComparison.InvariantCultureIgnoreCase)) dir += "." + type;
            string path = Path.Combine(parent.FullName, dir);
            // An existing file is not overwritten; it is wrapped as it is.
            if (!File.Exists(path)) SevenZipDirectoryLister.writeEmptyArchive(path);
            return new ArchiveInfoExA(new FileInfoExA(path));
        }

        public void Rename(IVirtualFileSystemInfoExA item, string newName)
        {
            ArchiveInfoExA archive = CAKETools.getArchiveRoot(item);
            string path = SevenZipDirectoryLister.normalize(item.RelativePath);
            // The new path stays in the same folder: for a folder "old" renamed "new", the entry
            // "old\f.txt" becomes "new\f.txt", its part after path kept.
            string newPath = SevenZipDirectoryLister.normalize(Path.Combine(PathEx.GetDirectoryName(path), newName));
            List<ContentType> contents = contentsOf(archive);
            Dictionary<int, string> names = new Dictionary<int, string>();
            // Each entry at or under path is renamed, so renaming a folder moves its whole tree.
            for (int i = 0; i < contents.Count; i++)
            {
                string entry = SevenZipDirectoryLister.normalize(contents[i].fileName);
                if (SevenZipDirectoryLister.isAtOrUnder(entry, path))
                    names[i] = newPath + entry.Substring(path.Length);
            }
            modify(archive, names);
            // Watchers get the new item and the old parse name.
            FileSystemWatcherLibrary.notifyRenamed(this, FileSystemInfoExA.FromStringParse(Path.Combine(PathEx.GetDirectoryName(item.ParseName), newName)), item.ParseName);
        }

        /// <summary>Adds a file or a folder tree (from disk, or expanded from another archive) into the archive folder dir.</summary>
        public string Put(IVirtualDirectoryInfoExA dir, IFileSystemInfoExA item, bool raiseAlert)
        {
            string source = item.FullName;
            // The source's own folder is the base, so the entry lands under dir with the item's
            // name.
            add(CAKETools.getArchiveRoot(dir), dir.RelativePath, Path.GetDirectoryName(source), source);
            string newPath = Path.Combine(dir.ParseName, item.Name);
            if (raiseAlert)
                FileSystemWatcherLibrary.notifyCreated(this, FileSystemInfoExA.FromStringParse(newPath));
            return newPath;
        }

        public void Delete(IVirtualFileSystemInfoExA item, bool raiseAlert)
        {
            ArchiveInfoExA archive = CAKETools.getArchiveRoot(item);
            string path = SevenZipDirectoryLister.normalize(item.RelativePath);
            List<ContentType> contents = contentsOf(archive);
            Dictionary<int, string> names = new Dictionary<int, string>();
            // Each entry at or under path is marked null, so deleting a folder removes its whole
            // tree.
            for (int i = 0; i < contents.Count; i++)
                if (SevenZipDirectoryLister.isAtOrUnder(SevenZipDirectoryLister.normalize(contents[i].fileName), path))
                    names[i] = null;
            modify(archive, names);
            if (raiseAlert)
                FileSystemWatcherLibrary.notifyDeleted(this, item);
        }

        /// <summary>An archive file's path, or a path inside one, parses to its entry; other paths give null.</summary>
        public FileSystemInfoExA ParseDisplayName(string displayName)
        {
            string prefix = SevenZipDirectoryLister.archivePrefix(displayName);
            // A path that holds no archive file is not handled by this lister.
            if (prefix == null) return null;
            ArchiveInfoExA archive = new ArchiveInfoExA(new FileInfoExA(prefix));
            // Backslashes around the rest are trimmed; an empty rest means the archive itself.
            string rest = displayName.Substring(prefix.Length).Trim('\\');
            return rest == "" ? archive : FileSystemInfoExA.FromStringIterate(archive, rest);
        }

        public FileSystemInfoExA ConvertItem(FileSystemInfoExA item)
        {
            // Only a file whose name is an archive's becomes an ArchiveInfoExA; any other item
            // gives null.
            return (item is FileInfoExA && SevenZipDirectoryLister.IsArchive(item.Name)) ? new ArchiveInfoExA((FileInfoExA)item) : null;
        }

        public FileSystemInfoExA[] AppendItems(DirectoryInfoExA parent)
        {
            // Adds no extra items to folders on disk.
            return new FileSystemInfoExA[] { };
        }
        #endregion
    }
}
