using System;
using System.IO;
using System.Linq;

namespace NorvaVia.IO.COFE
{
    /// <summary>Helpers of the Cake3 archive family: its roots, its writable types, selections of its entries.</summary>
    public static class CAKETools
    {
        /// <summary>Whether entries can be added to, renamed in or deleted from an archive of this name's type.</summary>
        public static bool CanChange(string archiveName)
        {
            return SevenZip.SevenZipDirectoryLister.IsArchiveWritable(archiveName);
        }

        /// <summary>The archive an entry (or a folder inside it, or the archive itself) belongs to.</summary>
        public static ArchiveInfoExA getArchiveRoot(IVirtualFileSystemInfoExA item)
        {
            return ArchiveInfoExA.getRootArchive((VirtualFileSystemInfoExA)item);
        }

        /// <summary>The archives, folders inside archives and files inside archives of items, as each flag asks, in their order.</summary>
        public static IVirtualFileSystemInfoExA[] filterArchiveList(IFileSystemInfoExA[] items, bool includeArchive, bool includeArchiveDirectory, bool includeArchiveFile = false)
        {
            return items.Where(f => (includeArchive && f is ArchiveInfoExA) || (includeArchiveDirectory && f is ArchiveDirectoryInfoExA) ||
                (includeArchiveFile && f is ArchiveFileInfoExA)).Cast<IVirtualFileSystemInfoExA>().ToArray();
        }

        /// <summary>The items filterArchiveList with every flag set leaves out.</summary>
        public static IFileSystemInfoExA[] filterNonArchiveList(IFileSystemInfoExA[] items)
        {
            return items.Where(f => !(f is ArchiveInfoExA || f is ArchiveDirectoryInfoExA || f is ArchiveFileInfoExA)).ToArray();
        }
    }
}
