/*
 * One-way WPF value converter that wraps a boxed DncListStatus in a DncStatusViewModel for
 * display. ConvertBack throws, so two-way bindings cannot use it.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalbeLix.DNC.UI.Controls
{
    public class DncStatusViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed DncListStatus; anything else, including null, makes this
            // unboxing cast throw.
            return new DncStatusViewModel((DncListStatus) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
