/*
 * Models entries inside a lister-served tree, such as an archive or the bookmarks, each named by a
 * full parse name and a path relative to its root. Each entry is backed by a file or folder under
 * COFETools.RootTempPath. Reading FullName extracts the entry there through its lister, after
 * first removing copies of an archive whose write time changed. Folders hand listing and creation
 * to their lister and walk up to their root, and change alerts climb the parent chain to
 * FileSystemWatcherLibrary. RedirectDirectoryInfoExA forwards all folder members to another folder
 * but keeps its own parent and label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// An entry served by a lister (inside an archive, in the bookmarks). ParseName is its full
    /// path, RelativePath its path inside its root, TempPath where it is expanded on disk; the
    /// embedded item is the file or folder at TempPath.
    /// </summary>
    [Serializable]
    public abstract class VirtualFileSystemInfoExA : WrapFileSystemInfoEx, IVirtualFileSystemInfoExA
    {
        /// <summary>
        /// Set only by init: _parseName has no trailing separator, and _relativePath has no leading
        /// or trailing one, so a root's relative path is "".
        /// </summary>
        string _name, _parseName, _relativePath;
        bool _isDirectory;

        /// <summary>
        /// The relative path grows from a virtual parent's non-empty one, otherwise it is just
        /// name; for example, root "C:\a.zip" plus "x" gives relative "x", and then "y" under it
        /// gives "x\y".
        /// </summary>
        protected VirtualFileSystemInfoExA(IDirectoryInfoExA parent, string name, bool isDirectory)
        {
            IVirtualFileSystemInfoExA vparent = parent as IVirtualFileSystemInfoExA;
            Parent = parent;
            init(Path.Combine(parent.ParseName, name),
                (vparent != null && !string.IsNullOrEmpty(vparent.RelativePath)) ? Path.Combine(vparent.RelativePath, name) : name, isDirectory);
        }

        protected VirtualFileSystemInfoExA(string parseName, string relativePath, bool isDirectory)
        {
            init(parseName, relativePath, isDirectory);
        }

        protected VirtualFileSystemInfoExA(string parseName, string relativePath) : this(parseName, relativePath, false) { }

        /// <summary>
        /// The chained constructor builds a file item at TempPath first; the given file is then
        /// handed to the base init overload.
        /// </summary>
        protected VirtualFileSystemInfoExA(string parseName, string relativePath, FileInfoEx tempEmbeddedItem)
            : this(parseName, relativePath, false)
        {
            init(tempEmbeddedItem);
        }

        /// <summary>
        /// Only the three values written by GetObjectData are restored, and the embedded item is
        /// rebuilt from them; Parent is not part of the stored data.
        /// </summary>
        protected VirtualFileSystemInfoExA(SerializationInfo info, StreamingContext context)
        {
            init(info.GetString("ParseName"), info.GetString("RelativePath"), info.GetBoolean("IsDirectory"));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ParseName", _parseName);
            info.AddValue("RelativePath", _relativePath);
            info.AddValue("IsDirectory", _isDirectory);
        }

        void init(string parseName, string relativePath, bool isDirectory)
        {
            // For example, "C:\a.zip\x\" with "\x\" becomes "C:\a.zip\x" with "x".
            _parseName = parseName.TrimEnd('\\', '/');
            _relativePath = relativePath.Trim('\\', '/');
            _name = PathEx.GetFileName(_parseName);
            _isDirectory = isDirectory;
            // The item at TempPath may not exist yet; it is created only when the entry is
            // expanded.
            init(isDirectory ? (FileSystemInfoEx)new DirectoryInfoEx(TempPath) : new FileInfoEx(TempPath));
        }

        /// <summary>The lister of the folder this entry is in; folders override it with their own.</summary>
        public virtual IDirectoryLister directoryLister
        {
            // This needs Parent to be a VirtualFileSystemInfoExA, the folder whose lister serves
            // this entry.
            get { return (Parent as VirtualFileSystemInfoExA).directoryLister; }
        }

        public string RelativePath { get { return _relativePath; } }

        /// <summary>The root's parse name without the relative part.</summary>
        internal string RootParseName
        {
            get
            {
                // The match is case-insensitive on normalized paths; for example, "C:\a.zip\x\y"
                // with "x\y" yields "C:\a.zip", and a path that does not end with the relative
                // part is returned whole.
                if (_relativePath == "" || !NormalizePath(_parseName).EndsWith(NormalizePath(_relativePath), StringComparison.InvariantCultureIgnoreCase))
                    return _parseName;
                return _parseName.Substring(0, _parseName.Length - _relativePath.Length).TrimEnd('\\', '/');
            }
        }

        public string TempPath
        {
            get
            {
                string root = NormalizePath(RootParseName);
                // The key is the root's file name plus 8 hex digits of a hash of its lowercased
                // path, so archives with the same name in different folders usually get separate
                // folders, e.g. RootTempPath\a.zip_XXXXXXXX\x\y.
                string key = PathEx.GetFileName(root) + "_" + ((uint)root.ToLowerInvariant().GetHashCode()).ToString("X8");
                return _relativePath == "" ? Path.Combine(COFETools.RootTempPath, key) :
                    Path.Combine(Path.Combine(COFETools.RootTempPath, key), _relativePath.Replace('\\', Path.DirectorySeparatorChar));
            }
        }

        public bool IsExpanded
        {
            get
            {
                // Stale copies are removed first, so an entry of a changed archive reads as not
                // expanded and gets extracted again.
                dropCopiesOfAChangedArchive();
                return _isDirectory ? Directory.Exists(TempPath) : File.Exists(TempPath);
            }
        }

        /// <summary>
        /// Removes the expanded copies of the archive this entry is in when the archive file's write time is not
        /// the one kept beside them (as the listing cache does), so that they are extracted again from it.
        /// </summary>
        void dropCopiesOfAChangedArchive()
        {
            IFileBasedFS archive = COFETools.getDirectoryRoot(this, true) as IFileBasedFS;
            if (archive == null) return;
            // The archive root has relative path "", so its TempPath is RootTempPath\key, and the
            // stamp is RootTempPath\key.time, holding the archive's UTC write time in ticks.
            string stamp = ((IVirtualFileSystemInfoExA)archive).TempPath + ".time";
            string time = File.GetLastWriteTimeUtc(archive.RootFile.FullName).Ticks.ToString();
            // The first call finds no stamp and takes the removal path; after that it writes the
            // stamp.
            if (File.Exists(stamp) && File.ReadAllText(stamp) == time) return;
            SevenZip.SevenZipDirectoryLister.removeExpanded((IVirtualFileSystemInfoExA)archive);
            // The folder the stamp goes into is created so that WriteAllText does not fail when
            // nothing was extracted yet.
            Directory.CreateDirectory(COFETools.RootTempPath);
            File.WriteAllText(stamp, time);
        }

        /// <summary>Extracts this entry to TempPath through its lister.</summary>
        public void expandSelf()
        {
            directoryLister.Expand(this);
            // Refresh updates the embedded item's state, which would otherwise still describe the
            // file before extraction.
            embeddedItem.Refresh();
        }

        protected override string getName() { return _name; }
        protected override string getParseName() { return _parseName; }

        /// <summary>The file on disk: the entry is expanded to TempPath first.</summary>
        protected override string getFullName()
        {
            // Reading FullName can therefore run an extraction.
            if (!IsExpanded) expandSelf();
            return TempPath;
        }

        /// <summary>
        /// These attributes come from the entry kind, not from the extracted copy.
        /// </summary>
        protected override FileAttributes getAttributes() { return _isDirectory ? FileAttributes.Directory : FileAttributes.Normal; }
        /// <summary>
        /// Existence is asked of the lister, not checked on disk.
        /// </summary>
        protected override bool getExists() { return directoryLister.Exists(this); }

        public override void Delete() { directoryLister.Delete(this, true); }

        public virtual void Create() { }

        /// <summary>Tells the parents, then the watchers, that this entry changed.</summary>
        public void AlertModified(ModifiedAction action)
        {
            VirtualFileSystemInfoExA parent = Parent as VirtualFileSystemInfoExA;
            if (parent != null)
                parent.AlertChildIsModified(this, this, action);
            else
                FileSystemWatcherLibrary.notify(this, action, this);
        }

        /// <summary>
        /// Each level passes itself on as sender but keeps originalSender; the top entry notifies
        /// with the child that called it. For example, with archive, folder x and file y,
        /// y.AlertModified leads to x(y,y), then archive(x,y), then notify(archive, action, x).
        /// </summary>
        public virtual void AlertChildIsModified(VirtualFileSystemInfoExA sender, VirtualFileSystemInfoExA originalSender, ModifiedAction action)
        {
            VirtualFileSystemInfoExA parent = Parent as VirtualFileSystemInfoExA;
            if (parent != null)
                parent.AlertChildIsModified(this, originalSender, action);
            else
                FileSystemWatcherLibrary.notify(this, action, sender);
        }
    }

    /// <summary>A folder served by a lister: its entries are the lister's List.</summary>
    [Serializable]
    public abstract class VirtualDirectoryInfoExA : VirtualFileSystemInfoExA, IVirtualDirectoryInfoExA, IInternalDirectoryInfoExA
    {
        protected VirtualDirectoryInfoExA(IDirectoryInfoExA parent, string name) : base(parent, name, true)
        {
            DirectoryType = DirectoryInfoEx.DirectoryTypeEnum.Virtual;
        }

        /// <summary>The folder view of a file: its root, with an empty relative path.</summary>
        protected VirtualDirectoryInfoExA(IFileInfoExA rootFile) : base(rootFile.ParseName, "", true)
        {
            DirectoryType = DirectoryInfoEx.DirectoryTypeEnum.Virtual;
        }

        /// <summary>
        /// hasSubFolder and refreshed are ignored.
        /// </summary>
        [Obsolete("The listing state is not kept; use the other constructors.")]
        protected VirtualDirectoryInfoExA(string parseName, string relativePath, bool hasSubFolder, bool refreshed)
            : base(parseName, relativePath, true)
        {
            DirectoryType = DirectoryInfoEx.DirectoryTypeEnum.Virtual;
        }

        protected VirtualDirectoryInfoExA(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public abstract override IDirectoryLister directoryLister { get; }

        public DirectoryInfoEx.DirectoryTypeEnum DirectoryType { get; set; }

        /// <summary>
        /// Folders that stand for a file-based root override this to return true.
        /// </summary>
        public virtual bool IsFileBasedFS { get { return false; } }

        /// <summary>The folder at the top of this one's lister tree (the archive, the bookmarks root).</summary>
        public VirtualDirectoryInfoExA Root
        {
            get
            {
                VirtualDirectoryInfoExA parent = Parent as VirtualDirectoryInfoExA;
                // The walk stops at a folder with relative path "", at a non-virtual parent, or at
                // a parent whose lister is a different object, such as an archive nested in an
                // archive.
                return (RelativePath == "" || parent == null || parent.directoryLister != directoryLister) ? this : parent.Root;
            }
        }

        IDirectoryInfoExA IDirectoryInfoExA.Root { get { return Root; } }

        public FileSystemInfoExA[] GetFileSystemInfos()
        {
            // The false argument asks the lister for this folder's listing alone; the Enumerate
            // methods build their search on it.
            return directoryLister.List(this, false).ToArray();
        }

        public IEnumerable<IFileSystemInfoExA> EnumerateFileSystemInfos(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        {
            return Enumerate(this, GetFileSystemInfos, searchPattern, searchOption);
        }

        public IEnumerable<IFileInfoExA> EnumerateFiles(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        {
            return EnumerateFileSystemInfos(searchPattern, searchOption).OfType<IFileInfoExA>();
        }

        public IEnumerable<IDirectoryInfoExA> EnumerateDirectories(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        {
            return EnumerateFileSystemInfos(searchPattern, searchOption).OfType<IDirectoryInfoExA>();
        }

        public IFileSystemInfoExA this[string name]
        {
            // Only FileNotFoundException becomes null; any other exception from the lookup
            // propagates.
            get { try { return FromStringIterate(this, name); } catch (FileNotFoundException) { return null; } }
        }

        public IDirectoryInfoExA CreateDirectory(string name)
        {
            return directoryLister.CreateDirectory(this, name);
        }

        public IFileInfoExA CreateFile(string name)
        {
            // The result is null when the lister returns something that is not an IFileInfoExA.
            return directoryLister.CreateFile(this, name) as IFileInfoExA;
        }

        public IVirtualDirectoryInfoExA CreateVirtualDirectory(string name, string format)
        {
            return directoryLister.CreateVirtualDirectory(this, name, format);
        }
    }

    /// <summary>A folder shown under another parent and label, whose contents are another folder's (a link).</summary>
    public class RedirectDirectoryInfoExA : WrapFileSystemInfoExA, IDirectoryInfoExA
    {
        IDirectoryInfoExA _parent;
        string _label;

        /// <summary>
        /// base(dir) makes dir the embedded item, so every forwarded member works on the target
        /// folder.
        /// </summary>
        public RedirectDirectoryInfoExA(IDirectoryInfoExA parent, IDirectoryInfoExA dir, string label) : base(dir)
        {
            _parent = parent;
            _label = label;
        }

        IDirectoryInfoExA dir { get { return (IDirectoryInfoExA)embeddedItem; } }

        protected override string getLabel() { return _label; }
        protected override IDirectoryInfoExA initParent() { return _parent; }

        public FileSystemInfoExA[] GetFileSystemInfos() { return dir.GetFileSystemInfos(); }
        public IEnumerable<IFileSystemInfoExA> EnumerateFileSystemInfos(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        { return dir.EnumerateFileSystemInfos(searchPattern, searchOption); }
        public IEnumerable<IFileInfoExA> EnumerateFiles(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        { return dir.EnumerateFiles(searchPattern, searchOption); }
        public IEnumerable<IDirectoryInfoExA> EnumerateDirectories(string searchPattern, SearchOptionEx searchOption = SearchOptionEx.TopDirectoryOnly)
        { return dir.EnumerateDirectories(searchPattern, searchOption); }
        /// <summary>
        /// This returns the target's root, not a redirect.
        /// </summary>
        public IDirectoryInfoExA Root { get { return dir.Root; } }
        public IFileSystemInfoExA this[string name] { get { return dir[name]; } }
        public IDirectoryInfoExA CreateDirectory(string name) { return dir.CreateDirectory(name); }
        public IVirtualDirectoryInfoExA CreateVirtualDirectory(string name, string format) { return dir.CreateVirtualDirectory(name, format); }
    }
}
