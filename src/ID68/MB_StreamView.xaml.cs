/*
 * Code-behind for a page whose color panel cpStream edits StreamColor on
 * MB_StreamViewModel.Instance. That same instance is the page's data context, and the page's
 * Loaded and Unloaded events run its commands. When a storyboard finishes, SUB_CLOSE_OVER is sent
 * to MixButtomViewModel's page command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.ID68
{
    /// <summary>
    /// MB_StreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StreamView : Page
    {
        public MB_StreamView()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
            // TwoWay with PropertyChanged pushes each brush picked in the panel straight into
            // StreamColor, and updates to StreamColor from the view model move the panel.
            cpStream.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MB_StreamViewModel.Instance,
                Path = new PropertyPath(nameof(MB_StreamViewModel.Instance.StreamColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            cpStream.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MB_StreamViewModel.Instance,
                Path = new PropertyPath(nameof(MB_StreamViewModel.Instance.StreamColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // This runs through the shared MixButtomViewModel.Instance, not this page's own view
            // model.
            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
