/*
 * Turns two sizes, read as width and height, into the three corner points of an equilateral
 * triangle centred in that area, returned as a PointCollection for a polygon binding.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ColorControl
{
    public class EqTriangleConver : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 1)
            {
                return null;
            }

            double x = (double)values[0] / 2.0;
            double y = (double)values[1] / 2.0;

            // For 200 by 100, the centre is (100, 50) and edge is 40, giving corners (140, 50),
            // (80, 84.64) and (80, 15.36).
            double edge = Math.Min(x, y) * 0.8;// 所构成的圆的半径，如果要在椭圆内切割，需要使用椭圆方程，过程会复杂很多

            int n = 3;//正几边形
            // Angle between corners in radians; with n of 3 this is 120 degrees.
            double r = 360 / n * Math.PI / 180;//弧度制
            double currentAngle = 0;
            PointCollection pc = new PointCollection();
            while (--n >= 0)
            {
                double _x = x + edge * Math.Cos(currentAngle);
                double _y = y + edge * Math.Sin(currentAngle);
                pc.Add(new Point(_x, _y));
                currentAngle += r;
            }
            return pc;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
