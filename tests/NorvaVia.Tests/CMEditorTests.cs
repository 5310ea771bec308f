using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CMEditor;
using NorvaVia.ContextMenu;
using Xunit;

namespace NorvaVia.Tests
{
    public class CMEditorTests
    {
        private static string tempFile()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "5.1", "ContextMenu.dat");
        }

        [Fact]
        public void LoadEmptyGivesTheUnzipThenTheZipMenu()
        {
            Dictionary<uint, CustomMenuStructure> settings;
            CustomMenuStructure[] roots = CustomMenuStructureTools.Load("", out settings);
            Assert.Equal(new[] { "Extract", "Archive" }, roots.Select(r => r.Text));
            Assert.EndsWith("NorvaVia.exe\" Decompress", roots[0].Items[0].Command);
            Assert.EndsWith("NorvaVia.exe\" Compress", roots[1].Items[0].Command);
            Assert.Same(roots[1], settings[5]);
        }

        [Fact]
        public void SaveThenLoadGivesTheSameTree()
        {
            string file = tempFile();
            Dictionary<uint, CustomMenuStructure> before, after;
            CustomMenuStructure[] roots = CustomMenuStructureTools.Load("", out before);
            roots[1].Items[0].Items.Add(new CustomMenuStructure("Sub", "cmd"));
            CustomMenuStructureTools.Save(file, roots);
            CustomMenuStructureTools.Load(file, out after);
            Assert.Equal(before.Count + 1, after.Count);
            Assert.Equal(before.Values.Select(s => s.Text + s.Command), after.Values.Take(before.Count).Select(s => s.Text + s.Command));
            Assert.Equal("Subcmd", after[7].Text + after[7].Command);
        }

        [Fact]
        public void ViewModelEditsAreSavedThroughTheFile()
        {
            string file = tempFile();
            ContextMenuStructureViewModel[] menus = ContextMenuStructureViewModel.Load(file);
            menus[0].AddChild(new CustomMenuStructure("Open", "open.exe"));
            menus[0].RemoveChild(menus[0].ChildItems.First());
            ContextMenuStructureViewModel.Save(file, menus);

            menus = ContextMenuStructureViewModel.Load(file);
            Assert.Equal(new[] { "Extract to...", "Test", "Checkout", "Open" }, menus[0].ChildItems.Select(c => c.Text));
            Assert.Equal("open.exe", menus[0].ChildItems.Last().Command);
            Assert.Equal("Archive", menus[1].Text);
        }
    }
}
