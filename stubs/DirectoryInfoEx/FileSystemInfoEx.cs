// Replacement for the shell library DirectoryInfoEx (FileSystemInfoEx, DirectoryInfoEx, FileInfoEx,
// FileStreamEx, FileEx, PathEx, Helper, and ShellDll.PIDL): the members the code calls, over plain
// System.IO folders and files.
using System.Collections.Generic;
using ShellDll;

namespace System.IO
{
    public abstract class FileSystemInfoEx
    {
        protected FileSystemInfo info;

        protected FileSystemInfoEx(FileSystemInfo info) { this.info = info; }

        public string Name { get { return info.Name.Length == 0 ? info.FullName : info.Name; } }
        public virtual string Label { get { return Name; } }
        public string FullName { get { return info.FullName; } }
        public string ParseName { get { return info.FullName; } }
        public bool Exists { get { info.Refresh(); return info.Exists; } }
        public FileAttributes Attributes { get { return info.Attributes; } }
        public DateTime CreationTime { get { return info.CreationTime; } }
        public DateTime LastWriteTime { get { return info.LastWriteTime; } }
        public DateTime LastAccessTime { get { return info.LastAccessTime; } }
        public PIDL PIDL { get { return new PIDL(FullName); } }
        public PIDL PIDLRel { get { return new PIDL(Name); } }
        /// <summary>Whether the entry is on the file system (not a shell-only item): here every entry is.</summary>
        public bool IsFileSystem { get { return true; } }

        /// <summary>
        /// This stub follows the file system: a drive root gives null, and the Desktop gives its
        /// folder on disk, while the library walks the shell namespace, where the Desktop is the
        /// top and has no parent.
        /// </summary>
        public DirectoryInfoEx Parent
        {
            get
            {
                string parent = Path.GetDirectoryName(FullName);
                return string.IsNullOrEmpty(parent) ? null : new DirectoryInfoEx(parent);
            }
        }

        public void Refresh() { info.Refresh(); }
        public abstract void Delete();
    }

    public class DirectoryInfoEx : FileSystemInfoEx
    {
        public enum DirectoryTypeEnum
        {
            RegularDirectory, Directory, Root, Desktop, Special, Virtual, Archive, Library, Collection,
            ParentLinkCollection, WebFolder, Workstation, DownloadsDirectory, MusicDirectory, PicturesDirectory, VideosDirectory
        }

        /// <summary>The user's Desktop folder, made once if it is missing.</summary>
        static readonly string desktopPath = System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName;

        public static DirectoryInfoEx DesktopDirectory
        {
            get { return new DirectoryInfoEx(desktopPath); }
        }

        public DirectoryInfoEx(string path) : base(new DirectoryInfo(path)) { }
        public DirectoryInfoEx(Environment.SpecialFolder folder) : this(Environment.GetFolderPath(folder)) { }

        DirectoryInfo dir { get { return (DirectoryInfo)info; } }

        /// <summary>
        /// Only Desktop, Root and RegularDirectory come out of this stub; the library also reports
        /// the other kinds, such as Special or Library, for shell folders.
        /// </summary>
        public DirectoryTypeEnum DirectoryType
        {
            get
            {
                if (FullName == desktopPath) return DirectoryTypeEnum.Desktop;
                return dir.Parent == null ? DirectoryTypeEnum.Root : DirectoryTypeEnum.RegularDirectory;
            }
        }

        public DirectoryInfoEx CreateSubdirectory(string name) { return new DirectoryInfoEx(dir.CreateSubdirectory(name).FullName); }
        public override void Delete() { dir.Delete(true); }

        public IEnumerable<FileSystemInfoEx> EnumerateFileSystemInfos(string searchPattern)
        {
            foreach (FileSystemInfo item in dir.EnumerateFileSystemInfos(searchPattern))
                yield return (item is DirectoryInfo) ? (FileSystemInfoEx)new DirectoryInfoEx(item.FullName) : new FileInfoEx(item.FullName);
        }
    }

    public class FileInfoEx : FileSystemInfoEx
    {
        public FileInfoEx(string path) : base(new FileInfo(path)) { }

        FileInfo file { get { return (FileInfo)info; } }

        public long Length { get { return file.Length; } }
        public DirectoryInfoEx Directory { get { return Parent; } }
        public override void Delete() { file.Delete(); }
        public FileStreamEx Open(FileMode mode, FileAccess access) { return new FileStreamEx(FullName, mode, access); }
    }

    public class FileStreamEx : FileStream
    {
        public FileStreamEx(string path, FileMode mode, FileAccess access) : base(path, mode, access) { }
        public FileStreamEx(string path, FileMode mode) : base(path, mode) { }
    }

    public static class FileEx
    {
        public static bool Exists(string path) { return File.Exists(path); }
    }

    /// <summary>
    /// Path helpers that take both separators, so virtual paths ("Bookmarks\A") and file-system
    /// paths split the same way.
    /// </summary>
    public static class PathEx
    {
        public static string GetDirectoryName(string path)
        {
            path = path.TrimEnd('\\', '/');
            int idx = path.LastIndexOfAny(new char[] { '\\', '/' });
            if (idx < 0) return "";
            return idx == 0 ? path.Substring(0, 1) : path.Substring(0, idx);
        }

        public static string GetFileName(string path)
        {
            path = path.TrimEnd('\\', '/');
            return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        public static string GetExtension(string path) { return Path.GetExtension(GetFileName(path)); }
        public static string ChangeExtension(string path, string extension) { return Path.ChangeExtension(path, extension); }
        public static string Combine(string path1, string path2) { return Path.Combine(path1, path2); }
    }

    public static class Helper
    {
        static uint[] crcTable;

        /// <summary>The CRC-32 of a file's content, in hex (as archives list it); "" when the file is missing.</summary>
        public static string GetFileCRC(string fileName)
        {
            if (!File.Exists(fileName)) return "";
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFF;
            using (FileStream stream = File.OpenRead(fileName))
            {
                byte[] buffer = new byte[65536];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < read; i++)
                        crc = crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
            return ConvertToHex(crc ^ 0xFFFFFFFF);
        }

        public static string ConvertToHex(this uint value) { return value.ToString("X8"); }
    }
}

namespace ShellDll
{
    /// <summary>Replacement for the shell item id list: here it carries nothing.</summary>
    public class PIDL
    {
        public PIDL(string path) { }
    }
}
