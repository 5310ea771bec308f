/*
 * One explorer window around the explr control. The constructor builds the help command, restores
 * the saved size, registers commands and builds the UI, enabling glass when set. Window_Loaded
 * binds the window's CurrentDirectory two-way to explr's and sets the tree and breadcrumb roots
 * and the bookmark predicate. It then navigates to InitialDirectory, keeps the title in step with
 * the current folder and stores the size as it changes. Commands cover help, close, new window and
 * bookmark toggling. Ctrl+wheel and Ctrl+middle-click drive UIScaleHelper zoom.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NorvaVia.IO.COFE;
using NorvaVia.Properties;
using NorvaVia.Translation;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using System.ComponentModel;
using System.Windows.Data;
using NorvaVia.IO.COFE.UserControls;
using Explorer.Tools;

namespace Explorer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Properties
        /// <summary>
        /// Once Window_Loaded binds it, this mirrors explr's current directory. App.NewMainWindow
        /// compares it when choosing a window to reuse.
        /// </summary>
        public static readonly DependencyProperty CurrentDirectoryProperty =
            DependencyProperty.Register("CurrentDirectory", typeof(IDirectoryInfoExA), typeof(MainWindow), new PropertyMetadata(DirectoryInfoExA.DesktopDirectory));

        /// <summary>
        /// Read only once, in Window_Loaded, so it must be set before the window loads.
        /// App.NewMainWindow sets it before Show.
        /// </summary>
        public IDirectoryInfoExA InitialDirectory = DirectoryInfoExA.DesktopDirectory;
        private SimpleRoutedCommand _helpCommand;
        /// <summary>
        /// Static, so it is shared by every MainWindow in the process.
        /// </summary>
        private static bool toggleBookmarkClassRegistered;
        public SimpleRoutedCommand HelpCommand { get { return this._helpCommand; } }
        public IDirectoryInfoExA CurrentDirectory { get { return (IDirectoryInfoExA)this.GetValue(CurrentDirectoryProperty); } set { this.SetValue(CurrentDirectoryProperty, value); } }
        #endregion
        #region Constructor
        public MainWindow()
        {            
              // Created before registerCommands, which registers HelpCommand; a null command would
              // be registered otherwise.
              _helpCommand = new SimpleRoutedCommand(ApplicationCommands.Help)
                {
                    ExecuteDelegate = delegate(object o) { App.NewAboutWindow(); }
                };

              // If the saved size cannot be applied, a message is shown and the window goes on
              // with its default size.
              try
              {
                  Height = NorvaVia.Properties.Settings.Default.MWHeight;
                  Width = NorvaVia.Properties.Settings.Default.MWWidth;
              }
              catch (Exception exc)
              {
                  MessageBox.Show("If you crash here please submit this bug to bug@support.example with the following information : " + Environment.NewLine + "<<" + exc.Message + Environment.NewLine + "At MainWindow .ctor, Setting Height and Width. >>", exc.Message);
              }

              // Topmost is cleared after initialization and again after the first render, so a
              // Topmost value set before either point does not stay.
              ContentRendered += new EventHandler(MainWindow_ContentRendered);
              Initialized += new EventHandler(MainWindow_Initialized);

              registerCommands();
              InitializeComponent();
              
              // Both the AeroWindow setting and a Vista-or-later system are needed.
              if (NorvaVia.Properties.Settings.Default.AeroWindow && App.isVistaUp)
                  RGSamples.GlassEffect.SetIsEnabled(this, true);

        }

        #endregion
        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            this.Topmost = false;
        }

        void MainWindow_Initialized(object sender, EventArgs e)
        {
            this.Topmost = false;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Two-way with PropertyChanged, so navigation inside explr updates this window's
            // property at once, and setting the property navigates explr.
            Binding explrBinding = new Binding("CurrentDirectory") { Source = this.explr, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay };
            this.SetBinding(MainWindow.CurrentDirectoryProperty, explrBinding);

            // The bookmark root is listed first in the tree, above the desktop.
            this.explr.DirectoryTree.RootDirectories = new IDirectoryInfoExA[] { new BookmarkInfoExA(), DirectoryInfoExA.DesktopDirectory };
            this.explr.Breadcrumb.RootModel.ShortcutDirectories = new IDirectoryInfoExA[] { new BookmarkInfoExA() };
            // The delegate is assigned on the Explorer control type, so each window that loads
            // replaces it for all windows. An entry counts as bookmarked if it is a bookmark link
            // or its ParseName is registered.
            NorvaVia.IO.COFE.UserControls.Explorer.GetIsBookmarkedFunc = delegate(IDirectoryInfoExA dir)
                {
                    return dir is BookmarkLinkInfoExA || BookmarkDirectoryLister.IsBookmarked(dir.ParseName);
                };

            // Builds a title such as "Documents - NorvaVia 1.2.3", with " [Administrator]" added
            // when elevated. It does nothing while the current directory is null.
            Action updateTitle = delegate()
            {
                if (explr.CurrentDirectory != null)
                    Title = explr.CurrentDirectory.Label + " - " + App.strVersionString + (AdminHelper.IsAdmin ? " [Administrator]" : "");
            };
            //Title Changed
            System.ComponentModel.DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(NorvaVia.IO.COFE.UserControls.Explorer.CurrentDirectoryProperty, typeof(NorvaVia.IO.COFE.UserControls.Explorer));
            EventHandler titleChanged = (s, arg) => { updateTitle(); };
            // The descriptor keeps a reference to the handler, so it is removed on Closed;
            // otherwise a closed window would stay referenced.
            dpd.AddValueChanged(this.explr, titleChanged);
            Closed += delegate { dpd.RemoveValueChanged(this.explr, titleChanged); };

            explr.Navigator.EnableJumpList();

            // Goes through the binding, so this navigates explr. A desktop start also expands the
            // desktop node in the tree.
            this.CurrentDirectory = this.InitialDirectory;
            if(CurrentDirectory.Equals(DirectoryInfoExA.DesktopDirectory)) explr.DirectoryTree.RootModel.ExpandDefaultRootDirectory(DirectoryInfoExA.DesktopDirectory);

            //This update title is not really neccessary, but it made my eyes itch to see this uninitialized.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate
            {
                // Runs at Background priority, after the pending load and layout work; the status
                // bar's progress handler is attached at the same point.
                updateTitle();
                this.AddHandler(ProgressRoutedEventArgs.ProgressEvent, explr.Statusbar.ProgressEventHandler);
            }));
            // Sizes are stored only in the Normal state, so a maximized or minimized size never
            // replaces the restore size. App.OnExit saves them.
            this.AddHandler(FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler(
            delegate(object send, SizeChangedEventArgs args)
            {
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    NorvaVia.Properties.Settings.Default.MWHeight = args.NewSize.Height;
                    NorvaVia.Properties.Settings.Default.MWWidth = args.NewSize.Width;
                }
            }));           
        }
        void registerCommands()
        {
            SimpleRoutedCommand.Register(this, HelpCommand);                
            SimpleRoutedCommand CloseCommand = new SimpleRoutedCommand(ApplicationCommands.Close)
            {
                CanExecuteDelegate = delegate(object x) { return true; },
                ExecuteDelegate = delegate(object x) { this.Close(); }
            };
            // Ctrl+F4 closes only this window.
            SimpleRoutedCommand.Register(this, CloseCommand, new KeyGesture(Key.F4, ModifierKeys.Control));
            SimpleRoutedCommand NewWindowCommand = new SimpleRoutedCommand(ApplicationCommands.New)
                {
                    CanExecuteDelegate = delegate(object x) { return true; },
                    ExecuteDelegate = delegate(object x) 
                    {
                        // The target is the parameter if it is a directory, otherwise the single
                        // selected entry if it is a directory, otherwise the current folder. With
                        // two folders selected, the current folder is used. Passing false always
                        // opens a new window.
                        IDirectoryInfoExA newEntry = (x is IDirectoryInfoExA) ? x as IDirectoryInfoExA : 
                            ((explr.SelectedEntries.Count == 1 && explr.SelectedEntries[0] is IDirectoryInfoExA)? explr.SelectedEntries[0] as IDirectoryInfoExA : explr.CurrentDirectory);
                        App.NewMainWindow(newEntry,false);
                    }
                };
            SimpleRoutedCommand.Register(this, NewWindowCommand, new KeyGesture(Key.N, ModifierKeys.Control));

            SimpleRoutedCommand ToggleBookmarkCommand = new SimpleRoutedCommand(ExplorerCommands.ToggleBookmark)
            {
                // The key gesture gives no parameter: it acts on the current folder, as the toolbar's toggle.
                CanExecuteDelegate = delegate(object x) { x = x ?? explr.CurrentDirectory; return x is IDirectoryInfoExA && !(x is BookmarkDirectoryInfoExA); },
                ExecuteDelegate = delegate(object x)
                {
                    // The parameter is replaced by the current folder here as well, so CanExecute
                    // and Execute judge the same entry.
                    x = x ?? explr.CurrentDirectory;
                    Action<IDirectoryInfoExA> newEntryHandler = delegate(IDirectoryInfoExA newEntry)
                        {
                            this.explr.DirectoryTree.RootModel.SelectedDirectory = newEntry;
                        };
                    // An unbookmarked folder opens the naming dialog; on OK, a mapping is created
                    // from the entered text and selected in the tree. A bookmarked folder is
                    // removed, and the bookmark root is selected.
                    if (!BookmarkDirectoryLister.IsBookmarked((x as IDirectoryInfoExA).ParseName))
                    {
                        AddBookmarkWindow win = new AddBookmarkWindow(x as IDirectoryInfoExA) { Topmost = true };
                        if ((bool)win.ShowDialog()) newEntryHandler(BookmarkDirectoryInfoExA.NewDirectoryMapping(win.UserText));
                    }
                    else
                    {
                        BookmarkDirectoryLister.RemoveBookmark((x as IDirectoryInfoExA).ParseName);
                        newEntryHandler(BookmarkDirectoryInfoExA.RootDirectory);
                    }
                }
            };

            // Ctrl+B toggles the bookmark for the current folder.
            SimpleRoutedCommand.Register(this, ToggleBookmarkCommand, new KeyGesture(Key.B, ModifierKeys.Control));        
            // Class-level registration makes the command available in every Window, not just this
            // one; it cannot be undone, so only the first window makes it.
            if (!toggleBookmarkClassRegistered) SimpleRoutedCommand.RegisterClass(typeof(Window), ToggleBookmarkCommand);
            toggleBookmarkClassRegistered = true;
        }
        #endregion

        /// <summary>
        /// Zoom resets the scale, and IncreaseZoom and DecreaseZoom step it through UIScaleHelper.
        /// </summary>
        private void Zoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == NavigationCommands.Zoom) UIScaleHelper.ResetZoom();
            else if (e.Command == NavigationCommands.IncreaseZoom) UIScaleHelper.ZoomIn();
            else if (e.Command == NavigationCommands.DecreaseZoom) UIScaleHelper.ZoomOut();
        }
        /// <summary>
        /// CanExecute is only set for the two step commands, limited by whether UIScaleHelper can
        /// scale further.
        /// </summary>
        private void Zoom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command == NavigationCommands.DecreaseZoom) e.CanExecute = UIScaleHelper.CanZoomOut();
            else if (e.Command == NavigationCommands.IncreaseZoom) e.CanExecute = UIScaleHelper.CanZoomIn();
        }

        /// <summary>
        /// The preview event tunnels before child controls see the wheel; marking it handled while
        /// Ctrl is held stops the children from scrolling.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                UIScaleHelper.Zoom(args.Delta);
                args.Handled = true;
            }
        }
        /// <summary>
        /// Ctrl with the middle button returns the scale to its reset level and keeps the click
        /// from reaching children.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                    UIScaleHelper.ResetZoom();
                    args.Handled = true;
                }
            }
        }

        private void Settings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new SettingsWindow().ShowDialog();
        }
    }
}
