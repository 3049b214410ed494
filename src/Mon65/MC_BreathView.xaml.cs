/*
 * Wires the breathing page to the shared MC_BreathViewModel singleton: the page forwards its load
 * and unload events to the view model's commands, binds its colour panel to BreathColor, and hands
 * control back to MixCircleViewModel when its storyboard finishes.
 */
using ColorControl;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// 呼吸
    /// </summary>
    public partial class MC_BreathView : Page
    {
        public MC_BreathView()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
            // This binding is set in code after InitializeComponent, once cpBreath exists. It is
            // two-way with PropertyChanged, so each colour pick is written into BreathColor at
            // once.
            cpBreath.SetBinding(ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MC_BreathViewModel.Instance,
                Path = new System.Windows.PropertyPath("BreathColor"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
