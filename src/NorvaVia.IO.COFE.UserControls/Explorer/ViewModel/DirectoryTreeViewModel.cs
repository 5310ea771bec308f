/*
 * Builds a folder tree for binding that loads each folder's children only when needed.
 * DirectoryTreeViewModel holds the root nodes and the selected folder, and each
 * DirectoryNodeViewModel holds one folder and its sub-folder nodes, which it fills on first
 * expansion. Selection runs both ways: selecting a node sets the tree's SelectedDirectory, and
 * setting SelectedDirectory marks matching nodes that are already loaded under expanded nodes. The
 * equality check in the tree's setter ends the loop this creates.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cinch;
using NorvaVia.IO.COFE.UserControls.Model;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// Folder tree: one node per root directory, sub-folders listed when a node is expanded.
    /// </summary>
    public class DirectoryTreeViewModel : RootModelBase
    {
        /// <summary>
        /// Backing field of SelectedDirectory; it is assigned before nodes are searched, so the
        /// re-entrant set from a node finds it equal and returns.
        /// </summary>
        private IDirectoryInfoExA _selectedDirectory;

        static PropertyChangedEventArgs selectedDirectoryChangeArgs = ObservableHelper.CreateArgs<DirectoryTreeViewModel>(x => x.SelectedDirectory);

        public DirectoryTreeViewModel()
        {
            RootNodes = new ObservableCollection<DirectoryNodeViewModel>();
        }

        public ObservableCollection<DirectoryNodeViewModel> RootNodes { get; private set; }

        /// <summary>
        /// Write-only: each assignment drops every existing node and adds one collapsed, unloaded
        /// node per folder, in the given order.
        /// </summary>
        public IDirectoryInfoExA[] RootDirectories
        {
            set
            {
                RootNodes.Clear();
                foreach (IDirectoryInfoExA dir in value)
                    RootNodes.Add(new DirectoryNodeViewModel(this, dir));
            }
        }

        /// <summary>
        /// The selected folder; a node already listed for it is selected too.
        /// </summary>
        public IDirectoryInfoExA SelectedDirectory
        {
            get { return _selectedDirectory; }
            set
            {
                // Guards the re-entry: selectNode sets a node's IsSelected, which sets this
                // property back to the same value and stops here.
                if (Equals(_selectedDirectory, value)) return;
                _selectedDirectory = value;
                selectNode(RootNodes, value);
                NotifyPropertyChanged(selectedDirectoryChangeArgs);
            }
        }

        /// <summary>
        /// Searches only the root level and expands every root equal to dir, which loads its
        /// sub-folders at once.
        /// </summary>
        public void ExpandDefaultRootDirectory(IDirectoryInfoExA dir)
        {
            foreach (DirectoryNodeViewModel node in RootNodes)
                if (node.Directory.Equals(dir))
                    node.IsExpanded = true;
        }

        /// <summary>
        /// Depth-first search that descends only into expanded nodes, so folders not yet loaded are
        /// never created just to be selected; a match is marked and its own children are not
        /// searched.
        /// </summary>
        static void selectNode(ObservableCollection<DirectoryNodeViewModel> nodes, IDirectoryInfoExA dir)
        {
            foreach (DirectoryNodeViewModel node in nodes)
                if (node != null)
                {
                    if (node.Directory.Equals(dir))
                        node.IsSelected = true;
                    else if (node.IsExpanded)
                        selectNode(node.SubDirectories, dir);
                }
        }
    }

    public class DirectoryNodeViewModel : ExAViewModel
    {
        private DirectoryTreeViewModel _tree;
        /// <summary>
        /// _loaded stays true after collapsing, so the children are enumerated once per node.
        /// </summary>
        private bool _isExpanded, _isSelected, _loaded;

        static PropertyChangedEventArgs isExpandedChangeArgs = ObservableHelper.CreateArgs<DirectoryNodeViewModel>(x => x.IsExpanded);
        static PropertyChangedEventArgs isSelectedChangeArgs = ObservableHelper.CreateArgs<DirectoryNodeViewModel>(x => x.IsSelected);

        public DirectoryNodeViewModel(DirectoryTreeViewModel tree, IDirectoryInfoExA dir)
            : base(new DirectoryModel(dir))
        {
            _tree = tree;
            Directory = dir;
            // A null child stands for the sub-folders until the node is expanded.
            SubDirectories = new ObservableCollection<DirectoryNodeViewModel>() { null };
        }

        public IDirectoryInfoExA Directory { get; private set; }
        public ObservableCollection<DirectoryNodeViewModel> SubDirectories { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                // The first expansion loads children; collapsing and re-expanding reuses them, so
                // later changes on disk do not show.
                if (value && !_loaded)
                {
                    _loaded = true;
                    // Removes the null placeholder before the real sub-folders are added.
                    SubDirectories.Clear();
                    foreach (IDirectoryInfoExA sub in Directory.EnumerateDirectories("*"))
                        SubDirectories.Add(new DirectoryNodeViewModel(_tree, sub));
                }
                // Raised on every set, even when the value does not change.
                NotifyPropertyChanged(isExpandedChangeArgs);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Only true is passed to the tree; clearing a node's selection leaves the tree's
                // SelectedDirectory as it was.
                if (value)
                    _tree.SelectedDirectory = Directory;
                NotifyPropertyChanged(isSelectedChangeArgs);
            }
        }
    }
}
