/*
 * Code-behind for a page bound to MB_WindViewModel.Instance. The page's Loaded and Unloaded events
 * run that view model's commands, and the cpWind panel edits WindColor. A finished storyboard
 * sends SUB_CLOSE_OVER to MixButtomViewModel's page command.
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
    /// MB_WindView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WindView : Page
    {
        public MB_WindView()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
            // The panel's SelectBrush is written back to WindColor as soon as it changes, and
            // WindColor changes flow back into the panel.
            cpWind.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MB_WindViewModel.Instance,
                Path = new PropertyPath(nameof(MB_WindViewModel.Instance.WindColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
