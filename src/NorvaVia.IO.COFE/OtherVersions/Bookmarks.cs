/*
 * Models a bookmarks tree as virtual directories: a root bookmarks node, nested bookmark folders,
 * and link entries that redirect to other directories, plus a provider of context-menu commands
 * for them. Folder types hand listing to the shared BookmarkDirectoryLister instance and load an
 * embedded icon once per type in their static constructors. BookmarkDirectoryInfoExA's static
 * constructor also calls BookmarkDirectoryLister.Register, so registration runs before any
 * instance of it or its subclass is built. Links answer existence and deletion through the same
 * lister and build their parse name from the parent's parse name and their label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.IO.Tools;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Gim;

using NorvaVia.IO.PIDL;
using NorvaVia.Translation;
using NorvaVia.IO;

namespace NorvaVia.IO.COFE {
    internal class BookmarkCustomCommandProvider : ICustomCommandProviderExA {
        public static BookmarkCustomCommandProvider Instance = new BookmarkCustomCommandProvider();
        /// <summary>
        /// Commands are chosen only from the runtime type of the first item; the remaining items
        /// are ignored. A null or empty array yields an empty command array with customMenuOnly
        /// left false.
        /// </summary>
        public NorvaVia.IO.COFE.Command.CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly,out string[] disabledItems) {
            disabledItems = new string[] { };
            customMenuOnly = false;
            List<NorvaVia.IO.COFE.Command.CustomCommandExA> commands = new List<NorvaVia.IO.COFE.Command.CustomCommandExA>();
            if (items != null && items.Length > 0) {
                // BookmarkInfoExA derives from BookmarkDirectoryInfoExA, so this test must come
                // first; otherwise the root node would also be offered Remove.
                if (items[0] is BookmarkInfoExA) {
                    customMenuOnly = true;
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.NewFolder,false));
                } else if (items[0] is BookmarkDirectoryInfoExA) {
                    customMenuOnly = true;
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.NewFolder, false));
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.Remove, false));
                } else if (items[0] is BookmarkLinkInfoExA) {
                    customMenuOnly = true;
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.OpenDirectory, true));
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.Remove, true));
                }
            }
            return commands.ToArray();
        }
        /// <summary>
        /// The work-based overload never offers commands and always returns an empty array.
        /// </summary>
        public NorvaVia.IO.COFE.Command.CustomCommandWork[] QueryCustomCommand(IWork work) {
            return new NorvaVia.IO.COFE.Command.CustomCommandWork[] {};
        }
    }

    public class BookmarkInfoExA : BookmarkDirectoryInfoExA, ISpecialIcon {
        private static Bitmap _specialIcon;
        static BookmarkInfoExA() {
            // If the resource is not found the stream is null, no bitmap is made and SpecialIcon
            // returns null; otherwise white pixels are made transparent.
            Stream st = IOTools.LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "NorvaVia.IO.COFE", "bookmarksicon.png");            
            if (st!=null) {
                _specialIcon = new Bitmap(st);
                _specialIcon.MakeTransparent(Color.White);
            }
        }
        public BookmarkInfoExA()  {
            // Marks the root bookmarks node as a ParentLinkCollection directory.
            DirectoryType = DirectoryInfoEx.DirectoryTypeEnum.ParentLinkCollection;
        }
        protected override string getLabel() {
            return Texts.strBookmarks;
        }
        protected override string getParseName() {
            // When the lister's root parent is the desktop, the root is addressed by the lister's
            // RootDirectoryName instead of the base class's parse name.
            if (BookmarkDirectoryLister.RootParent.Equals(DirectoryInfoExA.DesktopDirectory))
                return BookmarkDirectoryLister.RootDirectoryName;
            else return base.getParseName();
        }
        public Bitmap SpecialIcon {
            get { return _specialIcon; }
        }
    }

    public class BookmarkDirectoryInfoExA : VirtualDirectoryInfoExA, ISpecialIcon {
        private static Bitmap _specialIcon;
        private IInternalDirectoryInfoExA _parent;
        static BookmarkDirectoryInfoExA() {       
            // Registration sits in the static constructor so it happens once, before the lister is
            // first needed by any bookmark folder.
            BookmarkDirectoryLister.Register();
            Stream st = IOTools.LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "NorvaVia.IO.COFE", "bookmarksicon.png");
            if (st != null) {
                _specialIcon = new Bitmap(st);
                _specialIcon.MakeTransparent(Color.White);
            }
        }
        #region IDirectoryInfoEx Member
        public override IDirectoryLister directoryLister {
            get { return BookmarkDirectoryLister.Instance; }
        }
        #endregion     
        protected override System.IO.FileAttributes getAttributes() {
            return System.IO.FileAttributes.Directory;
        }
        /// <summary>
        /// All three timestamps are read from the clock on every call, so two reads of the same
        /// folder can differ.
        /// </summary>
        protected override System.DateTime getCreationTime() {
            return DateTime.Now;
        }
        protected override System.DateTime getLastAccessTime() {
            return DateTime.Now;
        }
        protected override System.DateTime getLastWriteTime() {
            return DateTime.Now;
        }
        protected override COFEAttributes getCOFEAttributes() {
            // Adds link-collection, custom-sort and changing-sub-entry flags on top of whatever
            // the base reports.
            return base.getCOFEAttributes() | COFEAttributes.LinkCollections | COFEAttributes.CustomSortMethod | COFEAttributes.SubEntriesCanChange;
        }
        /// <summary>
        /// The parent comes from an "as" cast, so _parent is null when RootParent does not
        /// implement IInternalDirectoryInfoExA.
        /// </summary>
        protected BookmarkDirectoryInfoExA()
            : base(BookmarkDirectoryLister.RootParent, BookmarkDirectoryLister.RootDirectoryName) {
            _parent = BookmarkDirectoryLister.RootParent as IInternalDirectoryInfoExA;
        }

        internal BookmarkDirectoryInfoExA(BookmarkDirectoryInfoExA parent, string dirName)
            : base(parent, dirName) {
            _parent = parent;
        }
        /// <summary>
        /// Unlike the two-argument constructor, this one passes parseName and relativePath straight
        /// to the base instead of deriving them from the parent.
        /// </summary>
        protected BookmarkDirectoryInfoExA(BookmarkDirectoryInfoExA parent,
            string parseName,
            string relativePath, bool hasSubFolder, bool refreshed)
            : base(parseName, relativePath, hasSubFolder, refreshed) {
            _parent = parent;
        }

        public Bitmap SpecialIcon {
            get { return _specialIcon; }
        }
    }

    public class BookmarkLinkInfoExA : RedirectDirectoryInfoExA, IVirtualFileSystemInfoExA,IFileSystemInfoExA {
        private BookmarkLink _link;
        internal BookmarkLinkInfoExA(IDirectoryInfoExA parent, IDirectoryInfoExA dir, string label)
            : base(parent, dir, label) {
        }
        /// <summary>
        /// A string matches when it equals either ParseName or BookmarkParseName, ignoring case;
        /// other objects use the base comparison.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is string) {
                string path = obj as string;
                return string.Equals(ParseName, path, StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(BookmarkParseName, path, StringComparison.InvariantCultureIgnoreCase);
            } else return base.Equals(obj);
        }
        protected override string getName() {
            return Label;
        }
        protected override string getParseName() {
            return BookmarkParseName;
        }
        public override int GetHashCode() {
            return ParseName.GetHashCode();
        }

        /// <summary>
        /// A link exists only if the base check passes and the lister still reports this link.
        /// </summary>
        protected override bool getExists() {
            return base.getExists() && BookmarkDirectoryLister.Instance.Exists(this);
        }

        /// <summary>
        /// Deletion goes to the lister with this link, in place of the base class's Delete.
        /// </summary>
        public override void Delete() {
            BookmarkDirectoryLister.Instance.Delete(this,true);
        }
        protected override COFEAttributes getCOFEAttributes() {
            return base.getCOFEAttributes() | COFEAttributes.LinkCollections | COFEAttributes.CustomSortMethod;
        }

        #region IFileSystemInfoEx Members


        /// <summary>
        /// Links have no temporary path, no relative path and never expand, so these members return
        /// fixed values.
        /// </summary>
        public string TempPath {
            get { return null; }
        }
        #region IRelativeFileSystemInfo Members

        public string RelativePath {
            get { return null; }
        }

        #endregion
        public void expandSelf() {
        }

        public bool IsExpanded {
            get { return false; }
        }
        #endregion

        #region IBookmark Members

        /// <summary>
        /// Path.Combine joins the parent's parse name and the label, e.g. parent "A" and label
        /// "Docs" give "A\Docs" on Windows.
        /// </summary>
        public string BookmarkParseName {
            get { return Path.Combine(Parent.ParseName, Label); }
        }

        #endregion
    }



}
