using System.IO;

namespace NorvaVia.IO.COFE
{
    /// <summary>A stream over a COFE file on disk: a path, or an entry of a lister's folder at its TempPath.</summary>
    public class FileStreamExA : FileStreamEx
    {
        public FileStreamExA(string path, FileMode mode, FileAccess access) : base(path, mode, access) { }
        public FileStreamExA(string path, FileMode mode) : base(path, mode) { }
        public FileStreamExA(string path, FileAccess access) : base(path, FileMode.Open, access) { }

        /// <summary>Opens the entry's file at its TempPath, expanded first unless the mode makes a new file.</summary>
        public FileStreamExA(IVirtualFileSystemInfoExA item, FileMode mode) : base(tempPathOf(item, mode), mode) { }

        static string tempPathOf(IVirtualFileSystemInfoExA item, FileMode mode)
        {
            if (mode != FileMode.Create && mode != FileMode.CreateNew && !item.IsExpanded) item.expandSelf();
            Directory.CreateDirectory(Path.GetDirectoryName(item.TempPath));
            return item.TempPath;
        }
    }
}
