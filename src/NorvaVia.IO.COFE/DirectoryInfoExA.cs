/*
 * Wraps shell-library folder and file items as COFE entries. A DirectoryInfoExA builds its listing
 * from the entries on disk. It lets the registered listers replace each entry with their own view
 * and add their own items. It then filters and recurses through the shared Enumerate helper.
 * Parent lookups climb until they reach the Desktop. FileInfoExA passes file data and streams
 * straight through to the wrapped FileInfoEx. DirectoryExA.Exists relies on FromStringParse, so a
 * path that a lister resolves to a folder also counts as existing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace NorvaVia.IO.COFE
{
    /// <summary>A folder of the file system. A folder with no parent sits under the Desktop.</summary>
    [Serializable]
    public class DirectoryInfoExA : WrapFileSystemInfoEx, IDirectoryInfoExA
    {
        /// <summary>The user's Desktop folder; registered listers append their roots to it.</summary>
        public static DirectoryInfoExA DesktopDirectory
        {
            // A new wrapper is built on every read, so compare it with Equals, which goes by parse
            // name, rather than by reference.
            get { return new DirectoryInfoExA(DirectoryInfoEx.DesktopDirectory); }
        }

        public DirectoryInfoExA(string path) : this(new DirectoryInfoEx(path)) { }

        public DirectoryInfoExA(DirectoryInfoEx dir)
        {
            init(dir);
            // DirectoryType is copied once at construction; initParent reads it to stop at the
            // Desktop.
            DirectoryType = dir.DirectoryType;
        }

        public DirectoryInfoEx.DirectoryTypeEnum DirectoryType { get; set; }

        DirectoryInfoEx dir { get { return (DirectoryInfoEx)embeddedItem; } }

        protected override IDirectoryInfoExA initParent()
        {
            // Returning null for the Desktop ends the parent chain, which ends the climb in
            // COFETools.getDirectoryRoot.
            if (DirectoryType == DirectoryInfoEx.DirectoryTypeEnum.Desktop) return null;
            DirectoryInfoEx parent = dir.Parent;
            // A folder whose shell parent is null is placed under the Desktop, so every parent
            // chain ends at the Desktop.
            return parent == null ? DesktopDirectory : new DirectoryInfoExA(parent);
        }

        public override void Delete() { dir.Delete(); }

        /// <summary>The folder's entries, each converted by the registered listers (an archive file becomes its folder), then the listers' appended items.</summary>
        public FileSystemInfoExA[] GetFileSystemInfos()
        {
            List<FileSystemInfoExA> items = new List<FileSystemInfoExA>();
            foreach (FileSystemInfoEx item in dir.EnumerateFileSystemInfos("*"))
            {
                // Each disk entry is offered to the listers in registration order. The first
                // non-null conversion replaces it, otherwise the plain wrapper stays; an archive
                // file can appear as a folder this way.
                FileSystemInfoExA entry = wrap(item);
                items.Add(DirectoryListerLibrary.ConvertItem(entry) ?? entry);
            }
            // The listers' appended items come after all disk entries and are gathered again each
            // time the folder is listed.
            items.AddRange(DirectoryListerLibrary.AppendItems(this));
            return items.ToArray();
        }

        public IEnumerable<IFileSystemInfoExA> EnumerateFileSystemInfos(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        {
            // The method group is passed, not a list, so the folder is listed afresh each time the
            // lazy result is iterated.
            return Enumerate(this, GetFileSystemInfos, searchPattern, searchOption);
        }

        public IEnumerable<IFileInfoExA> EnumerateFiles(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        {
            // The type filter runs after pattern matching and recursion, so with AllDirectories
            // the walk still enters subfolders.
            return EnumerateFileSystemInfos(searchPattern, searchOption).OfType<IFileInfoExA>();
        }

        public IEnumerable<IDirectoryInfoExA> EnumerateDirectories(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        {
            return EnumerateFileSystemInfos(searchPattern, searchOption).OfType<IDirectoryInfoExA>();
        }

        public IDirectoryInfoExA Root
        {
            get { return COFETools.getDirectoryRoot(this, true); }
        }

        /// <summary>The entry of that name (or relative path) in this folder, null when there is none.</summary>
        public IFileSystemInfoExA this[string name]
        {
            // Only FileNotFoundException becomes null; any other error raised while listing
            // reaches the caller.
            get { try { return FromStringIterate(this, name); } catch (FileNotFoundException) { return null; } }
        }

        public IDirectoryInfoExA CreateDirectory(string name)
        {
            // The new subfolder is wrapped as a plain disk folder, without passing it to the
            // listers.
            return new DirectoryInfoExA(dir.CreateSubdirectory(name));
        }

        /// <summary>Creates an archive (or other virtual folder) of the given format through the lister that makes it.</summary>
        public IVirtualDirectoryInfoExA CreateVirtualDirectory(string name, string format)
        {
            // Listers are asked in registration order and the first non-null result wins; if all
            // return null, a NotSupportedException carries the format.
            foreach (IDirectoryLister lister in DirectoryListerLibrary.Listers)
            {
                IVirtualDirectoryInfoExA created = lister.CreateVirtualDirectory(this, name, format);
                if (created != null) return created;
            }
            throw new NotSupportedException(format);
        }
    }

    /// <summary>A file of the file system.</summary>
    [Serializable]
    public class FileInfoExA : WrapFileSystemInfoEx, IFileInfoExA
    {
        public FileInfoExA(string path) : this(new FileInfoEx(path)) { }
        public FileInfoExA(FileInfoEx file) { init(file); }

        FileInfoEx file { get { return (FileInfoEx)embeddedItem; } }

        /// <summary>
        /// A new parent wrapper is built here, but Parent caches the first result.
        /// </summary>
        protected override IDirectoryInfoExA initParent() { return new DirectoryInfoExA(file.Directory); }

        public long Length { get { return file.Length; } }
        /// <summary>
        /// The checksum is computed from the file's content on each read and is not cached.
        /// </summary>
        public string CRC { get { return Helper.GetFileCRC(FullName); } }
        public override void Delete() { file.Delete(); }

        public FileStreamEx OpenRead() { return Open(FileMode.Open, FileAccess.Read); }
        public FileStreamEx Open(FileMode mode, FileAccess access) { return file.Open(mode, access); }
        public FileStreamEx Open(FileMode mode) { return Open(mode, FileAccess.ReadWrite); }
        public FileStreamEx Open() { return Open(FileMode.Open, FileAccess.ReadWrite); }
        public FileStreamEx Create() { return Open(FileMode.Create, FileAccess.ReadWrite); }
        /// <summary>
        /// The writer takes over the stream, so disposing the writer also closes the file.
        /// </summary>
        public StreamWriter AppendText() { return new StreamWriter(Open(FileMode.Append, FileAccess.Write)); }
        public StreamReader OpenText() { return new StreamReader(OpenRead()); }
    }

    public static class DirectoryExA
    {
        public static bool Exists(string path)
        {
            // An entry that parses but is not a folder gives false; only FileNotFoundException is
            // caught.
            try { return FileSystemInfoExA.FromStringParse(path) is IDirectoryInfoExA; }
            catch (FileNotFoundException) { return false; }
        }
    }
}
