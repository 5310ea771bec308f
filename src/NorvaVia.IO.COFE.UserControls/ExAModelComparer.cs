/*
 * Orders file-system models and their view models for sorted lists by name, type, path, label,
 * size or time, either ascending or descending. The view-model and untyped overloads unwrap to the
 * model comparison. That comparison first applies fixed override positions for name-like criteria,
 * then folders-first, then the special priority list, and only then the chosen criterion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorvaVia.IO.COFE.UserControls.Model;
using System.IO;

using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.UserControls.ViewModel;
namespace NorvaVia.IO.COFE.UserControls
{
    public class ExAModelComparer :  IComparer<ExAModel>, IComparer<ExAViewModel>, IComparer
    {
        public ExAComparer.SortCriteria SortBy = ExAComparer.SortCriteria.Name;
        public ExAComparer.SortDirectionType SortDirection = ExAComparer.SortDirectionType.Ascending;
        public bool IsFolderFirst = true;

        /// <summary>
        /// One natural comparer is shared by all instances, so embedded numbers compare by value
        /// and "file2" sorts before "file10".
        /// </summary>
        static NaturalSorting.NaturalComparer nc = new NaturalSorting.NaturalComparer();
        #region IComparer Members

        public ExAModelComparer(ExAComparer.SortCriteria criteria)
        {
            SortBy = criteria;
        }

        public ExAModelComparer(ExAComparer.SortCriteria criteria, ExAComparer.SortDirectionType direction)
        {
            SortBy = criteria;
            SortDirection = direction;
        }

        public int Compare(ExAModel x, ExAModel y)
        {
            switch (SortBy) {
                case ExAComparer.SortCriteria.Name:
                case ExAComparer.SortCriteria.Path:
                case ExAComparer.SortCriteria.Label:
                    // When both entries carry an override position (-1 means none), it decides
                    // alone and SortDirection is not applied.
                    if (x.OverridePosition != -1 && y.OverridePosition != -1)
                        return x.OverridePosition.CompareTo(y.OverridePosition);
                    break;
            }
            int result = 0;
            // A bool CompareTo ranks true above false, so a folder x against a file y gives 1 × -1
            // = -1 and the folder comes first. A descending direction later flips this.
            if (IsFolderFirst && ((x is DirectoryModel) != (y is DirectoryModel)))
                result = (x is DirectoryModel).CompareTo(y is DirectoryModel) * -1;
            else if ((ExAComparer.SpecialPriorityList.Contains(x.ParseName) ||
                    ExAComparer.SpecialPriorityList.Contains(y.ParseName)) &&
                    ((SortBy == ExAComparer.SortCriteria.Path) ||
                    (SortBy == ExAComparer.SortCriteria.Label) ||
                    (SortBy == ExAComparer.SortCriteria.Name)))
            {
                // IndexOf gives -1 for unlisted entries. With x at index 2 and y unlisted,
                // 2.CompareTo(-1) = 1, negated to -1, so x comes first. With two listed entries at
                // 0 and 3, the one at 3 comes first.
                int i = ExAComparer.SpecialPriorityList.IndexOf(x.ParseName);
                int j = ExAComparer.SpecialPriorityList.IndexOf(y.ParseName); ;
                result = i.CompareTo(j) * -1;
            }
            else
                switch (SortBy)
                {
                    case ExAComparer.SortCriteria.Name:
                        result = nc.Compare(x.Name, y.Name);
                        break;
                    case ExAComparer.SortCriteria.Type:
                        // Extensions are lower-cased first, so ".TXT" and ".txt" compare equal.
                        result = nc.Compare(PathEx.GetExtension(x.Name).ToLower(), PathEx.GetExtension(y.Name).ToLower());
                        break;
                    case ExAComparer.SortCriteria.Path:
                        result = nc.Compare(x.ParseName, y.ParseName);
                        break;
                    case ExAComparer.SortCriteria.Label:
                        result = nc.Compare(x.Label, y.Label);
                        break;
                    case ExAComparer.SortCriteria.Size:
                        // Entries that are not files count as size 0.
                        long xl = x is FileModel? (x as FileModel).Length : 0;
                        long yl = y is FileModel ? (y as FileModel).Length : 0;
                        result = xl.CompareTo(yl);
                        break;
                    case ExAComparer.SortCriteria.CreationTime:
                        result = x.CreationTime.CompareTo(y.CreationTime);
                        break;
                    case ExAComparer.SortCriteria.LastWriteTime:
                        result = x.LastWriteTime.CompareTo(y.LastWriteTime);
                        break;
                    case ExAComparer.SortCriteria.LastAccessTime:
                        result = x.LastAccessTime.CompareTo(y.LastAccessTime);
                        break;
                    
                }
            // A criterion with no matching case leaves result at 0, so those entries compare equal.
            return SortDirection == ExAComparer.SortDirectionType.Ascending ? result : -result;

        }

        public int Compare(ExAViewModel x, ExAViewModel y)
        {
            return Compare(x.EmbeddedModel, y.EmbeddedModel);
        }
        /// <summary>
        /// Mixed or other object types compare as 0, i.e. equal.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x is ExAModel && y is ExAModel)
                return Compare(x as ExAModel, y as ExAModel);
            else if (x is ExAViewModel && y is ExAViewModel)
                return Compare(x as ExAViewModel, y as ExAViewModel);
            else return 0;
        }
        #endregion
    }
}
