/*
 * Gives each MC_MODE_CMD lighting mode a display label for an editing list bound through WPF.
 * Convert returns DependencyProperty.UnsetValue for null. Otherwise it asks
 * MainWindowViewModel.IsSelectedEnglish() and runs one of two switches, one English and one
 * Chinese, that list the same modes in the same order. Any mode not listed maps to an empty
 * string, and ConvertBack returns null, so the binding only displays.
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
    /// GD75 Pro灯效编辑列表转换器
    /// </summary>
    public class MC_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With UnsetValue, WPF falls back to the binding's FallbackValue or the target
            // property's default instead of an empty label.
            if (value == null) { return DependencyProperty.UnsetValue; }
            string name;
            if (MainWindowViewModel.IsSelectedEnglish())
            {
                // The value must unbox to MC_MODE_CMD, so a string or other non-enum object throws
                // InvalidCastException.
                switch ((MC_MODE_CMD)value)
                {
                    // The APM modes get labels separate from their plain GRADIENT and STREAM
                    // counterparts, so each pair needs its own case in both switches.
                    case MC_MODE_CMD.APM_GRADIENT:
                        name = "APM Rainbow"; break;
                    case MC_MODE_CMD.APM_STREAM:
                        name = "APM Stack"; break;
                    case MC_MODE_CMD.BREATH:
                        name = "Breath"; break;
                    case MC_MODE_CMD.STREAM:
                        name = "Stack"; break;
                    case MC_MODE_CMD.STAR:
                        name = "Environment"; break;
                    case MC_MODE_CMD.GRADIENT:
                        name = "Gradient"; break;
                    case MC_MODE_CMD.NORMALLY:
                        name = "Always on"; break;
                    case MC_MODE_CMD.BLINK:
                        name = "Flash"; break;
                    case MC_MODE_CMD.APM_REPTILE:
                        name = "APM Reptile"; break;
                    case MC_MODE_CMD.TIMER:
                        name = "Timer"; break;
                    case MC_MODE_CMD.BUMP:
                        name = "Interaction"; break;
                    case MC_MODE_CMD.LAZER:
                        name = "Accompany"; break;
                    case MC_MODE_CMD.HORSE:
                        name = "Race to Win"; break;
                    // A mode with no case, including any member newly added to MC_MODE_CMD, ends
                    // here and shows blank.
                    default:
                        name = ""; break;
                }
            }
            else
            {
                // The cases follow the English order above, so a mode added to one switch can go
                // in the same place in the other.
                switch ((MC_MODE_CMD)value)
                {
                    case MC_MODE_CMD.APM_GRADIENT:
                        name = "APM渐变"; break;
                    case MC_MODE_CMD.APM_STREAM:
                        name = "APM周期"; break;
                    case MC_MODE_CMD.BREATH:
                        name = "呼吸"; break;
                    case MC_MODE_CMD.STREAM:
                        name = "流水"; break;
                    case MC_MODE_CMD.STAR:
                        name = "环境"; break;
                    case MC_MODE_CMD.GRADIENT:
                        name = "渐变"; break;
                    case MC_MODE_CMD.NORMALLY:
                        name = "常亮"; break;
                    case MC_MODE_CMD.BLINK:
                        name = "闪光"; break;
                    case MC_MODE_CMD.APM_REPTILE:
                        name = "APM爬行"; break;
                    case MC_MODE_CMD.TIMER:
                        name = "倒计时"; break;
                    case MC_MODE_CMD.BUMP:
                        name = "互动"; break;
                    case MC_MODE_CMD.LAZER:
                        name = "陪伴"; break;
                    case MC_MODE_CMD.HORSE:
                        name = "跑马"; break;
                    default:
                        name = ""; break;
                }
            }
            // name is definitely assigned here because every branch of both switches sets it,
            // default included. Removing a default would stop this return from compiling.
            return name;

        }
        /// <summary>
        /// Always returns null; no label is turned back into a mode.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
