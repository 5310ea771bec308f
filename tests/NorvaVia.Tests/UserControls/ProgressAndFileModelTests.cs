/*
 * Checks that ProgressTreeViewModel groups reports by ID, and checks FileModel's entry type and
 * length. Reports sharing an ID join one ProgressListViewModel. A list's Text stays the text of
 * its first report, while its status and result follow its latest report. FileModel gives a plain
 * file EntryType.File with Length equal to its byte count, and adds Link for a file named with
 * .LNK, even in upper case and with empty content.
 */
using System;
using System.IO;
using System.IO.Tools;
using System.Linq;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using Xunit;

namespace NorvaVia.Tests.UserControls
{
    public class ProgressAndFileModelTests
    {
        [Fact]
        public void ReportsAreGroupedByIdNewestOperationFirst()
        {
            var tree = new ProgressTreeViewModel();
            tree.AddProgress(new ProgressRoutedEventArgs(1, "Copy a", WorkType.Copy, WorkStatusType.Working, WorkResultType.None));
            tree.AddProgress(new ProgressRoutedEventArgs(2, "Delete b", WorkType.Delete, WorkStatusType.Working, WorkResultType.None));
            tree.AddProgress(new ProgressRoutedEventArgs(1, "Copied", WorkType.Copy, WorkStatusType.Completed, WorkResultType.Successful));

            // The reports arrive as IDs 1, 2, 1: list 2 sits first, and the later report for ID 1
            // does not move its list to the front.
            Assert.Equal(new uint[] { 2, 1 }, tree.ProgressLists.Select(l => l.ID));
            ProgressListViewModel copy = tree.ProgressLists[1];
            Assert.Equal("Copy a", copy.Text);
            Assert.Equal(new[] { "Copy a", "Copied" }, copy.ProgressItems.Select(p => p.Text));
            Assert.Equal(WorkStatusType.Completed, copy.WorkStatus);
            Assert.Equal(WorkResultType.Successful, copy.WorkResult);
            Assert.Equal(WorkStatusType.Working, tree.ProgressLists[0].WorkStatus);
        }

        [Fact]
        public void FileModelEntryTypeOfFileAndShortcut()
        {
            string root = Path.Combine(Path.GetTempPath(), "fm" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                File.WriteAllText(Path.Combine(root, "a.txt"), "abc");
                File.WriteAllText(Path.Combine(root, "b.LNK"), "");
                var file = (IFileInfoExA)FileSystemInfoExA.FromStringParse(Path.Combine(root, "a.txt"));
                var model = new FileModel(file);
                Assert.Equal(EntryType.File, model.EntryType);
                // "abc" is written as 3 bytes.
                Assert.Equal(3, model.Length);
                Assert.Equal(EntryType.File | EntryType.Link, new FileModel(new FileInfoExA(Path.Combine(root, "b.LNK"))).EntryType);
            }
            finally { Directory.Delete(root, true); }
        }
    }
}
