using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorControl
{
    /// <summary>
    /// The colour picker of the lighting pages: a row of colour swatches and, where CanCustomize
    /// is set, red, green and blue sliders. A pick sets SelectBrush, which the pages bind two-way
    /// to their view model; a SelectBrush set from outside moves the sliders.
    /// </summary>
    public class ColorControlPanel : UserControl
    {
        public static readonly DependencyProperty SelectBrushProperty = DependencyProperty.Register(
            nameof(SelectBrush), typeof(Brush), typeof(ColorControlPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectBrushChanged));

        private static readonly Color[] Swatches =
        {
            Colors.Red, Colors.Orange, Colors.Yellow, Colors.Lime, Colors.Cyan, Colors.Blue, Colors.Magenta, Colors.White,
        };

        private readonly Slider red = NewSlider(), green = NewSlider(), blue = NewSlider();
        private readonly StackPanel sliders = new StackPanel { Visibility = Visibility.Collapsed };
        private bool showing;

        public ColorControlPanel()
        {
            var swatches = new WrapPanel();
            foreach (Color c in Swatches)
            {
                var swatch = new Button { Width = 24, Height = 24, Margin = new Thickness(2), Background = new SolidColorBrush(c) };
                swatch.Click += (s, e) => SetCurrentValue(SelectBrushProperty, new SolidColorBrush(c));
                swatches.Children.Add(swatch);
            }
            foreach (Slider s in new[] { red, green, blue })
            {
                s.ValueChanged += (o, e) => { if (!showing) SetCurrentValue(SelectBrushProperty, new SolidColorBrush(Color.FromRgb((byte)red.Value, (byte)green.Value, (byte)blue.Value))); };
                sliders.Children.Add(s);
            }
            var panel = new StackPanel();
            panel.Children.Add(swatches);
            panel.Children.Add(sliders);
            Content = panel;
        }

        public Brush SelectBrush
        {
            get => (Brush)GetValue(SelectBrushProperty);
            set => SetValue(SelectBrushProperty, value);
        }

        public bool CanCustomize
        {
            get => sliders.Visibility == Visibility.Visible;
            set => sliders.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        private static Slider NewSlider()
        {
            return new Slider { Minimum = 0, Maximum = 255, Width = 200, IsSnapToTickEnabled = true, TickFrequency = 1 };
        }

        private static void OnSelectBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (ColorControlPanel)d;
            if (!(e.NewValue is SolidColorBrush brush)) return;
            panel.showing = true;
            panel.red.Value = brush.Color.R;
            panel.green.Value = brush.Color.G;
            panel.blue.Value = brush.Color.B;
            panel.showing = false;
        }
    }
}
