/*
 * Main window that restores and saves its size through user settings, points the breadcrumb
 * control at the desktop or the startup directory, and routes zoom commands, Ctrl+wheel and
 * Ctrl+middle-click to UIScaleHelper. Size changes are kept in the settings object during the
 * session and written to disk only when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls;

namespace MediaPlayer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            InitializeComponent();
            // Values come from user settings; on first run the defaults are 400 high and 550 wide.
            Height = Properties.Settings.Default.MWHeight;
            Width = Properties.Settings.Default.MWWidth;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            breadcrumb.IsTextBoxEnabled = false;
            breadcrumb.IsRefreshButtonEnabled = false;
            breadcrumb.SetBackground(Brushes.Transparent);
            breadcrumb.Opacity = 1;
            breadcrumb.RootModel.RootDirectory = DirectoryInfoExA.DesktopDirectory;
            // App.StartupDirectory is null when no argument was given or when the argument was not
            // a directory.
            if (App.StartupDirectory != null)
                breadcrumb.SelectedDirectory = App.StartupDirectory;
            else
                breadcrumb.SelectedDirectory = DirectoryInfoExA.DesktopDirectory;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // save window size when user resize, changes are in MW properties.
            this.AddHandler(FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler( (object send, SizeChangedEventArgs args)=>
            {
                // Sizes are recorded only in the normal state, so a maximized or minimized window
                // does not overwrite the restored size.
                if (this.WindowState == WindowState.Normal)
                {
                    Properties.Settings.Default.MWHeight = args.NewSize.Height;
                    Properties.Settings.Default.MWWidth = args.NewSize.Width;
                }
            }));

        }

        //Save the settings.
        private void Window_Closed(object sender, EventArgs e)
        {
            // Persists MWHeight, MWWidth and UIScale together; changes made since startup are lost
            // if this does not run.
            Properties.Settings.Default.Save();
        }

        private void Zoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == NavigationCommands.Zoom)
            {
                UIScaleHelper.ResetZoom();
            }
            else if (e.Command == NavigationCommands.IncreaseZoom)
            {
                UIScaleHelper.ZoomIn();
            }
            else if (e.Command == NavigationCommands.DecreaseZoom)
            {
                UIScaleHelper.ZoomOut();
            }
        }

        private void Zoom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the decrease and increase commands are checked against the scale limits here.
            if (e.Command == NavigationCommands.DecreaseZoom)
                e.CanExecute = UIScaleHelper.CanZoomOut();
            else if (e.Command == NavigationCommands.IncreaseZoom)
                e.CanExecute = UIScaleHelper.CanZoomIn();
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            // CTRL+Mouse scroll to zoom
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // A typical wheel notch has a delta of 120, which changes the scale by 0.12.
                UIScaleHelper.Zoom(args.Delta);
                // Marking the preview event handled keeps child controls from also scrolling on
                // the same wheel turn.
                args.Handled = true;
            }

        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);

            // CTRL+middle button mouse to reset
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                    UIScaleHelper.ResetZoom();
                    args.Handled = true;
                }
            }

        }


    }
}
