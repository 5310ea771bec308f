/*
 * Folder tree control whose template binds to the DirectoryTreeViewModel it creates and sets as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// Folder tree over a DirectoryTreeViewModel (part PART_TreeView).
    /// </summary>
    public class DirectoryTree : Control
    {
        static DirectoryTree()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectoryTree), new FrameworkPropertyMetadata(typeof(DirectoryTree)));
        }

        public DirectoryTree()
        {
            this.DataContext = RootModel = new DirectoryTreeViewModel();
        }

        public DirectoryTreeViewModel RootModel { get; private set; }

        /// <summary>
        /// Write-only: the given folders become the view model's roots, and the control stores
        /// nothing of its own.
        /// </summary>
        public IDirectoryInfoExA[] RootDirectories
        {
            set { RootModel.RootDirectories = value; }
        }
    }
}
