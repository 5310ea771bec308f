/*
 * Lets the user pick a folder in an Explorer control named "explr" in the dialog's template,
 * keeping a view model in step in both directions. The constructor sets the view model as
 * DataContext and starts at the desktop. OnApplyTemplate opens the Explorer at SelectedPath. It
 * also pushes view-model changes to the Explorer and pushes Explorer routed events back to the
 * view model. When the dialog closes with a true result, SelectedPath is read back from the
 * Explorer. SelectedPath therefore has to be set before the template is applied if it is to choose
 * the starting folder.
 */
using System.Windows;
using System.Windows.Controls;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.Base;
using System.Windows.Input;
using System.ComponentModel;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.IO.COFE.Dialogs.ViewModel;
namespace NorvaVia.IO.COFE.Dialogs
{
    public class FolderBrowserDialog : CommonDialog
    {

        public FolderBrowserDialog()
            : base()
        {
            // The same instance serves as both DataContext and RootModel, so template bindings and
            // this code share one state.
            this.DataContext = RootModel = new FolderBrowserDialogViewModel();
            MultiSelect = false;
            SelectedPath = DirectoryInfoExA.DesktopDirectory.ParseName;
            ShowVirtual = false;
            // Only special and directory entries are listed, so files are never offered for
            // selection.
            EntryFilter = EntryType.Special | EntryType.Directory;
        }

        static FolderBrowserDialog()
        {
            // Points the default style key at this type, so the theme template for
            // FolderBrowserDialog is used; that template must contain "explr".
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FolderBrowserDialog), new FrameworkPropertyMetadata(typeof(FolderBrowserDialog)));
        }


        public static readonly DependencyProperty RootModelProperty =
DependencyProperty.Register("RootModel",
typeof(FolderBrowserDialogViewModel), typeof(FolderBrowserDialog),
new FrameworkPropertyMetadata(null));
        public FolderBrowserDialogViewModel RootModel
        {
            get
            {
                return (FolderBrowserDialogViewModel)GetValue(RootModelProperty);
            }
            set
            {
                SetValue(RootModelProperty, value);
            }
        }



        private string selectedPath;

        public string SelectedPath
        {
            get { return selectedPath; }
            set { selectedPath = value; }
        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Only an accepted close rewrites SelectedPath; a cancel keeps whatever value it held
            // before.
            if (DialogResult.HasValue && ((bool)DialogResult))
            {
                // update SelectedPath to current directory
                Explorer explr = Template.FindName("explr", this) as Explorer;
                // A single selected entry wins over the folder being viewed. For example, browsing
                // C:\Data with "Reports" selected yields the parse name of Reports. Zero or
                // several selections fall back to the current directory.
                if (explr.SelectedEntries.Count == 1)
                    SelectedPath = explr.SelectedEntries[0].ParseName;
                else
                    SelectedPath = explr.CurrentDirectory.ParseName;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Explorer explr = Template.FindName("explr", this) as Explorer;

            if (SelectedPath != null)
            {
                // The as-cast yields null when the path parses to something that is not a
                // directory.
                explr.CurrentDirectory = FileSystemInfoExA.FromStringParse(SelectedPath) as IDirectoryInfoExA;
            }



            RootModel.PropertyChanged += (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case "CurrentDirectory":
                        // The inequality checks stop a loop: an Explorer change raises an event,
                        // which sets RootModel, which raises PropertyChanged, which would set the
                        // Explorer again.
                        if (explr.CurrentDirectory != RootModel.CurrentDirectory)
                            explr.CurrentDirectory = RootModel.CurrentDirectory;
                        break;
                    case "SelectedEntries":
                        if (explr.SelectedEntries != RootModel.SelectedEntries)
                            explr.SelectedEntries = RootModel.SelectedEntries;
                        break;
                }
            };

            this.AddHandler(FolderBrowserDialog.KeyDownEvent, new KeyEventHandler(
                delegate(object sender, KeyEventArgs e)
                {
                    if (e.OriginalSource is TextBox)
                    {
                        TextBox te = (TextBox)e.OriginalSource;
                        // Enter in the "tbxFolder" box commits its text to the binding source at
                        // once. It marks the key handled so later handlers ignore it, then moves
                        // focus to the Explorer.
                        if (te.Name == "tbxFolder" && e.Key == Key.Return)
                        {
                            te.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            e.Handled = true;
                            FocusManager.SetFocusedElement(this, explr);
                        }
                    }
                }));

            this.AddHandler(Explorer.CurrentDirectoryChangedEvent, new RoutedEventHandler(
                (d, e) =>
                {
                    RootModel.CurrentDirectory = explr.CurrentDirectory;
                }));
            this.AddHandler(Explorer.SelectedEntriesChangedEvent, new RoutedEventHandler(
                (d, e) =>
                {
                    RootModel.SelectedEntries = explr.SelectedEntries;

                }));

            this.AddHandler(Toolbar.PollCustomToolbarItemEvent, 
                new PollCustomToolbarItemRoutedEventHandler(
                (o, e) =>
                {
                    // Turns off polled custom commands and adds a single temporary "New Folder"
                    // toolbar item that invokes FileListCommands.NewFolder.
                    e.PollCustomCommands = false;
                    RoutedUICommandItemViewModel newFolderItem =
                        new RoutedUICommandItemViewModel(e.RootModel, FileListCommands.NewFolder);
                    newFolderItem.IsTemporary = true;
                    newFolderItem.HeaderText = @"New Folder";
                    e.CustomToolbarItems.Add(newFolderItem);
                }));
                
                
        }
    }
}
