/*
 * Presents a tree of bookmarks as a virtual directory under the desktop, and keeps that tree in an
 * XML file in the COFE directory. BookmarkFolder and BookmarkLink nodes form the tree in memory,
 * with the static XmlRoot at its top. BookmarkDirectoryLister maps parse names such as
 * "Bookmarks\Work\Docs" onto that tree. It lists, creates, renames, moves, reorders and deletes
 * entries, and calls Save after each change. BookmarkInfoExA stands for the root,
 * BookmarkDirectoryInfoExA for folders, and BookmarkLinkInfoExA wraps a linked directory under its
 * bookmark label. The lister's static constructor loads the file, and AllBookmarkLinks is rebuilt
 * from the tree after a successful load or save.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Tools;
using System.Reflection;
using NorvaVia.IO;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// A folder node of the bookmark tree seen as a directory; listing and existence checks go to
    /// the shared BookmarkDirectoryLister.
    /// </summary>
    public class BookmarkDirectoryInfoExA : VirtualDirectoryInfoExA, ISpecialIcon
    {
        /// <summary>
        /// Touching any bookmark directory type registers the lister and the command provider;
        /// Register skips repeat calls through its own flag. The icon comes from an embedded
        /// resource, with white made transparent.
        /// </summary>
        static BookmarkDirectoryInfoExA()
        {
            BookmarkDirectoryLister.Register();
            _specialIcon = new Bitmap(IOTools.LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "NorvaVia.IO.COFE.Bookmark", "bookmarksicon.png"));
            _specialIcon.MakeTransparent(Color.White);

        }

        public override IDirectoryLister directoryLister
        {
            get { return BookmarkDirectoryLister.Instance; }
        }

        protected override FileAttributes getAttributes()
        {
            return FileAttributes.Directory;
        }

        /// <summary>
        /// The stored entries hold no time stamps, so each time value is the current moment when it
        /// is read.
        /// </summary>
        protected override DateTime getCreationTime()
        { return DateTime.Now; }

        protected override DateTime getLastAccessTime()
        { return DateTime.Now; }

        protected override DateTime getLastWriteTime()
        { return DateTime.Now; }

        /// <summary>
        /// Adds Modifiable, RequiresTempPath and WritableContent to whatever flags the base class
        /// reports.
        /// </summary>
        protected override COFEAttributes getCOFEAttributes()
        {
            return base.getCOFEAttributes() | COFEAttributes.Modifiable | COFEAttributes.RequiresTempPath | COFEAttributes.WritableContent ;
        }


        /// <summary>
        /// Root constructor: the parent is RootParent, the desktop unless it is changed. _parent
        /// ends up null if RootParent does not implement IInternalDirectoryInfoExA.
        /// </summary>
        protected BookmarkDirectoryInfoExA()
            : base(BookmarkDirectoryLister.RootParent, BookmarkDirectoryLister.RootDirectoryName)
        {
            this._parent = BookmarkDirectoryLister.RootParent as IInternalDirectoryInfoExA;
        }

        /// <summary>
        /// Child folder under a bookmark folder. parent is kept as well, because initParent returns
        /// _parent.
        /// </summary>
        internal BookmarkDirectoryInfoExA(BookmarkDirectoryInfoExA parent, string dirName)
            : base(parent, dirName)
        {
            _parent = parent;
        }
        /// <summary>
        /// Builds from an already known parse name and relative path, handing hasSubFolder and
        /// refreshed through to the base constructor.
        /// </summary>
        protected BookmarkDirectoryInfoExA(BookmarkDirectoryInfoExA parent, string parseName, string relativePath, bool hasSubFolder, bool refreshed)
            : base(parseName, relativePath, hasSubFolder, refreshed)
        {
            _parent = parent;
        }

        static Bitmap _specialIcon;
        public Bitmap SpecialIcon
        { get { return _specialIcon; } }

        /// <summary>
        /// Set by each constructor and returned by initParent.
        /// </summary>
        IInternalDirectoryInfoExA _parent;
        protected override IDirectoryInfoExA initParent()
        { return _parent; }

        /// <summary>The bookmarks root.</summary>
        public static BookmarkInfoExA RootDirectory
        { get { return new BookmarkInfoExA(); } }

        /// <summary>The bookmark entry at name, a path inside the bookmarks root ("Folder\Label").</summary>
        public static IDirectoryInfoExA NewDirectoryMapping(string name)
        { return FileSystemInfoExA.FromStringParse(PathEx.Combine(BookmarkDirectoryLister.RootDirectoryName, name)) as IDirectoryInfoExA; }
    }
    /// <summary>
    /// Base of the stored tree nodes. Equals and GetHashCode use only Label, with an ordinal,
    /// case-sensitive compare, while BookmarkFolder's indexer matches labels ignoring case.
    /// </summary>
    [Serializable]
    public abstract class BookmarkBase : System.Runtime.Serialization.ISerializable
    {
        public string Label { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is BookmarkBase)) return false;
            return string.Equals((obj as BookmarkBase).Label, Label);
        }

        public override int GetHashCode()
        {
            // Two null labels are Equal, so both must hash alike; -1 serves as their shared value.
            if (Label == null) return -1;
            return Label.GetHashCode();
        }

        /// <summary>
        /// Deserialization constructor; reads back the "Label" value that GetObjectData writes.
        /// </summary>
        protected BookmarkBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Label = info.GetString("Label");
        }

        public BookmarkBase(string label)
        {
            Label = label;
        }

        public BookmarkBase()
        { }

        #region ISerializable Members

        /// <summary>
        /// Writes Label; the derived classes call this after adding their own values.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Label", Label);
        }

        #endregion
    }
    /// <summary>
    /// A leaf entry: a label plus the parse name of the directory it points at. ToString returns
    /// that parse name.
    /// </summary>
    [Serializable]
    public class BookmarkLink : BookmarkBase, System.Runtime.Serialization.ISerializable
    {
        public string ParseName { get; set; }
        #region Constructor
        public BookmarkLink(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            ParseName = info.GetString("ParseName");
        }

        public BookmarkLink(string label, string parseName)
            : base(label)
        {
            ParseName = parseName;
        }

        public BookmarkLink()
        { }
        #endregion

        public override string ToString()
        {
            return ParseName;
        }

        #region ISerializable Members

        /// <summary>
        /// Interface calls land here; it adds ParseName, then calls the public base method, which
        /// adds Label.
        /// </summary>
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ParseName", ParseName);
            this.GetObjectData(info, context);
        }
        #endregion
    }
    /// <summary>
    /// The bookmarks root, shown as a library whose label is the translated "Bookmarks" text.
    /// </summary>
    public class BookmarkInfoExA : BookmarkDirectoryInfoExA, ISpecialIcon
    {
        static BookmarkInfoExA()
        {
            _specialIcon = new Bitmap(IOTools.LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "NorvaVia.IO.COFE.Bookmark", "bookmarksicon.png"));
            _specialIcon.MakeTransparent(Color.White);

        }        

        public BookmarkInfoExA()
        { DirectoryType = DirectoryInfoEx.DirectoryTypeEnum.Library; }

        protected override string getLabel()
        { return NorvaVia.Translation.Texts.strBookmarks; }

        /// <summary>
        /// When the root sits on the desktop, its parse name is just RootDirectoryName. That bare
        /// form is the one ParseDisplayName and constructExA recognise.
        /// </summary>
        protected override string getParseName()
        {
            if (BookmarkDirectoryLister.RootParent.Equals(DirectoryInfoExA.DesktopDirectory))
                return BookmarkDirectoryLister.RootDirectoryName;
            return base.getParseName();
        }


        /// <summary>
        /// This icon field and the new SpecialIcon hide the base ones, so callers typed as
        /// BookmarkInfoExA read this copy.
        /// </summary>
        static Bitmap _specialIcon;
        public new Bitmap SpecialIcon
        { get { return _specialIcon; } }
    }

    /// <summary>
    /// Hash helpers keyed on parse names. The two-string form hashes Path.Combine(item, subitem),
    /// so a pair hashes like its joined path.
    /// </summary>
    static class BookmarkTools
    {
        public static int CalculateHashCode(IFileSystemInfoExA item)
        {
            return item.ParseName.GetHashCode();
        }
        public static int CalculateHashCode(string item)
        {
            return item.GetHashCode();
        }
        public static int CalculateHashCode(string item, string subitem)
        {
            return Path.Combine(item, subitem).GetHashCode();
        }

    }

    /// <summary>
    /// Shows a real directory under its bookmark label. Its parse name is the bookmark path, parent
    /// path plus label, not the target's own path.
    /// </summary>
    public class BookmarkLinkInfoExA : RedirectDirectoryInfoExA, IVirtualFileSystemInfoExA, IFileSystemInfoExA
    {
        BookmarkLink _link;

        internal BookmarkLinkInfoExA(IDirectoryInfoExA parent, IDirectoryInfoExA dir, string label)
            : base(parent, dir, label)
        { }

        /// <summary>
        /// A string matches when it equals either ParseName or BookmarkParseName, ignoring case.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                string path = (obj as String);
                return string.Equals(ParseName, path, StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(BookmarkParseName, path, StringComparison.InvariantCultureIgnoreCase);
            }
            else
                return base.Equals(obj);
        }

        protected override string getName()
        {
            return Label;
        }
        protected override string getParseName()
        {
            return BookmarkParseName;
        }
        public override int GetHashCode()
        {
            return ParseName.GetHashCode();
        }
        /// <summary>
        /// True only while the target still exists and the parent bookmark folder still holds a
        /// link with this label.
        /// </summary>
        protected override bool getExists()
        {
            return base.getExists() && BookmarkDirectoryLister.Instance.Exists(this);
        }

        /// <summary>
        /// Removes the bookmark entry from the tree with alerts on; the linked directory is not
        /// touched.
        /// </summary>
        public override void Delete()
        {
            BookmarkDirectoryLister.Instance.Delete(this, true);
        }
        protected override COFEAttributes getCOFEAttributes()
        {
            return base.getCOFEAttributes() | COFEAttributes.RequiresTempPath | COFEAttributes.WritableContent ;
        }

        /// <summary>
        /// These members fill the IVirtualFileSystemInfoExA contract with no temp copy and no
        /// expansion.
        /// </summary>
        public string TempPath
        { get { return null; } }
        public string RelativePath
        { get { return null; } }
        public void expandSelf()
        { }
        public bool IsExpanded
        { get { return false; } }

        /// <summary>
        /// For example, parent "Bookmarks\Work" and label "Docs" give "Bookmarks\Work\Docs".
        /// </summary>
        public string BookmarkParseName { get { return Path.Combine(Parent.ParseName, Label); } }
    }

	/// <summary>
	/// Shared lister behind every bookmark item. All changes edit XmlRoot and then call Save to
	/// rewrite the XML file.
	/// </summary>
	public class BookmarkDirectoryLister : IDirectoryLister
    {
        internal static BookmarkDirectoryLister Instance =  new BookmarkDirectoryLister();
        public static string RootDirectoryName = "Bookmarks";
        /// <summary>
        /// The in-memory tree. Load and Save can replace it with a new object.
        /// </summary>
        public static BookmarkRoot XmlRoot = new BookmarkRoot();
        /// <summary>
        /// Looked up by a directory's parse name in IsBookmarked. RemoveBookmark parses the stored
        /// value as a bookmark entry.
        /// </summary>
        public static Dictionary<string, string> AllBookmarkLinks = new Dictionary<string, string>();
        /// <summary>
        /// AppendItems offers the bookmarks root only as a child of this directory.
        /// </summary>
        public static IDirectoryInfoExA RootParent = DirectoryInfoExA.DesktopDirectory;

        //Path
        static string bookmarkPath = Path.Combine(Constants.CofeDir, "Bookmarks.xml");

        static bool _registered = false;
        public static void Register()
        {
            if (!_registered)
            {
                DirectoryListerLibrary.Register(Instance);
                CustomCommandProviderLibrary.Register(BookmarkCustomCommandProvider.Instance);
                _registered = true;
            }
        }

        #region xml i/o
        /// <summary>
        /// Runs Load once, before the type is first used, so the tree is filled from the file.
        /// </summary>
        static BookmarkDirectoryLister()
        {
            Load();
        }

        /// <summary>
        /// With no file, XmlRoot stays the empty root it started as. Any read or parse error
        /// replaces it with an empty root and leaves AllBookmarkLinks as it was.
        /// </summary>
        private static void Load()
        {
            Directory.CreateDirectory(Constants.CofeDir);
            if (File.Exists(bookmarkPath))
            {
                try
                {
                    // The reader is closed once read, also when deserialization throws.
                    TextReader reader = new StreamReader(bookmarkPath);
                    // Lists the node types so the serializer can read back links and folders held
                    // in the tree.
                    System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(BookmarkRoot), new Type[] { typeof(BookmarkLink), typeof(BookmarkFolder), typeof(BookmarkBase) });
                    using (reader) XmlRoot = (BookmarkRoot)deserializer.Deserialize(reader);
                    AllBookmarkLinks = XmlRoot.GetAllBookmarkLinks();
                }
                catch
                { XmlRoot = new BookmarkRoot(); }
            }


        }

        /// <summary>
        /// Writes to a ".tmp" file first and then copies it over the real file. A serialization
        /// failure therefore leaves the previous file intact.
        /// </summary>
        private static void Save()
        {
            Directory.CreateDirectory(Constants.CofeDir);
            string tempFile = bookmarkPath + ".tmp";
            try
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);

                TextWriter writer = new StreamWriter(tempFile);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(BookmarkRoot), new Type[] { typeof(BookmarkLink), typeof(BookmarkFolder), typeof(BookmarkBase) });
                using (writer) serializer.Serialize(writer, XmlRoot);

                File.Copy(tempFile, bookmarkPath, true);
                AllBookmarkLinks = XmlRoot.GetAllBookmarkLinks();
            }
            catch (System.Exception)
            {
                // On failure this breaks into an attached debugger, then reloads from the file.
                // In-memory changes made since the last good save are dropped.
                if (Debugger.IsAttached)
                    Debugger.Break();
                Load();
            }
        }

        /// <summary>
        /// Accepts either a directory's parse name found in AllBookmarkLinks or a bookmark path
        /// itself. Nothing happens when neither parses to a bookmark link.
        /// </summary>
        public static void RemoveBookmark(string parseName)
        {
            BookmarkLinkInfoExA info = null;
            if (AllBookmarkLinks.ContainsKey(parseName))
            {
                string realBookmarkPath = AllBookmarkLinks[parseName];
                info = FileSystemInfoExA.FromStringParse(realBookmarkPath) as BookmarkLinkInfoExA;
            }
            else
               info  = FileSystemInfoExA.FromStringParse(parseName)as  BookmarkLinkInfoExA;
            if (info != null) info.Delete();
        }

        /// <summary>
        /// An exact key lookup in AllBookmarkLinks, so it reflects the tree as of the last load or
        /// save.
        /// </summary>
        public static bool IsBookmarked(string parseName)
        {
            return AllBookmarkLinks.ContainsKey(parseName);
        }
        public static bool IsBookmarked(IDirectoryInfoExA dir)
        {
            return IsBookmarked(dir.ParseName);
        }
        #endregion
        ~BookmarkDirectoryLister()
        {
        }

        #region Helper

        /// <summary>
        /// Strips the bookmark root's parse name and surrounding separators to get a path relative
        /// to the root, with backslashes. A result of "" means the root itself.
        /// </summary>
        string parseNameToBookmarkName(string parseName)
        {
            // Builds a root object to get its current parse name. For example,
            // "Bookmarks\Work/Docs" gives "\Work/Docs", then "Work/Docs" after trimming, then
            // "Work\Docs". Input that does not start with the root is returned unchanged.
            string path = (new BookmarkInfoExA()).ParseName;
            if (parseName.StartsWith(path, StringComparison.InvariantCultureIgnoreCase))
            {
                return parseName.Substring(path.Length).Trim(new char[] { '\\', '/' }).Replace('/', '\\');
            }
            return parseName;

        }

        /// <summary>
        /// Returns XmlRoot for the root itself, otherwise walks the tree; null when any segment is
        /// missing.
        /// </summary>
        BookmarkBase parseNameToBookmark(string parseName)
        {
            string path = parseNameToBookmarkName(parseName);
            if (path == "") return XmlRoot;
            return XmlRoot.Lookup(path);
        }

        

        /// <summary>
        /// Recursive. For "Bookmarks\Work\Docs" it builds "Bookmarks\Work", which builds the root,
        /// then wraps the entry found at each level. Returns null when the entry or a parent cannot
        /// be built.
        /// </summary>
        FileSystemInfoExA constructExA(string parseName)
        { 
            if (parseName.Equals(RootDirectoryName,StringComparison.InvariantCultureIgnoreCase ))
                return new BookmarkInfoExA();

            BookmarkBase item = XmlRoot.Lookup(parseNameToBookmarkName(parseName)); 
            IDirectoryInfoExA parent = constructExA(System.IO.PathEx.GetDirectoryName(parseName)) as IDirectoryInfoExA;
            if (parent != null )
            {
                if (item is BookmarkLink)
                {
                    BookmarkLink link = item as BookmarkLink; 
                    // The link's target is parsed again from its stored parse name on every
                    // construction.
                    return new BookmarkLinkInfoExA(parent, FileSystemInfoExA.FromStringParse(link.ParseName) as IDirectoryInfoExA    , link.Label); 
                }
                else if (item is BookmarkFolder)
                { 
                    BookmarkFolder folder = item as BookmarkFolder;
                    return new BookmarkDirectoryInfoExA(parent as BookmarkDirectoryInfoExA, folder.Label); 
                }
            }
            return null;
        }

        #endregion
        #region IDirectoryLister Members

        /// <summary>
        /// Lists a snapshot of the folder's entries so that removals during the loop do not disturb
        /// it. Because this is an iterator, the lock stays held between yields until enumeration
        /// ends or is disposed.
        /// </summary>
        public IEnumerable<FileSystemInfoExA> List(IVirtualDirectoryInfoExA parent, bool refresh)
        {
            lock (XmlRoot)
            {
                BookmarkFolder folder = parseNameToBookmark(parent.ParseName) as BookmarkFolder;
                if (folder == null ) yield break;
                BookmarkBase[] items = folder.SubItems.ToArray();
                foreach (BookmarkBase item in items)
                {
                    if (item is BookmarkFolder)
                    {
                        yield return new BookmarkDirectoryInfoExA(parent as BookmarkDirectoryInfoExA, item.Label);
                    }
                    else if (item is BookmarkLink)
                    {
                        string err = null;
                        BookmarkLinkInfoExA retVal = null;
                        try
                        { retVal = new BookmarkLinkInfoExA(parent, FileSystemInfoExA.FromStringParse((item as BookmarkLink).ParseName) as IDirectoryInfoExA, item.Label); }
                        catch
                        { err = item.Label; }
                        // A link whose target throws while parsing is dropped from the in-memory
                        // folder. The file changes only at the next Save.
                        if (retVal != null) yield return retVal;
                        else if (err != null) folder.Remove(err);
                    }
                }
            }
        }


        /// <summary>
        /// The root always exists. Otherwise the parent folder must hold an entry with this name
        /// whose kind matches the item, folder for folder and link for link.
        /// </summary>
        public bool Exists(IVirtualFileSystemInfoExA item)
        {
            if (item is BookmarkInfoExA)
                return true;
            BookmarkFolder folder = parseNameToBookmark(item.Parent.ParseName) as BookmarkFolder;
            if (folder == null)
                return false;
            BookmarkBase match = folder[item.Name];
            if (match == null) return false;
            if ((item is BookmarkDirectoryInfoExA) && (match is BookmarkFolder)) return true;
            if ((item is BookmarkLinkInfoExA) && (match is BookmarkLink)) return true;

            return false;
        }
        /// <summary>
        /// Expanding a folder creates its temp directory and copies each link's target into it,
        /// recursing into subfolders. A link on its own needs no expansion, and any other type
        /// raises NotSupportedException.
        /// </summary>
        public void Expand(IVirtualFileSystemInfoExA item)
        {
            if (item is BookmarkLinkInfoExA)
            {
                string parseName = (item as BookmarkLinkInfoExA).embeddedItem.FullName;
                return;
            }
            if (item is BookmarkDirectoryInfoExA)
            {
                BookmarkDirectoryInfoExA folder = item as BookmarkDirectoryInfoExA;
                Directory.CreateDirectory(item.TempPath);
                DirectoryInfoExA tempdir = new DirectoryInfoExA(item.TempPath );

                foreach (FileSystemInfoExA info in folder.GetFileSystemInfos() )
                {
                    IVirtualFileSystemInfoExA iinfo = info as IVirtualFileSystemInfoExA;
                    if (iinfo is BookmarkLinkInfoExA)
                        COFETools.Copy((iinfo as BookmarkLinkInfoExA).embeddedItem , tempdir ,  false);
                    else
                        Expand(iinfo);
                }
                return;
            }
            throw new NotSupportedException( Translation.Texts.strUnsupportedTypes);
        }

        /// <summary>
        /// The tree holds only folders and links, so files cannot be created.
        /// </summary>
        public IVirtualFileSystemInfoExA CreateFile(IVirtualFileSystemInfoExA parent, string name)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Adds a folder under parent, saves, and returns a new object for it. A parent that is not
        /// a folder in the tree raises FileNotFoundException.
        /// </summary>
        public IVirtualDirectoryInfoExA CreateDirectory(IVirtualDirectoryInfoExA parent, string dir)
        {
            BookmarkFolder folder = parseNameToBookmark(parent.ParseName) as BookmarkFolder ;
            if (folder == null) throw new System.IO.FileNotFoundException(string.Format(Translation.Texts.strNotFound, parent.Label), parent.ParseName);
            folder.AddBookmarkFolder(dir);
            // AddBookmarkFolder silently skips a duplicate label, so only a folder with that label
            // passes this check.
            if (!(folder[dir] is BookmarkFolder))
                throw new Exception(string.Format(Translation.Texts.strCreationFailed, dir));
            Save();
            return new BookmarkDirectoryInfoExA(parent as BookmarkDirectoryInfoExA, dir);
        }

        /// <summary>
        /// Virtual directories of other types are not created here; callers get null.
        /// </summary>
        public IVirtualDirectoryInfoExA CreateVirtualDirectory(IDirectoryInfoExA parent, string dir, string type)
        {
            return null;
        }
        /// <summary>
        /// Changes the entry's label, saves, and then notifies watchers with the new item and the
        /// old path.
        /// </summary>
        public void Rename(IVirtualFileSystemInfoExA item, string newName)
        {
            string itemPath = item.ParseName;
            BookmarkBase bookmark = parseNameToBookmark(itemPath );
            if (bookmark == null) throw new System.IO.FileNotFoundException(string.Format(Translation.Texts.strNotFound, item.Label), itemPath);
            // Labels are unique within a folder: a label another entry there has is refused.
            BookmarkBase sibling = (parseNameToBookmark(PathEx.GetDirectoryName(itemPath)) as BookmarkFolder)[newName];
            // The sibling lookup ignores case, so renaming "docs" to "Docs" finds the entry itself
            // and is allowed.
            if (sibling != null && sibling != bookmark) throw new System.IO.IOException(string.Format(Translation.Texts.strCreationFailed, newName));
            if (bookmark is BookmarkFolder)
                (bookmark as BookmarkFolder).Label = newName;
            else if (bookmark is BookmarkLink )
                (bookmark as BookmarkLink).Label = newName;
            else throw new NotSupportedException();

            Save();

            // For example, "Bookmarks\Work\Old" renamed to "New" gives "Bookmarks\Work\New".
            string newPath = PathEx.Combine(PathEx.GetDirectoryName(itemPath), newName);
            IFileSystemInfoExA newInfo = FileSystemInfoExA.FromStringParse(newPath); 
            FileSystemWatcherLibrary.notifyRenamed(this, newInfo, itemPath);
        }

        /// <summary>
        /// Moving a bookmark link re-adds it here with the same label and target. Any other
        /// directory gets a new link under its own label. Returns the new path, or null when that
        /// path does not parse.
        /// </summary>
        public string Put(IVirtualDirectoryInfoExA dir, IFileSystemInfoExA item, bool raiseAlert)
        {
            BookmarkFolder folder = parseNameToBookmark(dir.ParseName) as BookmarkFolder;
            if (folder == null) throw new System.IO.FileNotFoundException(string.Format(Translation.Texts.strNotFound, dir.Label), dir.ParseName);
            if ((item is BookmarkLinkInfoExA))
            {
                string parseName = (item as BookmarkLinkInfoExA).embeddedItem.ParseName;
                // AddBookmarkLink ignores a label already present in this folder, so a name clash
                // with another entry keeps that entry and fails before this bookmark is deleted.
                if (folder[item.Label] != null && folder[item.Label] != parseNameToBookmark(item.ParseName))
                    throw new System.IO.IOException(string.Format(Translation.Texts.strCreationFailed, item.Label));
                // The old entry is removed, and saved, before the add. When the destination is the
                // same folder, this keeps AddBookmarkLink from skipping the label as a duplicate,
                // and the entry moves to the end.
                item.Delete();
                folder.AddBookmarkLink(item.Label, parseName);
            }
            else if (item is IDirectoryInfoExA)
            {
                // If this label is already taken, AddBookmarkLink keeps the existing entry, and
                // the returned path names that entry.
                folder.AddBookmarkLink(item.Label, item.ParseName);
            }
            else
                throw new ArgumentException("Bookmark supports directory only.");
            Save();
            string newPath = PathEx.Combine (dir.ParseName, item.Label);
            IFileSystemInfoExA newInfo = FileSystemInfoExA.FromStringParse(newPath); 
            if (newInfo != null) 
            {
                if (raiseAlert) 
                    FileSystemWatcherLibrary.notifyCreated(this, newInfo );
                return newPath;
            } 
            return null;
        }
        public void Delete(IVirtualFileSystemInfoExA item, bool raiseAlert)
        {
            Delete((IFileSystemInfoExA)item, raiseAlert);
        }
        /// <summary>
        /// Removes the entry by label from the parent folder; a missing label changes nothing, but
        /// the file is still saved. Virtual items raise their own Closed alert, and others go
        /// through the watcher library.
        /// </summary>
        public void Delete(IFileSystemInfoExA item, bool raiseAlert)
        {
            BookmarkFolder folder = parseNameToBookmark(item.Parent.ParseName) as BookmarkFolder;
            if (folder == null) throw new System.IO.FileNotFoundException(string.Format(Translation.Texts.strNotFound, item.Parent.Label), item.Parent.ParseName);
            folder.Remove(item.Label);
            Save();
            if (raiseAlert)
            {
                if (item is VirtualFileSystemInfoExA)
                {
                    ((VirtualFileSystemInfoExA)item).AlertModified(ModifiedAction.Closed);
                }
                else
                    FileSystemWatcherLibrary.notifyDeleted(this, item);
            }
        }
        /// <summary>
        /// Handles only names whose first backslash-separated part is RootDirectoryName, ignoring
        /// case. "Bookmarks" gives the root, and "bookmarks\Work" goes to constructExA. Anything
        /// else returns null.
        /// </summary>
        public FileSystemInfoExA ParseDisplayName(string displayName)
        {
            string[] splitPath = displayName.Split((new char[] { '\\' }));
            if (splitPath.Length >= 1)
            {
                if (string.Equals(splitPath[0], RootDirectoryName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (splitPath.Length == 1)
                        return new BookmarkInfoExA();
                    else return constructExA(displayName);
                }
            }
            return null;
        }
        #endregion

        public FileSystemInfoExA ConvertItem(FileSystemInfoExA item)
        { return null; }

        /// <summary>
        /// The root is offered as a child only of RootParent; other directories get an empty array.
        /// </summary>
        public FileSystemInfoExA[] AppendItems(DirectoryInfoExA parent)
        {
            if (parent.Equals(RootParent)) return new FileSystemInfoExA[] { new BookmarkInfoExA() };
            return new FileSystemInfoExA[] { };
        }
        #region Position
        /// <summary>
        /// Position is the entry's index in its folder's list, found by label. The result is -1
        /// when the parent is not a folder or the label is missing.
        /// </summary>
        public int GetPosition(IFileSystemInfoExA item)
        {
            BookmarkFolder folder = parseNameToBookmark(item.Parent.ParseName) as BookmarkFolder;
            if (folder != null)
                return folder.IndexOf(item.Label);
            else
                return -1;
        }
        /// <summary>
        /// Saves and notifies the parent as changed even when the parent is not a folder. An item
        /// missing from its folder gives oldIdx -1, which throws ArgumentOutOfRangeException in
        /// ChangePosition when position is not negative.
        /// </summary>
        public void SetPosition(IFileSystemInfoExA item, int position)
        {
            BookmarkBase parent = parseNameToBookmark(PathEx.GetDirectoryName(item.ParseName));
            int oldIdx  = GetPosition( item);
            if (parent is BookmarkFolder)
                (parent as BookmarkFolder).ChangePosition(oldIdx , position);
            Save();
            FileSystemWatcherLibrary.notifyChanged(this, item.Parent);
        }
        #endregion
    }

    /// <summary>
    /// Pairs a parse name with a bookmark path. Both are fixed once constructed.
    /// </summary>
    internal class BookmarkInfo
    {
        public string ParseName { get; private set; }
        public string BookmarkPath { get; private set; }

        public BookmarkInfo(string bookmarkPath, string parseName)
        {
            ParseName = parseName;
            BookmarkPath = bookmarkPath;
        }
    }
    /// <summary>
    /// Holds its children in display order. Labels are kept unique, ignoring case, by the Add
    /// methods.
    /// </summary>
    [Serializable]
    public class BookmarkFolder : BookmarkBase, System.Runtime.Serialization.ISerializable 
    {
        private List<BookmarkBase> _subItems = new List<BookmarkBase>();
        public List<BookmarkBase> SubItems
        { get { return _subItems; } }

        //Serialization
        protected BookmarkFolder(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Restores the child list written under "SubItems".
            _subItems = (List<BookmarkBase>)info.GetValue("SubItems", typeof(List<BookmarkBase>));
        }


        #region Constructor
        public BookmarkFolder(string label)
            : base(label)
        {
        }
        public BookmarkFolder()
        { }
        #endregion

        #region Search Engine
        /// <summary>
        /// Linear search, ignoring case; returns the first match, or null.
        /// </summary>
        public BookmarkBase this[string label]
        {
            get
            {
                foreach (BookmarkBase bookmark in SubItems)
                    if (string.Equals(bookmark.Label, label, StringComparison.InvariantCultureIgnoreCase))
                        return bookmark;
                return null;
            }
        }

        /// <summary>
        /// Returns -1 when no child has this label.
        /// </summary>
        public int IndexOf(string label) 
        {
            if (this[label] != null) 
                return SubItems.IndexOf(this[label]);
            return -1;
        }
        #endregion

        #region Add/Remove

        /// <summary>
        /// Does nothing when the label is missing.
        /// </summary>
        public void Remove(string label)
        {
            BookmarkBase bookmark = this[label];
            if (bookmark != null) SubItems.Remove(bookmark);
        }

        public void AddBookmarkFolder(string label)
        {
            AddBookmarkFolder(new BookmarkFolder(label));
        }
        public void AddBookmarkFolder(BookmarkFolder folder)
        {
            // The duplicate check covers both kinds, so a folder and a link can never share a
            // label in one folder.
            if (this[folder.Label] != null) return;
            SubItems.Add(folder);
        }
        public void AddBookmarkLink(BookmarkLink link)
        {
            if (this[link.Label] != null) return;
            SubItems.Add(link);
        }
        public void AddBookmarkLink(string label, string parseName)
        {
            AddBookmarkLink(new BookmarkLink(label, parseName));
        }

		public void ChangePosition(int fromPos, int toPos)
		{

            // A negative target moves nothing.
            // When moving down, the target is reduced by one because the removal has already
            // shifted later items up. For example, with five items, moving index 1 to 4 removes it
            // and inserts it at index 3.
            if (toPos >= 0)
            { 
                BookmarkBase child = SubItems[fromPos]; 
                SubItems.RemoveAt(fromPos);
                // Moving up needs no adjustment. With five items, moving index 3 to 1 inserts at 1
                // and shifts the old items 1 and 2 down.
                if (fromPos >= toPos) SubItems.Insert(toPos, child);
                else SubItems.Insert(toPos - 1, child);
            } 
		}

        #endregion

        #region Lookup
        /// <summary>
        /// Recursive walk. For ["Work","Docs"], the first call finds Work, sees it is not the last
        /// segment, and descends into it, where Docs is returned. The result is null when a segment
        /// is missing or an inner segment names a link.
        /// </summary>
        private BookmarkBase lookup(int idx, string[] pathSplit)
        {
            BookmarkBase retVal = this[pathSplit[idx]];
            if (idx == pathSplit.Length - 1)
            {
                return retVal;
            }
            if (retVal is BookmarkFolder)
            {
                if (idx < pathSplit.Length)
                {
                    return (retVal as BookmarkFolder).lookup(idx + 1, pathSplit);
                }
            }
            return null;
        }

        public BookmarkBase Lookup(string[] pathSplit)
        {
            return lookup(0, pathSplit);
        }

        public BookmarkBase Lookup(string path)
        {
            // Splits on backslashes only. parseNameToBookmarkName has already turned slashes into
            // backslashes.
            return lookup(0, path.Split(new char[] { '\\' }));
        }

        #endregion


        #region ISerializable Members

        /// <summary>
        /// Adds the child list, then calls the base public method, which adds Label.
        /// </summary>
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("SubItems", SubItems);
            this.GetObjectData(info, context);
        }

        #endregion
    }
}
