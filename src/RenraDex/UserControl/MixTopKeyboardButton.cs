using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RenraDex.UserControl
{
    /// <summary>
    /// An LED cell of the per-key lighting page (RowNum/ColNum in the LED table, or the
    /// IndicatorIndex of an indicator LED). The page binds LedColor, Mode and IsActived to the
    /// current LED while it is picked; the cell shows its colour while the LED is on.
    /// </summary>
    public class MixTopKeyboardButton : ToggleButton
    {
        public static readonly DependencyProperty LedColorProperty = DependencyProperty.Register(
            nameof(LedColor), typeof(SolidColorBrush), typeof(MixTopKeyboardButton), new PropertyMetadata(null, OnStateChanged));
        public static readonly DependencyProperty IsActivedProperty = DependencyProperty.Register(
            nameof(IsActived), typeof(bool), typeof(MixTopKeyboardButton), new PropertyMetadata(false, OnStateChanged));
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            nameof(Mode), typeof(byte), typeof(MixTopKeyboardButton), new PropertyMetadata((byte)0));

        public SolidColorBrush LedColor
        {
            get => (SolidColorBrush)GetValue(LedColorProperty);
            set => SetValue(LedColorProperty, value);
        }

        public bool IsActived
        {
            get => (bool)GetValue(IsActivedProperty);
            set => SetValue(IsActivedProperty, value);
        }

        public byte Mode
        {
            get => (byte)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public byte RowNum { get; set; }
        public byte ColNum { get; set; }
        public byte IndicatorIndex { get; set; }
        public bool IsIndicator { get; set; }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cell = (MixTopKeyboardButton)d;
            if (cell.IsActived && cell.LedColor != null) cell.Background = cell.LedColor;
            else cell.ClearValue(BackgroundProperty);
        }
    }
}
