/*
 * Wires the blink page to the shared MC_BlinkViewModel singleton: the page forwards its load and
 * unload events to the view model's commands, binds its colour panel to BlinkColor, and hands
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
    /// 闪光
    /// </summary>
    public partial class MC_BlinkView : Page
    {
        public MC_BlinkView()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
            // This binding is set in code after InitializeComponent, once cpBlink exists. It is
            // two-way with PropertyChanged, so each colour pick is written into BlinkColor at
            // once.
            cpBlink.SetBinding(ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MC_BlinkViewModel.Instance,
                Path = new System.Windows.PropertyPath("BlinkColor"),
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
