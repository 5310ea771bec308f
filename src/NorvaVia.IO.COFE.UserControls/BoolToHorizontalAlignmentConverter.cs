/*
 * Maps a bool to horizontal alignment for bindings: true stretches and false aligns left.
 * ConvertBack gives true only for Stretch, so Center or Right come back as false.
 */
using System;
using System.Windows.Data;
using System.Windows;
namespace NorvaVia.IO.COFE.UserControls
{
    [ValueConversion(typeof(bool), typeof(HorizontalAlignment))]
    public class BoolToHorizontalAlignmentConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool; null or another type makes the cast throw.
            if ((bool)value)
                return HorizontalAlignment.Stretch;
            else
                return HorizontalAlignment.Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (HorizontalAlignment)value == HorizontalAlignment.Stretch;
        }

        #endregion
    }
}
