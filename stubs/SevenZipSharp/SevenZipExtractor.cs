// Replaces SevenZipSharp (a public library) with the part the code calls, over the `7z` program:
// listing, extracting and testing an archive.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace SevenZip
{
    public class SevenZipExtractor : IDisposable
    {
        private readonly string _archiveFullName;
        private readonly string _password;
        private ReadOnlyCollection<ArchiveFileInfo> _archiveFileData;

        public SevenZipExtractor(string archiveFullName)
            : this(archiveFullName, "")
        {
        }

        public SevenZipExtractor(string archiveFullName, string password)
        {
            _archiveFullName = Path.GetFullPath(archiveFullName);
            _password = password ?? "";
        }

        /// <summary>The entries in archive order (read once, with `7z l -slt`).</summary>
        public ReadOnlyCollection<ArchiveFileInfo> ArchiveFileData
        {
            get
            {
                if (_archiveFileData == null)
                    _archiveFileData = readList();
                return _archiveFileData;
            }
        }

        public uint FilesCount
        {
            get { return (uint)ArchiveFileData.Count; }
        }

        public void ExtractArchive(string directory)
        {
            extract(null, "x", "-o" + Path.GetFullPath(directory));
        }

        /// <summary>
        /// Extracts the entries named (paths inside the archive) under directory, each keeping its
        /// archive path; a folder brings its content.
        /// </summary>
        public void ExtractFiles(string directory, params string[] fileNames)
        {
            extract(null, "x", "-o" + Path.GetFullPath(directory), fileNames);
        }

        /// <summary>Tests the archive (`7z t`): false when it can't be opened or any entry fails.</summary>
        public bool Check()
        {
            string text, errors;
            return SevenZipProgram.Run(null, null, out text, out errors,
                "t", "-y", "-bd", "-p" + _password, "--", _archiveFullName) == 0;
        }

        public void Dispose()
        {
        }

        private void extract(Stream output, string command, string target, params string[] fileNames)
        {
            List<string> args = new List<string>() { command, "-y", "-bd", "-spd", "-p" + _password, target, "--", _archiveFullName };
            foreach (string fileName in fileNames ?? new string[0])
                args.Add(SevenZipProgram.EntryName(fileName));
            string text, errors;
            if (SevenZipProgram.Run(null, output, out text, out errors, args.ToArray()) != 0)
                throw SevenZipProgram.ReadFailure(errors);
        }

        /// <summary>
        /// Parses the `7z l -slt` report: after the "----------" line, one block of "Key = value"
        /// lines per entry, blocks parted by an empty line.
        /// </summary>
        private ReadOnlyCollection<ArchiveFileInfo> readList()
        {
            string text, errors;
            if (SevenZipProgram.Run(null, null, out text, out errors,
                "l", "-slt", "-y", "-p" + _password, "--", _archiveFullName) != 0)
                throw SevenZipProgram.ReadFailure(errors);

            List<ArchiveFileInfo> list = new List<ArchiveFileInfo>();
            Dictionary<string, string> block = new Dictionary<string, string>();
            bool entries = false;
            foreach (string line in (text + "\n\n").Replace("\r", "").Split('\n'))
            {
                if (!entries)
                    entries = line == "----------";
                else if (line == "")
                {
                    if (block.Count > 0)
                        list.Add(toFileInfo(list.Count, block));
                    block.Clear();
                }
                else
                {
                    int split = line.IndexOf(" = ");
                    if (split > 0)
                        block[line.Substring(0, split)] = line.Substring(split + 3);
                    else if (line.EndsWith(" ="))
                        block[line.Substring(0, line.Length - 2)] = "";
                }
            }
            return list.AsReadOnly();
        }

        private ArchiveFileInfo toFileInfo(int index, Dictionary<string, string> block)
        {
            string value;
            ArchiveFileInfo info = new ArchiveFileInfo();
            info.Index = index;
            // A bzip2 / xz stream has no name: 7-Zip names it after the archive.
            info.FileName = block.TryGetValue("Path", out value) ? value.Replace('/', '\\') : Path.GetFileNameWithoutExtension(_archiveFullName);
            ulong size;
            if (block.TryGetValue("Size", out value) && ulong.TryParse(value, out size))
                info.Size = size;
            DateTime time;
            if (block.TryGetValue("Modified", out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out time))
                info.LastWriteTime = time;
            uint crc;
            if (block.TryGetValue("CRC", out value) && uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out crc))
                info.Crc = crc;
            // Zip reports "Folder = +"; 7z only the attributes ("D ..." on Windows, "drwx..." as Unix mode).
            string attributes = block.TryGetValue("Attributes", out value) ? value : "";
            info.IsDirectory = (block.TryGetValue("Folder", out value) && value == "+") ||
                attributes.Split(' ')[0].Contains("D") || attributes.Contains(" d");
            info.Encrypted = block.TryGetValue("Encrypted", out value) && value == "+";
            return info;
        }
    }
}
