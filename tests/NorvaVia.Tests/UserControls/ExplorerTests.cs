/*
 * Exercises the explorer view models against a real temp tree made for each test: folders b, b/c
 * and d, and files a2.txt and a10.txt, deleted in Dispose. Dir parses a path under that root into
 * the program's directory entry. The assertions compare such entries with Equal, so two parses of
 * one path must compare equal. The tests cover the file list's order and filter, the navigator's
 * back and forward history, the breadcrumb's one node per path level, and the toolbar's commands,
 * which come from the bookmark lister and the archive command provider registered in the tests.
 */
using System;
using System.IO;
using System.Linq;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;
using Xunit;

namespace NorvaVia.Tests.UserControls
{
    public class ExplorerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Guid-named tree.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "explr" + Guid.NewGuid().ToString("N"));

        public ExplorerTests()
        {
            foreach (string name in new[] { "b", "b/c", "d" })
                Directory.CreateDirectory(Path.Combine(root, name));
            File.WriteAllText(Path.Combine(root, "a10.txt"), "x");
            File.WriteAllText(Path.Combine(root, "a2.txt"), "x");
        }

        public void Dispose() { Directory.Delete(root, true); }

        /// <summary>
        /// Path.Combine(root, "") returns root itself, so Dir("") is the root folder.
        /// </summary>
        IDirectoryInfoExA Dir(string name) { return (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(Path.Combine(root, name)); }

        [Fact]
        public void FileListFiltersSortsAndOpensAFolder()
        {
            var list = new FileListViewModel() { CurrentDirectory = Dir("") };
            // Folders come first, then files in natural order: 2 is less than 10, although an
            // ordinal string compare would put a10.txt first.
            Assert.Equal(new[] { "b", "d", "a2.txt", "a10.txt" }, list.Items.Select(m => m.Name).ToArray());
            list.EntryFilter = EntryType.Directory;
            Assert.Equal(new[] { "b", "d" }, list.Items.Select(m => m.Name).ToArray());

            // Opening a folder item makes it the current directory and relists it, which leaves
            // only c.
            list.Open(list.Items[0]);
            Assert.Equal(Dir("b"), list.CurrentDirectory);
            Assert.Equal("c", list.Items.Single().Name);
        }

        [Fact]
        public void NavigatorHistoryBackForwardUp()
        {
            var nav = new NavigatorViewModel();
            nav.CurrentDirectory = Dir("b");
            nav.CurrentDirectory = Dir("d");
            nav.GoBack();
            Assert.Equal(Dir("b"), nav.CurrentDirectory);
            Assert.True(nav.CanGoForward);
            nav.GoForward();
            Assert.Equal(Dir("d"), nav.CurrentDirectory);
            // GoUp counts as a new navigation, so it clears the forward history; GoBack then
            // returns to d rather than b.
            nav.GoUp();
            Assert.Equal(Dir(""), nav.CurrentDirectory);
            Assert.False(nav.CanGoForward);
            nav.GoBack();
            Assert.Equal(Dir("d"), nav.CurrentDirectory);
        }

        [Fact]
        public void BreadcrumbSegmentListsItsSubfoldersAndAPickSelectsOne()
        {
            var crumb = new BreadcrumbViewModel() { RootDirectory = Dir(""), SelectedDirectory = Dir("b") };
            // Items[0] is the root's node; its subfolders are sorted here because their order is
            // not part of the check.
            Assert.Equal(new[] { "b", "d" }, crumb.Items[0].SubDirectories.Select(n => n.Directory.Name).OrderBy(n => n).ToArray());
            Assert.Equal("c", crumb.Items[1].SubDirectories.Single().EmbeddedModel.Label);

            // A pick runs Breadcrumb.SelectCommand with the subfolder as parameter; the control hands the
            // view model's SelectedDirectory change on to its own, which MediaPlayer's MediaBrowser binds.
            string changed = null;
            // Keeps only the first property name raised, which must be SelectedDirectory.
            crumb.PropertyChanged += (o, e) => changed = changed ?? e.PropertyName;
            crumb.SelectedDirectory = crumb.Items[1].SubDirectories.Single().Directory;
            Assert.Equal("SelectedDirectory", changed);
            // Selecting b/c rebuilds the nodes as one per level: root, b, b/c.
            Assert.Equal(new[] { Dir(""), Dir("b"), Dir("b/c") }, crumb.Items.Select(n => n.Directory).ToArray());
        }

        [Fact]
        public void ToolbarListsTheToolbarCommandsOfTheBookmarksFolder()
        {
            // The bookmark file of the bookmark tests, the lister taking its path once, whichever test comes first.
            Constants.CofeDir = Path.Combine(Path.GetTempPath(), "NorvaViaBookmarkTests");
            BookmarkDirectoryLister.Register();
            var bookmarks = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse("Bookmarks");
            var toolbar = new ToolbarViewModel();
            // The predicate marks bookmark entries as bookmarked, which gives the single NewFolder
            // command and IsBookmarked.
            toolbar.Update(bookmarks, new IFileSystemInfoExA[0], true, new CommandItemViewModel[0], d => d is BookmarkInfoExA);
            Assert.Equal(BookmarkCommands.getCommand(BookmarkCommandType.NewFolder, false).Caption, toolbar.Items.Single().HeaderText);
            Assert.True(toolbar.IsBookmarked);

            // With the flag set to false and no predicate, the same folder yields no toolbar
            // items.
            toolbar.Update(bookmarks, new IFileSystemInfoExA[0], false, new CommandItemViewModel[0], null);
            Assert.Empty(toolbar.Items);
        }

        [Fact]
        public void ToolbarListsTheArchiveCommandsOfASelectedArchive()
        {
            NorvaVia.IO.COFE.SevenZip.SevenZipDirectoryLister.Register();
            COFECustomCommandProvider.Register();
            string zip = Path.Combine(root, "z.zip");
            // Builds z.zip with the 7z tool. Standard output is read to the end before waiting, so
            // a full pipe cannot block the process.
            using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("7z", "a -bd \"" + zip + "\" \"" + Path.Combine(root, "a2.txt") + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            { p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
            var dir = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(root);
            var toolbar = new ToolbarViewModel();
            toolbar.Update(dir, new IFileSystemInfoExA[] { FileSystemInfoExA.FromStringParse(zip) }, true, new CommandItemViewModel[0], null);
            Assert.Contains(toolbar.Items, i => i.HeaderText.EndsWith("Test"));
            Assert.Contains(toolbar.Items, i => i.HeaderText.EndsWith("Checkout"));
        }
    }
}
