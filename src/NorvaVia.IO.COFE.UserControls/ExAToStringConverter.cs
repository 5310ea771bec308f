/*
 * Turns typed text back into a file-system entry for bindings. Input that is not a string returns
 * null. A parse that throws FileNotFoundException shows the exception message in a message box and
 * also returns null.
 */
using System;
using System.Windows.Data;
using System.IO;
using System.IO.Tools;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls;
namespace NorvaVia.IO.COFE.UserControls
{   
    [ValueConversion(typeof(IFileSystemInfoExA), typeof(string))]
    public partial class ExAToStringConverter : IValueConverter
    {
        public bool FilterRedirect { get; set; }

        public ExAToStringConverter()
        {
            FilterRedirect = false;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                
                try
                {
                    return FileSystemInfoExA.FromStringParse((string)value);
                }
                catch (FileNotFoundException fnf)
                {
                    // Only FileNotFoundException is caught; any other parse exception propagates
                    // to the binding.
                    System.Windows.MessageBox.Show(fnf.Message);
                }
            }
            return null;
        }
    }
}
