/*
 * Tests archives as folders. Zip and 7z files parse to SevenZipInfoExA entries whose contents list
 * and read like files, and their menu offers the zip operations. The compress, extract, checkout
 * and test commands run as works and are checked by their results and the files they leave. The
 * constructor registers the 7-Zip lister and the command provider. The helpers make, parse, run,
 * read and transfer build archives holding a.txt with alpha and docs\b.txt with bravo!, and start
 * the commands.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Threading;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.SevenZip;
using NorvaVia.IO.COFE.SevenZip.Command;
using NorvaVia.IO.COFE.Tools;
using NorvaVia.IO.COFE.Work;
using Xunit;

namespace NorvaVia.Tests.COFE
{
    public class SevenZipTests : ArchiveTestBase
    {
        /// <summary>
        /// Runs before every test, as xUnit makes a new instance for each one.
        /// </summary>
        public SevenZipTests()
        {
            SevenZipDirectoryLister.Register();
            COFECustomCommandProvider.Register();
        }

        [Theory]
        [InlineData("t.zip")]
        [InlineData("t.7z")]
        public void ArchiveParsesToAFolderListingItsEntries(string name)
        {
            string archive = make(name);
            var dir = FileSystemInfoExA.FromStringParse(archive) as IDirectoryInfoExA;
            Assert.IsType<SevenZipInfoExA>(dir);
            // Sorted by name because the listing's own order is not under test, so a.txt comes
            // before docs.
            var items = dir.GetFileSystemInfos("*").OrderBy(i => i.Name).ToArray();
            Assert.Equal(new[] { "a.txt", "docs" }, items.Select(i => i.Name));
            Assert.Equal(5, ((IFileInfoExA)items[0]).Length);
            Assert.IsAssignableFrom<IDirectoryInfoExA>(items[1]);

            // A path running through the archive reaches a file inside its docs folder.
            var inner = FileSystemInfoExA.FromStringParse(Path.Combine(archive, "docs", "b.txt")) as IFileInfoExA;
            using (var reader = inner.OpenText()) Assert.Equal("bravo!", reader.ReadToEnd());
            Assert.Throws<FileNotFoundException>(() => FileSystemInfoExA.FromStringParse(Path.Combine(archive, "nothing.txt")));
            // The CRC of the listed entry equals that of an entry built directly from its path.
            Assert.Equal(((SevenZipFileInfoExA)items[0]).CRC, new SevenZipFileInfoExA(Path.Combine(archive, "a.txt")).CRC);
        }

        [Fact]
        public void MenuOfAnArchiveOffersExtractTestCheckoutAndPassword()
        {
            bool customOnly; string[] disabled;
            var captions = CustomCommandProviderLibrary.QueryCustomCommand(parse(make("m.zip")), out customOnly, out disabled).Select(c => c.Caption).ToArray();
            Assert.Contains("Zip Operations\\Extract...", captions);
            Assert.Contains("Zip Operations\\Test", captions);
            Assert.Contains("Zip Operations\\Checkout", captions);
            Assert.Contains("Zip Operations\\Password...", captions);
            // The Extract to submenu names root with slashes in place of backslashes, since
            // backslashes in captions separate menu levels.
            Assert.Contains("Zip Operations\\Extract to...\\" + root.Replace("\\", "/"), captions);

            File.WriteAllText(Path.Combine(root, "noext"), "");
            var noext = new IFileSystemInfoExA[] { new SevenZipInfoExA(new FileInfoExA(Path.Combine(root, "noext"))) };
            // A file with no extension gets the generic Archive Operations caption instead of Zip
            // Operations.
            Assert.Equal("Archive Operations\\Test", SevenZipCommands.GetCommand(SevenZipCommandType.Test, noext).Caption);
        }

        [Fact]
        public void CompressIntoANewArchiveThenUpdateIt()
        {
            string archive = Path.Combine(root, "new.7z");
            var items = parse(Path.Combine(root, "src", "a.txt"), Path.Combine(root, "src", "docs"));
            // CustomCompress into a path that does not exist yet creates the archive, and a
            // recursive listing shows the nested b.txt.
            Assert.Equal(WorkResultType.Successful, run(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, items, archive), items).WorkResult);
            var listed = ((IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(archive)).GetFileSystemInfos("*", SearchOptionEx.AllDirectories);
            Assert.Equal(new[] { "a.txt", "b.txt", "docs" }, listed.Select(i => i.Name).OrderBy(n => n));

            File.WriteAllText(Path.Combine(root, "c.txt"), "charlie");
            var more = parse(Path.Combine(root, "c.txt"));
            // A second compress into the same archive adds c.txt to a.txt and docs, giving three
            // top-level entries.
            Assert.Equal(WorkResultType.Successful, run(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, more, archive), more).WorkResult);
            Assert.Equal(3, ((IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(archive)).GetFileSystemInfos("*").Length);
        }

        [Fact]
        public void ExtractToAFolderLeavesTheArchiveAsItWas()
        {
            string archive = make("x.zip");
            byte[] before = File.ReadAllBytes(archive);
            string dest = Path.Combine(root, "out");
            var items = parse(archive);
            Assert.Equal(WorkResultType.Successful, run(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, dest), items).WorkResult);
            Assert.Equal("bravo!", File.ReadAllText(Path.Combine(dest, "docs", "b.txt")));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(dest, "a.txt")));
            Assert.Equal(before, File.ReadAllBytes(archive));
        }

        [Fact]
        public void CheckoutExtractsIntoANewTempFolder()
        {
            var items = parse(make("co.zip"));
            // Checkout is a Copy work whose target is a new folder under COFETools.RootTempPath.
            var work = (IExAWork)run(SevenZipCommands.GetCommand(SevenZipCommandType.Checkout, items), items);
            Assert.Equal(WorkResultType.Successful, work.WorkResult);
            Assert.Equal(WorkType.Copy, work.WorkType);
            Assert.StartsWith(COFETools.RootTempPath, work.Target.FullName);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(work.Target.FullName, "a.txt")));
        }

        [Fact]
        public void TestPassesAGoodArchiveAndFailsADamagedOne()
        {
            var good = parse(make("good.zip"));
            Assert.Equal(WorkResultType.Successful, run(SevenZipCommands.GetCommand(SevenZipCommandType.Test, good), good).WorkResult);

            string damaged = make("bad.7z");
            byte[] bytes = File.ReadAllBytes(damaged);
            // Flips bits in all but the first and last 40 bytes to damage the contents.
            for (int i = 40; i < bytes.Length - 40; i++) bytes[i] ^= 0x5A;
            File.WriteAllBytes(damaged, bytes);
            var bad = new IFileSystemInfoExA[] { new SevenZipInfoExA(new FileInfoExA(damaged)) };
            string message = null;
            // The work is only created here, so the WorkFinished handler can be attached before
            // Start to catch the failure message. The result is read as soon as Start returns.
            int id = WorkSpawnerExA.SpawnCustomWork("test", bad, false);
            WorkSpawner.Works[id].WorkFinished += (o, e) => message = e.Message;
            WorkSpawner.Works[id].Start();
            Assert.Equal(WorkResultType.Failed, WorkSpawner.Works[id].WorkResult);
            Assert.Contains("bad.7z", message);
        }

        [Fact]
        public void PasswordArchiveListsAndExtractsAfterSetPassword()
        {
            string archive = make("secret.7z", "pw");
            var dir = (SevenZipInfoExA)FileSystemInfoExA.FromStringParse(archive);
            // With the wrong password extraction fails. After the right one is set, the archive
            // lists its two top-level entries and extracts.
            SevenZipDirectoryLister.setPassword(dir, "wrong");
            string dest = Path.Combine(root, "pw");
            Assert.Equal(WorkResultType.Failed, run(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, new IFileSystemInfoExA[] { dir }, dest), new IFileSystemInfoExA[] { dir }).WorkResult);

            SevenZipDirectoryLister.setPassword(dir, "pw");
            Assert.Equal(2, dir.GetFileSystemInfos("*").Length);
            Assert.Equal(WorkResultType.Successful, run(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, new IFileSystemInfoExA[] { dir }, dest), new IFileSystemInfoExA[] { dir }).WorkResult);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(dest, "a.txt")));
        }

        [Fact]
        public void AReadWithTheWrongPasswordLeavesNoFileForLaterReads()
        {
            string archive = make("secret.zip", "pw");
            // With no password set, reading throws from the SevenZip library. The read after
            // setPassword must then get the real content, not anything left by the failed read.
            Assert.Throws<global::SevenZip.ExtractionFailedException>(() => read(Path.Combine(archive, "a.txt")));
            SevenZipDirectoryLister.setPassword((SevenZipInfoExA)FileSystemInfoExA.FromStringParse(archive), "pw");
            Assert.Equal("alpha", read(Path.Combine(archive, "a.txt")));
        }

        [Fact]
        public void ReadAfterAReplaceGivesTheNewContent() { readAfterAReplaceGivesTheNewContent(); }

        [Fact]
        public void MoveIntoAnArchiveRemovesTheSources() { moveIntoAnArchiveRemovesTheSources(); }

        [Fact]
        public void FolderCopiedFromOneArchiveIntoAnotherKeepsItsName()
        {
            string from = make("pack.zip");
            ((IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(root)).CreateVirtualDirectory("pack", "7z");
            // Copies the docs folder out of pack.zip into pack.7z, where the read below finds it
            // still named docs.
            Assert.Equal(WorkResultType.Successful, transfer(false, Path.Combine(root, "pack.7z"), Path.Combine(from, "docs")).WorkResult);
            Assert.Equal("bravo!", read(Path.Combine(root, "pack.7z", "docs", "b.txt")));
        }

        [Fact]
        public void MenuOfAnArchiveFileDoesNotExtractIt()
        {
            var items = parse(make("menu.zip"));
            // Thrown as the menu is built, so that it is not shown.
            var menu = new ContextMenuWrapperExA() { OnQueryMenuItems = (s, e) => { throw new OperationCanceledException(); } };
            Assert.Throws<OperationCanceledException>(() => menu.Popup(items, Point.Empty));
            // IsExpanded stays false, so building the menu did not open the archive as a folder.
            Assert.False(((IVirtualFileSystemInfoExA)items[0]).IsExpanded);
        }
    }
}
