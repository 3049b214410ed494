/*
 * Wires the steady-light page to the shared MC_NormallyViewModel singleton: the page forwards its
 * load and unload events to the view model's commands, binds its colour panel to NormallyColor,
 * and hands control back to MixCircleViewModel when its storyboard finishes.
 */
using ColorControl;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// 常亮
    /// </summary>
    public partial class MC_NormallyView : Page
    {
        public MC_NormallyView()
        {
            InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
            // This binding is set in code after InitializeComponent, once cpNormally exists. It is
            // two-way with PropertyChanged, so each colour pick is written into NormallyColor at
            // once.
            cpNormally.SetBinding(ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MC_NormallyViewModel.Instance,
                Path = new System.Windows.PropertyPath("NormallyColor"),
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
