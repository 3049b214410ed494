/*
 * Converts ME_MODE_CMD values to the English or Chinese names shown in a lighting edit list bound
 * by WPF. Unlike the other converters, it switches on the mode first and asks
 * MainWindowViewModel.IsSelectedEnglish() inside each case. An unlisted mode therefore returns an
 * empty string without checking the language. Null input yields DependencyProperty.UnsetValue, and
 * ConvertBack returns null.
 */
using RenraDex;
using RenraDex.Keyboard.M75F;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Helpers
{
    /// <summary>
    /// M75F灯效编辑列表转换器
    /// </summary>
    public class ME_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue lets the binding fall back to its FallbackValue instead of taking an
            // empty label.
            if (value == null) { return DependencyProperty.UnsetValue; }
            string name;
            // The value must unbox to ME_MODE_CMD, so a string or other unrelated object throws
            // InvalidCastException.
            switch ((ME_MODE_CMD)value)
            {
                case ME_MODE_CMD.AREA:
                    // Each case repeats this language test, so a new mode needs both of its
                    // strings inside its own case.
                    if (MainWindowViewModel.IsSelectedEnglish())
                        name = "Around";
                    else
                        name = " 环绕";
                    break;
                case ME_MODE_CMD.SINGLE:
                    if (MainWindowViewModel.IsSelectedEnglish())
                        name = "Single";
                    else
                        name = " 单点";
                    break;
                case ME_MODE_CMD.RIPPLE:
                    if (MainWindowViewModel.IsSelectedEnglish())
                        name = "Accumulation";
                    else
                        name = "堆积";
                    break;
                case ME_MODE_CMD.LAZER:
                    if (MainWindowViewModel.IsSelectedEnglish())
                        name = "Accompany";
                    else
                        name = " 陪伴";
                    break;
                default:
                    // Modes without a case return an empty string in both languages.
                    name = ""; break;
            }

            return name;

        }
        /// <summary>
        /// Returns null for any input; names are never mapped back to modes.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
