using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RenraDex.Helpers
{
    /// <summary>
    /// The mode tiles and drive-type buttons bind their IsActived / IsChecked one-way to the
    /// keyboard's current mode (an int, byte or mode enum); each tile's converter is true when that
    /// mode is its own. The numbers are those of the models' MB_MODE_CMD (EQ = 1 ... HELIX = 23)
    /// and MC_MODE_CMD (APM_GRADIENT = 1 ... HORSE = 13); the MC65 ones follow the circle modes
    /// numbered with EQ at 1; KeyMemN is the drive type N.
    /// </summary>
    public class ModeIsConverter : IValueConverter
    {
        private readonly int mode;

        protected ModeIsConverter(int mode)
        {
            this.mode = mode;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToInt32(value) == mode;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class MB_EqSpecModeConverter : ModeIsConverter { public MB_EqSpecModeConverter() : base(1) { } }
    public class MB_NormallyModeConverter : ModeIsConverter { public MB_NormallyModeConverter() : base(2) { } }
    public class MB_BreathModeConverter : ModeIsConverter { public MB_BreathModeConverter() : base(3) { } }
    public class MB_GradientModeConverter : ModeIsConverter { public MB_GradientModeConverter() : base(4) { } }
    public class MB_StreamModeConverter : ModeIsConverter { public MB_StreamModeConverter() : base(5) { } }
    public class MB_StarModeConverter : ModeIsConverter { public MB_StarModeConverter() : base(6) { } }
    public class MB_RollModeConverter : ModeIsConverter { public MB_RollModeConverter() : base(7) { } }
    public class MB_RippleModeConverter : ModeIsConverter { public MB_RippleModeConverter() : base(8) { } }
    public class MB_WindModeConverter : ModeIsConverter { public MB_WindModeConverter() : base(9) { } }
    public class MB_WaveModeConverter : ModeIsConverter { public MB_WaveModeConverter() : base(10) { } }
    public class MB_LadderModeConverter : ModeIsConverter { public MB_LadderModeConverter() : base(11) { } }
    public class MB_RainModeConverter : ModeIsConverter { public MB_RainModeConverter() : base(12) { } }
    public class MB_AssociateModeConverter : ModeIsConverter { public MB_AssociateModeConverter() : base(13) { } }
    public class MB_CrossModeConverter : ModeIsConverter { public MB_CrossModeConverter() : base(14) { } }
    public class MB_BumpModeConverter : ModeIsConverter { public MB_BumpModeConverter() : base(15) { } }
    public class MB_WvModeConverter : ModeIsConverter { public MB_WvModeConverter() : base(16) { } }
    public class MB_RotationModeConverter : ModeIsConverter { public MB_RotationModeConverter() : base(17) { } }
    public class MB_BlinkModeConverter : ModeIsConverter { public MB_BlinkModeConverter() : base(18) { } }
    public class MB_DonutModeConverter : ModeIsConverter { public MB_DonutModeConverter() : base(19) { } }
    public class MB_LoveModeConverter : ModeIsConverter { public MB_LoveModeConverter() : base(20) { } }
    public class MB_MobaModeConverter : ModeIsConverter { public MB_MobaModeConverter() : base(21) { } }
    public class MB_FpsModeConverter : ModeIsConverter { public MB_FpsModeConverter() : base(22) { } }
    public class MB_HelixModeConverter : ModeIsConverter { public MB_HelixModeConverter() : base(23) { } }

    public class MC_ApmGradientModeConverter : ModeIsConverter { public MC_ApmGradientModeConverter() : base(1) { } }
    public class MC_ApmStreamModeConverter : ModeIsConverter { public MC_ApmStreamModeConverter() : base(2) { } }
    public class MC_BreathModeConverter : ModeIsConverter { public MC_BreathModeConverter() : base(3) { } }
    public class MC_GradientModeConverter : ModeIsConverter { public MC_GradientModeConverter() : base(4) { } }
    public class MC_StreamModeConverter : ModeIsConverter { public MC_StreamModeConverter() : base(5) { } }
    public class MC_StarModeConverter : ModeIsConverter { public MC_StarModeConverter() : base(6) { } }
    public class MC_NormallyModeConverter : ModeIsConverter { public MC_NormallyModeConverter() : base(7) { } }
    public class MC_BlinkModeConverter : ModeIsConverter { public MC_BlinkModeConverter() : base(8) { } }
    public class MC_ApmReptileModeConverter : ModeIsConverter { public MC_ApmReptileModeConverter() : base(9) { } }
    public class MC_TimerModeConverter : ModeIsConverter { public MC_TimerModeConverter() : base(10) { } }
    public class MC_BumpModeConverter : ModeIsConverter { public MC_BumpModeConverter() : base(11) { } }
    public class MC_LazerModeConverter : ModeIsConverter { public MC_LazerModeConverter() : base(12) { } }
    public class MC_HorseModeConverter : ModeIsConverter { public MC_HorseModeConverter() : base(13) { } }

    public class MC65_EqModeConverter : ModeIsConverter { public MC65_EqModeConverter() : base(1) { } }
    public class MC65_ApmGradientModeConverter : ModeIsConverter { public MC65_ApmGradientModeConverter() : base(2) { } }
    public class MC65_ApmStreamModeConverter : ModeIsConverter { public MC65_ApmStreamModeConverter() : base(3) { } }
    public class MC65_BreathModeConverter : ModeIsConverter { public MC65_BreathModeConverter() : base(4) { } }
    public class MC65_GradientModeConverter : ModeIsConverter { public MC65_GradientModeConverter() : base(5) { } }
    public class MC65_StreamModeConverter : ModeIsConverter { public MC65_StreamModeConverter() : base(6) { } }
    public class MC65_StarModeConverter : ModeIsConverter { public MC65_StarModeConverter() : base(7) { } }
    public class MC65_NormallyModeConverter : ModeIsConverter { public MC65_NormallyModeConverter() : base(8) { } }
    public class MC65_BlinkModeConverter : ModeIsConverter { public MC65_BlinkModeConverter() : base(9) { } }
    public class MC65_ApmReptileModeConverter : ModeIsConverter { public MC65_ApmReptileModeConverter() : base(10) { } }

    public class KeyMem2ToBoolConverter : ModeIsConverter { public KeyMem2ToBoolConverter() : base(2) { } }
    public class KeyMem3ToBoolConverter : ModeIsConverter { public KeyMem3ToBoolConverter() : base(3) { } }
    public class KeyMem4ToBoolConverter : ModeIsConverter { public KeyMem4ToBoolConverter() : base(4) { } }

    /// <summary>Shows an element while the bound flag is true.</summary>
    public class BoolToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool shown && shown ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
