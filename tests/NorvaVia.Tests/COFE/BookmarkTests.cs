/*
 * Exercises the bookmark folder under the desktop through its directory lister: adding, moving,
 * renaming, reordering and removing bookmarks. It also checks the commands the menu offers and
 * that a fresh start reads the saved list back. The lister's state lives in static members and in
 * Bookmarks.xml under Constants.CofeDir. For that reason the static constructor points that
 * setting at a temp folder and clears it once. Each test's constructor then empties the in-memory
 * root before making its own targets one, two, three and f.txt.
 */
using System;
using System.IO;
using System.Linq;
using NorvaVia.IO.COFE;
using Xunit;

namespace NorvaVia.Tests.COFE
{
    public class BookmarkTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the class and deleted only in the static constructor, so its
        /// file lasts from one test to the next.
        /// </summary>
        static readonly string cofeDir = Path.Combine(Path.GetTempPath(), "NorvaViaBookmarkTests");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh target folder,
        /// which Dispose deletes.
        /// </summary>
        readonly string targets = Path.Combine(Path.GetTempPath(), "bm" + Guid.NewGuid().ToString("N"));

        static BookmarkTests()
        {
            // Before any bookmark type loads: the lister reads CofeDir\Bookmarks.xml once.
            if (Directory.Exists(cofeDir)) Directory.Delete(cofeDir, true);
            Constants.CofeDir = cofeDir;
            BookmarkDirectoryLister.Register();
        }

        public BookmarkTests()
        {
            // Clears bookmarks left by an earlier test, since the root is static and outlives each
            // instance.
            BookmarkDirectoryLister.XmlRoot.SubItems.Clear();
            foreach (string name in new[] { "one", "two", "three" })
                Directory.CreateDirectory(Path.Combine(targets, name));
            File.WriteAllText(Path.Combine(targets, "f.txt"), "x");
        }

        public void Dispose() { Directory.Delete(targets, true); }

        /// <summary>
        /// Parses the bookmark root by the name Bookmarks, which gives a virtual directory.
        /// </summary>
        static VirtualDirectoryInfoExA Root { get { return (VirtualDirectoryInfoExA)FileSystemInfoExA.FromStringParse("Bookmarks"); } }
        IFileSystemInfoExA Target(string name) { return FileSystemInfoExA.FromStringParse(Path.Combine(targets, name)); }
        static string[] Labels(IDirectoryInfoExA dir) { return dir.GetFileSystemInfos().Select(e => e.Label).ToArray(); }

        /// <summary>
        /// Asks the registered command providers for the commands on one item. menuOnly is handed
        /// back to the caller, and the disabled list is dropped.
        /// </summary>
        static CustomCommandExA[] Commands(IFileSystemInfoExA item, out bool menuOnly)
        {
            string[] disabled;
            return CustomCommandProviderLibrary.QueryCustomCommand(new[] { item }, out menuOnly, out disabled);
        }

        [Fact]
        public void AddListUnderTheDesktopAndIsBookmarked()
        {
            Assert.Contains(DirectoryInfoExA.DesktopDirectory.GetFileSystemInfos(), e => e is BookmarkInfoExA);
            var root = Root;
            Assert.IsType<BookmarkInfoExA>(root);
            // Put returns the new bookmark's parse path, which must parse back to a link.
            string path = root.directoryLister.Put(root, Target("one"), true);

            var link = Assert.IsType<BookmarkLinkInfoExA>(root.GetFileSystemInfos().Single());
            Assert.Equal("one", link.Label);
            Assert.Equal(Path.Combine(targets, "one"), link.FullName);
            Assert.IsType<BookmarkLinkInfoExA>(FileSystemInfoExA.FromStringParse(path));
            Assert.True(BookmarkDirectoryLister.IsBookmarked(Target("one").ParseName));
            // Putting the file f.txt throws ArgumentException, while the folder above was
            // accepted.
            Assert.Throws<ArgumentException>(() => root.directoryLister.Put(root, Target("f.txt"), true));
        }

