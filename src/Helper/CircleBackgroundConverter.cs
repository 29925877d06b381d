/*
 * Picks a fill brush from several numeric bindings by finding the first one equal to 100. Number
 * sets how many entries of values are read, so values must hold at least that many. Any entry that
 * does not parse as a double makes the result null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace PelvoRo.Helper
{
    class CircleBackgroundConverter:IMultiValueConverter
    {
        public int Number { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double[] dblVal = new double[Number];
            for (int i = 0; i != Number; i++)
            {
                if (!double.TryParse(values[i].ToString(), out dblVal[i]))
                    return null;
            }

            //默认为白色
            Color colr = Colors.White;
            for (int i = 0; i != Number; i++)
            {
                // Only an exact 100 counts, and the loop stops at the first, so its index picks
                // the colour. For example, Number 3 with values 40, 100, 100 gives yellow. Index 6
                // and up gives black, and no match leaves white.
                if (dblVal[i] == 100)
                {
                    switch (i)
                    {
                        case 0:
                            colr = Colors.Red;
                            break;
                        case 1:
                            colr = Colors.Yellow;
                            break;
                        case 2:
                            colr = Colors.Green;
                            break;
                        case 3:
                            colr = Colors.Cyan;
                            break;
                        case 4:
                            colr = Colors.Blue;
                            break;
                        case 5:
                            colr = Colors.Magenta;
                            break;
                        default:
                            colr = Colors.Black;
                            break;
                    }
                    break;
                }
            }

            return new SolidColorBrush(colr);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
