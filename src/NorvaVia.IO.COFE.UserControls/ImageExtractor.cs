using System.Drawing;
using System.IO;

namespace NorvaVia.UserControls
{
    /// <summary>
    /// Thumbnails of image files on disk.
    /// </summary>
    public static class ImageExtractor
    {
        /// <summary>
        /// The image scaled into size (keeping its proportions if keepAspectRatio); null for a file
        /// that is no image or not on disk (an entry inside an archive).
        /// </summary>
        public static Bitmap ExtractImage(string path, Size size, bool keepAspectRatio)
        {
            if (MediaTypeInfo.GetMediaType(path) != MediaTypeInfo.MediaType.IMAGE || !File.Exists(path))
                return null;
            using (Image image = Image.FromFile(path))
            {
                Size thumbSize = size;
                if (keepAspectRatio)
                {
                    double scale = System.Math.Min((double)size.Width / image.Width, (double)size.Height / image.Height);
                    thumbSize = new Size(System.Math.Max(1, (int)(image.Width * scale)), System.Math.Max(1, (int)(image.Height * scale)));
                }
                return new Bitmap(image, thumbSize);
            }
        }
    }
}
