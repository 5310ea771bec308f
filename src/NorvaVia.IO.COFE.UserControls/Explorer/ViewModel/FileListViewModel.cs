/*
 * Rebuilds the listing of a directory for a bound file view. Every set of CurrentDirectory that
 * changes it, and every set of EntryFilter or ShowVirtual, runs Refresh. Refresh wraps each entry
 * in a DirectoryModel or FileModel, keeps those matching the filter and replaces Items with the
 * sorted result. Open goes into a folder through the same CurrentDirectory setter, or hands a file
 * to the shell.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using Cinch;
using NorvaVia.IO.COFE.UserControls.Model;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// The entries of CurrentDirectory as FileModel / DirectoryModel, kept to those whose EntryType
    /// shares a flag with EntryFilter (ShowVirtual false also drops archive contents and archives
    /// shown as folders), sorted with ExAModelComparer.
    /// </summary>
    public class FileListViewModel : RootModelBase
    {
        private IDirectoryInfoExA _currentDirectory;
        /// <summary>
        /// The default has all five flags, so every entry passes the filter.
        /// </summary>
        private EntryType _entryFilter = EntryType.Directory | EntryType.Special | EntryType.File | EntryType.Link | EntryType.Redirect;
        private bool _showVirtual = true;

        static PropertyChangedEventArgs currentDirectoryChangeArgs = ObservableHelper.CreateArgs<FileListViewModel>(x => x.CurrentDirectory);

        public FileListViewModel()
        {
            Items = new ObservableCollection<ExAModel>();
            // Both sort settings are get-only and set only here, so the list is always sorted by
            // name, ascending.
            SortBy = ExAComparer.SortCriteria.Name;
            SortDirection = ExAComparer.SortDirectionType.Ascending;
        }

        public ObservableCollection<ExAModel> Items { get; private set; }
        public ExAComparer.SortCriteria SortBy { get; }
        public ExAComparer.SortDirectionType SortDirection { get; }

        public IDirectoryInfoExA CurrentDirectory
        {
            get { return _currentDirectory; }
            set
            {
                if (Equals(_currentDirectory, value)) return;
                _currentDirectory = value;
                Refresh();
                NotifyPropertyChanged(currentDirectoryChangeArgs);
            }
        }

        public EntryType EntryFilter
        {
            get { return _entryFilter; }
            // Refreshes on every set, even when the value is unchanged, and raises no property
            // change.
            set { _entryFilter = value; Refresh(); }
        }

        public bool ShowVirtual
        {
            get { return _showVirtual; }
            set { _showVirtual = value; Refresh(); }
        }

        public void Refresh()
        {
            // The result is built and sorted apart, then copied into Items; with no current
            // directory Items ends up empty.
            List<ExAModel> list = new List<ExAModel>();
            if (_currentDirectory != null)
                foreach (IFileSystemInfoExA entry in _currentDirectory.EnumerateFileSystemInfos("*"))
                {
                    if (!_showVirtual && (entry is IVirtualFileSystemInfoExA || entry is IFileBasedFS))
                        continue;
                    // Any entry that is not a directory is cast to IFileInfoExA.
                    ExAModel model = entry is IDirectoryInfoExA ? (ExAModel)new DirectoryModel((IDirectoryInfoExA)entry) : new FileModel((IFileInfoExA)entry);
                    // Example: with filter Directory | File (5), a shortcut File | Link (12) gives
                    // 12 & 5 = 4 and is kept; with filter Directory (1) it gives 0 and is dropped.
                    if ((model.EntryType & _entryFilter) != 0)
                        list.Add(model);
                }
            list.Sort(new ExAModelComparer(SortBy, SortDirection));
            Items.Clear();
            foreach (ExAModel model in list)
                Items.Add(model);
        }

        /// <summary>
        /// A folder becomes the current directory; a file is started by the shell (FullName of an
        /// entry inside an archive is its expanded copy).
        /// </summary>
        public void Open(ExAModel model)
        {
            // A folder entry goes through the CurrentDirectory setter, so it refreshes the list
            // and notifies.
            if (model.EmbeddedEntry is IDirectoryInfoExA)
                CurrentDirectory = (IDirectoryInfoExA)model.EmbeddedEntry;
            else
                Process.Start(new ProcessStartInfo(model.EmbeddedEntry.FullName) { UseShellExecute = true });
        }
    }
}
