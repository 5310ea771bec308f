/*
 * Exercises the archive back-end end to end: each test registers the archive lister and the custom
 * command provider, builds archives, then reaches them through FileSystemInfoExA path parsing,
 * ArchiveCommands or context-menu commands. Compress, extract and test works are driven through
 * run, and the progress case through runAndWait with WorkSpawner; the assertions then read the
 * work's WorkResult and the files on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Threading;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Work;
using Xunit;

namespace NorvaVia.Tests.Cake3
{
    /// <summary>The Cake3 back-end as the program runs it with UseSevenZip False: its lister, commands and works.</summary>
    public class ArchiveTests : ArchiveTestBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so registration runs before every test and
        /// archive paths always parse as folders with the archive menu entries present.
        /// </summary>
        public ArchiveTests()
        {
            ArchiveDirectoryLister.Register();
            COFECustomCommandProvider.Register();
        }

        /// <summary>
        /// Single throws when no caption or more than one caption matches exactly, so a missing or
        /// duplicated menu entry fails the test; customOnly and disabled are discarded.
        /// </summary>
        static CustomCommandExA menu(IFileSystemInfoExA[] items, string caption)
        {
            bool customOnly; string[] disabled;
            return CustomCommandProviderLibrary.QueryCustomCommand(items, out customOnly, out disabled).Single(c => c.Caption == caption);
        }

        /// <summary>
        /// Runs once per format, so both zip and 7z must list a.txt and the folder docs at the top
        /// level.
        /// </summary>
        [Theory]
        [InlineData("t.zip")]
        [InlineData("t.7z")]
        public void ArchiveBrowsesAsAFolderAndItsFilesRead(string name)
        {
            string archive = make(name);
            var dir = FileSystemInfoExA.FromStringParse(archive) as IDirectoryInfoExA;
            Assert.IsType<ArchiveInfoExA>(dir);
            var items = dir.GetFileSystemInfos().OrderBy(i => i.Name).ToArray();
            // Sorting by name puts the file first and the folder second, which the index-based
            // checks below rely on; a length of 5 is the size of "alpha".
            Assert.Equal(new[] { "a.txt", "docs" }, items.Select(i => i.Name));
            Assert.Equal(5, ((IFileInfoExA)items[0]).Length);
            Assert.IsType<ArchiveDirectoryInfoExA>(items[1]);

            // A path that continues past the archive file names an entry inside it, and reading it
            // goes through the archive.
            var inner = FileSystemInfoExA.FromStringParse(Path.Combine(archive, "docs", "b.txt")) as IFileInfoExA;
            Assert.IsType<ArchiveFileInfoExA>(inner);
            using (var reader = inner.OpenText()) Assert.Equal("bravo!", reader.ReadToEnd());
            // A path into the archive that names no entry fails at parse time with
            // FileNotFoundException rather than giving an item.
            Assert.Throws<FileNotFoundException>(() => FileSystemInfoExA.FromStringParse(Path.Combine(archive, "nothing.txt")));
            // The CRC from the folder listing must equal the one from an entry built straight from
            // its path.
            Assert.Equal(((ArchiveFileInfoExA)items[0]).CRC, new ArchiveFileInfoExA(Path.Combine(archive, "a.txt")).CRC);
        }

        [Fact]
        public void CompressIntoANewArchiveThenIntoIt()
        {
            string archive = Path.Combine(root, "new.zip");
            var items = parse(Path.Combine(root, "src", "a.txt"), Path.Combine(root, "src", "docs"));
            Assert.Equal(WorkResultType.Successful, run(ArchiveCommands.GetCommand(ArchiveCommandType.CustomCompress, items, archive), items).WorkResult);
            // AllDirectories flattens the tree, so b.txt from docs is listed beside a.txt and
            // docs.
            var listed = ((IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(archive)).EnumerateFileSystemInfos("*", SearchOptionEx.AllDirectories);
            Assert.Equal(new[] { "a.txt", "b.txt", "docs" }, listed.Select(i => i.Name).OrderBy(n => n));

            File.WriteAllText(Path.Combine(root, "c.txt"), "charlie");
            var more = parse(Path.Combine(root, "c.txt"));
            Assert.Equal(WorkResultType.Successful, run(ArchiveCommands.GetCommand(ArchiveCommandType.CustomCompress, more, archive), more).WorkResult);
            // The second compress adds to the existing archive: its top level grows from two items
            // to three instead of being replaced.
            Assert.Equal(3, ((IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(archive)).GetFileSystemInfos().Length);

            // A file that is not an archive is refused.
            Assert.Throws<ArgumentException>(() => ArchiveCommands.GetCommand(ArchiveCommandType.CustomCompress, more, Path.Combine(root, "c.txt")).ExecuteAction(more));
        }

        [Fact]
        public void ExtractToAFolderAndToTheArchiveNamedFolderLeavesTheArchiveAsItWas()
        {
            string archive = make("x.7z");
            byte[] before = File.ReadAllBytes(archive);
            var items = parse(archive);
            string dest = Path.Combine(root, "out");
            Assert.Equal(WorkResultType.Successful, run(ArchiveCommands.GetCommand(ArchiveCommandType.DecompressSpecialDir, items, dest), items).WorkResult);
            Assert.Equal("bravo!", File.ReadAllText(Path.Combine(dest, "docs", "b.txt")));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(dest, "a.txt")));
            // Captions separate menu levels with '\', so the target folder is written with '/' to
            // stay one level; the entry for root must exist.
            Assert.NotNull(menu(items, "7z Operations\\Extract to...\\" + root.Replace("\\", "/")));

            string named = Path.Combine(root, "x");
            Assert.Equal(WorkResultType.Successful, run(menu(items, "7z Operations\\Extract to...\\" + named.Replace("\\", "/")), items).WorkResult);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(named, "a.txt")));
            // Neither extraction may write to the archive: its bytes must match those read before.
            Assert.Equal(before, File.ReadAllBytes(archive));
        }

        [Fact]
        public void TestPassesAGoodArchiveAndFailsADamagedOne()
        {
            var good = parse(make("good.zip"));
            Assert.Equal(WorkResultType.Successful, run(menu(good, "Zip Operations\\Test"), good).WorkResult);

            string damaged = make("bad.7z");
            byte[] bytes = File.ReadAllBytes(damaged);
            // The first and last 40 bytes are kept, so only the inside of the archive is damaged.
            for (int i = 40; i < bytes.Length - 40; i++) bytes[i] ^= 0x5A;
            File.WriteAllBytes(damaged, bytes);
            var bad = parse(damaged);
            // Testing the damaged archive must end as Failed.
            Assert.Equal(WorkResultType.Failed, run(ArchiveCommands.GetCommand(ArchiveCommandType.Test, bad), bad).WorkResult);
        }

        [Fact]
        public void ReadAfterAReplaceGivesTheNewContent() { readAfterAReplaceGivesTheNewContent(); }

        [Fact]
        public void MoveIntoAnArchiveRemovesTheSources() { moveIntoAnArchiveRemovesTheSources(); }

        [Fact]
        public void CopyingAnArchiveFolderOutReportsProgressThatNeverPassesItsTotal()
        {
            // A nested folder docs/more is made before packing, so the copy must recurse more than
            // one level.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "src", "docs", "more")).FullName, "c.txt"), "charlie");
            string archive = make("pack.7z");
            var dest = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(Directory.CreateDirectory(Path.Combine(root, "out")).FullName);
            var reports = new List<WorkProgressEventArgs>();
            IWork work = runAndWait(() =>
            {
                int id = WorkSpawnerExA.SpawnCopyWork(parse(Path.Combine(archive, "docs")), dest, false);
                // The handler is attached after spawning and before Start, so no report raised on
                // the work thread is missed.
                WorkSpawner.Works[id].WorkProgress += (o, e) => reports.Add(e);
                WorkSpawner.Start(id);
            });
            Assert.Equal(WorkResultType.Successful, work.WorkResult);
            Assert.Equal("charlie", File.ReadAllText(Path.Combine(root, "out", "docs", "more", "c.txt")));
            Assert.NotEmpty(reports);
            // Every report must have Completed between 0 and its own Total.
            Assert.All(reports, e => Assert.InRange(e.Completed, 0, e.Total));
        }

        [Fact]
        public void CheckoutExtractsIntoANewTempFolder()
        {
            var items = parse(make("co.zip"));
            var work = (IExAWork)run(menu(items, "Zip Operations\\Checkout"), items);
            Assert.Equal(WorkResultType.Successful, work.WorkResult);
            Assert.Equal(WorkType.Copy, work.WorkType);
            // Checkout must be a copy work whose target lies under RootTempPath and receives the
            // archive's tree.
            Assert.StartsWith(COFETools.RootTempPath, work.Target.FullName);
            Assert.Equal("bravo!", File.ReadAllText(Path.Combine(work.Target.FullName, "docs", "b.txt")));
        }
    }
}
