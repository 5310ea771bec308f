/*
 * Composite file browser that creates a folder tree, file list, breadcrumb, navigator, toolbar and
 * status bar and keeps them on one CurrentDirectory. Each part's view model reports a folder
 * change, and the constructor's handlers write it into CurrentDirectory. The change callback
 * pushes the folder back into every part, clears the selection and refreshes the toolbar and
 * status bar. The push-back does not loop, because the CurrentDirectory setter ignores null and
 * equal values. Selection changes from the file list flow into SelectedEntries, and both kinds of
 * change are raised again as bubbling routed events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorvaVia.IO.COFE.UserControls.Model;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// File browser: folder tree, file list, breadcrumb, navigator, toolbar and status bar kept on
    /// one CurrentDirectory; any part that goes to another folder sets it.
    /// </summary>
    public class Explorer : Control
    {
        public static readonly DependencyProperty CurrentDirectoryProperty = DependencyProperty.Register("CurrentDirectory",
            typeof(IDirectoryInfoExA), typeof(Explorer),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((Explorer)d).OnCurrentDirectoryChanged()));
        public static readonly DependencyProperty SelectedEntriesProperty = DependencyProperty.Register("SelectedEntries",
            typeof(IList<IFileSystemInfoExA>), typeof(Explorer), new PropertyMetadata(new IFileSystemInfoExA[0]));
        /// <summary>
        /// MultiSelect, ShowVirtual and EntryFilter reach the file list only through their change
        /// callbacks, so their defaults are not pushed when the control is created.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty = DependencyProperty.Register("MultiSelect",
            typeof(bool), typeof(Explorer), new PropertyMetadata(true, (d, e) => ((Explorer)d).FileList.MultiSelect = (bool)e.NewValue));
        public static readonly DependencyProperty ShowVirtualProperty = DependencyProperty.Register("ShowVirtual",
            typeof(bool), typeof(Explorer), new PropertyMetadata(true, (d, e) => ((Explorer)d).FileList.RootModel.ShowVirtual = (bool)e.NewValue));
        public static readonly DependencyProperty EntryFilterProperty = DependencyProperty.Register("EntryFilter",
            typeof(EntryType), typeof(Explorer),
            new PropertyMetadata(EntryType.Directory | EntryType.Special | EntryType.File | EntryType.Link | EntryType.Redirect,
                (d, e) => ((Explorer)d).FileList.RootModel.EntryFilter = (EntryType)e.NewValue));

        public static readonly RoutedEvent CurrentDirectoryChangedEvent = EventManager.RegisterRoutedEvent("CurrentDirectoryChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Explorer));
        public static readonly RoutedEvent SelectedEntriesChangedEvent = EventManager.RegisterRoutedEvent("SelectedEntriesChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Explorer));

        /// <summary>
        /// Tells whether a directory is bookmarked, for the toolbar's bookmark toggle.
        /// </summary>
        public static Func<IDirectoryInfoExA, bool> GetIsBookmarkedFunc = null;

        static Explorer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Explorer), new FrameworkPropertyMetadata(typeof(Explorer)));
        }

        public Explorer()
        {
            DirectoryTree = new DirectoryTree();
            FileList = new FileList();
            Breadcrumb = new Breadcrumb();
            Navigator = new Navigator();
            Toolbar = new Toolbar();
            Statusbar = new Statusbar();

            // Example: picking folder D in the tree sets CurrentDirectory to D. The callback then
            // sets D on the tree's view model again, and any notice that comes back finds D
            // already current and stops in the setter.
            DirectoryTree.RootModel.PropertyChanged += (o, e) => { if (e.PropertyName == "SelectedDirectory") CurrentDirectory = DirectoryTree.RootModel.SelectedDirectory; };
            FileList.RootModel.PropertyChanged += (o, e) => { if (e.PropertyName == "CurrentDirectory") CurrentDirectory = FileList.RootModel.CurrentDirectory; };
            Breadcrumb.RootModel.PropertyChanged += (o, e) => { if (e.PropertyName == "SelectedDirectory") CurrentDirectory = Breadcrumb.RootModel.SelectedDirectory; };
            Navigator.RootModel.PropertyChanged += (o, e) => { if (e.PropertyName == "CurrentDirectory") CurrentDirectory = Navigator.RootModel.CurrentDirectory; };
            // Marked handled so the file list's own SelectionChanged stops here; the Explorer
            // raises SelectedEntriesChanged instead through updateSelection.
            FileList.AddHandler(FileList.SelectionChangedEvent, new RoutedEventHandler((o, e) =>
            {
                e.Handled = true;
                SelectedEntries = FileList.SelectedEntries;
                updateSelection();
            }));
            // Fills the toolbar and status bar once the control is loaded, before any selection or
            // folder change.
            Loaded += (o, e) => updateSelection();

            // New folder is offered only while there is a current directory. Refresh relists the
            // file list.
            CommandBindings.Add(new CommandBinding(FileListCommands.NewFolder, (o, e) => newFolder(), (o, e) => e.CanExecute = CurrentDirectory != null));
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, (o, e) => FileList.RootModel.Refresh()));
        }

        public DirectoryTree DirectoryTree { get; private set; }
        public FileList FileList { get; private set; }
        public Breadcrumb Breadcrumb { get; private set; }
        public Navigator Navigator { get; private set; }
        public Toolbar Toolbar { get; private set; }
        public Statusbar Statusbar { get; private set; }

        public IDirectoryInfoExA CurrentDirectory
        {
            get { return (IDirectoryInfoExA)GetValue(CurrentDirectoryProperty); }
            // Ignoring null and the folder already current ends the round trip through the parts'
            // change notices.
            set { if (value != null && !value.Equals(CurrentDirectory)) SetValue(CurrentDirectoryProperty, value); }
        }

        public IList<IFileSystemInfoExA> SelectedEntries
        {
            get { return (IList<IFileSystemInfoExA>)GetValue(SelectedEntriesProperty); }
            set { SetValue(SelectedEntriesProperty, value); }
        }

        public bool MultiSelect
        {
            get { return (bool)GetValue(MultiSelectProperty); }
            set { SetValue(MultiSelectProperty, value); }
        }

        public bool ShowVirtual
        {
            get { return (bool)GetValue(ShowVirtualProperty); }
            set { SetValue(ShowVirtualProperty, value); }
        }

        public EntryType EntryFilter
        {
            get { return (EntryType)GetValue(EntryFilterProperty); }
            set { SetValue(EntryFilterProperty, value); }
        }

        void OnCurrentDirectoryChanged()
        {
            IDirectoryInfoExA dir = CurrentDirectory;
            FileList.RootModel.CurrentDirectory = dir;
            Navigator.RootModel.CurrentDirectory = dir;
            Breadcrumb.SelectedDirectory = dir;
            DirectoryTree.RootModel.SelectedDirectory = dir;
            // The earlier selection belongs to the old folder, so it is reset to empty before the
            // toolbar and status bar are updated.
            SelectedEntries = new IFileSystemInfoExA[0];
            updateSelection();
            RaiseEvent(new RoutedEventArgs(CurrentDirectoryChangedEvent));
        }

        /// <summary>
        /// The toolbar and status bar read CurrentDirectory, SelectedEntries and the file list's
        /// item count, so those must be set before this runs. The routed event is raised after
        /// them.
        /// </summary>
        void updateSelection()
        {
            Toolbar.Update(CurrentDirectory, SelectedEntries);
            Statusbar.Update(FileList.RootModel.Items.Count, SelectedEntries);
            RaiseEvent(new RoutedEventArgs(SelectedEntriesChangedEvent));
        }

        void newFolder()
        {
            string name = Translation.Texts.strNewFolder;
            // The loop goes on while the indexer returns an entry for the name. With base text T
            // the names tried are T, T (2), T (3) and so on, so when T and T (2) exist the new
            // folder is T (3).
            for (int i = 2; CurrentDirectory[name] != null; i++)
                name = Translation.Texts.strNewFolder + " (" + i + ")";
            CurrentDirectory.CreateDirectory(name);
            // Relists the file list so the new folder shows.
            FileList.RootModel.Refresh();
        }
    }
}
