/*
 * An abstract virtual directory that is backed by one file, held in embeddedArchive. Attribute,
 * time and existence queries go straight to that file. PIDL and full-name queries first expand
 * every child through directoryLister and then read embeddedItem. Every constructor ends in
 * initEmbedded, which marks the directory Virtual and throws if the backing file is null. When a
 * changed child came from a different root, the child is packed back in through
 * directoryLister.Put before the base change notice is raised. The backing file is serialized
 * under the "EmbeddedArchive" key.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.Tools;
using System.Diagnostics;
using ShellDll;
using System.Runtime.Serialization;
using System.Security;
using SevenZip;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// An Abstract Class that represent a VirtualFileSystemEx that is backed by a normally
    /// file system entity which can be windows file/shortcut/symlink or other container file (zip, tar, 7z)
    /// </summary>
    public abstract class FileBasedInfoExA : VirtualDirectoryInfoExA, IFileBasedFS, ISerializable
    {
        /// <summary>
        /// The backing file. Constructors set it only through initEmbedded.
        /// </summary>
        internal IFileInfoExA embeddedArchive;


        #region FSBasedInfoExA Methods

        protected abstract bool getCanWrite();
        
        #endregion

        #region FSBasedInfoExA Properties
        public IFileInfoExA RootFile
        {
            get { return embeddedArchive; }
        }

        public override bool IsFileBasedFS
        {
            get { return true; }
        }

        /// <summary>
        /// A virtual backing file gives its RelativePath, and any other backing file gives its
        /// ParseName.
        /// </summary>
        public string ParentRelativePath
        {
            get
            {
                // if it is virtual, must use /test/example.file else use \\parsename\
                return (embeddedArchive is VirtualFileSystemInfoExA) ? 
                        (embeddedArchive as VirtualFileSystemInfoExA).RelativePath :
                        embeddedArchive.ParseName;

            }

        }

        public FileBasedInfoExA RootArchive
        {
            get { return getRootArchive(this); }
        }

        public bool CanWrite
        {
            get { return getCanWrite(); }
        }

        #endregion

        #region IFileSystemInfoEx Member Overrides
        /// <summary>
        /// The Directory flag is added so the file shows as a directory while keeping the file's
        /// own attributes.
        /// </summary>
        protected override FileAttributes getAttributes()
        {
            return embeddedArchive.Attributes | FileAttributes.Directory;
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

        /// <summary>
        /// Each of these getters expands all contents before reading embeddedItem, so repeated
        /// calls repeat the expansion.
        /// </summary>
        protected override PIDL getPIDL()
        {
            expandContents();
             return embeddedItem.PIDL;
        }

        protected override PIDL getPIDLRel()
        {
            expandContents();
            return embeddedItem.PIDLRel;
        }

        protected override string getFullName()
        {
            expandContents();
            return embeddedItem.FullName ;
        }

        #endregion

        #region VirtualFileSystemInfoExA Abstract Method Implementation

        /// <summary>
        /// A FileBasedInfoExA returns itself, a virtual directory returns its Root, and any other
        /// item returns its parent's Root. A root that is not file-based gives null through the as
        /// cast.
        /// </summary>
        internal static FileBasedInfoExA getRootArchive(VirtualFileSystemInfoExA item)
        {
            return (item is FileBasedInfoExA) ? item as FileBasedInfoExA :
                    (item is VirtualDirectoryInfoExA) ? (item as VirtualDirectoryInfoExA).Root as FileBasedInfoExA :
                    item.Parent.Root as FileBasedInfoExA;
        }

        protected override IDirectoryInfoExA initParent()
        {
            // For a nested archive, the parent is found by parsing the directory part of the
            // backing file's ParseName. Example: C:\a\outer.zip\inner.zip resolves C:\a\outer.zip.
            if (embeddedArchive is FileBasedInfoExA)
            { //when embeddedArchive is Archive, we need to return relative to parent returning 

                string parseName = System.IO.Path.GetDirectoryName(embeddedArchive.ParseName);
                IDirectoryInfoExA root = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(parseName);
                if (root == null) throw new Exception("Internal exception : FBFSInfoExA.initParent()");
                return root;
            }

            else
                return embeddedArchive.Parent;

        }


        #endregion

        #region VirtualFileSystemInfoExA Abstract Methods
        /// <summary>
        /// The backing file is refreshed before the base refresh runs.
        /// </summary>
        public override void Refresh()
        {
            embeddedArchive.Refresh();
            
            base.Refresh();
        }

        
        /// <summary>
        /// Does nothing if the item already exists. Example: Name "new.7z" has Extension ".7z", so
        /// "7z" is passed on. A name with no extension throws NotSupportedException.
        /// </summary>
        public override void Create()
        {
            if (!Exists)
            {
                if (Extension != "")
                {
                    string ext = Extension.Substring(1);
                    directoryLister.CreateVirtualDirectory(Parent, Name, ext);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        public override void AlertChildIsModified(VirtualFileSystemInfoExA sender, VirtualFileSystemInfoExA originalSender, ModifiedAction action)
        {

            if (action != ModifiedAction.maRemoved)
            {
                //this check back up to ensure an extracted item isnt packed back again
                IDirectoryInfoExA originalRoot = COFETools.getDirectoryRoot(originalSender, true);
                IDirectoryInfoExA thisRoot = COFETools.getDirectoryRoot(this, true);

                // Repacking happens only when the changed item's direct parent is this directory
                // and its root differs. Removals skip repacking.
                if (originalSender.Parent.Equals(this))
                    if (!originalRoot.Equals(thisRoot))
                    {
                        Debug.WriteLine("Recompressing " + originalSender.ParseName);
                        directoryLister.Put(this, originalRoot, false);
                    }
            }

            // This always runs, with this as both senders and maChanged as the action, whatever
            // action came in.
            base.AlertChildIsModified(this,this, ModifiedAction.maChanged);

        }

        public void expandContents()
        {
            directoryLister.ExpandAll(this);
        }


        #endregion

        #region FileBasedInfoExA Constructor and Initialisation

        void initEmbedded(IFileInfoExA archive)
        {
            // The field is assigned before the null check. If a debugger is attached, it breaks
            // before the exception is thrown.
            embeddedArchive = archive;
            DirectoryType = DirectoryInfoEx.DirectoryTypeEnum.Virtual;
            if (embeddedArchive == null) { if (Debugger.IsAttached) Debugger.Break(); throw new Exception("Internal error, Init embeddedArchive failed."); }
        }

        void init(string parseName)
        {

            // One trailing backslash is trimmed. Example: "C:\x\a.zip\" becomes "C:\x\a.zip".
            if (parseName.EndsWith(@"\")) parseName = parseName.Substring(0, parseName.Length - 1);

            // A real file at the path is wrapped directly. Otherwise the name is looked up inside
            // its resolved parent.
            if (FileEx.Exists(parseName))
                initEmbedded(new FileInfoExA(parseName));
            else
            {
                string parentPath = PathEx.GetDirectoryName(parseName);
                string name = PathEx.GetFileName(parseName);
                IDirectoryInfoExA parent = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(parentPath);
                if (parent == null) throw new IOException(parentPath + " does not exists!");
                try
                {
                    IFileSystemInfoExA item = FileSystemInfoExA.FromStringIterate(parent, name);
                    // This IOException is not a FileNotFoundException, so the catch below does not
                    // handle it and it reaches the caller.
                    if (!(item is FileBasedInfoExA)) throw new IOException(parseName + " is not an archive!");

                    // The found item's backing file object is shared with this instance.
                    initEmbedded((item as FileBasedInfoExA).embeddedArchive);
                }
                catch (FileNotFoundException)
                {
                    // A missing entry is created inside a virtual parent. Under a non-virtual
                    // parent, a FileInfoExA is made for the path as it stands.
                    if (parent is VirtualDirectoryInfoExA)
                        initEmbedded((parent as VirtualDirectoryInfoExA).CreateFile(name));
                    else
                        initEmbedded(new FileInfoExA(parseName));

                }
            }
        }

        public FileBasedInfoExA(IFileInfoExA rootFile)
            : base(rootFile)
        {
            initEmbedded(rootFile);
        }

       public FileBasedInfoExA(string parseName)
            : base(parseName, "", true, false)
        {
            init(parseName);
        }

       internal FileBasedInfoExA(string parseName, bool hasSubFolder, bool refreshed)
            : base(parseName, "", hasSubFolder, refreshed)
        {
            init(parseName);
        }
        
       /// <summary>
       /// Deserialization reads the backing file under the key that GetObjectData writes, so the
       /// two keys must stay identical.
       /// </summary>
       public FileBasedInfoExA(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            initEmbedded((IFileInfoExA)info.GetValue("EmbeddedArchive", typeof(IFileInfoExA)));
        }

        #endregion

        #region Serialization
        /// <summary>
        /// The base data is written first, and then the backing file is added under
        /// "EmbeddedArchive".
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("EmbeddedArchive", embeddedArchive);
        }


        #endregion
    }
}
