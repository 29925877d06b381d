/*
 * Negates a bool both ways, so in a two-way binding a shown true stores false. A null or non-bool
 * value throws on the cast.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace PelvoRo.Helper
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class NotBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var b = (bool)value;
            return !b;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var b = (bool)value;
            return !b;
        }
    }
}
