// Replaces SevenZipSharp (a public library) with the part the code calls, over the `7z` program:
// one entry of an archive listing.
using System;

namespace SevenZip
{
    public struct ArchiveFileInfo
    {
        /// <summary>Position of the entry in the archive listing.</summary>
        public int Index { get; internal set; }
        /// <summary>Path inside the archive with '\' separators, as 7-Zip reports it on Windows.</summary>
        public string FileName { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
        public ulong Size { get; internal set; }
        public uint Crc { get; internal set; }
        public bool IsDirectory { get; internal set; }
        public bool Encrypted { get; internal set; }
    }
}
