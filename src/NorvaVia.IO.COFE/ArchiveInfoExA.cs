/*
 * Represents an archive file as a virtual directory. The archive file is kept in embeddedArchive,
 * and its entries are listed through the shared ArchiveDirectoryLister. Attributes, times and
 * existence are read from that file, while the full name and PIDLs first force every entry to be
 * expanded. An archive can sit on disk or inside another archive, and in the nested case its
 * parent is the folder the containing entry resolves to. Construction from a parse name finds or
 * creates the backing file. ContentList2 wraps a Cake3 listing call, with its item handler
 * attached only for that call.
 */
using System;
using System.Collections.Generic;
using Cake3;
using System.Runtime.Serialization;

using SIOEX = System.IO.FileInfoEx;
using ArchiveFileInfo = System.IO.FileInfoEx;
using ContentType = Cake3.ContentType;
using NorvaVia.IO.COFE.Archive.IO.Lister;
namespace NorvaVia.IO.COFE
{
    // Physical collection of files
    public sealed class ArchiveInfoExA : VirtualDirectoryInfoExA, IFileBasedFS, ISerializable
    {
        /// <summary>
        /// The archive file this directory is backed by; it is set only through initEmbedded, which
        /// rejects null.
        /// </summary>
        internal IFileInfoExA embeddedArchive;
        /// <summary>
        /// Registers the archive lister once before the type is first used.
        /// </summary>
        static ArchiveInfoExA()
        {
            ArchiveDirectoryLister.Register();
        }

        public IFileInfoExA RootFile
        {
            get
            {
                return embeddedArchive;
            }
        }
        public override bool IsFileBasedFS
        {
            get { return true; }
        }
        public string ParentRelativePath
        {
            get {
                // A backing file inside a virtual folder gives its relative path; a plain file
                // gives its parse name.
                return (embeddedArchive is VirtualFileSystemInfoExA) ?
                    (embeddedArchive as VirtualFileSystemInfoExA).RelativePath : embeddedArchive.ParseName;
            }
        }

        public override IDirectoryLister directoryLister { get { return ArchiveDirectoryLister.Instance; } }


        public ArchiveInfoExA RootArchive
        {
            get { return getRootArchive(this); }
        }


        #region Overrides
        internal bool canWrite
        {
            get {
                // Writable only when the archive file is not read-only and CAKETools.CanChange
                // accepts the archive's name.
                return !(embeddedArchive.Attributes.HasFlag(System.IO.FileAttributes.ReadOnly))
                    && CAKETools.CanChange(Name);
            }
        }

        protected override System.IO.FileAttributes getAttributes()
        {
            // The archive file's own attributes plus Directory, so a read-only archive file shows
            // as a read-only folder.
            return embeddedArchive.Attributes | System.IO.FileAttributes.Directory;
        }

        protected override DateTime getCreationTime()
        {
            return embeddedArchive.CreationTime;
        }

        protected override DateTime getLastAccessTime()
        {
            return embeddedArchive.LastAccessTime;
        }

        protected override DateTime getLastWriteTime()
        {
            return embeddedArchive.LastWriteTime;
        }

        protected override bool getExists()
        {
            return embeddedArchive.Exists;
        }

        protected override ShellDll.PIDL getPIDL()
        {
            // Every entry is expanded on each PIDL read before the embedded item is used.
            expandContents();
            return embeddedItem.PIDL;
        }

        protected override ShellDll.PIDL getPIDLRel()
        {
            expandContents();
            return embeddedItem.PIDLRel;
        }

        protected override String getFullName()
        {
            expandContents();
            return embeddedItem.FullName;

        }
        #endregion

        internal static ArchiveInfoExA getRootArchive(VirtualFileSystemInfoExA item)
        {
            // An archive returns itself, an archive folder its Root, and a file its parent's Root.
            // The result is null when that root is not an archive.
            return (item is ArchiveInfoExA) ? item as ArchiveInfoExA : (item is VirtualDirectoryInfoExA) ?
                (item as VirtualDirectoryInfoExA).Root as ArchiveInfoExA : item.Parent.Root as ArchiveInfoExA;
        }
        protected override IDirectoryInfoExA initParent()
        {
            // this is case where archives are embedded into another, set parent as temporarily extracted directory
            if (embeddedArchive is ArchiveFileInfoExA)
            {
                String parseName = System.IO.Path.GetDirectoryName(embeddedArchive.ParseName);
                IDirectoryInfoExA result = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(parseName);
                if (result == null)
                    throw new Exception("Internal exception : ArchiveInfoExA.initParent()");
                return result;
            }
            else
                return embeddedArchive.Parent;
            
        }

        public override void Refresh()
        {
            // The archive file is refreshed before the base, so the getters that read it see its
            // current state.
            embeddedArchive.Refresh();
            base.Refresh();
        }

        public override void Create()
        {
            if (!Exists)
            {
                // The archive type is the extension without its dot, so b.zip gives zip; a name
                // without an extension cannot be created.
                if (Extension != "")
                {
                    String archiveType = Extension.Substring(1);
                    directoryLister.CreateVirtualDirectory(Parent, Name, archiveType);
                }
                else
                    throw new NotSupportedException();
            }
        }

