/*
 * Formats a DateTime as year, month and day followed by the weekday as a Chinese numeral
 * character, with 日 for Sunday; value must be a boxed DateTime.
 */
using System;

using System.Windows;
using System.Windows.Data;

using System.Globalization;

namespace PelvoRo.Helper
{
    /// <summary>
    /// DateTime转为星期
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    class DayOfWeekConverter:IValueConverter
    {
         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dateIn = (DateTime)value;

            string strDayOfWeek = string.Empty;
            // All seven DayOfWeek values have a case, so strDayOfWeek is never left empty.
            switch (dateIn.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    strDayOfWeek = "一";
                    break;
                case DayOfWeek.Tuesday:
                    strDayOfWeek = "二";
                    break;
                case DayOfWeek.Wednesday:
                    strDayOfWeek = "三";
                    break;
                case DayOfWeek.Thursday:
                    strDayOfWeek = "四";
                    break;
                case DayOfWeek.Friday:
                    strDayOfWeek = "五";
                    break;
                case DayOfWeek.Saturday:
                    strDayOfWeek = "六";
                    break;
                case DayOfWeek.Sunday:
                    strDayOfWeek = "日";
                    break;
            }

            // The pattern is fixed in the format string and the culture argument is not used;
            // month and day are zero-padded to two digits.
            return string.Format("{0:yyyy年MM月dd日} 星期{1}", dateIn, strDayOfWeek);
        }

         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
