using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.UserControl
{
    /// <summary>
    /// A mode tile of the lighting and navigation pages. The pages bind IsActived to the current
    /// mode through a mode converter; the active tile shows a highlighted border.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty IsActivedProperty = DependencyProperty.Register(
            nameof(IsActived), typeof(bool), typeof(ImageButton), new PropertyMetadata(false, OnIsActivedChanged));

        public bool IsActived
        {
            get => (bool)GetValue(IsActivedProperty);
            set => SetValue(IsActivedProperty, value);
        }

        private static void OnIsActivedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tile = (ImageButton)d;
            if ((bool)e.NewValue) tile.BorderBrush = Brushes.DodgerBlue;
            else tile.ClearValue(BorderBrushProperty);
        }
    }
}
