using System;
using System.Globalization;
using System.Windows.Data;

namespace RenraDex.Helpers
{
    /// <summary>A flag stored as a number or a bool, shown as a bool (non-zero is true).</summary>
    public class AutoBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToBoolean(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool on && on;
        }
    }
}
