/*
 * Lookless control whose Directory dependency property drives a read-only MediaFiles list. Each
 * change of Directory runs OnDirectoryChanged, which builds a new list through GetMediaFiles and
 * stores it with the private key. The list is a plain List built anew each time, so bindings see
 * the replacement and no change inside it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// The media files (images, video, audio) of Directory in a PreviewPanel strip, the selected
    /// one in a PreviewMediaPlayer (template in Themes/MediaBrowser.xaml).
    /// </summary>
    public class MediaBrowser : Control
    {
        public static readonly DependencyProperty DirectoryProperty =
            DependencyProperty.Register("Directory", typeof(IDirectoryInfoExA), typeof(MediaBrowser),
            new PropertyMetadata(new PropertyChangedCallback(OnDirectoryChanged)));

        /// <summary>
        /// The key stays private, so only this class sets MediaFiles, while MediaFilesProperty lets
        /// anyone read or bind it.
        /// </summary>
        private static readonly DependencyPropertyKey MediaFilesPropertyKey =
            DependencyProperty.RegisterReadOnly("MediaFiles", typeof(List<ExAViewModel>), typeof(MediaBrowser), new PropertyMetadata(null));

        public static readonly DependencyProperty MediaFilesProperty = MediaFilesPropertyKey.DependencyProperty;

        static MediaBrowser()
        {
            // Makes the control look up the default style keyed by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaBrowser), new FrameworkPropertyMetadata(typeof(MediaBrowser)));
        }

        /// <summary>
        /// A value that is not an IDirectoryInfoExA, null included, gives an empty list.
        /// </summary>
        public static void OnDirectoryChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ((MediaBrowser)sender).SetValue(MediaFilesPropertyKey, GetMediaFiles(args.NewValue as IDirectoryInfoExA));
        }

        /// <summary>
        /// The image, video and audio files of dir (none for null).
        /// </summary>
        public static List<ExAViewModel> GetMediaFiles(IDirectoryInfoExA dir)
        {
            List<ExAViewModel> files = new List<ExAViewModel>();
            // Chosen by file extension only; GetMediaType returns UNKNOWN for any extension
            // outside its image, video and audio lists, and such files are left out.
            if (dir != null)
                foreach (IFileInfoExA file in dir.EnumerateFiles("*"))
                    if (MediaTypeInfo.GetMediaType(file.FullName) != MediaTypeInfo.MediaType.UNKNOWN)
                        files.Add(new ExAViewModel(new FileModel(file)));
            return files;
        }

        public IDirectoryInfoExA Directory
        {
            get { return (IDirectoryInfoExA)GetValue(DirectoryProperty); }
            set { SetValue(DirectoryProperty, value); }
        }

        public List<ExAViewModel> MediaFiles
        {
            // No setter; the value comes only from OnDirectoryChanged.
            get { return (List<ExAViewModel>)GetValue(MediaFilesProperty); }
        }
    }
}
