/*
 * Turns a lighting mode value into the label shown for it in an editing list, for use as a WPF
 * binding converter. On each Convert call, MainWindowViewModel.IsSelectedEnglish() chooses between
 * an English switch and a Chinese switch over MB_MODE_CMD. A null source gives
 * DependencyProperty.UnsetValue, and a mode with no case gives an empty string.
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
    public class MB_FENVAVO_PRO_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue makes WPF use the binding's FallbackValue, or the target property's
            // default, instead of showing an empty label.
            if (value == null) { return DependencyProperty.UnsetValue; }
            string name;
            if (MainWindowViewModel.IsSelectedEnglish())
            {
                // The value must unbox to MB_MODE_CMD, so a string or other unrelated object
                // throws InvalidCastException here.
                switch ((MB_MODE_CMD)value)
                {
                    case MB_MODE_CMD.EQ:
                        name = "EQ"; break;
                    case MB_MODE_CMD.BREATH:
                        name = "Breath"; break;
                    case MB_MODE_CMD.STAR:
                        name = "Environment"; break;
                    case MB_MODE_CMD.STREAM:
                        name = "Stack"; break;
                    case MB_MODE_CMD.NORMALLY:
                        name = "Always on"; break;
                    case MB_MODE_CMD.GRADIENT:
                        name = "Gradient"; break;
                    case MB_MODE_CMD.INDICATOR:
                        name = "Customize"; break;
                    // A mode with no case gets an empty label, so a new enum member shows blank
                    // until it is added here and to the Chinese switch below.
                    default:
                        name = ""; break;
                }
            }
            else
            {
                switch ((MB_MODE_CMD)value)
                {
                    case MB_MODE_CMD.EQ:
                        name = "EQ"; break;
                    case MB_MODE_CMD.BREATH:
                        name = "呼吸"; break;
                    case MB_MODE_CMD.STAR:
                        name = "环境"; break;
                    case MB_MODE_CMD.STREAM:
                        name = "流水"; break;
                    case MB_MODE_CMD.NORMALLY:
                        name = "常亮"; break;
                    case MB_MODE_CMD.GRADIENT:
                        name = "渐变"; break;
                    case MB_MODE_CMD.INDICATOR:
                        name = "指示"; break;
                    default:
                        name = ""; break;
                }
            }
            return name;

        }
        /// <summary>
        /// No label is mapped back to a mode; any input gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
