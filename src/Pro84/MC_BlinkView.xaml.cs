/*
 * Wires the blink effect page to its singleton view model and lifecycle commands. It binds the
 * colour picker's brush both ways to BlinkColor. When the entry animation completes, it runs the
 * MixCircleViewModel page command with Constants.ZERO.
 */
using ColorControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// MC_BlinkView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_BlinkView : Page
    {
        public MC_BlinkView()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
            // The PropertyChanged trigger writes each new brush to BlinkColor as soon as the
            // picker changes it, and a model change moves the picker back.
            cpBlink.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BlinkViewModel.Instance, Path = new PropertyPath(nameof(MC_BlinkViewModel.BlinkColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void SB_BlinkEntered_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }
}
