/*
 * Checks the context-menu settings. Loading from an empty string gives the built-in Extract and
 * Archive roots. View-model edits written to a file come back on the next load. Each file test
 * works in a fresh temp folder, so no test sees another's data.
 */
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
        /// <summary>
        /// Builds a path inside a new GUID-named folder, so each call gives a file that no earlier
        /// run has written.
        /// </summary>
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
            // The second root is also the settings entry under key 5, and it is the same object.
            Assert.Same(roots[1], settings[5]);
        }

        [Fact]
        public void ViewModelEditsAreSavedThroughTheFile()
        {
            string file = tempFile();
            ContextMenuStructureViewModel[] menus = ContextMenuStructureViewModel.Load(file);
            menus[0].AddChild(new CustomMenuStructure("Open", "open.exe"));
            // Removing the first default child and adding Open leaves the other three defaults
            // followed by Open, as checked after the reload.
            menus[0].RemoveChild(menus[0].ChildItems.First());
            ContextMenuStructureViewModel.Save(file, menus);

            menus = ContextMenuStructureViewModel.Load(file);
            Assert.Equal(new[] { "Extract to...", "Test", "Checkout", "Open" }, menus[0].ChildItems.Select(c => c.Text));
            Assert.Equal("open.exe", menus[0].ChildItems.Last().Command);
            Assert.Equal("Archive", menus[1].Text);
        }
    }
}
