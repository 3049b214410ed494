/*
 * Code-behind for a WPF page that uses the singleton MB_WaveViewModel.Instance as its data
 * context. It runs that view model's LoadedCmd and UnloadedCmd as the page enters and leaves the
 * visual tree, and binds the picker cpWave to WaveColor. When a storyboard completes, the handler
 * passes "SUB_CLOSE_OVER" to MixButtomViewModel.Instance.PageCmd.
 */
using System;
using System.CodeDom.Compiler;
using ColorControl;
using RenraDex;
using RenraDex.Keyboard.LT67;
using RenraDex.UserControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace RenraDex.Keyboard.LT67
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
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            // These handlers are attached to the page's own events, so the singleton keeps no
            // reference back to the page through them.
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);

            // TwoWay with PropertyChanged keeps the picker and MB_WaveViewModel.Instance.WaveColor in
            // step on every change.
            cpWave.SetBinding(
               ColorControlPanel.SelectBrushProperty,
               new Binding()
               {
                   Source = MB_WaveViewModel.Instance,
                   Path = new PropertyPath("WaveColor"),
                   Mode = BindingMode.TwoWay,
                   UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,

               }
           );
        }

        private void Storyboard_Completed1(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