        public override void AlertChildIsModified(VirtualFileSystemInfoExA sender, VirtualFileSystemInfoExA originalSender, ModifiedAction action)
        {
            if (action != ModifiedAction.None)
            {
                // File is modified
                IDirectoryInfoExA rootArchive = COFETools.getDirectoryRoot(originalSender, true);
                IDirectoryInfoExA thisArchive = COFETools.getDirectoryRoot(this, true);
                // A real change from a direct child that belongs to a different archive root is
                // handed to the lister's Put for this archive.
                if (originalSender.Parent.Equals(this) && !rootArchive.Equals(thisArchive))
                {
                    directoryLister.Put(this, rootArchive, false);
                }
            }

            // Unlike the archive folder, this always passes itself as sender and a Contents change
            // to the base, whatever action came in.
            base.AlertChildIsModified(this, this, ModifiedAction.Contents);
        }

        // Expand all children
        // This is likely to be terribly slow, try avoid this
        public void expandContents()
        {
            ArchiveDirectoryLister.Instance.ExpandAll(this);
        }

        public ArchiveInfoExA(IFileInfoExA rootFile) : base(rootFile)
        {
            initEmbedded(rootFile);
        }

        private void initEmbedded(IFileInfoExA archive)
        {
            embeddedArchive = archive;
            // Marks the directory as an archive; a null archive file breaks into an attached
            // debugger and throws.
            DirectoryType = System.IO.DirectoryInfoEx.DirectoryTypeEnum.Archive;
            if (embeddedArchive == null)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw new Exception("Internal error, Init embeddedArchive failed.");
            }
        }

        private void init(string parseName)
        {
            // A trailing backslash is dropped so the path can be tested as a file and split into
            // parent and name.
            if (parseName.EndsWith("\\")) parseName = parseName.Substring(0, parseName.Length - 1);

            // An archive file on disk is wrapped directly; otherwise the path is resolved through
            // its parent.
            if (System.IO.FileEx.Exists(parseName))
                initEmbedded(new FileInfoExA(parseName));
            else
            {
                String parentPath = System.IO.PathEx.GetDirectoryName(parseName);
                String subItem = System.IO.PathEx.GetFileName(parseName);

                IDirectoryInfoExA parentTry = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(parentPath);

                if (parentTry == null) throw new System.IO.IOException(parentPath + " does not exists!");

                try
                {
                    IFileSystemInfoExA target = FileSystemInfoExA.FromStringIterate(parentTry, subItem);

                    // The existing entry must itself be an archive, and its backing file is then
                    // shared with this instance.
                    if (!(target is ArchiveInfoExA)) throw new System.IO.IOException(parseName + " is not an archive!");

                    this.initEmbedded((target as ArchiveInfoExA).embeddedArchive);

                }
                catch (System.IO.FileNotFoundException)
                {
                    // A missing entry is created: inside a virtual folder through CreateFile,
                    // otherwise as a plain file object for the path.
                    if (parentTry is VirtualDirectoryInfoExA) initEmbedded((parentTry as VirtualDirectoryInfoExA).CreateFile(subItem));
                    else initEmbedded(new FileInfoExA(parseName));
                }
               
            }
        }
        public ArchiveInfoExA(string parseName) : base(parseName, "", true, false)
        {
            init(parseName);
        }
#pragma warning disable 612, 618
        internal ArchiveInfoExA(string parseName, bool hasSubFolder, bool refreshed)
            : base(parseName, "", hasSubFolder, refreshed)
        {
            init(parseName);
        }
#pragma warning restore 612, 618


        // De-serialization constructor
        public ArchiveInfoExA(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Restores the backing file stored under EmbeddedArchive by GetObjectData.
            initEmbedded((IFileInfoExA)info.GetValue("EmbeddedArchive", typeof(IFileInfoExA)));
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("EmbeddedArchive", embeddedArchive);
        }
    }

}
namespace NorvaVia.IO.COFE.Archive.IO.Lister
{
    //FIX FOR cake threading problem (squashing hidden bug?)
    public class ContentList2
    {
        private Cakdir3 _c3;
        private List<Cake3.ContentType> _internalList = new List<Cake3.ContentType>();
        public ContentList2(Cakdir3 c3)
        {
            _c3 = c3;
        }

        /// <summary>
        /// Attaches the item handler for this call only and detaches it in finally, so repeated
        /// calls do not stack handlers. The list is cleared and every entry is listed while the
        /// list is locked.
        /// </summary>
        public void List()
        {
            _c3.InternalList = false;
            _c3.OnItemList += new ItemListEventHandler(OnItemList);
            lock(_internalList)
            try
            {
                _internalList.Clear();
                _c3.List("*");
            }
            finally
            {
                _c3.OnItemList -= new ItemListEventHandler(OnItemList);
                _c3.InternalList = false;
            }
        }

        public void OnItemList(object sender, ItemListEventArgs args)
        {
        }
    }

}
