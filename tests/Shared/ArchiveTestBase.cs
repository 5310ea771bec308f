using System;
using System.Diagnostics;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Threading;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Work;
using Xunit;

namespace NorvaVia.Tests
{
    /// <summary>
    /// A folder src (a.txt, docs\b.txt) under a new temp root, archives of it made with `7z`, and
    /// commands run as the menu runs them, waiting for the work they start. Shared by the tests of
    /// both archive back-ends.
    /// </summary>
    public abstract class ArchiveTestBase : IDisposable
    {
        protected readonly string root = Path.Combine(Path.GetTempPath(), "arc" + Guid.NewGuid().ToString("N"));

        protected ArchiveTestBase()
        {
            WorkSpawnerExA.WorkLoggerFactory = new NullWorkLoggerFactory();
            Directory.CreateDirectory(Path.Combine(root, "src", "docs"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(root, "src", "docs", "b.txt"), "bravo!");
        }

        public void Dispose() { Directory.Delete(root, true); }

        protected string make(string name, string password = null)
        {
            string archive = Path.Combine(root, name);
            var info = new ProcessStartInfo("7z", "a -bd -y " + (password != null ? "-p" + password + " " : "") + "\"" + archive + "\" a.txt docs")
            { WorkingDirectory = Path.Combine(root, "src"), UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info)) { p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
            return archive;
        }

        protected static IFileSystemInfoExA[] parse(params string[] paths) { return paths.Select(p => (IFileSystemInfoExA)FileSystemInfoExA.FromStringParse(p)).ToArray(); }

        /// <summary>Runs a command as the menu does and waits for the work it started.</summary>
        protected static IWork run(CustomCommandExA command, IFileSystemInfoExA[] items)
        {
            return runAndWait(() => command.ExecuteAction(items));
        }

        /// <summary>Runs start, which must spawn a work, and waits for that work to end.</summary>
        protected static IWork runAndWait(Action start)
        {
            int last = WorkSpawner.Works.Keys.DefaultIfEmpty(0).Max();
            start();
            Assert.True(WorkSpawner.Works.Keys.Max() > last);
            IWork work = WorkSpawner.Works[WorkSpawner.Works.Keys.Max()];
            for (int i = 0; i < 300 && (work.WorkStatus == WorkStatusType.Ready || work.WorkStatus == WorkStatusType.Working); i++) Thread.Sleep(100);
            return work;
        }

        /// <summary>The text of a file entry, read as the program reads it (through its lister).</summary>
        protected static string read(string path)
        {
            using (var reader = ((IFileInfoExA)FileSystemInfoExA.FromStringParse(path)).OpenText()) return reader.ReadToEnd();
        }

        /// <summary>Copies or moves entries into the folder (an archive, a folder in one) with the program's works, and waits.</summary>
        protected static IWork transfer(bool move, string folder, params string[] items)
        {
            var dest = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(folder);
            return runAndWait(() => WorkSpawner.Start(move ? WorkSpawnerExA.SpawnMoveWork(parse(items), dest, false) : WorkSpawnerExA.SpawnCopyWork(parse(items), dest, false)));
        }

        // Checks of both back-ends, each run by a test of each.

        /// <summary>
        /// An entry read once (so expanded), then replaced through a copy work, reads its new content; so it does
        /// after another program changed the archive.
        /// </summary>
        protected void readAfterAReplaceGivesTheNewContent()
        {
            string archive = make("ver.zip");
            Assert.Equal("alpha", read(Path.Combine(archive, "a.txt")));
            File.WriteAllText(Path.Combine(root, "a.txt"), "new alpha");
            Assert.Equal(WorkResultType.Successful, transfer(false, archive, Path.Combine(root, "a.txt")).WorkResult);
            Assert.Equal("new alpha", read(Path.Combine(archive, "a.txt")));

            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "alpha, version 2");
            make("ver.zip");
            Assert.Equal("alpha, version 2", read(Path.Combine(archive, "a.txt")));
        }

        /// <summary>A folder on disk moved into an archive is there and gone from disk.</summary>
        protected void moveIntoAnArchiveRemovesTheSources()
        {
            string archive = make("mv.7z");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "more")).FullName, "c.txt"), "charlie");
            Assert.Equal(WorkResultType.Successful, transfer(true, archive, Path.Combine(root, "more")).WorkResult);
            Assert.Equal("charlie", read(Path.Combine(archive, "more", "c.txt")));
            Assert.False(Directory.Exists(Path.Combine(root, "more")));
        }
    }
}
