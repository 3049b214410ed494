/*
 * Maps a lighting-mode value of M75F.MW_MODE_CMD to its display name, choosing the English or
 * Chinese strings in Language.LANG by what MainWindowViewModel.IsSelectedEnglish() reports at
 * conversion time. Both branches cover the same eight modes, so the language chosen changes only
 * the text, not which values get a name.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using RenraDex.Keyboard;
using RenraDex;

namespace Helpers
{
    public class MW_SubContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DependencyProperty.UnsetValue tells WPF the converter produced no value, so the
            // binding falls back to its FallbackValue or the property default.
            if (value == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Stays empty for any mode neither switch names, so such a value shows as blank text.
            string sResutl = "";

            // The language is read on each call, so the text follows the setting that is in force
            // when the binding last re-evaluates.
            if (MainWindowViewModel.IsSelectedEnglish() == true)
            {
                // The unboxing cast needs a boxed MW_MODE_CMD or its underlying integer type; any
                // other type throws InvalidCastException here.
                switch ((M75F.MW_MODE_CMD)value)

                {
                    case M75F.MW_MODE_CMD.APM_REPTILE: sResutl = Language.LANG.EN__galaxy2; break;
                    case M75F.MW_MODE_CMD.BREATH: sResutl = Language.LANG.EN__breath; break;
                    case M75F.MW_MODE_CMD.STAR: sResutl = Language.LANG.EN__galaxy; break;
                    case M75F.MW_MODE_CMD.STREAM: sResutl = Language.LANG.EN__liuguang; break;
                    case M75F.MW_MODE_CMD.NORMALLY: sResutl = Language.LANG.EN__wenrou; break;
                    case M75F.MW_MODE_CMD.GRADIENT: sResutl = Language.LANG.EN__juban; break;
                    case M75F.MW_MODE_CMD.TWINS: sResutl = Language.LANG.EN__shuangse; break;
                    case M75F.MW_MODE_CMD.BLINK: sResutl = Language.LANG.EN__shanshuo; break;
                }
            }
            else
            {
                // The cases are listed in a different order than above, which has no effect
                // because each case is matched by value.
                switch ((M75F.MW_MODE_CMD)value)
                {
                    case M75F.MW_MODE_CMD.BREATH: sResutl = Language.LANG.CH__breath; break;
                    case M75F.MW_MODE_CMD.STAR: sResutl = Language.LANG.CH__galaxy; break;
                    case M75F.MW_MODE_CMD.STREAM: sResutl = Language.LANG.CH__liuguang; break;
                    case M75F.MW_MODE_CMD.NORMALLY: sResutl = Language.LANG.CH__wenrou; break;
                    case M75F.MW_MODE_CMD.GRADIENT: sResutl = Language.LANG.CH__juban; break;
                    case M75F.MW_MODE_CMD.BLINK: sResutl = Language.LANG.CH__shanshuo; break;
                    case M75F.MW_MODE_CMD.APM_REPTILE: sResutl = Language.LANG.CH__galaxy2; break;
                    case M75F.MW_MODE_CMD.TWINS: sResutl = Language.LANG.CH__shuangse; break;
                }
            }

            return sResutl;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
