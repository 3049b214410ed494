/*
 * WPF value converter that turns a lighting mode value into its display label. Convert checks
 * MainWindowViewModel.IsSelectedEnglish on every call and switches on the mode to pick an English
 * or a Chinese label, so the label follows the current language only when the binding
 * re-evaluates. Unknown modes map to an empty string and a null input maps to
 * DependencyProperty.UnsetValue. ConvertBack performs no reverse mapping.
 */
using RenraDex;
using RenraDex.Keyboard.M75F;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Helpers
{
    /// <summary>
    /// 灯光模式的转换器
    /// </summary>
    public class MB_SubContentConverter : IValueConverter
    {
        /// <summary>
        /// The language comes from the view model rather than from the culture argument, and
        /// targetType, parameter and culture are all ignored.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue tells the binding engine that no value was produced, so the target falls
            // back to its fallback or default value instead of showing a label.
            if (value == null) return DependencyProperty.UnsetValue;

           
            String result;

            // The English branch returns from inside, so execution reaches the second switch only
            // when English is not selected.
            if (MainWindowViewModel.IsSelectedEnglish())
            {
                // This unboxes directly to the enum type, so the boxed value must be an
                // MB_MODE_CMD or its underlying type, otherwise an InvalidCastException is thrown.
                switch((MB_MODE_CMD)value)
                {
                    case MB_MODE_CMD.EQ:
                        result = "Music Sync";
                        break;


                    case MB_MODE_CMD.BREATH:
                        result = "Breathing";
                        break;
                    case MB_MODE_CMD.STAR:
                        result = "Starlight";
                        break;
                    case MB_MODE_CMD.STREAM:
                        result = "Solo Rainbow";
                        break;

                    case MB_MODE_CMD.NORMALLY:
                        result = "steady";
                        break;

                    case MB_MODE_CMD.GRADIENT:
                        result = "Colour Dazzle";
                        break;

                    case MB_MODE_CMD.ROLL:
                        result = "Colorful Scroll";
                        break;

                    case MB_MODE_CMD.RIPPLE:
                        result = "Colour Ripple";
                        break;

                    case MB_MODE_CMD.WIND:
                        result = "First Light";
                        break;

                    case MB_MODE_CMD.WAVE:
                        result = "Color Waves";
                        break;

                    case MB_MODE_CMD.LADDER:
                        result = "Dynamic Ladder";
                        break;

                    case MB_MODE_CMD.RAIN:
                        result = "Rainy Night";
                        break;

                    case MB_MODE_CMD.ASSOCIATE:
                        result = "Link";
                        break;

                    case MB_MODE_CMD.BUMP:
                        result = "Impact";
                        break;

                    case MB_MODE_CMD.CROSS:
                        result = "Cross fire";
                        break;

                    case MB_MODE_CMD.ROTATION:
                        result = "Cyclone";
                        break;

                    case MB_MODE_CMD.BLINK:
                        result = "dazzle";
                        break;

                    case MB_MODE_CMD.DONUT:
                        result = "Donuts";
                        break;

                    case MB_MODE_CMD.LOVE:
                        result = "Love";
                        break;

                    case MB_MODE_CMD.MOBA:
                        result = "Moba";
                        break;

                    case MB_MODE_CMD.FPS:
                        result = "Fps";
                        break;

                    case MB_MODE_CMD.HELIX:
                        result = "Helix";
                        break;
                    // Each mode needs a case in both switches, and a mode added to only one of
                    // them shows as empty text in the other language.
                    case MB_MODE_CMD.WV:
                        result = "Water Vortex";
                        break;


                    // Modes without a label, including values outside the enum, show as an empty
                    // string rather than the enum name.
                    default:
                        result = "";
                        break;
                }
                return result;
            }

            // This unboxes as Int32 first and then casts, so the boxed value must be an Int32 or
            // an enum the runtime lets unbox as Int32, and any other type throws
            // InvalidCastException.
            switch ((MB_MODE_CMD)(Int32)value)
            {
                case MB_MODE_CMD.EQ:
                    result = "Music Sync";
                    break;
                case MB_MODE_CMD.BREATH:
                    result = "呼吸灯";
                    break;

                case MB_MODE_CMD.STAR:
                    result = "星光";
                    break;

                case MB_MODE_CMD.STREAM:
                    result = "单彩虹";
                    break;

                case MB_MODE_CMD.NORMALLY:
                    result = "常亮";
                    break;

                case MB_MODE_CMD.GRADIENT:
                    result = "彩色炫光";
                    break;

                case MB_MODE_CMD.ROLL:
                    result = "彩色滚动";
                    break;

                case MB_MODE_CMD.RIPPLE:
                    result = "彩色水波";
                    break;

                case MB_MODE_CMD.WIND:
                    result = "顺光";
                    break;

                case MB_MODE_CMD.WAVE:
                    result = "色彩波动";
                    break;

                case MB_MODE_CMD.LADDER:
                    result = "动态阶梯灯";
                    break;

                case MB_MODE_CMD.RAIN:
                    result = "雨夜";
                    break;

                case MB_MODE_CMD.ASSOCIATE:
                    result = "联结";
                    break;

                case MB_MODE_CMD.BUMP:
                    result = "撞击";
                    break;

                case MB_MODE_CMD.CROSS:
                    result = "交叉火";
                    break;

                case MB_MODE_CMD.ROTATION:
                    result = "旋风";
                    break;

                case MB_MODE_CMD.BLINK:
                    result = "碎光";
                    break;

                case MB_MODE_CMD.DONUT:
                    result = "甜甜圈";
                    break;

                case MB_MODE_CMD.LOVE:
                    result = "心动";
                    break;

                case MB_MODE_CMD.MOBA:
                    result = "Moba";
                    break;

                case MB_MODE_CMD.FPS:
                    result = "Fps";
                    break;

                case MB_MODE_CMD.HELIX:
                    result = "螺旋";
                    break;
                case MB_MODE_CMD.WV:
                    result = "涡流";
                    break;
                // This is the same empty-string fallback as the English branch for unlabeled
                // modes.
                default:
                    result = "";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns null for every input, so a two-way binding cannot turn a label back into a mode.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
