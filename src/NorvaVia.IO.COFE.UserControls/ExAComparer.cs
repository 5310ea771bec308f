using System.Collections.Generic;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// Sort settings of the entry lists (see ExAModelComparer): the criteria, the direction, and the
    /// parse names of the special entries kept apart from the others (empty until filled).
    /// </summary>
    public static class ExAComparer
    {
        public enum SortCriteria { Name, Type, Path, Label, Size, CreationTime, LastWriteTime, LastAccessTime }

        public enum SortDirectionType { Ascending, Descending }

        public static List<string> SpecialPriorityList = new List<string>();
    }
}
