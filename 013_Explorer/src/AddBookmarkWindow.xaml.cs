using System;
using System.Windows;
using NorvaVia.IO.COFE;

namespace Explorer
{
    /// <summary>
    /// Asks the name of a new bookmark to a directory; OK adds it in the bookmarks root under that
    /// name. UserText is then the bookmark's path inside the root, as
    /// BookmarkDirectoryInfoExA.NewDirectoryMapping takes it.
    /// </summary>
    public partial class AddBookmarkWindow : Window
    {
        IDirectoryInfoExA _dir;
        public string UserText { get; private set; }

        public AddBookmarkWindow(IDirectoryInfoExA dir)
        {
            _dir = dir;
            InitializeComponent();
            nameBox.Text = dir.Label;
            nameBox.SelectAll();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string name = nameBox.Text.Trim();
            if (name == "") return;
            BookmarkInfoExA root = BookmarkDirectoryInfoExA.RootDirectory;
            // Put files the link under the directory's label; another name is given by a rename.
            string path = root.directoryLister.Put(root, _dir, true);
            if (path != null && name != _dir.Label)
                root.directoryLister.Rename((IVirtualFileSystemInfoExA)FileSystemInfoExA.FromStringParse(path), name);
            UserText = name;
            DialogResult = true;
        }
    }
}
