/*
 * Labels ME_MODE_CMD lighting modes in English or Chinese for a WPF list, taking the language from
 * MainWindowViewModel.IsSelectedEnglish() on each call. Only BREATH and STREAM get text. Every
 * other mode gives an empty string, null gives DependencyProperty.UnsetValue, and ConvertBack
 * returns null.
 */
using RenraDex;
using RenraDex.Keyboard.FENVAVO_PRO;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Helpers
{
    /// <summary>
    /// GD Pro灯效编辑列表转换器
    /// </summary>
    public class ME_FENVAVO_PRO_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return DependencyProperty.UnsetValue; }
            string name;
            if (MainWindowViewModel.IsSelectedEnglish())
            {
                // The value must unbox to the ME_MODE_CMD resolved by the usings above; otherwise
                // the cast throws InvalidCastException.
                switch ((ME_MODE_CMD)value)
                {
                    case ME_MODE_CMD.BREATH:
                        name = "Breath"; break;
                    case ME_MODE_CMD.STREAM:
                        name = "Stack"; break;
                    // Any mode other than BREATH and STREAM lands here, so a list holding other
                    // modes shows blank rows.
                    default:
                        name = ""; break;
                }
            }
            else
            {
                switch ((ME_MODE_CMD)value)
                {
                    case ME_MODE_CMD.BREATH:
                        name = "呼吸"; break;
                    case ME_MODE_CMD.STREAM:
                        name = "流水"; break;
                    default:
                        name = ""; break;
                }
            }
            return name;

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
