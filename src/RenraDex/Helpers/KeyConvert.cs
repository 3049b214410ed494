using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace RenraDex.Helpers
{
    /// <summary>A Windows virtual-key code shown as the key's name.</summary>
    public class KeyConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : KeyInterop.KeyFromVirtualKey(System.Convert.ToInt32(value, culture)).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
