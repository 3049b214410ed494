/*
 * Code-behind for a WPF page that edits WindColor on the singleton MB_WindViewModel.Instance
 * through the picker cpWind. The constructor wires the data context, the Loaded and Unloaded
 * commands, and the picker binding. When a storyboard completes, the handler sends
 * "SUB_CLOSE_OVER" to MixButtomViewModel.Instance.PageCmd.
 */
using ColorControl;
using RenraDex;
using RenraDex.Keyboard.LT67;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// MB_WindView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WindView : Page
    {
        public MB_WindView()
        {
            InitializeComponent();
            // Because the view model is a singleton, a new MB_WindView created later shows the
            // colour and state left by an earlier one.
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);

          
            // The picker pushes every change to the shared MB_WindViewModel.Instance.WindColor at once
            // and follows updates made to it elsewhere.
            cpWind.SetBinding(
                ColorControlPanel.SelectBrushProperty,
                new Binding()
                {
                    Source = MB_WindViewModel.Instance,
                    Path = new PropertyPath("WindColor"),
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
