/*
 * Checks the plain file-system entries that FileSystemInfoExA.FromStringParse returns for real
 * paths. It compares their properties with System.IO, lists folders with patterns and recursion,
 * tries the FileExA helpers and follows the parent chain up to the desktop. Each test gets a fresh
 * temp tree holding a.txt, sub\b.log and sub\deep\c.txt, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using NorvaVia.IO.COFE;
using Xunit;

namespace NorvaVia.Tests.COFE
{
    public class EntryTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "cofe" + Guid.NewGuid().ToString("N"));

        public EntryTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "sub", "deep"));
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello");
            File.WriteAllText(Path.Combine(root, "sub", "b.log"), "log");
            File.WriteAllText(Path.Combine(root, "sub", "deep", "c.txt"), "deep");
        }

        public void Dispose() { Directory.Delete(root, true); }

        [Fact]
        public void ParseGivesFolderAndFileEntriesAgreeingWithTheFileSystem()
        {
            var dir = FileSystemInfoExA.FromStringParse(root) as IDirectoryInfoExA;
            var file = FileSystemInfoExA.FromStringParse(Path.Combine(root, "a.txt")) as IFileInfoExA;
            Assert.NotNull(dir);
            Assert.NotNull(file);
            Assert.Equal("a.txt", file.Name);
            // 5 is the byte count of hello as File.WriteAllText writes it.
            Assert.Equal(5, file.Length);
            Assert.True(file.Exists);
            Assert.Equal(File.GetLastWriteTime(Path.Combine(root, "a.txt")), file.LastWriteTime);
            // The separately parsed folder is equal to the file's Parent.
            Assert.Equal(dir, file.Parent);
            Assert.Equal(Path.GetFileName(root), dir.Label);
            // Parsing a path that does not exist throws, while FileExA.Exists just answers false.
            Assert.Throws<FileNotFoundException>(() => FileSystemInfoExA.FromStringParse(Path.Combine(root, "missing")));
            Assert.False(FileExA.Exists(Path.Combine(root, "missing")));
        }

        [Fact]
        public void ListingFilesFoldersPatternsAndAllDirectories()
        {
            var dir = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(root);
            // The pattern * lists the top level only: a.txt and sub, without b.log or deep.
            Assert.Equal(new[] { "a.txt" }, dir.GetFiles("*").Select(f => f.Name));
            Assert.Equal(new[] { "sub" }, dir.GetDirectories("*").Select(d => d.Name));
            Assert.Equal(2, dir.GetFileSystemInfos("*").Length);
            // AllDirectories reaches sub\deep\c.txt, and the *.txt pattern leaves out b.log.
            Assert.Equal(new[] { "a.txt", "c.txt" }, dir.GetFiles("*.txt", SearchOptionEx.AllDirectories).Select(f => f.Name).OrderBy(n => n));
            // The indexer finds a child by name, one level at a time.
            Assert.Equal("deep", ((IDirectoryInfoExA)dir["sub"])["deep"].Name);
        }

        [Fact]
        public void CreateWriteReadCopyAndDelete()
        {
            var dir = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(root);
            IDirectoryInfoExA made = dir.CreateDirectory("made");
            Assert.True(Directory.Exists(Path.Combine(root, "made")));

            string path = Path.Combine(root, "a.txt");
            using (StreamWriter writer = FileExA.AppendText(path)) writer.Write(" world");
            using (StreamReader reader = FileExA.OpenText(path)) Assert.Equal("hello world", reader.ReadToEnd());

            FileExA.Copy(path, Path.Combine(made.FullName, "a.txt"));
            Assert.Equal("hello world", File.ReadAllText(Path.Combine(root, "made", "a.txt")));
            // A copy under the new name b.txt throws NotImplementedException, while the same-name
            // copy above worked.
            Assert.Throws<NotImplementedException>(() => FileExA.Copy(path, Path.Combine(made.FullName, "b.txt")));

            FileExA.Delete(path);
            Assert.False(File.Exists(path));
            // Using the file helper to delete a folder throws IOException.
            Assert.Throws<IOException>(() => FileExA.Delete(Path.Combine(root, "sub")));
        }

        [Fact]
        public void TopFolderSitsUnderTheDesktopWhichHasNoParent()
        {
            // A drive root parses to an entry whose parent is the desktop, which in turn has no
            // parent.
            var top = FileSystemInfoExA.FromStringParse(Path.GetPathRoot(root));
            Assert.Equal(DirectoryInfoExA.DesktopDirectory, top.Parent);
            Assert.Null(DirectoryInfoExA.DesktopDirectory.Parent);
        }
    }
}
