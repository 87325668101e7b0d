using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DranoTra.ValueConverters
{
    /// <summary>
    /// Visible is checked, and unchecking hides: the series check boxes of ChannelSelectLV.
    /// </summary>
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
