/*
 * Code-behind for a page bound to MB_WaveViewModel.Instance. The page's Loaded and Unloaded events
 * run that view model's commands, and the cpWave panel edits WaveColor. A finished storyboard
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
    /// MB_WaveView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WaveView : Page
    {
        public MB_WaveView()
        {
            InitializeComponent();
            DataContext = MB_WaveViewModel.Instance;
            // Both commands get a null parameter and fire on every load and unload of the page,
            // not only the first.
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);
            cpWave.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MB_WaveViewModel.Instance,
                Path = new PropertyPath(nameof(MB_WaveViewModel.Instance.WaveColor)),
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