        [Fact]
        public void NewFolderMoveRenameAndReorder()
        {
            var root = Root;
            var lister = (BookmarkDirectoryLister)root.directoryLister;
            var folder = (BookmarkDirectoryInfoExA)root.CreateDirectory("Folder");
            lister.Put(root, Target("one"), true);
            // Putting an existing bookmark into a folder moves it there, so the root keeps only
            // Folder, as the next two asserts show.
            lister.Put(folder, FileSystemInfoExA.FromStringParse(@"Bookmarks\one"), true);
            Assert.Equal(new[] { "Folder" }, Labels(root));
            Assert.Equal(new[] { "one" }, Labels(folder));
            // A move onto a label the folder already has fails and keeps the moved bookmark.
            lister.Put(root, Target("one"), true);
            Assert.ThrowsAny<Exception>(() => lister.Put(folder, FileSystemInfoExA.FromStringParse(@"Bookmarks\one"), true));
            Assert.Equal(new[] { "Folder", "one" }, Labels(root));

            lister.Rename(folder, "Renamed");
            lister.Rename((IVirtualFileSystemInfoExA)FileSystemInfoExA.FromStringParse(@"Bookmarks\Renamed\one"), "uno");
            Assert.Equal(Path.Combine(targets, "one"), FileSystemInfoExA.FromStringParse(@"Bookmarks\Renamed\uno").FullName);

            lister.Put(root, Target("two"), true);
            lister.Put(root, Target("three"), true);
            var three = FileSystemInfoExA.FromStringParse(@"Bookmarks\three");
            // Moving three to position 0 puts it ahead of the older entries, and Renamed, one and
            // two keep their order.
            lister.SetPosition(three, 0);
            lister.SetPosition(three, 0); // first already: stays
            Assert.Equal(new[] { "three", "Renamed", "one", "two" }, Labels(root));
            Assert.Equal(0, lister.GetPosition(three));
        }

        [Fact]
        public void RemoveByCommandByTargetAndByBookmarkPath()
        {
            var root = Root;
            foreach (string name in new[] { "one", "two", "three" })
                root.directoryLister.Put(root, Target(name), true);

            bool menuOnly;
            var one = FileSystemInfoExA.FromStringParse(@"Bookmarks\one");
            // Removes in three ways: the Remove menu command on a link, RemoveBookmark with the
            // target's parse name, and RemoveBookmark with the bookmark path.
            Commands(one, out menuOnly).Single(c => c.Caption == @"Bookmarks\Remove").ExecuteAction(new[] { one });
            BookmarkDirectoryLister.RemoveBookmark(Target("two").ParseName);
            BookmarkDirectoryLister.RemoveBookmark(@"Bookmarks\three");

            Assert.Empty(root.GetFileSystemInfos());
            Assert.False(BookmarkDirectoryLister.IsBookmarked(Target("two").ParseName));
        }

        [Fact]
        public void BookmarksSurviveAReloadOfTheFile()
        {
            var root = Root;
            root.CreateDirectory("Kept");
            root.directoryLister.Put((IVirtualDirectoryInfoExA)FileSystemInfoExA.FromStringParse(@"Bookmarks\Kept"), Target("one"), true);

            // A new domain starts with its own statics, so Reload sees the Kept bookmark only
            // through the file that this domain's Put wrote.
            AppDomain domain = AppDomain.CreateDomain("reload", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("cofeDir", cofeDir);
                domain.DoCallBack(Reload.ReadBookmarks);
                Assert.Equal(Path.Combine(targets, "one"), domain.GetData("target"));
            }
            finally { AppDomain.Unload(domain); }
        }

        /// <summary>Runs in a new domain, as a new start of the program (apart from the test class, whose static constructor cleans the folder).</summary>
        static class Reload
        {
            public static void ReadBookmarks()
            {
                // The folder is passed through domain data, since statics set in the first domain
                // are not shared with this one.
                Constants.CofeDir = (string)AppDomain.CurrentDomain.GetData("cofeDir");
                BookmarkDirectoryLister.Register();
                AppDomain.CurrentDomain.SetData("target", FileSystemInfoExA.FromStringParse(@"Bookmarks\Kept\one").FullName);
            }
        }

        [Fact]
        public void CommandsForTheRootAFolderAndALink()
        {
            var root = Root;
            var folder = root.CreateDirectory("Folder");
            root.directoryLister.Put(root, Target("one"), true);
            var link = FileSystemInfoExA.FromStringParse(@"Bookmarks\one");

            bool menuOnly;
            // The root offers only New Folder, and menuOnly comes back true. A folder adds Remove,
            // and a link offers Open in Explorer and Remove, all as context-menu commands.
            Assert.Equal(new[] { @"Bookmarks\New Folder" }, Commands(root, out menuOnly).Select(c => c.Caption));
            Assert.True(menuOnly);
            Assert.Equal(new[] { @"Bookmarks\New Folder", @"Bookmarks\Remove" }, Commands(folder, out menuOnly).Select(c => c.Caption));
            var linkCommands = Commands(link, out menuOnly);
            Assert.Equal(new[] { @"Bookmarks\Open in Explorer", @"Bookmarks\Remove" }, linkCommands.Select(c => c.Caption));
            Assert.All(linkCommands, c => Assert.Equal(CustomCommandType.ctContextMenu, c.CommandType));
        }
    }
}
