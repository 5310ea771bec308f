/*
 * Provides the base classes for folders and files inside an archive. Folder attributes and times
 * come from the root archive. File times and sizes come from an FBFileData snapshot. Both report
 * read-only whenever the root archive cannot be written. getFileName and constructParent split a
 * parse name, so a subclass can rebuild its parent by parsing the parent path through the
 * registered listers. A file's FBFileData is kept through serialization under the key
 * "FBFileData".
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace NorvaVia.IO.COFE
{
    /// <summary>The data of a file inside an archive, as its listing gives it.</summary>
    [Serializable]
    public class FBFileData
    {
        /// <summary>
        /// One FileTime serves as the file's creation, last write and last access time.
        /// </summary>
        public DateTime FileTime { get; private set; }
        public long Length { get; private set; }
        public string CRC { get; private set; }
        public bool Encrypted { get; private set; }

        public FBFileData(DateTime fileTime, long length, string crc, bool encrypted)
        {
            FileTime = fileTime; Length = length; CRC = crc; Encrypted = encrypted;
        }
    }

    /// <summary>A folder inside a file-based folder (an archive).</summary>
    [Serializable]
    public abstract class FileBasedDirectoryInfoExA : VirtualDirectoryInfoExA
    {
        protected FileBasedDirectoryInfoExA(IDirectoryInfoExA parent, string name) : base(parent, name) { }

#pragma warning disable 612, 618
        protected FileBasedDirectoryInfoExA(string parseName, string relativePath, bool hasSubFolder, bool refreshed)
            : base(parseName, relativePath, hasSubFolder, refreshed) { }
#pragma warning restore 612, 618

        protected FileBasedDirectoryInfoExA(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public FileBasedInfoExA RootArchive { get { return FileBasedInfoExA.getRootArchive(this); } }

        protected override FileAttributes getAttributes()
        {
            // The root archive is asked on each read, so read-only follows its current
            // writability; the Directory flag is always set.
            return RootArchive.CanWrite ? FileAttributes.Directory : FileAttributes.Directory | FileAttributes.ReadOnly;
        }

        protected override DateTime getCreationTime() { return RootArchive.CreationTime; }
        protected override DateTime getLastWriteTime() { return RootArchive.LastWriteTime; }
        protected override DateTime getLastAccessTime() { return RootArchive.LastAccessTime; }

        public override void Create()
        {
            // Creation goes through the parent folder's CreateDirectory; an existing folder is
            // left alone.
            if (!Exists) Parent.CreateDirectory(Name);
        }

        /// <summary>The last part of a parse name.</summary>
        internal static string getFileName(string parseName)
        {
            return PathEx.GetFileName(parseName);
        }

        /// <summary>The archive or archive folder a parse name sits in; IOException when it is none.</summary>
        internal static IVirtualDirectoryInfoExA constructParent(string parseName)
        {
            // Example: for a parse name of the form archive\dir\file, the path archive\dir is
            // parsed. It must come back as an archive or as a folder inside one; anything else
            // raises IOException with that path.
            string parentPath = PathEx.GetDirectoryName(parseName);
            IFileSystemInfoExA parent = FileSystemInfoExA.FromStringParse(parentPath);
            if (parent is FileBasedInfoExA || parent is FileBasedDirectoryInfoExA)
                return (IVirtualDirectoryInfoExA)parent;
            throw new IOException(parentPath + " is not an Archive directory!");
        }
    }

    /// <summary>A file inside a file-based folder (an archive): its data comes from the listing, its content from TempPath once expanded.</summary>
    [Serializable]
    public abstract class FileBasedFileInfoExA : VirtualFileSystemInfoExA, IVirtualFileInfoExA
    {
        /// <summary>
        /// _data stays null until init runs. Length, CRC and the three times read it directly, so a
        /// subclass must call init before they are used.
        /// </summary>
        FBFileData _data;

        protected FileBasedFileInfoExA(IDirectoryInfoExA parent, string name) : base(parent, name, false) { }
        protected FileBasedFileInfoExA(string parseName, string relativePath) : base(parseName, relativePath) { }
        protected FileBasedFileInfoExA(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key must match the one GetObjectData writes.
            _data = (FBFileData)info.GetValue("FBFileData", typeof(FBFileData));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base values are written along with FBFileData, so the serialization constructor
            // can restore both.
            base.GetObjectData(info, context);
            info.AddValue("FBFileData", _data);
        }

        protected void init(FBFileData data) { _data = data; }

        public FileBasedInfoExA RootArchive { get { return FileBasedInfoExA.getRootArchive(this); } }
        public long Length { get { return _data.Length; } }
        public string CRC { get { return _data.CRC; } }

        protected override FileAttributes getAttributes()
        {
            // A file is Normal when the root archive is writable and ReadOnly otherwise, with no
            // other flags.
            return RootArchive.CanWrite ? FileAttributes.Normal : FileAttributes.ReadOnly;
        }

        /// <summary>
        /// All three time hooks return the same listing time.
        /// </summary>
        protected override DateTime getCreationTime() { return _data.FileTime; }
        protected override DateTime getLastWriteTime() { return _data.FileTime; }
        protected override DateTime getLastAccessTime() { return _data.FileTime; }

        public FileStreamEx OpenRead() { return Open(FileMode.Open, FileAccess.Read); }
        /// <summary>
        /// Every other Open overload, and AppendText and OpenText, end up here with a FileStreamEx
        /// on FullName.
        /// </summary>
        public FileStreamEx Open(FileMode mode, FileAccess access) { return new FileStreamEx(FullName, mode, access); }
        public FileStreamEx Open(FileMode mode) { return Open(mode, FileAccess.ReadWrite); }
        public FileStreamEx Open() { return Open(FileMode.Open, FileAccess.ReadWrite); }
        public FileStreamEx Create() { return Open(FileMode.Create, FileAccess.ReadWrite); }
        /// <summary>
        /// The writer takes over the stream, so disposing the writer closes it.
        /// </summary>
        public StreamWriter AppendText() { return new StreamWriter(Open(FileMode.Append, FileAccess.Write)); }
        public StreamReader OpenText() { return new StreamReader(OpenRead()); }
    }
}
