/*
 * Extension methods that turn a directory's Enumerate* sequences into arrays, running the whole
 * enumeration during the call. Files, directories and combined entries each get two overloads: one
 * passes a SearchOptionEx through, and the other leaves the option to the underlying enumerator.
 * Copying into a List forces full enumeration before the array is returned, so any error raised
 * while listing surfaces at the call site.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorvaVia.IO.COFE
{
    public static class IDirectoryInfoExAUtils
    {
        #region Virtual IO.FileSystemInfo
        //GetAll
        public static IFileInfoExA[] GetFiles(this IDirectoryInfoExA dirEntry, string searchPattern, SearchOptionEx searchOption)
        { return new List<IFileInfoExA>(dirEntry.EnumerateFiles(searchPattern, searchOption)).ToArray(); }
        public static IFileInfoExA[] GetFiles(this IDirectoryInfoExA dirEntry, string searchPattern)
        { return new List<IFileInfoExA>(dirEntry.EnumerateFiles(searchPattern)).ToArray(); }
        //GetAll
        public static IDirectoryInfoExA[] GetDirectories(this IDirectoryInfoExA dirEntry, string searchPattern, SearchOptionEx searchOption)
        { return new List<IDirectoryInfoExA>(dirEntry.EnumerateDirectories(searchPattern, searchOption)).ToArray(); }
        public static IDirectoryInfoExA[] GetDirectories(this IDirectoryInfoExA dirEntry, string searchPattern)
        { return new List<IDirectoryInfoExA>(dirEntry.EnumerateDirectories(searchPattern)).ToArray(); }
        //GetAll
        public static IFileSystemInfoExA[] GetFileSystemInfos(this IDirectoryInfoExA dirEntry, string searchPattern, SearchOptionEx searchOption)
        { return new List<IFileSystemInfoExA>(dirEntry.EnumerateFileSystemInfos(searchPattern, searchOption)).ToArray(); }
        public static IFileSystemInfoExA[] GetFileSystemInfos(this IDirectoryInfoExA dirEntry, string searchPattern)
        { return new List<IFileSystemInfoExA>(dirEntry.EnumerateFileSystemInfos(searchPattern)).ToArray(); }
        #endregion
    }
}
