using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.SevenZip;
using Xunit;

namespace NorvaVia.Tests.COFE
{
    public class SevenZipTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "sz" + Guid.NewGuid().ToString("N"));

        public SevenZipTests()
        {
            SevenZipDirectoryLister.Register();
            Directory.CreateDirectory(Path.Combine(root, "src", "docs"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(root, "src", "docs", "b.txt"), "bravo!");
        }

        public void Dispose() { Directory.Delete(root, true); }

        string make(string name, string password = null)
        {
            string archive = Path.Combine(root, name);
            var info = new ProcessStartInfo("7z", "a -bd -y " + (password != null ? "-p" + password + " " : "") + "\"" + archive + "\" a.txt docs")
            { WorkingDirectory = Path.Combine(root, "src"), UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info)) { p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
            return archive;
        }

        [Theory]
        [InlineData("t.zip")]
        [InlineData("t.7z")]
        public void ArchiveParsesToAFolderListingItsEntries(string name)
        {
            string archive = make(name);
            var dir = FileSystemInfoExA.FromStringParse(archive) as IDirectoryInfoExA;
            Assert.IsType<SevenZipInfoExA>(dir);
            var items = dir.GetFileSystemInfos("*").OrderBy(i => i.Name).ToArray();
            Assert.Equal(new[] { "a.txt", "docs" }, items.Select(i => i.Name));
            Assert.Equal(5, ((IFileInfoExA)items[0]).Length);
            Assert.IsAssignableFrom<IDirectoryInfoExA>(items[1]);

            var inner = FileSystemInfoExA.FromStringParse(Path.Combine(archive, "docs", "b.txt")) as IFileInfoExA;
            Assert.Equal("b.txt", inner.Name);
            using (var reader = inner.OpenText()) Assert.Equal("bravo!", reader.ReadToEnd());
            Assert.Throws<FileNotFoundException>(() => FileSystemInfoExA.FromStringParse(Path.Combine(archive, "nothing.txt")));
        }
    }
}
