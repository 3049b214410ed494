/*
 * Wires the breath effect page to its singleton view model and lifecycle commands. It binds the
 * colour picker both ways to BreathColor. When the entry animation completes, it runs the
 * MixCircleViewModel page command with Constants.ZERO.
 */
using ColorControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// MC_BreathView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_BreathView : Page
    {
        public MC_BreathView()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
            // Two-way: a BreathColor change made in the model also moves the picker's selection.
            cpBreath.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BreathViewModel.Instance, Path = new PropertyPath(nameof(MC_BreathViewModel.BreathColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void SB_BreathEntered_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }
}
