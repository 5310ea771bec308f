/*
 * Edits the archive context menu as a tree of ContextMenuStructureViewModel roots bound to a grid.
 * The tree is loaded from ContextMenu.dat under the user's application data folder and written
 * back only on Save. The constructor loads the file into CustomMenu and binds it. Reset swaps in a
 * fresh collection, and Add and Delete change the node selected in tview. CanAdd and CanDelete
 * enable those commands only when a node is selected; deletion also needs the node to have a
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.IO.Tools;
using NorvaVia.ContextMenu;
using System.IO;

namespace CMEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        public void Save()
        {
            // Writes whatever CustomMenu holds now, so after a Reset it writes the default menu
            // over the file.
            ContextMenuStructureViewModel.Save(contextMenuPath, CustomMenu.ToArray());
        }

        public void Load()
        {
            // A new collection replaces the old one instead of being filled in place, so the grid
            // sees it only once DataContext is set afterwards.
            CustomMenu = new ObservableCollection<ContextMenuStructureViewModel>
                (new List<ContextMenuStructureViewModel>(ContextMenuStructureViewModel.Load(contextMenuPath)));
        }

        /// <summary>
        /// Built once per window and not shown in the tree.
        /// </summary>
        public ObservableCollection<ContextMenuStructureViewModel> DefaultMenuList = new ObservableCollection<ContextMenuStructureViewModel>(){
                            new ContextMenuStructureViewModel(CustomMenuStructureTools.DefaultUnzipMenu()),
                            new ContextMenuStructureViewModel(CustomMenuStructureTools.DefaultZipMenu()) };

        public ObservableCollection<ContextMenuStructureViewModel> CustomMenu = new ObservableCollection<ContextMenuStructureViewModel>();

        /// <summary>
        /// A field initializer, so the path is fixed before the constructor calls Load.
        /// </summary>
        public string contextMenuPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    @"NorvaVia\5.1\ContextMenu.dat");

        public MainWindow()
        {
            InitializeComponent();
            Load();
            // Bound after Load, because Load replaces CustomMenu with a new collection.
            grid.DataContext = CustomMenu;

        }

        private void Reset(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure wanted to reset the context menu?", "Reset", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            { 
                // Loading an empty path is used here to get the defaults. DataContext must be
                // replaced because the collection itself is swapped. Nothing is written to disk
                // until Save.
                grid.DataContext = CustomMenu = new ObservableCollection<ContextMenuStructureViewModel>
                    (new List<ContextMenuStructureViewModel>(ContextMenuStructureViewModel.Load("")));
            }
        }
        private void Save(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure wanted to update the context menu?", "Save", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                Save();
        }

        private void Add(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            AddCMS dialog = new AddCMS();
            // ShowDialog returns bool?, so comparing with true rejects both false and null. The
            // new item goes under the selected node, which CanAdd requires to exist.
            if (dialog.ShowDialog() == true) {
                if (dialog.SelectedItem != null)
                {
                    (tview.SelectedValue as ContextMenuStructureViewModel).AddChild(dialog.SelectedItem);
                }
            }
        }
        private void Delete(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure wanted to delete the selected item?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                (tview.SelectedValue as ContextMenuStructureViewModel).Remove();
            }
        }

        private void CanAdd(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = tview != null && tview.SelectedValue != null;
        }
        private void CanDelete(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Roots have no parent, so they cannot be deleted. This keeps the two-root shape that
            // Save relies on.
            e.CanExecute = tview != null && tview.SelectedValue != null && (tview.SelectedValue as ContextMenuStructureViewModel).Parent != null;
        }
    }
}
