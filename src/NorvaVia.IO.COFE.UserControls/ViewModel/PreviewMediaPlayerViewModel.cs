/*
 * Turns a selected file into either a preview thumbnail or a playable media source for a media
 * player view. Setting Source stores the file and passes its full name to LoadThumbnail, which
 * picks a path by media type. Video and audio go to LoadPlayer. Other types try an extracted
 * image, then a file icon, and fall back to LoadPlayer if neither yields a bitmap. LoadPlayer
 * either sets InnerSource to the file's absolute URI in play mode, or to a not-supported
 * placeholder in idle mode. Each setter raises its change notification from cached event args.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using System.IO.Tools;
using System.Media;

using Cinch;
using NorvaVia;
using NorvaVia.UserControls;
using NorvaVia.IO;
using System.Windows.Threading;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    // BasicMediaPlayer's media-type logic lives in a type without WPF, so this view model loads without PresentationFramework.
    using BasicMediaPlayer = NorvaVia.UserControls.MediaTypeInfo;
    public class PreviewMediaPlayerViewModel : RootModelBase
    {
        /// <summary>
        /// These event args are built once per type from property expressions and reused on every
        /// notification, so no setter allocates them.
        /// </summary>
        private static PropertyChangedEventArgs isMediaSupportedChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.IsMediaSupported);
        private static PropertyChangedEventArgs widthChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.Width);
        private static PropertyChangedEventArgs heightChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.Height);
        private static PropertyChangedEventArgs thumbnailChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.Thumbnail);
        private static PropertyChangedEventArgs playerModeChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.PlayerMode);
        private static PropertyChangedEventArgs currentmediaTypeChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.CurrentMediaType);
        private static PropertyChangedEventArgs thumbnailVisibleChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.ThumbnailVisible);
        private static PropertyChangedEventArgs innerSourceChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.InnerSource);

        private static PropertyChangedEventArgs sourceChangeArgs = ObservableHelper.CreateArgs<PreviewMediaPlayerViewModel>(x => x.Source);

        /// <summary>
        /// Width and Height share this one size, which starts at 100 by 100 and holds whole numbers
        /// only.
        /// </summary>
        private System.Drawing.Size _size = new System.Drawing.Size(100, 100);
        private PlayerMode _playerMode = PlayerMode.pmNone;
        private IFileInfoExA _source = null;
        private Uri _innerSource = null;
        private System.Drawing.Bitmap _thumbnail = null;
        private bool isMediaSupported = false;

        public bool IsMediaSupported
        {
            get { return isMediaSupported; }
            set
            {
                isMediaSupported = value;
                NotifyPropertyChanged(isMediaSupportedChangeArgs);
            }
        }

        public double Width
        {
            get { return _size.Width; }
            set
            {
                // The cast truncates toward zero, so setting 120.7 stores 120 and the getter then
                // returns 120.0.
                _size.Width = (int)value;
                NotifyPropertyChanged(widthChangeArgs);
            }
        }
        public double Height
        {
            get { return _size.Height; }
            set
            {
                _size.Height = (int)value;
                NotifyPropertyChanged(heightChangeArgs);
            }
        }

        public System.Drawing.Bitmap Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                // The replaced bitmap is released; the image shown was converted from it already.
                if (_thumbnail != null && _thumbnail != value) _thumbnail.Dispose();
                _thumbnail = value;
                NotifyPropertyChanged(thumbnailChangeArgs);
            }
        }

        public PlayerMode PlayerMode
        {
            get { return _playerMode; }
            set
            {
                _playerMode = value;
                
                NotifyPropertyChanged(playerModeChangeArgs);
                // ThumbnailVisible is computed from the player mode and has no field or setter of
                // its own, so its notification is raised here.
                NotifyPropertyChanged(thumbnailVisibleChangeArgs);
            }
        }

        public BasicMediaPlayer.MediaType CurrentMediaType
        {
            get
            {
                // This is recomputed from the file name on each read; with no source it reports
                // OTHERFILE.
                return _source == null ? BasicMediaPlayer.MediaType.OTHERFILE : BasicMediaPlayer.GetMediaType(_source.FullName);
            }
        }

        public bool ThumbnailVisible
        {
            get
            {
                // The thumbnail shows while the player is idle, or whenever the current source is
                // an image, whatever the mode.
                return _playerMode == PlayerMode.pmNone || CurrentMediaType == BasicMediaPlayer.MediaType.IMAGE;
            }
        }

        public Uri InnerSource
        {
            get { return _innerSource; }
            set
            {
                _innerSource = value;
                NotifyPropertyChanged(innerSourceChangeArgs);
            }
        }

        public IFileInfoExA Source
        {
            get { return _source; }
            set
            {
                // The whole load runs before Source's own notification, so listeners of Source
                // already see the new thumbnail, mode and inner source.
                UpdateSource(value);

                NotifyPropertyChanged(sourceChangeArgs);
            }
        }

		public PreviewMediaPlayerViewModel()
		{
            setUpBackgroundWorker();
		}

        protected override void OnDispose()
        {
            base.OnDispose();            
        }
        
        public void LoadThumbnail(string path)
        {
            if (path != null)
                switch (BasicMediaPlayer.GetMediaType(path))
                {
                    // Video and audio always go to the player, and count as supported.
                    case BasicMediaPlayer.MediaType.VIDEO:
                    case BasicMediaPlayer.MediaType.AUDIO:
                        this.IsMediaSupported = true;
                        this.LoadPlayer(path);
                        break;
                    default:
                        // Every type except VIDEO and AUDIO reaches this branch, and only UNKNOWN
                        // counts as unsupported. The media type is looked up a second time here.
                        this.IsMediaSupported = BasicMediaPlayer.GetMediaType(path) != BasicMediaPlayer.MediaType.UNKNOWN;
                        // Asks for an image at 200 by 200.
                        Bitmap image = ImageExtractor.ExtractImage(path, new System.Drawing.Size(200, 200), true);
                        if (image == null)
                            image = NorvaVia.Converters.IconConverterBase.GetFileIcon(path, false, false, NorvaVia.Converters.IconSize.Jumbo);
                        if (image != null)
                        {
                            // Assigning through the property disposes any earlier bitmap.
                            Thumbnail = image;
                            this.PlayerMode = PlayerMode.pmPreview;                            
                        }
                        else
                            this.LoadPlayer(path);
                        break;
                }
            else
            {
                // A null path, meaning no selection, clears the player and the thumbnail and
                // returns to the idle mode.
                Thumbnail = null;
                this.PlayerMode = PlayerMode.pmNone;
                InnerSource = null;
            }
        }

        public void LoadPlayer(string path)
        {
            if (BasicMediaPlayer.Support(path))
            {
                // UriKind.Absolute makes a relative path throw UriFormatException, so only full
                // paths work here.
                this.InnerSource = new Uri(path, UriKind.Absolute);
                this.PlayerMode = PlayerMode.pmPlay;
            }
            else
            {
                // Unsupported files load a placeholder source, clear the thumbnail and leave the
                // player idle.
                Thumbnail = null;
                this.InnerSource = BasicMediaPlayer.NotSupported;
                this.PlayerMode = PlayerMode.pmNone;
            }
        }

        private void UpdateSource(IFileInfoExA source)
        {
            _source = source;
            // A null source becomes a null path, which resets the thumbnail, mode and inner
            // source.
            this.LoadThumbnail(_source!=null ? _source.FullName : null);
        }

        #region Worker
        private void setUpBackgroundWorker()
        {
        }
        #endregion
    }
}
