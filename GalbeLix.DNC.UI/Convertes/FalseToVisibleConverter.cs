using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalbeLix.DNC.UI.Convertes
{
    /// <summary>
    /// False gives Visible and true Collapsed. With ConverterParameter NullOrEmpty the value is a
    /// text, and an empty one counts as true, so it is hidden.
    /// </summary>
    public class FalseToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isTrue = (parameter as string) == "NullOrEmpty" ? string.IsNullOrEmpty(value as string) : (bool) value;
            return isTrue ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
