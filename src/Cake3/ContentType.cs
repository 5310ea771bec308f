using System;
using System.Collections.Generic;
using SevenZip;

namespace Cake3
{
    /// <summary>One entry of an archive listing.</summary>
    public class ContentType
    {
        /// <summary>Path inside the archive, '\' between folders.</summary>
        public string fileName;
        public DateTime fileTime;
        public uint fileSize;
        public uint fileCRC;
        public bool folder;
        public bool encrypted;

        internal ContentType(ArchiveFileInfo info)
        {
            fileName = info.FileName;
            fileTime = info.LastWriteTime;
            fileSize = (uint)info.Size;
            fileCRC = info.Crc;
            folder = info.IsDirectory;
            encrypted = info.Encrypted;
        }
    }

    /// <summary>The entries of the last listing, folders included.</summary>
    public class ContentList : List<ContentType>
    {
        public int TotalCount { get { return Count; } }
    }
}
