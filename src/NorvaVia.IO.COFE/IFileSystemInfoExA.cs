using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// An entry of the COFE tree: a file-system item, or a virtual one served by a lister
    /// (an archive, a folder inside it, the bookmarks).
    /// </summary>
    public interface IFileSystemInfoExA
    {
        string Name { get; }
        string Label { get; }
        string ParseName { get; }
        string FullName { get; }
        string Extension { get; }
        IDirectoryInfoExA Parent { get; }
        bool Exists { get; }
        FileAttributes Attributes { get; }
        COFEAttributes COFEAttributes { get; }
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }
        DateTime LastAccessTime { get; }
        void Delete();
        void Refresh();
    }

    public enum SearchOptionEx { TopDirectoryOnly, AllDirectories }

    public interface IDirectoryInfoExA : IFileSystemInfoExA
    {
        IDirectoryInfoExA CreateDirectory(string name);
        IVirtualDirectoryInfoExA CreateVirtualDirectory(string name, string format);
        IEnumerable<IFileInfoExA> EnumerateFiles(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly);
        IEnumerable<IDirectoryInfoExA> EnumerateDirectories(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly);
        IEnumerable<IFileSystemInfoExA> EnumerateFileSystemInfos(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly);
        FileSystemInfoExA[] GetFileSystemInfos();
        /// <summary>The folder at the top of this one's tree.</summary>
        IDirectoryInfoExA Root { get; }
        IFileSystemInfoExA this[string name] { get; }
    }

    public interface IFileInfoExA : IFileSystemInfoExA
    {
        long Length { get; }
        string CRC { get; }
        FileStreamEx OpenRead();
        FileStreamEx Open(FileMode mode, FileAccess access);
        FileStreamEx Open(FileMode mode);
        FileStreamEx Open();
        FileStreamEx Create();
        StreamWriter AppendText();
        StreamReader OpenText();
    }

    public interface IVirtualFileSystemInfoExA : IFileSystemInfoExA
    {
        string TempPath { get; }
        string RelativePath { get; }
        void expandSelf();
        bool IsExpanded { get; }
    }

    public interface IVirtualDirectoryInfoExA : IVirtualFileSystemInfoExA, IDirectoryInfoExA { }

    public interface IVirtualFileInfoExA : IVirtualFileSystemInfoExA, IFileInfoExA { }

    /// <summary>A folder view over a file (an archive): RootFile is that file.</summary>
    public interface IFileBasedFS
    {
        IFileInfoExA RootFile { get; }
    }

    public interface ISpecialIcon
    {
        Bitmap SpecialIcon { get; }
    }

    public interface IInternalDirectoryInfoExA : IDirectoryInfoExA { }

    public enum ModifiedAction { None, maAdded, maChanged, maRemoved, Contents, Closed }

    public static class Constants
    {
        /// <summary>Where the settings, bookmarks and logs of this version are kept.</summary>
        public static string CofeDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorvaVia", "5.1");
    }
}
