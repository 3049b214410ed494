using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.UserControl
{
    /// <summary>
    /// One timer option of the macro function pop-up: a check box with the Title that sets bType0,
    /// and the key or time text sKeyPress0 beside it.
    /// </summary>
    public class SimpleGbTimerControl : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty bType0Property = DependencyProperty.Register(
            nameof(bType0), typeof(bool), typeof(SimpleGbTimerControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty sKeyPress0Property = DependencyProperty.Register(
            nameof(sKeyPress0), typeof(string), typeof(SimpleGbTimerControl), new PropertyMetadata(null));

        private readonly CheckBox check = new CheckBox();

        public SimpleGbTimerControl()
        {
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(bType0)) { Source = this, Mode = BindingMode.TwoWay });
            var text = new TextBlock { Margin = new Thickness(8, 0, 0, 0) };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(sKeyPress0)) { Source = this });
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(check);
            row.Children.Add(text);
            Content = row;
        }

        public string Title
        {
            get => check.Content as string;
            set => check.Content = value;
        }

        public bool bType0
        {
            get => (bool)GetValue(bType0Property);
            set => SetValue(bType0Property, value);
        }

        public string sKeyPress0
        {
            get => (string)GetValue(sKeyPress0Property);
            set => SetValue(sKeyPress0Property, value);
        }
    }
}
