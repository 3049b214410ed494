using System.Windows;
using System.Windows.Controls.Primitives;

namespace RenraDex.UserControl
{
    /// <summary>
    /// A check button with a text. bCheck follows IsChecked both ways, so a page can bind either
    /// (current values are set, so neither binding is dropped); a click toggles both.
    /// </summary>
    public class CheckTextButton : ToggleButton
    {
        public static readonly DependencyProperty bCheckProperty = DependencyProperty.Register(
            nameof(bCheck), typeof(bool), typeof(CheckTextButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnbCheckChanged));

        public bool bCheck
        {
            get => (bool)GetValue(bCheckProperty);
            set => SetValue(bCheckProperty, value);
        }

        public CornerRadius CornerRadius { get; set; }

        private static void OnbCheckChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CheckTextButton)d).SetCurrentValue(IsCheckedProperty, e.NewValue);
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            SetCurrentValue(bCheckProperty, true);
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            SetCurrentValue(bCheckProperty, false);
            base.OnUnchecked(e);
        }
    }
}
