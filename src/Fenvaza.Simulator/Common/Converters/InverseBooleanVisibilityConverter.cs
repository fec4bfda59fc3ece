/*
 * Maps a bound boolean to visibility in reverse: false gives Visible and true gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fenvaza.Simulator.Common.Converters
{
    public class InverseBooleanVisibilityConverter : IValueConverter
    {
       public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or another type makes the unboxing cast throw.
            var boolValue = (bool)value;
            return !boolValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
