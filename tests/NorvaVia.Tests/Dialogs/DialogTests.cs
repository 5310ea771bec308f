/*
 * Checks how the folder browser view model keeps its typed path text and its current directory in
 * step. A typed folder path is taken, a path that is no folder is set back, and the text follows a
 * single selection. Each test gets a temp folder holding b and c.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Dialogs;
using NorvaVia.IO.COFE.Dialogs.ViewModel;
using Xunit;

namespace NorvaVia.Tests.Dialogs
{
    public class DialogTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "dlg" + Guid.NewGuid().ToString("N"));

        public DialogTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "b"));
            Directory.CreateDirectory(Path.Combine(root, "c"));
        }

        public void Dispose() { Directory.Delete(root, true); }

        IDirectoryInfoExA Dir(string name) { return (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(Path.Combine(root, name)); }

        [Fact]
        public void TypedPathOfAFolderBecomesTheCurrentDirectory()
        {
            var vm = new FolderBrowserDialogViewModel() { CurrentDirectory = Dir("") };
            vm.CurrentDirectoryString = Path.Combine(root, "b");
            Assert.Equal(Dir("b"), vm.CurrentDirectory);
            Assert.Equal(Dir("b").ParseName, vm.CurrentDirectoryString);
        }

        [Fact]
        public void TypedPathThatIsNoFolderIsReverted()
        {
            var vm = new FolderBrowserDialogViewModel() { CurrentDirectory = Dir("b") };
            var changed = new List<string>();
            vm.PropertyChanged += (o, e) => changed.Add(e.PropertyName);
            // The missing path leaves CurrentDirectory alone and raises a change only for the
            // text, as the text is set back.
            vm.CurrentDirectoryString = Path.Combine(root, "missing");
            Assert.Equal(Dir("b"), vm.CurrentDirectory);
            Assert.Equal(Dir("b").ParseName, vm.CurrentDirectoryString);
            Assert.Equal(new[] { "CurrentDirectoryString" }, changed);
        }

        [Fact]
        public void TextFollowsTheSelection()
        {
            var vm = new FolderBrowserDialogViewModel() { CurrentDirectory = Dir("") };
            vm.SelectedEntries = new IFileSystemInfoExA[] { Dir("c") };
            Assert.Equal(Dir("c").ParseName, vm.CurrentDirectoryString);
            // With two entries selected, the text falls back to the current directory.
            vm.SelectedEntries = new IFileSystemInfoExA[] { Dir("b"), Dir("c") };
            Assert.Equal(Dir("").ParseName, vm.CurrentDirectoryString);
        }
    }
}
