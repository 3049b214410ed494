using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.UserControl
{
    /// <summary>
    /// A key cell of the per-key lighting pages (RowNum/ColNum in the key table; the "whole
    /// keyboard" button has IsEntireButton). A click selects the cell (one of the grid at a time)
    /// and runs the Command with it; the page binds IsCustomRGB and CustomColor to the picked
    /// cell. The cell shows its custom colour, and its selection (or a held key or mouse button)
    /// as a highlighted border.
    /// </summary>
    public class MixEnterButton : Button
    {
        /// <summary>The lighting mode of one key, as the keyboards store it (1 to 5).</summary>
        public enum ME_MODE
        {
            SINGLE = 1,
            AREA,
            LAZER,
            RIPPLE,
            CUSTOM,
        }

        public static readonly DependencyProperty IsCustomRGBProperty = DependencyProperty.Register(
            nameof(IsCustomRGB), typeof(bool), typeof(MixEnterButton), new PropertyMetadata(false, OnStateChanged));
        public static readonly DependencyProperty CustomColorProperty = DependencyProperty.Register(
            nameof(CustomColor), typeof(SolidColorBrush), typeof(MixEnterButton), new PropertyMetadata(null, OnStateChanged));

        private bool isSelected, isKeyDown, isMouseDown, isLocked, progFlagVisible;

        public bool IsCustomRGB
        {
            get => (bool)GetValue(IsCustomRGBProperty);
            set => SetValue(IsCustomRGBProperty, value);
        }

        public SolidColorBrush CustomColor
        {
            get => (SolidColorBrush)GetValue(CustomColorProperty);
            set => SetValue(CustomColorProperty, value);
        }

        public byte RowNum { get; set; }
        public byte ColNum { get; set; }
        public bool IsEntireButton { get; set; }
        public ME_MODE Mode { get; set; }
        public MixEnterButtonStyle CurStyle { get; set; }

        public bool IsSelected { get => isSelected; set { isSelected = value; ShowState(); } }
        public bool IsKeyDown { get => isKeyDown; set { isKeyDown = value; ShowState(); } }
        public bool IsMouseDown { get => isMouseDown; set { isMouseDown = value; ShowState(); } }
        public bool IsLocked { get => isLocked; set { isLocked = value; ShowState(); } }
        public bool ProgFlagVisible { get => progFlagVisible; set { progFlagVisible = value; ShowState(); } }

        protected override void OnClick()
        {
            if (Parent is Panel grid)
            {
                foreach (var other in grid.Children.OfType<MixEnterButton>())
                    if (other != this) other.IsSelected = false;
            }
            IsSelected = true;
            base.OnClick();
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MixEnterButton)d).ShowState();
        }

        private void ShowState()
        {
            if (IsCustomRGB && CustomColor != null) Background = CustomColor;
            else ClearValue(BackgroundProperty);

            if (isSelected || isKeyDown || isMouseDown) BorderBrush = Brushes.DodgerBlue;
            else ClearValue(BorderBrushProperty);
            BorderThickness = new Thickness(progFlagVisible ? 3 : 1);
            Opacity = isLocked ? 0.5 : 1.0;
        }
    }
}
