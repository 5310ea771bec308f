using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Cinch;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// The path bar: Items are the folders from RootDirectory down to SelectedDirectory, each an
    /// expanded node whose SubDirectories its drop-down offers (a pick runs Breadcrumb.SelectCommand;
    /// the nodes have no tree); a typed path that parses to a folder becomes SelectedDirectory.
    /// </summary>
    public class BreadcrumbViewModel : RootModelBase
    {
        private IDirectoryInfoExA _selectedDirectory;
        private IDirectoryInfoExA[] _shortcutDirectories = new IDirectoryInfoExA[0];

        static PropertyChangedEventArgs selectedDirectoryChangeArgs = ObservableHelper.CreateArgs<BreadcrumbViewModel>(x => x.SelectedDirectory);
        static PropertyChangedEventArgs itemsChangeArgs = ObservableHelper.CreateArgs<BreadcrumbViewModel>(x => x.Items);
        static PropertyChangedEventArgs shortcutDirectoriesChangeArgs = ObservableHelper.CreateArgs<BreadcrumbViewModel>(x => x.ShortcutDirectories);

        public IDirectoryInfoExA RootDirectory { get; set; }

        public IDirectoryInfoExA[] ShortcutDirectories
        {
            get { return _shortcutDirectories; }
            set { _shortcutDirectories = value; NotifyPropertyChanged(shortcutDirectoriesChangeArgs); }
        }

        public IDirectoryInfoExA SelectedDirectory
        {
            get { return _selectedDirectory; }
            set
            {
                if (value == null || Equals(_selectedDirectory, value)) return;
                _selectedDirectory = value;
                NotifyPropertyChanged(selectedDirectoryChangeArgs);
                NotifyPropertyChanged(itemsChangeArgs);
            }
        }

        public DirectoryNodeViewModel[] Items
        {
            get
            {
                List<DirectoryNodeViewModel> items = new List<DirectoryNodeViewModel>();
                for (IDirectoryInfoExA dir = _selectedDirectory; dir != null; dir = dir.Parent)
                {
                    items.Insert(0, new DirectoryNodeViewModel(null, dir) { IsExpanded = true });
                    if (dir.Equals(RootDirectory)) break;
                }
                return items.ToArray();
            }
        }

        /// <summary>
        /// Goes to a typed path; false (nothing changes) when it is not a folder.
        /// </summary>
        public bool Parse(string text)
        {
            IDirectoryInfoExA dir;
            try { dir = FileSystemInfoExA.FromStringParse(text) as IDirectoryInfoExA; }
            catch (IOException) { return false; }
            if (dir == null) return false;
            SelectedDirectory = dir;
            return true;
        }
    }
}
