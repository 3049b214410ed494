/*
 * Code-behind for a WPF page that takes the MB_BreathViewModel singleton as its data context. It
 * runs the view model's LoadedCmd and UnloadedCmd with the page's Loaded and Unloaded events, and
 * it ties the color panel's brush to the view model. When a storyboard completes, it passes a page
 * key to MixButtomViewModel's page command.
 */
using ColorControl;
using RenraDex.UserControl;
using RenraDex.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// MB_BreathView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_BreathView : Page
    {
        public MB_BreathView()
        {
            InitializeComponent();
            // The view model is a singleton, so every instance of this page shares one state.
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
            // The binding's Source is the singleton itself, not the DataContext. TwoWay with the
            // PropertyChanged trigger writes each brush picked in cpBreath to the view model at
            // once. The property path string comes from SimpleUtil.QString(22530).
            cpBreath.SetBinding(
            ColorControlPanel.SelectBrushProperty,
            new Binding
            {
                Source = MB_BreathViewModel.Instance,
                Path = new PropertyPath(SimpleUtil.QString(22530)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged

            });

        }

        /// <summary>
        /// Sends the key from SimpleUtil.QString(16896) to the shared page command once the
        /// storyboard ends.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(SimpleUtil.QString(16896));
        }
    }
}
