/*
 * Wraps one archive file and lists, tests, extracts and adds to it through the SevenZip library.
 * Each public operation opens its own extractor or compressor and reports through OnMessage and
 * OnProgress. Any exception becomes an OnError event plus a false return, through fail. Masks for
 * List and Extract become anchored, case-insensitive regexes in toRegex, and matches accepts an
 * entry when it or any folder above it matches. Abort sets a flag from another thread that Extract
 * checks between entries and Add checks before compressing; nothing resets it, so an aborted
 * instance stays aborted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SevenZip;

namespace Cake3
{
    /// <summary>
    /// One archive: lists, tests, extracts and adds through the SevenZip API. A failure is raised
    /// as OnError and the call returns false.
    /// </summary>
    public class Cakdir3
    {
        /// <summary>
        /// Volatile so that a write by Abort on one thread is seen by the worker thread running
        /// Extract or Add.
        /// </summary>
        private volatile bool aborted;

        public Cakdir3(string archiveName)
        {
            ArchiveName = archiveName;
            Archive_Contents = new ContentList();
            // With an empty mask list Extract selects no entries, so callers set extractItem.
            // Overwriting is off and full paths are kept; the password starts as "".
            ExtractOptions = new ExtractOptions(archiveName, "", new string[0], false, true);
            // Level 5, no files and an empty password until a caller fills AddOptions.
            AddOptions = new AddOptions(archiveName, new string[0], 5, AddOptions.folderMode.fmCompress, "", true);
        }

        public event ProgressEventHandler OnProgress;
        public event MessageEventHandler OnMessage;
        public event ErrorEventHandler OnError;
        public event ItemListEventHandler OnItemList;

        public string ArchiveName { get; private set; }
        /// <summary>True: List only fills Archive_Contents and raises no OnItemList.</summary>
        public bool InternalList { get; set; }
        /// <summary>Used by Extract; its password also by List and Test.</summary>
        public ExtractOptions ExtractOptions { get; set; }
        public AddOptions AddOptions { get; set; }
        /// <summary>The entries found by the last List.</summary>
        public ContentList Archive_Contents { get; private set; }

        /// <summary>Lists the entries matching mask (see ExtractOptions.extractItem).</summary>
        public bool List(string mask)
        {
            try
            {
                // A single mask; "*" takes every entry, and a folder name such as "docs" also
                // takes everything below it through matches.
                List<Regex> masks = toRegex(new string[] { mask });
                ContentList contents = new ContentList();
                using (SevenZipExtractor extractor = new SevenZipExtractor(ArchiveName, ExtractOptions.password))
                    foreach (ArchiveFileInfo info in extractor.ArchiveFileData.Where(i => matches(masks, i.FileName)))
                    {
                        ContentType item = new ContentType(info);
                        contents.Add(item);
                        if (!InternalList && OnItemList != null)
                            OnItemList(this, new ItemListEventArgs(item));
                    }
                // The listing is swapped in only after the whole archive was read, so a failed
                // List leaves the previous contents in place.
                Archive_Contents = contents;
                return true;
            }
            catch (Exception e)
            {
                return fail(e);
            }
        }

        public bool Test()
        {
            try
            {
                message("Testing " + ArchiveName);
                // A total of 100 makes Completed read directly as a percent: 0 before the check,
                // 100 after it passes.
                progress(ArchiveName, 100, 0);
                using (SevenZipExtractor extractor = new SevenZipExtractor(ArchiveName, ExtractOptions.password))
                    if (!extractor.Check())
                    {
                        // An archive that can't be opened throws here with 7z's reason.
                        int count = extractor.ArchiveFileData.Count;
                        // A check that runs but fails is reported with code 0, unlike exceptions,
                        // which carry their HResult.
                        error(0, "Test failed (damaged data or wrong password): " + ArchiveName);
                        return false;
                    }
                progress(ArchiveName, 100, 100);
                return true;
            }
            catch (Exception e)
            {
                return fail(e);
            }
        }

        /// <summary>
        /// Extracts the entries matching ExtractOptions.extractItem into extractFolder: 7z extracts
        /// them into a staging folder, then each is moved to its place (progress per file).
        /// </summary>
        public bool Extract()
        {
            ExtractOptions options = ExtractOptions;
            // A unique staging folder under the temp path; the finally block removes it on every
            // exit, including an abort, a failure and success.
            string stage = Path.Combine(Path.GetTempPath(), "cake3-" + Guid.NewGuid().ToString("N"));
            try
            {
                message("Extracting " + ArchiveName + " to " + options.extractFolder);
                List<Regex> masks = toRegex(options.extractItem);
                using (SevenZipExtractor extractor = new SevenZipExtractor(ArchiveName, options.password))
                {
                    List<ArchiveFileInfo> items = extractor.ArchiveFileData.Where(i => matches(masks, i.FileName)).ToList();
                    // When the match count equals extractor.FilesCount the whole archive is
                    // extracted in one call; otherwise only the matched names are. With no match
                    // nothing is extracted and the loop below does nothing.
                    if (items.Count == extractor.FilesCount)
                        extractor.ExtractArchive(stage);
                    else if (items.Count > 0)
                        extractor.ExtractFiles(stage, items.Select(i => i.FileName).ToArray());
                    // Folders are left out of the progress total; 3 files and 1 folder report 1/3,
                    // 2/3, 3/3.
                    int files = items.Count(i => !i.IsDirectory), completed = 0;
                    foreach (ArchiveFileInfo item in items)
                    {
                        // Checked before each entry; files already moved stay in extractFolder.
                        if (aborted)
                            return false;
                        // Archive paths separate folders with '\'; converting them makes both the
                        // staging path and the target use the local separator.
                        string name = item.FileName.Replace('\\', Path.DirectorySeparatorChar);
                        // In flat mode "docs\a.txt" and "img\a.txt" both target
                        // extractFolder\a.txt, so the second is skipped or replaces the first
                        // depending on allowOverwrite.
                        string target = Path.Combine(options.extractFolder, options.extractFullPath ? name : Path.GetFileName(name));
                        if (item.IsDirectory)
                        {
                            if (options.extractFullPath)
                                Directory.CreateDirectory(target);
                        }
                        else if (File.Exists(target) && !options.allowOverwrite)
                            message("Skipped, it exists: " + target);
                        else
                        {
                            // The parent is created here because a file's folder entry may be
                            // missing or, in flat mode, never created.
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            // File.Move fails when the target exists, so an allowed overwrite
                            // deletes it first.
                            if (File.Exists(target))
                                File.Delete(target);
                            File.Move(Path.Combine(stage, name), target);
                        }
                        if (!item.IsDirectory)
                            progress(item.FileName, files, ++completed);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return fail(e);
            }
            finally
            {
                if (Directory.Exists(stage))
                    Directory.Delete(stage, true);
            }
        }

        /// <summary>
        /// Adds AddOptions.addFile under archiveFolder (a path inside the archive, "" for its root),
        /// creating the archive (its type by extension) when it is missing or empty.
        /// </summary>
        public bool Add(string archiveFolder)
        {
            AddOptions options = AddOptions;
            try
            {
                // Keys are paths inside the archive and values are disk paths; an archive path
                // produced twice keeps the last disk path.
                Dictionary<string, string> files = new Dictionary<string, string>();
                foreach (string item in options.addFile)
                {
                    string name = Utils.ExtractFileName(item);
                    // For "C:\src\*.txt" name is "*.txt" and folder is "C:\src".
                    string folder = Utils.RemoveSlash(item.Substring(0, item.Length - name.Length));
                    bool wildcard = name.IndexOfAny(new char[] { '*', '?' }) >= 0;
                    string baseFolder = Utils.RemoveSlash(options.baseFolder ?? "");
                    // baseFolder is kept only when the item lies strictly below it (same start in
                    // any case, then a separator). With base "C:\src", item "C:\srcx\a" has 'x' at
                    // index 6, so the item's own folder is used. The length test comes first so
                    // the index is in range.
                    if (baseFolder == "" || item.Length <= baseFolder.Length || "\\/".IndexOf(item[baseFolder.Length]) < 0 ||
                        !item.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                        baseFolder = folder;
                    List<string> entries = new List<string>();
                    // A wildcard matches at any depth below its folder.
                    if (wildcard)
                        entries.AddRange(Directory.GetFileSystemEntries(folder, name, SearchOption.AllDirectories));
                    else
                    {
                        entries.Add(item);
                        if (Directory.Exists(item))
                            entries.AddRange(Directory.GetFileSystemEntries(item, "*", SearchOption.AllDirectories));
                    }
                    // With archiveFolder "", base "C:\src" and entry "C:\src\docs\a.txt", the key
                    // is "\\docs\a.txt", trimmed to "docs\a.txt".
                    foreach (string entry in entries)
                        files[(archiveFolder + "\\" + entry.Substring(baseFolder.Length)).Replace('/', '\\').Trim('\\')] = entry;
                }
                message("Adding " + files.Count + " items to " + ArchiveName);
                progress(ArchiveName, files.Count, 0);
                // The only abort check; once compression starts, Abort does not stop it.
                if (aborted)
                    return false;
                FileInfo archive = new FileInfo(ArchiveName);
                SevenZipCompressor compressor = new SevenZipCompressor()
                {
                    ArchiveFormat = formatOf(archive.Extension),
                    CompressionMode = archive.Exists && archive.Length > 0 ? CompressionMode.Append : CompressionMode.Create,
                    CompressionLevel = (CompressionLevel)options.compressionLevel
                };
                compressor.CompressFileDictionary(files, ArchiveName, options.password);
                // Progress is reported only at 0 and at the full count, with no per-file steps.
                progress(ArchiveName, files.Count, files.Count);
                return true;
            }
            catch (Exception e)
            {
                return fail(e);
            }
        }

        /// <summary>Asks a running Extract / Add to stop before its next step.</summary>
        internal void Abort()
        {
            aborted = true;
        }

        internal bool Aborted
        {
            get { return aborted; }
        }

        private static OutArchiveFormat formatOf(string extension)
        {
            // Case-insensitive; any other extension, "" included, gives 7z.
            switch (extension.ToLowerInvariant())
            {
                case ".zip": return OutArchiveFormat.Zip;
                case ".tar": return OutArchiveFormat.Tar;
                default: return OutArchiveFormat.SevenZip;
            }
        }

        /// <summary>A mask as a regular expression: * and ? are wildcards, '\' or '/' part folders, any case.</summary>
        private static List<Regex> toRegex(IEnumerable<string> masks)
        {
            return masks.Select(mask => new Regex("^" + Regex.Escape(mask.Replace('/', '\\')).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                RegexOptions.IgnoreCase)).ToList();
        }

        /// <summary>True when the entry's path, or a folder above it, matches a mask.</summary>
        private static bool matches(List<Regex> masks, string fileName)
        {
            // Trims one folder level per pass: "docs\sub\a.txt", then "docs\sub", then "docs".
            // With no '\' left, Math.Max gives 0 and the name becomes "", which ends the loop; an
            // empty name matches nothing.
            for (string name = fileName; name != ""; name = name.Substring(0, Math.Max(name.LastIndexOf('\\'), 0)))
                if (masks.Any(mask => mask.IsMatch(name)))
                    return true;
            return false;
        }

        private bool fail(Exception e)
        {
            // The exception's HResult becomes the error code and its message the description.
            error(e.HResult, e.Message);
            return false;
        }

        private void error(int errorCode, string errorDescription)
        {
            // Handlers run on the thread that called the operation.
            if (OnError != null)
                OnError(this, new ErrorEventArgs(new CakError(errorCode, errorDescription)));
        }

        private void message(string text)
        {
            if (OnMessage != null)
                OnMessage(this, new MessageEventArgs(text));
        }

        private void progress(string fileName, int total, int completed)
        {
            if (OnProgress != null)
                OnProgress(this, new ProgressEventArgs(fileName, total, completed));
        }
    }
}
