using System;

namespace NorvaVia.IO.COFE.UserControls
{
    public partial class ExAToStringConverter
    {
        /// <summary>
        /// The entry's parse name, which ConvertBack parses again; with FilterRedirect a redirected
        /// entry (a bookmark link) gives the path of the folder it stands for. Other values give null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IFileSystemInfoExA entry = value as IFileSystemInfoExA;
            if (entry == null)
                return null;
            return FilterRedirect && entry is WrapFileSystemInfoExA ? entry.FullName : entry.ParseName;
        }
    }
}
