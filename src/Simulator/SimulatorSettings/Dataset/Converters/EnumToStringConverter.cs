/*
 * Converts enum values to their member names for WPF bindings and turns values coming back into
 * the binding's target enum type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Fenvaza.Simulator.SimulatorSettings.Converters
{
    [ValueConversion(typeof(Enum), typeof(string))]
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-enum input yields UnsetValue, so the binding falls back to its default
            // instead of showing a value.
            if (value == null)
                return DependencyProperty.UnsetValue;

            if (!(value is Enum))
                return DependencyProperty.UnsetValue;

            return Enum.GetName(value.GetType(), (Enum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Enum.ToObject expects an integral or enum value; null is rejected up front with
            // ArgumentNullException.
            return Enum.ToObject(targetType, value ?? throw new ArgumentNullException(nameof(value)));
        }
    }
}
