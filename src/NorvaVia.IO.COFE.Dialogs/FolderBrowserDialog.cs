/*
 * Implements a folder-picking dialog on CommonDialog. A FolderBrowserDialogViewModel serves as
 * DataContext, and it is kept in step in both directions with the Explorer named explr in the
 * template. The start folder comes from SelectedPath, which defaults to the desktop. The choice is
 * written back to SelectedPath when the window closes with a true result. Enter in tbxFolder
 * commits the typed path, and toolbar polls receive one New Folder item.
 */
using Cinch;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace NorvaVia.IO.COFE.Dialogs
{
    public class FolderBrowserDialog : CommonDialog
    {
        public static readonly DependencyProperty RootModelProperty =
            DependencyProperty.Register(
                "RootModel",
                typeof(ViewModel.FolderBrowserDialogViewModel),
                typeof(FolderBrowserDialog),
                new FrameworkPropertyMetadata(null)
                );

        
        public string SelectedPath { get; set; }
        public ViewModel.FolderBrowserDialogViewModel RootModel
        {
            get { return (ViewModel.FolderBrowserDialogViewModel)GetValue(RootModelProperty); }
            set { SetValue(RootModelProperty, value); }
        }

        static FolderBrowserDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FolderBrowserDialog), new FrameworkPropertyMetadata(typeof(FolderBrowserDialog)));
            
        }

        /// <summary>
        /// The model is created before any template is applied, so OnApplyTemplate can subscribe to
        /// it. The settings below switch to single selection of directories only, with virtual
        /// entries hidden.
        /// </summary>
        public FolderBrowserDialog() : base()
        {
            this.DataContext = (RootModel = new ViewModel.FolderBrowserDialogViewModel());

            MultiSelect = false;
            SelectedPath = DirectoryInfoExA.DesktopDirectory.ParseName;
            ShowVirtual = false;
            EntryFilter = EntryType.Directory;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Explorer explr = this.Template.FindName("explr", this) as Explorer;

            //Set up
            if (SelectedPath != null)
            {
                // The as cast yields null when the path names a file rather than a directory, and
                // the explorer then receives null.
                IDirectoryInfoExA dir = FileSystemInfoExA.FromStringParse(SelectedPath) as IDirectoryInfoExA;
                explr.CurrentDirectory = dir;
            }

            // Model-to-explorer half of the sync. The reference checks stop a loop: explorer
            // events write back into the model, which raises PropertyChanged again with the same
            // object, and that second pass does nothing.
            RootModel.PropertyChanged += (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case "CurrentDirectory":
                        if (explr.CurrentDirectory != RootModel.CurrentDirectory)
                            explr.CurrentDirectory = RootModel.CurrentDirectory;
                        break;
                    case "SelectedEntries":
                        if (explr.SelectedEntries != RootModel.SelectedEntries)
                            explr.SelectedEntries = RootModel.SelectedEntries;
                        break;
                }
            };

            this.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(
                (object sender, KeyEventArgs e) =>
                {
                    if (e.OriginalSource is TextBox)
                    {
                        TextBox tb = e.OriginalSource as TextBox;
                        // Pushes the typed text to its bound source at once instead of on focus
                        // loss, marks the key handled, then moves focus to the explorer.
                        if (tb.Name == "tbxFolder" && e.Key == Key.Return)
                        {
                            BindingExpression be = tb.GetBindingExpression(TextBox.TextProperty);
                            be.UpdateSource();
                            e.Handled = true;
                            FocusManager.SetFocusedElement(this, explr);
                        }
                    }
                }
                ));

            // Explorer-to-model half of the sync: each routed change copies the explorer's current
            // value into the view model.
            this.AddHandler(Explorer.CurrentDirectoryChangedEvent, new RoutedEventHandler(
                (object sender, RoutedEventArgs e) => { RootModel.CurrentDirectory = explr.CurrentDirectory; }
                ));
            this.AddHandler(Explorer.SelectedEntriesChangedEvent, new RoutedEventHandler(
                (object sender, RoutedEventArgs e) => { RootModel.SelectedEntries = explr.SelectedEntries; }
                ));

            // Answers the toolbar's poll by turning off custom command polling and adding one
            // temporary item for FileListCommands.NewFolder.
            PollCustomToolbarItemRoutedEventHandler pollCustomToolbarItemRoutedEventHandler =
             (object o, PollCustomToolbarItemRoutedEventArgs e) =>
             {
                 e.PollCustomCommands = false;
                 RoutedUICommandItemViewModel NewFolder = new RoutedUICommandItemViewModel(e.RootModel, FileListCommands.NewFolder);
                 NewFolder.IsTemporary = true;
                 NewFolder.HeaderText = "New Folder";
                 e.CustomToolbarItems.Add(NewFolder);
             };

            AddHandler(Toolbar.PollCustomToolbarItemEvent, pollCustomToolbarItemRoutedEventHandler);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Only an accepted dialog updates SelectedPath. With exactly one selected entry, that
            // entry's ParseName is used; otherwise the current folder's is used. For example, two
            // entries selected in folder X give X.
            if (DialogResult != null && (bool)DialogResult == true)
            {
                Explorer explr = this.Template.FindName("explr", this) as Explorer;
                if (explr.SelectedEntries.Count == 1)
                    SelectedPath = explr.SelectedEntries[0].ParseName;
                else
                    SelectedPath = explr.CurrentDirectory.ParseName;
            }
        }
    }
}
