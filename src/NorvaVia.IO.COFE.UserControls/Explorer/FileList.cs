/*
 * List control for the current directory's entries over a FileListViewModel, which is also its
 * DataContext. OnApplyTemplate takes the template's ListView and maps its selection to the
 * embedded entries. These are stored in SelectedEntries and raised as SelectionChanged. Double
 * click or Return opens the selected entry, and right click shows the shell context menu. While
 * the control is loaded, file system change notices that touch the current folder relist it.
 */
using System.Collections.Generic;
using System.Linq;
using NorvaVia.IO.COFE.Tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// The current directory's entries (part PART_ListView); double click or Return opens the
    /// selected entry.
    /// </summary>
    public class FileList : Control
    {
        public static readonly DependencyProperty MultiSelectProperty = DependencyProperty.Register("MultiSelect",
            typeof(bool), typeof(FileList), new PropertyMetadata(true));

        /// <summary>
        /// Null until OnApplyTemplate finds PART_ListView.
        /// </summary>
        private ListView _listView;

        static FileList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileList), new FrameworkPropertyMetadata(typeof(FileList)));
        }

        public FileList()
        {
            this.DataContext = RootModel = new FileListViewModel();
            SelectedEntries = new List<IFileSystemInfoExA>();
            // Subscribes to the static change event only while loaded; Unloaded removes the
            // handler again.
            Loaded += (o, e) => FileSystemWatcherLibrary.Changed += onChanged;
            Unloaded += (o, e) => FileSystemWatcherLibrary.Changed -= onChanged;
        }

        /// <summary>A change the listers report in the current directory (or of it) lists it again.</summary>
        void onChanged(object sender, FileSystemChangedEventArgs e)
        {
            // The work is queued on the control's dispatcher, where the current directory is read
            // and the list refreshed.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                IDirectoryInfoExA current = RootModel.CurrentDirectory;
                // Relists when the changed entry is the current folder itself or a direct child of
                // it, that is, when its Parent equals the folder.
                if (current != null && e.Entry != null && (current.Equals(e.Entry) || current.Equals(e.Entry.Parent)))
                    RootModel.Refresh();
            }));
        }

        public FileListViewModel RootModel { get; private set; }
        public IList<IFileSystemInfoExA> SelectedEntries { get; private set; }

        public bool MultiSelect
        {
            get { return (bool)GetValue(MultiSelectProperty); }
            set { SetValue(MultiSelectProperty, value); }
        }

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileList));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _listView = (ListView)GetTemplateChild("PART_ListView");
            _listView.SelectionChanged += (o, e) =>
            {
                List<IFileSystemInfoExA> selected = new List<IFileSystemInfoExA>();
                // Each selected item must be an ExAModel, or the foreach cast fails.
                foreach (ExAModel model in _listView.SelectedItems)
                    selected.Add(model.EmbeddedEntry);
                // A new list is made each time, so holders of the old list keep the earlier
                // selection.
                SelectedEntries = selected;
                RaiseEvent(new RoutedEventArgs(SelectionChangedEvent));
            };
            _listView.MouseDoubleClick += (o, e) => openSelected();
            _listView.KeyDown += (o, e) => { if (e.Key == Key.Return) openSelected(); };
            // The click point is turned into screen coordinates for the shell menu.
            _listView.MouseRightButtonUp += (o, e) => showContextMenu(PointToScreen(e.GetPosition(this)));
        }

        /// <summary>
        /// The menu of the selection (or of the current folder): the custom commands, "open",
        /// "delete" and, for one file, its Open with entries; the works a command spawns report
        /// their progress (ProgressEvent) from here.
        /// </summary>
        void showContextMenu(Point pt)
        {
            List<IFileSystemInfoExA> items = new List<IFileSystemInfoExA>(SelectedEntries);
            // With nothing selected the menu is for the current folder; with no current folder
            // either, no menu is shown.
            if (items.Count == 0 && RootModel.CurrentDirectory != null) items.Add(RootModel.CurrentDirectory);
            if (items.Count == 0) return;
            // Open with entries are offered only when the menu is for exactly one file.
            OpenWithViewModel openWith = (items.Count == 1 && items[0] is IFileInfoExA) ? new OpenWithViewModel((IFileInfoExA)items[0]) : null;
            ContextMenuWrapperExA wrapper = new ContextMenuWrapperExA();
            wrapper.OnQueryMenuItems = (s, e) =>
            {
                if (openWith != null)
                    e.ExtraMenuItems = openWith.Items.Select(i => OpenWithCaption + "\\" + i.Description).ToArray();
            };
            wrapper.OnBeforeInvokeCommand = (s, e) =>
            {
                // The view model handles "open" on the list's selected item instead of the shell.
                // With no selected item, as in the current folder's menu, the shell goes on.
                if (e.Command == "open" && _listView.SelectedItem is ExAModel)
                {
                    RootModel.Open((ExAModel)_listView.SelectedItem);
                    e.ContinueInvoke = false;
                }
                else if (openWith != null && e.Command.StartsWith(OpenWithCaption + "\\"))
                {
                    // The command text is matched back to its program; when two programs share a
                    // description, the first one is used.
                    openWith.Open(openWith.Items.First(i => OpenWithCaption + "\\" + i.Description == e.Command));
                    e.ContinueInvoke = false;
                }
            };
            string verb = null;
            // The popup, and any work its command spawns, run inside ReportWorks, whose progress
            // is raised as routed events on this control.
            ProgressRoutedEventArgs.ReportWorks(() => verb = wrapper.Popup(items.ToArray(), new System.Drawing.Point((int)pt.X, (int)pt.Y)),
                RoutedProgressEventArgs.RaiseOn(this));
            // Only the delete verb relists here.
            if (verb == "delete")
                RootModel.Refresh();
        }

        const string OpenWithCaption = "Open with";

        void openSelected()
        {
            ExAModel model = _listView.SelectedItem as ExAModel;
            if (model != null)
                RootModel.Open(model);
        }
    }
}
