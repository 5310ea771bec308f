/*
 * Turns a bound System.Drawing.Bitmap into a WPF BitmapSource through a GDI bitmap handle; any
 * other value converts to null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace NorvaVia.Converters
{
    /// <summary>
    /// System.Drawing.Bitmap (thumbnails, icons) to a WPF image source.
    /// </summary>
    public class BitmapToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Drawing.Bitmap bitmap = value as System.Drawing.Bitmap;
            if (bitmap == null) return null;
            // GetHbitmap makes a GDI handle that this method owns. The finally block releases it
            // with DeleteObject whether or not creating the source throws.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally { DeleteObject(hBitmap); }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
