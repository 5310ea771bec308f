/*
 * Runs copy and move works through WorkSpawnerExA and checks the results on disk: folder trees,
 * moved sources, the overwrite prompt and its answers, refused or failing moves, and the work
 * loggers. Each test gets a fresh temp tree with src\a.txt, src\sub\b.txt and an empty dest.
 * Because the logger factory is static and a test may swap it, each test also resets it to the
 * null one. The run helper hooks WorkFinished before the work starts and waits for that event.
 */
using System;
using System.IO;
using System.IO.Tools;
using System.Threading;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Work;
using Xunit;

namespace NorvaVia.Tests.COFE
{
    public class WorksTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "works" + Guid.NewGuid().ToString("N"));

        public WorksTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            Directory.CreateDirectory(Path.Combine(root, "dest"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "new a");
            File.WriteAllText(Path.Combine(root, "src", "sub", "b.txt"), "new b");
            WorkSpawnerExA.WorkLoggerFactory = new NullWorkLoggerFactory();
        }

        public void Dispose() { Directory.Delete(root, true); }

        IFileSystemInfoExA entry(params string[] path) { return FileSystemInfoExA.FromStringParse(Path.Combine(root, Path.Combine(path))); }
        IDirectoryInfoExA dest { get { return (IDirectoryInfoExA)entry("dest"); } }
        string read(params string[] path) { return File.ReadAllText(Path.Combine(root, Path.Combine(path))); }

        /// <summary>Starts the work as the commands do and waits for its end.</summary>
        static WorkFinishedEventArgs run(int id)
        {
            WorkFinishedEventArgs finished = null;
            var done = new ManualResetEvent(false);
            // Hooked before Start, so the end of a work that finishes quickly cannot be missed.
            WorkSpawner.Works[id].WorkFinished += (o, e) => { finished = e; done.Set(); };
            WorkSpawner.Start(id);
            // Waits twenty seconds at most, so a work that never ends fails the test instead of
            // hanging it.
            Assert.True(done.WaitOne(20000));
            return finished;
        }

        [Fact]
        public void CopyFolderTreeIntoAnotherFolder()
        {
            // Copying src into dest makes dest\src with the whole tree, and the source stays in
            // place.
            int id = WorkSpawnerExA.SpawnCopyWork(new[] { entry("src") }, dest, true);
            Assert.Equal(WorkResultType.Successful, run(id).Result);
            Assert.Equal("new a", read("dest", "src", "a.txt"));
            Assert.Equal("new b", read("dest", "src", "sub", "b.txt"));
            Assert.True(File.Exists(Path.Combine(root, "src", "a.txt")));
            Assert.Equal(WorkStatusType.Completed, WorkSpawner.Works[id].WorkStatus);
        }

        [Fact]
        public void MoveFileRemovesSource()
        {
            Assert.Equal(WorkResultType.Successful, run(WorkSpawnerExA.SpawnMoveWork(new[] { entry("src", "a.txt") }, dest, true)).Result);
            Assert.Equal("new a", read("dest", "a.txt"));
            Assert.False(File.Exists(Path.Combine(root, "src", "a.txt")));
        }

        /// <summary>
        /// Copies a.txt and b.txt into dest and counts how often the overwrite event fires, letting
        /// answer settle each case. The handler is always removed because the event is static. The
        /// count reaches asked even if run fails.
        /// </summary>
        WorkFinishedEventArgs copyOverExisting(Action<WorkOverwriteEventArgsExA> answer, ref int asked)
        {
            int count = 0;
            WorkOverwriteEventHandlerExA handler = (o, e) =>
            {
                count++;
                // Each prompt names the source and the file of the same name in dest.
                Assert.Equal(Path.Combine(root, "dest", e.SrcEntry.Name), e.DestEntry.ParseName);
                answer(e);
            };
            WorkSpawnerExA.WorkOverwriteExA += handler;
            try { return run(WorkSpawnerExA.SpawnCopyWork(new[] { entry("src", "a.txt"), entry("src", "sub", "b.txt") }, dest, false)); }
            finally { WorkSpawnerExA.WorkOverwriteExA -= handler; asked = count; }
        }

        [Fact]
        public void OverwriteIsAskedWithBothEntriesAndAnswered()
        {
            File.WriteAllText(Path.Combine(root, "dest", "a.txt"), "old a");
            File.WriteAllText(Path.Combine(root, "dest", "b.txt"), "old b");
            int asked = 0;
            // Only b.txt is overwritten, so a.txt keeps old a and b.txt gets new b.
            Assert.Equal(WorkResultType.Successful, copyOverExisting(e => e.Overwrite = e.SrcEntry.Name == "b.txt", ref asked).Result);
            Assert.Equal(2, asked);
            Assert.Equal("old a", read("dest", "a.txt"));
            Assert.Equal("new b", read("dest", "b.txt"));

            // Apply to all: the first answer stands for the rest without asking again.
            Assert.Equal(WorkResultType.Successful, copyOverExisting(e => { e.Overwrite = false; e.ApplyToAll = true; }, ref asked).Result);
            Assert.Equal(1, asked);
        }

        [Fact]
        public void CancellingTheOverwritePromptStopsTheWork()
        {
            File.WriteAllText(Path.Combine(root, "dest", "a.txt"), "old a");
            int asked = 0;
            // Cancelling at the first prompt aborts the work before b.txt is copied.
            Assert.Equal(WorkResultType.Aborted, copyOverExisting(e => e.Cancel = true, ref asked).Result);
            Assert.Equal(1, asked);
            Assert.Equal("old a", read("dest", "a.txt"));
            Assert.False(File.Exists(Path.Combine(root, "dest", "b.txt")));
        }

        [Fact]
        public void MovingAFolderIntoItsOwnSubfolderFailsAndTouchesNothing()
        {
            // Moving src into its own sub folder fails with a message naming src. Both folders
            // stay as they were.
            WorkFinishedEventArgs finished = run(WorkSpawnerExA.SpawnMoveWork(new[] { entry("src") }, (IDirectoryInfoExA)entry("src", "sub"), true));
            Assert.Equal(WorkResultType.Failed, finished.Result);
            Assert.Contains(entry("src").ParseName, finished.Message);
            Assert.Equal(new[] { Path.Combine(root, "src", "sub", "b.txt") }, Directory.GetFileSystemEntries(Path.Combine(root, "src", "sub")));
            Assert.Equal("new a", read("src", "a.txt"));
        }

        [Fact]
        public void MissingSourceFailsWithItsMessage()
        {
            IFileSystemInfoExA file = entry("src", "a.txt");
            // The entry is parsed before its file is deleted, so the work is given a source that
            // no longer exists.
            File.Delete(Path.Combine(root, "src", "a.txt"));
            int id = WorkSpawnerExA.SpawnMoveWork(new[] { file }, dest, true);
            WorkFinishedEventArgs finished = run(id);
            Assert.Equal(WorkResultType.Failed, finished.Result);
            Assert.Contains("a.txt", finished.Message);
            Assert.Equal(WorkStatusType.Failed, WorkSpawner.Works[id].WorkStatus);
        }

        [Fact]
        public void FileLoggerFactoryWritesTheLogNullFactoryNothing()
        {
            string logs = Path.Combine(root, "logs");
            WorkSpawnerExA.WorkLoggerFactory = new FileWorkLoggerFactory(logs);
            int id = WorkSpawnerExA.SpawnCopyWork(new[] { entry("src", "a.txt") }, dest, true);
            run(id);
            // The file factory gave this work a FileWorkLogger writing into logs, and its log
            // holds the work's title and result.
            string logFile = ((FileWorkLogger)WorkSpawner.Works[id].Logger).LogFileName;
            Assert.Equal(logs, Path.GetDirectoryName(logFile));
            string log = File.ReadAllText(logFile);
            Assert.Contains(WorkSpawner.Works[id].Title, log);
            Assert.Contains("Successful", log);

            File.Delete(logFile);
            // With the null factory a second copy writes no log, so logs is empty once the first
            // log is deleted.
            WorkSpawnerExA.WorkLoggerFactory = new NullWorkLoggerFactory();
            run(WorkSpawnerExA.SpawnCopyWork(new[] { entry("src", "a.txt") }, dest, true));
            Assert.Empty(Directory.GetFiles(logs));
        }
    }
}
