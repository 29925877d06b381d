/*
 * Maps a percentage to a point on the circle of radius r, starting at (x0, y0) and running
 * clockwise on screen, to end an arc drawn as a ring; value must be a boxed double.
 */
using System;

using System.Windows;
using System.Windows.Data;

using System.Globalization;

using System.Windows.Controls;

namespace PelvoRo.Helper
{
    /// <summary>
    /// 绘制一个圆周上一个点的坐标,以做成百分比圆环。
    /// x0,y0为圆周起点坐标,r为圆半径,angle为要求的弧度值
    /// </summary>
    [ValueConversion(typeof(Double), typeof(Point))]
    class CirclePercentConverter:IValueConverter
    {
        //这两个值就是创建Path时，PathGeometry的StartPoint值
        private double x0 = 80;
        private double y0;
        private double r =80;

        /// <summary>
        /// double转Point
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double percent = (double)value;

            // 100 percent is a full turn. For example, 25 gives π/2, so x = 80 and y = 80, and the
            // point is (160, 80) from the start (80, 0).
            double angle = (Math.PI * 2) * percent / 100;
            double x = r * Math.Sin(angle);
            double y = r - r * Math.Cos(angle);

            double x1 = x0 + x;
            double y1 = y0 + y;

            return new Point(x1,y1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
