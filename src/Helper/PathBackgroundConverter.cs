/*
 * Gives a light grey background when a bound file or folder path does not exist. It gives the
 * window brush when the path exists or is empty.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Windows;
using System.IO;

namespace PelvoRo.Helper
{
    [ValueConversion(typeof(string), typeof(SolidColorBrush))]
    class PathBackgroundConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strString = (string)value;
            if (string.IsNullOrEmpty(strString))
                return SystemColors.WindowBrush;

            bool isFolder;
            // A parameter of "True" in any case means a folder check; null or any other text
            // leaves isFolder false, giving a file check.
            bool.TryParse((string)parameter, out isFolder);
            if (isFolder)
            {
                if (!Directory.Exists(strString))
                    return new SolidColorBrush(Colors.LightGray);

                else return SystemColors.WindowBrush; 
            }
            else
            {
                if (!File.Exists(strString))
                    return new SolidColorBrush(Colors.LightGray);

                else return SystemColors.WindowBrush; 
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
