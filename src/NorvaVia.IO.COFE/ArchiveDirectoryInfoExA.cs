/*
 * Represents a folder inside an archive as a virtual directory whose listing comes from the shared
 * ArchiveDirectoryLister. Its parent is rebuilt from the parse name and the relative path. At the
 * top level that parent is the archive itself, and below it another archive directory. Creation
 * and write times are worked out from its children on every read, and write permission follows the
 * root archive. Change notices from a child in a nested archive go to the lister before being
 * passed up.
 */
using System;
using System.Runtime.Serialization;
using NorvaVia.IO.COFE.Archive.IO.Lister;

namespace NorvaVia.IO.COFE
{
    public class ArchiveDirectoryInfoExA : VirtualDirectoryInfoExA, ISerializable
    {
        /// <summary>
        /// Runs once before the type is first used, so the archive lister is registered before any
        /// archive folder is listed.
        /// </summary>
        static ArchiveDirectoryInfoExA()
        {
            ArchiveDirectoryLister.Register();
        }

        #region Extension properties
        public ArchiveInfoExA RootArchive
        {
            get { return ArchiveInfoExA.getRootArchive(this); }
        }
        #endregion

        #region Overrides
        public override IDirectoryLister directoryLister { get { return ArchiveDirectoryLister.Instance; } }

        private DateTime _creationTime;
        private DateTime _lastWriteTime;
        /// <summary>
        /// Scans the current children on each call: creation time becomes the earliest child
        /// creation time and last write the latest child write time. With no children the values
        /// stay at DateTime.MaxValue and DateTime.MinValue.
        /// </summary>
        private void getTime()
        {
            _creationTime = DateTime.MaxValue;
            _lastWriteTime = DateTime.MinValue;
            foreach (IFileSystemInfoExA item in GetFileSystemInfos())
            {
                if (item.CreationTime < _creationTime) _creationTime = item.CreationTime;
                if (item.LastWriteTime > _lastWriteTime) _lastWriteTime = item.LastWriteTime;
            }
        }

        public override void Create()
        {
            // The entry is added through the parent's CreateDirectory; nothing happens when it
            // already exists.
            if (!Exists)
                Parent.CreateDirectory(Name);
        }

        protected override System.IO.FileAttributes getAttributes()
        {
            // ReadOnly is added whenever the root archive's canWrite is false, meaning the archive
            // file is read-only or CanChange refuses its name.
            return (CAKETools.getArchiveRoot(this).canWrite) ?
                System.IO.FileAttributes.Directory :
                System.IO.FileAttributes.ReadOnly | System.IO.FileAttributes.Directory;
        }

        protected override System.DateTime getCreationTime()
        {
            getTime();
            return _creationTime;
        }

        /// <summary>
        /// Uses the same latest child write time that getLastWriteTime returns.
        /// </summary>
        protected override System.DateTime getLastAccessTime()
        {
            getTime();
            return _lastWriteTime;
        }

        protected override System.DateTime getLastWriteTime()
        {
            getTime();
            return _lastWriteTime;
        }

        protected override IDirectoryInfoExA initParent()
        {
            // Example: ParseName C:\a.zip\d\s with RelativePath d\s gives baseName C:\a.zip\d and
            // subName d, so the parent is archive folder d. With RelativePath d, subName is empty
            // and the parent is the archive C:\a.zip.
            String baseName = System.IO.Path.GetDirectoryName(ParseName);
            String subName = System.IO.Path.GetDirectoryName(RelativePath);

            if (subName == "") return new ArchiveInfoExA(baseName, true, true);
            else return new ArchiveDirectoryInfoExA(baseName, subName, true, true);
        }
        #endregion

        public ArchiveDirectoryInfoExA(IDirectoryInfoExA parent, string subdirName) : base(parent, subdirName) { }
        
        // construct Archive or ArchiveDirectoryInfoExA
        internal static IVirtualDirectoryInfoExA constructParent(string parseName)
        {
            // The trailing backslash is trimmed because GetDirectoryName of a path ending in a
            // separator returns that same path. So C:\a.zip\d\ becomes C:\a.zip\d, whose parent is
            // C:\a.zip.
            parseName = parseName.TrimEnd('\\');
            String parentPath = System.IO.Path.GetDirectoryName(parseName);
            IVirtualDirectoryInfoExA parentTry = FileSystemInfoExA.FromStringParse(parentPath) as IVirtualDirectoryInfoExA;

            // A parent path that does not resolve to a virtual directory gives null here and is
            // rejected as well.
            if (parentTry is ArchiveDirectoryInfoExA || parentTry is ArchiveInfoExA) return parentTry;
            else throw new System.IO.IOException(parentPath + " is not an Archive directory!");
                           
        }

        internal static string getFileName(string parseName)
        {
            // Same trimming as constructParent, so C:\a.zip\d\ yields d rather than an empty name.
            parseName = parseName.TrimEnd('\\');
            return System.IO.Path.GetFileName(parseName);
        }
#pragma warning disable 612, 618
        public ArchiveDirectoryInfoExA(string parseName) : base(constructParent(parseName), getFileName(parseName)) { }

        internal ArchiveDirectoryInfoExA(string parseName, string relativePath, bool hasSubFolder, bool refreshed)
            : base(parseName, relativePath, hasSubFolder, refreshed) { }

        // De-serialization constructor
        public ArchiveDirectoryInfoExA(SerializationInfo info, StreamingContext context) : base(info, context) { }

#pragma warning restore 612, 618
        public override void AlertChildIsModified(VirtualFileSystemInfoExA sender, VirtualFileSystemInfoExA originalSender, ModifiedAction action)
        {
            // Only a real change from a direct child whose root differs from this folder's root is
            // handed to the lister's Put. Every notice still reaches the base class unchanged.
            if (action != ModifiedAction.None)
            {
                // File is modified
                IDirectoryInfoExA rootArchive = COFETools.getDirectoryRoot(originalSender, true);
                IDirectoryInfoExA thisArchive = COFETools.getDirectoryRoot(this, true);
                if (originalSender.Parent.Equals(this) && !rootArchive.Equals(thisArchive))
                {
                    directoryLister.Put(this, rootArchive, false);
                }
            }

            base.AlertChildIsModified(sender, originalSender, action);
        }
        void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
