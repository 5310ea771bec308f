using System.Drawing;
using System.IO;

namespace NorvaVia.Converters
{
    public enum IconSize { Small = 16, Large = 32, ExtraLarge = 48, Jumbo = 256 }

    /// <summary>
    /// File icons as bitmaps (no WPF type, so view models use it anywhere).
    /// </summary>
    public abstract class IconConverterBase
    {
        /// <summary>
        /// The icon associated with a file on disk, drawn at the given size; null for a directory,
        /// a virtual entry (inside an archive) or a missing file.
        /// </summary>
        public static Bitmap GetFileIcon(string fileName, bool isDirectory, bool isVirtual, IconSize size)
        {
            if (isDirectory || isVirtual || !File.Exists(fileName))
                return null;
            using (Icon icon = Icon.ExtractAssociatedIcon(fileName))
            {
                if (icon == null) return null;
                using (Bitmap bitmap = icon.ToBitmap())
                    return new Bitmap(bitmap, (int)size, (int)size);
            }
        }
    }
}
