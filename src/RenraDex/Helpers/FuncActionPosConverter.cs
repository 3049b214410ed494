using System;
using System.Globalization;
using System.Windows.Data;

namespace RenraDex.Helpers
{
    /// <summary>The position of a macro step (the delay or hold step it times) shown as text.</summary>
    public class FuncActionPosConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
