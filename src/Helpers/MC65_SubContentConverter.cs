using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RenraDex;
using Keyboard = RenraDex.Keyboard;

namespace Helpers
{
    /// <summary>
    /// Shows a lighting mode of this keyboard model as a label, with the text picked by
    /// IsSelectedEnglish; the parameter and culture arguments are not used.
    /// </summary>
    public class MC65_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                switch ((Keyboard.Mon65.MC_MODE_CMD)value)
                {
                    case Keyboard.Mon65.MC_MODE_CMD.APM_GRADIENT:
                        return MainWindowViewModel.IsSelectedEnglish() ? "喷射渐变" : "噴射漸變";

                    case Keyboard.Mon65.MC_MODE_CMD.APM_STREAM:
                        return MainWindowViewModel.IsSelectedEnglish() ? "喷射流光" : "噴射流光";

                    case Keyboard.Mon65.MC_MODE_CMD.BREATH:
                        return MainWindowViewModel.IsSelectedEnglish() ? "Breath" : "呼吸";

                    case Keyboard.Mon65.MC_MODE_CMD.STREAM:
                        return MainWindowViewModel.IsSelectedEnglish() ? "光波" : "光波";

                    case Keyboard.Mon65.MC_MODE_CMD.STAR:
                        return MainWindowViewModel.IsSelectedEnglish() ? "Star" : "星光";

                    case Keyboard.Mon65.MC_MODE_CMD.GRADIENT:
                        return MainWindowViewModel.IsSelectedEnglish() ? "Gradient" : "渐变";

                    case Keyboard.Mon65.MC_MODE_CMD.NORMALLY:
                        return MainWindowViewModel.IsSelectedEnglish() ? "Normally" : "常亮";

                    case Keyboard.Mon65.MC_MODE_CMD.BLINK:
                        return MainWindowViewModel.IsSelectedEnglish() ? "引擎" : "引擎";

                    case Keyboard.Mon65.MC_MODE_CMD.APM_REPTILE:
                        return MainWindowViewModel.IsSelectedEnglish() ? "爬行渐变" : "爬行漸變";

                    case Keyboard.Mon65.MC_MODE_CMD.EQ:
                        return MainWindowViewModel.IsSelectedEnglish() ? "锁图片标" : "锁图片标";

                    // A mode with no case here shows as an empty label.
                    default:
                        return ("");
                }
            }
            else
            {
                // A null value returns UnsetValue, so the binding uses its FallbackValue or the
                // target's default instead of showing text.
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
