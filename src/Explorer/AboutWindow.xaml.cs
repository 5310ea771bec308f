/*
 * Hosts the About pages in a frame and intercepts every navigation. Four plain link strings are
 * handled in place: one flips the auto-update setting and three open files or folders under the
 * app directory. Absolute http and https links open outside the window. Any other navigation goes
 * ahead. After the first one, it swaps the side image with an animation and moves and resizes the
 * frame to suit the page. The firstImage flag leaves the very first load with its XAML layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Navigation;
using System.Windows.Media.Animation;

namespace Explorer
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Cleared at the end of each Navigating call that gets past the command links, so only the
        /// initial page load skips the image and layout change.
        /// </summary>
        bool firstImage = true;
        public AboutWindow()
        {
            InitializeComponent();
            // Registered on the window itself, so Escape closes it whichever child control has
            // focus.
            this.AddHandler(Window.KeyDownEvent,
            new KeyEventHandler((object sender, KeyEventArgs e) => { if (e.Key == Key.Escape) { this.Close(); } }));
        }

        private void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancelled first so the command strings below never reach the frame; each such case
            // returns with Cancel still true, and every other URI is released again after the
            // switch.
            e.Cancel = true;
            switch (e.Uri.OriginalString)
            {
                // Only flips the in-memory setting; nothing here saves it.
                case "autoupdate": NorvaVia.Properties.Settings.Default.AutoUpdate = !NorvaVia.Properties.Settings.Default.AutoUpdate;
                    return;
                case "defaultLang":
                    // Hands the path to the shell, so each file or folder opens in its default
                    // program.
                    Process.Start(System.IO.Path.Combine(App.AppDirectory, @"Languages\defaultLanguage.xml"));
                    return;
                case "translator": Process.Start(System.IO.Path.Combine(App.AppDirectory, "Translator.exe"));
                    return;
                case "langdir":
                    Process.Start(System.IO.Path.Combine(App.AppDirectory, @"Languages\"));
                    return;

                default: break;
            }
            e.Cancel = false;

            // Absolute http and https links open in the external handler; the frame stays on its
            // current page.
            if ( e.Uri.IsAbsoluteUri && (e.Uri.AbsoluteUri.StartsWith("http://") || e.Uri.AbsoluteUri.StartsWith("https://")) )
            {
                e.Cancel = true;
                Process.Start(e.Uri.AbsoluteUri);
            }
            else
            {
                // On the first navigation the frame keeps its XAML position and no storyboard
                // runs.
                if (!firstImage)
                {
                   BitmapImage image = null;
                    Orientation orientation = System.Windows.Controls.Orientation.Vertical;
                    // Defaults are top 18 and width LongerDimension; only the About page overrides
                    // them, to 250 and ShorterDimension, and keeps the vertical layout.
                    double top = 18f;
                    double right = (double)FindResource("LongerDimension");
                    switch (e.Uri.OriginalString)
                    {
                        case "NorvaVia;component/Pages/About/About.xaml":
                            image = new BitmapImage(new Uri("pack://application:,,,/Images/IMG_9145.JPG"));
                            orientation = System.Windows.Controls.Orientation.Vertical;
                            top = 250f;
                            right = (double)FindResource("ShorterDimension");
                            break;
                        case "NorvaVia;component/Pages/About/Components.xaml":
                            image = new BitmapImage(new Uri("pack://application:,,,/Images/IMG_9147.JPG"));
                            orientation = System.Windows.Controls.Orientation.Horizontal;
                            break;
                        case "NorvaVia;component/Pages/About/Translations.xaml":
                            image = new BitmapImage(new Uri("pack://application:,,,/Images/IMG_9135.JPG"));
                            orientation = System.Windows.Controls.Orientation.Horizontal;
                            break;
                        case "NorvaVia;component/Pages/About/ThirdParty.xaml":
                            image = new BitmapImage(new Uri("pack://application:,,,/Images/IMG_9160.JPG"));
                             orientation = System.Windows.Controls.Orientation.Horizontal;
                            break;
                        default: break;
                    }
                    if (image != null)
                    {
                        // The old target image becomes the source so the change storyboard can
                        // blend from the previous picture to the new one; an unlisted page leaves
                        // both images untouched.
                        sourceImage.Source = targetImage.Source;
                        targetImage.Source = image;
                        (FindResource("StoryBoard_ChangeImage") as Storyboard).Begin();
                    }

                    // Runs even when no image matched, so an unlisted page gets the vertical
                    // storyboard and the default top and width.
                    string storyBoard = orientation == Orientation.Horizontal ? "StoryBoard_Horizontal" : "StoryBoard_Vertical";
                    (FindResource(storyBoard) as Storyboard).Begin();
                    Canvas.SetTop(this.frame, top);
                    Canvas.SetRight(this.frame, right);

                    // The same value serves as both the right offset and the width, so the frame's
                    // left edge lands that far in from the right edge of the canvas.
                    this.frame.Width = right;
                    
                
                }
            }
            // Command links return before this line, so clicking one before any real page loads
            // leaves the flag set.
            firstImage = false;
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void targetImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the borderless window by dragging the image.
            this.DragMove();
        }
    }
}
