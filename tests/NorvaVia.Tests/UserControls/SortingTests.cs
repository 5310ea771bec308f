/*
 * Checks ExAModelComparer against one folder and two files made for each test. The files are built
 * so that a2 is less than a10 under every criterion: 1 byte against 2, year 2001 against 2002 for
 * all three file times, and a2.txt against a10.zip, which holds both in natural order and by
 * extension. Ascending puts folders before files, and Descending reverses the whole order, folders
 * included. When OverridePosition is set on both sides it decides first, even under Descending,
 * and the comparer also sorts ExAViewModel items through the non-generic IComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using Xunit;
using static NorvaVia.IO.COFE.UserControls.ExAComparer;

namespace NorvaVia.Tests.UserControls
{
    public class SortingTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "sort" + Guid.NewGuid().ToString("N"));
        readonly FileModel a2, a10;
        readonly DirectoryModel b;

        public SortingTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "b"));
            a2 = NewFile("a2.txt", 1, 2001);
            a10 = NewFile("a10.zip", 2, 2002);
            b = new DirectoryModel(new DirectoryInfoExA(Path.Combine(root, "b")));
        }

        FileModel NewFile(string name, int size, int year)
        {
            string path = Path.Combine(root, name);
            File.WriteAllBytes(path, new byte[size]);
            // All three times are set to one value, so any time-based criterion orders a2 before
            // a10.
            DateTime time = new DateTime(year, 1, 1);
            File.SetCreationTime(path, time);
            File.SetLastWriteTime(path, time);
            File.SetLastAccessTime(path, time);
            return new FileModel(new FileInfoExA(path));
        }

        public void Dispose() { Directory.Delete(root, true); }

        [Fact]
        public void FoldersFirstThenNaturalOrderDescendingReversesAll()
        {
            var list = new List<ExAModel> { a10, b, a2 };
            list.Sort(new ExAModelComparer(SortCriteria.Name));
            Assert.Equal(new ExAModel[] { b, a2, a10 }, list);
            list.Sort(new ExAModelComparer(SortCriteria.Name, SortDirectionType.Descending));
            // Descending reverses everything, so the folder b ends up last rather than staying
            // first.
            Assert.Equal(new ExAModel[] { a10, a2, b }, list);
        }

        [Fact]
        public void EachCriterionOrdersBothWays()
        {
            foreach (SortCriteria criteria in Enum.GetValues(typeof(SortCriteria)))
            {
                Assert.True(new ExAModelComparer(criteria).Compare(a2, a10) < 0, criteria.ToString());
                // The descending comparer must give the opposite sign for the same pair under
                // every criterion.
                Assert.True(new ExAModelComparer(criteria, SortDirectionType.Descending).Compare(a2, a10) > 0, criteria.ToString());
            }
        }

        [Fact]
        public void OverridePositionComesBeforeFoldersNamesAndDirection()
        {
            a10.OverridePosition = 0;
            b.OverridePosition = 1;
            a2.OverridePosition = 2;
            var items = new object[] { new ExAViewModel(a2), new ExAViewModel(b), new ExAViewModel(a10) };
            Array.Sort(items, (IComparer)new ExAModelComparer(SortCriteria.Name, SortDirectionType.Descending));
            // The positions 0, 1 and 2 give a10, b, a2, overriding the Descending direction, the
            // folder-first rule and the natural name order.
            Assert.Equal(new ExAModel[] { a10, b, a2 }, Array.ConvertAll(items, i => ((ExAViewModel)i).EmbeddedModel));
            // Only one side placed by hand: the usual rules apply.
            a2.OverridePosition = -1;
            Assert.True(new ExAModelComparer(SortCriteria.Name).Compare(a2, a10) < 0);
        }
    }
}
