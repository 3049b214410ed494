/*
 * Code-behind for a page backed by the MC_ApmReptileViewModel singleton: its Loaded and Unloaded
 * events run the model's commands, a color panel edits the model's ApmReptileColor, and the end of
 * an animation tells the mix-circle model to OPEN.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MC_ApmReptileView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmReptileView : Page
    {
        public MC_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
            // TwoWay with the PropertyChanged trigger, so each brush picked in the panel is
            // written to ApmReptileColor at once, and changes made on the model show up in the
            // panel.
            this.cpApmReptile.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_ApmReptileViewModel.Instance, Path = new PropertyPath(nameof(MC_ApmReptileViewModel.ApmReptileColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Sends OPEN to MixCircleViewModel after the fade-in.
        /// </summary>
        private void MC_ApmReptile_Completeed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
