/*
 * Defines the shared base of COFE entries and two wrapper kinds. FileSystemInfoExA answers each
 * public property through an overridable get hook. It caches the parent made by initParent and
 * compares entries by normalized parse name. It also holds the static parsing and listing helpers
 * that the folder classes call. WrapFileSystemInfoEx forwards the hooks to a shell-library item,
 * and WrapFileSystemInfoExA forwards them to another COFE entry. FromStringParse asks the
 * registered listers before checking the disk, so a path that a lister claims wins over a disk
 * entry with the same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ShellDll;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// Base of every COFE entry. The public members read the protected get*() hooks, which the
    /// entry classes override; the parent is made by initParent() on first use.
    /// </summary>
    [Serializable]
    public abstract class FileSystemInfoExA : IFileSystemInfoExA
    {
        /// <summary>
        /// This field is null until the first Parent read, when initParent fills it. If initParent
        /// returns null, as for the Desktop, it runs again on each later read.
        /// </summary>
        IDirectoryInfoExA _parentCache;

        #region Hooks
        protected abstract string getName();
        protected virtual string getLabel() { return getName(); }
        protected abstract string getParseName();
        protected virtual string getFullName() { return getParseName(); }
        protected abstract FileAttributes getAttributes();
        protected virtual COFEAttributes getCOFEAttributes() { return COFEAttributes.None; }
        protected abstract DateTime getCreationTime();
        protected abstract DateTime getLastWriteTime();
        protected abstract DateTime getLastAccessTime();
        protected abstract bool getExists();
        /// <summary>
        /// By default the PIDL is built from FullName and the relative PIDL from Name; the
        /// shell-item wrapper overrides both.
        /// </summary>
        protected virtual PIDL getPIDL() { return new PIDL(FullName); }
        protected virtual PIDL getPIDLRel() { return new PIDL(Name); }
        protected abstract IDirectoryInfoExA initParent();
        #endregion

        public string Name { get { return getName(); } }
        public string Label { get { return getLabel(); } }
        public string ParseName { get { return getParseName(); } }
        public string FullName { get { return getFullName(); } }
        public string Extension { get { return PathEx.GetExtension(Name); } }
        public bool Exists { get { return getExists(); } }
        public FileAttributes Attributes { get { return getAttributes(); } }
        public COFEAttributes COFEAttributes { get { return getCOFEAttributes(); } }
        public DateTime CreationTime { get { return getCreationTime(); } }
        public DateTime LastWriteTime { get { return getLastWriteTime(); } }
        public DateTime LastAccessTime { get { return getLastAccessTime(); } }

        public IDirectoryInfoExA Parent
        {
            // The parent is built once on first read and then reused, so a later move on disk does
            // not update it.
            get { return _parentCache ?? (_parentCache = initParent()); }
            // A subclass can set the parent directly so that initParent is not called.
            protected set { _parentCache = value; }
        }

        public abstract void Delete();
        public virtual void Refresh() { }

        /// <summary>Two entries are equal when their parse names are, whatever the separator or case.</summary>
        public override bool Equals(object obj)
        {
            IFileSystemInfoExA other = obj as IFileSystemInfoExA;
            // Example: "C:/Temp/" normalizes to "C:\Temp", which equals "c:\temp" when case is
            // ignored, so the two entries are equal.
            return other != null && string.Equals(NormalizePath(other.ParseName), NormalizePath(ParseName), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Lower-casing the normalized name keeps equal entries on the same hash despite the
        /// case-insensitive Equals.
        /// </summary>
        public override int GetHashCode() { return NormalizePath(ParseName).ToLowerInvariant().GetHashCode(); }
        public override string ToString() { return ParseName; }

        /// <summary>The COFE entry of a folder or file on disk.</summary>
        internal static FileSystemInfoExA wrap(FileSystemInfoEx item)
        {
            // Anything that is not a DirectoryInfoEx is cast to FileInfoEx, so any other kind of
            // item throws InvalidCastException.
            return (item is DirectoryInfoEx) ? (FileSystemInfoExA)new DirectoryInfoExA((DirectoryInfoEx)item) : new FileInfoExA((FileInfoEx)item);
        }

        internal static string NormalizePath(string path)
        {
            // Turns forward slashes into backslashes and drops every trailing backslash; null
            // stays null.
            return path == null ? null : path.Replace('/', '\\').TrimEnd('\\');
        }

        #region Parse
        /// <summary>
        /// A registered lister's entry when one claims the path, else the folder or file on disk;
        /// FileNotFoundException when there is none.
        /// </summary>
        public static FileSystemInfoExA FromStringParse(string parseName)
        {
            // Null and empty paths fail as not found before the listers are asked.
            if (string.IsNullOrEmpty(parseName))
                throw new FileNotFoundException("Empty path.", parseName);
            // The listers get the normalized path, while the disk checks below use the path
            // exactly as given.
            FileSystemInfoExA item = DirectoryListerLibrary.ParseDisplayName(NormalizePath(parseName));
            if (item != null) return item;
            if (Directory.Exists(parseName)) return new DirectoryInfoExA(parseName);
            if (File.Exists(parseName)) return new FileInfoExA(parseName);
            throw new FileNotFoundException(parseName + " not found.", parseName);
        }

        /// <summary>
        /// Looks up name (one or more levels, "a\b") among the entries of parent, without regard to
        /// case; FileNotFoundException when a level is missing.
        /// </summary>
        public static FileSystemInfoExA FromStringIterate(IDirectoryInfoExA parent, string name)
        {
            IFileSystemInfoExA current = parent;
            // Empty parts are dropped, so doubled or leading separators are ignored, and a name
            // with no parts gives back parent itself.
            foreach (string part in name.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                IFileSystemInfoExA found = null;
                // Once a part resolves to a file there is nothing to search, so any further part
                // fails as not found.
                if (current is IDirectoryInfoExA)
                    foreach (IFileSystemInfoExA child in (current as IDirectoryInfoExA).EnumerateFileSystemInfos("*"))
                        if (string.Equals(child.Name, part, StringComparison.InvariantCultureIgnoreCase))
                        { found = child; break; }
                if (found == null)
                    throw new FileNotFoundException(Path.Combine(parent.ParseName, name) + " not found.", name);
                current = found;
            }
            return (FileSystemInfoExA)current;
        }
        #endregion

        #region Directory listing shared by the folder kinds
        internal static IEnumerable<IFileSystemInfoExA> Enumerate(IDirectoryInfoExA dir, Func<IEnumerable<FileSystemInfoExA>> list,
            string searchPattern, SearchOptionEx searchOption)
        {
            // The folder is listed once per enumeration. With AllDirectories, each subfolder
            // recurses through its own EnumerateFileSystemInfos, so that folder kind's listing
            // rules apply.
            foreach (FileSystemInfoExA item in list())
            {
                if (MatchPattern(item.Name, searchPattern))
                    yield return item;
                // A subfolder is entered even when its own name does not match the pattern, so
                // matches deeper down are still found.
                if (searchOption == SearchOptionEx.AllDirectories && item is IDirectoryInfoExA)
                    foreach (IFileSystemInfoExA sub in (item as IDirectoryInfoExA).EnumerateFileSystemInfos(searchPattern, searchOption))
                        yield return sub;
            }
        }

        internal static bool MatchPattern(string name, string searchPattern)
        {
            // Empty, "*" and "*.*" match every name without calling the mask matcher.
            return string.IsNullOrEmpty(searchPattern) || searchPattern == "*" || searchPattern == "*.*" ||
                System.IO.Tools.IOTools.MatchFileMasks(name, searchPattern);
        }
        #endregion

        /// <summary>
        /// Nothing is written at this level; a subclass with state overrides this to add its
        /// values.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }
    }

    /// <summary>An entry that reads its values from a shell-library item (embeddedItem).</summary>
    [Serializable]
    public abstract class WrapFileSystemInfoEx : FileSystemInfoExA
    {
        /// <summary>
        /// Set by init, which the DirectoryInfoExA and FileInfoExA constructors call; every hook
        /// below dereferences it.
        /// </summary>
        FileSystemInfoEx _embeddedItem;
        internal FileSystemInfoEx embeddedItem { get { return _embeddedItem; } }

        protected internal void init(FileSystemInfoEx item) { _embeddedItem = item; }

        protected override string getName() { return embeddedItem.Name; }
        protected override string getParseName() { return embeddedItem.ParseName; }
        protected override string getFullName() { return embeddedItem.FullName; }
        protected override FileAttributes getAttributes() { return embeddedItem.Attributes; }
        protected override DateTime getCreationTime() { return embeddedItem.CreationTime; }
        protected override DateTime getLastWriteTime() { return embeddedItem.LastWriteTime; }
        protected override DateTime getLastAccessTime() { return embeddedItem.LastAccessTime; }
        protected override bool getExists() { return embeddedItem.Exists; }
        /// <summary>
        /// PIDLs come from the wrapped shell item instead of being built from the name.
        /// </summary>
        protected override PIDL getPIDL() { return embeddedItem.PIDL; }
        protected override PIDL getPIDLRel() { return embeddedItem.PIDLRel; }
        public override void Refresh() { embeddedItem.Refresh(); }
    }

    /// <summary>An entry that reads its values from another COFE entry (embeddedItem).</summary>
    public abstract class WrapFileSystemInfoExA : FileSystemInfoExA
    {
        IFileSystemInfoExA _embeddedItem;
        internal IFileSystemInfoExA embeddedItem { get { return _embeddedItem; } }

        /// <summary>
        /// PIDL hooks are not forwarded here, so they fall back to the base defaults built from
        /// FullName and Name.
        /// </summary>
        protected WrapFileSystemInfoExA(IFileSystemInfoExA item) { _embeddedItem = item; }

        protected override string getName() { return embeddedItem.Name; }
        protected override string getParseName() { return embeddedItem.ParseName; }
        protected override string getFullName() { return embeddedItem.FullName; }
        protected override FileAttributes getAttributes() { return embeddedItem.Attributes; }
        protected override COFEAttributes getCOFEAttributes() { return embeddedItem.COFEAttributes; }
        protected override DateTime getCreationTime() { return embeddedItem.CreationTime; }
        protected override DateTime getLastWriteTime() { return embeddedItem.LastWriteTime; }
        protected override DateTime getLastAccessTime() { return embeddedItem.LastAccessTime; }
        protected override bool getExists() { return embeddedItem.Exists; }
        public override void Refresh() { embeddedItem.Refresh(); }
        /// <summary>
        /// Delete and Refresh act on the wrapped entry, so its own lister or disk behaviour
        /// applies.
        /// </summary>
        public override void Delete() { embeddedItem.Delete(); }
    }
}
