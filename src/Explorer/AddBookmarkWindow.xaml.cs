using System;
using System.Windows;
using NorvaVia.IO.COFE;
using NorvaVia.Translation;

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
            // Put files a link under the label of the entry it is given, and keeps a bookmark already
            // of that label: the directory goes in under the typed name, and a taken name adds nothing.
            root.directoryLister.Put(root, new RedirectDirectoryInfoExA(root, _dir, name), true);
            if (!BookmarkDirectoryLister.IsBookmarked(_dir)) { MessageBox.Show(string.Format(Texts.strCreationFailed, name), Title); return; }
            UserText = name;
            DialogResult = true;
        }
    }
}
