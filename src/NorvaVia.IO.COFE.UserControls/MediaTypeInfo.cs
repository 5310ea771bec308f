using System;
using System.IO;

namespace NorvaVia.UserControls
{
    /// <summary>
    /// BasicMediaPlayer's media-type logic: the kind of a file by its extension and what the player
    /// plays. It uses no WPF type, so the view models reach it without PresentationFramework.
    /// </summary>
    public static class MediaTypeInfo
    {
        public enum MediaType { UNKNOWN, OTHERFILE, IMAGE, VIDEO, AUDIO }

        /// <summary>
        /// Source given to the player for a file it cannot play; its template shows a message instead.
        /// </summary>
        public static readonly Uri NotSupported = new Uri("NotSupported", UriKind.Relative);

        private static readonly string[] imageExtensions = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".ico" };
        private static readonly string[] videoExtensions = { ".avi", ".wmv", ".asf", ".mpg", ".mpeg", ".mp4", ".m4v", ".mov" };
        private static readonly string[] audioExtensions = { ".mp3", ".wma", ".wav", ".mid", ".midi", ".m4a", ".aac" };

        public static MediaType GetMediaType(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (Array.IndexOf(imageExtensions, ext) != -1) return MediaType.IMAGE;
            if (Array.IndexOf(videoExtensions, ext) != -1) return MediaType.VIDEO;
            if (Array.IndexOf(audioExtensions, ext) != -1) return MediaType.AUDIO;
            return MediaType.UNKNOWN;
        }

        /// <summary>
        /// True for the files the player plays (video and audio).
        /// </summary>
        public static bool Support(string path)
        {
            MediaType type = GetMediaType(path);
            return type == MediaType.VIDEO || type == MediaType.AUDIO;
        }
    }
}
