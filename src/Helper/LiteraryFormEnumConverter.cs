/*
 * Casts a stored byte to LiteraryFormEnum and back. Values must be boxed as exactly Byte or the
 * enum, and any byte converts even if no member has that number.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace PelvoRo.Helper
{
    [ValueConversion(typeof(Byte), typeof(LiteraryFormEnum))]
    class LiteraryFormEnumConverter : IValueConverter 
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Byte bt = (Byte)value;
            return (LiteraryFormEnum)bt;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LiteraryFormEnum webtv = (LiteraryFormEnum)value;
            return (Byte)webtv;
        }
    }
}
