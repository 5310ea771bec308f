// Replaces SevenZipSharp (a public library) with the part the code calls, over the `7z` program:
// creating, updating and modifying archives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SevenZip
{
    public enum OutArchiveFormat { SevenZip, Zip, Tar }

    /// <summary>Create replaces an existing archive; Append updates it.</summary>
    public enum CompressionMode { Create, Append }

    public enum CompressionLevel { None = 0, Fast = 1, Low = 3, Normal = 5, High = 7, Ultra = 9 }

    public class SevenZipCompressor
    {
        private static readonly string[] formatSwitches = { "-t7z", "-tzip", "-ttar" };

        public SevenZipCompressor()
        {
            ArchiveFormat = OutArchiveFormat.SevenZip;
            CompressionMode = CompressionMode.Create;
            CompressionLevel = CompressionLevel.Normal;
        }

        public OutArchiveFormat ArchiveFormat { get; set; }
        public CompressionMode CompressionMode { get; set; }
        public CompressionLevel CompressionLevel { get; set; }

        /// <summary>
        /// Adds each file (value) under its path inside the archive (key, like "dir/sub/f.txt"); a
        /// folder as value gives an empty folder entry.
        /// </summary>
        public void CompressFileDictionary(Dictionary<string, string> fileDictionary, string archiveName, string password)
        {
            // The files are staged under their inner paths and added from the staging folder, so
            // 7z keeps those paths.
            string stage = Path.Combine(Path.GetTempPath(), "sevenzip-" + Guid.NewGuid().ToString("N"));
            try
            {
                foreach (KeyValuePair<string, string> pair in fileDictionary)
                {
                    string target = Path.Combine(stage, SevenZipProgram.EntryName(pair.Key.Replace('/', '\\')).TrimStart(Path.DirectorySeparatorChar));
                    if (Directory.Exists(pair.Value))
                        Directory.CreateDirectory(target);
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(pair.Value, target, true);
                    }
                }
                Directory.CreateDirectory(stage);
                compress(stage, archiveName, password, Directory.GetFileSystemEntries(stage).Select(e => Path.GetFileName(e)));
            }
            finally
            {
                if (Directory.Exists(stage))
                    Directory.Delete(stage, true);
            }
        }

        /// <summary>
        /// Renames the entries at the given indexes (of the archive listing) to the new names, or
        /// deletes those whose new name is null.
        /// </summary>
        public void ModifyArchive(string archiveName, Dictionary<int, string> newFileNames)
        {
            archiveName = Path.GetFullPath(archiveName);
            List<string> deleted = new List<string>() { "d", "-y", "-bd", "-spd", "--", archiveName };
            List<string> renamed = new List<string>() { "rn", "-y", "-bd", "--", archiveName };
            using (SevenZipExtractor extractor = new SevenZipExtractor(archiveName))
                foreach (KeyValuePair<int, string> pair in newFileNames)
                {
                    string name = SevenZipProgram.EntryName(extractor.ArchiveFileData[pair.Key].FileName);
                    if (pair.Value == null)
                        deleted.Add(name);
                    else renamed.AddRange(new string[] { name, SevenZipProgram.EntryName(pair.Value) });
                }
            if (deleted.Count > 6)
                run(null, deleted);
            if (renamed.Count > 5)
                run(null, renamed);
        }

        private void compress(string workingDirectory, string archiveName, string password, IEnumerable<string> names)
        {
            // Given no name, 7z would add its whole working folder.
            if (!names.Any())
                return;
            archiveName = Path.GetFullPath(archiveName);
            if (CompressionMode == CompressionMode.Create && File.Exists(archiveName))
                File.Delete(archiveName);
            List<string> args = new List<string>() { "a", "-y", "-bd", formatSwitches[(int)ArchiveFormat], "-mx" + (int)CompressionLevel };
            // An empty -p would make 7z ask for a password.
            if (!string.IsNullOrEmpty(password))
                args.Add("-p" + password);
            args.Add("--");
            args.Add(archiveName);
            args.AddRange(names);
            run(workingDirectory, args);
        }

        private static void run(string workingDirectory, List<string> args)
        {
            string text, errors;
            if (SevenZipProgram.Run(workingDirectory, null, out text, out errors, args.ToArray()) != 0)
                throw new CompressionFailedException(errors);
        }
    }
}
