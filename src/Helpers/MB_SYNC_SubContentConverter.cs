/*
 * Maps a light-sync mode value to its display label for a WPF list binding. Each Convert call
 * reads MainWindowViewModel.IsSelectedEnglish() and then runs either an English or a Chinese
 * switch over MB_MODE_CMD. A null source yields DependencyProperty.UnsetValue, an unlisted mode
 * yields an empty string, and ConvertBack returns null.
 */
using RenraDex;
using RenraDex.LightSync;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Helpers
{
    /// <summary>
    /// 竞灵灯效列表转换器
    /// </summary>
    public class MB_SYNC_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return DependencyProperty.UnsetValue; }
            string name;
            // The language is read on every call and not cached. After the selection changes,
            // labels already on screen keep their text until their binding converts again.
            if (MainWindowViewModel.IsSelectedEnglish())
            {
                // The usings above decide which MB_MODE_CMD this is, and value has to unbox to
                // that enum. A string or other unrelated object makes the cast throw
                // InvalidCastException.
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
                    case MB_MODE_CMD.ROLL:
                        name = "SwitchRoll"; break;
                    case MB_MODE_CMD.RIPPLE:
                        name = "Accumulation"; break;
                    case MB_MODE_CMD.WIND:
                        name = "Flurries"; break;
                    // These stacked case labels give PAD64_COMBOSTREAM and PAD87_COMBOSTREAM the
                    // same text, so the two modes cannot be told apart in the list.
                    case MB_MODE_CMD.PAD64_COMBOSTREAM:
                    case MB_MODE_CMD.PAD87_COMBOSTREAM:
                        name = "Personalization"; break;
                    default:
                        name = ""; break;
                }
            }
            else
            {
                // This case set must match the English switch above. A mode missing here shows
                // blank only when Chinese is selected.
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
                    case MB_MODE_CMD.ROLL:
                        name = "轮滚"; break;
                    case MB_MODE_CMD.RIPPLE:
                        name = "堆积"; break;
                    case MB_MODE_CMD.WIND:
                        name = "飘雪"; break;
                    case MB_MODE_CMD.PAD64_COMBOSTREAM:
                    case MB_MODE_CMD.PAD87_COMBOSTREAM:
                        name = "流水2.0"; break;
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
