/*
 * WPF value converters that turn model and setting values into display values: a brush from a
 * date-like string, radio-button selection from an index, tag attribute text and icon paths from a
 * nullable byte, titles and visibility from booleans, and a percentage from a float. Four of them
 * throw in ConvertBack and so suit one-way bindings only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace PelvoRo.Helper
{
    [ValueConversion(typeof(string), typeof(System.Windows.Media.SolidColorBrush))]
    class SeasonColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is string)) return null;

            string sValue = (string)value;
            // Characters 5 and 6 are read as a number, so the string must be at least seven
            // characters long with digits there; a string whose characters 5–6 are "05" gives 5
            // and SkyBlue.
            int m = int.Parse(sValue.Substring(5, 2));
            switch (m)
            {
                case 2:
                case 3:
                case 4:
                    return Brushes.SpringGreen;
                case 5:
                case 6:
                case 7:
                    return Brushes.SkyBlue;
                case 8:
                case 9:
                case 10:
                    return Brushes.OrangeRed;
                case 11:
                case 12:
                case 1:
                // 1, 11, 12 and any other number fall through to LightGray.
                default:
                    return Brushes.LightGray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();   
        }
    }

    [ValueConversion(typeof(int), typeof(bool))]
    class SelectionConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int selectionResult = (int)value;
            // parameter must be a boxed int; a plain string ConverterParameter from XAML would
            // fail this cast.
            int selectionIndex = (int)parameter;
            return selectionResult == selectionIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = (bool)value;
            int index = (int)parameter;
            // Unchecking writes nothing back, so the index just set by the newly checked control
            // stays.
            return isChecked ? index : Binding.DoNothing;
        }
    }

    [ValueConversion(typeof(System.Nullable<byte>), typeof(string))]
    public class TagAttributeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Nullable<byte> b = (Nullable<byte>)value;
            if (b.HasValue)
            {
                // Casting to TagAttributeEnum and calling ToString gives the member name, or the
                // number's digits when no member has that value; null gives the fixed fallback
                // text.
                return ((TagAttributeEnum)b.Value).ToString();
            }
            return "未知";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(Nullable<byte>), typeof(string))]
    class TagIconConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Nullable<byte> n = (Nullable<byte>)value;
            // m is 0 for null, but the switch is entered only when a value is present, so null
            // reaches the fallback icon instead of the case-0 icon; values above 5 do too.
            byte m = n.GetValueOrDefault();
            if (n.HasValue)
            {
                switch (m)
                {
                    case 0:
                        return "../Icons/标签属性/标签属性-标签组.png";
                    case 1:
                        return "../Icons/标签属性/标签属性-组织.png";
                    case 2:
                        return "../Icons/标签属性/标签属性-人物.png";
                    case 3:
                        return "../Icons/标签属性/标签属性-物品.png";
                    case 4:
                        return "../Icons/标签属性/标签属性-地点.png";
                    case 5:
                        return "../Icons/标签属性/标签属性-活动.png";
                }
            }
            return "../Icons/标签属性/标签属性-未知.png";
        }
        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    [ValueConversion(typeof(bool), typeof(string))]
    class TagsViewTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // false and true select the two fixed titles; a non-bool value fails the cast.
            bool b = (bool)value;
            if (b == false)
            {
                return "选择标签";
            }
            else
            {
                return "管理标签";
            }
        }
        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    class VisibilityConverter : IValueConverter
    {
        #region Poperty
        public bool AntiDirection
        {
            get;
            set;
        }

        public bool Hidden_Collapsed
        {
            get;
            set;
        }
        #endregion
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = (bool)value;
            if (AntiDirection)
            {
                b = !b;
            }
            // With AntiDirection false, true gives Visible and false gives Hidden, or Collapsed
            // when Hidden_Collapsed is set; AntiDirection flips the input first.
            return b ? Visibility.Visible : (Hidden_Collapsed ? Visibility.Collapsed : Visibility.Hidden);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility v = (Visibility)value;
            // Hidden and Collapsed both read back as not visible, so the round trip returns the
            // original bool whichever hiding mode is set.
            if (!AntiDirection)
                return v == Visibility.Visible;
            else
                return !(v == Visibility.Visible);
        }
    }

    [ValueConversion(typeof(double), typeof(double))]
    class VolumnConverter : IValueConverter
    {
        public bool IsInteger
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The source must be a boxed float; a double would fail this cast. 0.5f becomes 50,
            // and with IsInteger the cast truncates toward zero, so 25.5 becomes 25.
            float f = (float)value;
            float n = f * 100;
            if (IsInteger)
            {
                return (int)n;
            }
            return n;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The reverse expects a double from the view, divides by 100 and returns a float, so
            // 50.0 goes back as 0.5f.
            double d = (double)value;
            double n = d / 100;
            return (float)n;
        }
    }
}
